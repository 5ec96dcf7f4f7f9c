/*
 * Loads one fixed grading template into the shape collection it is given, and changes nothing but
 * that object. It first points the grading at a single size Guid, then fills the measurement,
 * formula, dimensioning, grading point and fabric piece tables, whose items refer to each other by
 * Key16 numbers. It then appends two formula keys to the MeasurementSequence metadata list and
 * finds or creates the shape size that carries the same Guid. The last part needs that size
 * object: existing single shapes for pieces 51 and 52 gain new lines, and new single shapes for
 * pieces 65 and 66 are built with their own lines and marks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;


namespace Phx.Components.Data.Templates
{
	/// <summary>
	/// Holds no fields, so every call works only on the collection passed to SetTemplateData and
	/// leaves no state behind in the setter itself. The Guid attribute gives the type a fixed
	/// identifier that stays the same if the class is renamed.
	/// </summary>
	[System.Runtime.InteropServices.Guid("723a4394-f28a-4ad5-a4c0-b7a7cbfa57ea")]
	public sealed class GksTemplateSetter135 : IGksTemplateSetter
	{
		/// <summary>
		/// Mutates shapeData in place and returns nothing. The steps run in a fixed order: table
		/// rows first, then metadata, then the size lookup, then the single shapes that hang off
		/// that size. A null shapeData, or a null Grading on it, throws at the first member access
		/// on the next line, before anything has been written.
		/// </summary>
		public void SetTemplateData(IShapeCollection shapeData)
		{
			// Every ShapeSizeId below and the size lookup further down use this same Guid. That is
			// what ties the selected size, the size-specific rows and the size whose single shapes
			// are edited to one another, so changing it means changing every copy in the method.
			shapeData.Grading.SelectedShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

// Measurement table: one entry is added here, keyed 5700. The formula for 18200 refers to it as
// [M5700], and the dimensioning row 5752 names it as its MeasurementKey.
var _2299b77ea25f409da3c43fb3617cd1fa = shapeData.Grading.TableMeasurement;
// The item is filled in completely before it is passed to AddOrSet, so the table receives it with
// its Key, its description and its size-specific row already set.
var _88ce4120447c4932b6a943cbf72d0d76 = _2299b77ea25f409da3c43fb3617cd1fa.CreateItem();
_88ce4120447c4932b6a943cbf72d0d76.IsPrintOut = true;
_88ce4120447c4932b6a943cbf72d0d76.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");	
// Key 5700 is the value the formula for 18200 names as [M5700] in its expression and passes as new
// Key16(5700) with the flag set to true in its reference list.
_88ce4120447c4932b6a943cbf72d0d76.Key = Key16.Parse("5700");
// Description receives a gid-prefixed reference string that the code passes on as is. The same
// line opens the size-specific row for this measurement: the row is created from its parent item,
// filled, and then attached back to that item with AddSizeSpecificMeasurementOrFormulaData.
_88ce4120447c4932b6a943cbf72d0d76.Description = "gid:{27c87e65-03f1-45f2-a909-0c2ca49123a0}";var _7af187c57f4e40d699c56f9afd9fa6cd = _88ce4120447c4932b6a943cbf72d0d76.CreateSizeSpecificMeasurementOrFormulaData();
_7af187c57f4e40d699c56f9afd9fa6cd.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
// The single measurement row in this method carries a real length, 7 cm, for the template size,
// while all three formula rows below carry -1 instead. With this value the formula for 18200 turns
// Pow([M5700],2) into 7 * 7 = 49.
_7af187c57f4e40d699c56f9afd9fa6cd.LengthInCm = 7;
_88ce4120447c4932b6a943cbf72d0d76.AddSizeSpecificMeasurementOrFormulaData(_7af187c57f4e40d699c56f9afd9fa6cd);
// The measurement is stored, and the formula table is fetched on the same line. That table gets
// three entries, 16500, 18200 and 18300. 16500 is added before the two formulas it combines, so
// nothing in this method depends on a formula being stored after the ones it uses.
_2299b77ea25f409da3c43fb3617cd1fa.AddOrSet(_88ce4120447c4932b6a943cbf72d0d76);var _dc74c154ded44f16a19c9981341d17f4 = shapeData.Grading.TableFormula;
var _52c3f76bd3fa45bfbec38021c771e5e1 = _dc74c154ded44f16a19c9981341d17f4.CreateItem();
// Adds up twice each of the formulas 18200 and 18300. Worked example: if 18200 comes out at 16 and
// 18300 at 23, this gives 16 * 2 + 23 * 2 = 78.
_52c3f76bd3fa45bfbec38021c771e5e1.FormulaExpression = "[F18200]*2+[F18300]*2";
// One reference for each bracketed term, in the order the terms appear in the expression. In every
// reference list in this method the first argument is false for [F...] terms and true for [M...]
// terms, so both entries here are false.
_52c3f76bd3fa45bfbec38021c771e5e1.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[] { new UsedMeasurementOrFormulaReference(false, new Key16(18200)), new UsedMeasurementOrFormulaReference(false, new Key16(18300)) };
_52c3f76bd3fa45bfbec38021c771e5e1.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");	
// 16500 is the key that dimensioning row 16565 names as its FormulaKey, which is how this sum
// reaches fabric piece 65.
_52c3f76bd3fa45bfbec38021c771e5e1.Key = Key16.Parse("16500");
_52c3f76bd3fa45bfbec38021c771e5e1.Description = "gid:{23b25722-92bb-448f-9078-2a7b43669c98}";var _9e35c9f2c9b644349a6cbe493b0f4516 = _52c3f76bd3fa45bfbec38021c771e5e1.CreateSizeSpecificMeasurementOrFormulaData();
_9e35c9f2c9b644349a6cbe493b0f4516.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
// Each formula row gets -1 for the template size, where the measurement row got 7. The value is
// assigned explicitly on all three formulas rather than left to whatever CreateItem starts them
// with.
_9e35c9f2c9b644349a6cbe493b0f4516.LengthInCm = -1;
_52c3f76bd3fa45bfbec38021c771e5e1.AddSizeSpecificMeasurementOrFormulaData(_9e35c9f2c9b644349a6cbe493b0f4516);
_dc74c154ded44f16a19c9981341d17f4.AddOrSet(_52c3f76bd3fa45bfbec38021c771e5e1);
// Formula 18200 is one of the two terms of 16500, the FormulaKey of dimensioning row 18265, and
// the first key appended to MeasurementSequence further down.
var _b9b4cac10d2543b88cec4f11abde71fa = _dc74c154ded44f16a19c9981341d17f4.CreateItem();
// Worked example with M5700 = 7 from the measurement row and sample values M5600 = 40, F16400 =
// 20, M7800 = 10: (40 - 20) / 2 = 10, Sqrt(7 * 7 + 10 * 10) = Sqrt(149), about 12.21. Adding 20 /
// 2 = 10 gives 22.21, and subtracting 10 / 2 = 5 gives 17.21 before the [P0.3] term is applied.
_b9b4cac10d2543b88cec4f11abde71fa.FormulaExpression = "Sqrt(Pow([M5700],2)+Pow(([M5600]-[F16400])/2,2))+[F16400]/2-[M7800]/2-[P0.3]";
// The list follows the expression term by term. F16400 occurs twice and so is listed twice, while
// [P0.3] carries its number inline and gets no entry. Keeping this one-entry-per-reference pattern
// means that adding or removing a term also adds or removes the matching entry at the same
// position here.
_b9b4cac10d2543b88cec4f11abde71fa.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[] { new UsedMeasurementOrFormulaReference(true, new Key16(5700)), new UsedMeasurementOrFormulaReference(true, new Key16(5600)), new UsedMeasurementOrFormulaReference(false, new Key16(16400)), new UsedMeasurementOrFormulaReference(false, new Key16(16400)), new UsedMeasurementOrFormulaReference(true, new Key16(7800)) };
_b9b4cac10d2543b88cec4f11abde71fa.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");	
// 18200 is also the FormulaKey of dimensioning row 18265 on piece 65, so it is used both inside
// 16500 and on its own.
_b9b4cac10d2543b88cec4f11abde71fa.Key = Key16.Parse("18200");
_b9b4cac10d2543b88cec4f11abde71fa.Description = "gid:{b319a93d-f588-4c7e-932c-182abff9b6cf}";var _bda87f41ad8d4b36b9bf2a60a575b1ee = _b9b4cac10d2543b88cec4f11abde71fa.CreateSizeSpecificMeasurementOrFormulaData();
_bda87f41ad8d4b36b9bf2a60a575b1ee.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
_bda87f41ad8d4b36b9bf2a60a575b1ee.LengthInCm = -1;
_b9b4cac10d2543b88cec4f11abde71fa.AddSizeSpecificMeasurementOrFormulaData(_bda87f41ad8d4b36b9bf2a60a575b1ee);
_dc74c154ded44f16a19c9981341d17f4.AddOrSet(_b9b4cac10d2543b88cec4f11abde71fa);
var _38ed38d051cb4ab0a349b498d84f5110 = _dc74c154ded44f16a19c9981341d17f4.CreateItem();
// Formula 18300 has the same shape as 18200, with M5800 and F16800 in place of M5700 and F16400
// and no [M7800] term. Worked example with M5800 = 8, M5600 = 40, F16800 = 24: (40 - 24) / 2 = 8,
// Sqrt(64 + 64), about 11.31, plus 24 / 2 = 12 gives 23.31 before [P0.2] is applied.
_38ed38d051cb4ab0a349b498d84f5110.FormulaExpression = "Sqrt(Pow([M5800],2)+Pow(([M5600]-[F16800])/2,2))+[F16800]/2-[P0.2]";
// Four entries for the four bracketed references: M5800, M5600, and F16800 twice, in the order
// they appear in the expression.
_38ed38d051cb4ab0a349b498d84f5110.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[] { new UsedMeasurementOrFormulaReference(true, new Key16(5800)), new UsedMeasurementOrFormulaReference(true, new Key16(5600)), new UsedMeasurementOrFormulaReference(false, new Key16(16800)), new UsedMeasurementOrFormulaReference(false, new Key16(16800)) };
_38ed38d051cb4ab0a349b498d84f5110.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");	
// 18300 is appended to MeasurementSequence right after 18200, so the two formulas combined by
// 16500 are also the two keys listed there.
_38ed38d051cb4ab0a349b498d84f5110.Key = Key16.Parse("18300");
_38ed38d051cb4ab0a349b498d84f5110.Description = "gid:{0c75f80a-b397-4da8-998d-f74b41b9a9c0}";var _780df6ae88d94ad14e77f7142e0d912 = _38ed38d051cb4ab0a349b498d84f5110.CreateSizeSpecificMeasurementOrFormulaData();
_780df6ae88d94ad14e77f7142e0d912.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
_780df6ae88d94ad14e77f7142e0d912.LengthInCm = -1;
_38ed38d051cb4ab0a349b498d84f5110.AddSizeSpecificMeasurementOrFormulaData(_780df6ae88d94ad14e77f7142e0d912);
_dc74c154ded44f16a19c9981341d17f4.AddOrSet(_38ed38d051cb4ab0a349b498d84f5110);

// Dimensioning table: each row ties either a measurement (MeasurementKey) or a formula
// (FormulaKey) to one fabric piece and to one or more pairs of grading points. In every row here
// the Key is the referenced key with its last two digits replaced by the fabric piece key. For
// example, measurement 5600 on piece 52 gives 5652 and formula 18200 on piece 65 gives 18265, so
// each key and piece combination gets its own row Key.
var _6b240cd0ed7c43b984b4db6706f7e44f = shapeData.Grading.TableDimensioning;
// Row 5652 covers measurement 5600 on piece 52. It is horizontal and has one size-specific
// correction and one pair of grading points.
var _8ae62008dcf14045951309f9362d3a80 = _6b240cd0ed7c43b984b4db6706f7e44f.CreateItem();
// The horizontal rows set IsHorizontal to true explicitly. The rows that never assign it (5752,
// 5851, 7665, 6265, 7752, 7866) keep whatever value CreateItem gives them.
_8ae62008dcf14045951309f9362d3a80.IsHorizontal = true;
_8ae62008dcf14045951309f9362d3a80.FabricPieceKey = Key16.Parse("52");
_8ae62008dcf14045951309f9362d3a80.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");	
_8ae62008dcf14045951309f9362d3a80.Key = Key16.Parse("5652");
// MeasurementKey names the measurement this row dimensions. The rows built on a formula set
// FormulaKey instead, and no row here sets both. The same line opens the row's size-specific data,
// which is keyed to the template size by its ShapeSizeId.
_8ae62008dcf14045951309f9362d3a80.MeasurementKey = Key16.Parse("5600");var _11d5ac450ea740dd886fd34a12ffc3f4 = _8ae62008dcf14045951309f9362d3a80.CreateSizeSpecificDimensioningData();
_11d5ac450ea740dd886fd34a12ffc3f4.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
// The correction is given in both centimetres and stitches, -2 cm and -6 stitches here. Nothing in
// this method derives one from the other, so changing one value leaves the other as written.
_11d5ac450ea740dd886fd34a12ffc3f4.CorrectionInCm = -2;
_11d5ac450ea740dd886fd34a12ffc3f4.CorrectionInStitches = -6;
// AddSizeSpecificDimensioningData attaches the correction row to its parent. The concrete data
// created on the same line names the two grading points the dimension runs between and is attached
// the same way.
_8ae62008dcf14045951309f9362d3a80.AddSizeSpecificDimensioningData(_11d5ac450ea740dd886fd34a12ffc3f4);var _1d95399a8cf5449b9145b436c7d22569 = _8ae62008dcf14045951309f9362d3a80.CreateConcreteDimensioningData();
_1d95399a8cf5449b9145b436c7d22569.StartGradingPointKey = Key16.Parse("2389");
_1d95399a8cf5449b9145b436c7d22569.EndGradingPointKey = Key16.Parse("2390");
// Factor is 1 in every concrete entry in this method, and only Offset varies: 8 here, with values
// from -20 up to 20 in the other rows.
_1d95399a8cf5449b9145b436c7d22569.Factor = 1;
_1d95399a8cf5449b9145b436c7d22569.Offset = 8;
_8ae62008dcf14045951309f9362d3a80.AddConcreteDimensioningData(_1d95399a8cf5449b9145b436c7d22569);
_6b240cd0ed7c43b984b4db6706f7e44f.AddOrSet(_8ae62008dcf14045951309f9362d3a80);
// Row 5651 repeats 5652 for piece 51, with the same measurement 5600, the same corrections and the
// same offset, but on piece 51's mirror pair 1389/1390. Piece 51's grading points use keys in the
// 13xx range and piece 52's the 23xx range throughout the method.
var _038965303d2c4c9e847b7ce6ba745b81 = _6b240cd0ed7c43b984b4db6706f7e44f.CreateItem();
_038965303d2c4c9e847b7ce6ba745b81.IsHorizontal = true;
_038965303d2c4c9e847b7ce6ba745b81.FabricPieceKey = Key16.Parse("51");
_038965303d2c4c9e847b7ce6ba745b81.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");	
_038965303d2c4c9e847b7ce6ba745b81.Key = Key16.Parse("5651");
_038965303d2c4c9e847b7ce6ba745b81.MeasurementKey = Key16.Parse("5600");var _21b4ddfe69cb46d6ba0cab75db4ce135 = _038965303d2c4c9e847b7ce6ba745b81.CreateSizeSpecificDimensioningData();
_21b4ddfe69cb46d6ba0cab75db4ce135.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
_21b4ddfe69cb46d6ba0cab75db4ce135.CorrectionInCm = -2;
_21b4ddfe69cb46d6ba0cab75db4ce135.CorrectionInStitches = -6;
_038965303d2c4c9e847b7ce6ba745b81.AddSizeSpecificDimensioningData(_21b4ddfe69cb46d6ba0cab75db4ce135);var _f041785752d6453598b4a3278dbf8cd4 = _038965303d2c4c9e847b7ce6ba745b81.CreateConcreteDimensioningData();
_f041785752d6453598b4a3278dbf8cd4.StartGradingPointKey = Key16.Parse("1389");
_f041785752d6453598b4a3278dbf8cd4.EndGradingPointKey = Key16.Parse("1390");
_f041785752d6453598b4a3278dbf8cd4.Factor = 1;
_f041785752d6453598b4a3278dbf8cd4.Offset = 8;
_038965303d2c4c9e847b7ce6ba745b81.AddConcreteDimensioningData(_f041785752d6453598b4a3278dbf8cd4);
_6b240cd0ed7c43b984b4db6706f7e44f.AddOrSet(_038965303d2c4c9e847b7ce6ba745b81);
// Row 16452 dimensions formula 16400 on piece 52 through FormulaKey. Its size-specific row gets
// only the size Guid and no correction values.
var _c2ccb312a4e941d2bc87b580f962fbd3 = _6b240cd0ed7c43b984b4db6706f7e44f.CreateItem();
_c2ccb312a4e941d2bc87b580f962fbd3.IsHorizontal = true;
_c2ccb312a4e941d2bc87b580f962fbd3.FabricPieceKey = Key16.Parse("52");
_c2ccb312a4e941d2bc87b580f962fbd3.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");	
_c2ccb312a4e941d2bc87b580f962fbd3.Key = Key16.Parse("16452");
_c2ccb312a4e941d2bc87b580f962fbd3.FormulaKey = Key16.Parse("16400");var _c0938100180c468fbb9849ebc4923eb6 = _c2ccb312a4e941d2bc87b580f962fbd3.CreateSizeSpecificDimensioningData();
_c0938100180c468fbb9849ebc4923eb6.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
_c2ccb312a4e941d2bc87b580f962fbd3.AddSizeSpecificDimensioningData(_c0938100180c468fbb9849ebc4923eb6);var _d4c96d22b934418a8e2a970893d8c1e0 = _c2ccb312a4e941d2bc87b580f962fbd3.CreateConcreteDimensioningData();
_d4c96d22b934418a8e2a970893d8c1e0.StartGradingPointKey = Key16.Parse("2387");
_d4c96d22b934418a8e2a970893d8c1e0.EndGradingPointKey = Key16.Parse("2388");
_d4c96d22b934418a8e2a970893d8c1e0.Factor = 1;
_d4c96d22b934418a8e2a970893d8c1e0.Offset = 11;
_c2ccb312a4e941d2bc87b580f962fbd3.AddConcreteDimensioningData(_d4c96d22b934418a8e2a970893d8c1e0);
_6b240cd0ed7c43b984b4db6706f7e44f.AddOrSet(_c2ccb312a4e941d2bc87b580f962fbd3);
// Row 7852 covers measurement 7800 on piece 52 and carries two concrete entries, each created from
// the row and added separately with AddConcreteDimensioningData. Its size-specific row has no
// corrections.
var _7549bfb03a2545b3b6d94a90cb728ce1 = _6b240cd0ed7c43b984b4db6706f7e44f.CreateItem();
_7549bfb03a2545b3b6d94a90cb728ce1.IsHorizontal = true;
_7549bfb03a2545b3b6d94a90cb728ce1.FabricPieceKey = Key16.Parse("52");
_7549bfb03a2545b3b6d94a90cb728ce1.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");	
_7549bfb03a2545b3b6d94a90cb728ce1.Key = Key16.Parse("7852");
_7549bfb03a2545b3b6d94a90cb728ce1.MeasurementKey = Key16.Parse("7800");var _290e140c945f428d8d73b8e5cbac6205 = _7549bfb03a2545b3b6d94a90cb728ce1.CreateSizeSpecificDimensioningData();
_290e140c945f428d8d73b8e5cbac6205.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
_7549bfb03a2545b3b6d94a90cb728ce1.AddSizeSpecificDimensioningData(_290e140c945f428d8d73b8e5cbac6205);var _a0e55770e01f4b97a902814648fd341f = _7549bfb03a2545b3b6d94a90cb728ce1.CreateConcreteDimensioningData();
_a0e55770e01f4b97a902814648fd341f.StartGradingPointKey = Key16.Parse("2385");
_a0e55770e01f4b97a902814648fd341f.EndGradingPointKey = Key16.Parse("2386");
_a0e55770e01f4b97a902814648fd341f.Factor = 1;
// The offset differs for each pair: -20 for 2385/2386 here and -10 for 2383/2384 in the entry
// added next.
_a0e55770e01f4b97a902814648fd341f.Offset = -20;
_7549bfb03a2545b3b6d94a90cb728ce1.AddConcreteDimensioningData(_a0e55770e01f4b97a902814648fd341f);var _bab33b4859ff49a7a9c7a6b95bf05ebd = _7549bfb03a2545b3b6d94a90cb728ce1.CreateConcreteDimensioningData();
_bab33b4859ff49a7a9c7a6b95bf05ebd.StartGradingPointKey = Key16.Parse("2383");
_bab33b4859ff49a7a9c7a6b95bf05ebd.EndGradingPointKey = Key16.Parse("2384");
_bab33b4859ff49a7a9c7a6b95bf05ebd.Factor = 1;
_bab33b4859ff49a7a9c7a6b95bf05ebd.Offset = -10;
_7549bfb03a2545b3b6d94a90cb728ce1.AddConcreteDimensioningData(_bab33b4859ff49a7a9c7a6b95bf05ebd);
_6b240cd0ed7c43b984b4db6706f7e44f.AddOrSet(_7549bfb03a2545b3b6d94a90cb728ce1);
// Row 16851 dimensions formula 16800 on piece 51, with a correction of -1 cm and -3 stitches.
var _8ad072288b9f47a1bcbaed2cbbad1d05 = _6b240cd0ed7c43b984b4db6706f7e44f.CreateItem();
_8ad072288b9f47a1bcbaed2cbbad1d05.IsHorizontal = true;
_8ad072288b9f47a1bcbaed2cbbad1d05.FabricPieceKey = Key16.Parse("51");
_8ad072288b9f47a1bcbaed2cbbad1d05.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");	
_8ad072288b9f47a1bcbaed2cbbad1d05.Key = Key16.Parse("16851");
_8ad072288b9f47a1bcbaed2cbbad1d05.FormulaKey = Key16.Parse("16800");var _d9c6c9071f7748e79acd8ff9e0597686 = _8ad072288b9f47a1bcbaed2cbbad1d05.CreateSizeSpecificDimensioningData();
_d9c6c9071f7748e79acd8ff9e0597686.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
_d9c6c9071f7748e79acd8ff9e0597686.CorrectionInCm = -1;
_d9c6c9071f7748e79acd8ff9e0597686.CorrectionInStitches = -3;
_8ad072288b9f47a1bcbaed2cbbad1d05.AddSizeSpecificDimensioningData(_d9c6c9071f7748e79acd8ff9e0597686);var _7b487918a96b47159544df2d1b38a71b = _8ad072288b9f47a1bcbaed2cbbad1d05.CreateConcreteDimensioningData();
_7b487918a96b47159544df2d1b38a71b.StartGradingPointKey = Key16.Parse("1383");
_7b487918a96b47159544df2d1b38a71b.EndGradingPointKey = Key16.Parse("1384");
_7b487918a96b47159544df2d1b38a71b.Factor = 1;
_7b487918a96b47159544df2d1b38a71b.Offset = 5;
_8ad072288b9f47a1bcbaed2cbbad1d05.AddConcreteDimensioningData(_7b487918a96b47159544df2d1b38a71b);
_6b240cd0ed7c43b984b4db6706f7e44f.AddOrSet(_8ad072288b9f47a1bcbaed2cbbad1d05);
// Row 5752 covers measurement 5700 on piece 52, the key of the measurement row at the top, and
// does not set IsHorizontal. Both of its concrete entries start at 2362 and end at different
// points, 2386 and 2388, with the same offset of 20.
var _137d0dfb72374b998463970996de8636 = _6b240cd0ed7c43b984b4db6706f7e44f.CreateItem();
_137d0dfb72374b998463970996de8636.FabricPieceKey = Key16.Parse("52");
_137d0dfb72374b998463970996de8636.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");	
_137d0dfb72374b998463970996de8636.Key = Key16.Parse("5752");
_137d0dfb72374b998463970996de8636.MeasurementKey = Key16.Parse("5700");var _7fe46c4b2f7f41a9a4b1b4f2c1d44761 = _137d0dfb72374b998463970996de8636.CreateSizeSpecificDimensioningData();
_7fe46c4b2f7f41a9a4b1b4f2c1d44761.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
_137d0dfb72374b998463970996de8636.AddSizeSpecificDimensioningData(_7fe46c4b2f7f41a9a4b1b4f2c1d44761);var _afb435437a484fa19e405fbf71f03804 = _137d0dfb72374b998463970996de8636.CreateConcreteDimensioningData();
_afb435437a484fa19e405fbf71f03804.StartGradingPointKey = Key16.Parse("2362");
_afb435437a484fa19e405fbf71f03804.EndGradingPointKey = Key16.Parse("2386");
_afb435437a484fa19e405fbf71f03804.Factor = 1;
_afb435437a484fa19e405fbf71f03804.Offset = 20;
_137d0dfb72374b998463970996de8636.AddConcreteDimensioningData(_afb435437a484fa19e405fbf71f03804);var _c1824989cccd4a27bee6e61b3ad3e357 = _137d0dfb72374b998463970996de8636.CreateConcreteDimensioningData();
_c1824989cccd4a27bee6e61b3ad3e357.StartGradingPointKey = Key16.Parse("2362");
_c1824989cccd4a27bee6e61b3ad3e357.EndGradingPointKey = Key16.Parse("2388");
_c1824989cccd4a27bee6e61b3ad3e357.Factor = 1;
_c1824989cccd4a27bee6e61b3ad3e357.Offset = 20;
_137d0dfb72374b998463970996de8636.AddConcreteDimensioningData(_c1824989cccd4a27bee6e61b3ad3e357);
_6b240cd0ed7c43b984b4db6706f7e44f.AddOrSet(_137d0dfb72374b998463970996de8636);
// Row 5851 covers measurement 5800 on piece 51. Its cm correction is fractional, -0.5, next to -2
// stitches, and its two concrete entries share the start point 1362 and the offset 17.
var _8041cb8556064c7f9e9f0e9ed1f72a2a = _6b240cd0ed7c43b984b4db6706f7e44f.CreateItem();
_8041cb8556064c7f9e9f0e9ed1f72a2a.FabricPieceKey = Key16.Parse("51");
_8041cb8556064c7f9e9f0e9ed1f72a2a.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");	
_8041cb8556064c7f9e9f0e9ed1f72a2a.Key = Key16.Parse("5851");
_8041cb8556064c7f9e9f0e9ed1f72a2a.MeasurementKey = Key16.Parse("5800");var _db7f5028cf904e0b9c84b5cf9cb25fc8 = _8041cb8556064c7f9e9f0e9ed1f72a2a.CreateSizeSpecificDimensioningData();
_db7f5028cf904e0b9c84b5cf9cb25fc8.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
_db7f5028cf904e0b9c84b5cf9cb25fc8.CorrectionInCm = -0.5000000000000000;
_db7f5028cf904e0b9c84b5cf9cb25fc8.CorrectionInStitches = -2;
_8041cb8556064c7f9e9f0e9ed1f72a2a.AddSizeSpecificDimensioningData(_db7f5028cf904e0b9c84b5cf9cb25fc8);var _365316ee3cec470fb0cf48b5492e3f69 = _8041cb8556064c7f9e9f0e9ed1f72a2a.CreateConcreteDimensioningData();
_365316ee3cec470fb0cf48b5492e3f69.StartGradingPointKey = Key16.Parse("1362");
_365316ee3cec470fb0cf48b5492e3f69.EndGradingPointKey = Key16.Parse("1382");
_365316ee3cec470fb0cf48b5492e3f69.Factor = 1;
_365316ee3cec470fb0cf48b5492e3f69.Offset = 17;
_8041cb8556064c7f9e9f0e9ed1f72a2a.AddConcreteDimensioningData(_365316ee3cec470fb0cf48b5492e3f69);var _a836b3da20a1467189c705bd06537ed4 = _8041cb8556064c7f9e9f0e9ed1f72a2a.CreateConcreteDimensioningData();
_a836b3da20a1467189c705bd06537ed4.StartGradingPointKey = Key16.Parse("1362");
_a836b3da20a1467189c705bd06537ed4.EndGradingPointKey = Key16.Parse("1384");
_a836b3da20a1467189c705bd06537ed4.Factor = 1;
_a836b3da20a1467189c705bd06537ed4.Offset = 17;
_8041cb8556064c7f9e9f0e9ed1f72a2a.AddConcreteDimensioningData(_a836b3da20a1467189c705bd06537ed4);
_6b240cd0ed7c43b984b4db6706f7e44f.AddOrSet(_8041cb8556064c7f9e9f0e9ed1f72a2a);
var _16710b368f4f4da1a09b1234d81224e2 = _6b240cd0ed7c43b984b4db6706f7e44f.CreateItem();
_16710b368f4f4da1a09b1234d81224e2.IsHorizontal = true;
_16710b368f4f4da1a09b1234d81224e2.FabricPieceKey = Key16.Parse("65");
_16710b368f4f4da1a09b1234d81224e2.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");	
_16710b368f4f4da1a09b1234d81224e2.Key = Key16.Parse("18265");
_16710b368f4f4da1a09b1234d81224e2.FormulaKey = Key16.Parse("18200");var _722626f806b3446c8bb9364efd7edfe8 = _16710b368f4f4da1a09b1234d81224e2.CreateSizeSpecificDimensioningData();
_722626f806b3446c8bb9364efd7edfe8.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
_16710b368f4f4da1a09b1234d81224e2.AddSizeSpecificDimensioningData(_722626f806b3446c8bb9364efd7edfe8);var _c08d7d43a028496d843da287434750b3 = _16710b368f4f4da1a09b1234d81224e2.CreateConcreteDimensioningData();
_c08d7d43a028496d843da287434750b3.StartGradingPointKey = Key16.Parse("15305");
_c08d7d43a028496d843da287434750b3.EndGradingPointKey = Key16.Parse("15307");
_c08d7d43a028496d843da287434750b3.Factor = 1;
_c08d7d43a028496d843da287434750b3.Offset = 1.5000000000000000;
_16710b368f4f4da1a09b1234d81224e2.AddConcreteDimensioningData(_c08d7d43a028496d843da287434750b3);var _9baff132e0f340ffb46dc27d81faf43d = _16710b368f4f4da1a09b1234d81224e2.CreateConcreteDimensioningData();
_9baff132e0f340ffb46dc27d81faf43d.StartGradingPointKey = Key16.Parse("15306");
_9baff132e0f340ffb46dc27d81faf43d.EndGradingPointKey = Key16.Parse("15308");
_9baff132e0f340ffb46dc27d81faf43d.Factor = 1;
_9baff132e0f340ffb46dc27d81faf43d.Offset = 1.5000000000000000;
_16710b368f4f4da1a09b1234d81224e2.AddConcreteDimensioningData(_9baff132e0f340ffb46dc27d81faf43d);
_6b240cd0ed7c43b984b4db6706f7e44f.AddOrSet(_16710b368f4f4da1a09b1234d81224e2);
// Row 7665 covers measurement 7600 on piece 65, with a single entry running from 15306 to 15304 at
// offset 5.
var _f11aec5b2ef4489e859230cd5ea15f20 = _6b240cd0ed7c43b984b4db6706f7e44f.CreateItem();
_f11aec5b2ef4489e859230cd5ea15f20.FabricPieceKey = Key16.Parse("65");
_f11aec5b2ef4489e859230cd5ea15f20.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");	
_f11aec5b2ef4489e859230cd5ea15f20.Key = Key16.Parse("7665");
_f11aec5b2ef4489e859230cd5ea15f20.MeasurementKey = Key16.Parse("7600");var _334bb19cc8ef460ca3e80ad50d2ea48f = _f11aec5b2ef4489e859230cd5ea15f20.CreateSizeSpecificDimensioningData();
_334bb19cc8ef460ca3e80ad50d2ea48f.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
_f11aec5b2ef4489e859230cd5ea15f20.AddSizeSpecificDimensioningData(_334bb19cc8ef460ca3e80ad50d2ea48f);var _acaef6bb68e740f39ba62d5146fca2d7 = _f11aec5b2ef4489e859230cd5ea15f20.CreateConcreteDimensioningData();
_acaef6bb68e740f39ba62d5146fca2d7.StartGradingPointKey = Key16.Parse("15306");
_acaef6bb68e740f39ba62d5146fca2d7.EndGradingPointKey = Key16.Parse("15304");
_acaef6bb68e740f39ba62d5146fca2d7.Factor = 1;
_acaef6bb68e740f39ba62d5146fca2d7.Offset = 5;
_f11aec5b2ef4489e859230cd5ea15f20.AddConcreteDimensioningData(_acaef6bb68e740f39ba62d5146fca2d7);
_6b240cd0ed7c43b984b4db6706f7e44f.AddOrSet(_f11aec5b2ef4489e859230cd5ea15f20);
// Row 16565 puts the sum formula 16500 on piece 65 across three mirror pairs, 15301/15302,
// 15303/15304 and 15305/15306. Each pair has its own offset, -4, 6 and 10, and all three entries
// are attached to the same row.
var _35712352c8cd49ba846d5fee52c63511 = _6b240cd0ed7c43b984b4db6706f7e44f.CreateItem();
_35712352c8cd49ba846d5fee52c63511.IsHorizontal = true;
_35712352c8cd49ba846d5fee52c63511.FabricPieceKey = Key16.Parse("65");
_35712352c8cd49ba846d5fee52c63511.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");	
_35712352c8cd49ba846d5fee52c63511.Key = Key16.Parse("16565");
_35712352c8cd49ba846d5fee52c63511.FormulaKey = Key16.Parse("16500");var _905e6c40471c47b7977525711b48ad74 = _35712352c8cd49ba846d5fee52c63511.CreateSizeSpecificDimensioningData();
_905e6c40471c47b7977525711b48ad74.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
_35712352c8cd49ba846d5fee52c63511.AddSizeSpecificDimensioningData(_905e6c40471c47b7977525711b48ad74);var _275373f718c445b8b9127a32a90f64d6 = _35712352c8cd49ba846d5fee52c63511.CreateConcreteDimensioningData();
_275373f718c445b8b9127a32a90f64d6.StartGradingPointKey = Key16.Parse("15301");
_275373f718c445b8b9127a32a90f64d6.EndGradingPointKey = Key16.Parse("15302");
_275373f718c445b8b9127a32a90f64d6.Factor = 1;
_275373f718c445b8b9127a32a90f64d6.Offset = -4;
_35712352c8cd49ba846d5fee52c63511.AddConcreteDimensioningData(_275373f718c445b8b9127a32a90f64d6);var _dd77337c6f3043b8bbaed690fc2613d0 = _35712352c8cd49ba846d5fee52c63511.CreateConcreteDimensioningData();
_dd77337c6f3043b8bbaed690fc2613d0.StartGradingPointKey = Key16.Parse("15303");
_dd77337c6f3043b8bbaed690fc2613d0.EndGradingPointKey = Key16.Parse("15304");
_dd77337c6f3043b8bbaed690fc2613d0.Factor = 1;
_dd77337c6f3043b8bbaed690fc2613d0.Offset = 6;
_35712352c8cd49ba846d5fee52c63511.AddConcreteDimensioningData(_dd77337c6f3043b8bbaed690fc2613d0);var _2c24452a795747f3a22b56088d71604a = _35712352c8cd49ba846d5fee52c63511.CreateConcreteDimensioningData();
_2c24452a795747f3a22b56088d71604a.StartGradingPointKey = Key16.Parse("15305");
_2c24452a795747f3a22b56088d71604a.EndGradingPointKey = Key16.Parse("15306");
_2c24452a795747f3a22b56088d71604a.Factor = 1;
_2c24452a795747f3a22b56088d71604a.Offset = 10;
_35712352c8cd49ba846d5fee52c63511.AddConcreteDimensioningData(_2c24452a795747f3a22b56088d71604a);
_6b240cd0ed7c43b984b4db6706f7e44f.AddOrSet(_35712352c8cd49ba846d5fee52c63511);
// Row 6265 covers measurement 6200 on piece 65. Its three entries all start at 15301 and end at
// 15305, 15307 and 15308, each with offset -4.
var _f7ee194bad624135a383100c471f0c1c = _6b240cd0ed7c43b984b4db6706f7e44f.CreateItem();
_f7ee194bad624135a383100c471f0c1c.FabricPieceKey = Key16.Parse("65");
_f7ee194bad624135a383100c471f0c1c.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");	
_f7ee194bad624135a383100c471f0c1c.Key = Key16.Parse("6265");
_f7ee194bad624135a383100c471f0c1c.MeasurementKey = Key16.Parse("6200");var _27dc8c7d39ae4f68a05ca78c8bbc6b58 = _f7ee194bad624135a383100c471f0c1c.CreateSizeSpecificDimensioningData();
_27dc8c7d39ae4f68a05ca78c8bbc6b58.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
_f7ee194bad624135a383100c471f0c1c.AddSizeSpecificDimensioningData(_27dc8c7d39ae4f68a05ca78c8bbc6b58);var _cfb20a9562684de9bf6d7ef07ec13d60 = _f7ee194bad624135a383100c471f0c1c.CreateConcreteDimensioningData();
_cfb20a9562684de9bf6d7ef07ec13d60.StartGradingPointKey = Key16.Parse("15301");
_cfb20a9562684de9bf6d7ef07ec13d60.EndGradingPointKey = Key16.Parse("15305");
_cfb20a9562684de9bf6d7ef07ec13d60.Factor = 1;
_cfb20a9562684de9bf6d7ef07ec13d60.Offset = -4;
_f7ee194bad624135a383100c471f0c1c.AddConcreteDimensioningData(_cfb20a9562684de9bf6d7ef07ec13d60);var _9a0f114b87d84904aeea176af11cde1c = _f7ee194bad624135a383100c471f0c1c.CreateConcreteDimensioningData();
_9a0f114b87d84904aeea176af11cde1c.StartGradingPointKey = Key16.Parse("15301");
_9a0f114b87d84904aeea176af11cde1c.EndGradingPointKey = Key16.Parse("15307");
_9a0f114b87d84904aeea176af11cde1c.Factor = 1;
_9a0f114b87d84904aeea176af11cde1c.Offset = -4;
_f7ee194bad624135a383100c471f0c1c.AddConcreteDimensioningData(_9a0f114b87d84904aeea176af11cde1c);var _0ec8b9c7616e40b796d37ea419db265d = _f7ee194bad624135a383100c471f0c1c.CreateConcreteDimensioningData();
_0ec8b9c7616e40b796d37ea419db265d.StartGradingPointKey = Key16.Parse("15301");
_0ec8b9c7616e40b796d37ea419db265d.EndGradingPointKey = Key16.Parse("15308");
_0ec8b9c7616e40b796d37ea419db265d.Factor = 1;
_0ec8b9c7616e40b796d37ea419db265d.Offset = -4;
_f7ee194bad624135a383100c471f0c1c.AddConcreteDimensioningData(_0ec8b9c7616e40b796d37ea419db265d);
_6b240cd0ed7c43b984b4db6706f7e44f.AddOrSet(_f7ee194bad624135a383100c471f0c1c);
// Row 7752 covers measurement 7700 on piece 52, with two entries that both start at 2386 and use
// offset 8.
var _314e3ab83341471e9a6843d97b2bbf92 = _6b240cd0ed7c43b984b4db6706f7e44f.CreateItem();
_314e3ab83341471e9a6843d97b2bbf92.FabricPieceKey = Key16.Parse("52");
_314e3ab83341471e9a6843d97b2bbf92.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");	
_314e3ab83341471e9a6843d97b2bbf92.Key = Key16.Parse("7752");
_314e3ab83341471e9a6843d97b2bbf92.MeasurementKey = Key16.Parse("7700");var _5a559643b03948a494a0e42564111b8c = _314e3ab83341471e9a6843d97b2bbf92.CreateSizeSpecificDimensioningData();
_5a559643b03948a494a0e42564111b8c.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
_314e3ab83341471e9a6843d97b2bbf92.AddSizeSpecificDimensioningData(_5a559643b03948a494a0e42564111b8c);var _c1f34129baba46288d082ba43d20887e = _314e3ab83341471e9a6843d97b2bbf92.CreateConcreteDimensioningData();
_c1f34129baba46288d082ba43d20887e.StartGradingPointKey = Key16.Parse("2386");
_c1f34129baba46288d082ba43d20887e.EndGradingPointKey = Key16.Parse("2384");
_c1f34129baba46288d082ba43d20887e.Factor = 1;
_c1f34129baba46288d082ba43d20887e.Offset = 8;
_314e3ab83341471e9a6843d97b2bbf92.AddConcreteDimensioningData(_c1f34129baba46288d082ba43d20887e);var _d50682f6c03f4a22baad4c754dacf62d = _314e3ab83341471e9a6843d97b2bbf92.CreateConcreteDimensioningData();
_d50682f6c03f4a22baad4c754dacf62d.StartGradingPointKey = Key16.Parse("2386");
_d50682f6c03f4a22baad4c754dacf62d.EndGradingPointKey = Key16.Parse("2382");
_d50682f6c03f4a22baad4c754dacf62d.Factor = 1;
_d50682f6c03f4a22baad4c754dacf62d.Offset = 8;
_314e3ab83341471e9a6843d97b2bbf92.AddConcreteDimensioningData(_d50682f6c03f4a22baad4c754dacf62d);
_6b240cd0ed7c43b984b4db6706f7e44f.AddOrSet(_314e3ab83341471e9a6843d97b2bbf92);
// Row 7866 covers measurement 7800 on piece 66, the back piece, whose grading points use the 163xx
// range. Both entries start at 16301 and use offset -4.
var _3c4ba35f68ff435e8e8cc7c639bc0571 = _6b240cd0ed7c43b984b4db6706f7e44f.CreateItem();
_3c4ba35f68ff435e8e8cc7c639bc0571.FabricPieceKey = Key16.Parse("66");
_3c4ba35f68ff435e8e8cc7c639bc0571.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");	
_3c4ba35f68ff435e8e8cc7c639bc0571.Key = Key16.Parse("7866");
_3c4ba35f68ff435e8e8cc7c639bc0571.MeasurementKey = Key16.Parse("7800");var _ffdc7dfd352f4fbdbc7ac6b718ef854e = _3c4ba35f68ff435e8e8cc7c639bc0571.CreateSizeSpecificDimensioningData();
_ffdc7dfd352f4fbdbc7ac6b718ef854e.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
_3c4ba35f68ff435e8e8cc7c639bc0571.AddSizeSpecificDimensioningData(_ffdc7dfd352f4fbdbc7ac6b718ef854e);var _296ee6587cdd4f8f935a40f125b594cc = _3c4ba35f68ff435e8e8cc7c639bc0571.CreateConcreteDimensioningData();
_296ee6587cdd4f8f935a40f125b594cc.StartGradingPointKey = Key16.Parse("16301");
_296ee6587cdd4f8f935a40f125b594cc.EndGradingPointKey = Key16.Parse("16303");
_296ee6587cdd4f8f935a40f125b594cc.Factor = 1;
_296ee6587cdd4f8f935a40f125b594cc.Offset = -4;
_3c4ba35f68ff435e8e8cc7c639bc0571.AddConcreteDimensioningData(_296ee6587cdd4f8f935a40f125b594cc);var _fee10405772041bbaebda5229ff8dadc = _3c4ba35f68ff435e8e8cc7c639bc0571.CreateConcreteDimensioningData();
_fee10405772041bbaebda5229ff8dadc.StartGradingPointKey = Key16.Parse("16301");
_fee10405772041bbaebda5229ff8dadc.EndGradingPointKey = Key16.Parse("16305");
_fee10405772041bbaebda5229ff8dadc.Factor = 1;
_fee10405772041bbaebda5229ff8dadc.Offset = -4;
_3c4ba35f68ff435e8e8cc7c639bc0571.AddConcreteDimensioningData(_fee10405772041bbaebda5229ff8dadc);
_6b240cd0ed7c43b984b4db6706f7e44f.AddOrSet(_3c4ba35f68ff435e8e8cc7c639bc0571);
// Row 7766 covers measurement 7700 on piece 66 across the mirror pairs 16301/16302 and
// 16303/16304, with offsets -4 and 4.
var _f6e0c88b25ee447b9ebefa99dbde0919 = _6b240cd0ed7c43b984b4db6706f7e44f.CreateItem();
_f6e0c88b25ee447b9ebefa99dbde0919.IsHorizontal = true;
_f6e0c88b25ee447b9ebefa99dbde0919.FabricPieceKey = Key16.Parse("66");
_f6e0c88b25ee447b9ebefa99dbde0919.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");	
_f6e0c88b25ee447b9ebefa99dbde0919.Key = Key16.Parse("7766");
_f6e0c88b25ee447b9ebefa99dbde0919.MeasurementKey = Key16.Parse("7700");var _4fc46db294214b3fa7c777d94bc8ba87 = _f6e0c88b25ee447b9ebefa99dbde0919.CreateSizeSpecificDimensioningData();
_4fc46db294214b3fa7c777d94bc8ba87.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
_f6e0c88b25ee447b9ebefa99dbde0919.AddSizeSpecificDimensioningData(_4fc46db294214b3fa7c777d94bc8ba87);var _d7d7daedffc547a4b4109d76acf88a49 = _f6e0c88b25ee447b9ebefa99dbde0919.CreateConcreteDimensioningData();
_d7d7daedffc547a4b4109d76acf88a49.StartGradingPointKey = Key16.Parse("16301");
_d7d7daedffc547a4b4109d76acf88a49.EndGradingPointKey = Key16.Parse("16302");
_d7d7daedffc547a4b4109d76acf88a49.Factor = 1;
_d7d7daedffc547a4b4109d76acf88a49.Offset = -4;
_f6e0c88b25ee447b9ebefa99dbde0919.AddConcreteDimensioningData(_d7d7daedffc547a4b4109d76acf88a49);var _2caea3a7e6db47e8b425fad6331deba4 = _f6e0c88b25ee447b9ebefa99dbde0919.CreateConcreteDimensioningData();
_2caea3a7e6db47e8b425fad6331deba4.StartGradingPointKey = Key16.Parse("16303");
_2caea3a7e6db47e8b425fad6331deba4.EndGradingPointKey = Key16.Parse("16304");
_2caea3a7e6db47e8b425fad6331deba4.Factor = 1;
_2caea3a7e6db47e8b425fad6331deba4.Offset = 4;
_f6e0c88b25ee447b9ebefa99dbde0919.AddConcreteDimensioningData(_2caea3a7e6db47e8b425fad6331deba4);
_6b240cd0ed7c43b984b4db6706f7e44f.AddOrSet(_f6e0c88b25ee447b9ebefa99dbde0919);
// Rows 7551 and 7552 cover measurement 7500 on pieces 51 and 52 with matching settings: one entry
// each, from 1361 to 1389 and from 2361 to 2389, at offset 4.
var _d46f77b313ab4965abbac45a089671b4 = _6b240cd0ed7c43b984b4db6706f7e44f.CreateItem();
_d46f77b313ab4965abbac45a089671b4.IsHorizontal = true;
_d46f77b313ab4965abbac45a089671b4.FabricPieceKey = Key16.Parse("51");
_d46f77b313ab4965abbac45a089671b4.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");	
_d46f77b313ab4965abbac45a089671b4.Key = Key16.Parse("7551");
_d46f77b313ab4965abbac45a089671b4.MeasurementKey = Key16.Parse("7500");var _97bfd4f2b3a24929b2a462107639044a = _d46f77b313ab4965abbac45a089671b4.CreateSizeSpecificDimensioningData();
_97bfd4f2b3a24929b2a462107639044a.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
_d46f77b313ab4965abbac45a089671b4.AddSizeSpecificDimensioningData(_97bfd4f2b3a24929b2a462107639044a);var _5c76d020669f4036a086c5897725c74f = _d46f77b313ab4965abbac45a089671b4.CreateConcreteDimensioningData();
_5c76d020669f4036a086c5897725c74f.StartGradingPointKey = Key16.Parse("1361");
_5c76d020669f4036a086c5897725c74f.EndGradingPointKey = Key16.Parse("1389");
_5c76d020669f4036a086c5897725c74f.Factor = 1;
_5c76d020669f4036a086c5897725c74f.Offset = 4;
_d46f77b313ab4965abbac45a089671b4.AddConcreteDimensioningData(_5c76d020669f4036a086c5897725c74f);
_6b240cd0ed7c43b984b4db6706f7e44f.AddOrSet(_d46f77b313ab4965abbac45a089671b4);
var _8f247bf7c5d64811b68702074312d375 = _6b240cd0ed7c43b984b4db6706f7e44f.CreateItem();
_8f247bf7c5d64811b68702074312d375.IsHorizontal = true;
_8f247bf7c5d64811b68702074312d375.FabricPieceKey = Key16.Parse("52");
_8f247bf7c5d64811b68702074312d375.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");	
_8f247bf7c5d64811b68702074312d375.Key = Key16.Parse("7552");
_8f247bf7c5d64811b68702074312d375.MeasurementKey = Key16.Parse("7500");var _8eab16238c804864b51afa00048bdea3 = _8f247bf7c5d64811b68702074312d375.CreateSizeSpecificDimensioningData();
_8eab16238c804864b51afa00048bdea3.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
_8f247bf7c5d64811b68702074312d375.AddSizeSpecificDimensioningData(_8eab16238c804864b51afa00048bdea3);var _7b8b6bad465f446ba144c628072b5f0e = _8f247bf7c5d64811b68702074312d375.CreateConcreteDimensioningData();
_7b8b6bad465f446ba144c628072b5f0e.StartGradingPointKey = Key16.Parse("2361");
_7b8b6bad465f446ba144c628072b5f0e.EndGradingPointKey = Key16.Parse("2389");
_7b8b6bad465f446ba144c628072b5f0e.Factor = 1;
_7b8b6bad465f446ba144c628072b5f0e.Offset = 4;
_8f247bf7c5d64811b68702074312d375.AddConcreteDimensioningData(_7b8b6bad465f446ba144c628072b5f0e);
_6b240cd0ed7c43b984b4db6706f7e44f.AddOrSet(_8f247bf7c5d64811b68702074312d375);

// Grading point table. A single local variable is reused for every point: each round calls
// CreateItem, fills the result and hands it to AddOrSet. The next assignment only rebinds the
// local, so the lines that follow write to the new item and not to the one already handed over.
var _3607826fc1eb469cb0df113f8f3d7154 = shapeData.Grading.TableGradingPoint;
var _5cb4dec45d734955815f8cb00d1519d1 = _3607826fc1eb469cb0df113f8f3d7154.CreateItem();
_5cb4dec45d734955815f8cb00d1519d1.FabricPieceKey = Key16.Parse("51");
// Most points here get one Mirror dependency on the vertical axis that names their partner, and
// the partner names them back. 1381 and 1382 form the first such pair. Each dependency is created
// from its item and then attached with AddDependency.
var _f96f78d03c704ebcb69aa7f51aed0a08 = _5cb4dec45d734955815f8cb00d1519d1.CreateDependency(GradingPointDependendyKind.Mirror);
_f96f78d03c704ebcb69aa7f51aed0a08.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
_f96f78d03c704ebcb69aa7f51aed0a08.KindMirrorGradingPointMirrored = Key16.Parse("1382");
_5cb4dec45d734955815f8cb00d1519d1.AddDependency(_f96f78d03c704ebcb69aa7f51aed0a08);
_5cb4dec45d734955815f8cb00d1519d1.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");	
_5cb4dec45d734955815f8cb00d1519d1.Key = Key16.Parse("1381");
_3607826fc1eb469cb0df113f8f3d7154.AddOrSet(_5cb4dec45d734955815f8cb00d1519d1);
_5cb4dec45d734955815f8cb00d1519d1 = _3607826fc1eb469cb0df113f8f3d7154.CreateItem();
_5cb4dec45d734955815f8cb00d1519d1.FabricPieceKey = Key16.Parse("51");
var _c34ef6207f9d49bbb4343c1a1b19e2b6 = _5cb4dec45d734955815f8cb00d1519d1.CreateDependency(GradingPointDependendyKind.Mirror);
_c34ef6207f9d49bbb4343c1a1b19e2b6.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
_c34ef6207f9d49bbb4343c1a1b19e2b6.KindMirrorGradingPointMirrored = Key16.Parse("1381");
_5cb4dec45d734955815f8cb00d1519d1.AddDependency(_c34ef6207f9d49bbb4343c1a1b19e2b6);
_5cb4dec45d734955815f8cb00d1519d1.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");	
_5cb4dec45d734955815f8cb00d1519d1.Key = Key16.Parse("1382");
_3607826fc1eb469cb0df113f8f3d7154.AddOrSet(_5cb4dec45d734955815f8cb00d1519d1);
_5cb4dec45d734955815f8cb00d1519d1 = _3607826fc1eb469cb0df113f8f3d7154.CreateItem();
_5cb4dec45d734955815f8cb00d1519d1.FabricPieceKey = Key16.Parse("51");
var _2e768572b6b24e0aa7e194aa94000ea9 = _5cb4dec45d734955815f8cb00d1519d1.CreateDependency(GradingPointDependendyKind.Mirror);
_2e768572b6b24e0aa7e194aa94000ea9.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
_2e768572b6b24e0aa7e194aa94000ea9.KindMirrorGradingPointMirrored = Key16.Parse("1384");
_5cb4dec45d734955815f8cb00d1519d1.AddDependency(_2e768572b6b24e0aa7e194aa94000ea9);
_5cb4dec45d734955815f8cb00d1519d1.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");	
_5cb4dec45d734955815f8cb00d1519d1.Key = Key16.Parse("1383");
_3607826fc1eb469cb0df113f8f3d7154.AddOrSet(_5cb4dec45d734955815f8cb00d1519d1);
_5cb4dec45d734955815f8cb00d1519d1 = _3607826fc1eb469cb0df113f8f3d7154.CreateItem();
_5cb4dec45d734955815f8cb00d1519d1.FabricPieceKey = Key16.Parse("51");
var _46809ef1dd18497d9ab6b97ebfaf6fa4 = _5cb4dec45d734955815f8cb00d1519d1.CreateDependency(GradingPointDependendyKind.Mirror);
_46809ef1dd18497d9ab6b97ebfaf6fa4.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
_46809ef1dd18497d9ab6b97ebfaf6fa4.KindMirrorGradingPointMirrored = Key16.Parse("1383");
_5cb4dec45d734955815f8cb00d1519d1.AddDependency(_46809ef1dd18497d9ab6b97ebfaf6fa4);
_5cb4dec45d734955815f8cb00d1519d1.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");	
_5cb4dec45d734955815f8cb00d1519d1.Key = Key16.Parse("1384");
_3607826fc1eb469cb0df113f8f3d7154.AddOrSet(_5cb4dec45d734955815f8cb00d1519d1);
_5cb4dec45d734955815f8cb00d1519d1 = _3607826fc1eb469cb0df113f8f3d7154.CreateItem();
_5cb4dec45d734955815f8cb00d1519d1.FabricPieceKey = Key16.Parse("51");
var _78bef9acc07d457984e403949df383a8 = _5cb4dec45d734955815f8cb00d1519d1.CreateDependency(GradingPointDependendyKind.Mirror);
_78bef9acc07d457984e403949df383a8.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
_78bef9acc07d457984e403949df383a8.KindMirrorGradingPointMirrored = Key16.Parse("1390");
_5cb4dec45d734955815f8cb00d1519d1.AddDependency(_78bef9acc07d457984e403949df383a8);
_5cb4dec45d734955815f8cb00d1519d1.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");	
_5cb4dec45d734955815f8cb00d1519d1.Key = Key16.Parse("1389");
_3607826fc1eb469cb0df113f8f3d7154.AddOrSet(_5cb4dec45d734955815f8cb00d1519d1);
_5cb4dec45d734955815f8cb00d1519d1 = _3607826fc1eb469cb0df113f8f3d7154.CreateItem();
_5cb4dec45d734955815f8cb00d1519d1.FabricPieceKey = Key16.Parse("51");
var _a9297a08e283403cbec2ecd604d01f28 = _5cb4dec45d734955815f8cb00d1519d1.CreateDependency(GradingPointDependendyKind.Mirror);
_a9297a08e283403cbec2ecd604d01f28.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
_a9297a08e283403cbec2ecd604d01f28.KindMirrorGradingPointMirrored = Key16.Parse("1389");
_5cb4dec45d734955815f8cb00d1519d1.AddDependency(_a9297a08e283403cbec2ecd604d01f28);
_5cb4dec45d734955815f8cb00d1519d1.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");	
_5cb4dec45d734955815f8cb00d1519d1.Key = Key16.Parse("1390");
_3607826fc1eb469cb0df113f8f3d7154.AddOrSet(_5cb4dec45d734955815f8cb00d1519d1);
// The points for piece 52 follow: five mirror pairs from 2381/2382 to 2389/2390, each pair
// matching one left/right pair of shape lines on that piece.
_5cb4dec45d734955815f8cb00d1519d1 = _3607826fc1eb469cb0df113f8f3d7154.CreateItem();
_5cb4dec45d734955815f8cb00d1519d1.FabricPieceKey = Key16.Parse("52");
var _e5a8ac527edb451c9750d79259ddb4e3 = _5cb4dec45d734955815f8cb00d1519d1.CreateDependency(GradingPointDependendyKind.Mirror);
_e5a8ac527edb451c9750d79259ddb4e3.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
_e5a8ac527edb451c9750d79259ddb4e3.KindMirrorGradingPointMirrored = Key16.Parse("2382");
_5cb4dec45d734955815f8cb00d1519d1.AddDependency(_e5a8ac527edb451c9750d79259ddb4e3);
_5cb4dec45d734955815f8cb00d1519d1.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");	
_5cb4dec45d734955815f8cb00d1519d1.Key = Key16.Parse("2381");
_3607826fc1eb469cb0df113f8f3d7154.AddOrSet(_5cb4dec45d734955815f8cb00d1519d1);
_5cb4dec45d734955815f8cb00d1519d1 = _3607826fc1eb469cb0df113f8f3d7154.CreateItem();
_5cb4dec45d734955815f8cb00d1519d1.FabricPieceKey = Key16.Parse("52");
var _4c9663cb9c0c49a3b02df8324a90a749 = _5cb4dec45d734955815f8cb00d1519d1.CreateDependency(GradingPointDependendyKind.Mirror);
_4c9663cb9c0c49a3b02df8324a90a749.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
_4c9663cb9c0c49a3b02df8324a90a749.KindMirrorGradingPointMirrored = Key16.Parse("2381");
_5cb4dec45d734955815f8cb00d1519d1.AddDependency(_4c9663cb9c0c49a3b02df8324a90a749);
_5cb4dec45d734955815f8cb00d1519d1.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");	
_5cb4dec45d734955815f8cb00d1519d1.Key = Key16.Parse("2382");
_3607826fc1eb469cb0df113f8f3d7154.AddOrSet(_5cb4dec45d734955815f8cb00d1519d1);
_5cb4dec45d734955815f8cb00d1519d1 = _3607826fc1eb469cb0df113f8f3d7154.CreateItem();
_5cb4dec45d734955815f8cb00d1519d1.FabricPieceKey = Key16.Parse("52");
var _ab159ab2208f413dbf0eff1aa7463d49 = _5cb4dec45d734955815f8cb00d1519d1.CreateDependency(GradingPointDependendyKind.Mirror);
_ab159ab2208f413dbf0eff1aa7463d49.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
_ab159ab2208f413dbf0eff1aa7463d49.KindMirrorGradingPointMirrored = Key16.Parse("2384");
_5cb4dec45d734955815f8cb00d1519d1.AddDependency(_ab159ab2208f413dbf0eff1aa7463d49);
_5cb4dec45d734955815f8cb00d1519d1.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");	
_5cb4dec45d734955815f8cb00d1519d1.Key = Key16.Parse("2383");
_3607826fc1eb469cb0df113f8f3d7154.AddOrSet(_5cb4dec45d734955815f8cb00d1519d1);
_5cb4dec45d734955815f8cb00d1519d1 = _3607826fc1eb469cb0df113f8f3d7154.CreateItem();
_5cb4dec45d734955815f8cb00d1519d1.FabricPieceKey = Key16.Parse("52");
var _1fce01fd16374059bfcc43e08576e153 = _5cb4dec45d734955815f8cb00d1519d1.CreateDependency(GradingPointDependendyKind.Mirror);
_1fce01fd16374059bfcc43e08576e153.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
_1fce01fd16374059bfcc43e08576e153.KindMirrorGradingPointMirrored = Key16.Parse("2383");
_5cb4dec45d734955815f8cb00d1519d1.AddDependency(_1fce01fd16374059bfcc43e08576e153);
_5cb4dec45d734955815f8cb00d1519d1.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");	
_5cb4dec45d734955815f8cb00d1519d1.Key = Key16.Parse("2384");
_3607826fc1eb469cb0df113f8f3d7154.AddOrSet(_5cb4dec45d734955815f8cb00d1519d1);
_5cb4dec45d734955815f8cb00d1519d1 = _3607826fc1eb469cb0df113f8f3d7154.CreateItem();
_5cb4dec45d734955815f8cb00d1519d1.FabricPieceKey = Key16.Parse("52");
var _5fa189ff9cd4439ba0dc1ebc725ccdc4 = _5cb4dec45d734955815f8cb00d1519d1.CreateDependency(GradingPointDependendyKind.Mirror);
_5fa189ff9cd4439ba0dc1ebc725ccdc4.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
_5fa189ff9cd4439ba0dc1ebc725ccdc4.KindMirrorGradingPointMirrored = Key16.Parse("2386");
_5cb4dec45d734955815f8cb00d1519d1.AddDependency(_5fa189ff9cd4439ba0dc1ebc725ccdc4);
_5cb4dec45d734955815f8cb00d1519d1.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");	
_5cb4dec45d734955815f8cb00d1519d1.Key = Key16.Parse("2385");
_3607826fc1eb469cb0df113f8f3d7154.AddOrSet(_5cb4dec45d734955815f8cb00d1519d1);
_5cb4dec45d734955815f8cb00d1519d1 = _3607826fc1eb469cb0df113f8f3d7154.CreateItem();
_5cb4dec45d734955815f8cb00d1519d1.FabricPieceKey = Key16.Parse("52");
var _fe17521f25ad48959af127a5e00c4033 = _5cb4dec45d734955815f8cb00d1519d1.CreateDependency(GradingPointDependendyKind.Mirror);
_fe17521f25ad48959af127a5e00c4033.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
_fe17521f25ad48959af127a5e00c4033.KindMirrorGradingPointMirrored = Key16.Parse("2385");
_5cb4dec45d734955815f8cb00d1519d1.AddDependency(_fe17521f25ad48959af127a5e00c4033);
_5cb4dec45d734955815f8cb00d1519d1.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");	
_5cb4dec45d734955815f8cb00d1519d1.Key = Key16.Parse("2386");
_3607826fc1eb469cb0df113f8f3d7154.AddOrSet(_5cb4dec45d734955815f8cb00d1519d1);
_5cb4dec45d734955815f8cb00d1519d1 = _3607826fc1eb469cb0df113f8f3d7154.CreateItem();
_5cb4dec45d734955815f8cb00d1519d1.FabricPieceKey = Key16.Parse("52");
var _4669c5b0e2e54d50a4c84aac21ec7160 = _5cb4dec45d734955815f8cb00d1519d1.CreateDependency(GradingPointDependendyKind.Mirror);
_4669c5b0e2e54d50a4c84aac21ec7160.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
_4669c5b0e2e54d50a4c84aac21ec7160.KindMirrorGradingPointMirrored = Key16.Parse("2388");
_5cb4dec45d734955815f8cb00d1519d1.AddDependency(_4669c5b0e2e54d50a4c84aac21ec7160);
_5cb4dec45d734955815f8cb00d1519d1.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");	
_5cb4dec45d734955815f8cb00d1519d1.Key = Key16.Parse("2387");
_3607826fc1eb469cb0df113f8f3d7154.AddOrSet(_5cb4dec45d734955815f8cb00d1519d1);
_5cb4dec45d734955815f8cb00d1519d1 = _3607826fc1eb469cb0df113f8f3d7154.CreateItem();
_5cb4dec45d734955815f8cb00d1519d1.FabricPieceKey = Key16.Parse("52");
var _2191d03b466142f2bd2d8209effd6cfc = _5cb4dec45d734955815f8cb00d1519d1.CreateDependency(GradingPointDependendyKind.Mirror);
_2191d03b466142f2bd2d8209effd6cfc.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
_2191d03b466142f2bd2d8209effd6cfc.KindMirrorGradingPointMirrored = Key16.Parse("2387");
_5cb4dec45d734955815f8cb00d1519d1.AddDependency(_2191d03b466142f2bd2d8209effd6cfc);
_5cb4dec45d734955815f8cb00d1519d1.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");	
_5cb4dec45d734955815f8cb00d1519d1.Key = Key16.Parse("2388");
_3607826fc1eb469cb0df113f8f3d7154.AddOrSet(_5cb4dec45d734955815f8cb00d1519d1);
_5cb4dec45d734955815f8cb00d1519d1 = _3607826fc1eb469cb0df113f8f3d7154.CreateItem();
_5cb4dec45d734955815f8cb00d1519d1.FabricPieceKey = Key16.Parse("52");
var _32509b0a73c44d48b2c640f0ade1ae99 = _5cb4dec45d734955815f8cb00d1519d1.CreateDependency(GradingPointDependendyKind.Mirror);
_32509b0a73c44d48b2c640f0ade1ae99.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
_32509b0a73c44d48b2c640f0ade1ae99.KindMirrorGradingPointMirrored = Key16.Parse("2390");
_5cb4dec45d734955815f8cb00d1519d1.AddDependency(_32509b0a73c44d48b2c640f0ade1ae99);
_5cb4dec45d734955815f8cb00d1519d1.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");	
_5cb4dec45d734955815f8cb00d1519d1.Key = Key16.Parse("2389");
_3607826fc1eb469cb0df113f8f3d7154.AddOrSet(_5cb4dec45d734955815f8cb00d1519d1);
_5cb4dec45d734955815f8cb00d1519d1 = _3607826fc1eb469cb0df113f8f3d7154.CreateItem();
_5cb4dec45d734955815f8cb00d1519d1.FabricPieceKey = Key16.Parse("52");
var _cda3eeb0e3f847cfb569a346e6d27c49 = _5cb4dec45d734955815f8cb00d1519d1.CreateDependency(GradingPointDependendyKind.Mirror);
_cda3eeb0e3f847cfb569a346e6d27c49.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
_cda3eeb0e3f847cfb569a346e6d27c49.KindMirrorGradingPointMirrored = Key16.Parse("2389");
_5cb4dec45d734955815f8cb00d1519d1.AddDependency(_cda3eeb0e3f847cfb569a346e6d27c49);
_5cb4dec45d734955815f8cb00d1519d1.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");	
_5cb4dec45d734955815f8cb00d1519d1.Key = Key16.Parse("2390");
_3607826fc1eb469cb0df113f8f3d7154.AddOrSet(_5cb4dec45d734955815f8cb00d1519d1);
// Point 65470 on piece 65 sets OriginKind to FixedSizeType and takes a Position dependency on
// 15301. It has no mirror partner, and shape mark 1 of piece 65 is placed at it.
_5cb4dec45d734955815f8cb00d1519d1 = _3607826fc1eb469cb0df113f8f3d7154.CreateItem();
_5cb4dec45d734955815f8cb00d1519d1.FabricPieceKey = Key16.Parse("65");
_5cb4dec45d734955815f8cb00d1519d1.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");	
_5cb4dec45d734955815f8cb00d1519d1.OriginKind = Phx.Components.Data.PatternData.Tables.OriginKind.FixedSizeType;
var _f59b695f1b794473896952cd5dea8f63 = _5cb4dec45d734955815f8cb00d1519d1.CreateDependency(GradingPointDependendyKind.Position);
_f59b695f1b794473896952cd5dea8f63.KindPositionGradingPoint = Key16.Parse("15301");
_5cb4dec45d734955815f8cb00d1519d1.AddDependency(_f59b695f1b794473896952cd5dea8f63);
_5cb4dec45d734955815f8cb00d1519d1.Key = Key16.Parse("65470");
_3607826fc1eb469cb0df113f8f3d7154.AddOrSet(_5cb4dec45d734955815f8cb00d1519d1);
_5cb4dec45d734955815f8cb00d1519d1 = _3607826fc1eb469cb0df113f8f3d7154.CreateItem();
_5cb4dec45d734955815f8cb00d1519d1.FabricPieceKey = Key16.Parse("65");
// 15301 gets two dependencies: a mirror of 15302 and a Position dependency on 65470. Together with
// 65470's Position dependency on 15301, the two points each name the other as their position
// source.
var _e0724f83a2fe4b25ab01aadfe16a497b = _5cb4dec45d734955815f8cb00d1519d1.CreateDependency(GradingPointDependendyKind.Mirror);
_e0724f83a2fe4b25ab01aadfe16a497b.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
_e0724f83a2fe4b25ab01aadfe16a497b.KindMirrorGradingPointMirrored = Key16.Parse("15302");
_5cb4dec45d734955815f8cb00d1519d1.AddDependency(_e0724f83a2fe4b25ab01aadfe16a497b);
_5cb4dec45d734955815f8cb00d1519d1.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");	
var _df0d188e16164625bd4a8dbbe8f05df7 = _5cb4dec45d734955815f8cb00d1519d1.CreateDependency(GradingPointDependendyKind.Position);
_df0d188e16164625bd4a8dbbe8f05df7.KindPositionGradingPoint = Key16.Parse("65470");
_5cb4dec45d734955815f8cb00d1519d1.AddDependency(_df0d188e16164625bd4a8dbbe8f05df7);
_5cb4dec45d734955815f8cb00d1519d1.Key = Key16.Parse("15301");
_3607826fc1eb469cb0df113f8f3d7154.AddOrSet(_5cb4dec45d734955815f8cb00d1519d1);
_5cb4dec45d734955815f8cb00d1519d1 = _3607826fc1eb469cb0df113f8f3d7154.CreateItem();
_5cb4dec45d734955815f8cb00d1519d1.FabricPieceKey = Key16.Parse("65");
var _e84a1a40e4c649f5b57b768c35eac572 = _5cb4dec45d734955815f8cb00d1519d1.CreateDependency(GradingPointDependendyKind.Mirror);
_e84a1a40e4c649f5b57b768c35eac572.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
_e84a1a40e4c649f5b57b768c35eac572.KindMirrorGradingPointMirrored = Key16.Parse("15304");
_5cb4dec45d734955815f8cb00d1519d1.AddDependency(_e84a1a40e4c649f5b57b768c35eac572);
_5cb4dec45d734955815f8cb00d1519d1.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");	
_5cb4dec45d734955815f8cb00d1519d1.Key = Key16.Parse("15303");
_3607826fc1eb469cb0df113f8f3d7154.AddOrSet(_5cb4dec45d734955815f8cb00d1519d1);
// 15302 mirrors 15301 back but takes no Position dependency, so 15301 is the only mirror point
// linked to 65470.
_5cb4dec45d734955815f8cb00d1519d1 = _3607826fc1eb469cb0df113f8f3d7154.CreateItem();
_5cb4dec45d734955815f8cb00d1519d1.FabricPieceKey = Key16.Parse("65");
var mirrorOf15301Dependency = _5cb4dec45d734955815f8cb00d1519d1.CreateDependency(GradingPointDependendyKind.Mirror);
mirrorOf15301Dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
mirrorOf15301Dependency.KindMirrorGradingPointMirrored = Key16.Parse("15301");
_5cb4dec45d734955815f8cb00d1519d1.AddDependency(mirrorOf15301Dependency);
_5cb4dec45d734955815f8cb00d1519d1.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");	
_5cb4dec45d734955815f8cb00d1519d1.Key = Key16.Parse("15302");
_3607826fc1eb469cb0df113f8f3d7154.AddOrSet(_5cb4dec45d734955815f8cb00d1519d1);
_5cb4dec45d734955815f8cb00d1519d1 = _3607826fc1eb469cb0df113f8f3d7154.CreateItem();
_5cb4dec45d734955815f8cb00d1519d1.FabricPieceKey = Key16.Parse("65");
var _2db3edea43db4df4b21f02b667ab7727 = _5cb4dec45d734955815f8cb00d1519d1.CreateDependency(GradingPointDependendyKind.Mirror);
_2db3edea43db4df4b21f02b667ab7727.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
_2db3edea43db4df4b21f02b667ab7727.KindMirrorGradingPointMirrored = Key16.Parse("15303");
_5cb4dec45d734955815f8cb00d1519d1.AddDependency(_2db3edea43db4df4b21f02b667ab7727);
_5cb4dec45d734955815f8cb00d1519d1.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");	
_5cb4dec45d734955815f8cb00d1519d1.Key = Key16.Parse("15304");
_3607826fc1eb469cb0df113f8f3d7154.AddOrSet(_5cb4dec45d734955815f8cb00d1519d1);
_5cb4dec45d734955815f8cb00d1519d1 = _3607826fc1eb469cb0df113f8f3d7154.CreateItem();
_5cb4dec45d734955815f8cb00d1519d1.FabricPieceKey = Key16.Parse("65");
var _15778fb8c0404980ae8f57fb87e739ea = _5cb4dec45d734955815f8cb00d1519d1.CreateDependency(GradingPointDependendyKind.Mirror);
_15778fb8c0404980ae8f57fb87e739ea.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
_15778fb8c0404980ae8f57fb87e739ea.KindMirrorGradingPointMirrored = Key16.Parse("15306");
_5cb4dec45d734955815f8cb00d1519d1.AddDependency(_15778fb8c0404980ae8f57fb87e739ea);
_5cb4dec45d734955815f8cb00d1519d1.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");	
_5cb4dec45d734955815f8cb00d1519d1.Key = Key16.Parse("15305");
_3607826fc1eb469cb0df113f8f3d7154.AddOrSet(_5cb4dec45d734955815f8cb00d1519d1);
_5cb4dec45d734955815f8cb00d1519d1 = _3607826fc1eb469cb0df113f8f3d7154.CreateItem();
_5cb4dec45d734955815f8cb00d1519d1.FabricPieceKey = Key16.Parse("65");
var _7b9149fe762f422b85f1cbaa95ee252c = _5cb4dec45d734955815f8cb00d1519d1.CreateDependency(GradingPointDependendyKind.Mirror);
_7b9149fe762f422b85f1cbaa95ee252c.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
_7b9149fe762f422b85f1cbaa95ee252c.KindMirrorGradingPointMirrored = Key16.Parse("15305");
_5cb4dec45d734955815f8cb00d1519d1.AddDependency(_7b9149fe762f422b85f1cbaa95ee252c);
_5cb4dec45d734955815f8cb00d1519d1.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");	
_5cb4dec45d734955815f8cb00d1519d1.Key = Key16.Parse("15306");
_3607826fc1eb469cb0df113f8f3d7154.AddOrSet(_5cb4dec45d734955815f8cb00d1519d1);
_5cb4dec45d734955815f8cb00d1519d1 = _3607826fc1eb469cb0df113f8f3d7154.CreateItem();
_5cb4dec45d734955815f8cb00d1519d1.FabricPieceKey = Key16.Parse("65");
_5cb4dec45d734955815f8cb00d1519d1.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");	
_5cb4dec45d734955815f8cb00d1519d1.Key = Key16.Parse("15307");
_3607826fc1eb469cb0df113f8f3d7154.AddOrSet(_5cb4dec45d734955815f8cb00d1519d1);
_5cb4dec45d734955815f8cb00d1519d1 = _3607826fc1eb469cb0df113f8f3d7154.CreateItem();
_5cb4dec45d734955815f8cb00d1519d1.FabricPieceKey = Key16.Parse("65");
_5cb4dec45d734955815f8cb00d1519d1.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");	
_5cb4dec45d734955815f8cb00d1519d1.Key = Key16.Parse("15308");
_3607826fc1eb469cb0df113f8f3d7154.AddOrSet(_5cb4dec45d734955815f8cb00d1519d1);
_5cb4dec45d734955815f8cb00d1519d1 = _3607826fc1eb469cb0df113f8f3d7154.CreateItem();
_5cb4dec45d734955815f8cb00d1519d1.FabricPieceKey = Key16.Parse("65");
_5cb4dec45d734955815f8cb00d1519d1.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");	
_5cb4dec45d734955815f8cb00d1519d1.Key = Key16.Parse("15310");
_3607826fc1eb469cb0df113f8f3d7154.AddOrSet(_5cb4dec45d734955815f8cb00d1519d1);
// Point 65469 does for piece 66 what 65470 does for piece 65: it has a fixed origin, a Position
// dependency on 16301, and the back piece's shape mark 1 is placed at it. 16301 in turn mirrors
// 16302 and takes its position from 65469.
_5cb4dec45d734955815f8cb00d1519d1 = _3607826fc1eb469cb0df113f8f3d7154.CreateItem();
_5cb4dec45d734955815f8cb00d1519d1.FabricPieceKey = Key16.Parse("66");
_5cb4dec45d734955815f8cb00d1519d1.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");	
_5cb4dec45d734955815f8cb00d1519d1.OriginKind = Phx.Components.Data.PatternData.Tables.OriginKind.FixedSizeType;
var _573feeac715941f48a59aaf7b69b857f = _5cb4dec45d734955815f8cb00d1519d1.CreateDependency(GradingPointDependendyKind.Position);
_573feeac715941f48a59aaf7b69b857f.KindPositionGradingPoint = Key16.Parse("16301");
_5cb4dec45d734955815f8cb00d1519d1.AddDependency(_573feeac715941f48a59aaf7b69b857f);
_5cb4dec45d734955815f8cb00d1519d1.Key = Key16.Parse("65469");
_3607826fc1eb469cb0df113f8f3d7154.AddOrSet(_5cb4dec45d734955815f8cb00d1519d1);
_5cb4dec45d734955815f8cb00d1519d1 = _3607826fc1eb469cb0df113f8f3d7154.CreateItem();
_5cb4dec45d734955815f8cb00d1519d1.FabricPieceKey = Key16.Parse("66");
var _b1534d046bc44a43a48cb11a1ab7a432 = _5cb4dec45d734955815f8cb00d1519d1.CreateDependency(GradingPointDependendyKind.Mirror);
_b1534d046bc44a43a48cb11a1ab7a432.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
_b1534d046bc44a43a48cb11a1ab7a432.KindMirrorGradingPointMirrored = Key16.Parse("16302");
_5cb4dec45d734955815f8cb00d1519d1.AddDependency(_b1534d046bc44a43a48cb11a1ab7a432);
_5cb4dec45d734955815f8cb00d1519d1.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");	
var _16f03872a07f4210ab320c0141d3e253 = _5cb4dec45d734955815f8cb00d1519d1.CreateDependency(GradingPointDependendyKind.Position);
_16f03872a07f4210ab320c0141d3e253.KindPositionGradingPoint = Key16.Parse("65469");
_5cb4dec45d734955815f8cb00d1519d1.AddDependency(_16f03872a07f4210ab320c0141d3e253);
_5cb4dec45d734955815f8cb00d1519d1.Key = Key16.Parse("16301");
_3607826fc1eb469cb0df113f8f3d7154.AddOrSet(_5cb4dec45d734955815f8cb00d1519d1);
_5cb4dec45d734955815f8cb00d1519d1 = _3607826fc1eb469cb0df113f8f3d7154.CreateItem();
_5cb4dec45d734955815f8cb00d1519d1.FabricPieceKey = Key16.Parse("66");
var _fbad3204e0914ad9964b5cc4077d1a4c = _5cb4dec45d734955815f8cb00d1519d1.CreateDependency(GradingPointDependendyKind.Mirror);
_fbad3204e0914ad9964b5cc4077d1a4c.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
_fbad3204e0914ad9964b5cc4077d1a4c.KindMirrorGradingPointMirrored = Key16.Parse("16301");
_5cb4dec45d734955815f8cb00d1519d1.AddDependency(_fbad3204e0914ad9964b5cc4077d1a4c);
_5cb4dec45d734955815f8cb00d1519d1.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");	
_5cb4dec45d734955815f8cb00d1519d1.Key = Key16.Parse("16302");
_3607826fc1eb469cb0df113f8f3d7154.AddOrSet(_5cb4dec45d734955815f8cb00d1519d1);
_5cb4dec45d734955815f8cb00d1519d1 = _3607826fc1eb469cb0df113f8f3d7154.CreateItem();
_5cb4dec45d734955815f8cb00d1519d1.FabricPieceKey = Key16.Parse("66");
var _380f07f0e6a34fd980ced4cb41a4e429 = _5cb4dec45d734955815f8cb00d1519d1.CreateDependency(GradingPointDependendyKind.Mirror);
_380f07f0e6a34fd980ced4cb41a4e429.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
_380f07f0e6a34fd980ced4cb41a4e429.KindMirrorGradingPointMirrored = Key16.Parse("16304");
_5cb4dec45d734955815f8cb00d1519d1.AddDependency(_380f07f0e6a34fd980ced4cb41a4e429);
_5cb4dec45d734955815f8cb00d1519d1.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");	
_5cb4dec45d734955815f8cb00d1519d1.Key = Key16.Parse("16303");
_3607826fc1eb469cb0df113f8f3d7154.AddOrSet(_5cb4dec45d734955815f8cb00d1519d1);
_5cb4dec45d734955815f8cb00d1519d1 = _3607826fc1eb469cb0df113f8f3d7154.CreateItem();
_5cb4dec45d734955815f8cb00d1519d1.FabricPieceKey = Key16.Parse("66");
var _7b002a866d844e3caa4a8682ccef0160 = _5cb4dec45d734955815f8cb00d1519d1.CreateDependency(GradingPointDependendyKind.Mirror);
_7b002a866d844e3caa4a8682ccef0160.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
_7b002a866d844e3caa4a8682ccef0160.KindMirrorGradingPointMirrored = Key16.Parse("16303");
_5cb4dec45d734955815f8cb00d1519d1.AddDependency(_7b002a866d844e3caa4a8682ccef0160);
_5cb4dec45d734955815f8cb00d1519d1.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");	
_5cb4dec45d734955815f8cb00d1519d1.Key = Key16.Parse("16304");
_3607826fc1eb469cb0df113f8f3d7154.AddOrSet(_5cb4dec45d734955815f8cb00d1519d1);
_5cb4dec45d734955815f8cb00d1519d1 = _3607826fc1eb469cb0df113f8f3d7154.CreateItem();
_5cb4dec45d734955815f8cb00d1519d1.FabricPieceKey = Key16.Parse("66");
var _66a840b7639e4dd4ae0a666f610cf026 = _5cb4dec45d734955815f8cb00d1519d1.CreateDependency(GradingPointDependendyKind.Mirror);
_66a840b7639e4dd4ae0a666f610cf026.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
_66a840b7639e4dd4ae0a666f610cf026.KindMirrorGradingPointMirrored = Key16.Parse("16306");
_5cb4dec45d734955815f8cb00d1519d1.AddDependency(_66a840b7639e4dd4ae0a666f610cf026);
_5cb4dec45d734955815f8cb00d1519d1.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");	
_5cb4dec45d734955815f8cb00d1519d1.Key = Key16.Parse("16305");
_3607826fc1eb469cb0df113f8f3d7154.AddOrSet(_5cb4dec45d734955815f8cb00d1519d1);
_5cb4dec45d734955815f8cb00d1519d1 = _3607826fc1eb469cb0df113f8f3d7154.CreateItem();
_5cb4dec45d734955815f8cb00d1519d1.FabricPieceKey = Key16.Parse("66");
var _21806c49ad69421dbcdf0616c57bbef7 = _5cb4dec45d734955815f8cb00d1519d1.CreateDependency(GradingPointDependendyKind.Mirror);
_21806c49ad69421dbcdf0616c57bbef7.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
_21806c49ad69421dbcdf0616c57bbef7.KindMirrorGradingPointMirrored = Key16.Parse("16305");
_5cb4dec45d734955815f8cb00d1519d1.AddDependency(_21806c49ad69421dbcdf0616c57bbef7);
_5cb4dec45d734955815f8cb00d1519d1.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");	
_5cb4dec45d734955815f8cb00d1519d1.Key = Key16.Parse("16306");
_3607826fc1eb469cb0df113f8f3d7154.AddOrSet(_5cb4dec45d734955815f8cb00d1519d1);

// Fabric piece table: two entries, 65 and 66. Their keys are the FabricPieceKey values used by the
// grading points, the dimensioning rows and the new single shapes.
var _f918f58b1fc44047903d59bad32bb1ed = shapeData.Grading.TableFabricPiece;
var _59699f31b6734589b92e621b77a6b581 = _f918f58b1fc44047903d59bad32bb1ed.CreateItem();
// Piece 65 is the front piece. PositionAtBody is set only on this entry; the back piece leaves it
// as CreateItem gives it.
_59699f31b6734589b92e621b77a6b581.ShapeKind = Phx.Components.Data.PatternData.Tables.SingleShapeKind.FrontPiece;
_59699f31b6734589b92e621b77a6b581.PositionAtBody = Phx.Components.Data.PatternData.Tables.SingleShapePositionAtBody.Tie;

_59699f31b6734589b92e621b77a6b581.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
_59699f31b6734589b92e621b77a6b581.VerticalReferenceGradingPointKey = Key16.Parse("15303");
// Both pieces use stitch length key 4200 for the linking row and differ only in
// LinkingRowPosition.
_59699f31b6734589b92e621b77a6b581.LinkingRowStitchLengthKey = Key16.Parse("4200");
_59699f31b6734589b92e621b77a6b581.LinkingRowPosition = Phx.Components.Data.PatternData.Tables.LinkingRowPositionKind.FollowingFDOC;
// The two protection-row references and the fill reference are parsed from Guid strings into
// UnionKeKeyOrId values. The back piece uses a different Guid for each of the three.
_59699f31b6734589b92e621b77a6b581.ProtectionRowsRef.WithCombKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("89daf70e-31a5-471b-acd0-0c801bcc22b1");
_59699f31b6734589b92e621b77a6b581.ProtectionRowsRef.WithoutCombKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("bc9b7399-2988-4d39-b70c-bdb283586409");
_59699f31b6734589b92e621b77a6b581.FillKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("2d8cf4ba-6604-4f39-aeac-216c032b581c");
_59699f31b6734589b92e621b77a6b581.Key = Key16.Parse("65");
_59699f31b6734589b92e621b77a6b581.Name = "gid:{933953e6-e20e-4230-9eb8-803adc0381a0}";
_f918f58b1fc44047903d59bad32bb1ed.AddOrSet(_59699f31b6734589b92e621b77a6b581);
// Piece 66 is the back piece, with vertical reference 16301 and CountOfPiecesToKnit 2, which is
// set on this entry only.
var _3bb43f03fb35427f979bf0f85ce58d7d = _f918f58b1fc44047903d59bad32bb1ed.CreateItem();
_3bb43f03fb35427f979bf0f85ce58d7d.ShapeKind = Phx.Components.Data.PatternData.Tables.SingleShapeKind.BackPiece;
_3bb43f03fb35427f979bf0f85ce58d7d.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
_3bb43f03fb35427f979bf0f85ce58d7d.VerticalReferenceGradingPointKey = Key16.Parse("16301");
_3bb43f03fb35427f979bf0f85ce58d7d.CountOfPiecesToKnit = 2;
_3bb43f03fb35427f979bf0f85ce58d7d.LinkingRowStitchLengthKey = Key16.Parse("4200");
_3bb43f03fb35427f979bf0f85ce58d7d.LinkingRowPosition = Phx.Components.Data.PatternData.Tables.LinkingRowPositionKind.FollowingMDOC;
_3bb43f03fb35427f979bf0f85ce58d7d.ProtectionRowsRef.WithCombKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("8d6a2bf2-dece-45a3-8493-64196981b103");
_3bb43f03fb35427f979bf0f85ce58d7d.ProtectionRowsRef.WithoutCombKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("9d8c9677-002d-48fc-a113-29798caf5d16");
_3bb43f03fb35427f979bf0f85ce58d7d.FillKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("a1159eba-629b-4cc7-93e3-203586fd1bf1");
_3bb43f03fb35427f979bf0f85ce58d7d.Key = Key16.Parse("66");
_3bb43f03fb35427f979bf0f85ce58d7d.Name = "gid:{b478ba13-0f59-47a9-a520-1c8dc04975ab}";
_f918f58b1fc44047903d59bad32bb1ed.AddOrSet(_3bb43f03fb35427f979bf0f85ce58d7d);

			// MeasurementSequence is read, extended and written back. When no entry exists, a new
			// item holding an empty List<Key16> is made, and that item is only stored by the
			// SetCustomMetaData call at the end of this step.
			var customMeasurementSequence = shapeData.MetaData.GetCustomMetaData("MeasurementSequence");
			if (customMeasurementSequence == null)
			{
				customMeasurementSequence = new CustomMetaDataItem {Value = new List<Key16>()};
			}
			// The as cast gives null if an existing entry holds anything other than a List<Key16>,
			// and AddRange would then throw a NullReferenceException. An existing entry therefore
			// has to hold exactly that list type.
			var measurementSequence = customMeasurementSequence.Value as List<Key16>;
			// AddRange appends without checking for duplicates, so running this setter twice
			// leaves 18200 and 18300 in the list twice each, after whatever keys were there
			// before. Example: a stored list [5700] becomes [5700, 18200, 18300].
			measurementSequence.AddRange(new []{Key16.Parse("18200"),Key16.Parse("18300")});
			// A fresh CustomMetaDataItem wraps the same list instance and is set under the same
			// name that was read above.
			shapeData.MetaData.SetCustomMetaData("MeasurementSequence", new CustomMetaDataItem { Value = measurementSequence });

			// The size is looked up by the same Guid as SelectedShapeSizeId. A new size is created
			// only when none exists: it is named "M", marked as the base size and given that Guid.
			// An existing size keeps its own name and IsBase value.
			var _e277bf6a5c984584912a8a6d9a369d9a = shapeData.ShapeSizes.FirstOrDefault(size => size.Id == new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"));
			if (_e277bf6a5c984584912a8a6d9a369d9a == null)
			{
				_e277bf6a5c984584912a8a6d9a369d9a = shapeData.CreateShapeSize("M");
				_e277bf6a5c984584912a8a6d9a369d9a.IsBase = true;
				// The Id is assigned after CreateShapeSize returns and overwrites whatever Id the
				// new size started with, so the size matches the Guid that the size-specific rows
				// carry.
				_e277bf6a5c984584912a8a6d9a369d9a.Id = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
			}

// The size must already hold a single shape with FabricPieceKey 51, because FirstOrDefault yields
// null otherwise and reading BaseShapeElement on the next line throws. The same holds for piece 52
// below, whereas pieces 65 and 66 get new single shapes.
var _97f1b653dda546209741cf34e25fcd01 = _e277bf6a5c984584912a8a6d9a369d9a.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 51);
var _fabe7a24295d4e82ab0d9347caa27460 = _97f1b653dda546209741cf34e25fcd01.BaseShapeElement;
// Picks the first existing line key whose Key is a multiple of 200. In this method every
// even-hundred key (30200, 38400, ...) is a RightHalf line and every odd-hundred key has no
// location. If the existing keys follow the same scheme, this finds the first right-half line; for
// example 38200 % 200 = 0, but 38100 % 200 = 100.
var insertBeforeKey = _fabe7a24295d4e82ab0d9347caa27460.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0);
// The new left-side keys go in front of that anchor, and all three calls use the same anchor. If
// each insert lands directly before it, the keys end up in the order 38900, 38300, 38100, ahead of
// the anchor.
_fabe7a24295d4e82ab0d9347caa27460.InsertShapeLineKey(new Key16(38900), insertBeforeKey);
_fabe7a24295d4e82ab0d9347caa27460.InsertShapeLineKey(new Key16(38300), insertBeforeKey);
_fabe7a24295d4e82ab0d9347caa27460.InsertShapeLineKey(new Key16(38100), insertBeforeKey);
// The right-side twins are appended at the end in the same order, 39000, 38400, 38200, each 100
// above its left twin.
_fabe7a24295d4e82ab0d9347caa27460.AddShapeLineKey(new Key16(39000));
_fabe7a24295d4e82ab0d9347caa27460.AddShapeLineKey(new Key16(38400));
_fabe7a24295d4e82ab0d9347caa27460.AddShapeLineKey(new Key16(38200));
// The line data for the six keys just added to BaseShapeElement is written into this single
// shape's own line table. The keys here match those six, and each line names a grading point from
// piece 51's mirror pairs.
var _0887ca6ab32f42af9f3e24962bc8f4e2 = _97f1b653dda546209741cf34e25fcd01.TableShapeLine;
var _49d1c89f9eea4ce2869a913cd38983b5 = _0887ca6ab32f42af9f3e24962bc8f4e2.CreateItem();
_49d1c89f9eea4ce2869a913cd38983b5.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
_49d1c89f9eea4ce2869a913cd38983b5.LineSteppingXInStitches = 10;
_49d1c89f9eea4ce2869a913cd38983b5.LineSteppingYInStitches = 0;
_49d1c89f9eea4ce2869a913cd38983b5.LineSizeXInStitches = -3;
_49d1c89f9eea4ce2869a913cd38983b5.LineSizeYInStitches = 0;
// The stitch size and the cm size are set separately, -3 stitches beside -1 cm, and nothing here
// converts one into the other.
_49d1c89f9eea4ce2869a913cd38983b5.LineSizeXInCm = -1;
_49d1c89f9eea4ce2869a913cd38983b5.LineSizeYInCm = 0;
_49d1c89f9eea4ce2869a913cd38983b5.SteppingFactorHandKnitting = 0;
_49d1c89f9eea4ce2869a913cd38983b5.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
_49d1c89f9eea4ce2869a913cd38983b5.GradingPointKey = new Key16(1389);
_49d1c89f9eea4ce2869a913cd38983b5.Key = new Key16(38900);
_49d1c89f9eea4ce2869a913cd38983b5.ItemColor = new DataColor("#ffc04000");
_0887ca6ab32f42af9f3e24962bc8f4e2.AddOrSet(_49d1c89f9eea4ce2869a913cd38983b5);
_49d1c89f9eea4ce2869a913cd38983b5 = _0887ca6ab32f42af9f3e24962bc8f4e2.CreateItem();
_49d1c89f9eea4ce2869a913cd38983b5.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
_49d1c89f9eea4ce2869a913cd38983b5.LineLocationForMainLine = LineLocation.RightHalf;
_49d1c89f9eea4ce2869a913cd38983b5.LineSteppingXInStitches = 10;
_49d1c89f9eea4ce2869a913cd38983b5.LineSteppingYInStitches = 0;
_49d1c89f9eea4ce2869a913cd38983b5.LineSizeXInStitches = -3;
_49d1c89f9eea4ce2869a913cd38983b5.LineSizeYInStitches = 0;
_49d1c89f9eea4ce2869a913cd38983b5.LineSizeXInCm = -1;
_49d1c89f9eea4ce2869a913cd38983b5.LineSizeYInCm = 0;
_49d1c89f9eea4ce2869a913cd38983b5.SteppingFactorHandKnitting = 0;
_49d1c89f9eea4ce2869a913cd38983b5.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
_49d1c89f9eea4ce2869a913cd38983b5.GradingPointKey = new Key16(1390);
_49d1c89f9eea4ce2869a913cd38983b5.Key = new Key16(39000);
_49d1c89f9eea4ce2869a913cd38983b5.ItemColor = new DataColor("#ff8c632b");
_0887ca6ab32f42af9f3e24962bc8f4e2.AddOrSet(_49d1c89f9eea4ce2869a913cd38983b5);
_49d1c89f9eea4ce2869a913cd38983b5 = _0887ca6ab32f42af9f3e24962bc8f4e2.CreateItem();
_49d1c89f9eea4ce2869a913cd38983b5.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
_49d1c89f9eea4ce2869a913cd38983b5.LineSteppingXInStitches = 0;
_49d1c89f9eea4ce2869a913cd38983b5.LineSteppingYInStitches = 0;
_49d1c89f9eea4ce2869a913cd38983b5.SteppingFactor = 0;
_49d1c89f9eea4ce2869a913cd38983b5.LineSizeXInStitches = -10;
_49d1c89f9eea4ce2869a913cd38983b5.LineSizeYInStitches = -10;
_49d1c89f9eea4ce2869a913cd38983b5.LineSizeXInCm = -2.5000000000000000;
_49d1c89f9eea4ce2869a913cd38983b5.LineSizeYInCm = -2;
_49d1c89f9eea4ce2869a913cd38983b5.SteppingFactorHandKnitting = 0;
_49d1c89f9eea4ce2869a913cd38983b5.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
_49d1c89f9eea4ce2869a913cd38983b5.IsDynamicLineFunction = true;
_49d1c89f9eea4ce2869a913cd38983b5.GradingPointKey = new Key16(1383);
// CurveParameterForMainLine is a nested object on the item and is filled field by field. Piece
// 52's JCurve lines use 4 for MinStepHeightAtEnd, where piece 51's use 2.
_49d1c89f9eea4ce2869a913cd38983b5.CurveParameterForMainLine.StepWidthNarrowing = 2;
_49d1c89f9eea4ce2869a913cd38983b5.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
_49d1c89f9eea4ce2869a913cd38983b5.CurveParameterForMainLine.MinStepHeightAtEnd = 2;
_49d1c89f9eea4ce2869a913cd38983b5.Key = new Key16(38300);
_49d1c89f9eea4ce2869a913cd38983b5.ItemColor = new DataColor("#ff80c0c0");
_0887ca6ab32f42af9f3e24962bc8f4e2.AddOrSet(_49d1c89f9eea4ce2869a913cd38983b5);
_49d1c89f9eea4ce2869a913cd38983b5 = _0887ca6ab32f42af9f3e24962bc8f4e2.CreateItem();
_49d1c89f9eea4ce2869a913cd38983b5.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
_49d1c89f9eea4ce2869a913cd38983b5.LineLocationForMainLine = LineLocation.RightHalf;
_49d1c89f9eea4ce2869a913cd38983b5.LineSteppingXInStitches = 0;
_49d1c89f9eea4ce2869a913cd38983b5.LineSteppingYInStitches = 0;
_49d1c89f9eea4ce2869a913cd38983b5.SteppingFactor = 0;
_49d1c89f9eea4ce2869a913cd38983b5.LineSizeXInStitches = -10;
_49d1c89f9eea4ce2869a913cd38983b5.LineSizeYInStitches = -10;
_49d1c89f9eea4ce2869a913cd38983b5.LineSizeXInCm = -2.5000000000000000;
_49d1c89f9eea4ce2869a913cd38983b5.LineSizeYInCm = -2;
_49d1c89f9eea4ce2869a913cd38983b5.SteppingFactorHandKnitting = 0;
_49d1c89f9eea4ce2869a913cd38983b5.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
_49d1c89f9eea4ce2869a913cd38983b5.IsDynamicLineFunction = true;
_49d1c89f9eea4ce2869a913cd38983b5.GradingPointKey = new Key16(1384);
_49d1c89f9eea4ce2869a913cd38983b5.CurveParameterForMainLine.StepWidthNarrowing = 2;
_49d1c89f9eea4ce2869a913cd38983b5.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
_49d1c89f9eea4ce2869a913cd38983b5.CurveParameterForMainLine.MinStepHeightAtEnd = 2;
_49d1c89f9eea4ce2869a913cd38983b5.Key = new Key16(38400);
_49d1c89f9eea4ce2869a913cd38983b5.ItemColor = new DataColor("#ffff40c0");
_0887ca6ab32f42af9f3e24962bc8f4e2.AddOrSet(_49d1c89f9eea4ce2869a913cd38983b5);
_49d1c89f9eea4ce2869a913cd38983b5 = _0887ca6ab32f42af9f3e24962bc8f4e2.CreateItem();
_49d1c89f9eea4ce2869a913cd38983b5.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
_49d1c89f9eea4ce2869a913cd38983b5.LineSteppingXInStitches = 0;
_49d1c89f9eea4ce2869a913cd38983b5.LineSteppingYInStitches = 38;
_49d1c89f9eea4ce2869a913cd38983b5.LineSizeXInStitches = -5;
_49d1c89f9eea4ce2869a913cd38983b5.LineSizeYInStitches = 0;
_49d1c89f9eea4ce2869a913cd38983b5.LineSizeXInCm = -2;
_49d1c89f9eea4ce2869a913cd38983b5.LineSizeYInCm = 0;
_49d1c89f9eea4ce2869a913cd38983b5.SteppingFactorHandKnitting = 0;
_49d1c89f9eea4ce2869a913cd38983b5.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
_49d1c89f9eea4ce2869a913cd38983b5.IsDynamicLineFunction = true;
_49d1c89f9eea4ce2869a913cd38983b5.BindOffKnittingElement = UnionKeKeyOrId.Parse("ae9bad31-0736-454a-b00b-976460f0585b");
_49d1c89f9eea4ce2869a913cd38983b5.GradingPointKey = new Key16(1381);
_49d1c89f9eea4ce2869a913cd38983b5.Key = new Key16(38100);
_49d1c89f9eea4ce2869a913cd38983b5.ItemColor = new DataColor("#ffc04000");
_0887ca6ab32f42af9f3e24962bc8f4e2.AddOrSet(_49d1c89f9eea4ce2869a913cd38983b5);
_49d1c89f9eea4ce2869a913cd38983b5 = _0887ca6ab32f42af9f3e24962bc8f4e2.CreateItem();
_49d1c89f9eea4ce2869a913cd38983b5.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
_49d1c89f9eea4ce2869a913cd38983b5.LineLocationForMainLine = LineLocation.RightHalf;
_49d1c89f9eea4ce2869a913cd38983b5.LineSteppingXInStitches = 0;
_49d1c89f9eea4ce2869a913cd38983b5.LineSteppingYInStitches = 38;
_49d1c89f9eea4ce2869a913cd38983b5.LineSizeXInStitches = -5;
_49d1c89f9eea4ce2869a913cd38983b5.LineSizeYInStitches = 0;
_49d1c89f9eea4ce2869a913cd38983b5.LineSizeXInCm = -2;
_49d1c89f9eea4ce2869a913cd38983b5.LineSizeYInCm = 0;
_49d1c89f9eea4ce2869a913cd38983b5.SteppingFactorHandKnitting = 0;
_49d1c89f9eea4ce2869a913cd38983b5.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
_49d1c89f9eea4ce2869a913cd38983b5.IsDynamicLineFunction = true;
_49d1c89f9eea4ce2869a913cd38983b5.BindOffKnittingElement = UnionKeKeyOrId.Parse("ae9bad31-0736-454a-b00b-976460f0585b");
_49d1c89f9eea4ce2869a913cd38983b5.GradingPointKey = new Key16(1382);
_49d1c89f9eea4ce2869a913cd38983b5.Key = new Key16(38200);
_49d1c89f9eea4ce2869a913cd38983b5.ItemColor = new DataColor("#ff8c632b");
_0887ca6ab32f42af9f3e24962bc8f4e2.AddOrSet(_49d1c89f9eea4ce2869a913cd38983b5);

// The same steps follow for piece 52, with five left lines and five right twins instead of three.
var _e6e1c2180683412ab45379276e9be479 = _e277bf6a5c984584912a8a6d9a369d9a.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 52);
var _a4383d9d12c34edfb28d9ef1c51b9791 = _e6e1c2180683412ab45379276e9be479.BaseShapeElement;
// insertBeforeKey is reused but recomputed from piece 52's own line keys, so the anchor found for
// piece 51 is not carried over.
insertBeforeKey = _a4383d9d12c34edfb28d9ef1c51b9791.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0);
// The left keys are inserted in descending order before the same anchor: 38900, 38700, 38500,
// 38300, 38100.
_a4383d9d12c34edfb28d9ef1c51b9791.InsertShapeLineKey(new Key16(38900), insertBeforeKey);
_a4383d9d12c34edfb28d9ef1c51b9791.InsertShapeLineKey(new Key16(38700), insertBeforeKey);
_a4383d9d12c34edfb28d9ef1c51b9791.InsertShapeLineKey(new Key16(38500), insertBeforeKey);
_a4383d9d12c34edfb28d9ef1c51b9791.InsertShapeLineKey(new Key16(38300), insertBeforeKey);
_a4383d9d12c34edfb28d9ef1c51b9791.InsertShapeLineKey(new Key16(38100), insertBeforeKey);
// The right twins are appended in the same descending order, each 100 above its left twin.
_a4383d9d12c34edfb28d9ef1c51b9791.AddShapeLineKey(new Key16(39000));
_a4383d9d12c34edfb28d9ef1c51b9791.AddShapeLineKey(new Key16(38800));
_a4383d9d12c34edfb28d9ef1c51b9791.AddShapeLineKey(new Key16(38600));
_a4383d9d12c34edfb28d9ef1c51b9791.AddShapeLineKey(new Key16(38400));
_a4383d9d12c34edfb28d9ef1c51b9791.AddShapeLineKey(new Key16(38200));
var _28a080213cbc49368621e364f815eaad = _e6e1c2180683412ab45379276e9be479.TableShapeLine;
var _06ddc97cc9dd4b2e8b7fbcb0b586f10c = _28a080213cbc49368621e364f815eaad.CreateItem();
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSteppingXInStitches = 10;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSteppingYInStitches = 0;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeXInStitches = -3;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeYInStitches = 0;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeXInCm = -1;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeYInCm = 0;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.SteppingFactorHandKnitting = 0;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.GradingPointKey = new Key16(2389);
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.Key = new Key16(38900);
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.ItemColor = new DataColor("#ffc04000");
_28a080213cbc49368621e364f815eaad.AddOrSet(_06ddc97cc9dd4b2e8b7fbcb0b586f10c);
_06ddc97cc9dd4b2e8b7fbcb0b586f10c = _28a080213cbc49368621e364f815eaad.CreateItem();
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSteppingXInStitches = 0;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSteppingYInStitches = 0;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.SteppingFactor = 0;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeXInStitches = -10;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeYInStitches = -10;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeXInCm = -2.5000000000000000;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeYInCm = -2;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.SteppingFactorHandKnitting = 0;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.IsDynamicLineFunction = true;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.GradingPointKey = new Key16(2387);
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.CurveParameterForMainLine.StepWidthNarrowing = 2;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.CurveParameterForMainLine.MinStepHeightAtEnd = 4;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.Key = new Key16(38700);
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.ItemColor = new DataColor("#ff80c0c0");
_28a080213cbc49368621e364f815eaad.AddOrSet(_06ddc97cc9dd4b2e8b7fbcb0b586f10c);
_06ddc97cc9dd4b2e8b7fbcb0b586f10c = _28a080213cbc49368621e364f815eaad.CreateItem();
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSteppingXInStitches = 0;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSteppingYInStitches = 38;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeXInStitches = -4;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeYInStitches = 0;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeXInCm = -1.3000000000000000;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeYInCm = 0;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.SteppingFactorHandKnitting = 0;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.IsDynamicLineFunction = true;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.BindOffKnittingElement = UnionKeKeyOrId.Parse("a25a32c6-7a75-421e-9728-eeb5aa642bc3");
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.GradingPointKey = new Key16(2385);
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.Key = new Key16(38500);
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.ItemColor = new DataColor("#ffc04000");
_28a080213cbc49368621e364f815eaad.AddOrSet(_06ddc97cc9dd4b2e8b7fbcb0b586f10c);
_06ddc97cc9dd4b2e8b7fbcb0b586f10c = _28a080213cbc49368621e364f815eaad.CreateItem();
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSteppingXInStitches = 0;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSteppingYInStitches = 38;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeXInStitches = 0;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeYInStitches = -39;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeXInCm = 0;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeYInCm = -13;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.SteppingFactorHandKnitting = 0;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.IsDynamicLineFunction = true;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.GradingPointKey = new Key16(2383);
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.Key = new Key16(38300);
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.ItemColor = new DataColor("#ffc04000");
_28a080213cbc49368621e364f815eaad.AddOrSet(_06ddc97cc9dd4b2e8b7fbcb0b586f10c);
_06ddc97cc9dd4b2e8b7fbcb0b586f10c = _28a080213cbc49368621e364f815eaad.CreateItem();
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSteppingXInStitches = 0;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSteppingYInStitches = 38;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeXInStitches = -2;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeYInStitches = 0;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeXInCm = -4;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeYInCm = 0;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.SteppingFactorHandKnitting = 0;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.IsDynamicLineFunction = true;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.BindOffKnittingElement = UnionKeKeyOrId.Parse("ae9bad31-0736-454a-b00b-976460f0585b");
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.GradingPointKey = new Key16(2381);
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.Key = new Key16(38100);
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.ItemColor = new DataColor("#ffc04000");
_28a080213cbc49368621e364f815eaad.AddOrSet(_06ddc97cc9dd4b2e8b7fbcb0b586f10c);
_06ddc97cc9dd4b2e8b7fbcb0b586f10c = _28a080213cbc49368621e364f815eaad.CreateItem();
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineLocationForMainLine = LineLocation.RightHalf;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSteppingXInStitches = 10;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSteppingYInStitches = 0;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeXInStitches = -3;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeYInStitches = 0;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeXInCm = -1;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeYInCm = 0;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.SteppingFactorHandKnitting = 0;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.GradingPointKey = new Key16(2390);
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.Key = new Key16(39000);
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.ItemColor = new DataColor("#ff8c632b");
_28a080213cbc49368621e364f815eaad.AddOrSet(_06ddc97cc9dd4b2e8b7fbcb0b586f10c);
_06ddc97cc9dd4b2e8b7fbcb0b586f10c = _28a080213cbc49368621e364f815eaad.CreateItem();
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineLocationForMainLine = LineLocation.RightHalf;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSteppingXInStitches = 0;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSteppingYInStitches = 0;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.SteppingFactor = 0;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeXInStitches = -10;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeYInStitches = -10;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeXInCm = -2.5000000000000000;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeYInCm = -2;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.SteppingFactorHandKnitting = 0;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.IsDynamicLineFunction = true;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.GradingPointKey = new Key16(2388);
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.CurveParameterForMainLine.StepWidthNarrowing = 2;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.CurveParameterForMainLine.MinStepHeightAtEnd = 4;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.Key = new Key16(38800);
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.ItemColor = new DataColor("#ffff40c0");
_28a080213cbc49368621e364f815eaad.AddOrSet(_06ddc97cc9dd4b2e8b7fbcb0b586f10c);
_06ddc97cc9dd4b2e8b7fbcb0b586f10c = _28a080213cbc49368621e364f815eaad.CreateItem();
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineLocationForMainLine = LineLocation.RightHalf;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSteppingXInStitches = 0;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSteppingYInStitches = 38;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeXInStitches = -4;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeYInStitches = 0;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeXInCm = -1.3000000000000000;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeYInCm = 0;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.SteppingFactorHandKnitting = 0;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.IsDynamicLineFunction = true;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.BindOffKnittingElement = UnionKeKeyOrId.Parse("a25a32c6-7a75-421e-9728-eeb5aa642bc3");
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.GradingPointKey = new Key16(2386);
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.Key = new Key16(38600);
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.ItemColor = new DataColor("#ff8c632b");
_28a080213cbc49368621e364f815eaad.AddOrSet(_06ddc97cc9dd4b2e8b7fbcb0b586f10c);
_06ddc97cc9dd4b2e8b7fbcb0b586f10c = _28a080213cbc49368621e364f815eaad.CreateItem();
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineLocationForMainLine = LineLocation.RightHalf;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSteppingXInStitches = 0;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSteppingYInStitches = 38;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeXInStitches = 0;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeYInStitches = -39;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeXInCm = 0;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeYInCm = -13;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.SteppingFactorHandKnitting = 0;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.IsDynamicLineFunction = true;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.GradingPointKey = new Key16(2384);
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.Key = new Key16(38400);
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.ItemColor = new DataColor("#ff8c632b");
_28a080213cbc49368621e364f815eaad.AddOrSet(_06ddc97cc9dd4b2e8b7fbcb0b586f10c);
_06ddc97cc9dd4b2e8b7fbcb0b586f10c = _28a080213cbc49368621e364f815eaad.CreateItem();
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineLocationForMainLine = LineLocation.RightHalf;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSteppingXInStitches = 0;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSteppingYInStitches = 38;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeXInStitches = -4;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeYInStitches = 0;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeXInCm = -1.5000000000000000;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeYInCm = 0;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.SteppingFactorHandKnitting = 0;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.IsDynamicLineFunction = true;
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.BindOffKnittingElement = UnionKeKeyOrId.Parse("ae9bad31-0736-454a-b00b-976460f0585b");
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.GradingPointKey = new Key16(2382);
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.Key = new Key16(38200);
_06ddc97cc9dd4b2e8b7fbcb0b586f10c.ItemColor = new DataColor("#ff8c632b");
_28a080213cbc49368621e364f815eaad.AddOrSet(_06ddc97cc9dd4b2e8b7fbcb0b586f10c);

			// A new single shape for piece 65 is made on the base size. CreateBaseShapeElement
			// runs before BaseShapeElement is read a few lines down, so the line keys below go to
			// the element it set up.
			var _44e8a92eb11f43a2ab1dd55d82dd8794 = shapeData.CreateNewSingleShape(_e277bf6a5c984584912a8a6d9a369d9a);
			_44e8a92eb11f43a2ab1dd55d82dd8794.CreateBaseShapeElement();
			// The front piece gets SetDimension(150, 190); the back piece uses 160 and 190.
			_44e8a92eb11f43a2ab1dd55d82dd8794.SetDimension(150, 190);
			_44e8a92eb11f43a2ab1dd55d82dd8794.ShapeInputType = ShapeInputType.Grading;
			// FabricPieceKey 65 ties this shape to fabric piece entry 65, to the 153xx grading
			// points and to the origin point 65470.
			_44e8a92eb11f43a2ab1dd55d82dd8794.FabricPieceKey = new Key16(65);
			var _55a0ee526b7e478bbaf970eb48cab939 = _44e8a92eb11f43a2ab1dd55d82dd8794.BaseShapeElement;
		// No geometry mirroring is set, and each half is listed as its own lines instead: the
		// odd-hundred keys without a location and the even-hundred keys marked RightHalf.
		_55a0ee526b7e478bbaf970eb48cab939.GeometryMirrorType = MirrorKind.None;
		// The left-side keys are added first (30100, 30300, 30500, 30700), then the right-side
		// keys (30200 to 31000). The right side has one extra key, 31000, and there is no 30900 on
		// the left.
		_55a0ee526b7e478bbaf970eb48cab939.AddShapeLineKey(new Key16(30100));
		_55a0ee526b7e478bbaf970eb48cab939.AddShapeLineKey(new Key16(30300));
		_55a0ee526b7e478bbaf970eb48cab939.AddShapeLineKey(new Key16(30500));
		_55a0ee526b7e478bbaf970eb48cab939.AddShapeLineKey(new Key16(30700));
		_55a0ee526b7e478bbaf970eb48cab939.AddShapeLineKey(new Key16(30200));
		_55a0ee526b7e478bbaf970eb48cab939.AddShapeLineKey(new Key16(30400));
		_55a0ee526b7e478bbaf970eb48cab939.AddShapeLineKey(new Key16(30600));
		_55a0ee526b7e478bbaf970eb48cab939.AddShapeLineKey(new Key16(30800));
		_55a0ee526b7e478bbaf970eb48cab939.AddShapeLineKey(new Key16(31000));
		// This line table is filled through the same local variable used for piece 52's lines,
		// reassigned from this table's CreateItem each time.
		var _7561e6ee3f2e472499f62dcc61ed74ba = _44e8a92eb11f43a2ab1dd55d82dd8794.TableShapeLine;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c = _7561e6ee3f2e472499f62dcc61ed74ba.CreateItem();
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSteppingXInStitches = 72;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSteppingYInStitches = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeXInStitches = 54;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeYInStitches = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeXInCm = 18;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeYInCm = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.SteppingFactorHandKnitting = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.IsDynamicLineFunction = true;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.GradingPointKey = new Key16(15301);
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.Key = new Key16(30100);	
		// Each line of both new shapes sets the fade-out and the two stitch-length borders
		// explicitly, with widths of 0 and default keys, rather than leaving them to CreateItem.
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.FadeOut.Width = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.StitchLengthBorderWidthFront = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.StitchLengthBorderWidthRear = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.StitchLengthBorderKeyFront = new Key16();
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.StitchLengthBorderKeyRear = new Key16();
		_7561e6ee3f2e472499f62dcc61ed74ba.AddOrSet(_06ddc97cc9dd4b2e8b7fbcb0b586f10c);
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c = _7561e6ee3f2e472499f62dcc61ed74ba.CreateItem();
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSteppingXInStitches = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSteppingYInStitches = 15;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeXInStitches = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeYInStitches = 6;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeXInCm = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeYInCm = 2;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.SteppingFactorHandKnitting = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.IsDynamicLineFunction = true;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.GradingPointKey = new Key16(15303);
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.IsStartForMainLine = true;	
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.Key = new Key16(30300);	
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.FadeOut.Width = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.StitchLengthBorderWidthFront = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.StitchLengthBorderWidthRear = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.StitchLengthBorderKeyFront = new Key16();
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.StitchLengthBorderKeyRear = new Key16();
		_7561e6ee3f2e472499f62dcc61ed74ba.AddOrSet(_06ddc97cc9dd4b2e8b7fbcb0b586f10c);
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c = _7561e6ee3f2e472499f62dcc61ed74ba.CreateItem();
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineLocationForMainLine = LineLocation.RightHalf;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSteppingXInStitches = 72;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSteppingYInStitches = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeXInStitches = 54;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeYInStitches = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeXInCm = 18;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeYInCm = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.SteppingFactorHandKnitting = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.IsDynamicLineFunction = true;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.GradingPointKey = new Key16(15302);
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.Key = new Key16(30200);	
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.ItemColor = new DataColor("#ffffffa4");
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.FadeOut.Width = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.StitchLengthBorderWidthFront = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.StitchLengthBorderWidthRear = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.StitchLengthBorderKeyFront = new Key16();
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.StitchLengthBorderKeyRear = new Key16();
		_7561e6ee3f2e472499f62dcc61ed74ba.AddOrSet(_06ddc97cc9dd4b2e8b7fbcb0b586f10c);
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c = _7561e6ee3f2e472499f62dcc61ed74ba.CreateItem();
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineLocationForMainLine = LineLocation.RightHalf;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSteppingXInStitches = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSteppingYInStitches = 15;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeXInStitches = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeYInStitches = 6;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeXInCm = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeYInCm = 2;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.SteppingFactorHandKnitting = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.IsDynamicLineFunction = true;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.GradingPointKey = new Key16(15304);
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.IsStartForMainLine = true;	
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.Key = new Key16(30400);	
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.ItemColor = new DataColor("#ffffffa4");
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.FadeOut.Width = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.StitchLengthBorderWidthFront = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.StitchLengthBorderWidthRear = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.StitchLengthBorderKeyFront = new Key16();
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.StitchLengthBorderKeyRear = new Key16();
		_7561e6ee3f2e472499f62dcc61ed74ba.AddOrSet(_06ddc97cc9dd4b2e8b7fbcb0b586f10c);
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c = _7561e6ee3f2e472499f62dcc61ed74ba.CreateItem();
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSteppingXInStitches = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSteppingYInStitches = 171;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeXInStitches = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeYInStitches = 3;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeXInCm = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeYInCm = 1;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.SteppingFactorHandKnitting = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.IsDynamicLineFunction = true;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.GradingPointKey = new Key16(15305);
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.Key = new Key16(30500);	
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.ItemColor = new DataColor("#ff4040e0");
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.FadeOut.Width = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.StitchLengthBorderWidthFront = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.StitchLengthBorderWidthRear = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.StitchLengthBorderKeyFront = new Key16();
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.StitchLengthBorderKeyRear = new Key16();
		_7561e6ee3f2e472499f62dcc61ed74ba.AddOrSet(_06ddc97cc9dd4b2e8b7fbcb0b586f10c);
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c = _7561e6ee3f2e472499f62dcc61ed74ba.CreateItem();
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineLocationForMainLine = LineLocation.RightHalf;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSteppingXInStitches = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSteppingYInStitches = 171;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeXInStitches = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeYInStitches = 3;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeXInCm = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeYInCm = 1;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.SteppingFactorHandKnitting = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.IsDynamicLineFunction = true;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.GradingPointKey = new Key16(15306);
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.Key = new Key16(30600);	
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.ItemColor = new DataColor("#ff408080");
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.FadeOut.Width = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.StitchLengthBorderWidthFront = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.StitchLengthBorderWidthRear = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.StitchLengthBorderKeyFront = new Key16();
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.StitchLengthBorderKeyRear = new Key16();
		_7561e6ee3f2e472499f62dcc61ed74ba.AddOrSet(_06ddc97cc9dd4b2e8b7fbcb0b586f10c);
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c = _7561e6ee3f2e472499f62dcc61ed74ba.CreateItem();
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSteppingXInStitches = -48;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSteppingYInStitches = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeXInStitches = -30;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeYInStitches = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeXInCm = -10;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeYInCm = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.SteppingFactorHandKnitting = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.GradingPointKey = new Key16(15307);
		// AddShapeMarkKey links the line to mark 10001. That mark is added to TableShapeMark
		// afterwards with the same key.
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.AddShapeMarkKey(new Key16(10001));	
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.Key = new Key16(30700);	
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.ItemColor = new DataColor("#ffc04000");
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.FadeOut.Width = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.StitchLengthBorderWidthFront = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.StitchLengthBorderWidthRear = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.StitchLengthBorderKeyFront = new Key16();
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.StitchLengthBorderKeyRear = new Key16();
		_7561e6ee3f2e472499f62dcc61ed74ba.AddOrSet(_06ddc97cc9dd4b2e8b7fbcb0b586f10c);
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c = _7561e6ee3f2e472499f62dcc61ed74ba.CreateItem();
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineLocationForMainLine = LineLocation.RightHalf;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSteppingXInStitches = -48;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSteppingYInStitches = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeXInStitches = -30;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeYInStitches = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeXInCm = -10;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeYInCm = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.SteppingFactorHandKnitting = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.GradingPointKey = new Key16(15308);
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.Key = new Key16(30800);	
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.ItemColor = new DataColor("#ff8c632b");
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.FadeOut.Width = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.StitchLengthBorderWidthFront = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.StitchLengthBorderWidthRear = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.StitchLengthBorderKeyFront = new Key16();
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.StitchLengthBorderKeyRear = new Key16();
		_7561e6ee3f2e472499f62dcc61ed74ba.AddOrSet(_06ddc97cc9dd4b2e8b7fbcb0b586f10c);
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c = _7561e6ee3f2e472499f62dcc61ed74ba.CreateItem();
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineLocationForMainLine = LineLocation.RightHalf;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSteppingXInStitches = -48;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSteppingYInStitches = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeXInStitches = -51;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeYInStitches = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeXInCm = -17;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeYInCm = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.SteppingFactorHandKnitting = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.GradingPointKey = new Key16(15310);
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.AddShapeMarkKey(new Key16(10002));	
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.Key = new Key16(31000);	
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.ItemColor = new DataColor("#ff8c632b");
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.FadeOut.Width = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.StitchLengthBorderWidthFront = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.StitchLengthBorderWidthRear = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.StitchLengthBorderKeyFront = new Key16();
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.StitchLengthBorderKeyRear = new Key16();
		_7561e6ee3f2e472499f62dcc61ed74ba.AddOrSet(_06ddc97cc9dd4b2e8b7fbcb0b586f10c);
		var _e42cc94991e84570b53a12194196f1a9 = _44e8a92eb11f43a2ab1dd55d82dd8794.TableShapeMark;
		// Mark 1 sits at grading point 65470 and uses the same FixedSizeType origin that point
		// has.
		var shapeMark = _e42cc94991e84570b53a12194196f1a9.CreateItem();
		shapeMark.GradingPointKey = new Key16(65470);
		shapeMark.MarkContentKind = MarkContentKind.KnittingElement;
		shapeMark.OriginPointAllSizes = OriginKind.FixedSizeType;
		shapeMark.Key = new Key16(1);
		_e42cc94991e84570b53a12194196f1a9.AddOrSet(shapeMark);
		shapeMark = _e42cc94991e84570b53a12194196f1a9.CreateItem();
		shapeMark.ShapeMarkKind = ShapeMarkKind.LineDependend;
		shapeMark.PositionAtShapeLine = ShapeMarkLinePos.AtEndPosition;
		shapeMark.KnittingElement = UnionKeKeyOrId.Parse("7818be39-6538-4128-8113-5dd8aca12807");
		// The offset is given both in units, 0.3 by 0, and in stitches, 1 by 0. The two are set
		// independently of each other.
		shapeMark.OffsetInUnitAtShapeLine = new Position<double>(0.3, 0);	
		shapeMark.GradingPointKey = new Key16(0);
		shapeMark.OffsetInStitchesAtShapeLine = new Position<int>(1, 0);
		shapeMark.Key = new Key16(10001);	
		shapeMark.Alignment = ShapeSideAnchor.RightTop;
		_e42cc94991e84570b53a12194196f1a9.AddOrSet(shapeMark);
		shapeMark = _e42cc94991e84570b53a12194196f1a9.CreateItem();
		shapeMark.ShapeMarkKind = ShapeMarkKind.LineDependend;
		shapeMark.PositionAtShapeLine = ShapeMarkLinePos.AtStartPosition;
		shapeMark.KnittingElement = UnionKeKeyOrId.Parse("7818be39-6538-4128-8113-5dd8aca12807");
		shapeMark.OffsetInUnitAtShapeLine = new Position<double>(0.3, 0);	
		shapeMark.GradingPointKey = new Key16(0);
		shapeMark.OffsetInStitchesAtShapeLine = new Position<int>(1, 0);
		shapeMark.Key = new Key16(10002);	
		shapeMark.Alignment = ShapeSideAnchor.RightTop;
		_e42cc94991e84570b53a12194196f1a9.AddOrSet(shapeMark);
		
			// The back piece, 66, is built the same way on the same base size, with six lines and
			// one mark.
			var backSingleShape = shapeData.CreateNewSingleShape(_e277bf6a5c984584912a8a6d9a369d9a);
			backSingleShape.CreateBaseShapeElement();
			backSingleShape.SetDimension(160, 190);
			backSingleShape.ShapeInputType = ShapeInputType.Grading;
			backSingleShape.FabricPieceKey = new Key16(66);
			var backShapeElement = backSingleShape.BaseShapeElement;
			backShapeElement.GeometryMirrorType = MirrorKind.None;
			// The left keys 30100, 30300 and 30500 come first, then their right twins 30200, 30400
			// and 30600.
			backShapeElement.AddShapeLineKey(new Key16(30100));
			backShapeElement.AddShapeLineKey(new Key16(30300));
			backShapeElement.AddShapeLineKey(new Key16(30500));
			backShapeElement.AddShapeLineKey(new Key16(30200));
			backShapeElement.AddShapeLineKey(new Key16(30400));
			backShapeElement.AddShapeLineKey(new Key16(30600));
			var _d1a1aebdff9a4905b9dd1cb4777e1c9e = backSingleShape.TableShapeLine;
		// None of the back lines set ShapeCurveTypeForMainLine, so they keep CreateItem's value.
		// The first four also leave ShapeLineFunctionType unset.
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c = _d1a1aebdff9a4905b9dd1cb4777e1c9e.CreateItem();

		// 80 stitches over 25 cm is 3.2 stitches per cm. The height lines below give 190 stitches
		// over 50 cm, which is 3.8 per cm.
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSteppingXInStitches = 80;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSteppingYInStitches = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeXInStitches = 80;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeYInStitches = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeXInCm = 25;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeYInCm = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.SteppingFactorHandKnitting = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.IsDynamicLineFunction = true;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.GradingPointKey = new Key16(16301);
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.Key = new Key16(30100);	

		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.FadeOut.Width = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.StitchLengthBorderWidthFront = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.StitchLengthBorderWidthRear = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.StitchLengthBorderKeyFront = new Key16();
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.StitchLengthBorderKeyRear = new Key16();
		_d1a1aebdff9a4905b9dd1cb4777e1c9e.AddOrSet(_06ddc97cc9dd4b2e8b7fbcb0b586f10c);
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c = _d1a1aebdff9a4905b9dd1cb4777e1c9e.CreateItem();

		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineLocationForMainLine = LineLocation.RightHalf;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSteppingXInStitches = 80;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSteppingYInStitches = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeXInStitches = 80;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeYInStitches = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeXInCm = 25;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeYInCm = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.SteppingFactorHandKnitting = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.IsDynamicLineFunction = true;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.GradingPointKey = new Key16(16302);
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.Key = new Key16(30200);	
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.ItemColor = new DataColor("#ffffffa4");

		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.FadeOut.Width = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.StitchLengthBorderWidthFront = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.StitchLengthBorderWidthRear = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.StitchLengthBorderKeyFront = new Key16();
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.StitchLengthBorderKeyRear = new Key16();
		_d1a1aebdff9a4905b9dd1cb4777e1c9e.AddOrSet(_06ddc97cc9dd4b2e8b7fbcb0b586f10c);
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c = _d1a1aebdff9a4905b9dd1cb4777e1c9e.CreateItem();

		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSteppingXInStitches = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSteppingYInStitches = 190;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeXInStitches = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeYInStitches = 190;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeXInCm = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeYInCm = 50;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.SteppingFactorHandKnitting = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.IsDynamicLineFunction = true;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.GradingPointKey = new Key16(16303);
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.Key = new Key16(30300);	
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.ItemColor = new DataColor("#ffb88238");

		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.FadeOut.Width = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.StitchLengthBorderWidthFront = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.StitchLengthBorderWidthRear = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.StitchLengthBorderKeyFront = new Key16();
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.StitchLengthBorderKeyRear = new Key16();
		_d1a1aebdff9a4905b9dd1cb4777e1c9e.AddOrSet(_06ddc97cc9dd4b2e8b7fbcb0b586f10c);
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c = _d1a1aebdff9a4905b9dd1cb4777e1c9e.CreateItem();

		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineLocationForMainLine = LineLocation.RightHalf;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSteppingXInStitches = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSteppingYInStitches = 190;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeXInStitches = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeYInStitches = 190;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeXInCm = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeYInCm = 50;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.SteppingFactorHandKnitting = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.IsDynamicLineFunction = true;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.GradingPointKey = new Key16(16304);
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.Key = new Key16(30400);	
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.ItemColor = new DataColor("#ff98984b");

		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.FadeOut.Width = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.StitchLengthBorderWidthFront = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.StitchLengthBorderWidthRear = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.StitchLengthBorderKeyFront = new Key16();
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.StitchLengthBorderKeyRear = new Key16();
		_d1a1aebdff9a4905b9dd1cb4777e1c9e.AddOrSet(_06ddc97cc9dd4b2e8b7fbcb0b586f10c);
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c = _d1a1aebdff9a4905b9dd1cb4777e1c9e.CreateItem();

		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSteppingXInStitches = -80;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSteppingYInStitches = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeXInStitches = -80;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeYInStitches = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeXInCm = -25;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeYInCm = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.SteppingFactorHandKnitting = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.GradingPointKey = new Key16(16305);
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.Key = new Key16(30500);	
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.ItemColor = new DataColor("#ff8c8c46");

		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.FadeOut.Width = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.StitchLengthBorderWidthFront = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.StitchLengthBorderWidthRear = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.StitchLengthBorderKeyFront = new Key16();
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.StitchLengthBorderKeyRear = new Key16();
		_d1a1aebdff9a4905b9dd1cb4777e1c9e.AddOrSet(_06ddc97cc9dd4b2e8b7fbcb0b586f10c);
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c = _d1a1aebdff9a4905b9dd1cb4777e1c9e.CreateItem();

		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineLocationForMainLine = LineLocation.RightHalf;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSteppingXInStitches = -80;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSteppingYInStitches = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeXInStitches = -80;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeYInStitches = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeXInCm = -25;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.LineSizeYInCm = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.SteppingFactorHandKnitting = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.GradingPointKey = new Key16(16306);
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.Key = new Key16(30600);	
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.ItemColor = new DataColor("#ffc0dcc0");

		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.FadeOut.Width = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.StitchLengthBorderWidthFront = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.StitchLengthBorderWidthRear = 0;
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.StitchLengthBorderKeyFront = new Key16();
		_06ddc97cc9dd4b2e8b7fbcb0b586f10c.StitchLengthBorderKeyRear = new Key16();
		_d1a1aebdff9a4905b9dd1cb4777e1c9e.AddOrSet(_06ddc97cc9dd4b2e8b7fbcb0b586f10c);
		var _d9aa811f3fd041b7bbcad3379a629b12 = backSingleShape.TableShapeMark;
	
		// Mark 1 on the back piece sits at 65469, the fixed origin point of piece 66. It is added
		// to the table read from backSingleShape, not to the front shape's table.
		shapeMark = _d9aa811f3fd041b7bbcad3379a629b12.CreateItem();
		shapeMark.GradingPointKey = new Key16(65469);
		shapeMark.MarkContentKind = MarkContentKind.KnittingElement;
		shapeMark.OriginPointAllSizes = OriginKind.FixedSizeType;
		shapeMark.Key = new Key16(1);
		_d9aa811f3fd041b7bbcad3379a629b12.AddOrSet(shapeMark);
		}
	}
}
