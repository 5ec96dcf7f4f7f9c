/*
 * Builds a fixed grading template for two fabric pieces, keyed 51 and 52, by writing into the
 * IShapeCollection it is given. First it selects the target shape size. It then adds paired
 * table-dimensioning entries and mirrored grading points to that collection's Grading tables. Next
 * it finds or creates the shape size with the same identifier. Finally, for each piece, it either
 * builds a new single shape or extends the one already there with eight shape lines whose grading
 * point keys point at the grading points added earlier. Piece 51 uses grading point keys in the
 * 13xx range and piece 52 the matching 23xx keys, so the two halves of the method mirror each
 * other almost line for line.
 */
namespace Phx.Components.Data.Templates;

using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;

using System;
using System.Linq;
using System.Runtime.InteropServices;

/// <summary>
/// Template setter that fills an IShapeCollection with one hard-coded set of grading and shape-line
/// data. The Guid attribute gives the type a fixed identity through System.Runtime.InteropServices,
/// so keep it unchanged if other code finds the type by that identifier.
/// </summary>
[Guid("354e1283-d72b-4725-a406-380192c1ab52")]
public sealed class GksTemplateSetter81 : IGksTemplateSetter
{
    /// <summary>
    /// Works entirely by mutating shapeData and its Grading, ShapeSizes and single-shape objects,
    /// and returns nothing. There is no null check, so a null shapeData throws a
    /// NullReferenceException on the first statement. The grading tables are filled before the
    /// shapes, and the shape lines later refer back to grading point keys 1321 to 1328 and 2321 to
    /// 2328 by value only. Changing a key in one place means changing every matching key elsewhere.
    /// </summary>
    public void SetTemplateData(IShapeCollection shapeData)
    {
        // This identifier is repeated verbatim as every ShapeSizeId below and in the size lookup
        // near the end. Guid.Parse and new Guid on the same text give equal values, so all of
        // these must change together or the selection, the per-size data and the looked-up size
        // stop matching.
        shapeData.Grading.SelectedShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

        // Each dimensioning entry follows the same protocol: CreateItem, set its fields, attach
        // size-specific and concrete sub-data, then AddOrSet. The entry is handed to the table
        // only by that final AddOrSet call.
        var tableGridDimensioning = shapeData.Grading.TableDimensioning;
        // First entry of the 5000-measurement pair, for piece 51 and horizontal. Entries come in
        // pairs that differ only in piece key, grading point range and sometimes the size
        // correction.
        var dimensioning = tableGridDimensioning.CreateItem();
        dimensioning.IsHorizontal = true;
        dimensioning.FabricPieceKey = Key16.Parse("51");
        dimensioning.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
        // Entry keys in this method follow one numeric pattern: measurement (or formula) key plus
        // piece key, here 5000 + 51 = 5051. Its twin for piece 52 is 5052, and the 5900, 6100,
        // 7000, 8900 and 15000 groups repeat the scheme.
        dimensioning.Key = Key16.Parse("5051");
        dimensioning.MeasurementKey = Key16.Parse("5000");
        // Ties the entry to the selected shape size. Piece 51 gets no correction values here,
        // whereas the piece 52 twin sets CorrectionInCm 1.5 and CorrectionInStitches 9.
        var sizeSpecificData = dimensioning.CreateSizeSpecificDimensioningData();
        sizeSpecificData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        dimensioning.AddSizeSpecificDimensioningData(sizeSpecificData);
        // Concrete data names a start and end grading point. This entry carries two segments, 1321
        // to 1322 and 1323 to 1324, both with Factor 1 and Offset 0.
        var concreteData = dimensioning.CreateConcreteDimensioningData();
        concreteData.StartGradingPointKey = Key16.Parse("1321");
        concreteData.EndGradingPointKey = Key16.Parse("1322");
        concreteData.Factor = 1;
        concreteData.Offset = 0;
        dimensioning.AddConcreteDimensioningData(concreteData);
        // A fresh concrete-data object is requested for the second segment instead of editing the
        // one just added, and the variable is only reused as a name.
        concreteData = dimensioning.CreateConcreteDimensioningData();
        concreteData.StartGradingPointKey = Key16.Parse("1323");
        concreteData.EndGradingPointKey = Key16.Parse("1324");
        concreteData.Factor = 1;
        concreteData.Offset = 0;
        dimensioning.AddConcreteDimensioningData(concreteData);
        // Hands the finished 5051 entry to the table. Fields set after this call on the same
        // variable would belong to the next CreateItem result, because the variable is reassigned
        // immediately.
        tableGridDimensioning.AddOrSet(dimensioning);
        // Piece 52 twin of the entry above, with key 5052 and the same measurement key 5000; its
        // segments use grading points 2321 to 2324.
        dimensioning = tableGridDimensioning.CreateItem();
        dimensioning.IsHorizontal = true;
        dimensioning.FabricPieceKey = Key16.Parse("52");
        dimensioning.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
        dimensioning.Key = Key16.Parse("5052");
        dimensioning.MeasurementKey = Key16.Parse("5000");
        sizeSpecificData = dimensioning.CreateSizeSpecificDimensioningData();
        sizeSpecificData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        // Only the piece 52 entries of the 5000, 5900 and 6100 groups carry these 1.5 cm and
        // 9-stitch corrections. The centimetre and stitch values are set independently, and
        // nothing here derives one from the other.
        sizeSpecificData.CorrectionInCm = 1.5;
        sizeSpecificData.CorrectionInStitches = 9;
        dimensioning.AddSizeSpecificDimensioningData(sizeSpecificData);
        concreteData = dimensioning.CreateConcreteDimensioningData();
        // Same segment layout as piece 51 with the 13xx keys swapped for 23xx keys: 2321 to 2322,
        // then 2323 to 2324.
        concreteData.StartGradingPointKey = Key16.Parse("2321");
        concreteData.EndGradingPointKey = Key16.Parse("2322");
        concreteData.Factor = 1;
        concreteData.Offset = 0;
        dimensioning.AddConcreteDimensioningData(concreteData);
        concreteData = dimensioning.CreateConcreteDimensioningData();
        concreteData.StartGradingPointKey = Key16.Parse("2323");
        concreteData.EndGradingPointKey = Key16.Parse("2324");
        concreteData.Factor = 1;
        concreteData.Offset = 0;
        dimensioning.AddConcreteDimensioningData(concreteData);
        tableGridDimensioning.AddOrSet(dimensioning);

        // 5900-measurement pair. Piece 51 measures between grading points 1325 to 1326 and 1327 to
        // 1328, the two pairs not used by the 5000 group.
        dimensioning = tableGridDimensioning.CreateItem();
        dimensioning.IsHorizontal = true;
        dimensioning.FabricPieceKey = Key16.Parse("51");
        dimensioning.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
        dimensioning.Key = Key16.Parse("5951");
        dimensioning.MeasurementKey = Key16.Parse("5900");
        sizeSpecificData = dimensioning.CreateSizeSpecificDimensioningData();
        sizeSpecificData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        dimensioning.AddSizeSpecificDimensioningData(sizeSpecificData);
        concreteData = dimensioning.CreateConcreteDimensioningData();
        // Both segments keep Factor 1 and Offset 0, like the 5000 group.
        concreteData.StartGradingPointKey = Key16.Parse("1325");
        concreteData.EndGradingPointKey = Key16.Parse("1326");
        concreteData.Factor = 1;
        concreteData.Offset = 0;
        dimensioning.AddConcreteDimensioningData(concreteData);
        concreteData = dimensioning.CreateConcreteDimensioningData();
        concreteData.StartGradingPointKey = Key16.Parse("1327");
        concreteData.EndGradingPointKey = Key16.Parse("1328");
        concreteData.Factor = 1;
        concreteData.Offset = 0;
        dimensioning.AddConcreteDimensioningData(concreteData);
        tableGridDimensioning.AddOrSet(dimensioning);
        // Piece 52 twin, key 5952, again with the 1.5 cm and 9-stitch correction and segments 2325
        // to 2326 and 2327 to 2328.
        dimensioning = tableGridDimensioning.CreateItem();
        dimensioning.IsHorizontal = true;
        dimensioning.FabricPieceKey = Key16.Parse("52");
        dimensioning.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
        dimensioning.Key = Key16.Parse("5952");
        dimensioning.MeasurementKey = Key16.Parse("5900");
        sizeSpecificData = dimensioning.CreateSizeSpecificDimensioningData();
        sizeSpecificData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        sizeSpecificData.CorrectionInCm = 1.5;
        sizeSpecificData.CorrectionInStitches = 9;
        dimensioning.AddSizeSpecificDimensioningData(sizeSpecificData);
        concreteData = dimensioning.CreateConcreteDimensioningData();
        concreteData.StartGradingPointKey = Key16.Parse("2325");
        concreteData.EndGradingPointKey = Key16.Parse("2326");
        concreteData.Factor = 1;
        concreteData.Offset = 0;
        dimensioning.AddConcreteDimensioningData(concreteData);
        concreteData = dimensioning.CreateConcreteDimensioningData();
        concreteData.StartGradingPointKey = Key16.Parse("2327");
        concreteData.EndGradingPointKey = Key16.Parse("2328");
        concreteData.Factor = 1;
        concreteData.Offset = 0;
        dimensioning.AddConcreteDimensioningData(concreteData);
        tableGridDimensioning.AddOrSet(dimensioning);

        // 6100-measurement pair, horizontal like the two groups before it. Its segments use
        // grading points 1301 to 1304, which are not among the points this method adds to
        // TableGradingPoint.
        dimensioning = tableGridDimensioning.CreateItem();
        dimensioning.IsHorizontal = true;
        dimensioning.FabricPieceKey = Key16.Parse("51");
        dimensioning.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
        dimensioning.Key = Key16.Parse("6151");
        dimensioning.MeasurementKey = Key16.Parse("6100");
        sizeSpecificData = dimensioning.CreateSizeSpecificDimensioningData();
        sizeSpecificData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        dimensioning.AddSizeSpecificDimensioningData(sizeSpecificData);
        concreteData = dimensioning.CreateConcreteDimensioningData();
        concreteData.StartGradingPointKey = Key16.Parse("1301");
        concreteData.EndGradingPointKey = Key16.Parse("1302");
        concreteData.Factor = 1;
        // The first segment of this entry is the only one in the group with a non-zero offset
        // (-4); the second segment, 1303 to 1304, keeps Offset 0.
        concreteData.Offset = -4;
        dimensioning.AddConcreteDimensioningData(concreteData);
        concreteData = dimensioning.CreateConcreteDimensioningData();
        concreteData.StartGradingPointKey = Key16.Parse("1303");
        concreteData.EndGradingPointKey = Key16.Parse("1304");
        concreteData.Factor = 1;
        concreteData.Offset = 0;
        dimensioning.AddConcreteDimensioningData(concreteData);
        tableGridDimensioning.AddOrSet(dimensioning);
        // Piece 52 twin, key 6152, with the same -4 offset on its first segment and the same size
        // correction as the 5052 and 5952 entries.
        dimensioning = tableGridDimensioning.CreateItem();
        dimensioning.IsHorizontal = true;
        dimensioning.FabricPieceKey = Key16.Parse("52");
        dimensioning.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
        dimensioning.Key = Key16.Parse("6152");
        dimensioning.MeasurementKey = Key16.Parse("6100");
        sizeSpecificData = dimensioning.CreateSizeSpecificDimensioningData();
        sizeSpecificData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        sizeSpecificData.CorrectionInCm = 1.5;
        sizeSpecificData.CorrectionInStitches = 9;
        dimensioning.AddSizeSpecificDimensioningData(sizeSpecificData);
        concreteData = dimensioning.CreateConcreteDimensioningData();
        concreteData.StartGradingPointKey = Key16.Parse("2301");
        concreteData.EndGradingPointKey = Key16.Parse("2302");
        concreteData.Factor = 1;
        concreteData.Offset = -4;
        dimensioning.AddConcreteDimensioningData(concreteData);
        concreteData = dimensioning.CreateConcreteDimensioningData();
        concreteData.StartGradingPointKey = Key16.Parse("2303");
        concreteData.EndGradingPointKey = Key16.Parse("2304");
        concreteData.Factor = 1;
        concreteData.Offset = 0;
        dimensioning.AddConcreteDimensioningData(concreteData);
        tableGridDimensioning.AddOrSet(dimensioning);

        // 7000-measurement pair. Unlike the earlier groups, IsHorizontal is not assigned, so it
        // keeps whatever value CreateItem gives it.
        dimensioning = tableGridDimensioning.CreateItem();
        dimensioning.FabricPieceKey = Key16.Parse("51");
        dimensioning.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
        dimensioning.Key = Key16.Parse("7051");
        dimensioning.MeasurementKey = Key16.Parse("7000");
        sizeSpecificData = dimensioning.CreateSizeSpecificDimensioningData();
        sizeSpecificData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        dimensioning.AddSizeSpecificDimensioningData(sizeSpecificData);
        // Single segment from 1326 to 1328 with Offset 6. Both ends are right-hand points of the
        // 5900 group's segments.
        concreteData = dimensioning.CreateConcreteDimensioningData();
        concreteData.StartGradingPointKey = Key16.Parse("1326");
        concreteData.EndGradingPointKey = Key16.Parse("1328");
        concreteData.Factor = 1;
        concreteData.Offset = 6;
        dimensioning.AddConcreteDimensioningData(concreteData);
        tableGridDimensioning.AddOrSet(dimensioning);
        // Piece 52 twin, key 7052, with segment 2326 to 2328 and the same Offset 6; it has no size
        // correction.
        dimensioning = tableGridDimensioning.CreateItem();
        dimensioning.FabricPieceKey = Key16.Parse("52");
        dimensioning.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
        dimensioning.Key = Key16.Parse("7052");
        dimensioning.MeasurementKey = Key16.Parse("7000");
        sizeSpecificData = dimensioning.CreateSizeSpecificDimensioningData();
        sizeSpecificData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        dimensioning.AddSizeSpecificDimensioningData(sizeSpecificData);
        concreteData = dimensioning.CreateConcreteDimensioningData();
        concreteData.StartGradingPointKey = Key16.Parse("2326");
        concreteData.EndGradingPointKey = Key16.Parse("2328");
        concreteData.Factor = 1;
        concreteData.Offset = 6;
        dimensioning.AddConcreteDimensioningData(concreteData);
        tableGridDimensioning.AddOrSet(dimensioning);

        // 8900-measurement pair, also without IsHorizontal set. Its one segment runs from the
        // higher key 1324 to the lower key 1322, the reverse of the ascending order used
        // elsewhere, with Offset 4.
        dimensioning = tableGridDimensioning.CreateItem();
        dimensioning.FabricPieceKey = Key16.Parse("51");
        dimensioning.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
        dimensioning.Key = Key16.Parse("8951");
        dimensioning.MeasurementKey = Key16.Parse("8900");
        sizeSpecificData = dimensioning.CreateSizeSpecificDimensioningData();
        sizeSpecificData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        dimensioning.AddSizeSpecificDimensioningData(sizeSpecificData);
        concreteData = dimensioning.CreateConcreteDimensioningData();
        concreteData.StartGradingPointKey = Key16.Parse("1324");
        concreteData.EndGradingPointKey = Key16.Parse("1322");
        concreteData.Factor = 1;
        concreteData.Offset = 4;
        dimensioning.AddConcreteDimensioningData(concreteData);
        tableGridDimensioning.AddOrSet(dimensioning);
        // Piece 52 twin, key 8952, also running from 2324 back to 2322 with Offset 4.
        dimensioning = tableGridDimensioning.CreateItem();
        dimensioning.FabricPieceKey = Key16.Parse("52");
        dimensioning.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
        dimensioning.Key = Key16.Parse("8952");
        dimensioning.MeasurementKey = Key16.Parse("8900");
        sizeSpecificData = dimensioning.CreateSizeSpecificDimensioningData();
        sizeSpecificData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        dimensioning.AddSizeSpecificDimensioningData(sizeSpecificData);
        concreteData = dimensioning.CreateConcreteDimensioningData();
        concreteData.StartGradingPointKey = Key16.Parse("2324");
        concreteData.EndGradingPointKey = Key16.Parse("2322");
        concreteData.Factor = 1;
        concreteData.Offset = 4;
        dimensioning.AddConcreteDimensioningData(concreteData);
        tableGridDimensioning.AddOrSet(dimensioning);

        // Last pair, which sets FormulaKey 15000 instead of a MeasurementKey; the key still
        // follows the pattern, 15000 + 51 = 15051.
        dimensioning = tableGridDimensioning.CreateItem();
        dimensioning.FabricPieceKey = Key16.Parse("51");
        dimensioning.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
        dimensioning.Key = Key16.Parse("15051");
        dimensioning.FormulaKey = Key16.Parse("15000");
        sizeSpecificData = dimensioning.CreateSizeSpecificDimensioningData();
        // The expression wraps onto the next line but yields the same size identifier as every
        // other ShapeSizeId.
        sizeSpecificData.ShapeSizeId =
            new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        // Both entries of this pair carry the smaller correction of 0.5 cm and 2 stitches, unlike
        // the 5000, 5900 and 6100 groups where only piece 52 is corrected.
        sizeSpecificData.CorrectionInCm = 0.5;
        sizeSpecificData.CorrectionInStitches = 2;
        dimensioning.AddSizeSpecificDimensioningData(sizeSpecificData);
        // Spans from 1301 to 1327, linking a point of the 6100 group to one of the 5900 group,
        // with Offset -4.
        concreteData = dimensioning.CreateConcreteDimensioningData();
        concreteData.StartGradingPointKey = Key16.Parse("1301");
        concreteData.EndGradingPointKey = Key16.Parse("1327");
        concreteData.Factor = 1;
        concreteData.Offset = -4;
        dimensioning.AddConcreteDimensioningData(concreteData);
        tableGridDimensioning.AddOrSet(dimensioning);
        // Piece 52 twin, key 15052, spanning 2301 to 2327 with the same offset and correction.
        dimensioning = tableGridDimensioning.CreateItem();
        dimensioning.FabricPieceKey = Key16.Parse("52");
        dimensioning.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
        dimensioning.Key = Key16.Parse("15052");
        dimensioning.FormulaKey = Key16.Parse("15000");
        sizeSpecificData = dimensioning.CreateSizeSpecificDimensioningData();
        sizeSpecificData.ShapeSizeId =
            new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        sizeSpecificData.CorrectionInCm = 0.5;
        sizeSpecificData.CorrectionInStitches = 2;
        dimensioning.AddSizeSpecificDimensioningData(sizeSpecificData);
        concreteData = dimensioning.CreateConcreteDimensioningData();
        concreteData.StartGradingPointKey = Key16.Parse("2301");
        concreteData.EndGradingPointKey = Key16.Parse("2327");
        concreteData.Factor = 1;
        concreteData.Offset = -4;
        dimensioning.AddConcreteDimensioningData(concreteData);
        tableGridDimensioning.AddOrSet(dimensioning);

        // Grading point table. Each of the eight points per piece gets one Mirror dependency on
        // the vertical axis, naming its partner point. The pairs are 1327/1328, 1325/1326,
        // 1323/1324 and 1321/1322, and likewise in the 23xx range.
        var tables = shapeData.Grading.TableGradingPoint;

        // Same create, fill, AddOrSet protocol as the dimensioning table. The dependency is built
        // by the item, filled, then attached with AddDependency, and the item's own Key is set
        // only after that, just before AddOrSet.
        var gradingPointItem = tables.CreateItem();
        gradingPointItem.FabricPieceKey = Key16.Parse("51");
        var dependencyItem = gradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
        dependencyItem.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
        // Point 1327 names 1328 as its mirrored point; the later entry for 1328 names 1327, so
        // each pair is recorded from both sides.
        dependencyItem.KindMirrorGradingPointMirrored = Key16.Parse("1328");
        gradingPointItem.AddDependency(dependencyItem);
        gradingPointItem.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
        gradingPointItem.Key = Key16.Parse("1327");
        tables.AddOrSet(gradingPointItem);

        // Point 1325 mirrors 1326. The first four entries cover the lower-numbered point of each
        // pair in descending order: 1327, 1325, 1323, 1321.
        gradingPointItem = tables.CreateItem();
        gradingPointItem.FabricPieceKey = Key16.Parse("51");
        dependencyItem = gradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
        dependencyItem.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
        dependencyItem.KindMirrorGradingPointMirrored = Key16.Parse("1326");
        gradingPointItem.AddDependency(dependencyItem);
        gradingPointItem.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
        gradingPointItem.Key = Key16.Parse("1325");
        tables.AddOrSet(gradingPointItem);

        // Point 1323 mirrors 1324; these two are the endpoints of the 5000 group's second segment
        // and of the 8900 segment.
        gradingPointItem = tables.CreateItem();
        gradingPointItem.FabricPieceKey = Key16.Parse("51");
        dependencyItem = gradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
        dependencyItem.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
        dependencyItem.KindMirrorGradingPointMirrored = Key16.Parse("1324");
        gradingPointItem.AddDependency(dependencyItem);
        gradingPointItem.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
        gradingPointItem.Key = Key16.Parse("1323");
        tables.AddOrSet(gradingPointItem);

        // Point 1321 mirrors 1322, completing the first member of each of the four pairs for piece
        // 51.
        gradingPointItem = tables.CreateItem();
        gradingPointItem.FabricPieceKey = Key16.Parse("51");
        dependencyItem = gradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
        dependencyItem.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
        dependencyItem.KindMirrorGradingPointMirrored = Key16.Parse("1322");
        gradingPointItem.AddDependency(dependencyItem);
        gradingPointItem.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
        gradingPointItem.Key = Key16.Parse("1321");
        tables.AddOrSet(gradingPointItem);

        // Second half of the piece 51 pairs starts here: 1328 points back at 1327, then 1326, 1324
        // and 1322 follow with their partners.
        gradingPointItem = tables.CreateItem();
        gradingPointItem.FabricPieceKey = Key16.Parse("51");
        dependencyItem = gradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
        dependencyItem.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
        dependencyItem.KindMirrorGradingPointMirrored = Key16.Parse("1327");
        gradingPointItem.AddDependency(dependencyItem);
        gradingPointItem.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
        gradingPointItem.Key = Key16.Parse("1328");
        tables.AddOrSet(gradingPointItem);

        // Point 1326 mirrors 1325; it is also the start of the 7000 segment.
        gradingPointItem = tables.CreateItem();
        gradingPointItem.FabricPieceKey = Key16.Parse("51");
        dependencyItem = gradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
        dependencyItem.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
        dependencyItem.KindMirrorGradingPointMirrored = Key16.Parse("1325");
        gradingPointItem.AddDependency(dependencyItem);
        gradingPointItem.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
        gradingPointItem.Key = Key16.Parse("1326");
        tables.AddOrSet(gradingPointItem);

        // Point 1324 mirrors 1323.
        gradingPointItem = tables.CreateItem();
        gradingPointItem.FabricPieceKey = Key16.Parse("51");
        dependencyItem = gradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
        dependencyItem.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
        dependencyItem.KindMirrorGradingPointMirrored = Key16.Parse("1323");
        gradingPointItem.AddDependency(dependencyItem);
        gradingPointItem.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
        gradingPointItem.Key = Key16.Parse("1324");
        tables.AddOrSet(gradingPointItem);

        // Point 1322 mirrors 1321, closing the eight piece 51 entries.
        gradingPointItem = tables.CreateItem();
        gradingPointItem.FabricPieceKey = Key16.Parse("51");
        dependencyItem = gradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
        dependencyItem.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
        dependencyItem.KindMirrorGradingPointMirrored = Key16.Parse("1321");
        gradingPointItem.AddDependency(dependencyItem);
        gradingPointItem.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
        gradingPointItem.Key = Key16.Parse("1322");
        tables.AddOrSet(gradingPointItem);

        // Piece 52 repeats the same eight entries in the same order, with every key shifted from
        // 13xx to 23xx and FabricPieceKey 52.
        gradingPointItem = tables.CreateItem();
        gradingPointItem.FabricPieceKey = Key16.Parse("52");
        dependencyItem = gradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
        dependencyItem.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
        dependencyItem.KindMirrorGradingPointMirrored = Key16.Parse("2328");
        gradingPointItem.AddDependency(dependencyItem);
        gradingPointItem.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
        gradingPointItem.Key = Key16.Parse("2327");
        tables.AddOrSet(gradingPointItem);

        // Point 2325 mirrors 2326.
        gradingPointItem = tables.CreateItem();
        gradingPointItem.FabricPieceKey = Key16.Parse("52");
        dependencyItem = gradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
        dependencyItem.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
        dependencyItem.KindMirrorGradingPointMirrored = Key16.Parse("2326");
        gradingPointItem.AddDependency(dependencyItem);
        gradingPointItem.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
        gradingPointItem.Key = Key16.Parse("2325");
        tables.AddOrSet(gradingPointItem);

        // Point 2323 mirrors 2324.
        gradingPointItem = tables.CreateItem();
        gradingPointItem.FabricPieceKey = Key16.Parse("52");
        dependencyItem = gradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
        dependencyItem.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
        dependencyItem.KindMirrorGradingPointMirrored = Key16.Parse("2324");
        gradingPointItem.AddDependency(dependencyItem);
        gradingPointItem.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
        gradingPointItem.Key = Key16.Parse("2323");
        tables.AddOrSet(gradingPointItem);

        // Point 2321 mirrors 2322.
        gradingPointItem = tables.CreateItem();
        gradingPointItem.FabricPieceKey = Key16.Parse("52");
        dependencyItem = gradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
        dependencyItem.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
        dependencyItem.KindMirrorGradingPointMirrored = Key16.Parse("2322");
        gradingPointItem.AddDependency(dependencyItem);
        gradingPointItem.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
        gradingPointItem.Key = Key16.Parse("2321");
        tables.AddOrSet(gradingPointItem);

        // Point 2328 points back at 2327, starting the second half of the piece 52 pairs.
        gradingPointItem = tables.CreateItem();
        gradingPointItem.FabricPieceKey = Key16.Parse("52");
        dependencyItem = gradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
        dependencyItem.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
        dependencyItem.KindMirrorGradingPointMirrored = Key16.Parse("2327");
        gradingPointItem.AddDependency(dependencyItem);
        gradingPointItem.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
        gradingPointItem.Key = Key16.Parse("2328");
        tables.AddOrSet(gradingPointItem);

        // Point 2326 mirrors 2325.
        gradingPointItem = tables.CreateItem();
        gradingPointItem.FabricPieceKey = Key16.Parse("52");
        dependencyItem = gradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
        dependencyItem.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
        dependencyItem.KindMirrorGradingPointMirrored = Key16.Parse("2325");
        gradingPointItem.AddDependency(dependencyItem);
        gradingPointItem.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
        gradingPointItem.Key = Key16.Parse("2326");
        tables.AddOrSet(gradingPointItem);

        // Point 2324 mirrors 2323.
        gradingPointItem = tables.CreateItem();
        gradingPointItem.FabricPieceKey = Key16.Parse("52");
        dependencyItem = gradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
        dependencyItem.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
        dependencyItem.KindMirrorGradingPointMirrored = Key16.Parse("2323");
        gradingPointItem.AddDependency(dependencyItem);
        gradingPointItem.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
        gradingPointItem.Key = Key16.Parse("2324");
        tables.AddOrSet(gradingPointItem);

        // Point 2322 mirrors 2321, the last grading point added.
        gradingPointItem = tables.CreateItem();
        gradingPointItem.FabricPieceKey = Key16.Parse("52");
        dependencyItem = gradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
        dependencyItem.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
        dependencyItem.KindMirrorGradingPointMirrored = Key16.Parse("2321");
        gradingPointItem.AddDependency(dependencyItem);
        gradingPointItem.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
        gradingPointItem.Key = Key16.Parse("2322");
        tables.AddOrSet(gradingPointItem);

        // Looks the target size up by the same identifier that was selected at the start.
        // FirstOrDefault yields null when no size has that Id, which the next check handles.
        var shapeSizeData = shapeData.ShapeSizes.FirstOrDefault(size => size.Id == Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"));
        if (shapeSizeData == null)
        {
            // Fallback when the collection has no such size: one is created with the name argument
            // "M", flagged as the base size and given the shared identifier, so the lookup and the
            // selected id agree afterwards.
            shapeSizeData = shapeData.CreateShapeSize("M");
            shapeSizeData.IsBase = true;
            shapeSizeData.Id = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        }

        // Chooses between building a new piece 51 shape and extending an existing one. The test
        // compares the numeric key with 51, the same piece the new-shape branch tags with
        // Key16.Parse("51").
        if (!shapeSizeData.SingleShapes.Any(siSh => siSh.FabricPieceKey.Key == 51))
        {
            // A new single shape for the size found or created above. CreateBaseShapeElement must
            // run before BaseShapeElement is read a few lines down.
            var singleShapeData = shapeData.CreateNewSingleShape(shapeSizeData);
            singleShapeData.CreateBaseShapeElement();
            // Piece 52 is created with the same SetDimension arguments, 150 and 187.
            singleShapeData.SetDimension(150, 187);
            singleShapeData.ShapeInputType = ShapeInputType.Grading;
            singleShapeData.FabricPieceKey = Key16.Parse("51");

            // GeometryMirrorType is set to None, and both sides are listed explicitly instead.
            // Four lines carry no line location, and four carry LineLocation.RightHalf and pair
            // with the mirrored grading points.
            var shapeElement = singleShapeData.BaseShapeElement;
            shapeElement.GeometryMirrorType = MirrorKind.None;
            // Keys are added in this order: 32700, 32500, 32300, 32100, then 32800, 32600, 32400,
            // 32200. Each key has a matching shape line created below with the same Key value.
            shapeElement.AddShapeLineKey(new Key16(32700));
            shapeElement.AddShapeLineKey(new Key16(32500));
            shapeElement.AddShapeLineKey(new Key16(32300));
            shapeElement.AddShapeLineKey(new Key16(32100));
            shapeElement.AddShapeLineKey(new Key16(32800));
            shapeElement.AddShapeLineKey(new Key16(32600));
            shapeElement.AddShapeLineKey(new Key16(32400));
            shapeElement.AddShapeLineKey(new Key16(32200));

            // Each shape line is created, filled and committed with AddOrSet. Its GradingPointKey
            // ties it to a grading point from the table above, here 32700 to 1327, 32500 to 1325,
            // 32300 to 1323 and 32100 to 1321.
            var tableShapeLine = singleShapeData.TableShapeLine;
            // Narrowing line: -3 stitches across and 41 up, or -1 cm by 13.5 cm. The negative X
            // size is what distinguishes it from the widening line, which uses a positive X.
            var shapeLine = tableShapeLine.CreateItem();
            shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLine.LineSteppingXInStitches = 0;
            shapeLine.LineSteppingYInStitches = 0;
            shapeLine.SteppingFactor = 0;
            shapeLine.LineSizeXInStitches = -3;
            shapeLine.LineSizeYInStitches = 41;
            shapeLine.LineSizeXInCm = -1;
            shapeLine.LineSizeYInCm = 13.5;
            shapeLine.SteppingFactorHandKnitting = 0;
            shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
            shapeLine.IsDynamicLineFunction = true;
            shapeLine.GradingPointKey = Key16.Parse("1327");
            shapeLine.Key = Key16.Parse("32700");
            shapeLine.ItemColor = new DataColor("#ff80ff00");
            tableShapeLine.AddOrSet(shapeLine);
            // Straight section with no X size and no ShapeLineFunctionType assigned; its Y
            // stepping equals its Y size, 9 stitches (3 cm). SteppingFactor is also left
            // unassigned here.
            shapeLine = tableShapeLine.CreateItem();
            shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLine.LineSteppingXInStitches = 0;
            shapeLine.LineSteppingYInStitches = 9;
            shapeLine.LineSizeXInStitches = 0;
            shapeLine.LineSizeYInStitches = 9;
            shapeLine.LineSizeXInCm = 0;
            shapeLine.LineSizeYInCm = 3;
            shapeLine.SteppingFactorHandKnitting = 0;
            shapeLine.IsDynamicLineFunction = true;
            shapeLine.GradingPointKey = Key16.Parse("1325");
            shapeLine.Key = Key16.Parse("32500");
            shapeLine.ItemColor = new DataColor("#ff00c0ff");
            tableShapeLine.AddOrSet(shapeLine);
            // Widening line of 6 by 42 stitches (2 by 14 cm). It is the only kind here that also
            // sets CurveParameterForMainLine.MinStepHeightAtEnd, to 6.
            shapeLine = tableShapeLine.CreateItem();
            shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLine.LineSteppingXInStitches = 0;
            shapeLine.LineSteppingYInStitches = 0;
            shapeLine.SteppingFactor = 0;
            shapeLine.LineSizeXInStitches = 6;
            shapeLine.LineSizeYInStitches = 42;
            shapeLine.LineSizeXInCm = 2;
            shapeLine.LineSizeYInCm = 14;
            shapeLine.SteppingFactorHandKnitting = 0;
            shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
            shapeLine.IsDynamicLineFunction = true;
            shapeLine.GradingPointKey = Key16.Parse("1323");
            shapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
            shapeLine.Key = Key16.Parse("32300");
            shapeLine.ItemColor = new DataColor("#ff4040e0");
            tableShapeLine.AddOrSet(shapeLine);
            // Second straight section, 11 stitches or 3.5 cm high, tied to grading point 1321.
            shapeLine = tableShapeLine.CreateItem();
            shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLine.LineSteppingXInStitches = 0;
            shapeLine.LineSteppingYInStitches = 11;
            shapeLine.LineSizeXInStitches = 0;
            shapeLine.LineSizeYInStitches = 11;
            shapeLine.LineSizeXInCm = 0;
            shapeLine.LineSizeYInCm = 3.5;
            shapeLine.SteppingFactorHandKnitting = 0;
            shapeLine.IsDynamicLineFunction = true;
            shapeLine.GradingPointKey = Key16.Parse("1321");
            shapeLine.Key = Key16.Parse("32100");
            shapeLine.ItemColor = new DataColor("#ff40a080");
            tableShapeLine.AddOrSet(shapeLine);
            // Right-half counterpart of 32700 with identical sizes. Its grading point 1328 is the
            // mirror partner of 1327, and the same mirroring links 32600 to 1326, 32400 to 1324
            // and 32200 to 1322.
            shapeLine = tableShapeLine.CreateItem();
            shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLine.LineLocationForMainLine = LineLocation.RightHalf;
            shapeLine.LineSteppingXInStitches = 0;
            shapeLine.LineSteppingYInStitches = 0;
            shapeLine.SteppingFactor = 0;
            shapeLine.LineSizeXInStitches = -3;
            shapeLine.LineSizeYInStitches = 41;
            shapeLine.LineSizeXInCm = -1;
            shapeLine.LineSizeYInCm = 13.5;
            shapeLine.SteppingFactorHandKnitting = 0;
            shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
            shapeLine.IsDynamicLineFunction = true;
            shapeLine.GradingPointKey = Key16.Parse("1328");
            shapeLine.Key = Key16.Parse("32800");
            shapeLine.ItemColor = new DataColor("#ff808080");
            tableShapeLine.AddOrSet(shapeLine);
            // Right-half copy of the 9-stitch straight section, tied to 1326.
            shapeLine = tableShapeLine.CreateItem();
            shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLine.LineLocationForMainLine = LineLocation.RightHalf;
            shapeLine.LineSteppingXInStitches = 0;
            shapeLine.LineSteppingYInStitches = 9;
            shapeLine.LineSizeXInStitches = 0;
            shapeLine.LineSizeYInStitches = 9;
            shapeLine.LineSizeXInCm = 0;
            shapeLine.LineSizeYInCm = 3;
            shapeLine.SteppingFactorHandKnitting = 0;
            shapeLine.IsDynamicLineFunction = true;
            shapeLine.GradingPointKey = Key16.Parse("1326");
            shapeLine.Key = Key16.Parse("32600");
            shapeLine.ItemColor = new DataColor("#ffa0a0e0");
            tableShapeLine.AddOrSet(shapeLine);
            // Right-half copy of the widening line, including MinStepHeightAtEnd 6, tied to 1324.
            shapeLine = tableShapeLine.CreateItem();
            shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLine.LineLocationForMainLine = LineLocation.RightHalf;
            shapeLine.LineSteppingXInStitches = 0;
            shapeLine.LineSteppingYInStitches = 0;
            shapeLine.SteppingFactor = 0;
            shapeLine.LineSizeXInStitches = 6;
            shapeLine.LineSizeYInStitches = 42;
            shapeLine.LineSizeXInCm = 2;
            shapeLine.LineSizeYInCm = 14;
            shapeLine.SteppingFactorHandKnitting = 0;
            shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
            shapeLine.IsDynamicLineFunction = true;
            shapeLine.GradingPointKey = Key16.Parse("1324");
            shapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
            shapeLine.Key = Key16.Parse("32400");
            shapeLine.ItemColor = new DataColor("#ff408080");
            tableShapeLine.AddOrSet(shapeLine);
            // Right-half copy of the 11-stitch straight section, tied to 1322.
            shapeLine = tableShapeLine.CreateItem();
            shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLine.LineLocationForMainLine = LineLocation.RightHalf;
            shapeLine.LineSteppingXInStitches = 0;
            shapeLine.LineSteppingYInStitches = 11;
            shapeLine.LineSizeXInStitches = 0;
            shapeLine.LineSizeYInStitches = 11;
            shapeLine.LineSizeXInCm = 0;
            shapeLine.LineSizeYInCm = 3.5;
            shapeLine.SteppingFactorHandKnitting = 0;
            shapeLine.IsDynamicLineFunction = true;
            shapeLine.GradingPointKey = Key16.Parse("1322");
            shapeLine.Key = Key16.Parse("32200");
            shapeLine.ItemColor = new DataColor("#ffd09800");
            tableShapeLine.AddOrSet(shapeLine);
        }
        else
        {
            // The shape is known to exist because the if tested the same predicate, so
            // FirstOrDefault returns it here rather than null.
            var singleShapeData = shapeSizeData.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 51);
            var shapeElement = singleShapeData.BaseShapeElement;
            // Takes the first existing key that is a multiple of 200. For example, 32800 % 200 is
            // 0 and qualifies, while 32700 % 200 is 100 and does not. If no key qualifies,
            // FirstOrDefault gives the default Key16 value as the anchor.
            var lowestShapePointKey = shapeElement.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0);
            // The four left-side keys are placed relative to that anchor key by
            // InsertShapeLineKey, while the right-half keys below are appended at the end of the
            // list.
            shapeElement.InsertShapeLineKey(new Key16(32700), lowestShapePointKey);
            shapeElement.InsertShapeLineKey(new Key16(32500), lowestShapePointKey);
            shapeElement.InsertShapeLineKey(new Key16(32300), lowestShapePointKey);
            shapeElement.InsertShapeLineKey(new Key16(32100), lowestShapePointKey);
            // Right-half keys go to the end, in the same 32800, 32600, 32400, 32200 order as in
            // the new-shape branch.
            shapeElement.AddShapeLineKey(new Key16(32800));
            shapeElement.AddShapeLineKey(new Key16(32600));
            shapeElement.AddShapeLineKey(new Key16(32400));
            shapeElement.AddShapeLineKey(new Key16(32200));

            // From here on the shape lines are identical to the new-shape branch, so any change to
            // a line's values must be made in both branches.
            var tableShapeLine = singleShapeData.TableShapeLine;
            // Same narrowing line as the new-shape branch: -3 by 41 stitches, -1 by 13.5 cm,
            // grading point 1327.
            var shapeLine = tableShapeLine.CreateItem();
            shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLine.LineSteppingXInStitches = 0;
            shapeLine.LineSteppingYInStitches = 0;
            shapeLine.SteppingFactor = 0;
            shapeLine.LineSizeXInStitches = -3;
            shapeLine.LineSizeYInStitches = 41;
            shapeLine.LineSizeXInCm = -1;
            shapeLine.LineSizeYInCm = 13.5;
            shapeLine.SteppingFactorHandKnitting = 0;
            shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
            shapeLine.IsDynamicLineFunction = true;
            shapeLine.GradingPointKey = Key16.Parse("1327");
            shapeLine.Key = Key16.Parse("32700");
            shapeLine.ItemColor = new DataColor("#ff80ff00");
            tableShapeLine.AddOrSet(shapeLine);
            // Same 9-stitch straight section, grading point 1325.
            shapeLine = tableShapeLine.CreateItem();
            shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLine.LineSteppingXInStitches = 0;
            shapeLine.LineSteppingYInStitches = 9;
            shapeLine.LineSizeXInStitches = 0;
            shapeLine.LineSizeYInStitches = 9;
            shapeLine.LineSizeXInCm = 0;
            shapeLine.LineSizeYInCm = 3;
            shapeLine.SteppingFactorHandKnitting = 0;
            shapeLine.IsDynamicLineFunction = true;
            shapeLine.GradingPointKey = Key16.Parse("1325");
            shapeLine.Key = Key16.Parse("32500");
            shapeLine.ItemColor = new DataColor("#ff00c0ff");
            tableShapeLine.AddOrSet(shapeLine);
            // Same widening line with MinStepHeightAtEnd 6, grading point 1323.
            shapeLine = tableShapeLine.CreateItem();
            shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLine.LineSteppingXInStitches = 0;
            shapeLine.LineSteppingYInStitches = 0;
            shapeLine.SteppingFactor = 0;
            shapeLine.LineSizeXInStitches = 6;
            shapeLine.LineSizeYInStitches = 42;
            shapeLine.LineSizeXInCm = 2;
            shapeLine.LineSizeYInCm = 14;
            shapeLine.SteppingFactorHandKnitting = 0;
            shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
            shapeLine.IsDynamicLineFunction = true;
            shapeLine.GradingPointKey = Key16.Parse("1323");
            shapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
            shapeLine.Key = Key16.Parse("32300");
            shapeLine.ItemColor = new DataColor("#ff4040e0");
            tableShapeLine.AddOrSet(shapeLine);
            // Same 11-stitch straight section, grading point 1321.
            shapeLine = tableShapeLine.CreateItem();
            shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLine.LineSteppingXInStitches = 0;
            shapeLine.LineSteppingYInStitches = 11;
            shapeLine.LineSizeXInStitches = 0;
            shapeLine.LineSizeYInStitches = 11;
            shapeLine.LineSizeXInCm = 0;
            shapeLine.LineSizeYInCm = 3.5;
            shapeLine.SteppingFactorHandKnitting = 0;
            shapeLine.IsDynamicLineFunction = true;
            shapeLine.GradingPointKey = Key16.Parse("1321");
            shapeLine.Key = Key16.Parse("32100");
            shapeLine.ItemColor = new DataColor("#ff40a080");
            tableShapeLine.AddOrSet(shapeLine);
            // Right-half narrowing line, grading point 1328.
            shapeLine = tableShapeLine.CreateItem();
            shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLine.LineLocationForMainLine = LineLocation.RightHalf;
            shapeLine.LineSteppingXInStitches = 0;
            shapeLine.LineSteppingYInStitches = 0;
            shapeLine.SteppingFactor = 0;
            shapeLine.LineSizeXInStitches = -3;
            shapeLine.LineSizeYInStitches = 41;
            shapeLine.LineSizeXInCm = -1;
            shapeLine.LineSizeYInCm = 13.5;
            shapeLine.SteppingFactorHandKnitting = 0;
            shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
            shapeLine.IsDynamicLineFunction = true;
            shapeLine.GradingPointKey = Key16.Parse("1328");
            shapeLine.Key = Key16.Parse("32800");
            shapeLine.ItemColor = new DataColor("#ff808080");
            tableShapeLine.AddOrSet(shapeLine);
            // Right-half 9-stitch section, grading point 1326.
            shapeLine = tableShapeLine.CreateItem();
            shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLine.LineLocationForMainLine = LineLocation.RightHalf;
            shapeLine.LineSteppingXInStitches = 0;
            shapeLine.LineSteppingYInStitches = 9;
            shapeLine.LineSizeXInStitches = 0;
            shapeLine.LineSizeYInStitches = 9;
            shapeLine.LineSizeXInCm = 0;
            shapeLine.LineSizeYInCm = 3;
            shapeLine.SteppingFactorHandKnitting = 0;
            shapeLine.IsDynamicLineFunction = true;
            shapeLine.GradingPointKey = Key16.Parse("1326");
            shapeLine.Key = Key16.Parse("32600");
            shapeLine.ItemColor = new DataColor("#ffa0a0e0");
            tableShapeLine.AddOrSet(shapeLine);
            // Right-half widening line, grading point 1324.
            shapeLine = tableShapeLine.CreateItem();
            shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLine.LineLocationForMainLine = LineLocation.RightHalf;
            shapeLine.LineSteppingXInStitches = 0;
            shapeLine.LineSteppingYInStitches = 0;
            shapeLine.SteppingFactor = 0;
            shapeLine.LineSizeXInStitches = 6;
            shapeLine.LineSizeYInStitches = 42;
            shapeLine.LineSizeXInCm = 2;
            shapeLine.LineSizeYInCm = 14;
            shapeLine.SteppingFactorHandKnitting = 0;
            shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
            shapeLine.IsDynamicLineFunction = true;
            shapeLine.GradingPointKey = Key16.Parse("1324");
            shapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
            shapeLine.Key = Key16.Parse("32400");
            shapeLine.ItemColor = new DataColor("#ff408080");
            tableShapeLine.AddOrSet(shapeLine);
            // Right-half 11-stitch section, grading point 1322; it completes the eight lines for
            // piece 51 in this branch.
            shapeLine = tableShapeLine.CreateItem();
            shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLine.LineLocationForMainLine = LineLocation.RightHalf;
            shapeLine.LineSteppingXInStitches = 0;
            shapeLine.LineSteppingYInStitches = 11;
            shapeLine.LineSizeXInStitches = 0;
            shapeLine.LineSizeYInStitches = 11;
            shapeLine.LineSizeXInCm = 0;
            shapeLine.LineSizeYInCm = 3.5;
            shapeLine.SteppingFactorHandKnitting = 0;
            shapeLine.IsDynamicLineFunction = true;
            shapeLine.GradingPointKey = Key16.Parse("1322");
            shapeLine.Key = Key16.Parse("32200");
            shapeLine.ItemColor = new DataColor("#ffd09800");
            tableShapeLine.AddOrSet(shapeLine);
        }

