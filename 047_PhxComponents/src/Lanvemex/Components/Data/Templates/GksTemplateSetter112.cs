/*
 * Fills a shape collection with template data for one fixed shape size. The single method first
 * writes grading entries: a measurement, six formulas, dimensionings, grading points and two
 * fabric pieces. It then appends three formula keys to the "MeasurementSequence" metadata list.
 * Next it edits the existing single shape for fabric piece 52 in that size and builds new single
 * shapes for pieces 63 and 64. All of these entries refer to one another only through Key16
 * numbers, so a key changed in one place must be changed wherever it is referenced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Data.Templates {
	/// <summary>
	/// GuidAttribute gives the type a fixed GUID that Type.GUID returns. The class has no fields,
	/// so a call works only on the collection passed in. Repeated calls on one collection pass the
	/// same keys to AddOrSet again, but they append to the metadata list each time.
	/// </summary>
	[Guid("f2f19b2b-d95d-481f-855f-39f89406355c")]
	public sealed class GksTemplateSetter112 : IGksTemplateSetter
	{
		/// <summary>
		/// Mutates shapeData in place and returns nothing. The code needs three things to already
		/// exist. The grading point table must hold an entry under 65483, because it is read
		/// through the indexer rather than created. ShapeSizes must contain the size with the GUID
		/// used throughout. That size must hold a single shape whose fabric piece key is 52. The
		/// FirstOrDefault results are dereferenced at once, so a missing size or shape raises
		/// NullReferenceException. By then the grading tables and metadata have already been
		/// changed.
		/// </summary>
		public void SetTemplateData(IShapeCollection shapeData) {
// The same size GUID is written on every size-specific entry below and is used again to look up
// the shape size near the end. Keep every copy identical; an entry with a different id would
// belong to another size.
shapeData.Grading.SelectedShapeSizeId = new System.Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
// Every table section follows one pattern: CreateItem, set properties, then AddOrSet. The same
// ShapeTypeControlId GUID is set on every grading item in the method.
ITableRefMeasurement measurementTable = shapeData.Grading.TableMeasurement;
ITableItemRefMeasurement measurement = measurementTable.CreateItem();
measurement.IsPrintOut = true;
measurement.ShapeTypeControlId = new System.Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
// Formula 18800 reads this entry as [M5700], with the reference flag set to true. The key here and
// that reference must stay equal.
measurement.Key = Key16.Parse("5700");
measurement.Description = "gid:{27c87e65-03f1-45f2-a909-0c2ca49123a0}";
ISizeSpecificMeasurementOrFormulaData measurementSize = measurement.CreateSizeSpecificMeasurementOrFormulaData();
measurementSize.ShapeSizeId = new System.Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
// This measurement gets 18 cm for the selected size only. With it, formula 18800 subtracts 18 from
// [M5200] for this size.
measurementSize.LengthInCm = 18.0d;
measurement.AddSizeSpecificMeasurementOrFormulaData(measurementSize);
measurementTable.AddOrSet(measurement);
ITableRefFormula formulaTable = shapeData.Grading.TableFormula;
ITableItemRefFormula formula = formulaTable.CreateItem();
// Bracketed terms name other entries by key. For example, with F18200=20, F18300=10 and F17500=5,
// the result is 20*2+10*2+5*2 = 70. No other formula in this method reads 16500.
formula.FormulaExpression = "[F18200]*2+[F18300]*2+[F17500]*2";
// The reference array lists every bracketed key in the expression, in the same order. The first
// argument is false for the [F…] formula keys and true for the [M…] measurement keys (see formula
// 18800). Adding a term to an expression without adding it here leaves the two out of step.
formula.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[]
{
new UsedMeasurementOrFormulaReference(false, new Key16(18200)),
new UsedMeasurementOrFormulaReference(false, new Key16(18300)),
new UsedMeasurementOrFormulaReference(false, new Key16(17500))
};
formula.ShapeTypeControlId = new System.Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
formula.Key = Key16.Parse("16500");
formula.Description = "gid:{23b25722-92bb-448f-9078-2a7b43669c98}";
ISizeSpecificMeasurementOrFormulaData formulaSize16500 = formula.CreateSizeSpecificMeasurementOrFormulaData();
formulaSize16500.ShapeSizeId = new System.Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
// Every formula's size entry gets -1.0 here, while measurement 5700 got 18.0. New formulas written
// in this pattern should use the same value.
formulaSize16500.LengthInCm = -1.0d;
formula.AddSizeSpecificMeasurementOrFormulaData(formulaSize16500);
formulaTable.AddOrSet(formula);
// The variable is reused for each formula. After CreateItem, any property set goes to the new
// item, so a block's settings must all come before the next CreateItem.
formula = formulaTable.CreateItem();
// Worked example: with F16300=3 and F16100=8, Pow(3,2)=9, 8/2=4 and Pow(4,2)=16, so Sqrt(25)=5,
// before the [P0.2] term is added. Only the F keys appear in the reference array; the [P…] term
// does not.
formula.FormulaExpression = "Sqrt(Pow([F16300],2)+Pow([F16100]/2,2))+[P0.2]";
formula.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[]
{
new UsedMeasurementOrFormulaReference(false, new Key16(16300)),
new UsedMeasurementOrFormulaReference(false, new Key16(16100))
};
formula.ShapeTypeControlId = new System.Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
// 18200 is read by formulas 16500 and 18800, so changing its expression changes both. Its own
// inputs, 16300 and 16100, are keys this method does not add.
formula.Key = Key16.Parse("18200");
formula.Description = "gid:{b319a93d-f588-4c7e-932c-182abff9b6cf}";
ISizeSpecificMeasurementOrFormulaData formulaSize18200 = formula.CreateSizeSpecificMeasurementOrFormulaData();
formulaSize18200.ShapeSizeId = new System.Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
formulaSize18200.LengthInCm = -1.0d;
formula.AddSizeSpecificMeasurementOrFormulaData(formulaSize18200);
formulaTable.AddOrSet(formula);
formula = formulaTable.CreateItem();
// For example, F16200=30 gives 15 before the [P0.1] term is added. 18300 feeds formulas 16500,
// 18600 and 18700.
formula.FormulaExpression = "[F16200]/2+[P0.1]";
formula.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[]
{
new UsedMeasurementOrFormulaReference(false, new Key16(16200))
};
formula.ShapeTypeControlId = new System.Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
formula.Key = Key16.Parse("18300");
formula.Description = "gid:{0c75f80a-b397-4da8-998d-f74b41b9a9c0}";
ISizeSpecificMeasurementOrFormulaData formulaSize18300 = formula.CreateSizeSpecificMeasurementOrFormulaData();
formulaSize18300.ShapeSizeId = new System.Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
formulaSize18300.LengthInCm = -1.0d;
formula.AddSizeSpecificMeasurementOrFormulaData(formulaSize18300);
formulaTable.AddOrSet(formula);
formula = formulaTable.CreateItem();
// 18600 = F18800 + F18300. The next formula, 18700, adds F18300 twice, so the two results always
// differ by exactly F18300. With F18800=40 and F18300=15, 18600 is 55 and 18700 is 70.
formula.FormulaExpression = "[F18800]+[F18300]";
formula.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[]
{
new UsedMeasurementOrFormulaReference(false, new Key16(18800)),
new UsedMeasurementOrFormulaReference(false, new Key16(18300))
};
formula.ShapeTypeControlId = new System.Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
formula.Key = Key16.Parse("18600");
formula.Description = "gid:{610c5608-eff7-4efc-83b1-b8cb3d9cb1f3}";
ISizeSpecificMeasurementOrFormulaData formulaSize18600 = formula.CreateSizeSpecificMeasurementOrFormulaData();
formulaSize18600.ShapeSizeId = new System.Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
formulaSize18600.LengthInCm = -1.0d;
formula.AddSizeSpecificMeasurementOrFormulaData(formulaSize18600);
formulaTable.AddOrSet(formula);
formula = formulaTable.CreateItem();
// This formula differs from 18600 only by the factor 2 on [F18300]. Both keys are appended to the
// MeasurementSequence list later.
formula.FormulaExpression = "[F18800]+[F18300]*2";
formula.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[]
{
new UsedMeasurementOrFormulaReference(false, new Key16(18800)),
new UsedMeasurementOrFormulaReference(false, new Key16(18300))
};
formula.ShapeTypeControlId = new System.Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
formula.Key = Key16.Parse("18700");
formula.Description = "gid:{bfaec7ef-d592-43c2-a35d-c898c6d83ae6}";
ISizeSpecificMeasurementOrFormulaData formulaSize18700 = formula.CreateSizeSpecificMeasurementOrFormulaData();
formulaSize18700.ShapeSizeId = new System.Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
formulaSize18700.LengthInCm = -1.0d;
formula.AddSizeSpecificMeasurementOrFormulaData(formulaSize18700);
formulaTable.AddOrSet(formula);
formula = formulaTable.CreateItem();
// Mixes measurements and formulas. With M5200=60, M5700=18 for this size, F18200=25 and F17500=5,
// the result is 60-18+25+5 = 72. Formulas 18600 and 18700 depend on this one, and it depends on
// 18200, which depends on 16300 and 16100. A value at the bottom of that chain therefore reaches
// the top through three levels.
formula.FormulaExpression = "[M5200]-[M5700]+[F18200]+[F17500]";
// Only the two [M…] references carry true, which matches the M prefix in the expression.
formula.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[]
{
new UsedMeasurementOrFormulaReference(true, new Key16(5200)),
new UsedMeasurementOrFormulaReference(true, new Key16(5700)),
new UsedMeasurementOrFormulaReference(false, new Key16(18200)),
new UsedMeasurementOrFormulaReference(false, new Key16(17500))
};
formula.ShapeTypeControlId = new System.Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
formula.Key = Key16.Parse("18800");
formula.Description = "gid:{900336e0-3a77-4f89-b55e-85b2c2e9f3ac}";
ISizeSpecificMeasurementOrFormulaData formulaSize18800 = formula.CreateSizeSpecificMeasurementOrFormulaData();
formulaSize18800.ShapeSizeId = new System.Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
formulaSize18800.LengthInCm = -1.0d;
formula.AddSizeSpecificMeasurementOrFormulaData(formulaSize18800);
formulaTable.AddOrSet(formula);
// Each dimensioning key is its formula or measurement key plus the fabric piece key. For example,
// 16100+52 = 16152, 7600+63 = 7663 and 6200+64 = 6264. New entries should follow the same sum so
// that their keys stay apart.
ITableRefDimensioning dimensioningTable = shapeData.Grading.TableDimensioning;
ITableItemRefDimensioning dimensioning = dimensioningTable.CreateItem();
// IsHorizontal is set only on 16152 and 7552. The other entries keep whatever value CreateItem
// gives them.
dimensioning.IsHorizontal = true;
dimensioning.FabricPieceKey = Key16.Parse("52");
dimensioning.ShapeTypeControlId = new System.Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
dimensioning.Key = Key16.Parse("16152");
// The first four entries link to a formula through FormulaKey. The later ones use MeasurementKey
// instead. No entry here sets both.
dimensioning.FormulaKey = new Key16?(Key16.Parse("16100"));
ISizeSpecificDimensioningData sizeData16152 = dimensioning.CreateSizeSpecificDimensioningData();
sizeData16152.ShapeSizeId = new System.Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
dimensioning.AddSizeSpecificDimensioningData(sizeData16152);
// A concrete span runs from a start grading point to an end grading point with a factor and an
// offset. Here the span is 2381 to 2382, the pair defined below as mirrors about axis point 2380.
// It uses factor 1.0 and offset 13.0.
IConcreteDimensioningData concrete16152 = dimensioning.CreateConcreteDimensioningData();
concrete16152.StartGradingPointKey = Key16.Parse("2381");
concrete16152.EndGradingPointKey = Key16.Parse("2382");
concrete16152.Factor = 1.0d;
concrete16152.Offset = 13.0d;
dimensioning.AddConcreteDimensioningData(concrete16152);
dimensioningTable.AddOrSet(dimensioning);
dimensioning = dimensioningTable.CreateItem();
dimensioning.FabricPieceKey = Key16.Parse("52");
dimensioning.ShapeTypeControlId = new System.Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
dimensioning.Key = Key16.Parse("16352");
dimensioning.FormulaKey = new Key16?(Key16.Parse("16300"));
ISizeSpecificDimensioningData sizeData16352 = dimensioning.CreateSizeSpecificDimensioningData();
sizeData16352.ShapeSizeId = new System.Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
// This is the only size-specific entry in the method that sets corrections. It gives both a
// centimetre value and a stitch value.
sizeData16352.CorrectionInCm = 0.7d;
sizeData16352.CorrectionInStitches = 3;
dimensioning.AddSizeSpecificDimensioningData(sizeData16352);
IConcreteDimensioningData concrete16352 = dimensioning.CreateConcreteDimensioningData();
concrete16352.StartGradingPointKey = Key16.Parse("2382");
concrete16352.EndGradingPointKey = Key16.Parse("2380");
concrete16352.Factor = 1.0d;
concrete16352.Offset = 0.0d;
dimensioning.AddConcreteDimensioningData(concrete16352);
dimensioningTable.AddOrSet(dimensioning);
dimensioning = dimensioningTable.CreateItem();
// Piece 51 and grading points 1301, 1345 and 1347 are not created in this method. This entry only
// refers to them by key.
dimensioning.FabricPieceKey = Key16.Parse("51");
dimensioning.ShapeTypeControlId = new System.Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
dimensioning.Key = Key16.Parse("17351");
dimensioning.FormulaKey = new Key16?(Key16.Parse("17300"));
ISizeSpecificDimensioningData sizeData17351 = dimensioning.CreateSizeSpecificDimensioningData();
sizeData17351.ShapeSizeId = new System.Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
dimensioning.AddSizeSpecificDimensioningData(sizeData17351);
// A single dimensioning can carry several concrete spans. The two spans here join at 1301: one
// ends there and the other starts there, with offsets -9 and 0.
IConcreteDimensioningData concrete17351First = dimensioning.CreateConcreteDimensioningData();
concrete17351First.StartGradingPointKey = Key16.Parse("1301");
concrete17351First.EndGradingPointKey = Key16.Parse("1345");
concrete17351First.Factor = 1.0d;
concrete17351First.Offset = -9.0d;
dimensioning.AddConcreteDimensioningData(concrete17351First);
IConcreteDimensioningData concrete17351Second = dimensioning.CreateConcreteDimensioningData();
concrete17351Second.StartGradingPointKey = Key16.Parse("1347");
concrete17351Second.EndGradingPointKey = Key16.Parse("1301");
concrete17351Second.Factor = 1.0d;
concrete17351Second.Offset = 0.0d;
dimensioning.AddConcreteDimensioningData(concrete17351Second);
dimensioningTable.AddOrSet(dimensioning);
dimensioning = dimensioningTable.CreateItem();
dimensioning.FabricPieceKey = Key16.Parse("52");
dimensioning.ShapeTypeControlId = new System.Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
dimensioning.Key = Key16.Parse("17252");
dimensioning.FormulaKey = new Key16?(Key16.Parse("17200"));
ISizeSpecificDimensioningData sizeData17252 = dimensioning.CreateSizeSpecificDimensioningData();
sizeData17252.ShapeSizeId = new System.Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
dimensioning.AddSizeSpecificDimensioningData(sizeData17252);
// The four spans of 17252 all touch 2301. Three of them use offset -9, and the span from 2363 uses
// offset 0.
IConcreteDimensioningData concrete17252First = dimensioning.CreateConcreteDimensioningData();
concrete17252First.StartGradingPointKey = Key16.Parse("2301");
concrete17252First.EndGradingPointKey = Key16.Parse("2345");
concrete17252First.Factor = 1.0d;
concrete17252First.Offset = -9.0d;
dimensioning.AddConcreteDimensioningData(concrete17252First);
IConcreteDimensioningData concrete17252Second = dimensioning.CreateConcreteDimensioningData();
concrete17252Second.StartGradingPointKey = Key16.Parse("2363");
concrete17252Second.EndGradingPointKey = Key16.Parse("2301");
concrete17252Second.Factor = 1.0d;
concrete17252Second.Offset = 0.0d;
dimensioning.AddConcreteDimensioningData(concrete17252Second);
IConcreteDimensioningData concrete17252Third = dimensioning.CreateConcreteDimensioningData();
concrete17252Third.StartGradingPointKey = Key16.Parse("2301");
concrete17252Third.EndGradingPointKey = Key16.Parse("2381");
concrete17252Third.Factor = 1.0d;
concrete17252Third.Offset = -9.0d;
dimensioning.AddConcreteDimensioningData(concrete17252Third);
IConcreteDimensioningData concrete17252Fourth = dimensioning.CreateConcreteDimensioningData();
concrete17252Fourth.StartGradingPointKey = Key16.Parse("2301");
concrete17252Fourth.EndGradingPointKey = Key16.Parse("2383");
concrete17252Fourth.Factor = 1.0d;
concrete17252Fourth.Offset = -9.0d;
dimensioning.AddConcreteDimensioningData(concrete17252Fourth);
dimensioningTable.AddOrSet(dimensioning);
dimensioning = dimensioningTable.CreateItem();
dimensioning.IsHorizontal = true;
dimensioning.FabricPieceKey = Key16.Parse("52");
dimensioning.ShapeTypeControlId = new System.Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
// This horizontal entry links measurement 7500, not a formula, to the span from 2382 to 2346 on
// piece 52.
dimensioning.Key = Key16.Parse("7552");
dimensioning.MeasurementKey = new Key16?(Key16.Parse("7500"));
ISizeSpecificDimensioningData sizeData7552 = dimensioning.CreateSizeSpecificDimensioningData();
sizeData7552.ShapeSizeId = new System.Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
dimensioning.AddSizeSpecificDimensioningData(sizeData7552);
IConcreteDimensioningData concrete7552 = dimensioning.CreateConcreteDimensioningData();
concrete7552.StartGradingPointKey = Key16.Parse("2382");
concrete7552.EndGradingPointKey = Key16.Parse("2346");
concrete7552.Factor = 1.0d;
concrete7552.Offset = 3.0d;
dimensioning.AddConcreteDimensioningData(concrete7552);
dimensioningTable.AddOrSet(dimensioning);
dimensioning = dimensioningTable.CreateItem();
dimensioning.FabricPieceKey = Key16.Parse("63");
dimensioning.ShapeTypeControlId = new System.Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
// 7663 and 7664 are the same dimensioning on pieces 63 and 64. Both use measurement 7600 and
// offset 5. Their spans are 13306→13304 and 14306→14304. Change them together to keep the two
// pieces matching.
dimensioning.Key = Key16.Parse("7663");
dimensioning.MeasurementKey = new Key16?(Key16.Parse("7600"));
ISizeSpecificDimensioningData sizeData7663 = dimensioning.CreateSizeSpecificDimensioningData();
sizeData7663.ShapeSizeId = new System.Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
dimensioning.AddSizeSpecificDimensioningData(sizeData7663);
IConcreteDimensioningData concrete7663 = dimensioning.CreateConcreteDimensioningData();
concrete7663.StartGradingPointKey = Key16.Parse("13306");
concrete7663.EndGradingPointKey = Key16.Parse("13304");
concrete7663.Factor = 1.0d;
concrete7663.Offset = 5.0d;
dimensioning.AddConcreteDimensioningData(concrete7663);
dimensioningTable.AddOrSet(dimensioning);
dimensioning = dimensioningTable.CreateItem();
dimensioning.FabricPieceKey = Key16.Parse("64");
dimensioning.ShapeTypeControlId = new System.Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
dimensioning.Key = Key16.Parse("7664");
dimensioning.MeasurementKey = new Key16?(Key16.Parse("7600"));
ISizeSpecificDimensioningData sizeData7664 = dimensioning.CreateSizeSpecificDimensioningData();
sizeData7664.ShapeSizeId = new System.Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
dimensioning.AddSizeSpecificDimensioningData(sizeData7664);
IConcreteDimensioningData concrete7664 = dimensioning.CreateConcreteDimensioningData();
concrete7664.StartGradingPointKey = Key16.Parse("14306");
concrete7664.EndGradingPointKey = Key16.Parse("14304");
concrete7664.Factor = 1.0d;
concrete7664.Offset = 5.0d;
dimensioning.AddConcreteDimensioningData(concrete7664);
dimensioningTable.AddOrSet(dimensioning);
dimensioning = dimensioningTable.CreateItem();
dimensioning.FabricPieceKey = Key16.Parse("63");
dimensioning.ShapeTypeControlId = new System.Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
// 6263 and its twin 6264 each carry two spans from the piece's xx301 point, to xx305 and to xx307,
// both with offset -4.
dimensioning.Key = Key16.Parse("6263");
dimensioning.MeasurementKey = new Key16?(Key16.Parse("6200"));
ISizeSpecificDimensioningData sizeData6263 = dimensioning.CreateSizeSpecificDimensioningData();
sizeData6263.ShapeSizeId = new System.Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
dimensioning.AddSizeSpecificDimensioningData(sizeData6263);
IConcreteDimensioningData concrete6263First = dimensioning.CreateConcreteDimensioningData();
concrete6263First.StartGradingPointKey = Key16.Parse("13301");
concrete6263First.EndGradingPointKey = Key16.Parse("13305");
concrete6263First.Factor = 1.0d;
concrete6263First.Offset = -4.0d;
dimensioning.AddConcreteDimensioningData(concrete6263First);
IConcreteDimensioningData concrete6263Second = dimensioning.CreateConcreteDimensioningData();
concrete6263Second.StartGradingPointKey = Key16.Parse("13301");
concrete6263Second.EndGradingPointKey = Key16.Parse("13307");
concrete6263Second.Factor = 1.0d;
concrete6263Second.Offset = -4.0d;
dimensioning.AddConcreteDimensioningData(concrete6263Second);
dimensioningTable.AddOrSet(dimensioning);
dimensioning = dimensioningTable.CreateItem();
dimensioning.FabricPieceKey = Key16.Parse("64");
dimensioning.ShapeTypeControlId = new System.Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
dimensioning.Key = Key16.Parse("6264");
dimensioning.MeasurementKey = new Key16?(Key16.Parse("6200"));
ISizeSpecificDimensioningData sizeData6264 = dimensioning.CreateSizeSpecificDimensioningData();
sizeData6264.ShapeSizeId = new System.Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
dimensioning.AddSizeSpecificDimensioningData(sizeData6264);
IConcreteDimensioningData concrete6264First = dimensioning.CreateConcreteDimensioningData();
concrete6264First.StartGradingPointKey = Key16.Parse("14301");
concrete6264First.EndGradingPointKey = Key16.Parse("14305");
concrete6264First.Factor = 1.0d;
concrete6264First.Offset = -4.0d;
dimensioning.AddConcreteDimensioningData(concrete6264First);
IConcreteDimensioningData concrete6264Second = dimensioning.CreateConcreteDimensioningData();
concrete6264Second.StartGradingPointKey = Key16.Parse("14301");
concrete6264Second.EndGradingPointKey = Key16.Parse("14307");
concrete6264Second.Factor = 1.0d;
concrete6264Second.Offset = -4.0d;
dimensioning.AddConcreteDimensioningData(concrete6264Second);
dimensioningTable.AddOrSet(dimensioning);
// Mirror dependencies are always written in pairs on piece 52. 2363 names 2364 and 2364 names
// 2363, and likewise for 2361/2362, 2381/2382 and 2383/2384. Editing one side of a pair without
// the other leaves the link one-way.
ITableRefGradingPoint gradingPointTable = shapeData.Grading.TableGradingPoint;
ITableItemRefGradingPoint gradingPoint = gradingPointTable.CreateItem();
gradingPoint.FabricPieceKey = Key16.Parse("52");
// A point can hold several dependencies. Each one comes from CreateDependency with its kind, gets
// only the fields for that kind, and is attached with AddDependency.
IGradingPointDependencyRef dependency2363 = gradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
dependency2363.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
dependency2363.KindMirrorGradingPointMirrored = new Key16?(Key16.Parse("2364"));
gradingPoint.AddDependency(dependency2363);
// 2363 also depends on the position of 65483 along the vertical axis. Point 65483 gets a matching
// dependency back to 2363 further down.
dependency2363 = gradingPoint.CreateDependency(GradingPointDependendyKind.Position);
dependency2363.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
dependency2363.KindPositionGradingPoint = new Key16?(Key16.Parse("65483"));
gradingPoint.AddDependency(dependency2363);
gradingPoint.ShapeTypeControlId = new System.Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
gradingPoint.Key = Key16.Parse("2363");
gradingPointTable.AddOrSet(gradingPoint);
gradingPoint = gradingPointTable.CreateItem();
gradingPoint.FabricPieceKey = Key16.Parse("52");
IGradingPointDependencyRef dependency2364 = gradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
dependency2364.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
dependency2364.KindMirrorGradingPointMirrored = new Key16?(Key16.Parse("2363"));
gradingPoint.AddDependency(dependency2364);
gradingPoint.ShapeTypeControlId = new System.Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
gradingPoint.Key = Key16.Parse("2364");
gradingPointTable.AddOrSet(gradingPoint);
gradingPoint = gradingPointTable.CreateItem();
gradingPoint.FabricPieceKey = Key16.Parse("52");
// This variable is reused for all remaining dependencies, including those on pieces 63 and 64.
IGradingPointDependencyRef dependency = gradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
dependency.KindMirrorGradingPointMirrored = new Key16?(Key16.Parse("2362"));
gradingPoint.AddDependency(dependency);
dependency = gradingPoint.CreateDependency(GradingPointDependendyKind.Position);
// 2361's position link to 65483 is OnHorizontalAxis, while 2363's is OnVerticalAxis. The reverse
// links added on 65483 use the same two orientations.
dependency.Orientation = GradingPointDependencyOrientation.OnHorizontalAxis;
dependency.KindPositionGradingPoint = new Key16?(Key16.Parse("65483"));
gradingPoint.AddDependency(dependency);
gradingPoint.ShapeTypeControlId = new System.Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
gradingPoint.Key = Key16.Parse("2361");
gradingPointTable.AddOrSet(gradingPoint);
gradingPoint = gradingPointTable.CreateItem();
gradingPoint.FabricPieceKey = Key16.Parse("52");
IGradingPointDependencyRef dependency2362 = gradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
dependency2362.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
dependency2362.KindMirrorGradingPointMirrored = new Key16?(Key16.Parse("2361"));
gradingPoint.AddDependency(dependency2362);
gradingPoint.ShapeTypeControlId = new System.Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
gradingPoint.Key = Key16.Parse("2362");
gradingPointTable.AddOrSet(gradingPoint);
gradingPoint = gradingPointTable.CreateItem();
gradingPoint.FabricPieceKey = Key16.Parse("52");
gradingPoint.ShapeTypeControlId = new System.Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
gradingPoint.Key = Key16.Parse("2380");
// 2380 is the only point here marked TableAndShapeOrigin. The overfed element on piece 52 and its
// free shape mark also use it as their origin.
gradingPoint.OriginKind = OriginKind.TableAndShapeOrigin;
gradingPointTable.AddOrSet(gradingPoint);
// 2380 lies on the axis of the pair 2381/2382 and of the pair 2383/2384. Those four points name
// 2380 back as their KindMirrorGradingPointAxis.
IGradingPointDependencyRef dependency2380 = gradingPoint.CreateDependency(GradingPointDependendyKind.Axis);
dependency2380.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
dependency2380.KindAxisGradingPoint1 = new Key16?(Key16.Parse("2381"));
dependency2380.KindAxisGradingPoint2 = new Key16?(Key16.Parse("2382"));
gradingPoint.AddDependency(dependency2380);
dependency2380 = gradingPoint.CreateDependency(GradingPointDependendyKind.Axis);
dependency2380.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
dependency2380.KindAxisGradingPoint1 = new Key16?(Key16.Parse("2383"));
dependency2380.KindAxisGradingPoint2 = new Key16?(Key16.Parse("2384"));
gradingPoint.AddDependency(dependency2380);
dependency2380 = gradingPoint.CreateDependency(GradingPointDependendyKind.Position);
dependency2380.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
dependency2380.KindPositionGradingPoint = new Key16?(Key16.Parse("65483"));
gradingPoint.AddDependency(dependency2380);
// The indexer reads the entry the table already holds under 65483. The code then gives it position
// dependencies back to 2380 and 2363 (vertical) and to 2361 (horizontal), so each of those links
// runs both ways.
gradingPoint = gradingPointTable[Key16.Parse("65483")];
IGradingPointDependencyRef dependency65483 = gradingPoint.CreateDependency(GradingPointDependendyKind.Position);
dependency65483.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
dependency65483.KindPositionGradingPoint = new Key16?(Key16.Parse("2380"));
gradingPoint.AddDependency(dependency65483);
dependency65483 = gradingPoint.CreateDependency(GradingPointDependendyKind.Position);
dependency65483.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
dependency65483.KindPositionGradingPoint = new Key16?(Key16.Parse("2363"));
gradingPoint.AddDependency(dependency65483);
dependency65483 = gradingPoint.CreateDependency(GradingPointDependendyKind.Position);
dependency65483.Orientation = GradingPointDependencyOrientation.OnHorizontalAxis;
dependency65483.KindPositionGradingPoint = new Key16?(Key16.Parse("2361"));
gradingPoint.AddDependency(dependency65483);
gradingPoint = gradingPointTable.CreateItem();
gradingPoint.FabricPieceKey = Key16.Parse("52");
IGradingPointDependencyRef dependency2381 = gradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
dependency2381.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
dependency2381.KindMirrorGradingPointMirrored = new Key16?(Key16.Parse("2382"));
// Only the 2381–2384 mirrors name an axis point. The 2361–2364 mirrors and the pieces 63 and 64
// mirrors leave it unset.
dependency2381.KindMirrorGradingPointAxis = new Key16?(Key16.Parse("2380"));
gradingPoint.AddDependency(dependency2381);
gradingPoint.ShapeTypeControlId = new System.Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
gradingPoint.Key = Key16.Parse("2381");
gradingPointTable.AddOrSet(gradingPoint);
gradingPoint = gradingPointTable.CreateItem();
gradingPoint.FabricPieceKey = Key16.Parse("52");
IGradingPointDependencyRef dependency2382 = gradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
dependency2382.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
dependency2382.KindMirrorGradingPointMirrored = new Key16?(Key16.Parse("2381"));
dependency2382.KindMirrorGradingPointAxis = new Key16?(Key16.Parse("2380"));
gradingPoint.AddDependency(dependency2382);
gradingPoint.ShapeTypeControlId = new System.Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
gradingPoint.Key = Key16.Parse("2382");
gradingPointTable.AddOrSet(gradingPoint);
gradingPoint = gradingPointTable.CreateItem();
gradingPoint.FabricPieceKey = Key16.Parse("52");
IGradingPointDependencyRef dependency2383 = gradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
dependency2383.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
dependency2383.KindMirrorGradingPointMirrored = new Key16?(Key16.Parse("2384"));
dependency2383.KindMirrorGradingPointAxis = new Key16?(Key16.Parse("2380"));
gradingPoint.AddDependency(dependency2383);
gradingPoint.ShapeTypeControlId = new System.Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
gradingPoint.Key = Key16.Parse("2383");
gradingPointTable.AddOrSet(gradingPoint);
gradingPoint = gradingPointTable.CreateItem();
gradingPoint.FabricPieceKey = Key16.Parse("52");
IGradingPointDependencyRef dependency2384 = gradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
dependency2384.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
dependency2384.KindMirrorGradingPointMirrored = new Key16?(Key16.Parse("2383"));
dependency2384.KindMirrorGradingPointAxis = new Key16?(Key16.Parse("2380"));
gradingPoint.AddDependency(dependency2384);
gradingPoint.ShapeTypeControlId = new System.Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
gradingPoint.Key = Key16.Parse("2384");
gradingPointTable.AddOrSet(gradingPoint);
// Piece 63 gets its own origin, 65472, of kind ShapeOrigin. 65472 and 13301 each hold a position
// dependency on the other, and neither sets an Orientation.
gradingPoint = gradingPointTable.CreateItem();
gradingPoint.FabricPieceKey = Key16.Parse("63");
gradingPoint.ShapeTypeControlId = new System.Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
gradingPoint.OriginKind = OriginKind.ShapeOrigin;
dependency = gradingPoint.CreateDependency(GradingPointDependendyKind.Position);
dependency.KindPositionGradingPoint = new Key16?(Key16.Parse("13301"));
gradingPoint.AddDependency(dependency);
gradingPoint.Key = Key16.Parse("65472");
gradingPointTable.AddOrSet(gradingPoint);
gradingPoint = gradingPointTable.CreateItem();
gradingPoint.FabricPieceKey = Key16.Parse("63");
dependency = gradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
dependency.KindMirrorGradingPointMirrored = new Key16?(Key16.Parse("13302"));
gradingPoint.AddDependency(dependency);
gradingPoint.ShapeTypeControlId = new System.Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
dependency = gradingPoint.CreateDependency(GradingPointDependendyKind.Position);
dependency.KindPositionGradingPoint = new Key16?(Key16.Parse("65472"));
gradingPoint.AddDependency(dependency);
gradingPoint.Key = Key16.Parse("13301");
gradingPointTable.AddOrSet(gradingPoint);
gradingPoint = gradingPointTable.CreateItem();
gradingPoint.FabricPieceKey = Key16.Parse("63");
// Piece 63 uses three mirror pairs: 13301/13302, 13303/13304 and 13305/13306. Each point names its
// partner, always on the vertical axis.
dependency = gradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
dependency.KindMirrorGradingPointMirrored = new Key16?(Key16.Parse("13304"));
gradingPoint.AddDependency(dependency);
gradingPoint.ShapeTypeControlId = new System.Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
gradingPoint.Key = Key16.Parse("13303");
gradingPointTable.AddOrSet(gradingPoint);
gradingPoint = gradingPointTable.CreateItem();
gradingPoint.FabricPieceKey = Key16.Parse("63");
dependency = gradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
dependency.KindMirrorGradingPointMirrored = new Key16?(Key16.Parse("13301"));
gradingPoint.AddDependency(dependency);
gradingPoint.ShapeTypeControlId = new System.Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
gradingPoint.Key = Key16.Parse("13302");
gradingPointTable.AddOrSet(gradingPoint);
gradingPoint = gradingPointTable.CreateItem();
gradingPoint.FabricPieceKey = Key16.Parse("63");
dependency = gradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
dependency.KindMirrorGradingPointMirrored = new Key16?(Key16.Parse("13303"));
gradingPoint.AddDependency(dependency);
gradingPoint.ShapeTypeControlId = new System.Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
gradingPoint.Key = Key16.Parse("13304");
gradingPointTable.AddOrSet(gradingPoint);
gradingPoint = gradingPointTable.CreateItem();
gradingPoint.FabricPieceKey = Key16.Parse("63");
dependency = gradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
dependency.KindMirrorGradingPointMirrored = new Key16?(Key16.Parse("13306"));
gradingPoint.AddDependency(dependency);
gradingPoint.ShapeTypeControlId = new System.Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
gradingPoint.Key = Key16.Parse("13305");
gradingPointTable.AddOrSet(gradingPoint);
gradingPoint = gradingPointTable.CreateItem();
gradingPoint.FabricPieceKey = Key16.Parse("63");
dependency = gradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
dependency.KindMirrorGradingPointMirrored = new Key16?(Key16.Parse("13305"));
gradingPoint.AddDependency(dependency);
gradingPoint.ShapeTypeControlId = new System.Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
gradingPoint.Key = Key16.Parse("13306");
gradingPointTable.AddOrSet(gradingPoint);
gradingPoint = gradingPointTable.CreateItem();
gradingPoint.FabricPieceKey = Key16.Parse("63");
gradingPoint.ShapeTypeControlId = new System.Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
gradingPoint.Key = Key16.Parse("13307");
gradingPointTable.AddOrSet(gradingPoint);
gradingPoint = gradingPointTable.CreateItem();
gradingPoint.FabricPieceKey = Key16.Parse("63");
gradingPoint.ShapeTypeControlId = new System.Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
gradingPoint.Key = Key16.Parse("13308");
gradingPointTable.AddOrSet(gradingPoint);
// Piece 64 repeats piece 63 exactly, with 133xx changed to 143xx and origin 65472 changed to
// 65471.
gradingPoint = gradingPointTable.CreateItem();
gradingPoint.FabricPieceKey = Key16.Parse("64");
gradingPoint.ShapeTypeControlId = new System.Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
gradingPoint.OriginKind = OriginKind.ShapeOrigin;
dependency = gradingPoint.CreateDependency(GradingPointDependendyKind.Position);
dependency.KindPositionGradingPoint = new Key16?(Key16.Parse("14301"));
gradingPoint.AddDependency(dependency);
gradingPoint.Key = Key16.Parse("65471");
gradingPointTable.AddOrSet(gradingPoint);
gradingPoint = gradingPointTable.CreateItem();
gradingPoint.FabricPieceKey = Key16.Parse("64");
dependency = gradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
dependency.KindMirrorGradingPointMirrored = new Key16?(Key16.Parse("14302"));
gradingPoint.AddDependency(dependency);
gradingPoint.ShapeTypeControlId = new System.Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
dependency = gradingPoint.CreateDependency(GradingPointDependendyKind.Position);
dependency.KindPositionGradingPoint = new Key16?(Key16.Parse("65471"));
gradingPoint.AddDependency(dependency);
gradingPoint.Key = Key16.Parse("14301");
gradingPointTable.AddOrSet(gradingPoint);
gradingPoint = gradingPointTable.CreateItem();
gradingPoint.FabricPieceKey = Key16.Parse("64");
dependency = gradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
dependency.KindMirrorGradingPointMirrored = new Key16?(Key16.Parse("14304"));
gradingPoint.AddDependency(dependency);
gradingPoint.ShapeTypeControlId = new System.Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
gradingPoint.Key = Key16.Parse("14303");
gradingPointTable.AddOrSet(gradingPoint);
gradingPoint = gradingPointTable.CreateItem();
gradingPoint.FabricPieceKey = Key16.Parse("64");
dependency = gradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
dependency.KindMirrorGradingPointMirrored = new Key16?(Key16.Parse("14301"));
gradingPoint.AddDependency(dependency);
gradingPoint.ShapeTypeControlId = new System.Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
gradingPoint.Key = Key16.Parse("14302");
gradingPointTable.AddOrSet(gradingPoint);
gradingPoint = gradingPointTable.CreateItem();
gradingPoint.FabricPieceKey = Key16.Parse("64");
dependency = gradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
dependency.KindMirrorGradingPointMirrored = new Key16?(Key16.Parse("14303"));
gradingPoint.AddDependency(dependency);
gradingPoint.ShapeTypeControlId = new System.Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
gradingPoint.Key = Key16.Parse("14304");
gradingPointTable.AddOrSet(gradingPoint);
gradingPoint = gradingPointTable.CreateItem();
gradingPoint.FabricPieceKey = Key16.Parse("64");
dependency = gradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
dependency.KindMirrorGradingPointMirrored = new Key16?(Key16.Parse("14306"));
gradingPoint.AddDependency(dependency);
gradingPoint.ShapeTypeControlId = new System.Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
gradingPoint.Key = Key16.Parse("14305");
gradingPointTable.AddOrSet(gradingPoint);
gradingPoint = gradingPointTable.CreateItem();
gradingPoint.FabricPieceKey = Key16.Parse("64");
dependency = gradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
dependency.KindMirrorGradingPointMirrored = new Key16?(Key16.Parse("14305"));
gradingPoint.AddDependency(dependency);
gradingPoint.ShapeTypeControlId = new System.Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
gradingPoint.Key = Key16.Parse("14306");
gradingPointTable.AddOrSet(gradingPoint);
gradingPoint = gradingPointTable.CreateItem();
gradingPoint.FabricPieceKey = Key16.Parse("64");
gradingPoint.ShapeTypeControlId = new System.Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
gradingPoint.Key = Key16.Parse("14307");
gradingPointTable.AddOrSet(gradingPoint);
gradingPoint = gradingPointTable.CreateItem();
gradingPoint.FabricPieceKey = Key16.Parse("64");
gradingPoint.ShapeTypeControlId = new System.Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
gradingPoint.Key = Key16.Parse("14308");
gradingPointTable.AddOrSet(gradingPoint);
// The two fabric pieces differ only in their key, vertical reference point and name. All other
// settings are the same, including linking-row stitch length key 4200 and the protection and fill
// values.
ITableRefFabricPiece fabricPieceTable = shapeData.Grading.TableFabricPiece;
ITableItemRefFabricPiece fabricPiece = fabricPieceTable.CreateItem();
fabricPiece.ShapeKind = SingleShapeKind.Circular;
fabricPiece.PositionAtBody = SingleShapePositionAtBody.Body;
fabricPiece.ShapeTypeControlId = new System.Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
fabricPiece.VerticalReferenceGradingPointKey = Key16.Parse("13303");
fabricPiece.LinkingRowStitchLengthKey = Key16.Parse("4200");
fabricPiece.LinkingRowPosition = LinkingRowPositionKind.JoinLowerEnd;
fabricPiece.ProtectionRowsRef.WithCombKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("89daf70e-31a5-471b-acd0-0c801bcc22b1");
fabricPiece.ProtectionRowsRef.WithoutCombKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("bc9b7399-2988-4d39-b70c-bdb283586409");
fabricPiece.FillKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("2d8cf4ba-6604-4f39-aeac-216c032b581c");
fabricPiece.Key = Key16.Parse("63");
fabricPiece.Name = "gid:{94078ef9-2e5d-4a81-817f-3dc1b229b8b5}";
fabricPieceTable.AddOrSet(fabricPiece);
fabricPiece = fabricPieceTable.CreateItem();
fabricPiece.ShapeKind = SingleShapeKind.Circular;
fabricPiece.PositionAtBody = SingleShapePositionAtBody.Body;
fabricPiece.ShapeTypeControlId = new System.Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
fabricPiece.VerticalReferenceGradingPointKey = Key16.Parse("14303");
fabricPiece.LinkingRowStitchLengthKey = Key16.Parse("4200");
fabricPiece.LinkingRowPosition = LinkingRowPositionKind.JoinLowerEnd;
fabricPiece.ProtectionRowsRef.WithCombKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("89daf70e-31a5-471b-acd0-0c801bcc22b1");
fabricPiece.ProtectionRowsRef.WithoutCombKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("bc9b7399-2988-4d39-b70c-bdb283586409");
fabricPiece.FillKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("2d8cf4ba-6604-4f39-aeac-216c032b581c");
fabricPiece.Key = Key16.Parse("64");
fabricPiece.Name = "gid:{011e5c86-0a1a-4356-8032-f416a388424a}";
fabricPieceTable.AddOrSet(fabricPiece);
// The metadata list is read, extended and written back. When no item exists under this name, a new
// item with an empty list is built. That new item is stored only by the SetCustomMetaData call
// below.
CustomMetaDataItem metaDataItem = shapeData.MetaData.GetCustomMetaData("MeasurementSequence");
if (metaDataItem == null) metaDataItem = new CustomMetaDataItem()
{
Value = new List<Key16>()
};
// The stored Value must be a List<Key16>. With any other type the as-cast yields null, and
// AddRange then throws.
List<Key16> sequence = metaDataItem.Value as List<Key16>;
// AddRange keeps any existing entries in front and does not remove duplicates. Calling the method
// twice on one collection therefore lists 18600, 18700 and 18800 twice.
sequence.AddRange(new Key16[]
{
new Key16(18600),
new Key16(18700),
new Key16(18800)
});

// Writes back a new item that wraps the same list object that was just extended.
shapeData.MetaData.SetCustomMetaData("MeasurementSequence", new CustomMetaDataItem
{
Value = sequence
});

// The lookup uses the same size GUID given to SelectedShapeSizeId and to every size-specific
// entry. If no size matches, shapeSize is null and the next line throws.
IShapeSizeData shapeSize = shapeData.ShapeSizes.FirstOrDefault((IShapeSizeData size) => size.Id == new System.Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"));
// Key is compared as a number. The single shape for piece 52 must exist, because BaseShapeElement
// is read without a null check.
IShapeElementData baseElement = shapeSize.SingleShapes.FirstOrDefault((ISingleShapeData siSh) => siSh.FabricPieceKey.Key == 52).BaseShapeElement;
// Picks the first existing line key that is a multiple of 200. For example, 36200 % 200 = 0
// qualifies and 36300 % 200 = 100 does not. In this method's numbering those are the even-hundred
// keys, which are the RightHalf lines. The two inserts that follow use this key as their position.
Key16 firstLineKey = baseElement.ShapeLineKeys.FirstOrDefault((Key16 k) => k.Key % (uint)200 == 0);
// 36300 and 36100 are both inserted relative to the same anchor key, with the same false flag.
// 36400 and 36200 are appended to the end of the key list instead.
ShapeElementExtensions.InsertShapeLineKey(baseElement, new Key16(36300), firstLineKey, false);
ShapeElementExtensions.InsertShapeLineKey(baseElement, new Key16(36100), firstLineKey, false);
ShapeElementExtensions.AddShapeLineKey(baseElement, new Key16(36400));
ShapeElementExtensions.AddShapeLineKey(baseElement, new Key16(36200));
// Uses the same predicate as the base-element lookup above, so it finds the piece 52 shape again.
// The overfed element and the new lines and mark are added to that shape.
ISingleShapeData singleShape = shapeSize.SingleShapes.FirstOrDefault((ISingleShapeData siSh) => siSh.FabricPieceKey.Key == 52);
IShapeElementData overfedElement = singleShape.CreateAdditionalShapeElement(ShapeElementType.Overfed);
// The overfed element mirrors neither geometry nor attributes. Its four lines are therefore given
// explicitly, one for each mirrored point.
overfedElement.GeometryMirrorType = MirrorKind.NotMirrored;
overfedElement.AttributesMirrorType = MirrorKind.NotMirrored;
overfedElement.OriginGradingPointKey = Key16.Parse("2380");
// ZIndex and ZIndexFadeOut get the same value.
overfedElement.ZIndex = 2023000000;
overfedElement.ZIndexFadeOut = 2023000000;
// Keys are added odd-hundred first and then even-hundred: 38100, 38300, 38200, 38400. Pieces 63
// and 64 use the same ordering for their base elements.
ShapeElementExtensions.AddShapeLineKey(overfedElement, new Key16(38100));
ShapeElementExtensions.AddShapeLineKey(overfedElement, new Key16(38300));
ShapeElementExtensions.AddShapeLineKey(overfedElement, new Key16(38200));
ShapeElementExtensions.AddShapeLineKey(overfedElement, new Key16(38400));
// The lines below fill the table of the piece 52 shape. They are the lines whose keys were just
// added to its base and overfed elements.
ITableRefShapeLine shapeLineTable = singleShape.TableShapeLine;
ITableItemRefShapeLine shapeLine = shapeLineTable.CreateItem();
// All line sizes in the method keep 3 stitches per centimetre. Here -3 stitches pair with -1.0 cm;
// elsewhere -150 with -50, 36 with 12, 72 with 24 and 6 with 2. A changed centimetre value needs a
// matching stitch value.
shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
shapeLine.LineSteppingXInStitches = 0;
shapeLine.LineSteppingYInStitches = 0;
shapeLine.SteppingFactor = 0;
shapeLine.LineSizeXInStitches = -3;
shapeLine.LineSizeYInStitches = 0;
shapeLine.LineSizeXInCm = -1.0d;
shapeLine.LineSizeYInCm = 0.0d;
shapeLine.SteppingFactorHandKnitting = 0;
shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
shapeLine.GradingPointKey = Key16.Parse("2363");
shapeLine.Key = Key16.Parse("36300");
shapeLine.ItemColor = new DataColor("#ffc04000");
shapeLineTable.AddOrSet(shapeLine);
shapeLine = shapeLineTable.CreateItem();
// Each even-key line twins the odd-key line before it. It adds LineLocation.RightHalf and sits on
// the mirror partner of the odd line's grading point, so 36400 pairs with 2364, the mirror of
// 2363.
shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
shapeLine.LineLocationForMainLine = LineLocation.RightHalf;
shapeLine.LineSteppingXInStitches = 0;
shapeLine.LineSteppingYInStitches = 0;
shapeLine.SteppingFactor = 0;
shapeLine.LineSizeXInStitches = -3;
shapeLine.LineSizeYInStitches = 0;
shapeLine.LineSizeXInCm = -1.0d;
shapeLine.LineSizeYInCm = 0.0d;
shapeLine.SteppingFactorHandKnitting = 0;
shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
shapeLine.GradingPointKey = Key16.Parse("2364");
shapeLine.Key = Key16.Parse("36400");
shapeLine.ItemColor = new DataColor("#ff8c632b");
shapeLineTable.AddOrSet(shapeLine);
shapeLine = shapeLineTable.CreateItem();
shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
shapeLine.LineSteppingXInStitches = 0;
shapeLine.LineSteppingYInStitches = 0;
shapeLine.SteppingFactor = 0;
shapeLine.LineSizeXInStitches = 0;
// A purely vertical line of -150 stitches (-50 cm), anchored on 2361. Its twin 36200 sits on the
// mirror point 2362.
shapeLine.LineSizeYInStitches = -150;
shapeLine.LineSizeXInCm = 0.0d;
shapeLine.LineSizeYInCm = -50.0d;
shapeLine.SteppingFactorHandKnitting = 0;
shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
shapeLine.GradingPointKey = Key16.Parse("2361");
shapeLine.Key = Key16.Parse("36100");
shapeLine.ItemColor = new DataColor("#ffc04000");
shapeLineTable.AddOrSet(shapeLine);
shapeLine = shapeLineTable.CreateItem();
shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
shapeLine.LineLocationForMainLine = LineLocation.RightHalf;
shapeLine.LineSteppingXInStitches = 0;
shapeLine.LineSteppingYInStitches = 0;
shapeLine.SteppingFactor = 0;
shapeLine.LineSizeXInStitches = 0;
shapeLine.LineSizeYInStitches = -150;
shapeLine.LineSizeXInCm = 0.0d;
shapeLine.LineSizeYInCm = -50.0d;
shapeLine.SteppingFactorHandKnitting = 0;
shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
shapeLine.GradingPointKey = Key16.Parse("2362");
shapeLine.Key = Key16.Parse("36200");
shapeLine.ItemColor = new DataColor("#ff8c632b");
shapeLineTable.AddOrSet(shapeLine);
shapeLine = shapeLineTable.CreateItem();
shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
shapeLine.LineSteppingXInStitches = 0;
shapeLine.LineSteppingYInStitches = 0;
// The 38100 and 38200 lines run diagonally at -18 by +36 stitches (-6 by 12 cm). The 38300 and
// 38400 lines run horizontally at 18 stitches.
shapeLine.LineSizeXInStitches = -18;
shapeLine.LineSizeYInStitches = 36;
shapeLine.LineSizeXInCm = -6.0d;
shapeLine.LineSizeYInCm = 12.0d;
shapeLine.SteppingFactorHandKnitting = 0;
// The four overfed lines are the only narrowing lines in the method. Each sets
// IsDynamicLineFunction, a narrowing width of 1, a fade-out width of 1 and the same step
// parameters: width 2, minimum height 2 and minimum height at the end 4.
shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
shapeLine.IsDynamicLineFunction = true;
shapeLine.Narrowing.Width = new ushort?(1);
// All four narrowing lines take the filling from the ConstantId member PetinetAsNarrowingModule,
// wrapped in a nullable UnionKeKeyOrId.
shapeLine.Narrowing.FillingUnionKeyOrId = new UnionKeKeyOrId?(new UnionKeKeyOrId(ConstantId.PetinetAsNarrowingModule));
shapeLine.GradingPointKey = Key16.Parse("2381");
shapeLine.FadeOut.Width = new ushort?(1);
shapeLine.CurveParameterForMainLine.StepWidthNarrowing = 2;
shapeLine.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
shapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 4;
shapeLine.Key = Key16.Parse("38100");
shapeLine.ItemColor = new DataColor("#ffc04000");
shapeLineTable.AddOrSet(shapeLine);
shapeLine = shapeLineTable.CreateItem();
shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
shapeLine.LineLocationForMainLine = LineLocation.RightHalf;
shapeLine.LineSteppingXInStitches = 0;
shapeLine.LineSteppingYInStitches = 0;
shapeLine.LineSizeXInStitches = -18;
shapeLine.LineSizeYInStitches = 36;
shapeLine.LineSizeXInCm = -6.0d;
shapeLine.LineSizeYInCm = 12.0d;
shapeLine.SteppingFactorHandKnitting = 0;
shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
shapeLine.IsDynamicLineFunction = true;
shapeLine.Narrowing.Width = new ushort?(1);
shapeLine.Narrowing.FillingUnionKeyOrId = new UnionKeKeyOrId?(new UnionKeKeyOrId(ConstantId.PetinetAsNarrowingModule));
shapeLine.GradingPointKey = Key16.Parse("2382");
shapeLine.FadeOut.Width = new ushort?(1);
shapeLine.CurveParameterForMainLine.StepWidthNarrowing = 2;
shapeLine.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
shapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 4;
shapeLine.Key = Key16.Parse("38200");
shapeLine.ItemColor = new DataColor("#ff8c632b");
shapeLineTable.AddOrSet(shapeLine);
shapeLine = shapeLineTable.CreateItem();
shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
shapeLine.LineSteppingXInStitches = 0;
shapeLine.LineSteppingYInStitches = 0;
shapeLine.LineSizeXInStitches = 18;
shapeLine.LineSizeYInStitches = 0;
shapeLine.LineSizeXInCm = 6.0d;
shapeLine.LineSizeYInCm = 0.0d;
shapeLine.SteppingFactorHandKnitting = 0;
shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
shapeLine.IsDynamicLineFunction = true;
shapeLine.Narrowing.Width = new ushort?(1);
shapeLine.Narrowing.FillingUnionKeyOrId = new UnionKeKeyOrId?(new UnionKeKeyOrId(ConstantId.PetinetAsNarrowingModule));
shapeLine.GradingPointKey = Key16.Parse("2383");
shapeLine.FadeOut.Width = new ushort?(1);
shapeLine.CurveParameterForMainLine.StepWidthNarrowing = 2;
shapeLine.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
shapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 4;
shapeLine.Key = Key16.Parse("38300");
shapeLine.ItemColor = new DataColor("#ffc04000");
shapeLineTable.AddOrSet(shapeLine);
shapeLine = shapeLineTable.CreateItem();
shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
shapeLine.LineLocationForMainLine = LineLocation.RightHalf;
shapeLine.LineSteppingXInStitches = 0;
shapeLine.LineSteppingYInStitches = 0;
shapeLine.LineSizeXInStitches = 18;
shapeLine.LineSizeYInStitches = 0;
shapeLine.LineSizeXInCm = 6.0d;
shapeLine.LineSizeYInCm = 0.0d;
shapeLine.SteppingFactorHandKnitting = 0;
shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
shapeLine.IsDynamicLineFunction = true;
shapeLine.Narrowing.Width = new ushort?(1);
shapeLine.Narrowing.FillingUnionKeyOrId = new UnionKeKeyOrId?(new UnionKeKeyOrId(ConstantId.PetinetAsNarrowingModule));
shapeLine.GradingPointKey = Key16.Parse("2384");
shapeLine.FadeOut.Width = new ushort?(1);
shapeLine.CurveParameterForMainLine.StepWidthNarrowing = 2;
shapeLine.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
shapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 4;
shapeLine.Key = Key16.Parse("38400");
shapeLine.ItemColor = new DataColor("#ff8c632b");
shapeLineTable.AddOrSet(shapeLine);
ITableRefShapeMark shapeMarkTable = singleShape.TableShapeMark;
// This free mark on piece 52 sits on origin point 2380 with origin kind TableAndShapeOrigin, the
// same kind 2380 itself was given.
ITableItemRefShapeMark shapeMark = shapeMarkTable.CreateItem();
shapeMark.GradingPointKey = Key16.Parse("2380");
shapeMark.MarkContentKind = MarkContentKind.KnittingElement;
shapeMark.OriginPointAllSizes = OriginKind.TableAndShapeOrigin;
shapeMark.ShapeMarkKind = ShapeMarkKind.Free;
// The key comes from GetNextFreeKey instead of a fixed number, unlike the marks on pieces 63 and
// 64, which use 1 and 10001.
shapeMark.Key = shapeMarkTable.GetNextFreeKey();
shapeMarkTable.AddOrSet(shapeMark);
// Builds a new single shape in the same size. The steps run in order: create the base element, set
// dimensions, set the input type to Grading, assign piece 63. Only then is BaseShapeElement read
// to add line keys.
ISingleShapeData singleShape63 = shapeData.CreateNewSingleShape(shapeSize);
singleShape63.CreateBaseShapeElement();
singleShape63.SetDimension(150, 190);
singleShape63.ShapeInputType = ShapeInputType.Grading;
singleShape63.FabricPieceKey = Key16.Parse("63");
IShapeElementData baseElement63 = singleShape63.BaseShapeElement;
baseElement63.GeometryMirrorType = MirrorKind.NotMirrored;
// The odd-hundred keys come first, then the even-hundred twins. Across the four odd lines x moves
// +72, 0, 0, -72 stitches and y moves 0, +6, +3, 0. The path returns to its starting x after
// rising 9 stitches (3 cm).
ShapeElementExtensions.AddShapeLineKey(baseElement63, new Key16(30100));
ShapeElementExtensions.AddShapeLineKey(baseElement63, new Key16(30300));
ShapeElementExtensions.AddShapeLineKey(baseElement63, new Key16(30500));
ShapeElementExtensions.AddShapeLineKey(baseElement63, new Key16(30700));
ShapeElementExtensions.AddShapeLineKey(baseElement63, new Key16(30200));
ShapeElementExtensions.AddShapeLineKey(baseElement63, new Key16(30400));
ShapeElementExtensions.AddShapeLineKey(baseElement63, new Key16(30600));
ShapeElementExtensions.AddShapeLineKey(baseElement63, new Key16(30800));
// Piece 64's table is taken from a different single shape, and the same key numbers 30100–30800
// are used there.
ITableRefShapeLine shapeLineTable63 = singleShape63.TableShapeLine;
shapeLine = shapeLineTable63.CreateItem();
shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
// On every line of pieces 63 and 64, the stepping values equal the size values in stitches. Here
// both are 72, which is 24 cm.
shapeLine.LineSteppingXInStitches = 72;
shapeLine.LineSteppingYInStitches = 0;
shapeLine.LineSizeXInStitches = 72;
shapeLine.LineSizeYInStitches = 0;
shapeLine.LineSizeXInCm = 24.0d;
shapeLine.LineSizeYInCm = 0.0d;
shapeLine.SteppingFactorHandKnitting = 0;
shapeLine.IsDynamicLineFunction = true;
shapeLine.GradingPointKey = Key16.Parse("13301");
shapeLine.Key = Key16.Parse("30100");
shapeLine.FadeOut.Width = new ushort?(0);
shapeLine.FadeOut.FillingKnittingElementKeyOrId = new UnionKeKeyOrId?(UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000"));
shapeLine.StitchLengthBorderWidthFront = new ushort?(0);
shapeLine.StitchLengthBorderWidthRear = new ushort?(0);
shapeLine.StitchLengthBorderKeyFront = new Key16?(Key16.Empty);
shapeLine.StitchLengthBorderKeyRear = new Key16?(Key16.Empty);
shapeLineTable63.AddOrSet(shapeLine);
shapeLine = shapeLineTable63.CreateItem();
shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
shapeLine.LineSteppingXInStitches = 0;
shapeLine.LineSteppingYInStitches = 6;
shapeLine.LineSizeXInStitches = 0;
shapeLine.LineSizeYInStitches = 6;
shapeLine.LineSizeXInCm = 0.0d;
shapeLine.LineSizeYInCm = 2.0d;
shapeLine.SteppingFactorHandKnitting = 0;
shapeLine.IsDynamicLineFunction = true;
shapeLine.GradingPointKey = Key16.Parse("13303");
// IsStartForMainLine is set only on 30300 and its twin 30400, anchored on 13303 and 13304. 13303
// is also the vertical reference point of fabric piece 63.
shapeLine.IsStartForMainLine = true;
shapeLine.Key = Key16.Parse("30300");
shapeLine.FadeOut.Width = new ushort?(0);
shapeLine.FadeOut.FillingKnittingElementKeyOrId = new UnionKeKeyOrId?(UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000"));
shapeLine.StitchLengthBorderWidthFront = new ushort?(0);
shapeLine.StitchLengthBorderWidthRear = new ushort?(0);
shapeLine.StitchLengthBorderKeyFront = new Key16?(Key16.Empty);
shapeLine.StitchLengthBorderKeyRear = new Key16?(Key16.Empty);
shapeLineTable63.AddOrSet(shapeLine);
shapeLine = shapeLineTable63.CreateItem();
shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
shapeLine.LineLocationForMainLine = LineLocation.RightHalf;
shapeLine.LineSteppingXInStitches = 72;
shapeLine.LineSteppingYInStitches = 0;
shapeLine.LineSizeXInStitches = 72;
shapeLine.LineSizeYInStitches = 0;
shapeLine.LineSizeXInCm = 24.0d;
shapeLine.LineSizeYInCm = 0.0d;
shapeLine.SteppingFactorHandKnitting = 0;
shapeLine.IsDynamicLineFunction = true;
shapeLine.GradingPointKey = Key16.Parse("13302");
shapeLine.Key = Key16.Parse("30200");
shapeLine.ItemColor = new DataColor("#ffffffa4");
shapeLine.FadeOut.Width = new ushort?(0);
shapeLine.FadeOut.FillingKnittingElementKeyOrId = new UnionKeKeyOrId?(UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000"));
shapeLine.StitchLengthBorderWidthFront = new ushort?(0);
shapeLine.StitchLengthBorderWidthRear = new ushort?(0);
shapeLine.StitchLengthBorderKeyFront = new Key16?(Key16.Empty);
shapeLine.StitchLengthBorderKeyRear = new Key16?(Key16.Empty);
shapeLineTable63.AddOrSet(shapeLine);
shapeLine = shapeLineTable63.CreateItem();
shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
shapeLine.LineLocationForMainLine = LineLocation.RightHalf;
shapeLine.LineSteppingXInStitches = 0;
shapeLine.LineSteppingYInStitches = 6;
shapeLine.LineSizeXInStitches = 0;
shapeLine.LineSizeYInStitches = 6;
shapeLine.LineSizeXInCm = 0.0d;
shapeLine.LineSizeYInCm = 2.0d;
shapeLine.SteppingFactorHandKnitting = 0;
shapeLine.IsDynamicLineFunction = true;
shapeLine.GradingPointKey = Key16.Parse("13304");
shapeLine.IsStartForMainLine = true;
shapeLine.Key = Key16.Parse("30400");
shapeLine.ItemColor = new DataColor("#ffffffa4");
shapeLine.FadeOut.Width = new ushort?(0);
shapeLine.FadeOut.FillingKnittingElementKeyOrId = new UnionKeKeyOrId?(UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000"));
shapeLine.StitchLengthBorderWidthFront = new ushort?(0);
shapeLine.StitchLengthBorderWidthRear = new ushort?(0);
shapeLine.StitchLengthBorderKeyFront = new Key16?(Key16.Empty);
shapeLine.StitchLengthBorderKeyRear = new Key16?(Key16.Empty);
shapeLineTable63.AddOrSet(shapeLine);
shapeLine = shapeLineTable63.CreateItem();
shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
shapeLine.LineSteppingXInStitches = 0;
// A 3-stitch (1 cm) rise on 13305, half the height of the 30300 line before it.
shapeLine.LineSteppingYInStitches = 3;
shapeLine.LineSizeXInStitches = 0;
shapeLine.LineSizeYInStitches = 3;
shapeLine.LineSizeXInCm = 0.0d;
shapeLine.LineSizeYInCm = 1.0d;
shapeLine.SteppingFactorHandKnitting = 0;
shapeLine.IsDynamicLineFunction = true;
shapeLine.GradingPointKey = Key16.Parse("13305");
shapeLine.Key = Key16.Parse("30500");
shapeLine.ItemColor = new DataColor("#ff4040e0");
shapeLine.FadeOut.Width = new ushort?(0);
shapeLine.FadeOut.FillingKnittingElementKeyOrId = new UnionKeKeyOrId?(UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000"));
shapeLine.StitchLengthBorderWidthFront = new ushort?(0);
shapeLine.StitchLengthBorderWidthRear = new ushort?(0);
shapeLine.StitchLengthBorderKeyFront = new Key16?(Key16.Empty);
shapeLine.StitchLengthBorderKeyRear = new Key16?(Key16.Empty);
shapeLineTable63.AddOrSet(shapeLine);
shapeLine = shapeLineTable63.CreateItem();
shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
shapeLine.LineLocationForMainLine = LineLocation.RightHalf;
shapeLine.LineSteppingXInStitches = 0;
shapeLine.LineSteppingYInStitches = 3;
shapeLine.LineSizeXInStitches = 0;
shapeLine.LineSizeYInStitches = 3;
shapeLine.LineSizeXInCm = 0.0d;
shapeLine.LineSizeYInCm = 1.0d;
shapeLine.SteppingFactorHandKnitting = 0;
shapeLine.IsDynamicLineFunction = true;
shapeLine.GradingPointKey = Key16.Parse("13306");
shapeLine.Key = Key16.Parse("30600");
shapeLine.ItemColor = new DataColor("#ff408080");
shapeLine.FadeOut.Width = new ushort?(0);
shapeLine.FadeOut.FillingKnittingElementKeyOrId = new UnionKeKeyOrId?(UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000"));
shapeLine.StitchLengthBorderWidthFront = new ushort?(0);
shapeLine.StitchLengthBorderWidthRear = new ushort?(0);
shapeLine.StitchLengthBorderKeyFront = new Key16?(Key16.Empty);
shapeLine.StitchLengthBorderKeyRear = new Key16?(Key16.Empty);
shapeLineTable63.AddOrSet(shapeLine);
shapeLine = shapeLineTable63.CreateItem();
shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
shapeLine.LineSteppingXInStitches = -72;
shapeLine.LineSteppingYInStitches = 0;
shapeLine.LineSizeXInStitches = -72;
shapeLine.LineSizeYInStitches = 0;
shapeLine.LineSizeXInCm = -24.0d;
shapeLine.LineSizeYInCm = 0.0d;
shapeLine.SteppingFactorHandKnitting = 0;
shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
shapeLine.GradingPointKey = Key16.Parse("13307");
// Links this line to mark 10001. That mark is created in piece 63's mark table below as a
// line-dependent mark at the end of the line.
shapeLine.AddShapeMarkKey(new Key16(10001));
shapeLine.Key = Key16.Parse("30700");
shapeLine.ItemColor = new DataColor("#ffc04000");
shapeLine.FadeOut.Width = new ushort?(0);
shapeLine.FadeOut.FillingKnittingElementKeyOrId = new UnionKeKeyOrId?(UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000"));
shapeLine.StitchLengthBorderWidthFront = new ushort?(0);
shapeLine.StitchLengthBorderWidthRear = new ushort?(0);
shapeLine.StitchLengthBorderKeyFront = new Key16?(Key16.Empty);
shapeLine.StitchLengthBorderKeyRear = new Key16?(Key16.Empty);
shapeLineTable63.AddOrSet(shapeLine);
shapeLine = shapeLineTable63.CreateItem();
shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
shapeLine.LineLocationForMainLine = LineLocation.RightHalf;
shapeLine.LineSteppingXInStitches = -72;
shapeLine.LineSteppingYInStitches = 0;
shapeLine.LineSizeXInStitches = -72;
shapeLine.LineSizeYInStitches = 0;
shapeLine.LineSizeXInCm = -24.0d;
shapeLine.LineSizeYInCm = 0.0d;
shapeLine.SteppingFactorHandKnitting = 0;
shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
shapeLine.GradingPointKey = Key16.Parse("13308");
shapeLine.Key = Key16.Parse("30800");
shapeLine.ItemColor = new DataColor("#ff8c632b");
shapeLine.FadeOut.Width = new ushort?(0);
shapeLine.FadeOut.FillingKnittingElementKeyOrId = new UnionKeKeyOrId?(UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000"));
shapeLine.StitchLengthBorderWidthFront = new ushort?(0);
shapeLine.StitchLengthBorderWidthRear = new ushort?(0);
shapeLine.StitchLengthBorderKeyFront = new Key16?(Key16.Empty);
shapeLine.StitchLengthBorderKeyRear = new Key16?(Key16.Empty);
shapeLineTable63.AddOrSet(shapeLine);
// The variable now points to piece 63's mark table. The AddOrSet calls that follow go there, not
// to piece 52's table.
shapeMarkTable = singleShape63.TableShapeMark;
shapeMark = shapeMarkTable.CreateItem();
shapeMark.GradingPointKey = Key16.Parse("65472");
shapeMark.MarkContentKind = MarkContentKind.KnittingElement;
shapeMark.OriginPointAllSizes = OriginKind.ShapeOrigin;
// Mark 1 sits on the piece's own origin 65472 with origin kind ShapeOrigin, matching how 65472 was
// defined.
shapeMark.Key = new Key16(1);
shapeMarkTable.AddOrSet(shapeMark);
shapeMark = shapeMarkTable.CreateItem();
// This mark is placed by the line that lists its key, at that line's end position. It is shifted
// by 0.3 in units and by 1 stitch along x, and anchored RightTop.
shapeMark.ShapeMarkKind = ShapeMarkKind.LineDependend;
shapeMark.PositionAtShapeLine = ShapeMarkLinePos.AtEndPosition;
shapeMark.KnittingElement = UnionKeKeyOrId.Parse("7818be39-6538-4128-8113-5dd8aca12807");
shapeMark.OffsetInUnitAtShapeLine = new Position<double>(0.3d, 0.0d);
shapeMark.GradingPointKey = Key16.Parse("0");
shapeMark.OffsetInStitchesAtShapeLine = new Position<int>(1, 0);
shapeMark.Key = Key16.Parse("10001");
shapeMark.Alignment = ShapeSideAnchor.RightTop;
shapeMarkTable.AddOrSet(shapeMark);
// Repeats the piece 63 construction for piece 64. Only the fabric piece key, the 143xx grading
// points and origin 65471 differ. Any change to one piece's lines or marks should be made to the
// other as well.
ISingleShapeData singleShape64 = shapeData.CreateNewSingleShape(shapeSize);
singleShape64.CreateBaseShapeElement();
singleShape64.SetDimension(150, 190);
singleShape64.ShapeInputType = ShapeInputType.Grading;
singleShape64.FabricPieceKey = Key16.Parse("64");
IShapeElementData baseElement64 = singleShape64.BaseShapeElement;
baseElement64.GeometryMirrorType = MirrorKind.NotMirrored;
ShapeElementExtensions.AddShapeLineKey(baseElement64, new Key16(30100));
ShapeElementExtensions.AddShapeLineKey(baseElement64, new Key16(30300));
ShapeElementExtensions.AddShapeLineKey(baseElement64, new Key16(30500));
ShapeElementExtensions.AddShapeLineKey(baseElement64, new Key16(30700));
ShapeElementExtensions.AddShapeLineKey(baseElement64, new Key16(30200));
ShapeElementExtensions.AddShapeLineKey(baseElement64, new Key16(30400));
ShapeElementExtensions.AddShapeLineKey(baseElement64, new Key16(30600));
ShapeElementExtensions.AddShapeLineKey(baseElement64, new Key16(30800));
// Line entries here match piece 63's one for one, with grading points moved from 133xx to 143xx.
ITableRefShapeLine shapeLineTable64 = singleShape64.TableShapeLine;
shapeLine = shapeLineTable64.CreateItem();
shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
shapeLine.LineSteppingXInStitches = 72;
shapeLine.LineSteppingYInStitches = 0;
shapeLine.LineSizeXInStitches = 72;
shapeLine.LineSizeYInStitches = 0;
shapeLine.LineSizeXInCm = 24.0d;
shapeLine.LineSizeYInCm = 0.0d;
shapeLine.SteppingFactorHandKnitting = 0;
shapeLine.IsDynamicLineFunction = true;
// Anchored on 14301, the piece 64 counterpart of 13301, which is position-linked to origin 65471.
shapeLine.GradingPointKey = Key16.Parse("14301");
shapeLine.Key = Key16.Parse("30100");
shapeLine.FadeOut.Width = new ushort?(0);
shapeLine.FadeOut.FillingKnittingElementKeyOrId = new UnionKeKeyOrId?(UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000"));
shapeLine.StitchLengthBorderWidthFront = new ushort?(0);
shapeLine.StitchLengthBorderWidthRear = new ushort?(0);
shapeLine.StitchLengthBorderKeyFront = new Key16?(Key16.Empty);
shapeLine.StitchLengthBorderKeyRear = new Key16?(Key16.Empty);
shapeLineTable64.AddOrSet(shapeLine);
shapeLine = shapeLineTable64.CreateItem();
shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
shapeLine.LineSteppingXInStitches = 0;
shapeLine.LineSteppingYInStitches = 6;
shapeLine.LineSizeXInStitches = 0;
shapeLine.LineSizeYInStitches = 6;
shapeLine.LineSizeXInCm = 0.0d;
shapeLine.LineSizeYInCm = 2.0d;
shapeLine.SteppingFactorHandKnitting = 0;
shapeLine.IsDynamicLineFunction = true;
// Start line for piece 64, on 14303, the vertical reference point of fabric piece 64.
shapeLine.GradingPointKey = Key16.Parse("14303");
shapeLine.IsStartForMainLine = true;
shapeLine.Key = Key16.Parse("30300");
shapeLine.FadeOut.Width = new ushort?(0);
shapeLine.FadeOut.FillingKnittingElementKeyOrId = new UnionKeKeyOrId?(UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000"));
shapeLine.StitchLengthBorderWidthFront = new ushort?(0);
shapeLine.StitchLengthBorderWidthRear = new ushort?(0);
shapeLine.StitchLengthBorderKeyFront = new Key16?(Key16.Empty);
shapeLine.StitchLengthBorderKeyRear = new Key16?(Key16.Empty);
shapeLineTable64.AddOrSet(shapeLine);
shapeLine = shapeLineTable64.CreateItem();
shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
shapeLine.LineLocationForMainLine = LineLocation.RightHalf;
shapeLine.LineSteppingXInStitches = 72;
shapeLine.LineSteppingYInStitches = 0;
shapeLine.LineSizeXInStitches = 72;
shapeLine.LineSizeYInStitches = 0;
shapeLine.LineSizeXInCm = 24.0d;
shapeLine.LineSizeYInCm = 0.0d;
shapeLine.SteppingFactorHandKnitting = 0;
shapeLine.IsDynamicLineFunction = true;
shapeLine.GradingPointKey = Key16.Parse("14302");
shapeLine.Key = Key16.Parse("30200");
shapeLine.ItemColor = new DataColor("#ffffffa4");
shapeLine.FadeOut.Width = new ushort?(0);
shapeLine.FadeOut.FillingKnittingElementKeyOrId = new UnionKeKeyOrId?(UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000"));
shapeLine.StitchLengthBorderWidthFront = new ushort?(0);
shapeLine.StitchLengthBorderWidthRear = new ushort?(0);
shapeLine.StitchLengthBorderKeyFront = new Key16?(Key16.Empty);
shapeLine.StitchLengthBorderKeyRear = new Key16?(Key16.Empty);
shapeLineTable64.AddOrSet(shapeLine);
shapeLine = shapeLineTable64.CreateItem();
shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
shapeLine.LineLocationForMainLine = LineLocation.RightHalf;
shapeLine.LineSteppingXInStitches = 0;
shapeLine.LineSteppingYInStitches = 6;
shapeLine.LineSizeXInStitches = 0;
shapeLine.LineSizeYInStitches = 6;
shapeLine.LineSizeXInCm = 0.0d;
shapeLine.LineSizeYInCm = 2.0d;
shapeLine.SteppingFactorHandKnitting = 0;
shapeLine.IsDynamicLineFunction = true;
shapeLine.GradingPointKey = Key16.Parse("14304");
shapeLine.IsStartForMainLine = true;
shapeLine.Key = Key16.Parse("30400");
shapeLine.ItemColor = new DataColor("#ffffffa4");
shapeLine.FadeOut.Width = new ushort?(0);
shapeLine.FadeOut.FillingKnittingElementKeyOrId = new UnionKeKeyOrId?(UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000"));
shapeLine.StitchLengthBorderWidthFront = new ushort?(0);
shapeLine.StitchLengthBorderWidthRear = new ushort?(0);
shapeLine.StitchLengthBorderKeyFront = new Key16?(Key16.Empty);
shapeLine.StitchLengthBorderKeyRear = new Key16?(Key16.Empty);
shapeLineTable64.AddOrSet(shapeLine);
shapeLine = shapeLineTable64.CreateItem();
shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
shapeLine.LineSteppingXInStitches = 0;
shapeLine.LineSteppingYInStitches = 3;
shapeLine.LineSizeXInStitches = 0;
// On piece 64 this line is 3 stitches high, the same as the matching line on piece 63 for the
// same 1 cm.
shapeLine.LineSizeYInStitches = 3;
shapeLine.LineSizeXInCm = 0.0d;
shapeLine.LineSizeYInCm = 1.0d;
shapeLine.SteppingFactorHandKnitting = 0;
shapeLine.IsDynamicLineFunction = true;
shapeLine.GradingPointKey = Key16.Parse("14305");
shapeLine.Key = Key16.Parse("30500");
shapeLine.ItemColor = new DataColor("#ff4040e0");
shapeLine.FadeOut.Width = new ushort?(0);
shapeLine.FadeOut.FillingKnittingElementKeyOrId = new UnionKeKeyOrId?(UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000"));
shapeLine.StitchLengthBorderWidthFront = new ushort?(0);
shapeLine.StitchLengthBorderWidthRear = new ushort?(0);
shapeLine.StitchLengthBorderKeyFront = new Key16?(Key16.Empty);
shapeLine.StitchLengthBorderKeyRear = new Key16?(Key16.Empty);
shapeLineTable64.AddOrSet(shapeLine);
shapeLine = shapeLineTable64.CreateItem();
shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
shapeLine.LineLocationForMainLine = LineLocation.RightHalf;
shapeLine.LineSteppingXInStitches = 0;
shapeLine.LineSteppingYInStitches = 3;
shapeLine.LineSizeXInStitches = 0;
shapeLine.LineSizeYInStitches = 3;
shapeLine.LineSizeXInCm = 0.0d;
shapeLine.LineSizeYInCm = 1.0d;
shapeLine.SteppingFactorHandKnitting = 0;
shapeLine.IsDynamicLineFunction = true;
shapeLine.GradingPointKey = Key16.Parse("14306");
shapeLine.Key = Key16.Parse("30600");
shapeLine.ItemColor = new DataColor("#ff408080");
shapeLine.FadeOut.Width = new ushort?(0);
shapeLine.FadeOut.FillingKnittingElementKeyOrId = new UnionKeKeyOrId?(UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000"));
shapeLine.StitchLengthBorderWidthFront = new ushort?(0);
shapeLine.StitchLengthBorderWidthRear = new ushort?(0);
shapeLine.StitchLengthBorderKeyFront = new Key16?(Key16.Empty);
shapeLine.StitchLengthBorderKeyRear = new Key16?(Key16.Empty);
shapeLineTable64.AddOrSet(shapeLine);
shapeLine = shapeLineTable64.CreateItem();
shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
shapeLine.LineSteppingXInStitches = -72;
shapeLine.LineSteppingYInStitches = 0;
shapeLine.LineSizeXInStitches = -72;
shapeLine.LineSizeYInStitches = 0;
shapeLine.LineSizeXInCm = -24.0d;
shapeLine.LineSizeYInCm = 0.0d;
shapeLine.SteppingFactorHandKnitting = 0;
shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
shapeLine.GradingPointKey = Key16.Parse("14307");
// Refers to mark 10001 in piece 64's own mark table, which is filled below.
shapeLine.AddShapeMarkKey(new Key16(10001));
shapeLine.Key = Key16.Parse("30700");
shapeLine.ItemColor = new DataColor("#ffc04000");
shapeLine.FadeOut.Width = new ushort?(0);
shapeLine.FadeOut.FillingKnittingElementKeyOrId = new UnionKeKeyOrId?(UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000"));
shapeLine.StitchLengthBorderWidthFront = new ushort?(0);
shapeLine.StitchLengthBorderWidthRear = new ushort?(0);
shapeLine.StitchLengthBorderKeyFront = new Key16?(Key16.Empty);
shapeLine.StitchLengthBorderKeyRear = new Key16?(Key16.Empty);
shapeLineTable64.AddOrSet(shapeLine);
shapeLine = shapeLineTable64.CreateItem();
shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
shapeLine.LineLocationForMainLine = LineLocation.RightHalf;
shapeLine.LineSteppingXInStitches = -72;
shapeLine.LineSteppingYInStitches = 0;
shapeLine.LineSizeXInStitches = -72;
shapeLine.LineSizeYInStitches = 0;
shapeLine.LineSizeXInCm = -24.0d;
shapeLine.LineSizeYInCm = 0.0d;
shapeLine.SteppingFactorHandKnitting = 0;
shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
shapeLine.GradingPointKey = Key16.Parse("14308");
shapeLine.Key = Key16.Parse("30800");
shapeLine.ItemColor = new DataColor("#ff8c632b");
shapeLine.FadeOut.Width = new ushort?(0);
shapeLine.FadeOut.FillingKnittingElementKeyOrId = new UnionKeKeyOrId?(UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000"));
shapeLine.StitchLengthBorderWidthFront = new ushort?(0);
shapeLine.StitchLengthBorderWidthRear = new ushort?(0);
shapeLine.StitchLengthBorderKeyFront = new Key16?(Key16.Empty);
shapeLine.StitchLengthBorderKeyRear = new Key16?(Key16.Empty);
shapeLineTable64.AddOrSet(shapeLine);
// Switches to piece 64's mark table. Mark keys 1 and 10001 are reused there, as on piece 63.
shapeMarkTable = singleShape64.TableShapeMark;
shapeMark = shapeMarkTable.CreateItem();
// Mark 1 of piece 64 sits on origin 65471, not 65472.
shapeMark.GradingPointKey = Key16.Parse("65471");
shapeMark.MarkContentKind = MarkContentKind.KnittingElement;
shapeMark.OriginPointAllSizes = OriginKind.ShapeOrigin;
shapeMark.Key = new Key16(1);
shapeMarkTable.AddOrSet(shapeMark);
shapeMark = shapeMarkTable.CreateItem();
shapeMark.ShapeMarkKind = ShapeMarkKind.LineDependend;
shapeMark.PositionAtShapeLine = ShapeMarkLinePos.AtEndPosition;
// Uses the same knitting element, offsets and alignment as mark 10001 on piece 63, so both pieces
// place this mark identically.
shapeMark.KnittingElement = UnionKeKeyOrId.Parse("7818be39-6538-4128-8113-5dd8aca12807");
shapeMark.OffsetInUnitAtShapeLine = new Position<double>(0.3d, 0.0d);
shapeMark.GradingPointKey = Key16.Parse("0");
shapeMark.OffsetInStitchesAtShapeLine = new Position<int>(1, 0);
shapeMark.Key = Key16.Parse("10001");
shapeMark.Alignment = ShapeSideAnchor.RightTop;
shapeMarkTable.AddOrSet(shapeMark);
}
	}
}
