/*
 * Fills a shape collection with a fixed grading template for two fabric pieces, keys 51 and 52,
 * and ties all of it to one shape size identified by a single GUID. SetTemplateData first writes
 * twelve dimensioning rows and sixteen mirrored grading points into the grading tables. It then
 * finds or creates that shape size and, for each piece, either builds a new single shape with
 * eight shape lines or adds the same eight lines to the shape that already exists. Every row,
 * entry and line is made by a Create call, filled in, and only then passed to AddOrSet or an Add
 * method. Shape lines refer by key to the grading points 1321–1328 and 2321–2328 set up here, and
 * many dimensioning entries use the same keys, so a key changed in one place must be changed in
 * the others.
 */
using System;
using System.Linq;


using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.Templates;

using System.Runtime.InteropServices;

namespace Phx.Components.Data.Templates;

/// <summary>
/// GuidAttribute fixes the GUID that Type.GUID reports for this class, so anything that looks the
/// setter up by that GUID depends on this literal staying as it is.
/// </summary>
[Guid("354e1283-d72b-4725-a406-380192c1ab52")]
public sealed class GksTemplateSetter116 : IGksTemplateSetter
{

	/// <summary>
	/// Writes the whole template into shapeData in one pass: the grading tables first, then the
	/// shape size, then the single shapes of pieces 51 and 52. Nothing is returned; all results are
	/// side effects on shapeData and on the objects it hands out. The grading rows refer to the
	/// shape size only by GUID, so they can be written before the size exists; the size itself is
	/// looked up or created further down with that same GUID.
	/// </summary>
	public void SetTemplateData(IShapeCollection shapeData)
	{
		//dynamic
		shapeData.Grading.SelectedShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
		#region Grading
		#region Dimensioning
		// Every dimensioning row below goes into this one table, and each row is keyed per piece,
		// so pieces 51 and 52 get parallel rows that differ only in keys, grading points and
		// corrections.
		ITableRefDimensioning TrefDimensioning = shapeData.Grading.TableDimensioning;

		// A fresh item is needed for each row; the variable refDim is reused, but CreateItem is
		// called again before each new row is filled in, so no settings carry over from the
		// previous row.
		var refDim = TrefDimensioning.CreateItem();
		// Only the first six rows (keys 5051 to 6152) set IsHorizontal; the later rows leave it at
		// whatever value CreateItem gives.
		refDim.IsHorizontal = true;
		refDim.FabricPieceKey = Key16.Parse("51");
		refDim.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
		// Each row's Key is its MeasurementKey (or FormulaKey) plus the fabric piece key, for
		// example 5000 + 51 = 5051 here and 5000 + 52 = 5052 below, so rows of the two pieces
		// never share a key.
		refDim.Key = Key16.Parse("5051");
		refDim.MeasurementKey = Key16.Parse("5000");

		// The size-specific part links the row to the shape size by GUID; for piece 51 it carries
		// no correction, while the matching rows of piece 52 set CorrectionInCm and
		// CorrectionInStitches.
		var sizeSpecificRefDim = refDim.CreateSizeSpecificDimensioningData();
		sizeSpecificRefDim.ShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
		// The size-specific entry is added only after its ShapeSizeId is set, and it must be added
		// to refDim before the row reaches AddOrSet, or the stored row would lack it.
		refDim.AddSizeSpecificDimensioningData(sizeSpecificRefDim);

		// A concrete entry measures between a start and an end grading point; Factor 1 and Offset
		// 0 pass that distance through unchanged, while the later rows use offsets of -4, 4 and 6.
		var iCd1 = refDim.CreateConcreteDimensioningData();
		iCd1.StartGradingPointKey = Key16.Parse("1321");
		iCd1.EndGradingPointKey = Key16.Parse("1322");
		iCd1.Factor = 1d;
		iCd1.Offset = 0d;
		refDim.AddConcreteDimensioningData(iCd1);

		// The two entries of this row use the pairs 1321/1322 and 1323/1324, and each of these
		// pairs is defined as a mirror pair in the grading point table below.
		var iCd2 = refDim.CreateConcreteDimensioningData();
		iCd2.StartGradingPointKey = Key16.Parse("1323");
		iCd2.EndGradingPointKey = Key16.Parse("1324");
		iCd2.Factor = 1d;
		iCd2.Offset = 0d;
		refDim.AddConcreteDimensioningData(iCd2);
		// The row is stored only after both concrete entries are attached; the size-specific and
		// concrete entries are added to refDim before this call.
		TableExtensionsForTemplates.AddOrSet(TrefDimensioning, refDim);

		// Piece 52 repeats the structure of row 5051 with grading points 2321–2324 in place of
		// 1321–1324.
		refDim = TrefDimensioning.CreateItem();
		refDim.IsHorizontal = true;
		refDim.FabricPieceKey = Key16.Parse("52");
		refDim.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
		refDim.Key = Key16.Parse("5052");
		refDim.MeasurementKey = Key16.Parse("5000");

		sizeSpecificRefDim = refDim.CreateSizeSpecificDimensioningData();
		sizeSpecificRefDim.ShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
		// Piece 52 rows for measurements 5000, 5900 and 6100 carry a correction of 1.5 cm together
		// with 9 stitches; the code sets both numbers and derives neither from the other.
		sizeSpecificRefDim.CorrectionInCm = 1.5;
		sizeSpecificRefDim.CorrectionInStitches = 9;
		refDim.AddSizeSpecificDimensioningData(sizeSpecificRefDim);

		// Grading points of piece 52 follow those of piece 51 with 2 in place of 1 as the first
		// digit (2321 for 1321), which keeps the two pieces' keys apart in the shared grading
		// point table.
		iCd1 = refDim.CreateConcreteDimensioningData();
		iCd1.StartGradingPointKey = Key16.Parse("2321");
		iCd1.EndGradingPointKey = Key16.Parse("2322");
		iCd1.Factor = 1d;
		iCd1.Offset = 0d;
		refDim.AddConcreteDimensioningData(iCd1);

		iCd2 = refDim.CreateConcreteDimensioningData();
		iCd2.StartGradingPointKey = Key16.Parse("2323");
		iCd2.EndGradingPointKey = Key16.Parse("2324");
		iCd2.Factor = 1d;
		iCd2.Offset = 0d;
		refDim.AddConcreteDimensioningData(iCd2);
		TableExtensionsForTemplates.AddOrSet(TrefDimensioning, refDim);

		// Same layout as row 5051, but with measurement 5900 (key 5900 + 51 = 5951), and it uses
		// the other two mirror pairs, 1325/1326 and 1327/1328.
		refDim = TrefDimensioning.CreateItem();
		refDim.IsHorizontal = true;
		refDim.FabricPieceKey = Key16.Parse("51");
		refDim.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
		refDim.Key = Key16.Parse("5951");
		refDim.MeasurementKey = Key16.Parse("5900");

		sizeSpecificRefDim = refDim.CreateSizeSpecificDimensioningData();
		sizeSpecificRefDim.ShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
		refDim.AddSizeSpecificDimensioningData(sizeSpecificRefDim);

		iCd1 = refDim.CreateConcreteDimensioningData();
		iCd1.StartGradingPointKey = Key16.Parse("1325");
		iCd1.EndGradingPointKey = Key16.Parse("1326");
		iCd1.Factor = 1d;
		iCd1.Offset = 0d;
		refDim.AddConcreteDimensioningData(iCd1);

		iCd2 = refDim.CreateConcreteDimensioningData();
		iCd2.StartGradingPointKey = Key16.Parse("1327");
		iCd2.EndGradingPointKey = Key16.Parse("1328");
		iCd2.Factor = 1d;
		iCd2.Offset = 0d;
		refDim.AddConcreteDimensioningData(iCd2);
		TableExtensionsForTemplates.AddOrSet(TrefDimensioning, refDim);

		// The piece 52 copy of row 5951, again with the 1.5 cm / 9 stitch correction that the
		// piece 51 row leaves out.
		refDim = TrefDimensioning.CreateItem();
		refDim.IsHorizontal = true;
		refDim.FabricPieceKey = Key16.Parse("52");
		refDim.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
		refDim.Key = Key16.Parse("5952");
		refDim.MeasurementKey = Key16.Parse("5900");

		sizeSpecificRefDim = refDim.CreateSizeSpecificDimensioningData();
		sizeSpecificRefDim.ShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
		sizeSpecificRefDim.CorrectionInCm = 1.5;
		sizeSpecificRefDim.CorrectionInStitches = 9;
		refDim.AddSizeSpecificDimensioningData(sizeSpecificRefDim);

		iCd1 = refDim.CreateConcreteDimensioningData();
		iCd1.StartGradingPointKey = Key16.Parse("2325");
		iCd1.EndGradingPointKey = Key16.Parse("2326");
		iCd1.Factor = 1d;
		iCd1.Offset = 0d;
		refDim.AddConcreteDimensioningData(iCd1);

		iCd2 = refDim.CreateConcreteDimensioningData();
		iCd2.StartGradingPointKey = Key16.Parse("2327");
		iCd2.EndGradingPointKey = Key16.Parse("2328");
		iCd2.Factor = 1d;
		iCd2.Offset = 0d;
		refDim.AddConcreteDimensioningData(iCd2);
		TableExtensionsForTemplates.AddOrSet(TrefDimensioning, refDim);


		// Measurement 6100 for piece 51; this row measures between points 1301–1304 instead of the
		// 132x mirror pairs.
		refDim = TrefDimensioning.CreateItem();
		refDim.IsHorizontal = true;
		refDim.FabricPieceKey = Key16.Parse("51");
		refDim.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
		refDim.Key = Key16.Parse("6151");
		refDim.MeasurementKey = Key16.Parse("6100");

		sizeSpecificRefDim = refDim.CreateSizeSpecificDimensioningData();
		sizeSpecificRefDim.ShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
		refDim.AddSizeSpecificDimensioningData(sizeSpecificRefDim);

		iCd1 = refDim.CreateConcreteDimensioningData();
		iCd1.StartGradingPointKey = Key16.Parse("1301");
		iCd1.EndGradingPointKey = Key16.Parse("1302");
		iCd1.Factor = 1d;
		// The first entry subtracts 4 from its distance (Factor 1, Offset -4) while the second
		// keeps Offset 0, so the two entries of this row are not treated alike.
		iCd1.Offset = -4d;
		refDim.AddConcreteDimensioningData(iCd1);

		iCd2 = refDim.CreateConcreteDimensioningData();
		// Second pair of row 6151, with no offset.
		iCd2.StartGradingPointKey = Key16.Parse("1303");
		iCd2.EndGradingPointKey = Key16.Parse("1304");
		iCd2.Factor = 1d;
		iCd2.Offset = 0d;
		refDim.AddConcreteDimensioningData(iCd2);
		TableExtensionsForTemplates.AddOrSet(TrefDimensioning, refDim);

		// The piece 52 copy of row 6151, with the same -4 offset on its first entry and the 1.5 cm
		// / 9 stitch correction.
		refDim = TrefDimensioning.CreateItem();
		refDim.IsHorizontal = true;
		refDim.FabricPieceKey = Key16.Parse("52");
		refDim.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
		refDim.Key = Key16.Parse("6152");
		refDim.MeasurementKey = Key16.Parse("6100");

		sizeSpecificRefDim = refDim.CreateSizeSpecificDimensioningData();
		sizeSpecificRefDim.ShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
		sizeSpecificRefDim.CorrectionInCm = 1.5;
		sizeSpecificRefDim.CorrectionInStitches = 9;
		refDim.AddSizeSpecificDimensioningData(sizeSpecificRefDim);

		iCd1 = refDim.CreateConcreteDimensioningData();
		iCd1.StartGradingPointKey = Key16.Parse("2301");
		iCd1.EndGradingPointKey = Key16.Parse("2302");
		iCd1.Factor = 1d;
		iCd1.Offset = -4d;
		refDim.AddConcreteDimensioningData(iCd1);

		iCd2 = refDim.CreateConcreteDimensioningData();
		iCd2.StartGradingPointKey = Key16.Parse("2303");
		iCd2.EndGradingPointKey = Key16.Parse("2304");
		iCd2.Factor = 1d;
		iCd2.Offset = 0d;
		refDim.AddConcreteDimensioningData(iCd2);
		TableExtensionsForTemplates.AddOrSet(TrefDimensioning, refDim);

		// From this row on IsHorizontal is not set, and each row has a single concrete entry
		// instead of two.
		refDim = TrefDimensioning.CreateItem();
		refDim.FabricPieceKey = Key16.Parse("51");
		refDim.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
		refDim.Key = Key16.Parse("7051");
		refDim.MeasurementKey = Key16.Parse("7000");

		sizeSpecificRefDim = refDim.CreateSizeSpecificDimensioningData();
		sizeSpecificRefDim.ShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
		refDim.AddSizeSpecificDimensioningData(sizeSpecificRefDim);

		iCd1 = refDim.CreateConcreteDimensioningData();
		iCd1.StartGradingPointKey = Key16.Parse("1326");
		iCd1.EndGradingPointKey = Key16.Parse("1328");
		iCd1.Factor = 1d;
		iCd1.Offset = 6d;
		refDim.AddConcreteDimensioningData(iCd1);
		TableExtensionsForTemplates.AddOrSet(TrefDimensioning, refDim);

		// The piece 52 copy of row 7051, between 2326 and 2328 with the same offset of 6; no size
		// correction is set.
		refDim = TrefDimensioning.CreateItem();
		refDim.FabricPieceKey = Key16.Parse("52");
		refDim.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
		refDim.Key = Key16.Parse("7052");
		refDim.MeasurementKey = Key16.Parse("7000");

		sizeSpecificRefDim = refDim.CreateSizeSpecificDimensioningData();
		sizeSpecificRefDim.ShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
		refDim.AddSizeSpecificDimensioningData(sizeSpecificRefDim);

		iCd1 = refDim.CreateConcreteDimensioningData();
		iCd1.StartGradingPointKey = Key16.Parse("2326");
		iCd1.EndGradingPointKey = Key16.Parse("2328");
		iCd1.Factor = 1d;
		iCd1.Offset = 6d;
		refDim.AddConcreteDimensioningData(iCd1);
		TableExtensionsForTemplates.AddOrSet(TrefDimensioning, refDim);

		// Measurement 8900 for piece 51; key 8900 + 51 = 8951.
		refDim = TrefDimensioning.CreateItem();
		refDim.FabricPieceKey = Key16.Parse("51");
		refDim.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
		refDim.Key = Key16.Parse("8951");
		refDim.MeasurementKey = Key16.Parse("8900");

		sizeSpecificRefDim = refDim.CreateSizeSpecificDimensioningData();
		sizeSpecificRefDim.ShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
		refDim.AddSizeSpecificDimensioningData(sizeSpecificRefDim);

		iCd1 = refDim.CreateConcreteDimensioningData();
		// Start and end are given in descending order here (1324 to 1322), unlike the earlier
		// rows; the entry adds 4 to its distance.
		iCd1.StartGradingPointKey = Key16.Parse("1324");
		iCd1.EndGradingPointKey = Key16.Parse("1322");
		iCd1.Factor = 1d;
		iCd1.Offset = 4d;
		refDim.AddConcreteDimensioningData(iCd1);
		TableExtensionsForTemplates.AddOrSet(TrefDimensioning, refDim);

		// The piece 52 copy of row 8951, from 2324 to 2322 with offset 4 and no size correction.
		refDim = TrefDimensioning.CreateItem();
		refDim.FabricPieceKey = Key16.Parse("52");
		refDim.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
		refDim.Key = Key16.Parse("8952");
		refDim.MeasurementKey = Key16.Parse("8900");

		sizeSpecificRefDim = refDim.CreateSizeSpecificDimensioningData();
		sizeSpecificRefDim.ShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
		refDim.AddSizeSpecificDimensioningData(sizeSpecificRefDim);

		iCd1 = refDim.CreateConcreteDimensioningData();
		iCd1.StartGradingPointKey = Key16.Parse("2324");
		iCd1.EndGradingPointKey = Key16.Parse("2322");
		iCd1.Factor = 1d;
		iCd1.Offset = 4d;
		refDim.AddConcreteDimensioningData(iCd1);
		TableExtensionsForTemplates.AddOrSet(TrefDimensioning, refDim);

		// Unlike all rows above, this one sets FormulaKey instead of MeasurementKey; the key still
		// follows the same sum, 15000 + 51 = 15051.
		refDim = TrefDimensioning.CreateItem();
		refDim.FabricPieceKey = Key16.Parse("51");
		refDim.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
		refDim.Key = Key16.Parse("15051");
		refDim.FormulaKey = Key16.Parse("15000");

		sizeSpecificRefDim = refDim.CreateSizeSpecificDimensioningData();
		sizeSpecificRefDim.ShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
		// Both formula rows (15051 and 15052) carry the same smaller correction of 0.5 cm with 2
		// stitches, so here the pieces are not distinguished.
		sizeSpecificRefDim.CorrectionInCm = .5;
		sizeSpecificRefDim.CorrectionInStitches = 2;
		refDim.AddSizeSpecificDimensioningData(sizeSpecificRefDim);

		iCd1 = refDim.CreateConcreteDimensioningData();
		// The single entry spans from 1301 to 1327 and subtracts 4, the same offset as the first
		// entry of row 6151.
		iCd1.StartGradingPointKey = Key16.Parse("1301");
		iCd1.EndGradingPointKey = Key16.Parse("1327");
		iCd1.Factor = 1d;
		iCd1.Offset = -4d;
		refDim.AddConcreteDimensioningData(iCd1);
		TableExtensionsForTemplates.AddOrSet(TrefDimensioning, refDim);

		// The piece 52 copy of the formula row, from 2301 to 2327 with offset -4 and the 0.5 cm /
		// 2 stitch correction.
		refDim = TrefDimensioning.CreateItem();
		refDim.FabricPieceKey = Key16.Parse("52");
		refDim.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
		refDim.Key = Key16.Parse("15052");
		refDim.FormulaKey = Key16.Parse("15000");

		sizeSpecificRefDim = refDim.CreateSizeSpecificDimensioningData();
		sizeSpecificRefDim.ShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
		sizeSpecificRefDim.CorrectionInCm = .5;
		sizeSpecificRefDim.CorrectionInStitches = 2;
		refDim.AddSizeSpecificDimensioningData(sizeSpecificRefDim);

		iCd1 = refDim.CreateConcreteDimensioningData();
		iCd1.StartGradingPointKey = Key16.Parse("2301");
		iCd1.EndGradingPointKey = Key16.Parse("2327");
		iCd1.Factor = 1d;
		iCd1.Offset = -4d;
		refDim.AddConcreteDimensioningData(iCd1);
		TableExtensionsForTemplates.AddOrSet(TrefDimensioning, refDim);
		#endregion Dimensioning

		#region GradingPoints
		// Sixteen grading points follow, eight per piece, and each one has a single mirror
		// dependency on its partner across the vertical axis.
		ITableRefGradingPoint TrefGradingPoint = shapeData.Grading.TableGradingPoint;

		// As with the dimensioning rows, each point starts from a fresh CreateItem even though the
		// variable refGraPoi is reused.
		var refGraPoi = TrefGradingPoint.CreateItem();
		refGraPoi.FabricPieceKey = Key16.Parse("51");
		// The dependency is created from the point it belongs to and must be added with
		// AddDependency before the point is stored; creating it alone does not attach it.
		IGradingPointDependencyRef depRefMirr = refGraPoi.CreateDependency(GradingPointDependendyKind.Mirror);
		depRefMirr.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
		// 1327 names 1328 as its mirrored point; the point 1328 further down names 1327 back, so
		// each pair refers to each other in both directions.
		depRefMirr.KindMirrorGradingPointMirrored = Key16.Parse("1328");
		refGraPoi.AddDependency(depRefMirr);
		// All points and dimensioning rows share this ShapeTypeControlId; it is set after the
		// dependency, and only the fact that it is set before AddOrSet matters here.
		refGraPoi.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
		// The Key is assigned last but before AddOrSet; the shape lines below find this point
		// through this key in their GradingPointKey.
		refGraPoi.Key = Key16.Parse("1327");
		TableExtensionsForTemplates.AddOrSet(TrefGradingPoint, refGraPoi);

		refGraPoi = TrefGradingPoint.CreateItem();
		refGraPoi.FabricPieceKey = Key16.Parse("51");
		depRefMirr = refGraPoi.CreateDependency(GradingPointDependendyKind.Mirror);
		depRefMirr.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
		depRefMirr.KindMirrorGradingPointMirrored = Key16.Parse("1326");
		refGraPoi.AddDependency(depRefMirr);
		refGraPoi.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
		// The 1325 point mirrors 1326; together with 1327/1328, 1323/1324 and 1321/1322 these four
		// pairs match the four left and four right shape lines.
		refGraPoi.Key = Key16.Parse("1325");
		TableExtensionsForTemplates.AddOrSet(TrefGradingPoint, refGraPoi);

		refGraPoi = TrefGradingPoint.CreateItem();
		refGraPoi.FabricPieceKey = Key16.Parse("51");
		depRefMirr = refGraPoi.CreateDependency(GradingPointDependendyKind.Mirror);
		depRefMirr.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
		depRefMirr.KindMirrorGradingPointMirrored = Key16.Parse("1324");
		refGraPoi.AddDependency(depRefMirr);
		refGraPoi.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
		refGraPoi.Key = Key16.Parse("1323");
		TableExtensionsForTemplates.AddOrSet(TrefGradingPoint, refGraPoi);

		refGraPoi = TrefGradingPoint.CreateItem();
		refGraPoi.FabricPieceKey = Key16.Parse("51");
		depRefMirr = refGraPoi.CreateDependency(GradingPointDependendyKind.Mirror);
		depRefMirr.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
		depRefMirr.KindMirrorGradingPointMirrored = Key16.Parse("1322");
		refGraPoi.AddDependency(depRefMirr);
		refGraPoi.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
		refGraPoi.Key = Key16.Parse("1321");
		TableExtensionsForTemplates.AddOrSet(TrefGradingPoint, refGraPoi);

		// The second half of the piece 51 points begins here: 1328, 1326, 1324 and 1322 each
		// mirror back to their odd-numbered partner from the first half.
		refGraPoi = TrefGradingPoint.CreateItem();
		refGraPoi.FabricPieceKey = Key16.Parse("51");
		depRefMirr = refGraPoi.CreateDependency(GradingPointDependendyKind.Mirror);
		depRefMirr.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
		depRefMirr.KindMirrorGradingPointMirrored = Key16.Parse("1327");
		refGraPoi.AddDependency(depRefMirr);
		refGraPoi.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
		refGraPoi.Key = Key16.Parse("1328");
		TableExtensionsForTemplates.AddOrSet(TrefGradingPoint, refGraPoi);

		refGraPoi = TrefGradingPoint.CreateItem();
		refGraPoi.FabricPieceKey = Key16.Parse("51");
		depRefMirr = refGraPoi.CreateDependency(GradingPointDependendyKind.Mirror);
		depRefMirr.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
		depRefMirr.KindMirrorGradingPointMirrored = Key16.Parse("1325");
		refGraPoi.AddDependency(depRefMirr);
		refGraPoi.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
		refGraPoi.Key = Key16.Parse("1326");
		TableExtensionsForTemplates.AddOrSet(TrefGradingPoint, refGraPoi);

		refGraPoi = TrefGradingPoint.CreateItem();
		refGraPoi.FabricPieceKey = Key16.Parse("51");
		depRefMirr = refGraPoi.CreateDependency(GradingPointDependendyKind.Mirror);
		depRefMirr.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
		depRefMirr.KindMirrorGradingPointMirrored = Key16.Parse("1323");
		refGraPoi.AddDependency(depRefMirr);
		refGraPoi.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
		refGraPoi.Key = Key16.Parse("1324");
		TableExtensionsForTemplates.AddOrSet(TrefGradingPoint, refGraPoi);

		refGraPoi = TrefGradingPoint.CreateItem();
		refGraPoi.FabricPieceKey = Key16.Parse("51");
		depRefMirr = refGraPoi.CreateDependency(GradingPointDependendyKind.Mirror);
		depRefMirr.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
		depRefMirr.KindMirrorGradingPointMirrored = Key16.Parse("1321");
		refGraPoi.AddDependency(depRefMirr);
		refGraPoi.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
		refGraPoi.Key = Key16.Parse("1322");
		TableExtensionsForTemplates.AddOrSet(TrefGradingPoint, refGraPoi);

		// Piece 52 gets the same eight points with 23xx keys, paired in the same way (2327 with
		// 2328 and so on).
		refGraPoi = TrefGradingPoint.CreateItem();
		refGraPoi.FabricPieceKey = Key16.Parse("52");
		depRefMirr = refGraPoi.CreateDependency(GradingPointDependendyKind.Mirror);
		depRefMirr.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
		depRefMirr.KindMirrorGradingPointMirrored = Key16.Parse("2328");
		refGraPoi.AddDependency(depRefMirr);
		refGraPoi.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
		refGraPoi.Key = Key16.Parse("2327");
		TableExtensionsForTemplates.AddOrSet(TrefGradingPoint, refGraPoi);

		refGraPoi = TrefGradingPoint.CreateItem();
		refGraPoi.FabricPieceKey = Key16.Parse("52");
		depRefMirr = refGraPoi.CreateDependency(GradingPointDependendyKind.Mirror);
		depRefMirr.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
		depRefMirr.KindMirrorGradingPointMirrored = Key16.Parse("2326");
		refGraPoi.AddDependency(depRefMirr);
		refGraPoi.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
		refGraPoi.Key = Key16.Parse("2325");
		TableExtensionsForTemplates.AddOrSet(TrefGradingPoint, refGraPoi);

		refGraPoi = TrefGradingPoint.CreateItem();
		refGraPoi.FabricPieceKey = Key16.Parse("52");
		depRefMirr = refGraPoi.CreateDependency(GradingPointDependendyKind.Mirror);
		depRefMirr.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
		depRefMirr.KindMirrorGradingPointMirrored = Key16.Parse("2324");
		refGraPoi.AddDependency(depRefMirr);
		refGraPoi.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
		refGraPoi.Key = Key16.Parse("2323");
		TableExtensionsForTemplates.AddOrSet(TrefGradingPoint, refGraPoi);

		refGraPoi = TrefGradingPoint.CreateItem();
		refGraPoi.FabricPieceKey = Key16.Parse("52");
		depRefMirr = refGraPoi.CreateDependency(GradingPointDependendyKind.Mirror);
		depRefMirr.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
		depRefMirr.KindMirrorGradingPointMirrored = Key16.Parse("2322");
		refGraPoi.AddDependency(depRefMirr);
		refGraPoi.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
		refGraPoi.Key = Key16.Parse("2321");
		TableExtensionsForTemplates.AddOrSet(TrefGradingPoint, refGraPoi);

		// As for piece 51, the even-numbered points of piece 52 mirror back to their odd partners,
		// closing each pair in both directions.
		refGraPoi = TrefGradingPoint.CreateItem();
		refGraPoi.FabricPieceKey = Key16.Parse("52");
		depRefMirr = refGraPoi.CreateDependency(GradingPointDependendyKind.Mirror);
		depRefMirr.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
		depRefMirr.KindMirrorGradingPointMirrored = Key16.Parse("2327");
		refGraPoi.AddDependency(depRefMirr);
		refGraPoi.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
		refGraPoi.Key = Key16.Parse("2328");
		TableExtensionsForTemplates.AddOrSet(TrefGradingPoint, refGraPoi);

		refGraPoi = TrefGradingPoint.CreateItem();
		refGraPoi.FabricPieceKey = Key16.Parse("52");
		depRefMirr = refGraPoi.CreateDependency(GradingPointDependendyKind.Mirror);
		depRefMirr.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
		depRefMirr.KindMirrorGradingPointMirrored = Key16.Parse("2325");
		refGraPoi.AddDependency(depRefMirr);
		refGraPoi.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
		refGraPoi.Key = Key16.Parse("2326");
		TableExtensionsForTemplates.AddOrSet(TrefGradingPoint, refGraPoi);

		refGraPoi = TrefGradingPoint.CreateItem();
		refGraPoi.FabricPieceKey = Key16.Parse("52");
		depRefMirr = refGraPoi.CreateDependency(GradingPointDependendyKind.Mirror);
		depRefMirr.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
		depRefMirr.KindMirrorGradingPointMirrored = Key16.Parse("2323");
		refGraPoi.AddDependency(depRefMirr);
		refGraPoi.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
		refGraPoi.Key = Key16.Parse("2324");
		TableExtensionsForTemplates.AddOrSet(TrefGradingPoint, refGraPoi);

		refGraPoi = TrefGradingPoint.CreateItem();
		refGraPoi.FabricPieceKey = Key16.Parse("52");
		depRefMirr = refGraPoi.CreateDependency(GradingPointDependendyKind.Mirror);
		depRefMirr.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
		depRefMirr.KindMirrorGradingPointMirrored = Key16.Parse("2321");
		refGraPoi.AddDependency(depRefMirr);
		refGraPoi.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
		refGraPoi.Key = Key16.Parse("2322");
		TableExtensionsForTemplates.AddOrSet(TrefGradingPoint, refGraPoi);
		#endregion GradingPoints
		#endregion Grading

		// Looks the size up by the GUID used throughout the grading data, so a second run reuses
		// the size created by the first instead of adding another.
		IShapeSizeData shapeSize = shapeData.ShapeSizes.FirstOrDefault(size => size.Id == Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"));
		if (shapeSize == null)
		{
			// Reached only when no size has that Id, for example on an empty collection; the new
			// size is named "M".
			shapeSize = shapeData.CreateShapeSize("M");   // create new shape size
			// The new size is flagged as the base size and given the shared GUID right after
			// creation, so the grading rows written above refer to it from now on.
			shapeSize.IsBase = true;
			shapeSize.Id = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
		}
		// The search compares the numeric Key with 51, while a new shape gets its key from
		// Key16.Parse("51") further down; the two must denote the same piece for a later run to
		// find the shape and take the else branch.
		if (!shapeSize.SingleShapes.Any(siSh => siSh.FabricPieceKey.Key == 51))
		{
			// The new single shape is created inside the size found or created above, so it
			// belongs to the template's shape size.
			var singleShape = shapeData.CreateNewSingleShape(shapeSize);    // create new single shape in shapesize
			// CreateBaseShapeElement has to run before BaseShapeElement is read below; without it
			// there would be no inner element to give the line keys to.
			singleShape.CreateBaseShapeElement();
			singleShape.SetDimension(150, 187);               // normal size in mm
			// Because the input type is Grading, the outline comes from the shape lines and
			// grading points set below rather than from fixed geometry.
			singleShape.ShapeInputType = ShapeInputType.Grading;   // design the base shape dynamically with shape lines
			singleShape.FabricPieceKey = Key16.Parse("51");

			/* design the base shape with specific lines */
			IShapeElementData BSe = singleShape.BaseShapeElement; // work with the inner element 

			// NoMirror means the element does not mirror its own geometry; the right half is built
			// from four explicit lines tied to the mirrored grading points instead.
			BSe.GeometryMirrorType = MirrorKind.NoMirror;
			BSe.AddShapeLineKey(new Key16(32700));
			BSe.AddShapeLineKey(new Key16(32500));
			BSe.AddShapeLineKey(new Key16(32300));
			BSe.AddShapeLineKey(new Key16(32100));
			BSe.AddShapeLineKey(new Key16(32800));
			BSe.AddShapeLineKey(new Key16(32600));
			BSe.AddShapeLineKey(new Key16(32400));
			BSe.AddShapeLineKey(new Key16(32200));

			// The lines themselves are stored in the shape's table and found through the keys just
			// added to the element, so each key added above needs a line with the same Key below.
			var tableShapeLine = singleShape.TableShapeLine; // table of all shape lines

			var shapeLine = tableShapeLine.CreateItem();

			// First left line, key 32700: a narrowing line that ends at grading point 1327.
			shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			shapeLine.LineSteppingXInStitches = 0; shapeLine.LineSteppingYInStitches = 0; shapeLine.SteppingFactor = 0;
			// Sizes are given both in stitches and in centimetres (-3 and 41 stitches, -1.0 and
			// 13.5 cm); the code sets both pairs and calculates neither from the other.
			shapeLine.LineSizeXInStitches = -3; shapeLine.LineSizeYInStitches = 41;
			shapeLine.LineSizeXInCm = -1.0; shapeLine.LineSizeYInCm = 13.5;
			shapeLine.SteppingFactorHandKnitting = 0;
			// Only the narrowing and widening lines set a function type; the two straight lines of
			// each half leave it at the value CreateItem gives.
			shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
			shapeLine.IsDynamicLineFunction = true;
			// This ties the line to grading point 1327 defined above; if that point's key changes,
			// this line loses its anchor.
			shapeLine.GradingPointKey = Key16.Parse("1327");
			shapeLine.Key = Key16.Parse("32700");
			shapeLine.ItemColor = new DataColor("#ff80ff00");
			// The line is stored only after its Key and all its values are set.
			tableShapeLine.AddOrSet(shapeLine);

			shapeLine = tableShapeLine.CreateItem();
			shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			shapeLine.LineSteppingXInStitches = 0;
			shapeLine.LineSteppingYInStitches = 9;
			shapeLine.LineSizeXInStitches = 0;
			shapeLine.LineSizeYInStitches = 9;
			shapeLine.LineSizeXInCm = 0.0;
			shapeLine.LineSizeYInCm = 3.0;
			shapeLine.SteppingFactorHandKnitting = 0;
			shapeLine.IsDynamicLineFunction = true;
			shapeLine.GradingPointKey = Key16.Parse("1325");
			shapeLine.Key = Key16.Parse("32500");
			shapeLine.ItemColor = new DataColor("#ff00c0ff");
			tableShapeLine.AddOrSet(shapeLine);

			shapeLine = tableShapeLine.CreateItem();
			shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			shapeLine.LineSteppingXInStitches = 0; shapeLine.LineSteppingYInStitches = 0; shapeLine.SteppingFactor = 0;
			shapeLine.LineSizeXInStitches = 6; shapeLine.LineSizeYInStitches = 42;
			shapeLine.LineSizeXInCm = 2.0; shapeLine.LineSizeYInCm = 14.0;
			shapeLine.SteppingFactorHandKnitting = 0;
			shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
			shapeLine.IsDynamicLineFunction = true;
			shapeLine.GradingPointKey = Key16.Parse("1323");
			// Only the two widening lines of each piece set MinStepHeightAtEnd, both to 6.
			shapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
			shapeLine.Key = Key16.Parse("32300");
			shapeLine.ItemColor = new DataColor("#ff4040e0");
			tableShapeLine.AddOrSet(shapeLine);

			shapeLine = tableShapeLine.CreateItem();
			shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			shapeLine.LineSteppingXInStitches = 0;
			shapeLine.LineSteppingYInStitches = 11;
			shapeLine.LineSizeXInStitches = 0;
			shapeLine.LineSizeYInStitches = 11;
			shapeLine.LineSizeXInCm = 0.0;
			shapeLine.LineSizeYInCm = 3.5;
			shapeLine.SteppingFactorHandKnitting = 0;
			shapeLine.IsDynamicLineFunction = true;
			shapeLine.GradingPointKey = Key16.Parse("1321");
			shapeLine.Key = Key16.Parse("32100");
			shapeLine.ItemColor = new DataColor("#ff40a080");
			tableShapeLine.AddOrSet(shapeLine);

			// The right-half lines repeat their left partners' values but set
			// LineLocationForMainLine to RightHalf, which the left lines leave at the value
			// CreateItem gives.
			shapeLine = tableShapeLine.CreateItem();
			shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			shapeLine.LineLocationForMainLine = LineLocation.RightHalf;
			shapeLine.LineSteppingXInStitches = 0; shapeLine.LineSteppingYInStitches = 0; shapeLine.SteppingFactor = 0;
			shapeLine.LineSizeXInStitches = -3; shapeLine.LineSizeYInStitches = 41;
			shapeLine.LineSizeXInCm = -1.0; shapeLine.LineSizeYInCm = 13.5;
			shapeLine.SteppingFactorHandKnitting = 0;
			shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
			shapeLine.IsDynamicLineFunction = true;
			// The right narrowing line ends at 1328, the mirror partner of 1327 used by its left
			// twin.
			shapeLine.GradingPointKey = Key16.Parse("1328");
			shapeLine.Key = Key16.Parse("32800");
			shapeLine.ItemColor = new DataColor("#ff808080");
			tableShapeLine.AddOrSet(shapeLine);

			shapeLine = tableShapeLine.CreateItem();
			shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			shapeLine.LineLocationForMainLine = LineLocation.RightHalf;
			shapeLine.LineSteppingXInStitches = 0;
			shapeLine.LineSteppingYInStitches = 9;
			shapeLine.LineSizeXInStitches = 0;
			shapeLine.LineSizeYInStitches = 9;
			shapeLine.LineSizeXInCm = 0.0;
			shapeLine.LineSizeYInCm = 3.0;
			shapeLine.SteppingFactorHandKnitting = 0;
			shapeLine.IsDynamicLineFunction = true;
			shapeLine.GradingPointKey = Key16.Parse("1326");
			shapeLine.Key = Key16.Parse("32600");
			shapeLine.ItemColor = new DataColor("#ffa0a0e0");
			tableShapeLine.AddOrSet(shapeLine);

			shapeLine = tableShapeLine.CreateItem();
			shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			shapeLine.LineLocationForMainLine = LineLocation.RightHalf;
			shapeLine.LineSteppingXInStitches = 0; shapeLine.LineSteppingYInStitches = 0; shapeLine.SteppingFactor = 0;
			shapeLine.LineSizeXInStitches = 6; shapeLine.LineSizeYInStitches = 42;
			shapeLine.LineSizeXInCm = 2.0; shapeLine.LineSizeYInCm = 14.0;
			shapeLine.SteppingFactorHandKnitting = 0;
			shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
			shapeLine.IsDynamicLineFunction = true;
			shapeLine.GradingPointKey = Key16.Parse("1324");
			shapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
			shapeLine.Key = Key16.Parse("32400");
			shapeLine.ItemColor = new DataColor("#ff408080");
			tableShapeLine.AddOrSet(shapeLine);

			shapeLine = tableShapeLine.CreateItem();
			shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			shapeLine.LineLocationForMainLine = LineLocation.RightHalf;
			shapeLine.LineSteppingXInStitches = 0;
			shapeLine.LineSteppingYInStitches = 11;
			shapeLine.LineSizeXInStitches = 0;
			shapeLine.LineSizeYInStitches = 11;
			shapeLine.LineSizeXInCm = 0.0;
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
			// This branch runs only when the Any check found a shape for piece 51, so the same
			// predicate here returns that shape and not null; size, input type, mirror type and
			// fabric piece key of that shape are left as they are.
			var singleShape = shapeSize.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 51);
			IShapeElementData BSe = singleShape.BaseShapeElement; // work with the inner element 

			// Picks the first existing line key that is a multiple of 200, for example 32400 (200
			// × 162) but not 32300 (remainder 100); the four left keys are then placed with
			// InsertShapeLineKey relative to it.
			var tempKey = BSe.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0);
			// All four calls use the same tempKey, so where each left key lands depends on how
			// InsertShapeLineKey places keys next to that one reference.
			BSe.InsertShapeLineKey(new Key16(32700), tempKey);
			BSe.InsertShapeLineKey(new Key16(32500), tempKey);
			BSe.InsertShapeLineKey(new Key16(32300), tempKey);
			BSe.InsertShapeLineKey(new Key16(32100), tempKey);
			// The right-half keys are appended at the end of the existing key list rather than
			// inserted next to tempKey.
			BSe.AddShapeLineKey(new Key16(32800));
			BSe.AddShapeLineKey(new Key16(32600));
			BSe.AddShapeLineKey(new Key16(32400));
			BSe.AddShapeLineKey(new Key16(32200));

			// From here on the line data match the new-shape branch value for value, so a change
			// to one branch must be made in the other as well.
			var tableShapeLines = singleShape.TableShapeLine; // table of all shape lines

			// Process tableShapeLines with shapeLines
			var shapeLine = tableShapeLines.CreateItem();

			//dynamic base data
			shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			shapeLine.LineSteppingXInStitches = 0; shapeLine.LineSteppingYInStitches = 0; shapeLine.SteppingFactor = 0;
			//dynamic base data
			shapeLine.LineSizeXInStitches = -3; shapeLine.LineSizeYInStitches = 41;
			//dynamic base data
			shapeLine.LineSizeXInCm = -1.0; shapeLine.LineSizeYInCm = 13.5;
			//dynamic base data
			shapeLine.SteppingFactorHandKnitting = 0;
			//dynamic base data
			shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
			// The same key 32700 as in the new-shape branch; with the same key, AddOrSet reaches
			// the same table entry in both branches.
			shapeLine.IsDynamicLineFunction = true;
			//dynamic base data
			shapeLine.GradingPointKey = Key16.Parse("1327");
			shapeLine.Key = Key16.Parse("32700");
			shapeLine.ItemColor = new DataColor("#ff80ff00");
			// Stores the 32700 line into the existing shape's table, with the same color as in the
			// other branch, so a line keeps its color whichever branch ran.
			tableShapeLines.AddOrSet(shapeLine);

			shapeLine = tableShapeLines.CreateItem();
			shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			shapeLine.LineSteppingXInStitches = 0;
			shapeLine.LineSteppingYInStitches = 9;
			shapeLine.LineSizeXInStitches = 0;
			shapeLine.LineSizeYInStitches = 9;
			shapeLine.LineSizeXInCm = 0.0;
			shapeLine.LineSizeYInCm = 3.0;
			shapeLine.SteppingFactorHandKnitting = 0;
			shapeLine.IsDynamicLineFunction = true;
			//dynamic base data
			shapeLine.GradingPointKey = Key16.Parse("1325");
			shapeLine.Key = Key16.Parse("32500");
			shapeLine.ItemColor = new DataColor("#ff00c0ff");
			tableShapeLines.AddOrSet(shapeLine);

			shapeLine = tableShapeLines.CreateItem();
			shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			shapeLine.LineSteppingXInStitches = 0; shapeLine.LineSteppingYInStitches = 0; shapeLine.SteppingFactor = 0;
			//dynamic base data
			shapeLine.LineSizeXInStitches = 6; shapeLine.LineSizeYInStitches = 42;
			//dynamic base data
			shapeLine.LineSizeXInCm = 2.0; shapeLine.LineSizeYInCm = 14.0;
			shapeLine.SteppingFactorHandKnitting = 0;
			//dynamic base data
			shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
			shapeLine.IsDynamicLineFunction = true;
			//dynamic base data
			shapeLine.GradingPointKey = Key16.Parse("1323");
			//dynamic base data
			shapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
			shapeLine.Key = Key16.Parse("32300");
			shapeLine.ItemColor = new DataColor("#ff4040e0");
			tableShapeLines.AddOrSet(shapeLine);

			shapeLine = tableShapeLines.CreateItem();
			shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			shapeLine.LineSteppingXInStitches = 0;
			//dynamic base data
			shapeLine.LineSteppingYInStitches = 11;
			shapeLine.LineSizeXInStitches = 0;
			//dynamic base data
			shapeLine.LineSizeYInStitches = 11;
			shapeLine.LineSizeXInCm = 0.0;
			//dynamic base data
			shapeLine.LineSizeYInCm = 3.5;
			shapeLine.SteppingFactorHandKnitting = 0;
			shapeLine.IsDynamicLineFunction = true;
			//dynamic base data
			shapeLine.GradingPointKey = Key16.Parse("1321");
			shapeLine.Key = Key16.Parse("32100");
			//dynamic base data
			shapeLine.ItemColor = new DataColor("#ff40a080");
			tableShapeLines.AddOrSet(shapeLine);

			shapeLine = tableShapeLines.CreateItem();
			shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			//dynamic base data
			shapeLine.LineLocationForMainLine = LineLocation.RightHalf;
			shapeLine.LineSteppingXInStitches = 0; shapeLine.LineSteppingYInStitches = 0; shapeLine.SteppingFactor = 0;
			//dynamic base data
			shapeLine.LineSizeXInStitches = -3; shapeLine.LineSizeYInStitches = 41;
			//dynamic base data
			shapeLine.LineSizeXInCm = -1.0; shapeLine.LineSizeYInCm = 13.5;
			shapeLine.SteppingFactorHandKnitting = 0;
			//dynamic base data
			shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
			shapeLine.IsDynamicLineFunction = true;
			//dynamic base data
			shapeLine.GradingPointKey = Key16.Parse("1328");
			//dynamic base data
			shapeLine.Key = Key16.Parse("32800");
			//dynamic base data
			shapeLine.ItemColor = new DataColor("#ff808080");
			tableShapeLines.AddOrSet(shapeLine);

			shapeLine = tableShapeLines.CreateItem();
			shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			//dynamic base data
			shapeLine.LineLocationForMainLine = LineLocation.RightHalf;
			shapeLine.LineSteppingXInStitches = 0;
			shapeLine.LineSteppingYInStitches = 9;
			shapeLine.LineSizeXInStitches = 0;
			shapeLine.LineSizeYInStitches = 9;
			shapeLine.LineSizeXInCm = 0.0;
			shapeLine.LineSizeYInCm = 3.0;
			shapeLine.SteppingFactorHandKnitting = 0;
			shapeLine.IsDynamicLineFunction = true;
			//dynamic base data
			shapeLine.GradingPointKey = Key16.Parse("1326");
			shapeLine.Key = Key16.Parse("32600");
			//dynamic base data
			shapeLine.ItemColor = new DataColor("#ffa0a0e0");
			tableShapeLines.AddOrSet(shapeLine);

			shapeLine = tableShapeLines.CreateItem();
			shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			//dynamic base data
			shapeLine.LineLocationForMainLine = LineLocation.RightHalf;
			shapeLine.LineSteppingXInStitches = 0; shapeLine.LineSteppingYInStitches = 0; shapeLine.SteppingFactor = 0;
			//dynamic base data
			shapeLine.LineSizeXInStitches = 6; shapeLine.LineSizeYInStitches = 42;
			//dynamic base data
			shapeLine.LineSizeXInCm = 2.0; shapeLine.LineSizeYInCm = 14.0;
			shapeLine.SteppingFactorHandKnitting = 0;
			//dynamic base data
			shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
			shapeLine.IsDynamicLineFunction = true;
			//dynamic base data
			shapeLine.GradingPointKey = Key16.Parse("1324");
			//dynamic base data
			shapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
			shapeLine.Key = Key16.Parse("32400");
			shapeLine.ItemColor = new DataColor("#ff408080");
			tableShapeLines.AddOrSet(shapeLine);

			shapeLine = tableShapeLines.CreateItem();
			shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			//dynamic base data
			shapeLine.LineLocationForMainLine = LineLocation.RightHalf;
			shapeLine.LineSteppingXInStitches = 0;
			shapeLine.LineSteppingYInStitches = 11;
			shapeLine.LineSizeXInStitches = 0;
			shapeLine.LineSizeYInStitches = 11;
			shapeLine.LineSizeXInCm = 0.0;
			shapeLine.LineSizeYInCm = 3.5;
			shapeLine.SteppingFactorHandKnitting = 0;
			shapeLine.IsDynamicLineFunction = true;
			//dynamic base data
			shapeLine.GradingPointKey = Key16.Parse("1322");
			shapeLine.Key = Key16.Parse("32200");
			shapeLine.ItemColor = new DataColor("#ffd09800");
			tableShapeLines.AddOrSet(shapeLine);
		}


