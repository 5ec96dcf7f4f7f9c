/*
 * Writes a fixed grading template into the given shape collection for one size, whose id is
 * selected first. It fills the grading measurement, formula, dimensioning, grading point and
 * fabric piece tables in one repeated order: CreateItem, set fields, attach size-specific or
 * nested records, then AddOrSet. It then finds that size in ShapeSizes, or creates it as a base
 * size, and extends any shapes the size already holds for pieces 51 and 52. Last, it creates new
 * shapes for pieces 65 and 66. Records link only by key: formulas name measurements, while
 * dimensionings, lines and marks name grading points.
 */
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using System.Linq;

namespace Phx.Components.Data.Templates;

/// <summary>
/// A sealed implementation of IGksTemplateSetter with no fields, so it keeps no state between
/// calls. GuidAttribute fixes the GUID that Type.GUID reports for this type, rather than one the
/// runtime derives.
/// </summary>
[System.Runtime.InteropServices.Guid("723a4394-f28a-4ad5-a4c0-b7a7cbfa57ea")]
public sealed class GksTemplateSetter48: IGksTemplateSetter
{
	/// <summary>
	/// Changes shapeData in place and returns nothing. The shape section needs item3, which is
	/// found or created only after the grading tables are written, so that section has to stay
	/// after the size lookup. Nothing checks whether the template was applied before. A second call
	/// repeats every step, including the key insertions into existing piece 51 and 52 shapes and
	/// both CreateNewSingleShape calls.
	/// </summary>
	public void SetTemplateData( IShapeCollection shapeData )
	{
		// The same size id appears again as the ShapeSizeId of every size-specific record below,
		// and as the id searched for and assigned near the end, so all of them must change
		// together. It is selected here before that size is looked up or created. Until then, the
		// selection can name a size that ShapeSizes does not yet hold.
		shapeData.Grading.SelectedShapeSizeId = System.Guid.Parse( "6010c7e4-e9b8-4079-98f4-7ae8c32312a8" );
		// This method adds one measurement to the table, key 5700. Formula 18200 reads it as
		// [M5700], and dimensioning entry 5752 names it through MeasurementKey.
		ITableRefMeasurement tableMeasurement = shapeData.Grading.TableMeasurement;
		ITableItemRefMeasurement item1 = tableMeasurement.CreateItem();
		item1.IsPrintOut = true;
		item1.ShapeTypeControlId = System.Guid.Parse( "c7f2d339-b3a8-4122-9e8e-b33a28f7b109" );
		// Table items get keys from Key16.Parse strings, while the formula reference arrays and
		// shape element key lists build them with new Key16((ushort)n). Both spellings must carry
		// the same number for a link to hold, as with 5700 here and in the reference array of
		// formula 18200.
		item1.Key = Key16.Parse( "5700" );
		item1.Description = "gid:{27c87e65-03f1-45f2-a909-0c2ca49123a0}";
		// A size-specific record is created from its owning item, tagged with the size id, given
		// its values and then passed to the item's Add call. Every formula and dimensioning entry
		// below follows the same create, set, add order.
		ISizeSpecificMeasurementOrFormulaData specificMeasurementOrFormulaData1 = item1.CreateSizeSpecificMeasurementOrFormulaData();
		specificMeasurementOrFormulaData1.ShapeSizeId = new System.Guid( "6010c7e4-e9b8-4079-98f4-7ae8c32312a8" );
		// The measurement holds 7.0 cm for this size, while each of the three formulas below sets
		// LengthInCm to -1.0.
		specificMeasurementOrFormulaData1.LengthInCm = 7.0;
		item1.AddSizeSpecificMeasurementOrFormulaData( specificMeasurementOrFormulaData1 );
		// The item is fully built, Key included, before it is handed to AddOrSet, and it is not
		// touched afterwards.
		tableMeasurement.AddOrSet( item1 );
		// Three formulas go into this table: 16500, 18200 and 18300. Formula 16500 is stored
		// before the two formulas it reads. This method never evaluates an expression, so its
		// AddOrSet order does not follow dependency order.
		ITableRefFormula tableFormula = shapeData.Grading.TableFormula;
		ITableItemRefFormula tableItemRefFormula = tableFormula.CreateItem();
		// Worked example: with [F18200] = 20 and [F18300] = 15, the expression gives 20*2 + 15*2 =
		// 40 + 30 = 70.
		tableItemRefFormula.FormulaExpression = "[F18200]*2+[F18300]*2";
		// The reference array lists each bracketed token of the expression in order of appearance:
		// false for an F token, true for an M token. C# requires the declared length to equal the
		// initializer count; here it is 2, for [F18200] and [F18300].
		tableItemRefFormula.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[2]
		{
			new( false, new Key16( (ushort)18200 ) ),
			new( false, new Key16( (ushort)18300 ) )
		};
		tableItemRefFormula.ShapeTypeControlId = System.Guid.Parse( "c7f2d339-b3a8-4122-9e8e-b33a28f7b109" );
		// Formula keys are also named by dimensioning entries further down: 18265 names 18200 and
		// 16565 names 16500 through FormulaKey.
		tableItemRefFormula.Key = Key16.Parse( "16500" );
		tableItemRefFormula.Description = "gid:{23b25722-92bb-448f-9078-2a7b43669c98}";
		ISizeSpecificMeasurementOrFormulaData specificMeasurementOrFormulaData2 = tableItemRefFormula.CreateSizeSpecificMeasurementOrFormulaData();
		specificMeasurementOrFormulaData2.ShapeSizeId = new System.Guid( "6010c7e4-e9b8-4079-98f4-7ae8c32312a8" );
		specificMeasurementOrFormulaData2.LengthInCm = -1.0;
		tableItemRefFormula.AddSizeSpecificMeasurementOrFormulaData( specificMeasurementOrFormulaData2 );
		tableFormula.AddOrSet( tableItemRefFormula );
		// The formula variable is reused. Each new entry starts by reassigning it from CreateItem,
		// so the following field writes go to the new item rather than the one just passed to
		// AddOrSet.
		tableItemRefFormula = tableFormula.CreateItem();
		// Worked example, using the 7.0 given to M5700 above with M5600 = 20, F16400 = 12 and
		// M7800 = 8: (20 - 12) / 2 = 4, Sqrt(49 + 16) ≈ 8.062, then + 12 / 2 = 6 and - 8 / 2 = 4
		// gives ≈ 10.062, before the [P0.3] term is subtracted.
		tableItemRefFormula.FormulaExpression = "Sqrt(Pow([M5700],2)+Pow(([M5600]-[F16400])/2,2))+[F16400]/2-[M7800]/2-[P0.3]";
		// There are five entries for six bracketed tokens. [F16400] appears twice in the
		// expression and is listed twice, once per occurrence, while [P0.3] is not listed. Adding
		// or removing an M or F token means editing this array and its declared size to match.
		tableItemRefFormula.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[5]
		{
			new( true, new Key16( (ushort)5700 ) ),
			new( true, new Key16( (ushort)5600 ) ),
			new( false, new Key16( (ushort)16400 ) ),
			new( false, new Key16( (ushort)16400 ) ),
			new( true, new Key16( (ushort)7800 ) )
		};
		tableItemRefFormula.ShapeTypeControlId = System.Guid.Parse( "c7f2d339-b3a8-4122-9e8e-b33a28f7b109" );
		tableItemRefFormula.Key = Key16.Parse( "18200" );
		tableItemRefFormula.Description = "gid:{b319a93d-f588-4c7e-932c-182abff9b6cf}";
		ISizeSpecificMeasurementOrFormulaData specificMeasurementOrFormulaData3 = tableItemRefFormula.CreateSizeSpecificMeasurementOrFormulaData();
		specificMeasurementOrFormulaData3.ShapeSizeId = new System.Guid( "6010c7e4-e9b8-4079-98f4-7ae8c32312a8" );
		specificMeasurementOrFormulaData3.LengthInCm = -1.0;
		tableItemRefFormula.AddSizeSpecificMeasurementOrFormulaData( specificMeasurementOrFormulaData3 );
		tableFormula.AddOrSet( tableItemRefFormula );
		tableItemRefFormula = tableFormula.CreateItem();
		// Worked example with M5800 = 3, M5600 = 20 and F16100 = 12: (20 - 12) / 2 = 4, Sqrt(9 +
		// 16) = 5, then + 12 / 2 = 6 gives 11, before the [P0.2] term is subtracted. Unlike 18200,
		// this formula has no M7800 term.
		tableItemRefFormula.FormulaExpression = "Sqrt(Pow([M5800],2)+Pow(([M5600]-[F16100])/2,2))+[F16100]/2-[P0.2]";
		// The same rule as above gives four entries: M5800 and M5600 as true, F16100 twice as
		// false, with [P0.2] left out.
		tableItemRefFormula.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[4]
		{
			new( true, new Key16( (ushort)5800 ) ),
			new( true, new Key16( (ushort)5600 ) ),
			new( false, new Key16( (ushort)16100 ) ),
			new( false, new Key16( (ushort)16100 ) )
		};
		tableItemRefFormula.ShapeTypeControlId = System.Guid.Parse( "c7f2d339-b3a8-4122-9e8e-b33a28f7b109" );
		tableItemRefFormula.Key = Key16.Parse( "18300" );
		tableItemRefFormula.Description = "gid:{0c75f80a-b397-4da8-998d-f74b41b9a9c0}";
		ISizeSpecificMeasurementOrFormulaData specificMeasurementOrFormulaData4 = tableItemRefFormula.CreateSizeSpecificMeasurementOrFormulaData();
		specificMeasurementOrFormulaData4.ShapeSizeId = new System.Guid( "6010c7e4-e9b8-4079-98f4-7ae8c32312a8" );
		specificMeasurementOrFormulaData4.LengthInCm = -1.0;
		tableItemRefFormula.AddSizeSpecificMeasurementOrFormulaData( specificMeasurementOrFormulaData4 );
		tableFormula.AddOrSet( tableItemRefFormula );
		// Each dimensioning entry names one fabric piece, either a FormulaKey or a MeasurementKey,
		// one size-specific record and one or more concrete point pairs. In every entry here, the
		// key equals the named formula or measurement key plus the fabric piece key. For example,
		// 16400 + 52 = 16452 and 7800 + 66 = 7866.
		ITableRefDimensioning tableDimensioning = shapeData.Grading.TableDimensioning;
		ITableItemRefDimensioning itemRefDimensioning1 = tableDimensioning.CreateItem();
		// IsHorizontal is set only on some entries. The others keep whatever value CreateItem
		// gives them.
		itemRefDimensioning1.IsHorizontal = true;
		itemRefDimensioning1.FabricPieceKey = Key16.Parse( "52" );
		itemRefDimensioning1.ShapeTypeControlId = System.Guid.Parse( "c7f2d339-b3a8-4122-9e8e-b33a28f7b109" );
		itemRefDimensioning1.Key = Key16.Parse( "16452" );
		// This entry links through FormulaKey 16400, the key formula 18200 reads as [F16400].
		// Entries that set MeasurementKey instead link to a measurement.
		itemRefDimensioning1.FormulaKey = Key16.Parse( "16400" );
		ISizeSpecificDimensioningData specificDimensioningData1 = itemRefDimensioning1.CreateSizeSpecificDimensioningData();
		specificDimensioningData1.ShapeSizeId = new System.Guid( "6010c7e4-e9b8-4079-98f4-7ae8c32312a8" );
		itemRefDimensioning1.AddSizeSpecificDimensioningData( specificDimensioningData1 );
		// Concrete data ties the dimension to a start and an end grading point. Here, 2367 and
		// 2368 are mirror partners of each other in the grading point table below. Every concrete
		// record in this method uses Factor 1.0, so the records differ only in their points and
		// Offset.
		IConcreteDimensioningData concreteDimensioningData1 = itemRefDimensioning1.CreateConcreteDimensioningData();
		concreteDimensioningData1.StartGradingPointKey = Key16.Parse( "2367" );
		concreteDimensioningData1.EndGradingPointKey = Key16.Parse( "2368" );
		concreteDimensioningData1.Factor = 1.0;
		concreteDimensioningData1.Offset = 6.0;
		itemRefDimensioning1.AddConcreteDimensioningData( concreteDimensioningData1 );
		tableDimensioning.AddOrSet( itemRefDimensioning1 );
		// Entry 5752 is the only one that names measurement 5700, the measurement added at the top
		// of this method.
		itemRefDimensioning1 = tableDimensioning.CreateItem();
		itemRefDimensioning1.FabricPieceKey = Key16.Parse( "52" );
		itemRefDimensioning1.ShapeTypeControlId = System.Guid.Parse( "c7f2d339-b3a8-4122-9e8e-b33a28f7b109" );
		itemRefDimensioning1.Key = Key16.Parse( "5752" );
		itemRefDimensioning1.MeasurementKey = Key16.Parse( "5700" );
		ISizeSpecificDimensioningData specificDimensioningData2 = itemRefDimensioning1.CreateSizeSpecificDimensioningData();
		specificDimensioningData2.ShapeSizeId = new System.Guid( "6010c7e4-e9b8-4079-98f4-7ae8c32312a8" );
		itemRefDimensioning1.AddSizeSpecificDimensioningData( specificDimensioningData2 );
		// An entry can hold several concrete pairs. These two share start point 2352 and Offset
		// 8.0, and differ only in their end points, 2368 and 2366.
		IConcreteDimensioningData concreteDimensioningData2 = itemRefDimensioning1.CreateConcreteDimensioningData();
		concreteDimensioningData2.StartGradingPointKey = Key16.Parse( "2352" );
		concreteDimensioningData2.EndGradingPointKey = Key16.Parse( "2368" );
		concreteDimensioningData2.Factor = 1.0;
		concreteDimensioningData2.Offset = 8.0;
		itemRefDimensioning1.AddConcreteDimensioningData( concreteDimensioningData2 );
		IConcreteDimensioningData concreteDimensioningData3 = itemRefDimensioning1.CreateConcreteDimensioningData();
		concreteDimensioningData3.StartGradingPointKey = Key16.Parse( "2352" );
		concreteDimensioningData3.EndGradingPointKey = Key16.Parse( "2366" );
		concreteDimensioningData3.Factor = 1.0;
		concreteDimensioningData3.Offset = 8.0;
		itemRefDimensioning1.AddConcreteDimensioningData( concreteDimensioningData3 );
		tableDimensioning.AddOrSet( itemRefDimensioning1 );
		// Entry 7852 uses measurement 7800. Formula 18200 reads the same key as [M7800], and entry
		// 7866 names it again for piece 66.
		itemRefDimensioning1 = tableDimensioning.CreateItem();
		itemRefDimensioning1.IsHorizontal = true;
		itemRefDimensioning1.FabricPieceKey = Key16.Parse( "52" );
		itemRefDimensioning1.ShapeTypeControlId = System.Guid.Parse( "c7f2d339-b3a8-4122-9e8e-b33a28f7b109" );
		itemRefDimensioning1.Key = Key16.Parse( "7852" );
		itemRefDimensioning1.MeasurementKey = Key16.Parse( "7800" );
		ISizeSpecificDimensioningData specificDimensioningData3 = itemRefDimensioning1.CreateSizeSpecificDimensioningData();
		specificDimensioningData3.ShapeSizeId = new System.Guid( "6010c7e4-e9b8-4079-98f4-7ae8c32312a8" );
		// This is the only size-specific dimensioning record in the method that sets corrections,
		// -0.5 cm and -2 stitches. Every other one sets only the size id.
		specificDimensioningData3.CorrectionInCm = -0.5;
		specificDimensioningData3.CorrectionInStitches = -2;
		itemRefDimensioning1.AddSizeSpecificDimensioningData( specificDimensioningData3 );
		IConcreteDimensioningData concreteDimensioningData4 = itemRefDimensioning1.CreateConcreteDimensioningData();
		// The pairs 2365 to 2366 and 2363 to 2364 are each mirror partners in the grading point
		// table, and both use Offset 2.5.
		concreteDimensioningData4.StartGradingPointKey = Key16.Parse( "2365" );
		concreteDimensioningData4.EndGradingPointKey = Key16.Parse( "2366" );
		concreteDimensioningData4.Factor = 1.0;
		concreteDimensioningData4.Offset = 2.5;
		itemRefDimensioning1.AddConcreteDimensioningData( concreteDimensioningData4 );
		IConcreteDimensioningData concreteDimensioningData5 = itemRefDimensioning1.CreateConcreteDimensioningData();
		concreteDimensioningData5.StartGradingPointKey = Key16.Parse( "2363" );
		concreteDimensioningData5.EndGradingPointKey = Key16.Parse( "2364" );
		concreteDimensioningData5.Factor = 1.0;
		concreteDimensioningData5.Offset = 2.5;
		itemRefDimensioning1.AddConcreteDimensioningData( concreteDimensioningData5 );
		tableDimensioning.AddOrSet( itemRefDimensioning1 );
		// Entry 7752 for piece 52 and entry 7766 for piece 66 both name measurement 7700, so that
		// one measurement drives a dimension on each of the two pieces.
		itemRefDimensioning1 = tableDimensioning.CreateItem();
		itemRefDimensioning1.FabricPieceKey = Key16.Parse( "52" );
		itemRefDimensioning1.ShapeTypeControlId = System.Guid.Parse( "c7f2d339-b3a8-4122-9e8e-b33a28f7b109" );
		itemRefDimensioning1.Key = Key16.Parse( "7752" );
		itemRefDimensioning1.MeasurementKey = Key16.Parse( "7700" );
		ISizeSpecificDimensioningData specificDimensioningData4 = itemRefDimensioning1.CreateSizeSpecificDimensioningData();
		specificDimensioningData4.ShapeSizeId = new System.Guid( "6010c7e4-e9b8-4079-98f4-7ae8c32312a8" );
		itemRefDimensioning1.AddSizeSpecificDimensioningData( specificDimensioningData4 );
		IConcreteDimensioningData concreteDimensioningData6 = itemRefDimensioning1.CreateConcreteDimensioningData();
		// Both pairs start at 2366 and end at 2364 and 2362, with the same Offset 8.0.
		concreteDimensioningData6.StartGradingPointKey = Key16.Parse( "2366" );
		concreteDimensioningData6.EndGradingPointKey = Key16.Parse( "2364" );
		concreteDimensioningData6.Factor = 1.0;
		concreteDimensioningData6.Offset = 8.0;
		itemRefDimensioning1.AddConcreteDimensioningData( concreteDimensioningData6 );
		IConcreteDimensioningData concreteDimensioningData7 = itemRefDimensioning1.CreateConcreteDimensioningData();
		concreteDimensioningData7.StartGradingPointKey = Key16.Parse( "2366" );
		concreteDimensioningData7.EndGradingPointKey = Key16.Parse( "2362" );
		concreteDimensioningData7.Factor = 1.0;
		concreteDimensioningData7.Offset = 8.0;
		itemRefDimensioning1.AddConcreteDimensioningData( concreteDimensioningData7 );
		tableDimensioning.AddOrSet( itemRefDimensioning1 );
		// Entry 18265 links piece 65 to formula 18200. Its two pairs join 15305 to 15307 and 15306
		// to 15308, both with Offset 1.5.
		itemRefDimensioning1 = tableDimensioning.CreateItem();
		itemRefDimensioning1.IsHorizontal = true;
		itemRefDimensioning1.FabricPieceKey = Key16.Parse( "65" );
		itemRefDimensioning1.ShapeTypeControlId = System.Guid.Parse( "c7f2d339-b3a8-4122-9e8e-b33a28f7b109" );
		itemRefDimensioning1.Key = Key16.Parse( "18265" );
		itemRefDimensioning1.FormulaKey = Key16.Parse( "18200" );
		ISizeSpecificDimensioningData specificDimensioningData5 = itemRefDimensioning1.CreateSizeSpecificDimensioningData();
		specificDimensioningData5.ShapeSizeId = new System.Guid( "6010c7e4-e9b8-4079-98f4-7ae8c32312a8" );
		itemRefDimensioning1.AddSizeSpecificDimensioningData( specificDimensioningData5 );
		IConcreteDimensioningData concreteDimensioningData8 = itemRefDimensioning1.CreateConcreteDimensioningData();
		concreteDimensioningData8.StartGradingPointKey = Key16.Parse( "15305" );
		concreteDimensioningData8.EndGradingPointKey = Key16.Parse( "15307" );
		concreteDimensioningData8.Factor = 1.0;
		concreteDimensioningData8.Offset = 1.5;
		itemRefDimensioning1.AddConcreteDimensioningData( concreteDimensioningData8 );
		IConcreteDimensioningData concreteDimensioningData9 = itemRefDimensioning1.CreateConcreteDimensioningData();
		concreteDimensioningData9.StartGradingPointKey = Key16.Parse( "15306" );
		concreteDimensioningData9.EndGradingPointKey = Key16.Parse( "15308" );
		concreteDimensioningData9.Factor = 1.0;
		concreteDimensioningData9.Offset = 1.5;
		itemRefDimensioning1.AddConcreteDimensioningData( concreteDimensioningData9 );
		tableDimensioning.AddOrSet( itemRefDimensioning1 );
		// Entry 7665 holds a single pair, from 15306 to 15304, at Offset 5.0.
		itemRefDimensioning1 = tableDimensioning.CreateItem();
		itemRefDimensioning1.FabricPieceKey = Key16.Parse( "65" );
		itemRefDimensioning1.ShapeTypeControlId = System.Guid.Parse( "c7f2d339-b3a8-4122-9e8e-b33a28f7b109" );
		itemRefDimensioning1.Key = Key16.Parse( "7665" );
		itemRefDimensioning1.MeasurementKey = Key16.Parse( "7600" );
		ISizeSpecificDimensioningData specificDimensioningData6 = itemRefDimensioning1.CreateSizeSpecificDimensioningData();
		specificDimensioningData6.ShapeSizeId = new System.Guid( "6010c7e4-e9b8-4079-98f4-7ae8c32312a8" );
		itemRefDimensioning1.AddSizeSpecificDimensioningData( specificDimensioningData6 );
		IConcreteDimensioningData concreteDimensioningData10 = itemRefDimensioning1.CreateConcreteDimensioningData();
		concreteDimensioningData10.StartGradingPointKey = Key16.Parse( "15306" );
		concreteDimensioningData10.EndGradingPointKey = Key16.Parse( "15304" );
		concreteDimensioningData10.Factor = 1.0;
		concreteDimensioningData10.Offset = 5.0;
		itemRefDimensioning1.AddConcreteDimensioningData( concreteDimensioningData10 );
		tableDimensioning.AddOrSet( itemRefDimensioning1 );
		// Entry 16565 links piece 65 to formula 16500, which is itself built from 18200 and 18300.
		// Its three pairs carry the offsets -4.0, 6.0 and 10.0. Each pair joins two points that
		// are mirror partners in the grading point table: 15301/15302, 15303/15304 and
		// 15305/15306.
		itemRefDimensioning1 = tableDimensioning.CreateItem();
		itemRefDimensioning1.IsHorizontal = true;
		itemRefDimensioning1.FabricPieceKey = Key16.Parse( "65" );
		itemRefDimensioning1.ShapeTypeControlId = System.Guid.Parse( "c7f2d339-b3a8-4122-9e8e-b33a28f7b109" );
		itemRefDimensioning1.Key = Key16.Parse( "16565" );
		itemRefDimensioning1.FormulaKey = Key16.Parse( "16500" );
		ISizeSpecificDimensioningData specificDimensioningData7 = itemRefDimensioning1.CreateSizeSpecificDimensioningData();
		specificDimensioningData7.ShapeSizeId = new System.Guid( "6010c7e4-e9b8-4079-98f4-7ae8c32312a8" );
		itemRefDimensioning1.AddSizeSpecificDimensioningData( specificDimensioningData7 );
		IConcreteDimensioningData concreteDimensioningData11 = itemRefDimensioning1.CreateConcreteDimensioningData();
		concreteDimensioningData11.StartGradingPointKey = Key16.Parse( "15301" );
		concreteDimensioningData11.EndGradingPointKey = Key16.Parse( "15302" );
		concreteDimensioningData11.Factor = 1.0;
		// Offsets may be negative. The value -4.0 appears here and in entries 6265, 7866 and 7766.
		concreteDimensioningData11.Offset = -4.0;
		itemRefDimensioning1.AddConcreteDimensioningData( concreteDimensioningData11 );
		IConcreteDimensioningData concreteDimensioningData12 = itemRefDimensioning1.CreateConcreteDimensioningData();
		concreteDimensioningData12.StartGradingPointKey = Key16.Parse( "15303" );
		concreteDimensioningData12.EndGradingPointKey = Key16.Parse( "15304" );
		concreteDimensioningData12.Factor = 1.0;
		concreteDimensioningData12.Offset = 6.0;
		itemRefDimensioning1.AddConcreteDimensioningData( concreteDimensioningData12 );
		IConcreteDimensioningData concreteDimensioningData13 = itemRefDimensioning1.CreateConcreteDimensioningData();
		concreteDimensioningData13.StartGradingPointKey = Key16.Parse( "15305" );
		concreteDimensioningData13.EndGradingPointKey = Key16.Parse( "15306" );
		concreteDimensioningData13.Factor = 1.0;
		concreteDimensioningData13.Offset = 10.0;
		itemRefDimensioning1.AddConcreteDimensioningData( concreteDimensioningData13 );
		tableDimensioning.AddOrSet( itemRefDimensioning1 );
		// Entry 6265 fans out from 15301 to 15305, 15307 and 15308, all three at Offset -4.0.
		itemRefDimensioning1 = tableDimensioning.CreateItem();
		itemRefDimensioning1.FabricPieceKey = Key16.Parse( "65" );
		itemRefDimensioning1.ShapeTypeControlId = System.Guid.Parse( "c7f2d339-b3a8-4122-9e8e-b33a28f7b109" );
		itemRefDimensioning1.Key = Key16.Parse( "6265" );
		itemRefDimensioning1.MeasurementKey = Key16.Parse( "6200" );
		ISizeSpecificDimensioningData specificDimensioningData8 = itemRefDimensioning1.CreateSizeSpecificDimensioningData();
		specificDimensioningData8.ShapeSizeId = new System.Guid( "6010c7e4-e9b8-4079-98f4-7ae8c32312a8" );
		itemRefDimensioning1.AddSizeSpecificDimensioningData( specificDimensioningData8 );
		IConcreteDimensioningData concreteDimensioningData14 = itemRefDimensioning1.CreateConcreteDimensioningData();
		concreteDimensioningData14.StartGradingPointKey = Key16.Parse( "15301" );
		concreteDimensioningData14.EndGradingPointKey = Key16.Parse( "15305" );
		concreteDimensioningData14.Factor = 1.0;
		concreteDimensioningData14.Offset = -4.0;
		itemRefDimensioning1.AddConcreteDimensioningData( concreteDimensioningData14 );
		IConcreteDimensioningData concreteDimensioningData15 = itemRefDimensioning1.CreateConcreteDimensioningData();
		concreteDimensioningData15.StartGradingPointKey = Key16.Parse( "15301" );
		concreteDimensioningData15.EndGradingPointKey = Key16.Parse( "15307" );
		concreteDimensioningData15.Factor = 1.0;
		concreteDimensioningData15.Offset = -4.0;
		itemRefDimensioning1.AddConcreteDimensioningData( concreteDimensioningData15 );
		IConcreteDimensioningData concreteDimensioningData16 = itemRefDimensioning1.CreateConcreteDimensioningData();
		concreteDimensioningData16.StartGradingPointKey = Key16.Parse( "15301" );
		concreteDimensioningData16.EndGradingPointKey = Key16.Parse( "15308" );
		concreteDimensioningData16.Factor = 1.0;
		concreteDimensioningData16.Offset = -4.0;
		itemRefDimensioning1.AddConcreteDimensioningData( concreteDimensioningData16 );
		tableDimensioning.AddOrSet( itemRefDimensioning1 );
		// The piece 66 entries use points 16301 to 16305. Entry 7866 runs from 16301 to 16303 and
		// from 16301 to 16305.
		itemRefDimensioning1 = tableDimensioning.CreateItem();
		itemRefDimensioning1.FabricPieceKey = Key16.Parse( "66" );
		itemRefDimensioning1.ShapeTypeControlId = System.Guid.Parse( "c7f2d339-b3a8-4122-9e8e-b33a28f7b109" );
		itemRefDimensioning1.Key = Key16.Parse( "7866" );
		itemRefDimensioning1.MeasurementKey = Key16.Parse( "7800" );
		ISizeSpecificDimensioningData specificDimensioningData9 = itemRefDimensioning1.CreateSizeSpecificDimensioningData();
		specificDimensioningData9.ShapeSizeId = new System.Guid( "6010c7e4-e9b8-4079-98f4-7ae8c32312a8" );
		itemRefDimensioning1.AddSizeSpecificDimensioningData( specificDimensioningData9 );
		IConcreteDimensioningData concreteDimensioningData17 = itemRefDimensioning1.CreateConcreteDimensioningData();
		concreteDimensioningData17.StartGradingPointKey = Key16.Parse( "16301" );
		concreteDimensioningData17.EndGradingPointKey = Key16.Parse( "16303" );
		concreteDimensioningData17.Factor = 1.0;
		concreteDimensioningData17.Offset = -4.0;
		itemRefDimensioning1.AddConcreteDimensioningData( concreteDimensioningData17 );
		IConcreteDimensioningData concreteDimensioningData18 = itemRefDimensioning1.CreateConcreteDimensioningData();
		concreteDimensioningData18.StartGradingPointKey = Key16.Parse( "16301" );
		concreteDimensioningData18.EndGradingPointKey = Key16.Parse( "16305" );
		concreteDimensioningData18.Factor = 1.0;
		concreteDimensioningData18.Offset = -4.0;
		itemRefDimensioning1.AddConcreteDimensioningData( concreteDimensioningData18 );
		tableDimensioning.AddOrSet( itemRefDimensioning1 );
		// Entry 7766 pairs 16301 with its mirror 16302 at Offset -4.0, and 16303 with its mirror
		// 16304 at Offset 4.0.
		itemRefDimensioning1 = tableDimensioning.CreateItem();
		itemRefDimensioning1.IsHorizontal = true;
		itemRefDimensioning1.FabricPieceKey = Key16.Parse( "66" );
		itemRefDimensioning1.ShapeTypeControlId = System.Guid.Parse( "c7f2d339-b3a8-4122-9e8e-b33a28f7b109" );
		itemRefDimensioning1.Key = Key16.Parse( "7766" );
		itemRefDimensioning1.MeasurementKey = Key16.Parse( "7700" );
		ISizeSpecificDimensioningData specificDimensioningData10 = itemRefDimensioning1.CreateSizeSpecificDimensioningData();
		specificDimensioningData10.ShapeSizeId = new System.Guid( "6010c7e4-e9b8-4079-98f4-7ae8c32312a8" );
		itemRefDimensioning1.AddSizeSpecificDimensioningData( specificDimensioningData10 );
		IConcreteDimensioningData concreteDimensioningData19 = itemRefDimensioning1.CreateConcreteDimensioningData();
		concreteDimensioningData19.StartGradingPointKey = Key16.Parse( "16301" );
		concreteDimensioningData19.EndGradingPointKey = Key16.Parse( "16302" );
		concreteDimensioningData19.Factor = 1.0;
		concreteDimensioningData19.Offset = -4.0;
		itemRefDimensioning1.AddConcreteDimensioningData( concreteDimensioningData19 );
		IConcreteDimensioningData concreteDimensioningData20 = itemRefDimensioning1.CreateConcreteDimensioningData();
		concreteDimensioningData20.StartGradingPointKey = Key16.Parse( "16303" );
		concreteDimensioningData20.EndGradingPointKey = Key16.Parse( "16304" );
		concreteDimensioningData20.Factor = 1.0;
		concreteDimensioningData20.Offset = 4.0;
		itemRefDimensioning1.AddConcreteDimensioningData( concreteDimensioningData20 );
		tableDimensioning.AddOrSet( itemRefDimensioning1 );
		// Most points carry a Mirror dependency on the vertical axis naming a partner that names
		// them back; for example, 1363 names 1364 and 1364 names 1363. Points 15307, 15308 and
		// 15310 are added with no dependency. Points 65470 and 65469 carry only a Position
		// dependency.
		ITableRefGradingPoint tableGradingPoint = shapeData.Grading.TableGradingPoint;
		ITableItemRefGradingPoint itemRefGradingPoint = tableGradingPoint.CreateItem();
		itemRefGradingPoint.FabricPieceKey = Key16.Parse( "51" );
		// A dependency is created from its point, filled in, then passed to AddDependency. The
		// same local is reused for each following point.
		IGradingPointDependencyRef pointDependencyRef1 = itemRefGradingPoint.CreateDependency( GradingPointDependendyKind.Mirror );
		pointDependencyRef1.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
		pointDependencyRef1.KindMirrorGradingPointMirrored = Key16.Parse( "1364" );
		itemRefGradingPoint.AddDependency( pointDependencyRef1 );
		itemRefGradingPoint.ShapeTypeControlId = System.Guid.Parse( "c7f2d339-b3a8-4122-9e8e-b33a28f7b109" );
		// The key is set after the dependencies but before AddOrSet. Every point in this table
		// follows that order.
		itemRefGradingPoint.Key = Key16.Parse( "1363" );
		tableGradingPoint.AddOrSet( itemRefGradingPoint );
		itemRefGradingPoint = tableGradingPoint.CreateItem();
		itemRefGradingPoint.FabricPieceKey = Key16.Parse( "51" );
		pointDependencyRef1 = itemRefGradingPoint.CreateDependency( GradingPointDependendyKind.Mirror );
		pointDependencyRef1.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
		pointDependencyRef1.KindMirrorGradingPointMirrored = Key16.Parse( "1366" );
		itemRefGradingPoint.AddDependency( pointDependencyRef1 );
		itemRefGradingPoint.ShapeTypeControlId = System.Guid.Parse( "c7f2d339-b3a8-4122-9e8e-b33a28f7b109" );
		itemRefGradingPoint.Key = Key16.Parse( "1365" );
		tableGradingPoint.AddOrSet( itemRefGradingPoint );
		itemRefGradingPoint = tableGradingPoint.CreateItem();
		itemRefGradingPoint.FabricPieceKey = Key16.Parse( "51" );
		pointDependencyRef1 = itemRefGradingPoint.CreateDependency( GradingPointDependendyKind.Mirror );
		pointDependencyRef1.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
		pointDependencyRef1.KindMirrorGradingPointMirrored = Key16.Parse( "1363" );
		itemRefGradingPoint.AddDependency( pointDependencyRef1 );
		itemRefGradingPoint.ShapeTypeControlId = System.Guid.Parse( "c7f2d339-b3a8-4122-9e8e-b33a28f7b109" );
		itemRefGradingPoint.Key = Key16.Parse( "1364" );
		tableGradingPoint.AddOrSet( itemRefGradingPoint );
		itemRefGradingPoint = tableGradingPoint.CreateItem();
		itemRefGradingPoint.FabricPieceKey = Key16.Parse( "51" );
		pointDependencyRef1 = itemRefGradingPoint.CreateDependency( GradingPointDependendyKind.Mirror );
		pointDependencyRef1.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
		pointDependencyRef1.KindMirrorGradingPointMirrored = Key16.Parse( "1365" );
		itemRefGradingPoint.AddDependency( pointDependencyRef1 );
		itemRefGradingPoint.ShapeTypeControlId = System.Guid.Parse( "c7f2d339-b3a8-4122-9e8e-b33a28f7b109" );
		itemRefGradingPoint.Key = Key16.Parse( "1366" );
		tableGradingPoint.AddOrSet( itemRefGradingPoint );
		// Piece 52 has eight points, 2361 to 2368, in four mirror pairs: 2361/2362, 2363/2364,
		// 2365/2366 and 2367/2368.
		itemRefGradingPoint = tableGradingPoint.CreateItem();
		itemRefGradingPoint.FabricPieceKey = Key16.Parse( "52" );
		pointDependencyRef1 = itemRefGradingPoint.CreateDependency( GradingPointDependendyKind.Mirror );
		pointDependencyRef1.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
		pointDependencyRef1.KindMirrorGradingPointMirrored = Key16.Parse( "2368" );
		itemRefGradingPoint.AddDependency( pointDependencyRef1 );
		itemRefGradingPoint.ShapeTypeControlId = System.Guid.Parse( "c7f2d339-b3a8-4122-9e8e-b33a28f7b109" );
		itemRefGradingPoint.Key = Key16.Parse( "2367" );
		tableGradingPoint.AddOrSet( itemRefGradingPoint );
		itemRefGradingPoint = tableGradingPoint.CreateItem();
		itemRefGradingPoint.FabricPieceKey = Key16.Parse( "52" );
		pointDependencyRef1 = itemRefGradingPoint.CreateDependency( GradingPointDependendyKind.Mirror );
		pointDependencyRef1.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
		pointDependencyRef1.KindMirrorGradingPointMirrored = Key16.Parse( "2366" );
		itemRefGradingPoint.AddDependency( pointDependencyRef1 );
		itemRefGradingPoint.ShapeTypeControlId = System.Guid.Parse( "c7f2d339-b3a8-4122-9e8e-b33a28f7b109" );
		itemRefGradingPoint.Key = Key16.Parse( "2365" );
		tableGradingPoint.AddOrSet( itemRefGradingPoint );
		itemRefGradingPoint = tableGradingPoint.CreateItem();
		itemRefGradingPoint.FabricPieceKey = Key16.Parse( "52" );
		pointDependencyRef1 = itemRefGradingPoint.CreateDependency( GradingPointDependendyKind.Mirror );
		pointDependencyRef1.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
		pointDependencyRef1.KindMirrorGradingPointMirrored = Key16.Parse( "2364" );
		itemRefGradingPoint.AddDependency( pointDependencyRef1 );
		itemRefGradingPoint.ShapeTypeControlId = System.Guid.Parse( "c7f2d339-b3a8-4122-9e8e-b33a28f7b109" );
		itemRefGradingPoint.Key = Key16.Parse( "2363" );
		tableGradingPoint.AddOrSet( itemRefGradingPoint );
		itemRefGradingPoint = tableGradingPoint.CreateItem();
		itemRefGradingPoint.FabricPieceKey = Key16.Parse( "52" );
		pointDependencyRef1 = itemRefGradingPoint.CreateDependency( GradingPointDependendyKind.Mirror );
		pointDependencyRef1.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
		pointDependencyRef1.KindMirrorGradingPointMirrored = Key16.Parse( "2362" );
		itemRefGradingPoint.AddDependency( pointDependencyRef1 );
		itemRefGradingPoint.ShapeTypeControlId = System.Guid.Parse( "c7f2d339-b3a8-4122-9e8e-b33a28f7b109" );
		itemRefGradingPoint.Key = Key16.Parse( "2361" );
		tableGradingPoint.AddOrSet( itemRefGradingPoint );
		itemRefGradingPoint = tableGradingPoint.CreateItem();
		itemRefGradingPoint.FabricPieceKey = Key16.Parse( "52" );
		pointDependencyRef1 = itemRefGradingPoint.CreateDependency( GradingPointDependendyKind.Mirror );
		pointDependencyRef1.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
		pointDependencyRef1.KindMirrorGradingPointMirrored = Key16.Parse( "2367" );
		itemRefGradingPoint.AddDependency( pointDependencyRef1 );
		itemRefGradingPoint.ShapeTypeControlId = System.Guid.Parse( "c7f2d339-b3a8-4122-9e8e-b33a28f7b109" );
		itemRefGradingPoint.Key = Key16.Parse( "2368" );
		tableGradingPoint.AddOrSet( itemRefGradingPoint );
		itemRefGradingPoint = tableGradingPoint.CreateItem();
		itemRefGradingPoint.FabricPieceKey = Key16.Parse( "52" );
		pointDependencyRef1 = itemRefGradingPoint.CreateDependency( GradingPointDependendyKind.Mirror );
		pointDependencyRef1.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
		pointDependencyRef1.KindMirrorGradingPointMirrored = Key16.Parse( "2365" );
		itemRefGradingPoint.AddDependency( pointDependencyRef1 );
		itemRefGradingPoint.ShapeTypeControlId = System.Guid.Parse( "c7f2d339-b3a8-4122-9e8e-b33a28f7b109" );
		itemRefGradingPoint.Key = Key16.Parse( "2366" );
		tableGradingPoint.AddOrSet( itemRefGradingPoint );
		itemRefGradingPoint = tableGradingPoint.CreateItem();
		itemRefGradingPoint.FabricPieceKey = Key16.Parse( "52" );
		pointDependencyRef1 = itemRefGradingPoint.CreateDependency( GradingPointDependendyKind.Mirror );
		pointDependencyRef1.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
		pointDependencyRef1.KindMirrorGradingPointMirrored = Key16.Parse( "2363" );
		itemRefGradingPoint.AddDependency( pointDependencyRef1 );
		itemRefGradingPoint.ShapeTypeControlId = System.Guid.Parse( "c7f2d339-b3a8-4122-9e8e-b33a28f7b109" );
		itemRefGradingPoint.Key = Key16.Parse( "2364" );
		tableGradingPoint.AddOrSet( itemRefGradingPoint );
		itemRefGradingPoint = tableGradingPoint.CreateItem();
		itemRefGradingPoint.FabricPieceKey = Key16.Parse( "52" );
		pointDependencyRef1 = itemRefGradingPoint.CreateDependency( GradingPointDependendyKind.Mirror );
		pointDependencyRef1.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
		pointDependencyRef1.KindMirrorGradingPointMirrored = Key16.Parse( "2361" );
		itemRefGradingPoint.AddDependency( pointDependencyRef1 );
		itemRefGradingPoint.ShapeTypeControlId = System.Guid.Parse( "c7f2d339-b3a8-4122-9e8e-b33a28f7b109" );
		itemRefGradingPoint.Key = Key16.Parse( "2362" );
		tableGradingPoint.AddOrSet( itemRefGradingPoint );
		// Point 65470 on piece 65 has OriginKind.All and only a Position dependency, on 15301.
		// Point 15301 below names 65470 as its own Position, so the two points refer to each
		// other. Mark 1 of the new piece 65 shape is placed at 65470.
		itemRefGradingPoint = tableGradingPoint.CreateItem();
		itemRefGradingPoint.FabricPieceKey = Key16.Parse( "65" );
		itemRefGradingPoint.ShapeTypeControlId = System.Guid.Parse( "c7f2d339-b3a8-4122-9e8e-b33a28f7b109" );
		itemRefGradingPoint.OriginKind = OriginKind.All;
		IGradingPointDependencyRef pointDependencyRef2 = itemRefGradingPoint.CreateDependency( GradingPointDependendyKind.Position );
		pointDependencyRef2.KindPositionGradingPoint = Key16.Parse( "15301" );
		itemRefGradingPoint.AddDependency( pointDependencyRef2 );
		itemRefGradingPoint.Key = Key16.Parse( "65470" );
		tableGradingPoint.AddOrSet( itemRefGradingPoint );
		// Point 15301 gets two dependencies: a Mirror to 15302 and a Position to 65470. Both go
		// through the same local, and each is attached before the local is reassigned.
		itemRefGradingPoint = tableGradingPoint.CreateItem();
		itemRefGradingPoint.FabricPieceKey = Key16.Parse( "65" );
		pointDependencyRef2 = itemRefGradingPoint.CreateDependency( GradingPointDependendyKind.Mirror );
		pointDependencyRef2.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
		pointDependencyRef2.KindMirrorGradingPointMirrored = Key16.Parse( "15302" );
		itemRefGradingPoint.AddDependency( pointDependencyRef2 );
		itemRefGradingPoint.ShapeTypeControlId = System.Guid.Parse( "c7f2d339-b3a8-4122-9e8e-b33a28f7b109" );
		pointDependencyRef2 = itemRefGradingPoint.CreateDependency( GradingPointDependendyKind.Position );
		pointDependencyRef2.KindPositionGradingPoint = Key16.Parse( "65470" );
		itemRefGradingPoint.AddDependency( pointDependencyRef2 );
		itemRefGradingPoint.Key = Key16.Parse( "15301" );
		tableGradingPoint.AddOrSet( itemRefGradingPoint );
		itemRefGradingPoint = tableGradingPoint.CreateItem();
		itemRefGradingPoint.FabricPieceKey = Key16.Parse( "65" );
		pointDependencyRef2 = itemRefGradingPoint.CreateDependency( GradingPointDependendyKind.Mirror );
		pointDependencyRef2.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
		pointDependencyRef2.KindMirrorGradingPointMirrored = Key16.Parse( "15304" );
		itemRefGradingPoint.AddDependency( pointDependencyRef2 );
		itemRefGradingPoint.ShapeTypeControlId = System.Guid.Parse( "c7f2d339-b3a8-4122-9e8e-b33a28f7b109" );
		itemRefGradingPoint.Key = Key16.Parse( "15303" );
		tableGradingPoint.AddOrSet( itemRefGradingPoint );
		itemRefGradingPoint = tableGradingPoint.CreateItem();
		itemRefGradingPoint.FabricPieceKey = Key16.Parse( "65" );
		pointDependencyRef2 = itemRefGradingPoint.CreateDependency( GradingPointDependendyKind.Mirror );
		pointDependencyRef2.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
		pointDependencyRef2.KindMirrorGradingPointMirrored = Key16.Parse( "15301" );
		itemRefGradingPoint.AddDependency( pointDependencyRef2 );
		itemRefGradingPoint.ShapeTypeControlId = System.Guid.Parse( "c7f2d339-b3a8-4122-9e8e-b33a28f7b109" );
		itemRefGradingPoint.Key = Key16.Parse( "15302" );
		tableGradingPoint.AddOrSet( itemRefGradingPoint );
		itemRefGradingPoint = tableGradingPoint.CreateItem();
		itemRefGradingPoint.FabricPieceKey = Key16.Parse( "65" );
		pointDependencyRef2 = itemRefGradingPoint.CreateDependency( GradingPointDependendyKind.Mirror );
		pointDependencyRef2.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
		pointDependencyRef2.KindMirrorGradingPointMirrored = Key16.Parse( "15303" );
		itemRefGradingPoint.AddDependency( pointDependencyRef2 );
		itemRefGradingPoint.ShapeTypeControlId = System.Guid.Parse( "c7f2d339-b3a8-4122-9e8e-b33a28f7b109" );
		itemRefGradingPoint.Key = Key16.Parse( "15304" );
		tableGradingPoint.AddOrSet( itemRefGradingPoint );
		itemRefGradingPoint = tableGradingPoint.CreateItem();
		itemRefGradingPoint.FabricPieceKey = Key16.Parse( "65" );
		pointDependencyRef2 = itemRefGradingPoint.CreateDependency( GradingPointDependendyKind.Mirror );
		pointDependencyRef2.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
		pointDependencyRef2.KindMirrorGradingPointMirrored = Key16.Parse( "15306" );
		itemRefGradingPoint.AddDependency( pointDependencyRef2 );
		itemRefGradingPoint.ShapeTypeControlId = System.Guid.Parse( "c7f2d339-b3a8-4122-9e8e-b33a28f7b109" );
		itemRefGradingPoint.Key = Key16.Parse( "15305" );
		tableGradingPoint.AddOrSet( itemRefGradingPoint );
		itemRefGradingPoint = tableGradingPoint.CreateItem();
		itemRefGradingPoint.FabricPieceKey = Key16.Parse( "65" );
		pointDependencyRef2 = itemRefGradingPoint.CreateDependency( GradingPointDependendyKind.Mirror );
		pointDependencyRef2.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
		pointDependencyRef2.KindMirrorGradingPointMirrored = Key16.Parse( "15305" );
		itemRefGradingPoint.AddDependency( pointDependencyRef2 );
		itemRefGradingPoint.ShapeTypeControlId = System.Guid.Parse( "c7f2d339-b3a8-4122-9e8e-b33a28f7b109" );
		itemRefGradingPoint.Key = Key16.Parse( "15306" );
		tableGradingPoint.AddOrSet( itemRefGradingPoint );
		itemRefGradingPoint = tableGradingPoint.CreateItem();
		itemRefGradingPoint.FabricPieceKey = Key16.Parse( "65" );
		itemRefGradingPoint.ShapeTypeControlId = System.Guid.Parse( "c7f2d339-b3a8-4122-9e8e-b33a28f7b109" );
		itemRefGradingPoint.Key = Key16.Parse( "15307" );
		tableGradingPoint.AddOrSet( itemRefGradingPoint );
		itemRefGradingPoint = tableGradingPoint.CreateItem();
		itemRefGradingPoint.FabricPieceKey = Key16.Parse( "65" );
		itemRefGradingPoint.ShapeTypeControlId = System.Guid.Parse( "c7f2d339-b3a8-4122-9e8e-b33a28f7b109" );
		itemRefGradingPoint.Key = Key16.Parse( "15308" );
		tableGradingPoint.AddOrSet( itemRefGradingPoint );
		itemRefGradingPoint = tableGradingPoint.CreateItem();
		itemRefGradingPoint.FabricPieceKey = Key16.Parse( "65" );
		itemRefGradingPoint.ShapeTypeControlId = System.Guid.Parse( "c7f2d339-b3a8-4122-9e8e-b33a28f7b109" );
		itemRefGradingPoint.Key = Key16.Parse( "15310" );
		tableGradingPoint.AddOrSet( itemRefGradingPoint );
		// Point 65469 plays the same role for piece 66 that 65470 plays for piece 65. It has
		// OriginKind.All and a Position dependency on 16301, and 16301 names it back. Mark 1 of
		// the piece 66 shape is placed here.
		itemRefGradingPoint = tableGradingPoint.CreateItem();
		itemRefGradingPoint.FabricPieceKey = Key16.Parse( "66" );
		itemRefGradingPoint.ShapeTypeControlId = System.Guid.Parse( "c7f2d339-b3a8-4122-9e8e-b33a28f7b109" );
		itemRefGradingPoint.OriginKind = OriginKind.All;
		pointDependencyRef2 = itemRefGradingPoint.CreateDependency( GradingPointDependendyKind.Position );
		pointDependencyRef2.KindPositionGradingPoint = Key16.Parse( "16301" );
		itemRefGradingPoint.AddDependency( pointDependencyRef2 );
		itemRefGradingPoint.Key = Key16.Parse( "65469" );
		tableGradingPoint.AddOrSet( itemRefGradingPoint );
		itemRefGradingPoint = tableGradingPoint.CreateItem();
		itemRefGradingPoint.FabricPieceKey = Key16.Parse( "66" );
		pointDependencyRef2 = itemRefGradingPoint.CreateDependency( GradingPointDependendyKind.Mirror );
		pointDependencyRef2.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
		pointDependencyRef2.KindMirrorGradingPointMirrored = Key16.Parse( "16302" );
		itemRefGradingPoint.AddDependency( pointDependencyRef2 );
		itemRefGradingPoint.ShapeTypeControlId = System.Guid.Parse( "c7f2d339-b3a8-4122-9e8e-b33a28f7b109" );
		pointDependencyRef2 = itemRefGradingPoint.CreateDependency( GradingPointDependendyKind.Position );
		pointDependencyRef2.KindPositionGradingPoint = Key16.Parse( "65469" );
		itemRefGradingPoint.AddDependency( pointDependencyRef2 );
		itemRefGradingPoint.Key = Key16.Parse( "16301" );
		tableGradingPoint.AddOrSet( itemRefGradingPoint );
		itemRefGradingPoint = tableGradingPoint.CreateItem();
		itemRefGradingPoint.FabricPieceKey = Key16.Parse( "66" );
		pointDependencyRef2 = itemRefGradingPoint.CreateDependency( GradingPointDependendyKind.Mirror );
		pointDependencyRef2.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
		pointDependencyRef2.KindMirrorGradingPointMirrored = Key16.Parse( "16301" );
		itemRefGradingPoint.AddDependency( pointDependencyRef2 );
		itemRefGradingPoint.ShapeTypeControlId = System.Guid.Parse( "c7f2d339-b3a8-4122-9e8e-b33a28f7b109" );
		itemRefGradingPoint.Key = Key16.Parse( "16302" );
		tableGradingPoint.AddOrSet( itemRefGradingPoint );
		itemRefGradingPoint = tableGradingPoint.CreateItem();
		itemRefGradingPoint.FabricPieceKey = Key16.Parse( "66" );
		pointDependencyRef2 = itemRefGradingPoint.CreateDependency( GradingPointDependendyKind.Mirror );
		pointDependencyRef2.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
		pointDependencyRef2.KindMirrorGradingPointMirrored = Key16.Parse( "16304" );
		itemRefGradingPoint.AddDependency( pointDependencyRef2 );
		itemRefGradingPoint.ShapeTypeControlId = System.Guid.Parse( "c7f2d339-b3a8-4122-9e8e-b33a28f7b109" );
		itemRefGradingPoint.Key = Key16.Parse( "16303" );
		tableGradingPoint.AddOrSet( itemRefGradingPoint );
		itemRefGradingPoint = tableGradingPoint.CreateItem();
		itemRefGradingPoint.FabricPieceKey = Key16.Parse( "66" );
		pointDependencyRef2 = itemRefGradingPoint.CreateDependency( GradingPointDependendyKind.Mirror );
		pointDependencyRef2.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
		pointDependencyRef2.KindMirrorGradingPointMirrored = Key16.Parse( "16303" );
		itemRefGradingPoint.AddDependency( pointDependencyRef2 );
		itemRefGradingPoint.ShapeTypeControlId = System.Guid.Parse( "c7f2d339-b3a8-4122-9e8e-b33a28f7b109" );
		itemRefGradingPoint.Key = Key16.Parse( "16304" );
		tableGradingPoint.AddOrSet( itemRefGradingPoint );
		itemRefGradingPoint = tableGradingPoint.CreateItem();
		itemRefGradingPoint.FabricPieceKey = Key16.Parse( "66" );
		pointDependencyRef2 = itemRefGradingPoint.CreateDependency( GradingPointDependendyKind.Mirror );
		pointDependencyRef2.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
		pointDependencyRef2.KindMirrorGradingPointMirrored = Key16.Parse( "16306" );
		itemRefGradingPoint.AddDependency( pointDependencyRef2 );
		itemRefGradingPoint.ShapeTypeControlId = System.Guid.Parse( "c7f2d339-b3a8-4122-9e8e-b33a28f7b109" );
		itemRefGradingPoint.Key = Key16.Parse( "16305" );
		tableGradingPoint.AddOrSet( itemRefGradingPoint );
		itemRefGradingPoint = tableGradingPoint.CreateItem();
		itemRefGradingPoint.FabricPieceKey = Key16.Parse( "66" );
		pointDependencyRef2 = itemRefGradingPoint.CreateDependency( GradingPointDependendyKind.Mirror );
		pointDependencyRef2.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
		pointDependencyRef2.KindMirrorGradingPointMirrored = Key16.Parse( "16305" );
		itemRefGradingPoint.AddDependency( pointDependencyRef2 );
		itemRefGradingPoint.ShapeTypeControlId = System.Guid.Parse( "c7f2d339-b3a8-4122-9e8e-b33a28f7b109" );
		itemRefGradingPoint.Key = Key16.Parse( "16306" );
		tableGradingPoint.AddOrSet( itemRefGradingPoint );
		// Entries are added for pieces 65 and 66. These are the same keys the two new shapes set
		// as FabricPieceKey near the end, and the keys named by those pieces' grading points and
		// dimensionings.
		ITableRefFabricPiece tableFabricPiece = shapeData.Grading.TableFabricPiece;
		// Piece 65 is BacktoBack at RibLeft and takes 15303 as its vertical reference point.
		ITableItemRefFabricPiece item2 = tableFabricPiece.CreateItem();
		item2.ShapeKind = SingleShapeKind.BacktoBack;
		item2.PositionAtBody = SingleShapePositionAtBody.RibLeft;
		item2.ShapeTypeControlId = System.Guid.Parse( "c7f2d339-b3a8-4122-9e8e-b33a28f7b109" );
		item2.VerticalReferenceGradingPointKey = Key16.Parse( "15303" );
		// Both pieces use stitch length key 4200 for the linking row, but differ in its position:
		// EndOfShape here, None for piece 66.
		item2.LinkingRowStitchLengthKey = Key16.Parse( "4200" );
		item2.LinkingRowPosition = LinkingRowPositionKind.EndOfShape;
		// Each piece gets its own pair of protection-row ids and its own fill id; the two pieces
		// share none of these.
		item2.ProtectionRowsRef.WithCombKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse( "89daf70e-31a5-471b-acd0-0c801bcc22b1" );
		item2.ProtectionRowsRef.WithoutCombKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse( "bc9b7399-2988-4d39-b70c-bdb283586409" );
		item2.FillKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse( "2d8cf4ba-6604-4f39-aeac-216c032b581c" );
		item2.Key = Key16.Parse( "65" );
		item2.Name = "gid:{933953e6-e20e-4230-9eb8-803adc0381a0}";
		tableFabricPiece.AddOrSet( item2 );
		// Piece 66 is Fixed, with PositionAtBody set to Undefined, and takes 16301 as its vertical
		// reference point.
		item2 = tableFabricPiece.CreateItem();
		item2.ShapeKind = SingleShapeKind.Fixed;
		item2.PositionAtBody = SingleShapePositionAtBody.Undefined;
		item2.ShapeTypeControlId = System.Guid.Parse( "c7f2d339-b3a8-4122-9e8e-b33a28f7b109" );
		item2.VerticalReferenceGradingPointKey = Key16.Parse( "16301" );
		// CountOfPiecesToKnit is set to 2 only for piece 66; piece 65 keeps the value CreateItem
		// gives it.
		item2.CountOfPiecesToKnit = 2;
		item2.LinkingRowStitchLengthKey = Key16.Parse( "4200" );
		item2.LinkingRowPosition = LinkingRowPositionKind.None;
		item2.ProtectionRowsRef.WithCombKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse( "8d6a2bf2-dece-45a3-8493-64196981b103" );
		item2.ProtectionRowsRef.WithoutCombKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse( "9d8c9677-002d-48fc-a113-29798caf5d16" );
		item2.FillKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse( "a1159eba-629b-4cc7-93e3-203586fd1bf1" );
		item2.Key = Key16.Parse( "66" );
		item2.Name = "gid:{b478ba13-0f59-47a9-a520-1c8dc04975ab}";
		tableFabricPiece.AddOrSet( item2 );
		// FirstOrDefault looks the size up by id and yields null when ShapeSizes holds no such
		// size; the branch below then creates it. The Guid.Parse inside the predicate runs once
		// for each size checked.
		IShapeSizeData item3 = shapeData.ShapeSizes
			.FirstOrDefault( size => size.Id == System.Guid.Parse( "6010c7e4-e9b8-4079-98f4-7ae8c32312a8" ) );
		if ( item3 == null )
		{
			// A new size is named "M", marked as the base size and given the selected id, so the
			// shape code below and later lookups by that id find it.
			item3 = shapeData.CreateShapeSize( "M" );
			item3.IsBase = true;
			item3.Id = System.Guid.Parse( "6010c7e4-e9b8-4079-98f4-7ae8c32312a8" );
		}
		// The piece 51 lines are added only when the size already holds a shape for piece 51. A
		// size newly created just above has no shapes, so this part is skipped for it.
		ISingleShapeData singleShapeData1 = item3.SingleShapes
			.FirstOrDefault( siSh => siSh.FabricPieceKey.Key == 51U );
		// The null-conditional access yields null both when the size has no piece 51 shape and
		// when that shape has no base element. In either case the whole block is skipped.
		IShapeElementData baseShapeElement1 = singleShapeData1?.BaseShapeElement;
		// The variable is declared outside both blocks because the piece 51 and piece 52 blocks
		// each assign it before use. No value is carried from one block to the other.
		Key16 baseShapeLineKey;
		if ( baseShapeElement1 != null )
		{
		// The first existing line key divisible by 200 becomes the anchor for the inserts. For
		// keys 30100, 30300 and 30200, this is 30200, since 30100 % 200 = 100 and 30300 % 200 =
		// 100. If no key qualifies, FirstOrDefault returns default(Key16), and that value is
		// passed on as the anchor.
		baseShapeLineKey = baseShapeElement1.ShapeLineKeys
			.FirstOrDefault( k => ( int )k.Key % 200 == 0 );
		// Keys 36300 and 36500 are inserted at the same anchor with false as the third argument,
		// while 36400 and 36600 are appended at the end of the list. The inserted keys belong to
		// lines with no LineLocation below; the appended keys belong to lines set to RightHalf.
		baseShapeElement1.InsertShapeLineKey( new Key16( ( ushort )36300 ), baseShapeLineKey, false );
		baseShapeElement1.InsertShapeLineKey( new Key16( ( ushort )36500 ), baseShapeLineKey, false );
		baseShapeElement1.AddShapeLineKey( new Key16( ( ushort )36400 ) );
		baseShapeElement1.AddShapeLineKey( new Key16( ( ushort )36600 ) );
		// Each key added to the base element above gets a matching item in this shape's
		// TableShapeLine. The same line keys are reused for piece 52 below, in that shape's own
		// table.
		ITableRefShapeLine tableShapeLine1 = singleShapeData1.TableShapeLine;
		ITableItemRefShapeLine itemRefShapeLine = tableShapeLine1.CreateItem();
		itemRefShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
		itemRefShapeLine.LineSteppingXInStitches = 0;
		itemRefShapeLine.LineSteppingYInStitches = 0;
		itemRefShapeLine.SteppingFactor = 0;
		itemRefShapeLine.LineSizeXInStitches = -8;
		itemRefShapeLine.LineSizeYInStitches = -9;
		itemRefShapeLine.LineSizeXInCm = -2.169;
		itemRefShapeLine.LineSizeYInCm = -2.169;
		itemRefShapeLine.SteppingFactorHandKnitting = 0;
		itemRefShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
		itemRefShapeLine.IsDynamicLineFunction = true;
		itemRefShapeLine.GradingPointKey = Key16.Parse( "1363" );
		// Curve parameters are set through the item's CurveParameterForMainLine object, and only
		// on the JCurve narrowing lines. The AngularInsideForm lines leave it untouched.
		itemRefShapeLine.CurveParameterForMainLine.StepWidthNarrowing = 2;
		itemRefShapeLine.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
		itemRefShapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 2;
		itemRefShapeLine.Key = Key16.Parse( "36300" );
		itemRefShapeLine.ItemColor = new DataColor( "#ffc04000" );
		tableShapeLine1.AddOrSet( itemRefShapeLine );
		itemRefShapeLine = tableShapeLine1.CreateItem();
		itemRefShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
		// RightHalf is set on the second line of each pair. The first line leaves
		// LineLocationForMainLine at the value CreateItem gives it.
		itemRefShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
		itemRefShapeLine.LineSteppingXInStitches = 0;
		itemRefShapeLine.LineSteppingYInStitches = 0;
		itemRefShapeLine.SteppingFactor = 0;
		itemRefShapeLine.LineSizeXInStitches = -8;
		itemRefShapeLine.LineSizeYInStitches = -9;
		itemRefShapeLine.LineSizeXInCm = -2.169;
		itemRefShapeLine.LineSizeYInCm = -2.169;
		itemRefShapeLine.SteppingFactorHandKnitting = 0;
		itemRefShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
		itemRefShapeLine.IsDynamicLineFunction = true;
		itemRefShapeLine.GradingPointKey = Key16.Parse( "1364" );
		itemRefShapeLine.CurveParameterForMainLine.StepWidthNarrowing = 2;
		itemRefShapeLine.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
		itemRefShapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 2;
		itemRefShapeLine.Key = Key16.Parse( "36400" );
		itemRefShapeLine.ItemColor = new DataColor( "#ff8c632b" );
		tableShapeLine1.AddOrSet( itemRefShapeLine );
		itemRefShapeLine = tableShapeLine1.CreateItem();
		itemRefShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
		itemRefShapeLine.LineSteppingXInStitches = 0;
		itemRefShapeLine.LineSteppingYInStitches = 0;
		itemRefShapeLine.SteppingFactor = 0;
		itemRefShapeLine.LineSizeXInStitches = -12;
		itemRefShapeLine.LineSizeYInStitches = 0;
		itemRefShapeLine.LineSizeXInCm = -4.0;
		itemRefShapeLine.LineSizeYInCm = 0.0;
		itemRefShapeLine.SteppingFactorHandKnitting = 0;
		itemRefShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
		itemRefShapeLine.IsDynamicLineFunction = true;
		itemRefShapeLine.BindOffKnittingElement = UnionKeKeyOrId.Parse( "ae9bad31-0736-454a-b00b-976460f0585b" );
		itemRefShapeLine.GradingPointKey = Key16.Parse( "1365" );
		itemRefShapeLine.Key = Key16.Parse( "36500" );
		itemRefShapeLine.ItemColor = new DataColor( "#ffc04000" );
		tableShapeLine1.AddOrSet( itemRefShapeLine );
		itemRefShapeLine = tableShapeLine1.CreateItem();
		itemRefShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
		itemRefShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
		itemRefShapeLine.LineSteppingXInStitches = 0;
		itemRefShapeLine.LineSteppingYInStitches = 0;
		itemRefShapeLine.SteppingFactor = 0;
		itemRefShapeLine.LineSizeXInStitches = -12;
		itemRefShapeLine.LineSizeYInStitches = 0;
		itemRefShapeLine.LineSizeXInCm = -4.0;
		itemRefShapeLine.LineSizeYInCm = 0.0;
		itemRefShapeLine.SteppingFactorHandKnitting = 0;
		itemRefShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
		itemRefShapeLine.IsDynamicLineFunction = true;
		itemRefShapeLine.BindOffKnittingElement = UnionKeKeyOrId.Parse( "ae9bad31-0736-454a-b00b-976460f0585b" );
		itemRefShapeLine.GradingPointKey = Key16.Parse( "1366" );
		itemRefShapeLine.Key = Key16.Parse( "36600" );
		itemRefShapeLine.ItemColor = new DataColor( "#ff8c632b" );
		tableShapeLine1.AddOrSet( itemRefShapeLine );
		}
		// This is the same lookup as for piece 51, matching FabricPieceKey.Key against 52U. If
		// several shapes share the piece key, only the first match is edited.
		ISingleShapeData singleShapeData2 = item3.SingleShapes
			.FirstOrDefault( siSh => siSh.FabricPieceKey.Key == 52U );
		// Piece 52 is handled like piece 51: its lines are added only when its shape already
		// exists in the size.
		if ( singleShapeData2 != null )
		{
		IShapeElementData baseShapeElement2 = singleShapeData2.BaseShapeElement;
		// The anchor is recomputed from piece 52's own line keys with the same % 200 test. This
		// overwrites any value left from the piece 51 block.
		baseShapeLineKey = baseShapeElement2.ShapeLineKeys
			.FirstOrDefault( k => ( int )k.Key % 200 == 0 );
		// Four keys are inserted at the anchor (36700, 36500, 36300, 36100) and four are appended
		// (36800, 36600, 36400, 36200). Each inserted key has an odd hundreds digit and a line
		// without LineLocation; each appended key has an even one and a RightHalf line. This pairs
		// 36700/36800, 36500/36600, 36300/36400 and 36100/36200.
		baseShapeElement2.InsertShapeLineKey( new Key16( ( ushort )36700 ), baseShapeLineKey, false );
		baseShapeElement2.InsertShapeLineKey( new Key16( ( ushort )36500 ), baseShapeLineKey, false );
		baseShapeElement2.InsertShapeLineKey( new Key16( ( ushort )36300 ), baseShapeLineKey, false );
		baseShapeElement2.InsertShapeLineKey( new Key16( ( ushort )36100 ), baseShapeLineKey, false );
		baseShapeElement2.AddShapeLineKey( new Key16( ( ushort )36800 ) );
		baseShapeElement2.AddShapeLineKey( new Key16( ( ushort )36600 ) );
		baseShapeElement2.AddShapeLineKey( new Key16( ( ushort )36400 ) );
		baseShapeElement2.AddShapeLineKey( new Key16( ( ushort )36200 ) );
		ITableRefShapeLine tableShapeLine2 = singleShapeData2.TableShapeLine;
		itemRefShapeLine = tableShapeLine2.CreateItem();
		itemRefShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
		itemRefShapeLine.LineSteppingXInStitches = 0;
		itemRefShapeLine.LineSteppingYInStitches = 0;
		itemRefShapeLine.SteppingFactor = 0;
		itemRefShapeLine.LineSizeXInStitches = -10;
		itemRefShapeLine.LineSizeYInStitches = -10;
		itemRefShapeLine.LineSizeXInCm = -2.5;
		itemRefShapeLine.LineSizeYInCm = -2.0;
		itemRefShapeLine.SteppingFactorHandKnitting = 0;
		itemRefShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
		itemRefShapeLine.IsDynamicLineFunction = true;
		itemRefShapeLine.GradingPointKey = Key16.Parse( "2367" );
		itemRefShapeLine.CurveParameterForMainLine.StepWidthNarrowing = 2;
		itemRefShapeLine.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
		itemRefShapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 4;
		itemRefShapeLine.Key = Key16.Parse( "36700" );
		itemRefShapeLine.ItemColor = new DataColor( "#ff80c0c0" );
		tableShapeLine2.AddOrSet( itemRefShapeLine );
		itemRefShapeLine = tableShapeLine2.CreateItem();
		// The angular lines of piece 52 set LineSteppingYInStitches to 38 and leave SteppingFactor
		// unset. The JCurve lines, by contrast, set it to 0.
		itemRefShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
		itemRefShapeLine.LineSteppingXInStitches = 0;
		itemRefShapeLine.LineSteppingYInStitches = 38;
		itemRefShapeLine.LineSizeXInStitches = 5;
		itemRefShapeLine.LineSizeYInStitches = 0;
		itemRefShapeLine.LineSizeXInCm = 2.0;
		itemRefShapeLine.LineSizeYInCm = 0.0;
		itemRefShapeLine.SteppingFactorHandKnitting = 0;
		itemRefShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
		itemRefShapeLine.IsDynamicLineFunction = true;
		itemRefShapeLine.BindOffKnittingElement = UnionKeKeyOrId.Parse( "a25a32c6-7a75-421e-9728-eeb5aa642bc3" );
		itemRefShapeLine.GradingPointKey = Key16.Parse( "2365" );
		itemRefShapeLine.Key = Key16.Parse( "36500" );
		itemRefShapeLine.ItemColor = new DataColor( "#ffc04000" );
		tableShapeLine2.AddOrSet( itemRefShapeLine );
		itemRefShapeLine = tableShapeLine2.CreateItem();
		itemRefShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
		itemRefShapeLine.LineSteppingXInStitches = 0;
		itemRefShapeLine.LineSteppingYInStitches = 38;
		itemRefShapeLine.LineSizeXInStitches = 0;
		itemRefShapeLine.LineSizeYInStitches = -40;
		itemRefShapeLine.LineSizeXInCm = 0.0;
		itemRefShapeLine.LineSizeYInCm = -12.0;
		itemRefShapeLine.SteppingFactorHandKnitting = 0;
		itemRefShapeLine.IsDynamicLineFunction = true;
		itemRefShapeLine.GradingPointKey = Key16.Parse( "2363" );
		itemRefShapeLine.Key = Key16.Parse( "36300" );
		itemRefShapeLine.ItemColor = new DataColor( "#ffc04000" );
		tableShapeLine2.AddOrSet( itemRefShapeLine );
		itemRefShapeLine = tableShapeLine2.CreateItem();
		itemRefShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
		itemRefShapeLine.LineSteppingXInStitches = 0;
		itemRefShapeLine.LineSteppingYInStitches = 38;
		itemRefShapeLine.LineSizeXInStitches = 5;
		itemRefShapeLine.LineSizeYInStitches = 0;
		itemRefShapeLine.LineSizeXInCm = 2.0;
		itemRefShapeLine.LineSizeYInCm = 0.0;
		itemRefShapeLine.SteppingFactorHandKnitting = 0;
		itemRefShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
		itemRefShapeLine.IsDynamicLineFunction = true;
		itemRefShapeLine.BindOffKnittingElement = UnionKeKeyOrId.Parse( "ae9bad31-0736-454a-b00b-976460f0585b" );
		itemRefShapeLine.GradingPointKey = Key16.Parse( "2361" );
		itemRefShapeLine.Key = Key16.Parse( "36100" );
		itemRefShapeLine.ItemColor = new DataColor( "#ffc04000" );
		tableShapeLine2.AddOrSet( itemRefShapeLine );
		itemRefShapeLine = tableShapeLine2.CreateItem();
		itemRefShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
		itemRefShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
		itemRefShapeLine.LineSteppingXInStitches = 0;
		itemRefShapeLine.LineSteppingYInStitches = 0;
		itemRefShapeLine.SteppingFactor = 0;
		itemRefShapeLine.LineSizeXInStitches = -10;
		itemRefShapeLine.LineSizeYInStitches = -10;
		itemRefShapeLine.LineSizeXInCm = -2.5;
		itemRefShapeLine.LineSizeYInCm = -2.0;
		itemRefShapeLine.SteppingFactorHandKnitting = 0;
		itemRefShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
		itemRefShapeLine.IsDynamicLineFunction = true;
		itemRefShapeLine.GradingPointKey = Key16.Parse( "2368" );
		itemRefShapeLine.CurveParameterForMainLine.StepWidthNarrowing = 2;
		itemRefShapeLine.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
		itemRefShapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 4;
		itemRefShapeLine.Key = Key16.Parse( "36800" );
		itemRefShapeLine.ItemColor = new DataColor( "#ffff40c0" );
		tableShapeLine2.AddOrSet( itemRefShapeLine );
		itemRefShapeLine = tableShapeLine2.CreateItem();
		itemRefShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
		itemRefShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
		itemRefShapeLine.LineSteppingXInStitches = 0;
		itemRefShapeLine.LineSteppingYInStitches = 38;
		itemRefShapeLine.LineSizeXInStitches = 5;
		itemRefShapeLine.LineSizeYInStitches = 0;
		itemRefShapeLine.LineSizeXInCm = 2.0;
		itemRefShapeLine.LineSizeYInCm = 0.0;
		itemRefShapeLine.SteppingFactorHandKnitting = 0;
		itemRefShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
		itemRefShapeLine.IsDynamicLineFunction = true;
		itemRefShapeLine.BindOffKnittingElement = UnionKeKeyOrId.Parse( "a25a32c6-7a75-421e-9728-eeb5aa642bc3" );
		itemRefShapeLine.GradingPointKey = Key16.Parse( "2366" );
		itemRefShapeLine.Key = Key16.Parse( "36600" );
		itemRefShapeLine.ItemColor = new DataColor( "#ff8c632b" );
		tableShapeLine2.AddOrSet( itemRefShapeLine );
		itemRefShapeLine = tableShapeLine2.CreateItem();
		itemRefShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
		itemRefShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
		itemRefShapeLine.LineSteppingXInStitches = 0;
		itemRefShapeLine.LineSteppingYInStitches = 38;
		itemRefShapeLine.LineSizeXInStitches = 0;
		itemRefShapeLine.LineSizeYInStitches = -40;
		itemRefShapeLine.LineSizeXInCm = 0.0;
		itemRefShapeLine.LineSizeYInCm = -12.0;
		itemRefShapeLine.SteppingFactorHandKnitting = 0;
		itemRefShapeLine.IsDynamicLineFunction = true;
		itemRefShapeLine.GradingPointKey = Key16.Parse( "2364" );
		itemRefShapeLine.Key = Key16.Parse( "36400" );
		itemRefShapeLine.ItemColor = new DataColor( "#ff8c632b" );
		tableShapeLine2.AddOrSet( itemRefShapeLine );
		itemRefShapeLine = tableShapeLine2.CreateItem();
		itemRefShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
		itemRefShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
		itemRefShapeLine.LineSteppingXInStitches = 0;
		itemRefShapeLine.LineSteppingYInStitches = 38;
		itemRefShapeLine.LineSizeXInStitches = 5;
		itemRefShapeLine.LineSizeYInStitches = 0;
		itemRefShapeLine.LineSizeXInCm = 2.0;
		itemRefShapeLine.LineSizeYInCm = 0.0;
		itemRefShapeLine.SteppingFactorHandKnitting = 0;
		itemRefShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
		itemRefShapeLine.IsDynamicLineFunction = true;
		itemRefShapeLine.BindOffKnittingElement = UnionKeKeyOrId.Parse( "ae9bad31-0736-454a-b00b-976460f0585b" );
		itemRefShapeLine.GradingPointKey = Key16.Parse( "2362" );
		itemRefShapeLine.Key = Key16.Parse( "36200" );
		itemRefShapeLine.ItemColor = new DataColor( "#ff8c632b" );
		tableShapeLine2.AddOrSet( itemRefShapeLine );
		}
		// Two new shapes are created for the size found or made above, with no check for shapes
		// that size may already hold for pieces 65 and 66.
		ISingleShapeData newSingleShape1 = shapeData.CreateNewSingleShape( item3 );
		// CreateBaseShapeElement runs before BaseShapeElement is read, because that element is
		// where the line keys below are added.
		newSingleShape1.CreateBaseShapeElement();
		// Piece 65 uses dimension 150, 190; piece 66 below uses 160, 190.
		newSingleShape1.SetDimension( 150, 190 );
		newSingleShape1.ShapeInputType = ShapeInputType.Grading;
		// FabricPieceKey 65 ties this shape to the fabric piece entry, the 153xx grading points
		// and the dimensionings made for piece 65 above.
		newSingleShape1.FabricPieceKey = Key16.Parse( "65" );
		IShapeElementData shapeElementData4 = newSingleShape1.BaseShapeElement;
		shapeElementData4.GeometryMirrorType = 0;
		// Keys are added in this order: 30100, 30300, 30500 and 30700 for lines without
		// LineLocation, then 30200 through 31000 for the RightHalf lines. The items below are
		// stored in a different order (30100, 30300, 30200, ...), so this list is where the key
		// sequence is written.
		shapeElementData4.AddShapeLineKey( new Key16( ( ushort )30100 ) );
		shapeElementData4.AddShapeLineKey( new Key16( ( ushort )30300 ) );
		shapeElementData4.AddShapeLineKey( new Key16( ( ushort )30500 ) );
		shapeElementData4.AddShapeLineKey( new Key16( ( ushort )30700 ) );
		shapeElementData4.AddShapeLineKey( new Key16( ( ushort )30200 ) );
		shapeElementData4.AddShapeLineKey( new Key16( ( ushort )30400 ) );
		shapeElementData4.AddShapeLineKey( new Key16( ( ushort )30600 ) );
		shapeElementData4.AddShapeLineKey( new Key16( ( ushort )30800 ) );
		shapeElementData4.AddShapeLineKey( new Key16( ( ushort )31000 ) );
		ITableRefShapeLine tableShapeLine3 = newSingleShape1.TableShapeLine;
		// In this shape, each stitch count is three times its cm value: 72 and 24, 15 and 5, 171
		// and 57, -48 and -16. Stepping also equals size in every line here; for example, 30100
		// has 72 stepping and 72 size.
		itemRefShapeLine = tableShapeLine3.CreateItem();
		itemRefShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
		itemRefShapeLine.LineSteppingXInStitches = 72;
		itemRefShapeLine.LineSteppingYInStitches = 0;
		itemRefShapeLine.LineSizeXInStitches = 72;
		itemRefShapeLine.LineSizeYInStitches = 0;
		itemRefShapeLine.LineSizeXInCm = 24.0;
		itemRefShapeLine.LineSizeYInCm = 0.0;
		itemRefShapeLine.SteppingFactorHandKnitting = 0;
		itemRefShapeLine.IsDynamicLineFunction = true;
		itemRefShapeLine.GradingPointKey = Key16.Parse( "15301" );
		itemRefShapeLine.Key = Key16.Parse( "30100" );
		// Every line of the two new shapes ends with the same block of settings. It sets fade-out
		// width 0, the fade-out fill id, both stitch-length border widths to 0 and both border
		// keys to Key16.Empty.
		itemRefShapeLine.FadeOut.Width = 0;
		itemRefShapeLine.FadeOut.FillingKnittingElementKeyOrId =
			UnionKeKeyOrId.Parse( "00000000-0000-0000-0000-000000000000" );
		itemRefShapeLine.StitchLengthBorderWidthFront = 0;
		itemRefShapeLine.StitchLengthBorderWidthRear = 0;
		itemRefShapeLine.StitchLengthBorderKeyFront = Key16.Empty;
		itemRefShapeLine.StitchLengthBorderKeyRear = Key16.Empty;
		tableShapeLine3.AddOrSet( itemRefShapeLine );
		itemRefShapeLine = tableShapeLine3.CreateItem();
		itemRefShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
		itemRefShapeLine.LineSteppingXInStitches = 0;
		itemRefShapeLine.LineSteppingYInStitches = 15;
		itemRefShapeLine.LineSizeXInStitches = 0;
		itemRefShapeLine.LineSizeYInStitches = 15;
		itemRefShapeLine.LineSizeXInCm = 0.0;
		itemRefShapeLine.LineSizeYInCm = 5.0;
		itemRefShapeLine.SteppingFactorHandKnitting = 0;
		itemRefShapeLine.IsDynamicLineFunction = true;
		itemRefShapeLine.GradingPointKey = Key16.Parse( "15303" );
		// IsStartForMainLine is set only on 30300 and 30400 of this shape; no other line in the
		// method sets it.
		itemRefShapeLine.IsStartForMainLine = true;
		itemRefShapeLine.Key = Key16.Parse( "30300" );
		itemRefShapeLine.FadeOut.Width = 0;
		itemRefShapeLine.FadeOut.FillingKnittingElementKeyOrId =
			UnionKeKeyOrId.Parse( "00000000-0000-0000-0000-000000000000" );
		itemRefShapeLine.StitchLengthBorderWidthFront = 0;
		itemRefShapeLine.StitchLengthBorderWidthRear = 0;
		itemRefShapeLine.StitchLengthBorderKeyFront = Key16.Empty;
		itemRefShapeLine.StitchLengthBorderKeyRear = Key16.Empty;
		tableShapeLine3.AddOrSet( itemRefShapeLine );
		itemRefShapeLine = tableShapeLine3.CreateItem();
		itemRefShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
		itemRefShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
		itemRefShapeLine.LineSteppingXInStitches = 72;
		itemRefShapeLine.LineSteppingYInStitches = 0;
		itemRefShapeLine.LineSizeXInStitches = 72;
		itemRefShapeLine.LineSizeYInStitches = 0;
		itemRefShapeLine.LineSizeXInCm = 24.0;
		itemRefShapeLine.LineSizeYInCm = 0.0;
		itemRefShapeLine.SteppingFactorHandKnitting = 0;
		itemRefShapeLine.IsDynamicLineFunction = true;
		itemRefShapeLine.GradingPointKey = Key16.Parse( "15302" );
		itemRefShapeLine.Key = Key16.Parse( "30200" );
		itemRefShapeLine.ItemColor = new DataColor( "#ffffffa4" );
		itemRefShapeLine.FadeOut.Width = 0;
		itemRefShapeLine.FadeOut.FillingKnittingElementKeyOrId =
			UnionKeKeyOrId.Parse( "00000000-0000-0000-0000-000000000000" );
		itemRefShapeLine.StitchLengthBorderWidthFront = 0;
		itemRefShapeLine.StitchLengthBorderWidthRear = 0;
		itemRefShapeLine.StitchLengthBorderKeyFront = Key16.Empty;
		itemRefShapeLine.StitchLengthBorderKeyRear = Key16.Empty;
		tableShapeLine3.AddOrSet( itemRefShapeLine );
		itemRefShapeLine = tableShapeLine3.CreateItem();
		itemRefShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
		itemRefShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
		itemRefShapeLine.LineSteppingXInStitches = 0;
		itemRefShapeLine.LineSteppingYInStitches = 15;
		itemRefShapeLine.LineSizeXInStitches = 0;
		itemRefShapeLine.LineSizeYInStitches = 15;
		itemRefShapeLine.LineSizeXInCm = 0.0;
		itemRefShapeLine.LineSizeYInCm = 5.0;
		itemRefShapeLine.SteppingFactorHandKnitting = 0;
		itemRefShapeLine.IsDynamicLineFunction = true;
		itemRefShapeLine.GradingPointKey = Key16.Parse( "15304" );
		itemRefShapeLine.IsStartForMainLine = true;
		itemRefShapeLine.Key = Key16.Parse( "30400" );
		itemRefShapeLine.ItemColor = new DataColor( "#ffffffa4" );
		itemRefShapeLine.FadeOut.Width = 0;
		itemRefShapeLine.FadeOut.FillingKnittingElementKeyOrId =
			UnionKeKeyOrId.Parse( "00000000-0000-0000-0000-000000000000" );
		itemRefShapeLine.StitchLengthBorderWidthFront = 0;
		itemRefShapeLine.StitchLengthBorderWidthRear = 0;
		itemRefShapeLine.StitchLengthBorderKeyFront = Key16.Empty;
		itemRefShapeLine.StitchLengthBorderKeyRear = Key16.Empty;
		tableShapeLine3.AddOrSet( itemRefShapeLine );
		itemRefShapeLine = tableShapeLine3.CreateItem();
		itemRefShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
		itemRefShapeLine.LineSteppingXInStitches = 0;
		itemRefShapeLine.LineSteppingYInStitches = 171;
		itemRefShapeLine.LineSizeXInStitches = 0;
		itemRefShapeLine.LineSizeYInStitches = 171;
		itemRefShapeLine.LineSizeXInCm = 0.0;
		itemRefShapeLine.LineSizeYInCm = 57.0;
		itemRefShapeLine.SteppingFactorHandKnitting = 0;
		itemRefShapeLine.IsDynamicLineFunction = true;
		itemRefShapeLine.GradingPointKey = Key16.Parse( "15305" );
		itemRefShapeLine.Key = Key16.Parse( "30500" );
		itemRefShapeLine.ItemColor = new DataColor( "#ff4040e0" );
		itemRefShapeLine.FadeOut.Width = 0;
		itemRefShapeLine.FadeOut.FillingKnittingElementKeyOrId =
			UnionKeKeyOrId.Parse( "00000000-0000-0000-0000-000000000000" );
		itemRefShapeLine.StitchLengthBorderWidthFront = 0;
		itemRefShapeLine.StitchLengthBorderWidthRear = 0;
		itemRefShapeLine.StitchLengthBorderKeyFront = Key16.Empty;
		itemRefShapeLine.StitchLengthBorderKeyRear = Key16.Empty;
		tableShapeLine3.AddOrSet( itemRefShapeLine );
		itemRefShapeLine = tableShapeLine3.CreateItem();
		itemRefShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
		itemRefShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
		itemRefShapeLine.LineSteppingXInStitches = 0;
		itemRefShapeLine.LineSteppingYInStitches = 171;
		itemRefShapeLine.LineSizeXInStitches = 0;
		itemRefShapeLine.LineSizeYInStitches = 171;
		itemRefShapeLine.LineSizeXInCm = 0.0;
		itemRefShapeLine.LineSizeYInCm = 57.0;
		itemRefShapeLine.SteppingFactorHandKnitting = 0;
		itemRefShapeLine.IsDynamicLineFunction = true;
		itemRefShapeLine.GradingPointKey = Key16.Parse( "15306" );
		itemRefShapeLine.Key = Key16.Parse( "30600" );
		itemRefShapeLine.ItemColor = new DataColor( "#ff408080" );
		itemRefShapeLine.FadeOut.Width = 0;
		itemRefShapeLine.FadeOut.FillingKnittingElementKeyOrId =
			UnionKeKeyOrId.Parse( "00000000-0000-0000-0000-000000000000" );
		itemRefShapeLine.StitchLengthBorderWidthFront = 0;
		itemRefShapeLine.StitchLengthBorderWidthRear = 0;
		itemRefShapeLine.StitchLengthBorderKeyFront = Key16.Empty;
		itemRefShapeLine.StitchLengthBorderKeyRear = Key16.Empty;
		tableShapeLine3.AddOrSet( itemRefShapeLine );
		itemRefShapeLine = tableShapeLine3.CreateItem();
		itemRefShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
		// The last lines run back 48 stitches in X, fewer than the 72 added by 30100. They use
		// WithoutFunction and do not set IsDynamicLineFunction.
		itemRefShapeLine.LineSteppingXInStitches = -48;
		itemRefShapeLine.LineSteppingYInStitches = 0;
		itemRefShapeLine.LineSizeXInStitches = -48;
		itemRefShapeLine.LineSizeYInStitches = 0;
		itemRefShapeLine.LineSizeXInCm = -16.0;
		itemRefShapeLine.LineSizeYInCm = 0.0;
		itemRefShapeLine.SteppingFactorHandKnitting = 0;
		itemRefShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
		itemRefShapeLine.GradingPointKey = Key16.Parse( "15307" );
		itemRefShapeLine.AddShapeMarkKey( new Key16( ( ushort )10001 ) );
		itemRefShapeLine.Key = Key16.Parse( "30700" );
		itemRefShapeLine.ItemColor = new DataColor( "#ffc04000" );
		itemRefShapeLine.FadeOut.Width = 0;
		itemRefShapeLine.FadeOut.FillingKnittingElementKeyOrId =
			UnionKeKeyOrId.Parse( "00000000-0000-0000-0000-000000000000" );
		itemRefShapeLine.StitchLengthBorderWidthFront = 0;
		itemRefShapeLine.StitchLengthBorderWidthRear = 0;
		itemRefShapeLine.StitchLengthBorderKeyFront = Key16.Empty;
		itemRefShapeLine.StitchLengthBorderKeyRear = Key16.Empty;
		tableShapeLine3.AddOrSet( itemRefShapeLine );
		itemRefShapeLine = tableShapeLine3.CreateItem();
		itemRefShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
		itemRefShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
		itemRefShapeLine.LineSteppingXInStitches = -48;
		itemRefShapeLine.LineSteppingYInStitches = 0;
		itemRefShapeLine.LineSizeXInStitches = -48;
		itemRefShapeLine.LineSizeYInStitches = 0;
		itemRefShapeLine.LineSizeXInCm = -16.0;
		itemRefShapeLine.LineSizeYInCm = 0.0;
		itemRefShapeLine.SteppingFactorHandKnitting = 0;
		itemRefShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
		itemRefShapeLine.GradingPointKey = Key16.Parse( "15308" );
		itemRefShapeLine.Key = Key16.Parse( "30800" );
		itemRefShapeLine.ItemColor = new DataColor( "#ff8c632b" );
		itemRefShapeLine.FadeOut.Width = 0;
		itemRefShapeLine.FadeOut.FillingKnittingElementKeyOrId =
			UnionKeKeyOrId.Parse( "00000000-0000-0000-0000-000000000000" );
		itemRefShapeLine.StitchLengthBorderWidthFront = 0;
		itemRefShapeLine.StitchLengthBorderWidthRear = 0;
		itemRefShapeLine.StitchLengthBorderKeyFront = Key16.Empty;
		itemRefShapeLine.StitchLengthBorderKeyRear = Key16.Empty;
		tableShapeLine3.AddOrSet( itemRefShapeLine );
		itemRefShapeLine = tableShapeLine3.CreateItem();
		itemRefShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
		itemRefShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
		itemRefShapeLine.LineSteppingXInStitches = -48;
		itemRefShapeLine.LineSteppingYInStitches = 0;
		itemRefShapeLine.LineSizeXInStitches = -48;
		itemRefShapeLine.LineSizeYInStitches = 0;
		itemRefShapeLine.LineSizeXInCm = -16.0;
		itemRefShapeLine.LineSizeYInCm = 0.0;
		itemRefShapeLine.SteppingFactorHandKnitting = 0;
		itemRefShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
		itemRefShapeLine.GradingPointKey = Key16.Parse( "15310" );
		itemRefShapeLine.AddShapeMarkKey( new Key16( ( ushort )10002 ) );
		itemRefShapeLine.Key = Key16.Parse( "31000" );
		itemRefShapeLine.ItemColor = new DataColor( "#ff8c632b" );
		itemRefShapeLine.FadeOut.Width = 0;
		itemRefShapeLine.FadeOut.FillingKnittingElementKeyOrId =
			UnionKeKeyOrId.Parse( "00000000-0000-0000-0000-000000000000" );
		itemRefShapeLine.StitchLengthBorderWidthFront = 0;
		itemRefShapeLine.StitchLengthBorderWidthRear = 0;
		itemRefShapeLine.StitchLengthBorderKeyFront = Key16.Empty;
		itemRefShapeLine.StitchLengthBorderKeyRear = Key16.Empty;
		tableShapeLine3.AddOrSet( itemRefShapeLine );
		ITableRefShapeMark tableShapeMark1 = newSingleShape1.TableShapeMark;
		ITableItemRefShapeMark itemRefShapeMark = tableShapeMark1.CreateItem();
		itemRefShapeMark.GradingPointKey = Key16.Parse( "65470" );
		itemRefShapeMark.MarkContentKind = MarkContentKind.KnittingElement;
		// Mark 1 and its point 65470 both use OriginKind.All.
		itemRefShapeMark.OriginPointAllSizes = OriginKind.All;
		itemRefShapeMark.Key = Key16.Parse( "1" );
		tableShapeMark1.AddOrSet( itemRefShapeMark );
		itemRefShapeMark = tableShapeMark1.CreateItem();
		itemRefShapeMark.ShapeMarkKind = ShapeMarkKind.LineDependend;
		// Mark 10001 is set AtEndPosition and 10002 AtStartPosition. Otherwise both share the
		// knitting element, the offsets, grading point key 0 and RightTop alignment.
		itemRefShapeMark.PositionAtShapeLine = ShapeMarkLinePos.AtEndPosition;
		itemRefShapeMark.KnittingElement = UnionKeKeyOrId.Parse( "7818be39-6538-4128-8113-5dd8aca12807" );
		// Offsets come in two units: 0.3 in X for OffsetInUnitAtShapeLine and 1 stitch in X for
		// OffsetInStitchesAtShapeLine.
		itemRefShapeMark.OffsetInUnitAtShapeLine = new Position<double>( 0.3, 0.0 );
		itemRefShapeMark.GradingPointKey = Key16.Parse( "0" );
		itemRefShapeMark.OffsetInStitchesAtShapeLine = new Position<int>( 1, 0 );
		itemRefShapeMark.Key = Key16.Parse( "10001" );
		itemRefShapeMark.Alignment = ShapeSideAnchor.RightTop;
		tableShapeMark1.AddOrSet( itemRefShapeMark );
		itemRefShapeMark = tableShapeMark1.CreateItem();
		itemRefShapeMark.ShapeMarkKind = ShapeMarkKind.LineDependend;
		itemRefShapeMark.PositionAtShapeLine = ShapeMarkLinePos.AtStartPosition;
		itemRefShapeMark.KnittingElement = UnionKeKeyOrId.Parse( "7818be39-6538-4128-8113-5dd8aca12807" );
		itemRefShapeMark.OffsetInUnitAtShapeLine = new Position<double>( 0.3, 0.0 );
		itemRefShapeMark.GradingPointKey = Key16.Parse( "0" );
		itemRefShapeMark.OffsetInStitchesAtShapeLine = new Position<int>( 1, 0 );
		itemRefShapeMark.Key = Key16.Parse( "10002" );
		itemRefShapeMark.Alignment = ShapeSideAnchor.RightTop;
		tableShapeMark1.AddOrSet( itemRefShapeMark );
		// The piece 66 shape is built the same way, but with six lines and one mark.
		ISingleShapeData newSingleShape2 = shapeData.CreateNewSingleShape( item3 );
		newSingleShape2.CreateBaseShapeElement();
		newSingleShape2.SetDimension( 160, 190 );
		newSingleShape2.ShapeInputType = ShapeInputType.Grading;
		newSingleShape2.FabricPieceKey = Key16.Parse( "66" );
		IShapeElementData shapeElementData5 = newSingleShape2.BaseShapeElement;
		shapeElementData5.GeometryMirrorType = 0;
		// As before, keys without LineLocation come first (30100, 30300, 30500), then the
		// RightHalf ones (30200, 30400, 30600).
		shapeElementData5.AddShapeLineKey( new Key16( ( ushort )30100 ) );
		shapeElementData5.AddShapeLineKey( new Key16( ( ushort )30300 ) );
		shapeElementData5.AddShapeLineKey( new Key16( ( ushort )30500 ) );
		shapeElementData5.AddShapeLineKey( new Key16( ( ushort )30200 ) );
		shapeElementData5.AddShapeLineKey( new Key16( ( ushort )30400 ) );
		shapeElementData5.AddShapeLineKey( new Key16( ( ushort )30600 ) );
		ITableRefShapeLine tableShapeLine4 = newSingleShape2.TableShapeLine;
		itemRefShapeLine = tableShapeLine4.CreateItem();
		// Piece 66 lines set no ShapeCurveTypeForMainLine and keep the CreateItem value. X lines
		// use 80 stitches for 25.0 cm, and Y lines use 190 stitches for 50.0 cm.
		itemRefShapeLine.LineSteppingXInStitches = 80;
		itemRefShapeLine.LineSteppingYInStitches = 0;
		itemRefShapeLine.LineSizeXInStitches = 80;
		itemRefShapeLine.LineSizeYInStitches = 0;
		itemRefShapeLine.LineSizeXInCm = 25.0;
		itemRefShapeLine.LineSizeYInCm = 0.0;
		itemRefShapeLine.SteppingFactorHandKnitting = 0;
		itemRefShapeLine.IsDynamicLineFunction = true;
		itemRefShapeLine.GradingPointKey = Key16.Parse( "16301" );
		itemRefShapeLine.Key = Key16.Parse( "30100" );
		itemRefShapeLine.FadeOut.Width = 0;
		itemRefShapeLine.FadeOut.FillingKnittingElementKeyOrId =
			UnionKeKeyOrId.Parse( "00000000-0000-0000-0000-000000000000" );
		itemRefShapeLine.StitchLengthBorderWidthFront = 0;
		itemRefShapeLine.StitchLengthBorderWidthRear = 0;
		itemRefShapeLine.StitchLengthBorderKeyFront = Key16.Empty;
		itemRefShapeLine.StitchLengthBorderKeyRear = Key16.Empty;
		tableShapeLine4.AddOrSet( itemRefShapeLine );
		itemRefShapeLine = tableShapeLine4.CreateItem();
		itemRefShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
		itemRefShapeLine.LineSteppingXInStitches = 80;
		itemRefShapeLine.LineSteppingYInStitches = 0;
		itemRefShapeLine.LineSizeXInStitches = 80;
		itemRefShapeLine.LineSizeYInStitches = 0;
		itemRefShapeLine.LineSizeXInCm = 25.0;
		itemRefShapeLine.LineSizeYInCm = 0.0;
		itemRefShapeLine.SteppingFactorHandKnitting = 0;
		itemRefShapeLine.IsDynamicLineFunction = true;
		itemRefShapeLine.GradingPointKey = Key16.Parse( "16302" );
		itemRefShapeLine.Key = Key16.Parse( "30200" );
		itemRefShapeLine.ItemColor = new DataColor( "#ffffffa4" );
		itemRefShapeLine.FadeOut.Width = 0;
		itemRefShapeLine.FadeOut.FillingKnittingElementKeyOrId =
			UnionKeKeyOrId.Parse( "00000000-0000-0000-0000-000000000000" );
		itemRefShapeLine.StitchLengthBorderWidthFront = 0;
		itemRefShapeLine.StitchLengthBorderWidthRear = 0;
		itemRefShapeLine.StitchLengthBorderKeyFront = Key16.Empty;
		itemRefShapeLine.StitchLengthBorderKeyRear = Key16.Empty;
		tableShapeLine4.AddOrSet( itemRefShapeLine );
		itemRefShapeLine = tableShapeLine4.CreateItem();
		itemRefShapeLine.LineSteppingXInStitches = 0;
		// The 190 stitches of 30300 and 30400 equal the second SetDimension argument of this
		// shape.
		itemRefShapeLine.LineSteppingYInStitches = 190;
		itemRefShapeLine.LineSizeXInStitches = 0;
		itemRefShapeLine.LineSizeYInStitches = 190;
		itemRefShapeLine.LineSizeXInCm = 0.0;
		itemRefShapeLine.LineSizeYInCm = 50.0;
		itemRefShapeLine.SteppingFactorHandKnitting = 0;
		itemRefShapeLine.IsDynamicLineFunction = true;
		itemRefShapeLine.GradingPointKey = Key16.Parse( "16303" );
		itemRefShapeLine.Key = Key16.Parse( "30300" );
		itemRefShapeLine.ItemColor = new DataColor( "#ffb88238" );
		itemRefShapeLine.FadeOut.Width = 0;
		itemRefShapeLine.FadeOut.FillingKnittingElementKeyOrId =
			UnionKeKeyOrId.Parse( "00000000-0000-0000-0000-000000000000" );
		itemRefShapeLine.StitchLengthBorderWidthFront = 0;
		itemRefShapeLine.StitchLengthBorderWidthRear = 0;
		itemRefShapeLine.StitchLengthBorderKeyFront = Key16.Empty;
		itemRefShapeLine.StitchLengthBorderKeyRear = Key16.Empty;
		tableShapeLine4.AddOrSet( itemRefShapeLine );
		itemRefShapeLine = tableShapeLine4.CreateItem();
		itemRefShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
		itemRefShapeLine.LineSteppingXInStitches = 0;
		itemRefShapeLine.LineSteppingYInStitches = 190;
		itemRefShapeLine.LineSizeXInStitches = 0;
		itemRefShapeLine.LineSizeYInStitches = 190;
		itemRefShapeLine.LineSizeXInCm = 0.0;
		itemRefShapeLine.LineSizeYInCm = 50.0;
		itemRefShapeLine.SteppingFactorHandKnitting = 0;
		itemRefShapeLine.IsDynamicLineFunction = true;
		itemRefShapeLine.GradingPointKey = Key16.Parse( "16304" );
		itemRefShapeLine.Key = Key16.Parse( "30400" );
		itemRefShapeLine.ItemColor = new DataColor( "#ff98984b" );
		itemRefShapeLine.FadeOut.Width = 0;
		itemRefShapeLine.FadeOut.FillingKnittingElementKeyOrId =
			UnionKeKeyOrId.Parse( "00000000-0000-0000-0000-000000000000" );
		itemRefShapeLine.StitchLengthBorderWidthFront = 0;
		itemRefShapeLine.StitchLengthBorderWidthRear = 0;
		itemRefShapeLine.StitchLengthBorderKeyFront = Key16.Empty;
		itemRefShapeLine.StitchLengthBorderKeyRear = Key16.Empty;
		tableShapeLine4.AddOrSet( itemRefShapeLine );
		itemRefShapeLine = tableShapeLine4.CreateItem();
		itemRefShapeLine.LineSteppingXInStitches = -80;
		itemRefShapeLine.LineSteppingYInStitches = 0;
		itemRefShapeLine.LineSizeXInStitches = -80;
		itemRefShapeLine.LineSizeYInStitches = 0;
		itemRefShapeLine.LineSizeXInCm = -25.0;
		itemRefShapeLine.LineSizeYInCm = 0.0;
		itemRefShapeLine.SteppingFactorHandKnitting = 0;
		// As in piece 65, the closing lines use WithoutFunction and do not set
		// IsDynamicLineFunction.
		itemRefShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
		itemRefShapeLine.GradingPointKey = Key16.Parse( "16305" );
		itemRefShapeLine.Key = Key16.Parse( "30500" );
		itemRefShapeLine.ItemColor = new DataColor( "#ff8c8c46" );
		itemRefShapeLine.FadeOut.Width = 0;
		itemRefShapeLine.FadeOut.FillingKnittingElementKeyOrId =
			UnionKeKeyOrId.Parse( "00000000-0000-0000-0000-000000000000" );
		itemRefShapeLine.StitchLengthBorderWidthFront = 0;
		itemRefShapeLine.StitchLengthBorderWidthRear = 0;
		itemRefShapeLine.StitchLengthBorderKeyFront = Key16.Empty;
		itemRefShapeLine.StitchLengthBorderKeyRear = Key16.Empty;
		tableShapeLine4.AddOrSet( itemRefShapeLine );
		itemRefShapeLine = tableShapeLine4.CreateItem();
		itemRefShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
		itemRefShapeLine.LineSteppingXInStitches = -80;
		itemRefShapeLine.LineSteppingYInStitches = 0;
		itemRefShapeLine.LineSizeXInStitches = -80;
		itemRefShapeLine.LineSizeYInStitches = 0;
		itemRefShapeLine.LineSizeXInCm = -25.0;
		itemRefShapeLine.LineSizeYInCm = 0.0;
		itemRefShapeLine.SteppingFactorHandKnitting = 0;
		itemRefShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
		itemRefShapeLine.GradingPointKey = Key16.Parse( "16306" );
		itemRefShapeLine.Key = Key16.Parse( "30600" );
		itemRefShapeLine.ItemColor = new DataColor( "#ffc0dcc0" );
		itemRefShapeLine.FadeOut.Width = 0;
		itemRefShapeLine.FadeOut.FillingKnittingElementKeyOrId =
			UnionKeKeyOrId.Parse( "00000000-0000-0000-0000-000000000000" );
		itemRefShapeLine.StitchLengthBorderWidthFront = 0;
		itemRefShapeLine.StitchLengthBorderWidthRear = 0;
		itemRefShapeLine.StitchLengthBorderKeyFront = Key16.Empty;
		itemRefShapeLine.StitchLengthBorderKeyRear = Key16.Empty;
		tableShapeLine4.AddOrSet( itemRefShapeLine );
		// Only mark 1 is added here, at point 65469; none of this shape's lines name a mark. Key 1
		// also appears in the piece 65 mark table, each shape holding its own table.
		ITableRefShapeMark tableShapeMark2 = newSingleShape2.TableShapeMark;
		itemRefShapeMark = tableShapeMark2.CreateItem();
		itemRefShapeMark.GradingPointKey = Key16.Parse( "65469" );
		itemRefShapeMark.MarkContentKind = MarkContentKind.KnittingElement;
		itemRefShapeMark.OriginPointAllSizes = OriginKind.All;
		itemRefShapeMark.Key = Key16.Parse( "1" );
		tableShapeMark2.AddOrSet( itemRefShapeMark );
	}
}