        // Piece 52 is checked on its own, so either branch can run for it whatever happened for
        // piece 51.
        if (!shapeSizeData.SingleShapes.Any(siSh => siSh.FabricPieceKey.Key == 52))
        {
            // New piece 52 shape built exactly like piece 51, with the same dimension arguments
            // and the same eight line keys. Only the grading point keys and several size values
            // differ.
            var singleShapeData = shapeData.CreateNewSingleShape(shapeSizeData);
            singleShapeData.CreateBaseShapeElement();
            singleShapeData.SetDimension(150, 187);
            singleShapeData.ShapeInputType = ShapeInputType.Grading;
            singleShapeData.FabricPieceKey = Key16.Parse("52");

            var shapeElement = singleShapeData.BaseShapeElement;
            shapeElement.GeometryMirrorType = MirrorKind.None;
            shapeElement.AddShapeLineKey(new Key16(32700));
            shapeElement.AddShapeLineKey(new Key16(32500));
            shapeElement.AddShapeLineKey(new Key16(32300));
            shapeElement.AddShapeLineKey(new Key16(32100));
            shapeElement.AddShapeLineKey(new Key16(32800));
            shapeElement.AddShapeLineKey(new Key16(32600));
            shapeElement.AddShapeLineKey(new Key16(32400));
            shapeElement.AddShapeLineKey(new Key16(32200));

            var tableShapeLine = singleShapeData.TableShapeLine;
            // Same stitch sizes as piece 51's 32700 line, but the centimetre values are -0.9 by
            // 13.9 instead of -1 by 13.5, and the grading point is 2327.
            var shapeLine = tableShapeLine.CreateItem();
            shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLine.LineSteppingXInStitches = 0;
            shapeLine.LineSteppingYInStitches = 0;
            shapeLine.SteppingFactor = 0;
            shapeLine.LineSizeXInStitches = -3;
            shapeLine.LineSizeYInStitches = 41;
            shapeLine.LineSizeXInCm = -0.9;
            shapeLine.LineSizeYInCm = 13.9;
            shapeLine.SteppingFactorHandKnitting = 0;
            shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
            shapeLine.IsDynamicLineFunction = true;
            shapeLine.GradingPointKey = Key16.Parse("2327");
            shapeLine.Key = Key16.Parse("32700");
            shapeLine.ItemColor = new DataColor("#ff80ff00");
            tableShapeLine.AddOrSet(shapeLine);
            // The 9-stitch straight section here is 3.2 cm instead of the 3 cm used for piece 51.
            shapeLine = tableShapeLine.CreateItem();
            shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLine.LineSteppingXInStitches = 0;
            shapeLine.LineSteppingYInStitches = 9;
            shapeLine.LineSizeXInStitches = 0;
            shapeLine.LineSizeYInStitches = 9;
            shapeLine.LineSizeXInCm = 0;
            shapeLine.LineSizeYInCm = 3.2;
            shapeLine.SteppingFactorHandKnitting = 0;
            shapeLine.IsDynamicLineFunction = true;
            shapeLine.GradingPointKey = Key16.Parse("2325");
            shapeLine.Key = Key16.Parse("32500");
            shapeLine.ItemColor = new DataColor("#ff00c0ff");
            tableShapeLine.AddOrSet(shapeLine);
            // The widening line is taller than piece 51's, at 48 stitches instead of 42 and 1.9 by
            // 12.3 cm instead of 2 by 14. MinStepHeightAtEnd stays 6.
            shapeLine = tableShapeLine.CreateItem();
            shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLine.LineSteppingXInStitches = 0;
            shapeLine.LineSteppingYInStitches = 0;
            shapeLine.SteppingFactor = 0;
            shapeLine.LineSizeXInStitches = 6;
            shapeLine.LineSizeYInStitches = 48;
            shapeLine.LineSizeXInCm = 1.9;
            shapeLine.LineSizeYInCm = 12.3;
            shapeLine.SteppingFactorHandKnitting = 0;
            shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
            shapeLine.IsDynamicLineFunction = true;
            shapeLine.GradingPointKey = Key16.Parse("2323");
            shapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
            shapeLine.Key = Key16.Parse("32300");
            shapeLine.ItemColor = new DataColor("#ff4040e0");
            tableShapeLine.AddOrSet(shapeLine);
            // The 11-stitch, 3.5 cm section is the one shape line whose values match piece 51
            // exactly apart from its grading point 2321.
            shapeLine = tableShapeLine.CreateItem();
            shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLine.LineSteppingXInStitches = 0;
            shapeLine.LineSteppingYInStitches = 11;
            shapeLine.LineSizeXInStitches = 0;
            shapeLine.LineSizeYInStitches = 11;
            shapeLine.LineSizeXInCm = 0;
            shapeLine.LineSizeYInCm = 3.5;
            shapeLine.SteppingFactorHandKnitting = 0;
            shapeLine.IsDynamicLineFunction = true;
            shapeLine.GradingPointKey = Key16.Parse("2321");
            shapeLine.Key = Key16.Parse("32100");
            shapeLine.ItemColor = new DataColor("#ff40a080");
            tableShapeLine.AddOrSet(shapeLine);
            // Right-half narrowing line, using the piece 52 centimetre values and mirrored grading
            // point 2328.
            shapeLine = tableShapeLine.CreateItem();
            shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLine.LineLocationForMainLine = LineLocation.RightHalf;
            shapeLine.LineSteppingXInStitches = 0;
            shapeLine.LineSteppingYInStitches = 0;
            shapeLine.SteppingFactor = 0;
            shapeLine.LineSizeXInStitches = -3;
            shapeLine.LineSizeYInStitches = 41;
            shapeLine.LineSizeXInCm = -0.9;
            shapeLine.LineSizeYInCm = 13.9;
            shapeLine.SteppingFactorHandKnitting = 0;
            shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
            shapeLine.IsDynamicLineFunction = true;
            shapeLine.GradingPointKey = Key16.Parse("2328");
            shapeLine.Key = Key16.Parse("32800");
            shapeLine.ItemColor = new DataColor("#ff808080");
            tableShapeLine.AddOrSet(shapeLine);
            // Right-half 9-stitch section at 3.2 cm, grading point 2326.
            shapeLine = tableShapeLine.CreateItem();
            shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLine.LineLocationForMainLine = LineLocation.RightHalf;
            shapeLine.LineSteppingXInStitches = 0;
            shapeLine.LineSteppingYInStitches = 9;
            shapeLine.LineSizeXInStitches = 0;
            shapeLine.LineSizeYInStitches = 9;
            shapeLine.LineSizeXInCm = 0;
            shapeLine.LineSizeYInCm = 3.2;
            shapeLine.SteppingFactorHandKnitting = 0;
            shapeLine.IsDynamicLineFunction = true;
            shapeLine.GradingPointKey = Key16.Parse("2326");
            shapeLine.Key = Key16.Parse("32600");
            shapeLine.ItemColor = new DataColor("#ffa0a0e0");
            tableShapeLine.AddOrSet(shapeLine);
            // Right-half widening line with the 48-stitch height, grading point 2324.
            shapeLine = tableShapeLine.CreateItem();
            shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLine.LineLocationForMainLine = LineLocation.RightHalf;
            shapeLine.LineSteppingXInStitches = 0;
            shapeLine.LineSteppingYInStitches = 0;
            shapeLine.SteppingFactor = 0;
            shapeLine.LineSizeXInStitches = 6;
            shapeLine.LineSizeYInStitches = 48;
            shapeLine.LineSizeXInCm = 1.9;
            shapeLine.LineSizeYInCm = 12.3;
            shapeLine.SteppingFactorHandKnitting = 0;
            shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
            shapeLine.IsDynamicLineFunction = true;
            shapeLine.GradingPointKey = Key16.Parse("2324");
            shapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
            shapeLine.Key = Key16.Parse("32400");
            shapeLine.ItemColor = new DataColor("#ff408080");
            tableShapeLine.AddOrSet(shapeLine);
            // Right-half 11-stitch section, grading point 2322, completing piece 52's new shape.
            shapeLine = tableShapeLine.CreateItem();
            shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLine.LineLocationForMainLine = LineLocation.RightHalf;
            shapeLine.LineSteppingXInStitches = 0;
            shapeLine.LineSteppingYInStitches = 11;
            shapeLine.LineSizeXInStitches = 0;
            shapeLine.LineSizeYInStitches = 11;
            shapeLine.LineSizeXInCm = 0;
            shapeLine.LineSizeYInCm = 3.5;
            shapeLine.SteppingFactorHandKnitting = 0;
            shapeLine.IsDynamicLineFunction = true;
            shapeLine.GradingPointKey = Key16.Parse("2322");
            shapeLine.Key = Key16.Parse("32200");
            shapeLine.ItemColor = new DataColor("#ffd09800");
            tableShapeLine.AddOrSet(shapeLine);
        }
        else
        {
            // Found for certain, since the if checked for a shape with key 52.
            var singleShapeData = shapeSizeData.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 52);
            var shapeElement = singleShapeData.BaseShapeElement;
            // Same anchor rule as for piece 51: the first key whose value is a multiple of 200 in
            // this piece's own key list.
            var lowestShapePointKey = shapeElement.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0);
            // The left-side keys are inserted relative to the anchor, and the right-half keys are
            // appended below.
            shapeElement.InsertShapeLineKey(new Key16(32700), lowestShapePointKey);
            shapeElement.InsertShapeLineKey(new Key16(32500), lowestShapePointKey);
            shapeElement.InsertShapeLineKey(new Key16(32300), lowestShapePointKey);
            shapeElement.InsertShapeLineKey(new Key16(32100), lowestShapePointKey);
            // Appended in the same order as for every other branch.
            shapeElement.AddShapeLineKey(new Key16(32800));
            shapeElement.AddShapeLineKey(new Key16(32600));
            shapeElement.AddShapeLineKey(new Key16(32400));
            shapeElement.AddShapeLineKey(new Key16(32200));

            // Shape lines match piece 52's new-shape branch value for value; keep the two branches
            // in step when editing.
            var tableShapeLine = singleShapeData.TableShapeLine;
            // Narrowing line, -3 by 41 stitches and -0.9 by 13.9 cm, grading point 2327.
            var shapeLine = tableShapeLine.CreateItem();
            shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLine.LineSteppingXInStitches = 0;
            shapeLine.LineSteppingYInStitches = 0;
            shapeLine.SteppingFactor = 0;
            shapeLine.LineSizeXInStitches = -3;
            shapeLine.LineSizeYInStitches = 41;
            shapeLine.LineSizeXInCm = -0.9;
            shapeLine.LineSizeYInCm = 13.9;
            shapeLine.SteppingFactorHandKnitting = 0;
            shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
            shapeLine.IsDynamicLineFunction = true;
            shapeLine.GradingPointKey = Key16.Parse("2327");
            shapeLine.Key = Key16.Parse("32700");
            shapeLine.ItemColor = new DataColor("#ff80ff00");
            tableShapeLine.AddOrSet(shapeLine);
            // 9-stitch, 3.2 cm straight section, grading point 2325.
            shapeLine = tableShapeLine.CreateItem();
            shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLine.LineSteppingXInStitches = 0;
            shapeLine.LineSteppingYInStitches = 9;
            shapeLine.LineSizeXInStitches = 0;
            shapeLine.LineSizeYInStitches = 9;
            shapeLine.LineSizeXInCm = 0;
            shapeLine.LineSizeYInCm = 3.2;
            shapeLine.SteppingFactorHandKnitting = 0;
            shapeLine.IsDynamicLineFunction = true;
            shapeLine.GradingPointKey = Key16.Parse("2325");
            shapeLine.Key = Key16.Parse("32500");
            shapeLine.ItemColor = new DataColor("#ff00c0ff");
            tableShapeLine.AddOrSet(shapeLine);
            // Widening line of 6 by 48 stitches and 1.9 by 12.3 cm, grading point 2323.
            shapeLine = tableShapeLine.CreateItem();
            shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLine.LineSteppingXInStitches = 0;
            shapeLine.LineSteppingYInStitches = 0;
            shapeLine.SteppingFactor = 0;
            shapeLine.LineSizeXInStitches = 6;
            shapeLine.LineSizeYInStitches = 48;
            shapeLine.LineSizeXInCm = 1.9;
            shapeLine.LineSizeYInCm = 12.3;
            shapeLine.SteppingFactorHandKnitting = 0;
            shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
            shapeLine.IsDynamicLineFunction = true;
            shapeLine.GradingPointKey = Key16.Parse("2323");
            shapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
            shapeLine.Key = Key16.Parse("32300");
            shapeLine.ItemColor = new DataColor("#ff4040e0");
            tableShapeLine.AddOrSet(shapeLine);
            // 11-stitch straight section, grading point 2321.
            shapeLine = tableShapeLine.CreateItem();
            shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLine.LineSteppingXInStitches = 0;
            shapeLine.LineSteppingYInStitches = 11;
            shapeLine.LineSizeXInStitches = 0;
            shapeLine.LineSizeYInStitches = 11;
            shapeLine.LineSizeXInCm = 0;
            shapeLine.LineSizeYInCm = 3.5;
            shapeLine.SteppingFactorHandKnitting = 0;
            shapeLine.IsDynamicLineFunction = true;
            shapeLine.GradingPointKey = Key16.Parse("2321");
            shapeLine.Key = Key16.Parse("32100");
            shapeLine.ItemColor = new DataColor("#ff40a080");
            tableShapeLine.AddOrSet(shapeLine);
            // Right-half narrowing line; the assignment wraps but sets the same curve type as the
            // other lines.
            shapeLine = tableShapeLine.CreateItem();
            shapeLine.ShapeCurveTypeForMainLine =
                ShapeCurveType.AngularInsideForm;
            shapeLine.LineLocationForMainLine = LineLocation.RightHalf;
            shapeLine.LineSteppingXInStitches = 0;
            shapeLine.LineSteppingYInStitches = 0;
            shapeLine.SteppingFactor = 0;
            shapeLine.LineSizeXInStitches = -3;
            shapeLine.LineSizeYInStitches = 41;
            shapeLine.LineSizeXInCm = -0.9;
            shapeLine.LineSizeYInCm = 13.9;
            shapeLine.SteppingFactorHandKnitting = 0;
            shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
            shapeLine.IsDynamicLineFunction = true;
            shapeLine.GradingPointKey = Key16.Parse("2328");
            shapeLine.Key = Key16.Parse("32800");
            shapeLine.ItemColor = new DataColor("#ff808080");
            tableShapeLine.AddOrSet(shapeLine);
            // Right-half 9-stitch section, grading point 2326.
            shapeLine = tableShapeLine.CreateItem();
            shapeLine.ShapeCurveTypeForMainLine =
                ShapeCurveType.AngularInsideForm;
            shapeLine.LineLocationForMainLine = LineLocation.RightHalf;
            shapeLine.LineSteppingXInStitches = 0;
            shapeLine.LineSteppingYInStitches = 9;
            shapeLine.LineSizeXInStitches = 0;
            shapeLine.LineSizeYInStitches = 9;
            shapeLine.LineSizeXInCm = 0;
            shapeLine.LineSizeYInCm = 3.2;
            shapeLine.SteppingFactorHandKnitting = 0;
            shapeLine.IsDynamicLineFunction = true;
            shapeLine.GradingPointKey = Key16.Parse("2326");
            shapeLine.Key = Key16.Parse("32600");
            shapeLine.ItemColor = new DataColor("#ffa0a0e0");
            tableShapeLine.AddOrSet(shapeLine);
            // Right-half widening line with MinStepHeightAtEnd 6, grading point 2324.
            shapeLine = tableShapeLine.CreateItem();
            shapeLine.ShapeCurveTypeForMainLine =
                ShapeCurveType.AngularInsideForm;
            shapeLine.LineLocationForMainLine = LineLocation.RightHalf;
            shapeLine.LineSteppingXInStitches = 0;
            shapeLine.LineSteppingYInStitches = 0;
            shapeLine.SteppingFactor = 0;
            shapeLine.LineSizeXInStitches = 6;
            shapeLine.LineSizeYInStitches = 48;
            shapeLine.LineSizeXInCm = 1.9;
            shapeLine.LineSizeYInCm = 12.3;
            shapeLine.SteppingFactorHandKnitting = 0;
            shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
            shapeLine.IsDynamicLineFunction = true;
            shapeLine.GradingPointKey = Key16.Parse("2324");
            shapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
            shapeLine.Key = Key16.Parse("32400");
            shapeLine.ItemColor = new DataColor("#ff408080");
            tableShapeLine.AddOrSet(shapeLine);
            // Final right-half 11-stitch section, grading point 2322; after it, both pieces carry
            // all eight shape lines.
            shapeLine = tableShapeLine.CreateItem();
            shapeLine.ShapeCurveTypeForMainLine =
                ShapeCurveType.AngularInsideForm;
            shapeLine.LineLocationForMainLine = LineLocation.RightHalf;
            shapeLine.LineSteppingXInStitches = 0;
            shapeLine.LineSteppingYInStitches = 11;
            shapeLine.LineSizeXInStitches = 0;
            shapeLine.LineSizeYInStitches = 11;
            shapeLine.LineSizeXInCm = 0;
            shapeLine.LineSizeYInCm = 3.5;
            shapeLine.SteppingFactorHandKnitting = 0;
            shapeLine.IsDynamicLineFunction = true;
            shapeLine.GradingPointKey = Key16.Parse("2322");
            shapeLine.Key = Key16.Parse("32200");
            shapeLine.ItemColor = new DataColor("#ffd09800");
            tableShapeLine.AddOrSet(shapeLine);
        }
    }
}