		// The same find-or-create step for piece 52; it uses the same shape size, so both pieces
		// end up as single shapes of that one size.
		if (!shapeSize.SingleShapes.Any(siSh => siSh.FabricPieceKey.Key == 52))
		{
			var singleShape = shapeData.CreateNewSingleShape(shapeSize);    // create new single shape in shapesize
			singleShape.CreateBaseShapeElement();
			singleShape.SetDimension(150, 187);               // normal size in mm
			singleShape.ShapeInputType = ShapeInputType.Grading;   // design the base shape dynamically with shape lines
			// Piece 52 gets the same outer dimension of 150 by 187 as piece 51; only its line
			// values and grading points differ.
			singleShape.FabricPieceKey = Key16.Parse("52");

			/* design the base shape with specific lines */
			IShapeElementData BSe = singleShape.BaseShapeElement; // work with the inner element 

			// Piece 52 uses the same eight line keys as piece 51; keys repeat between pieces
			// because each single shape has its own line table.
			BSe.GeometryMirrorType = MirrorKind.NoMirror;
			BSe.AddShapeLineKey(new Key16(32700));
			BSe.AddShapeLineKey(new Key16(32500));
			BSe.AddShapeLineKey(new Key16(32300));
			BSe.AddShapeLineKey(new Key16(32100));
			BSe.AddShapeLineKey(new Key16(32800));
			BSe.AddShapeLineKey(new Key16(32600));
			BSe.AddShapeLineKey(new Key16(32400));
			BSe.AddShapeLineKey(new Key16(32200));

			var tableShapeLine = singleShape.TableShapeLine; // table of all shape lines

			// First line of piece 52, anchored at 2327, the piece 52 counterpart of 1327.
			var shapeLine = tableShapeLine.CreateItem();

			shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			shapeLine.LineSteppingXInStitches = 0; shapeLine.LineSteppingYInStitches = 0; shapeLine.SteppingFactor = 0;
			shapeLine.LineSizeXInStitches = -3; shapeLine.LineSizeYInStitches = 41;
			// Stitch counts equal those of piece 51 (-3, 41), but the centimetre sizes differ:
			// -0.9 and 13.9 instead of -1.0 and 13.5.
			shapeLine.LineSizeXInCm = -0.9; shapeLine.LineSizeYInCm = 13.9;
			shapeLine.SteppingFactorHandKnitting = 0;
			shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
			shapeLine.IsDynamicLineFunction = true;
			shapeLine.GradingPointKey = Key16.Parse("2327");
			shapeLine.Key = Key16.Parse("32700");
			shapeLine.ItemColor = new DataColor("#ff80ff00");
			tableShapeLine.AddOrSet(shapeLine);

			shapeLine = tableShapeLine.CreateItem();
			shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			shapeLine.LineSteppingXInStitches = 0;
			shapeLine.LineSteppingYInStitches = 9;
			shapeLine.LineSizeXInStitches = 0;
			shapeLine.LineSizeYInStitches = 9;
			shapeLine.LineSizeXInCm = 0.0;
			// The straight line is 3.2 cm here, against 3.0 cm for piece 51, for the same 9
			// stitches.
			shapeLine.LineSizeYInCm = 3.2;
			shapeLine.SteppingFactorHandKnitting = 0;
			shapeLine.IsDynamicLineFunction = true;
			shapeLine.GradingPointKey = Key16.Parse("2325");
			shapeLine.Key = Key16.Parse("32500");
			shapeLine.ItemColor = new DataColor("#ff00c0ff");
			tableShapeLine.AddOrSet(shapeLine);

			shapeLine = tableShapeLine.CreateItem();
			shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			shapeLine.LineSteppingXInStitches = 0; shapeLine.LineSteppingYInStitches = 0; shapeLine.SteppingFactor = 0;
			// The widening line of piece 52 is longer in stitches (48 against 42) and shorter in
			// centimetres (12.3 against 14.0 cm) than that of piece 51.
			shapeLine.LineSizeXInStitches = 6; shapeLine.LineSizeYInStitches = 48;
			shapeLine.LineSizeXInCm = 1.9; shapeLine.LineSizeYInCm = 12.3;
			shapeLine.SteppingFactorHandKnitting = 0;
			shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
			shapeLine.IsDynamicLineFunction = true;
			shapeLine.GradingPointKey = Key16.Parse("2323");
			shapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
			shapeLine.Key = Key16.Parse("32300");
			shapeLine.ItemColor = new DataColor("#ff4040e0");
			tableShapeLine.AddOrSet(shapeLine);

			shapeLine = tableShapeLine.CreateItem();
			shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			shapeLine.LineSteppingXInStitches = 0;
			shapeLine.LineSteppingYInStitches = 11;
			shapeLine.LineSizeXInStitches = 0;
			shapeLine.LineSizeYInStitches = 11;
			shapeLine.LineSizeXInCm = 0.0;
			shapeLine.LineSizeYInCm = 3.5;
			shapeLine.SteppingFactorHandKnitting = 0;
			shapeLine.IsDynamicLineFunction = true;
			shapeLine.GradingPointKey = Key16.Parse("2321");
			shapeLine.Key = Key16.Parse("32100");
			shapeLine.ItemColor = new DataColor("#ff40a080");
			tableShapeLine.AddOrSet(shapeLine);

			shapeLine = tableShapeLine.CreateItem();
			shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			// Right-half narrowing line of piece 52, with the same -0.9 / 13.9 cm as its left twin
			// and anchored at 2328.
			shapeLine.LineLocationForMainLine = LineLocation.RightHalf;
			shapeLine.LineSteppingXInStitches = 0; shapeLine.LineSteppingYInStitches = 0; shapeLine.SteppingFactor = 0;
			shapeLine.LineSizeXInStitches = -3; shapeLine.LineSizeYInStitches = 41;
			shapeLine.LineSizeXInCm = -0.9; shapeLine.LineSizeYInCm = 13.9;
			shapeLine.SteppingFactorHandKnitting = 0;
			shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
			shapeLine.IsDynamicLineFunction = true;
			shapeLine.GradingPointKey = Key16.Parse("2328");
			shapeLine.Key = Key16.Parse("32800");
			shapeLine.ItemColor = new DataColor("#ff808080");
			tableShapeLine.AddOrSet(shapeLine);

			shapeLine = tableShapeLine.CreateItem();
			shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			// Right straight line of piece 52, 3.2 cm like its left twin, anchored at 2326.
			shapeLine.LineLocationForMainLine = LineLocation.RightHalf;
			shapeLine.LineSteppingXInStitches = 0;
			shapeLine.LineSteppingYInStitches = 9;
			shapeLine.LineSizeXInStitches = 0;
			shapeLine.LineSizeYInStitches = 9;
			shapeLine.LineSizeXInCm = 0.0;
			shapeLine.LineSizeYInCm = 3.2;
			shapeLine.SteppingFactorHandKnitting = 0;
			shapeLine.IsDynamicLineFunction = true;
			shapeLine.GradingPointKey = Key16.Parse("2326");
			shapeLine.Key = Key16.Parse("32600");
			shapeLine.ItemColor = new DataColor("#ffa0a0e0");
			tableShapeLine.AddOrSet(shapeLine);

			shapeLine = tableShapeLine.CreateItem();
			shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			// Right widening line of piece 52 with 48 stitches and 12.3 cm, anchored at 2324.
			shapeLine.LineLocationForMainLine = LineLocation.RightHalf;
			shapeLine.LineSteppingXInStitches = 0; shapeLine.LineSteppingYInStitches = 0; shapeLine.SteppingFactor = 0;
			shapeLine.LineSizeXInStitches = 6; shapeLine.LineSizeYInStitches = 48;
			shapeLine.LineSizeXInCm = 1.9; shapeLine.LineSizeYInCm = 12.3;
			shapeLine.SteppingFactorHandKnitting = 0;
			shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
			shapeLine.IsDynamicLineFunction = true;
			shapeLine.GradingPointKey = Key16.Parse("2324");
			shapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
			shapeLine.Key = Key16.Parse("32400");
			shapeLine.ItemColor = new DataColor("#ff408080");
			tableShapeLine.AddOrSet(shapeLine);

			shapeLine = tableShapeLine.CreateItem();
			shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			// Last right line of piece 52, anchored at 2322, the end point of row 5052's first
			// entry.
			shapeLine.LineLocationForMainLine = LineLocation.RightHalf;
			shapeLine.LineSteppingXInStitches = 0;
			shapeLine.LineSteppingYInStitches = 11;
			shapeLine.LineSizeXInStitches = 0;
			shapeLine.LineSizeYInStitches = 11;
			shapeLine.LineSizeXInCm = 0.0;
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
			// Reached only when a piece 52 shape already exists, so this lookup returns it; like
			// the piece 51 branch it keeps that shape's own dimension and settings.
			var singleShape = shapeSize.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 52);
			IShapeElementData BSe = singleShape.BaseShapeElement; // work with the inner element 

