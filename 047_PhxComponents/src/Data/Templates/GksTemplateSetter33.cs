/*
 * Writes one fixed grading setup into the given IShapeCollection for fabric pieces 51 and 52,
 * which the comments call front and back. SetTemplateData selects a size GUID and adds twelve
 * measurement entries to the dimensioning table. It then adds sixteen grading points joined in
 * mirror pairs, finds or creates the shape size with that GUID, and gives each piece eight shape
 * lines. The passes share only key numbers and that GUID: dimensioning records and shape lines
 * name the points 1321–1328 and 2321–2328 that the grading table pairs. A piece with no single
 * shape gets a new one; an existing one has the same lines spliced in.
 */
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using System;
using System.Linq;


namespace Phx.Components.Data.Templates;

/// <summary>
/// GuidAttribute fixes the GUID that Type.GUID reports for this class, so the value is the same in
/// every build; changing it gives the type a different identity to any code that looks it up by
/// that GUID.
/// </summary>
[System.Runtime.InteropServices.Guid("354e1283-d72b-4725-a406-380192c1ab52")]
public sealed class GksTemplateSetter33 : IGksTemplateSetter
{
	/// <summary>
	/// Holds no state of its own: every value written comes from literals in the body, and only
	/// what shapeData already contains (an existing size or single shape) changes the path taken. A
	/// null shapeData throws NullReferenceException on the first statement.
	/// </summary>
	public void SetTemplateData(IShapeCollection shapeData)
	{
        // Set current size
        shapeData.Grading.SelectedShapeSizeId = System.Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");


        #region Dimensioning Table

        // All twelve dimensioning entries go into this one table; the reference is read once and
        // reused for every AddOrSet call below.
        ITableRefDimensioning tableDimensioning = shapeData.Grading.TableDimensioning;


        // item, dimensioningSize and concreteDimensioning are reassigned for each entry rather
        // than declared per block, so every block starts with a fresh CreateItem or Create call
        // before it sets any field.
        ITableItemRefDimensioning item;
        // Declared here but first assigned in the shape part, where it holds the size found or
        // created for the selected GUID.
        IShapeSizeData currentShapeSize;
        ISizeSpecificDimensioningData dimensioningSize;
        IConcreteDimensioningData concreteDimensioning;

        // front part
        // Brustweite
        // Rip width
        item = tableDimensioning.CreateItem();
        // IsHorizontal is set to true on the six entries for measurements 5000, 5900 and 6100; the
        // later entries for 7000, 8900 and formula 15000 leave it at whatever CreateItem starts
        // with.
        item.IsHorizontal = true;
        // Piece 51 uses grading points numbered 13xx; piece 52 uses the same numbers plus 1000, so
        // 1321 becomes 2321.
        item.FabricPieceKey = new Key16(51);
        // Every dimensioning item and every grading point item in this method carries this same
        // ShapeTypeControlId GUID.
        item.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
        // Item keys are the measurement key plus the fabric piece key: 5000 + 51 = 5051 here and
        // 5000 + 52 = 5052 for the back, and the same holds for 5951, 6151, 7051, 8951 and 15051,
        // which keeps front and back keys distinct.
        item.Key = new Key16(5051);
        // Front and back entries share this measurement key; only Key and FabricPieceKey tell them
        // apart.
        item.MeasurementKey = new Key16(5000);

        // Each entry gets exactly one size-specific record, created from the item and then
        // attached with AddSizeSpecificDimensioningData.
        dimensioningSize = item.CreateSizeSpecificDimensioningData();
        // This GUID text matches SelectedShapeSizeId above and the shape size lookup below;
        // changing it in one place only would tie the record to a different size. Guid.Parse and
        // new Guid(string) read the same text to the same value.
        dimensioningSize.ShapeSizeId = new System.Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        // The front entry carries no correction; its back counterpart sets 1.5 cm and 9 stitches.
        item.AddSizeSpecificDimensioningData(dimensioningSize);

        // A concrete record names a start and an end grading point. This entry gets two, and each
        // joins a point to its own mirror partner in the grading table below: 1321 with 1322, and
        // 1323 with 1324.
        concreteDimensioning = item.CreateConcreteDimensioningData();
        concreteDimensioning.StartGradingPointKey = new Key16(1321);
        concreteDimensioning.EndGradingPointKey = new Key16(1322);
        // Factor is 1 on every concrete record in the method; Offset is 0 except on the first 6100
        // pair (-4), the 7000 record (6), the 8900 record (4) and the 15000 record (-4).
        concreteDimensioning.Factor = 1;
        concreteDimensioning.Offset = 0;
        item.AddConcreteDimensioningData(concreteDimensioning);

        // Second segment of the same entry, created fresh from the item rather than by editing the
        // record just attached.
        concreteDimensioning = item.CreateConcreteDimensioningData();
        concreteDimensioning.StartGradingPointKey = new Key16(1323);
        concreteDimensioning.EndGradingPointKey = new Key16(1324);
        concreteDimensioning.Factor = 1;
        concreteDimensioning.Offset = 0;
        item.AddConcreteDimensioningData(concreteDimensioning);

        // The entry is handed to the table only after its size-specific and concrete records are
        // attached.
        tableDimensioning.AddOrSet(item);
        // back part
        // Brustweite
        // Rip width
        item = tableDimensioning.CreateItem();
        item.IsHorizontal = true;
        // Back piece: same measurement 5000, key 5052, and grading points shifted up by 1000.
        item.FabricPieceKey = new Key16(52);
        item.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
        item.Key = new Key16(5052);
        item.MeasurementKey = new Key16(5000);

        dimensioningSize = item.CreateSizeSpecificDimensioningData();
        dimensioningSize.ShapeSizeId = new System.Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        // Only the back entries for 5000, 5900 and 6100 carry this 1.5 cm / 9 stitch correction;
        // both 15000 entries carry 0.5 cm / 2 stitches, and the rest carry none.
        dimensioningSize.CorrectionInCm = 1.5;
        dimensioningSize.CorrectionInStitches = 9;
        item.AddSizeSpecificDimensioningData(dimensioningSize);

        concreteDimensioning = item.CreateConcreteDimensioningData();
        // 2321 to 2324 are the back copies of 1321 to 1324, paired in the same way.
        concreteDimensioning.StartGradingPointKey = new Key16(2321);
        concreteDimensioning.EndGradingPointKey = new Key16(2322);
        concreteDimensioning.Factor = 1;
        concreteDimensioning.Offset = 0;
        item.AddConcreteDimensioningData(concreteDimensioning);

        concreteDimensioning = item.CreateConcreteDimensioningData();
        concreteDimensioning.StartGradingPointKey = new Key16(2323);
        concreteDimensioning.EndGradingPointKey = new Key16(2324);
        concreteDimensioning.Factor = 1;
        concreteDimensioning.Offset = 0;
        item.AddConcreteDimensioningData(concreteDimensioning);

        // Each AddOrSet call in this table passes a different Key, so no two of the twelve entries
        // share one.
        tableDimensioning.AddOrSet(item);
        // Armkugelkreis (OK? udn in US Grö. kont. Auspannen)
        // Armsalutation (Sleeve cap (stretched in US size))
        // front part
        item = tableDimensioning.CreateItem();
        // Measurement 5900 uses the same piece keys and the next two mirror pairs, 1325 with 1326
        // and 1327 with 1328.
        item.IsHorizontal = true;
        item.FabricPieceKey = new Key16(51);
        item.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
        // 5900 + 51 = 5951, following the same key rule.
        item.Key = new Key16(5951);
        item.MeasurementKey = new Key16(5900);

        dimensioningSize = item.CreateSizeSpecificDimensioningData();
        dimensioningSize.ShapeSizeId = new System.Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        // No correction on the front entry, as with 5051.
        item.AddSizeSpecificDimensioningData(dimensioningSize);

        concreteDimensioning = item.CreateConcreteDimensioningData();
        concreteDimensioning.StartGradingPointKey = new Key16(1325);
        concreteDimensioning.EndGradingPointKey = new Key16(1326);
        concreteDimensioning.Factor = 1;
        concreteDimensioning.Offset = 0;
        item.AddConcreteDimensioningData(concreteDimensioning);

        concreteDimensioning = item.CreateConcreteDimensioningData();
        concreteDimensioning.StartGradingPointKey = new Key16(1327);
        concreteDimensioning.EndGradingPointKey = new Key16(1328);
        concreteDimensioning.Factor = 1;
        concreteDimensioning.Offset = 0;
        item.AddConcreteDimensioningData(concreteDimensioning);

        tableDimensioning.AddOrSet(item);


        // back part
        item = tableDimensioning.CreateItem();
        item.IsHorizontal = true;
        // Back copy of the 5900 entry: key 5952, points 2325 to 2328.
        item.FabricPieceKey = new Key16(52);
        item.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
        item.Key = new Key16(5952);
        item.MeasurementKey = new Key16(5900);

        dimensioningSize = item.CreateSizeSpecificDimensioningData();
        dimensioningSize.ShapeSizeId = new System.Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        // Same 1.5 cm / 9 stitch back correction as on 5052.
        dimensioningSize.CorrectionInCm = 1.5;
        dimensioningSize.CorrectionInStitches = 9;
        item.AddSizeSpecificDimensioningData(dimensioningSize);

        concreteDimensioning = item.CreateConcreteDimensioningData();
        concreteDimensioning.StartGradingPointKey = new Key16(2325);
        concreteDimensioning.EndGradingPointKey = new Key16(2326);
        concreteDimensioning.Factor = 1;
        concreteDimensioning.Offset = 0;
        item.AddConcreteDimensioningData(concreteDimensioning);

        concreteDimensioning = item.CreateConcreteDimensioningData();
        concreteDimensioning.StartGradingPointKey = new Key16(2327);
        concreteDimensioning.EndGradingPointKey = new Key16(2328);
        concreteDimensioning.Factor = 1;
        concreteDimensioning.Offset = 0;
        item.AddConcreteDimensioningData(concreteDimensioning);

        tableDimensioning.AddOrSet(item);
        // Armlochtiefe
        // length of armhole
        // front part
        item = tableDimensioning.CreateItem();
        // Measurement 6100 is the last one with IsHorizontal set. Its points 1301 to 1304 are
        // added by this method neither to the grading table nor to any shape line, so here they
        // appear only in dimensioning records.
        item.IsHorizontal = true;
        item.FabricPieceKey = new Key16(51);
        item.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
        // 6100 + 51 = 6151.
        item.Key = new Key16(6151);
        item.MeasurementKey = new Key16(6100);

        dimensioningSize = item.CreateSizeSpecificDimensioningData();
        dimensioningSize.ShapeSizeId = new System.Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        item.AddSizeSpecificDimensioningData(dimensioningSize);

        concreteDimensioning = item.CreateConcreteDimensioningData();
        concreteDimensioning.StartGradingPointKey = new Key16(1301);
        concreteDimensioning.EndGradingPointKey = new Key16(1302);
        concreteDimensioning.Factor = 1;
        // The -4 offset applies to the 1301–1302 pair only; the 1303–1304 pair keeps 0.
        concreteDimensioning.Offset = -4;
        item.AddConcreteDimensioningData(concreteDimensioning);

        concreteDimensioning = item.CreateConcreteDimensioningData();
        concreteDimensioning.StartGradingPointKey = new Key16(1303);
        concreteDimensioning.EndGradingPointKey = new Key16(1304);
        concreteDimensioning.Factor = 1;
        concreteDimensioning.Offset = 0;
        item.AddConcreteDimensioningData(concreteDimensioning);

        tableDimensioning.AddOrSet(item);


        // back part
        item = tableDimensioning.CreateItem();
        item.IsHorizontal = true;
        item.FabricPieceKey = new Key16(52);
        item.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
        // 6100 + 52 = 6152.
        item.Key = new Key16(6152);
        item.MeasurementKey = new Key16(6100);

        dimensioningSize = item.CreateSizeSpecificDimensioningData();
        dimensioningSize.ShapeSizeId = new System.Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        // Same back correction as on 5052 and 5952.
        dimensioningSize.CorrectionInCm = 1.5;
        dimensioningSize.CorrectionInStitches = 9;
        item.AddSizeSpecificDimensioningData(dimensioningSize);

        concreteDimensioning = item.CreateConcreteDimensioningData();
        // Back copy of the 1301–1302 pair, with the same -4 offset.
        concreteDimensioning.StartGradingPointKey = new Key16(2301);
        concreteDimensioning.EndGradingPointKey = new Key16(2302);
        concreteDimensioning.Factor = 1;
        concreteDimensioning.Offset = -4;
        item.AddConcreteDimensioningData(concreteDimensioning);

        concreteDimensioning = item.CreateConcreteDimensioningData();
        concreteDimensioning.StartGradingPointKey = new Key16(2303);
        concreteDimensioning.EndGradingPointKey = new Key16(2304);
        concreteDimensioning.Factor = 1;
        concreteDimensioning.Offset = 0;
        item.AddConcreteDimensioningData(concreteDimensioning);

        tableDimensioning.AddOrSet(item);
        // Merk Länge / Remarked length
        // front part
        item = tableDimensioning.CreateItem();
        // From here on IsHorizontal is never set, and each entry has a single concrete record.
        item.FabricPieceKey = new Key16(51);
        item.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
        // 7000 + 51 = 7051.
        item.Key = new Key16(7051);
        item.MeasurementKey = new Key16(7000);

        dimensioningSize = item.CreateSizeSpecificDimensioningData();
        dimensioningSize.ShapeSizeId = new System.Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        item.AddSizeSpecificDimensioningData(dimensioningSize);

        concreteDimensioning = item.CreateConcreteDimensioningData();
        concreteDimensioning.StartGradingPointKey = new Key16(1326);
        concreteDimensioning.EndGradingPointKey = new Key16(1328);
        concreteDimensioning.Factor = 1;
        // Offset 6 on this single record.
        concreteDimensioning.Offset = 6;
        item.AddConcreteDimensioningData(concreteDimensioning);

        tableDimensioning.AddOrSet(item);


        // back part
        item = tableDimensioning.CreateItem();
        item.FabricPieceKey = new Key16(52);
        item.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
        // 7000 + 52 = 7052.
        item.Key = new Key16(7052);
        item.MeasurementKey = new Key16(7000);

        dimensioningSize = item.CreateSizeSpecificDimensioningData();
        dimensioningSize.ShapeSizeId = new System.Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        item.AddSizeSpecificDimensioningData(dimensioningSize);

        concreteDimensioning = item.CreateConcreteDimensioningData();
        // Back copy from 2326 to 2328, with the same offset 6.
        concreteDimensioning.StartGradingPointKey = new Key16(2326);
        concreteDimensioning.EndGradingPointKey = new Key16(2328);
        concreteDimensioning.Factor = 1;
        concreteDimensioning.Offset = 6;
        item.AddConcreteDimensioningData(concreteDimensioning);

        tableDimensioning.AddOrSet(item);

        // Merk Salutation / Remarked slueve cap
        // front part
        item = tableDimensioning.CreateItem();
        // Measurement 8900 again has one record and no correction.
        item.FabricPieceKey = new Key16(51);
        item.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
        // 8900 + 51 = 8951.
        item.Key = new Key16(8951);
        item.MeasurementKey = new Key16(8900);

        dimensioningSize = item.CreateSizeSpecificDimensioningData();
        dimensioningSize.ShapeSizeId = new System.Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        item.AddSizeSpecificDimensioningData(dimensioningSize);

        concreteDimensioning = item.CreateConcreteDimensioningData();
        // This record and its back copy are the only ones whose start key is higher than the end
        // key (1324 down to 1322); every other record runs in ascending key order, so swapping
        // them changes which point is the start.
        concreteDimensioning.StartGradingPointKey = new Key16(1324);
        concreteDimensioning.EndGradingPointKey = new Key16(1322);
        concreteDimensioning.Factor = 1;
        // Offset 4 on this record.
        concreteDimensioning.Offset = 4;
        item.AddConcreteDimensioningData(concreteDimensioning);

        tableDimensioning.AddOrSet(item);


        // back part
        item = tableDimensioning.CreateItem();
        item.FabricPieceKey = new Key16(52);
        item.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
        // 8900 + 52 = 8952.
        item.Key = new Key16(8952);
        item.MeasurementKey = new Key16(8900);

        dimensioningSize = item.CreateSizeSpecificDimensioningData();
        dimensioningSize.ShapeSizeId = new System.Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        item.AddSizeSpecificDimensioningData(dimensioningSize);

        concreteDimensioning = item.CreateConcreteDimensioningData();
        // Same reversed order on the back, from 2324 down to 2322.
        concreteDimensioning.StartGradingPointKey = new Key16(2324);
        concreteDimensioning.EndGradingPointKey = new Key16(2322);
        concreteDimensioning.Factor = 1;
        concreteDimensioning.Offset = 4;
        item.AddConcreteDimensioningData(concreteDimensioning);

        tableDimensioning.AddOrSet(item);


        // Länge Vorderteil
        // length of front
        // front part
        item = tableDimensioning.CreateItem();
        // The 15000 entries set FormulaKey where the others set MeasurementKey, and leave
        // MeasurementKey unset.
        item.FabricPieceKey = new Key16(51);
        item.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
        // 15000 + 51 = 15051: the same key rule, with the formula key in place of the measurement
        // key.
        item.Key = new Key16(15051);
        item.FormulaKey = new Key16(15000);

        dimensioningSize = item.CreateSizeSpecificDimensioningData();
        dimensioningSize.ShapeSizeId = new System.Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        // Both 15000 entries carry 0.5 cm and 2 stitches; this is the only correction on a front
        // entry in the table.
        dimensioningSize.CorrectionInCm = 0.5;
        dimensioningSize.CorrectionInStitches = 2;
        item.AddSizeSpecificDimensioningData(dimensioningSize);

        concreteDimensioning = item.CreateConcreteDimensioningData();
        // One record from 1301 to 1327, running from the first 6100 point to a 5900 point.
        concreteDimensioning.StartGradingPointKey = new Key16(1301);
        concreteDimensioning.EndGradingPointKey = new Key16(1327);
        concreteDimensioning.Factor = 1;
        // Offset -4, as on the 1301–1302 pair.
        concreteDimensioning.Offset = -4;
        item.AddConcreteDimensioningData(concreteDimensioning);

        tableDimensioning.AddOrSet(item);


        // back part
        item = tableDimensioning.CreateItem();
        item.FabricPieceKey = new Key16(52);
        item.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
        // 15000 + 52 = 15052.
        item.Key = new Key16(15052);
        item.FormulaKey = new Key16(15000);

        dimensioningSize = item.CreateSizeSpecificDimensioningData();
        dimensioningSize.ShapeSizeId = new System.Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        // Same 0.5 cm / 2 stitch correction as the front entry.
        dimensioningSize.CorrectionInCm = 0.5;
        dimensioningSize.CorrectionInStitches = 2;
        item.AddSizeSpecificDimensioningData(dimensioningSize);

        concreteDimensioning = item.CreateConcreteDimensioningData();
        // Back copy from 2301 to 2327, with offset -4.
        concreteDimensioning.StartGradingPointKey = new Key16(2301);
        concreteDimensioning.EndGradingPointKey = new Key16(2327);
        concreteDimensioning.Factor = 1;
        concreteDimensioning.Offset = -4;
        item.AddConcreteDimensioningData(concreteDimensioning);

        // Last dimensioning entry: twelve in all, six per piece.
        tableDimensioning.AddOrSet(item);

        #endregion

        #region Grading type table

        // front
        ITableRefGradingPoint tableGradingPoint = shapeData.Grading.TableGradingPoint;
        // item_extra1 and dependency_extra1 are reused for all sixteen grading point items, eight
        // per piece.
        ITableItemRefGradingPoint item_extra1;
        IGradingPointDependencyRef dependency_extra1;


        // Each grading item is created from the table, given its piece key, one Mirror dependency
        // and then its own Key before AddOrSet.
        item_extra1 = tableGradingPoint.CreateItem();
        item_extra1.FabricPieceKey = new Key16(51);

        // CreateDependency takes the dependency kind up front; every dependency in the method is
        // Mirror.
        dependency_extra1 = item_extra1.CreateDependency(GradingPointDependendyKind.Mirror);

        // All mirror dependencies here use the vertical axis.
        dependency_extra1.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
        // 1327 names 1328 as its mirror. The pair is entered from both sides, because the 1328
        // item further down names 1327.
        dependency_extra1.KindMirrorGradingPointMirrored = new Key16(1328);
        // The dependency is attached before ShapeTypeControlId and Key are set; the item reaches
        // the table only after all three are set.
        item_extra1.AddDependency(dependency_extra1);
        item_extra1.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
        // Point 1327 is the grading point of the 32700 shape line.
        item_extra1.Key = new Key16(1327);

        tableGradingPoint.AddOrSet(item_extra1);


        // Piece 51 has four mirror pairs, 1321/1322, 1323/1324, 1325/1326 and 1327/1328, each
        // entered once from each side, which gives its eight items.
        item_extra1 = tableGradingPoint.CreateItem();
        item_extra1.FabricPieceKey = new Key16(51);

        dependency_extra1 = item_extra1.CreateDependency(GradingPointDependendyKind.Mirror);

        dependency_extra1.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
        dependency_extra1.KindMirrorGradingPointMirrored = new Key16(1326);
        item_extra1.AddDependency(dependency_extra1);
        item_extra1.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
        item_extra1.Key = new Key16(1325);

        tableGradingPoint.AddOrSet(item_extra1);


        item_extra1 = tableGradingPoint.CreateItem();
        item_extra1.FabricPieceKey = new Key16(51);

        dependency_extra1 = item_extra1.CreateDependency(GradingPointDependendyKind.Mirror);

        dependency_extra1.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
        dependency_extra1.KindMirrorGradingPointMirrored = new Key16(1324);
        item_extra1.AddDependency(dependency_extra1);
        item_extra1.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
        item_extra1.Key = new Key16(1323);

        tableGradingPoint.AddOrSet(item_extra1);


        item_extra1 = tableGradingPoint.CreateItem();
        item_extra1.FabricPieceKey = new Key16(51);

        dependency_extra1 = item_extra1.CreateDependency(GradingPointDependendyKind.Mirror);

        dependency_extra1.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
        dependency_extra1.KindMirrorGradingPointMirrored = new Key16(1322);
        item_extra1.AddDependency(dependency_extra1);
        item_extra1.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
        item_extra1.Key = new Key16(1321);

        tableGradingPoint.AddOrSet(item_extra1);


        // Reverse side of the first pair: 1328 names 1327.
        item_extra1 = tableGradingPoint.CreateItem();
        item_extra1.FabricPieceKey = new Key16(51);

        dependency_extra1 = item_extra1.CreateDependency(GradingPointDependendyKind.Mirror);

        dependency_extra1.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
        dependency_extra1.KindMirrorGradingPointMirrored = new Key16(1327);
        item_extra1.AddDependency(dependency_extra1);
        item_extra1.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
        item_extra1.Key = new Key16(1328);

        tableGradingPoint.AddOrSet(item_extra1);


        // Reverse side: 1326 names 1325.
        item_extra1 = tableGradingPoint.CreateItem();
        item_extra1.FabricPieceKey = new Key16(51);

        dependency_extra1 = item_extra1.CreateDependency(GradingPointDependendyKind.Mirror);

        dependency_extra1.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
        dependency_extra1.KindMirrorGradingPointMirrored = new Key16(1325);
        item_extra1.AddDependency(dependency_extra1);
        item_extra1.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
        item_extra1.Key = new Key16(1326);

        tableGradingPoint.AddOrSet(item_extra1);


        // Reverse side: 1324 names 1323.
        item_extra1 = tableGradingPoint.CreateItem();
        item_extra1.FabricPieceKey = new Key16(51);

        dependency_extra1 = item_extra1.CreateDependency(GradingPointDependendyKind.Mirror);

        dependency_extra1.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
        dependency_extra1.KindMirrorGradingPointMirrored = new Key16(1323);
        item_extra1.AddDependency(dependency_extra1);
        item_extra1.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
        item_extra1.Key = new Key16(1324);

        tableGradingPoint.AddOrSet(item_extra1);


        // Reverse side: 1322 names 1321, completing the eight front points.
        item_extra1 = tableGradingPoint.CreateItem();
        item_extra1.FabricPieceKey = new Key16(51);

        dependency_extra1 = item_extra1.CreateDependency(GradingPointDependendyKind.Mirror);

        dependency_extra1.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
        dependency_extra1.KindMirrorGradingPointMirrored = new Key16(1321);
        item_extra1.AddDependency(dependency_extra1);
        item_extra1.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
        item_extra1.Key = new Key16(1322);

        tableGradingPoint.AddOrSet(item_extra1);
        // back
        item_extra1 = tableGradingPoint.CreateItem();
        item_extra1.FabricPieceKey = new Key16(52);

        dependency_extra1 = item_extra1.CreateDependency(GradingPointDependendyKind.Mirror);

        dependency_extra1.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
        // 2327 is paired with 2328.
        dependency_extra1.KindMirrorGradingPointMirrored = new Key16(2328);
        item_extra1.AddDependency(dependency_extra1);
        item_extra1.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
        item_extra1.Key = new Key16(2327);

        tableGradingPoint.AddOrSet(item_extra1);


        item_extra1 = tableGradingPoint.CreateItem();
        item_extra1.FabricPieceKey = new Key16(52);

        dependency_extra1 = item_extra1.CreateDependency(GradingPointDependendyKind.Mirror);

        dependency_extra1.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
        // 2325 is paired with 2326.
        dependency_extra1.KindMirrorGradingPointMirrored = new Key16(2326);
        item_extra1.AddDependency(dependency_extra1);
        item_extra1.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
        item_extra1.Key = new Key16(2325);

        tableGradingPoint.AddOrSet(item_extra1);


        item_extra1 = tableGradingPoint.CreateItem();
        item_extra1.FabricPieceKey = new Key16(52);

        dependency_extra1 = item_extra1.CreateDependency(GradingPointDependendyKind.Mirror);

        dependency_extra1.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
        // 2323 is paired with 2324.
        dependency_extra1.KindMirrorGradingPointMirrored = new Key16(2324);
        item_extra1.AddDependency(dependency_extra1);
        item_extra1.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
        item_extra1.Key = new Key16(2323);

        tableGradingPoint.AddOrSet(item_extra1);


        item_extra1 = tableGradingPoint.CreateItem();
        item_extra1.FabricPieceKey = new Key16(52);

        dependency_extra1 = item_extra1.CreateDependency(GradingPointDependendyKind.Mirror);

        dependency_extra1.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
        // 2321 is paired with 2322.
        dependency_extra1.KindMirrorGradingPointMirrored = new Key16(2322);
        item_extra1.AddDependency(dependency_extra1);
        item_extra1.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
        item_extra1.Key = new Key16(2321);

        tableGradingPoint.AddOrSet(item_extra1);


        item_extra1 = tableGradingPoint.CreateItem();
        item_extra1.FabricPieceKey = new Key16(52);

        dependency_extra1 = item_extra1.CreateDependency(GradingPointDependendyKind.Mirror);

        dependency_extra1.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
        // Reverse side: 2328 names 2327.
        dependency_extra1.KindMirrorGradingPointMirrored = new Key16(2327);
        item_extra1.AddDependency(dependency_extra1);
        item_extra1.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
        item_extra1.Key = new Key16(2328);

        tableGradingPoint.AddOrSet(item_extra1);


        item_extra1 = tableGradingPoint.CreateItem();
        item_extra1.FabricPieceKey = new Key16(52);

        dependency_extra1 = item_extra1.CreateDependency(GradingPointDependendyKind.Mirror);

        dependency_extra1.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
        // Reverse side: 2326 names 2325.
        dependency_extra1.KindMirrorGradingPointMirrored = new Key16(2325);
        item_extra1.AddDependency(dependency_extra1);
        item_extra1.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
        item_extra1.Key = new Key16(2326);

        tableGradingPoint.AddOrSet(item_extra1);


        item_extra1 = tableGradingPoint.CreateItem();
        item_extra1.FabricPieceKey = new Key16(52);

        dependency_extra1 = item_extra1.CreateDependency(GradingPointDependendyKind.Mirror);

        dependency_extra1.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
        // Reverse side: 2324 names 2323.
        dependency_extra1.KindMirrorGradingPointMirrored = new Key16(2323);
        item_extra1.AddDependency(dependency_extra1);
        item_extra1.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
        item_extra1.Key = new Key16(2324);

        tableGradingPoint.AddOrSet(item_extra1);


        item_extra1 = tableGradingPoint.CreateItem();
        item_extra1.FabricPieceKey = new Key16(52);

        dependency_extra1 = item_extra1.CreateDependency(GradingPointDependendyKind.Mirror);

        dependency_extra1.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
        // Reverse side: 2322 names 2321.
        dependency_extra1.KindMirrorGradingPointMirrored = new Key16(2321);
        item_extra1.AddDependency(dependency_extra1);
        item_extra1.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
        item_extra1.Key = new Key16(2322);

        // Last grading item: sixteen in all.
        tableGradingPoint.AddOrSet(item_extra1);

        #endregion

        #region shape part

        // search for existing ShapeSize with Guid
        currentShapeSize = shapeData.ShapeSizes.FirstOrDefault(size => size.Id == Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"));
        // FirstOrDefault yields null when no size carries the selected GUID, including when
        // ShapeSizes is empty; only then is a size created.
        if (currentShapeSize == null)
        {
            // If there is no ShapeSize with the desired Id, add a new one
            currentShapeSize = shapeData.CreateShapeSize("M");
            // The created size is flagged as base and given the selected GUID, so it matches
            // SelectedShapeSizeId and the size-specific dimensioning records. A size that already
            // exists keeps its IsBase value.
            currentShapeSize.IsBase = true;
            // Assigning Id here replaces whatever Id CreateShapeSize gave the new size.
            currentShapeSize.Id = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        }


        // shapeLine1 and shapeRightHalf1 are reused for every front line; shapeRightHalf1 is
        // reused again for the back's right-half lines.
        ITableItemRefShapeLine shapeLine1;
        // In the else branches, holds the existing line key that the four left-half keys are
        // inserted against.
        Key16 keyExistingLine;
        ITableItemRefShapeLine shapeRightHalf1;


        #region Shapes for front
        // A piece counts as present when any single shape of the selected size has
        // FabricPieceKey.Key 51; in that case the else branch adds lines to it instead of building
        // a new shape.
        if (!currentShapeSize.SingleShapes.Any(siSh => siSh.FabricPieceKey.Key == 51))
        {
            // The new single shape is created against the selected size, and its base element is
            // created next, before BaseShapeElement is read.
            ISingleShapeData singleShape = shapeData.CreateNewSingleShape(currentShapeSize);
            singleShape.CreateBaseShapeElement();
            // Both new pieces get SetDimension(150, 187).
            singleShape.SetDimension(150, 187);
            // Input type Grading is set on both new shapes.
            singleShape.ShapeInputType = ShapeInputType.Grading;
            // The piece key is set last; it is the value that the presence check above matches on.
            singleShape.FabricPieceKey = new Key16(51);

            IShapeElementData shapeElement = singleShape.BaseShapeElement;

            // Geometry mirroring is switched off; instead the right half gets its own four lines,
            // marked LineLocation.RightHalf.
            shapeElement.GeometryMirrorType = MirrorKind.None;
            shapeElement.AddShapeLineKey(new Key16(32700));
            shapeElement.AddShapeLineKey(new Key16(32500));
            shapeElement.AddShapeLineKey(new Key16(32300));
            shapeElement.AddShapeLineKey(new Key16(32100));
            shapeElement.AddShapeLineKey(new Key16(32800));
            shapeElement.AddShapeLineKey(new Key16(32600));
            shapeElement.AddShapeLineKey(new Key16(32400));
            shapeElement.AddShapeLineKey(new Key16(32200));


            // Line definitions go into the single shape's own line table, under the same key
            // numbers just added to the element.
            ITableRefShapeLine tableShapeLine = singleShape.TableShapeLine;


            shapeLine1 = tableShapeLine.CreateItem();

            // Every shape line in the method uses AngularInsideForm.
            shapeLine1.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            // Stepping X and Y are 0 on the narrowing and widening lines; on the other lines
            // stepping X is 0 and stepping Y equals the line's Y size (9 or 11).
            shapeLine1.LineSteppingXInStitches = 0;
            shapeLine1.LineSteppingYInStitches = 0;
            shapeLine1.SteppingFactor = 0;

            // Sizes are set in stitches and in centimetres independently. On the front they sit
            // near three stitches per centimetre (-3 / -1 = 3, 41 / 13.5 ≈ 3.04, 42 / 14 = 3), so
            // editing one unit without the other changes that ratio.
            shapeLine1.LineSizeXInStitches = -3;
            shapeLine1.LineSizeYInStitches = 41;
            shapeLine1.LineSizeXInCm = -1;
            shapeLine1.LineSizeYInCm = 13.5;
            shapeLine1.SteppingFactorHandKnitting = 0;
            shapeLine1.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
            // IsDynamicLineFunction is true on every line.
            shapeLine1.IsDynamicLineFunction = true;

            shapeLine1.GradingPointKey = new Key16(1327);
            shapeLine1.Key = new Key16(32700);
            // Each line key has the same colour string on front and back and in both branches.
            shapeLine1.ItemColor = new DataColor("#ff80ff00");

            tableShapeLine.AddOrSet(shapeLine1);




            shapeLine1 = tableShapeLine.CreateItem();

            shapeLine1.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLine1.LineSteppingXInStitches = 0;
            shapeLine1.LineSteppingYInStitches = 9;


            shapeLine1.LineSizeXInStitches = 0;
            shapeLine1.LineSizeYInStitches = 9;
            shapeLine1.LineSizeXInCm = 0;
            shapeLine1.LineSizeYInCm = 3;
            shapeLine1.SteppingFactorHandKnitting = 0;
            shapeLine1.IsDynamicLineFunction = true;

            shapeLine1.GradingPointKey = new Key16(1325);
            shapeLine1.Key = new Key16(32500);
            shapeLine1.ItemColor = new DataColor("#ff00c0ff");

            tableShapeLine.AddOrSet(shapeLine1);




            shapeLine1 = tableShapeLine.CreateItem();

            shapeLine1.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLine1.LineSteppingXInStitches = 0;
            shapeLine1.LineSteppingYInStitches = 0;
            shapeLine1.SteppingFactor = 0;

            shapeLine1.LineSizeXInStitches = 6;
            shapeLine1.LineSizeYInStitches = 42;
            shapeLine1.LineSizeXInCm = 2;
            shapeLine1.LineSizeYInCm = 14;
            shapeLine1.SteppingFactorHandKnitting = 0;
            shapeLine1.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
            shapeLine1.IsDynamicLineFunction = true;

            shapeLine1.GradingPointKey = new Key16(1323);

            // MinStepHeightAtEnd 6 is set only on the two widening lines of each piece, 32300 and
            // 32400.
            shapeLine1.CurveParameterForMainLine.MinStepHeightAtEnd = 6;

            shapeLine1.Key = new Key16(32300);
            shapeLine1.ItemColor = new DataColor("#ff4040e0");

            tableShapeLine.AddOrSet(shapeLine1);




            shapeLine1 = tableShapeLine.CreateItem();

            shapeLine1.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLine1.LineSteppingXInStitches = 0;
            shapeLine1.LineSteppingYInStitches = 11;




            shapeLine1.LineSizeXInStitches = 0;
            shapeLine1.LineSizeYInStitches = 11;
            shapeLine1.LineSizeXInCm = 0;
            shapeLine1.LineSizeYInCm = 3.5;
            shapeLine1.SteppingFactorHandKnitting = 0;
            shapeLine1.IsDynamicLineFunction = true;

            shapeLine1.GradingPointKey = new Key16(1321);

            shapeLine1.Key = new Key16(32100);
            shapeLine1.ItemColor = new DataColor("#ff40a080");

            tableShapeLine.AddOrSet(shapeLine1);


            // Right-half lines copy their left partners' numbers unchanged, including the sign of
            // the X sizes; only LineLocation, GradingPointKey, Key and colour differ.
            shapeRightHalf1 = tableShapeLine.CreateItem();

            shapeRightHalf1.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            // The left-half lines never set LineLocationForMainLine, so they keep its default.
            shapeRightHalf1.LineLocationForMainLine = LineLocation.RightHalf;

            shapeRightHalf1.LineSteppingXInStitches = 0;
            shapeRightHalf1.LineSteppingYInStitches = 0;
            shapeRightHalf1.SteppingFactor = 0;

            shapeRightHalf1.LineSizeXInStitches = -3;
            shapeRightHalf1.LineSizeYInStitches = 41;
            shapeRightHalf1.LineSizeXInCm = -1;
            shapeRightHalf1.LineSizeYInCm = 13.5;
            shapeRightHalf1.SteppingFactorHandKnitting = 0;
            shapeRightHalf1.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
            shapeRightHalf1.IsDynamicLineFunction = true;

            shapeRightHalf1.GradingPointKey = new Key16(1328);

            shapeRightHalf1.Key = new Key16(32800);
            shapeRightHalf1.ItemColor = new DataColor("#ff808080");

            tableShapeLine.AddOrSet(shapeRightHalf1);

            // 32600 partners 32500 through points 1326 and 1325.
            shapeRightHalf1 = tableShapeLine.CreateItem();

            shapeRightHalf1.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeRightHalf1.LineLocationForMainLine = LineLocation.RightHalf;

            shapeRightHalf1.LineSteppingXInStitches = 0;
            shapeRightHalf1.LineSteppingYInStitches = 9;


            shapeRightHalf1.LineSizeXInStitches = 0;
            shapeRightHalf1.LineSizeYInStitches = 9;
            shapeRightHalf1.LineSizeXInCm = 0;
            shapeRightHalf1.LineSizeYInCm = 3;
            shapeRightHalf1.SteppingFactorHandKnitting = 0;
            shapeRightHalf1.IsDynamicLineFunction = true;

            shapeRightHalf1.GradingPointKey = new Key16(1326);

            shapeRightHalf1.Key = new Key16(32600);
            shapeRightHalf1.ItemColor = new DataColor("#ffa0a0e0");

            tableShapeLine.AddOrSet(shapeRightHalf1);

            shapeRightHalf1 = tableShapeLine.CreateItem();

            shapeRightHalf1.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeRightHalf1.LineLocationForMainLine = LineLocation.RightHalf;

            shapeRightHalf1.LineSteppingXInStitches = 0;
            shapeRightHalf1.LineSteppingYInStitches = 0;
            shapeRightHalf1.SteppingFactor = 0;

            shapeRightHalf1.LineSizeXInStitches = 6;
            shapeRightHalf1.LineSizeYInStitches = 42;
            shapeRightHalf1.LineSizeXInCm = 2;
            shapeRightHalf1.LineSizeYInCm = 14;
            shapeRightHalf1.SteppingFactorHandKnitting = 0;
            shapeRightHalf1.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
            shapeRightHalf1.IsDynamicLineFunction = true;

            shapeRightHalf1.GradingPointKey = new Key16(1324);
            shapeRightHalf1.CurveParameterForMainLine.MinStepHeightAtEnd = 6;

            shapeRightHalf1.Key = new Key16(32400);
            shapeRightHalf1.ItemColor = new DataColor("#ff408080");

            tableShapeLine.AddOrSet(shapeRightHalf1);

            // 32200 partners 32100 through points 1322 and 1321; it is the last front line in this
            // branch.
            shapeRightHalf1 = tableShapeLine.CreateItem();

            shapeRightHalf1.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeRightHalf1.LineLocationForMainLine = LineLocation.RightHalf;

            shapeRightHalf1.LineSteppingXInStitches = 0;
            shapeRightHalf1.LineSteppingYInStitches = 11;




            shapeRightHalf1.LineSizeXInStitches = 0;
            shapeRightHalf1.LineSizeYInStitches = 11;
            shapeRightHalf1.LineSizeXInCm = 0;
            shapeRightHalf1.LineSizeYInCm = 3.5;
            shapeRightHalf1.SteppingFactorHandKnitting = 0;
            shapeRightHalf1.IsDynamicLineFunction = true;

            shapeRightHalf1.GradingPointKey = new Key16(1322);

            shapeRightHalf1.Key = new Key16(32200);
            shapeRightHalf1.ItemColor = new DataColor("#ffd09800");

            tableShapeLine.AddOrSet(shapeRightHalf1);
        }
        else
        {
            // Any returned true for the same predicate just above, so FirstOrDefault finds a shape
            // here and singleShape is not null; when several shapes have key 51, the first is
            // used.
            ISingleShapeData singleShape = currentShapeSize.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 51);

            // In this branch only the element's key list and the line table change; the existing
            // shape keeps its dimension, input type and mirror type.
            IShapeElementData shapeElement = singleShape.BaseShapeElement;

            // The anchor is the first existing key that is a multiple of 200. Of the eight keys
            // used here, the right-half ones qualify (32800 % 200 = 0) and the left-half ones do
            // not (32700 % 200 = 100). With no match, the anchor is default(Key16).
            keyExistingLine = shapeElement.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0);

            // The four left keys are each inserted against the same anchor, in the order 32700,
            // 32500, 32300, 32100; where they land relative to it is up to InsertShapeLineKey.
            shapeElement.InsertShapeLineKey(new Key16(32700), keyExistingLine);
            shapeElement.InsertShapeLineKey(new Key16(32500), keyExistingLine);
            shapeElement.InsertShapeLineKey(new Key16(32300), keyExistingLine);
            shapeElement.InsertShapeLineKey(new Key16(32100), keyExistingLine);
            // Right-half keys are appended with AddShapeLineKey, as in the new-shape branch.
            shapeElement.AddShapeLineKey(new Key16(32800));
            shapeElement.AddShapeLineKey(new Key16(32600));
            shapeElement.AddShapeLineKey(new Key16(32400));
            shapeElement.AddShapeLineKey(new Key16(32200));


            // The eight line definitions below repeat the new-shape branch value for value, so a
            // change to a front line belongs in both branches.
            ITableRefShapeLine tableShapeLine = singleShape.TableShapeLine;


            // Same 32700 narrowing line as in the new-shape branch, point 1327.
            shapeLine1 = tableShapeLine.CreateItem();

            shapeLine1.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLine1.LineSteppingXInStitches = 0;
            shapeLine1.LineSteppingYInStitches = 0;
            shapeLine1.SteppingFactor = 0;

            shapeLine1.LineSizeXInStitches = -3;
            shapeLine1.LineSizeYInStitches = 41;
            shapeLine1.LineSizeXInCm = -1;
            shapeLine1.LineSizeYInCm = 13.5;
            shapeLine1.SteppingFactorHandKnitting = 0;
            shapeLine1.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
            shapeLine1.IsDynamicLineFunction = true;

            shapeLine1.GradingPointKey = new Key16(1327);
            shapeLine1.Key = new Key16(32700);
            shapeLine1.ItemColor = new DataColor("#ff80ff00");

            tableShapeLine.AddOrSet(shapeLine1);




            // Same 32500 line: 9 stitches / 3 cm, point 1325.
            shapeLine1 = tableShapeLine.CreateItem();

            shapeLine1.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLine1.LineSteppingXInStitches = 0;
            shapeLine1.LineSteppingYInStitches = 9;


            shapeLine1.LineSizeXInStitches = 0;
            shapeLine1.LineSizeYInStitches = 9;
            shapeLine1.LineSizeXInCm = 0;
            shapeLine1.LineSizeYInCm = 3;
            shapeLine1.SteppingFactorHandKnitting = 0;
            shapeLine1.IsDynamicLineFunction = true;

            shapeLine1.GradingPointKey = new Key16(1325);
            shapeLine1.Key = new Key16(32500);
            shapeLine1.ItemColor = new DataColor("#ff00c0ff");

            tableShapeLine.AddOrSet(shapeLine1);




            // Same 32300 widening line: 6 / 42 stitches, 2 / 14 cm, point 1323.
            shapeLine1 = tableShapeLine.CreateItem();

            shapeLine1.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLine1.LineSteppingXInStitches = 0;
            shapeLine1.LineSteppingYInStitches = 0;
            shapeLine1.SteppingFactor = 0;

            shapeLine1.LineSizeXInStitches = 6;
            shapeLine1.LineSizeYInStitches = 42;
            shapeLine1.LineSizeXInCm = 2;
            shapeLine1.LineSizeYInCm = 14;
            shapeLine1.SteppingFactorHandKnitting = 0;
            shapeLine1.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
            shapeLine1.IsDynamicLineFunction = true;

            shapeLine1.GradingPointKey = new Key16(1323);
            shapeLine1.CurveParameterForMainLine.MinStepHeightAtEnd = 6;

            shapeLine1.Key = new Key16(32300);
            shapeLine1.ItemColor = new DataColor("#ff4040e0");

            tableShapeLine.AddOrSet(shapeLine1);




            // Same 32100 line: 11 stitches / 3.5 cm, point 1321.
            shapeLine1 = tableShapeLine.CreateItem();

            shapeLine1.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLine1.LineSteppingXInStitches = 0;
            shapeLine1.LineSteppingYInStitches = 11;




            shapeLine1.LineSizeXInStitches = 0;
            shapeLine1.LineSizeYInStitches = 11;
            shapeLine1.LineSizeXInCm = 0;
            shapeLine1.LineSizeYInCm = 3.5;
            shapeLine1.SteppingFactorHandKnitting = 0;
            shapeLine1.IsDynamicLineFunction = true;

            shapeLine1.GradingPointKey = new Key16(1321);

            shapeLine1.Key = new Key16(32100);
            shapeLine1.ItemColor = new DataColor("#ff40a080");

            tableShapeLine.AddOrSet(shapeLine1);


            // Right-half lines as in the new-shape branch: keys 32800, 32600, 32400 and 32200 on
            // points 1328, 1326, 1324 and 1322.
            shapeRightHalf1 = tableShapeLine.CreateItem();

            shapeRightHalf1.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeRightHalf1.LineLocationForMainLine = LineLocation.RightHalf;

            shapeRightHalf1.LineSteppingXInStitches = 0;
            shapeRightHalf1.LineSteppingYInStitches = 0;
            shapeRightHalf1.SteppingFactor = 0;

            shapeRightHalf1.LineSizeXInStitches = -3;
            shapeRightHalf1.LineSizeYInStitches = 41;
            shapeRightHalf1.LineSizeXInCm = -1;
            shapeRightHalf1.LineSizeYInCm = 13.5;
            shapeRightHalf1.SteppingFactorHandKnitting = 0;
            shapeRightHalf1.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
            shapeRightHalf1.IsDynamicLineFunction = true;

            shapeRightHalf1.GradingPointKey = new Key16(1328);

            shapeRightHalf1.Key = new Key16(32800);
            shapeRightHalf1.ItemColor = new DataColor("#ff808080");

            tableShapeLine.AddOrSet(shapeRightHalf1);

            shapeRightHalf1 = tableShapeLine.CreateItem();

            shapeRightHalf1.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeRightHalf1.LineLocationForMainLine = LineLocation.RightHalf;

            shapeRightHalf1.LineSteppingXInStitches = 0;
            shapeRightHalf1.LineSteppingYInStitches = 9;


            shapeRightHalf1.LineSizeXInStitches = 0;
            shapeRightHalf1.LineSizeYInStitches = 9;
            shapeRightHalf1.LineSizeXInCm = 0;
            shapeRightHalf1.LineSizeYInCm = 3;
            shapeRightHalf1.SteppingFactorHandKnitting = 0;
            shapeRightHalf1.IsDynamicLineFunction = true;

            shapeRightHalf1.GradingPointKey = new Key16(1326);

            shapeRightHalf1.Key = new Key16(32600);
            shapeRightHalf1.ItemColor = new DataColor("#ffa0a0e0");

            tableShapeLine.AddOrSet(shapeRightHalf1);

            shapeRightHalf1 = tableShapeLine.CreateItem();

            shapeRightHalf1.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeRightHalf1.LineLocationForMainLine = LineLocation.RightHalf;

            shapeRightHalf1.LineSteppingXInStitches = 0;
            shapeRightHalf1.LineSteppingYInStitches = 0;
            shapeRightHalf1.SteppingFactor = 0;

            shapeRightHalf1.LineSizeXInStitches = 6;
            shapeRightHalf1.LineSizeYInStitches = 42;
            shapeRightHalf1.LineSizeXInCm = 2;
            shapeRightHalf1.LineSizeYInCm = 14;
            shapeRightHalf1.SteppingFactorHandKnitting = 0;
            shapeRightHalf1.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
            shapeRightHalf1.IsDynamicLineFunction = true;

            shapeRightHalf1.GradingPointKey = new Key16(1324);
            shapeRightHalf1.CurveParameterForMainLine.MinStepHeightAtEnd = 6;

            shapeRightHalf1.Key = new Key16(32400);
            shapeRightHalf1.ItemColor = new DataColor("#ff408080");

            tableShapeLine.AddOrSet(shapeRightHalf1);

            shapeRightHalf1 = tableShapeLine.CreateItem();

            shapeRightHalf1.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeRightHalf1.LineLocationForMainLine = LineLocation.RightHalf;

            shapeRightHalf1.LineSteppingXInStitches = 0;
            shapeRightHalf1.LineSteppingYInStitches = 11;


            shapeRightHalf1.LineSizeXInStitches = 0;
            shapeRightHalf1.LineSizeYInStitches = 11;
            shapeRightHalf1.LineSizeXInCm = 0;
            shapeRightHalf1.LineSizeYInCm = 3.5;
            shapeRightHalf1.SteppingFactorHandKnitting = 0;
            shapeRightHalf1.IsDynamicLineFunction = true;

            shapeRightHalf1.GradingPointKey = new Key16(1322);

            shapeRightHalf1.Key = new Key16(32200);
            shapeRightHalf1.ItemColor = new DataColor("#ffd09800");

            tableShapeLine.AddOrSet(shapeRightHalf1);
        }

        #endregion

        #region Shapes for back


        // shapeLine2 takes the role of shapeLine1 for the back piece; shapeRightHalf1 still
        // carries the back's right-half lines.
        ITableItemRefShapeLine shapeLine2;

        // Same presence check for piece 52, against the same selected size.
        if (!currentShapeSize.SingleShapes.Any(siSh => siSh.FabricPieceKey.Key == 52))
        {
            ISingleShapeData singleShape = shapeData.CreateNewSingleShape(currentShapeSize);
            singleShape.CreateBaseShapeElement();
            // Same dimension and input type as the front.
            singleShape.SetDimension(150, 187);
            singleShape.ShapeInputType = ShapeInputType.Grading;
            singleShape.FabricPieceKey = new Key16(52);


            IShapeElementData shapeElement = singleShape.BaseShapeElement;

            shapeElement.GeometryMirrorType = MirrorKind.None;
            // Same eight line keys in the same order. Line keys are not offset by piece, because
            // each single shape writes to its own TableShapeLine.
            shapeElement.AddShapeLineKey(new Key16(32700));
            shapeElement.AddShapeLineKey(new Key16(32500));
            shapeElement.AddShapeLineKey(new Key16(32300));
            shapeElement.AddShapeLineKey(new Key16(32100));
            shapeElement.AddShapeLineKey(new Key16(32800));
            shapeElement.AddShapeLineKey(new Key16(32600));
            shapeElement.AddShapeLineKey(new Key16(32400));
            shapeElement.AddShapeLineKey(new Key16(32200));


            ITableRefShapeLine tableShapeLine = singleShape.TableShapeLine;


            // Back 32700, point 2327: the same -3 / 41 stitches as the front, but -0.9 / 13.9 cm
            // instead of -1 / 13.5.
            shapeLine2 = tableShapeLine.CreateItem();

            shapeLine2.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLine2.LineSteppingXInStitches = 0;
            shapeLine2.LineSteppingYInStitches = 0;
            shapeLine2.SteppingFactor = 0;

            shapeLine2.LineSizeXInStitches = -3;
            shapeLine2.LineSizeYInStitches = 41;
            shapeLine2.LineSizeXInCm = -0.9;
            shapeLine2.LineSizeYInCm = 13.9;
            shapeLine2.SteppingFactorHandKnitting = 0;
            shapeLine2.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
            shapeLine2.IsDynamicLineFunction = true;

            shapeLine2.GradingPointKey = new Key16(2327);
            shapeLine2.Key = new Key16(32700);
            shapeLine2.ItemColor = new DataColor("#ff80ff00");

            tableShapeLine.AddOrSet(shapeLine2);




            // Back 32500: 9 stitches as on the front, but 3.2 cm instead of 3.
            shapeLine2 = tableShapeLine.CreateItem();

            shapeLine2.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLine2.LineSteppingXInStitches = 0;
            shapeLine2.LineSteppingYInStitches = 9;


            shapeLine2.LineSizeXInStitches = 0;
            shapeLine2.LineSizeYInStitches = 9;
            shapeLine2.LineSizeXInCm = 0;
            shapeLine2.LineSizeYInCm = 3.2;
            shapeLine2.SteppingFactorHandKnitting = 0;
            shapeLine2.IsDynamicLineFunction = true;

            shapeLine2.GradingPointKey = new Key16(2325);
            shapeLine2.Key = new Key16(32500);
            shapeLine2.ItemColor = new DataColor("#ff00c0ff");

            tableShapeLine.AddOrSet(shapeLine2);




            // Back 32300 widens 6 stitches over 48 stitches of height (the front has 42), with 1.9
            // / 12.3 cm instead of 2 / 14.
            shapeLine2 = tableShapeLine.CreateItem();

            shapeLine2.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLine2.LineSteppingXInStitches = 0;
            shapeLine2.LineSteppingYInStitches = 0;
            shapeLine2.SteppingFactor = 0;

            shapeLine2.LineSizeXInStitches = 6;
            shapeLine2.LineSizeYInStitches = 48;
            shapeLine2.LineSizeXInCm = 1.9;
            shapeLine2.LineSizeYInCm = 12.3;
            shapeLine2.SteppingFactorHandKnitting = 0;
            shapeLine2.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
            shapeLine2.IsDynamicLineFunction = true;

            shapeLine2.GradingPointKey = new Key16(2323);

            shapeLine2.CurveParameterForMainLine.MinStepHeightAtEnd = 6;

            shapeLine2.Key = new Key16(32300);
            shapeLine2.ItemColor = new DataColor("#ff4040e0");

            tableShapeLine.AddOrSet(shapeLine2);




            // Back 32100 matches the front in both units. The back Y sizes total 41 + 9 + 48 + 11
            // = 109 stitches and 13.9 + 3.2 + 12.3 + 3.5 = 32.9 cm; the X sizes total 3 stitches
            // and -0.9 + 1.9 = 1.0 cm, as on the front.
            shapeLine2 = tableShapeLine.CreateItem();

            shapeLine2.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLine2.LineSteppingXInStitches = 0;
            shapeLine2.LineSteppingYInStitches = 11;




            shapeLine2.LineSizeXInStitches = 0;
            shapeLine2.LineSizeYInStitches = 11;
            shapeLine2.LineSizeXInCm = 0;
            shapeLine2.LineSizeYInCm = 3.5;
            shapeLine2.SteppingFactorHandKnitting = 0;
            shapeLine2.IsDynamicLineFunction = true;

            shapeLine2.GradingPointKey = new Key16(2321);

            shapeLine2.Key = new Key16(32100);
            shapeLine2.ItemColor = new DataColor("#ff40a080");

            tableShapeLine.AddOrSet(shapeLine2);


            // Back right-half lines copy the back left values and are paired through points 2328,
            // 2326, 2324 and 2322.
            shapeRightHalf1 = tableShapeLine.CreateItem();

            shapeRightHalf1.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeRightHalf1.LineLocationForMainLine = LineLocation.RightHalf;

            shapeRightHalf1.LineSteppingXInStitches = 0;
            shapeRightHalf1.LineSteppingYInStitches = 0;
            shapeRightHalf1.SteppingFactor = 0;

            shapeRightHalf1.LineSizeXInStitches = -3;
            shapeRightHalf1.LineSizeYInStitches = 41;
            shapeRightHalf1.LineSizeXInCm = -0.9;
            shapeRightHalf1.LineSizeYInCm = 13.9;
            shapeRightHalf1.SteppingFactorHandKnitting = 0;
            shapeRightHalf1.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
            shapeRightHalf1.IsDynamicLineFunction = true;

            shapeRightHalf1.GradingPointKey = new Key16(2328);

            shapeRightHalf1.Key = new Key16(32800);
            shapeRightHalf1.ItemColor = new DataColor("#ff808080");

            tableShapeLine.AddOrSet(shapeRightHalf1);

            shapeRightHalf1 = tableShapeLine.CreateItem();

            shapeRightHalf1.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeRightHalf1.LineLocationForMainLine = LineLocation.RightHalf;

            shapeRightHalf1.LineSteppingXInStitches = 0;
            shapeRightHalf1.LineSteppingYInStitches = 9;


            shapeRightHalf1.LineSizeXInStitches = 0;
            shapeRightHalf1.LineSizeYInStitches = 9;
            shapeRightHalf1.LineSizeXInCm = 0;
            shapeRightHalf1.LineSizeYInCm = 3.2;
            shapeRightHalf1.SteppingFactorHandKnitting = 0;
            shapeRightHalf1.IsDynamicLineFunction = true;

            shapeRightHalf1.GradingPointKey = new Key16(2326);

            shapeRightHalf1.Key = new Key16(32600);
            shapeRightHalf1.ItemColor = new DataColor("#ffa0a0e0");

            tableShapeLine.AddOrSet(shapeRightHalf1);

            shapeRightHalf1 = tableShapeLine.CreateItem();

            shapeRightHalf1.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeRightHalf1.LineLocationForMainLine = LineLocation.RightHalf;

            shapeRightHalf1.LineSteppingXInStitches = 0;
            shapeRightHalf1.LineSteppingYInStitches = 0;
            shapeRightHalf1.SteppingFactor = 0;

            shapeRightHalf1.LineSizeXInStitches = 6;
            shapeRightHalf1.LineSizeYInStitches = 48;
            shapeRightHalf1.LineSizeXInCm = 1.9;
            shapeRightHalf1.LineSizeYInCm = 12.3;
            shapeRightHalf1.SteppingFactorHandKnitting = 0;
            shapeRightHalf1.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
            shapeRightHalf1.IsDynamicLineFunction = true;

            shapeRightHalf1.GradingPointKey = new Key16(2324);
            shapeRightHalf1.CurveParameterForMainLine.MinStepHeightAtEnd = 6;

            shapeRightHalf1.Key = new Key16(32400);
            shapeRightHalf1.ItemColor = new DataColor("#ff408080");

            tableShapeLine.AddOrSet(shapeRightHalf1);

            shapeRightHalf1 = tableShapeLine.CreateItem();

            shapeRightHalf1.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeRightHalf1.LineLocationForMainLine = LineLocation.RightHalf;

            shapeRightHalf1.LineSteppingXInStitches = 0;
            shapeRightHalf1.LineSteppingYInStitches = 11;




            shapeRightHalf1.LineSizeXInStitches = 0;
            shapeRightHalf1.LineSizeYInStitches = 11;
            shapeRightHalf1.LineSizeXInCm = 0;
            shapeRightHalf1.LineSizeYInCm = 3.5;
            shapeRightHalf1.SteppingFactorHandKnitting = 0;
            shapeRightHalf1.IsDynamicLineFunction = true;

            shapeRightHalf1.GradingPointKey = new Key16(2322);

            shapeRightHalf1.Key = new Key16(32200);
            shapeRightHalf1.ItemColor = new DataColor("#ffd09800");

            tableShapeLine.AddOrSet(shapeRightHalf1);
        }
        else
        {
            // As on the front, the Any check above ensures a match; the first shape with key 52 is
            // used.
            ISingleShapeData singleShape = currentShapeSize.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 52);