			// The same multiple-of-200 rule as for piece 51, applied to the keys already in piece
			// 52's element.
			var tempKey = BSe.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0);
			BSe.InsertShapeLineKey(new Key16(32700), tempKey);
			BSe.InsertShapeLineKey(new Key16(32500), tempKey);
			BSe.InsertShapeLineKey(new Key16(32300), tempKey);
			BSe.InsertShapeLineKey(new Key16(32100), tempKey);
			// The right keys are appended after the existing ones, as for piece 51.
			BSe.AddShapeLineKey(new Key16(32800));
			BSe.AddShapeLineKey(new Key16(32600));
			BSe.AddShapeLineKey(new Key16(32400));
			BSe.AddShapeLineKey(new Key16(32200));
				
			// The values below are the piece 52 values from the new-shape branch; they are not
			// copied from piece 51.
			var tableShapeLines = singleShape.TableShapeLine; // table of all shape lines

			// Process tableShapeLines with shapeLines
			var shapeLine = tableShapeLines.CreateItem();

			//dynamic base data
			shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			shapeLine.LineSteppingXInStitches = 0; shapeLine.LineSteppingYInStitches = 0; shapeLine.SteppingFactor = 0;
			//dynamic base data
			shapeLine.LineSizeXInStitches = -3; shapeLine.LineSizeYInStitches = 41;
			//dynamic base data
			shapeLine.LineSizeXInCm = -0.9; shapeLine.LineSizeYInCm = 13.9;
			//dynamic base data
			shapeLine.SteppingFactorHandKnitting = 0;
			//dynamic base data
			shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
			shapeLine.IsDynamicLineFunction = true;
			//dynamic base data
			shapeLine.GradingPointKey = Key16.Parse("2327");
			shapeLine.Key = Key16.Parse("32700");
			shapeLine.ItemColor = new DataColor("#ff80ff00");
			tableShapeLines.AddOrSet(shapeLine);

			shapeLine = tableShapeLines.CreateItem();
			shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			shapeLine.LineSteppingXInStitches = 0;
			shapeLine.LineSteppingYInStitches = 9;
			shapeLine.LineSizeXInStitches = 0;
			shapeLine.LineSizeYInStitches = 9;
			shapeLine.LineSizeXInCm = 0.0;
			shapeLine.LineSizeYInCm = 3.2;
			shapeLine.SteppingFactorHandKnitting = 0;
			shapeLine.IsDynamicLineFunction = true;
			//dynamic base data
			shapeLine.GradingPointKey = Key16.Parse("2325");
			shapeLine.Key = Key16.Parse("32500");
			shapeLine.ItemColor = new DataColor("#ff00c0ff");
			tableShapeLines.AddOrSet(shapeLine);

			shapeLine = tableShapeLines.CreateItem();
			shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			shapeLine.LineSteppingXInStitches = 0; shapeLine.LineSteppingYInStitches = 0; shapeLine.SteppingFactor = 0;
			//dynamic base data
			shapeLine.LineSizeXInStitches = 6; shapeLine.LineSizeYInStitches = 48;
			//dynamic base data
			shapeLine.LineSizeXInCm = 1.9; shapeLine.LineSizeYInCm = 12.3;
			shapeLine.SteppingFactorHandKnitting = 0;
			//dynamic base data
			shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
			shapeLine.IsDynamicLineFunction = true;
			//dynamic base data
			shapeLine.GradingPointKey = Key16.Parse("2323");
			//dynamic base data
			shapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
			shapeLine.Key = Key16.Parse("32300");
			shapeLine.ItemColor = new DataColor("#ff4040e0");
			tableShapeLines.AddOrSet(shapeLine);

			shapeLine = tableShapeLines.CreateItem();
			shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			shapeLine.LineSteppingXInStitches = 0;
			//dynamic base data
			shapeLine.LineSteppingYInStitches = 11;
			shapeLine.LineSizeXInStitches = 0;
			//dynamic base data
			shapeLine.LineSizeYInStitches = 11;
			shapeLine.LineSizeXInCm = 0.0;
			//dynamic base data
			shapeLine.LineSizeYInCm = 3.5;
			shapeLine.SteppingFactorHandKnitting = 0;
			shapeLine.IsDynamicLineFunction = true;
			//dynamic base data
			shapeLine.GradingPointKey = Key16.Parse("2321");
			shapeLine.Key = Key16.Parse("32100");
			//dynamic base data
			shapeLine.ItemColor = new DataColor("#ff40a080");
			tableShapeLines.AddOrSet(shapeLine);

			shapeLine = tableShapeLines.CreateItem();
			shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			//dynamic base data
			shapeLine.LineLocationForMainLine = LineLocation.RightHalf;
			shapeLine.LineSteppingXInStitches = 0; shapeLine.LineSteppingYInStitches = 0; shapeLine.SteppingFactor = 0;
			//dynamic base data
			shapeLine.LineSizeXInStitches = -3; shapeLine.LineSizeYInStitches = 41;
			//dynamic base data
			shapeLine.LineSizeXInCm = -0.9; shapeLine.LineSizeYInCm = 13.9;
			shapeLine.SteppingFactorHandKnitting = 0;
			//dynamic base data
			shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
			shapeLine.IsDynamicLineFunction = true;
			//dynamic base data
			shapeLine.GradingPointKey = Key16.Parse("2328");
			//dynamic base data
			shapeLine.Key = Key16.Parse("32800");
			//dynamic base data
			shapeLine.ItemColor = new DataColor("#ff808080");
			tableShapeLines.AddOrSet(shapeLine);

			shapeLine = tableShapeLines.CreateItem();
			shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			//dynamic base data
			shapeLine.LineLocationForMainLine = LineLocation.RightHalf;
			shapeLine.LineSteppingXInStitches = 0;
			shapeLine.LineSteppingYInStitches = 9;
			shapeLine.LineSizeXInStitches = 0;
			shapeLine.LineSizeYInStitches = 9;
			shapeLine.LineSizeXInCm = 0.0;
			shapeLine.LineSizeYInCm = 3.2;
			shapeLine.SteppingFactorHandKnitting = 0;
			shapeLine.IsDynamicLineFunction = true;
			//dynamic base data
			shapeLine.GradingPointKey = Key16.Parse("2326");
			shapeLine.Key = Key16.Parse("32600");
			//dynamic base data
			shapeLine.ItemColor = new DataColor("#ffa0a0e0");
			tableShapeLines.AddOrSet(shapeLine);

			shapeLine = tableShapeLines.CreateItem();
			shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			//dynamic base data
			shapeLine.LineLocationForMainLine = LineLocation.RightHalf;
			shapeLine.LineSteppingXInStitches = 0; shapeLine.LineSteppingYInStitches = 0; shapeLine.SteppingFactor = 0;
			//dynamic base data
			shapeLine.LineSizeXInStitches = 6; shapeLine.LineSizeYInStitches = 48;
			//dynamic base data
			shapeLine.LineSizeXInCm = 1.9; shapeLine.LineSizeYInCm = 12.3;
			shapeLine.SteppingFactorHandKnitting = 0;
			//dynamic base data
			shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
			shapeLine.IsDynamicLineFunction = true;
			//dynamic base data
			shapeLine.GradingPointKey = Key16.Parse("2324");
			//dynamic base data
			shapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
			shapeLine.Key = Key16.Parse("32400");
			shapeLine.ItemColor = new DataColor("#ff408080");
			tableShapeLines.AddOrSet(shapeLine);

			shapeLine = tableShapeLines.CreateItem();
			shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			//dynamic base data
			shapeLine.LineLocationForMainLine = LineLocation.RightHalf;
			shapeLine.LineSteppingXInStitches = 0;
			shapeLine.LineSteppingYInStitches = 11;
			shapeLine.LineSizeXInStitches = 0;
			shapeLine.LineSizeYInStitches = 11;
			shapeLine.LineSizeXInCm = 0.0;
			shapeLine.LineSizeYInCm = 3.5;
			shapeLine.SteppingFactorHandKnitting = 0;
			shapeLine.IsDynamicLineFunction = true;
			//dynamic base data
			shapeLine.GradingPointKey = Key16.Parse("2322");
			shapeLine.Key = Key16.Parse("32200");
			//dynamic base data
			shapeLine.ItemColor = new DataColor("#ffd09800");
			// Last line stored; after this both pieces' tables hold lines for all eight keys added
			// or inserted into their base elements, and the method ends without any further step.
			tableShapeLines.AddOrSet(shapeLine);
		}
	}
}