            IShapeElementData shapeElement = singleShape.BaseShapeElement;

            // Same multiple-of-200 anchor rule as for the front, applied to this shape's own key
            // list.
            keyExistingLine = shapeElement.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0);

            // The left keys are inserted against the anchor in the same order as on the front, and
            // the right keys are appended after them.
            shapeElement.InsertShapeLineKey(new Key16(32700), keyExistingLine);
            shapeElement.InsertShapeLineKey(new Key16(32500), keyExistingLine);
            shapeElement.InsertShapeLineKey(new Key16(32300), keyExistingLine);
            shapeElement.InsertShapeLineKey(new Key16(32100), keyExistingLine);
            shapeElement.AddShapeLineKey(new Key16(32800));
            shapeElement.AddShapeLineKey(new Key16(32600));
            shapeElement.AddShapeLineKey(new Key16(32400));
            shapeElement.AddShapeLineKey(new Key16(32200));


            // The lines below repeat the back values of the new-shape branch, so a change to a
            // back line belongs in both branches.
            ITableRefShapeLine tableShapeLine = singleShape.TableShapeLine;


            // Back 32700 again: -3 / 41 stitches, -0.9 / 13.9 cm, point 2327.
            shapeLine2 = tableShapeLine.CreateItem();

            shapeLine2.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLine2.LineSteppingXInStitches = 0;
            shapeLine2.LineSteppingYInStitches = 0;
            shapeLine2.SteppingFactor = 0;

            shapeLine2.LineSizeXInStitches = -3;
            shapeLine2.LineSizeYInStitches = 41;
            shapeLine2.LineSizeXInCm = -0.9;
            shapeLine2.LineSizeYInCm = 13.9;
            shapeLine2.SteppingFactorHandKnitting = 0;
            shapeLine2.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
            shapeLine2.IsDynamicLineFunction = true;

            shapeLine2.GradingPointKey = new Key16(2327);
            shapeLine2.Key = new Key16(32700);
            shapeLine2.ItemColor = new DataColor("#ff80ff00");

            tableShapeLine.AddOrSet(shapeLine2);




            // Back 32500 again: 9 stitches / 3.2 cm, point 2325.
            shapeLine2 = tableShapeLine.CreateItem();

            shapeLine2.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLine2.LineSteppingXInStitches = 0;
            shapeLine2.LineSteppingYInStitches = 9;


            shapeLine2.LineSizeXInStitches = 0;
            shapeLine2.LineSizeYInStitches = 9;
            shapeLine2.LineSizeXInCm = 0;
            shapeLine2.LineSizeYInCm = 3.2;
            shapeLine2.SteppingFactorHandKnitting = 0;
            shapeLine2.IsDynamicLineFunction = true;

            shapeLine2.GradingPointKey = new Key16(2325);
            shapeLine2.Key = new Key16(32500);
            shapeLine2.ItemColor = new DataColor("#ff00c0ff");

            tableShapeLine.AddOrSet(shapeLine2);




            // Back 32300 again: 6 / 48 stitches, 1.9 / 12.3 cm, point 2323.
            shapeLine2 = tableShapeLine.CreateItem();

            shapeLine2.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLine2.LineSteppingXInStitches = 0;
            shapeLine2.LineSteppingYInStitches = 0;
            shapeLine2.SteppingFactor = 0;

            shapeLine2.LineSizeXInStitches = 6;
            shapeLine2.LineSizeYInStitches = 48;
            shapeLine2.LineSizeXInCm = 1.9;
            shapeLine2.LineSizeYInCm = 12.3;
            shapeLine2.SteppingFactorHandKnitting = 0;
            shapeLine2.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
            shapeLine2.IsDynamicLineFunction = true;

            shapeLine2.GradingPointKey = new Key16(2323);

            shapeLine2.CurveParameterForMainLine.MinStepHeightAtEnd = 6;

            shapeLine2.Key = new Key16(32300);
            shapeLine2.ItemColor = new DataColor("#ff4040e0");

            tableShapeLine.AddOrSet(shapeLine2);




            // Back 32100 again: 11 stitches / 3.5 cm, point 2321.
            shapeLine2 = tableShapeLine.CreateItem();

            shapeLine2.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLine2.LineSteppingXInStitches = 0;
            shapeLine2.LineSteppingYInStitches = 11;




            shapeLine2.LineSizeXInStitches = 0;
            shapeLine2.LineSizeYInStitches = 11;
            shapeLine2.LineSizeXInCm = 0;
            shapeLine2.LineSizeYInCm = 3.5;
            shapeLine2.SteppingFactorHandKnitting = 0;
            shapeLine2.IsDynamicLineFunction = true;

            shapeLine2.GradingPointKey = new Key16(2321);

            shapeLine2.Key = new Key16(32100);
            shapeLine2.ItemColor = new DataColor("#ff40a080");

            tableShapeLine.AddOrSet(shapeLine2);


            // Back right-half lines, identical to those in the new-shape branch.
            shapeRightHalf1 = tableShapeLine.CreateItem();

            shapeRightHalf1.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeRightHalf1.LineLocationForMainLine = LineLocation.RightHalf;

            shapeRightHalf1.LineSteppingXInStitches = 0;
            shapeRightHalf1.LineSteppingYInStitches = 0;
            shapeRightHalf1.SteppingFactor = 0;

            shapeRightHalf1.LineSizeXInStitches = -3;
            shapeRightHalf1.LineSizeYInStitches = 41;
            shapeRightHalf1.LineSizeXInCm = -0.9;
            shapeRightHalf1.LineSizeYInCm = 13.9;
            shapeRightHalf1.SteppingFactorHandKnitting = 0;
            shapeRightHalf1.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
            shapeRightHalf1.IsDynamicLineFunction = true;

            shapeRightHalf1.GradingPointKey = new Key16(2328);

            shapeRightHalf1.Key = new Key16(32800);
            shapeRightHalf1.ItemColor = new DataColor("#ff808080");

            tableShapeLine.AddOrSet(shapeRightHalf1);

            shapeRightHalf1 = tableShapeLine.CreateItem();

            shapeRightHalf1.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeRightHalf1.LineLocationForMainLine = LineLocation.RightHalf;

            shapeRightHalf1.LineSteppingXInStitches = 0;
            shapeRightHalf1.LineSteppingYInStitches = 9;


            shapeRightHalf1.LineSizeXInStitches = 0;
            shapeRightHalf1.LineSizeYInStitches = 9;
            shapeRightHalf1.LineSizeXInCm = 0;
            shapeRightHalf1.LineSizeYInCm = 3.2;
            shapeRightHalf1.SteppingFactorHandKnitting = 0;
            shapeRightHalf1.IsDynamicLineFunction = true;

            shapeRightHalf1.GradingPointKey = new Key16(2326);

            shapeRightHalf1.Key = new Key16(32600);
            shapeRightHalf1.ItemColor = new DataColor("#ffa0a0e0");

            tableShapeLine.AddOrSet(shapeRightHalf1);

            shapeRightHalf1 = tableShapeLine.CreateItem();

            shapeRightHalf1.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeRightHalf1.LineLocationForMainLine = LineLocation.RightHalf;

            shapeRightHalf1.LineSteppingXInStitches = 0;
            shapeRightHalf1.LineSteppingYInStitches = 0;
            shapeRightHalf1.SteppingFactor = 0;

            shapeRightHalf1.LineSizeXInStitches = 6;
            shapeRightHalf1.LineSizeYInStitches = 48;
            shapeRightHalf1.LineSizeXInCm = 1.9;
            shapeRightHalf1.LineSizeYInCm = 12.3;
            shapeRightHalf1.SteppingFactorHandKnitting = 0;
            shapeRightHalf1.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
            shapeRightHalf1.IsDynamicLineFunction = true;

            shapeRightHalf1.GradingPointKey = new Key16(2324);
            shapeRightHalf1.CurveParameterForMainLine.MinStepHeightAtEnd = 6;

            shapeRightHalf1.Key = new Key16(32400);
            shapeRightHalf1.ItemColor = new DataColor("#ff408080");

            tableShapeLine.AddOrSet(shapeRightHalf1);

            shapeRightHalf1 = tableShapeLine.CreateItem();

            shapeRightHalf1.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeRightHalf1.LineLocationForMainLine = LineLocation.RightHalf;

            shapeRightHalf1.LineSteppingXInStitches = 0;
            shapeRightHalf1.LineSteppingYInStitches = 11;




            shapeRightHalf1.LineSizeXInStitches = 0;
            shapeRightHalf1.LineSizeYInStitches = 11;
            shapeRightHalf1.LineSizeXInCm = 0;
            shapeRightHalf1.LineSizeYInCm = 3.5;
            shapeRightHalf1.SteppingFactorHandKnitting = 0;
            shapeRightHalf1.IsDynamicLineFunction = true;

            shapeRightHalf1.GradingPointKey = new Key16(2322);

            shapeRightHalf1.Key = new Key16(32200);
            shapeRightHalf1.ItemColor = new DataColor("#ffd09800");

            // Last line of the back piece; nothing in the method follows it.
            tableShapeLine.AddOrSet(shapeRightHalf1);
        }

        #endregion


        #endregion
    }
}
