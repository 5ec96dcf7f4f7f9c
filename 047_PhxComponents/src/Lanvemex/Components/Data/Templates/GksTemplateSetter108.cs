/*
 * Writes one fixed template into the IShapeCollection passed to SetTemplateData, in a fixed order.
 * It selects a shape size and fills the grading tables: a measurement, three formulas, thirteen
 * dimensionings, grading points and two fabric pieces. It then extends the existing shape of
 * fabric piece 52 with new lines, a triangle element and marks, and creates shapes for pieces 61
 * and 66 with their own lines and marks. Items refer to each other only by keys. One size GUID
 * ties the selection, every size-specific entry and the shape lookup together. The size, the
 * piece-52 shape and grading point 65483 are looked up in the collection as passed in, not created
 * here.
 */
using System;
using System.Runtime.InteropServices;
using Phx.Components;
using Phx.Components.Data.Templates;  
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData;
using System.Linq;

namespace Phx.Components.Data.Templates
{
	/// <summary>
	/// The System.Runtime.InteropServices Guid attribute gives the type a fixed identifier that
	/// Type.GUID reports. Keep it stable, since it does not follow renames of the class or
	/// namespace.
	/// </summary>
	[Guid("723a4394-f28a-4ad5-a4c0-b7a7cbfa57ea")]
	public sealed class GksTemplateSetter108 : IGksTemplateSetter
	{
		/// <inheritdoc />
		public void SetTemplateData(IShapeCollection shapeData)
		{
			// Selects the shape size that every later step works on. The same GUID reappears in
			// each size-specific entry and in the ShapeSizes lookup before the shape edits.
			// Guid.Parse and new Guid give equal values for the same string, so the mixed forms
			// match. If this value changes, every copy must change with it.
			shapeData.Grading.SelectedShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
			// Tables
			// --------------------------------------------------------------------------------------------
			// Measurement
			        {
				// The measurement block adds one entry, 5700, to the grading measurement table.
				// Like every table in this method, the item is made with CreateItem, filled, and
				// only then stored with AddOrSet under its Key.
				var t = shapeData.Grading.TableMeasurement;
				var item = t.CreateItem();
				item.IsPrintOut = true;
				// Every item this method writes to the grading tables gets this same
				// ShapeTypeControlId: the measurement, formulas, dimensionings, grading points and
				// fabric pieces. Shape lines and shape marks do not set it.
				item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
				item.Key = Key16.Parse("5700");
				item.Description = "gid:{27c87e65-03f1-45f2-a909-0c2ca49123a0}";
				
				// The size-specific record is created by the item, given the selected size and a
				// length, and attached with AddSizeSpecificMeasurementOrFormulaData. This method
				// adds values for no other size.
				var sizeData = item.CreateSizeSpecificMeasurementOrFormulaData();
				sizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
				// The measurement gets a concrete length of 8 cm for the selected size. The three
				// formulas below get -1 instead.
				sizeData.LengthInCm = 8d;
				item.AddSizeSpecificMeasurementOrFormulaData(sizeData);
				
				// AddOrSet stores the item under key 5700. No formula or dimensioning in this
				// method refers to 5700; the measurement keys they use are 6200, 7500, 7600, 7700
				// and 7800.
				t.AddOrSet(item);
			}
			
			// Formula
			        {
				// Formula block with three formulas: 16500, 18200 and 18300. Each has an
				// expression string, the list of keys that expression reads, and one size-specific
				// entry. The same item variable is reused, so each formula is stored with AddOrSet
				// before the next CreateItem replaces the reference.
				var t = shapeData.Grading.TableFormula;
				ITableItemRefFormula item;
				item = t.CreateItem();
				// 16500 doubles the sum of three formula values. With F18200 = 6, F18300 = 7 and
				// F17500 = 5 it yields 6*2 + 7*2 + 5*2 = 36. Two of its inputs, 18200 and 18300,
				// are defined further down in this block, so the table holds forward references by
				// key.
				item.FormulaExpression = "[F18200]*2+[F18300]*2+[F17500]*2";
				// The reference list mirrors the bracketed names in the expression, in the same
				// order. Each [F…] becomes a reference built with false, with the number after F
				// as its Key16. Keep the list and the expression in step when editing either.
				item.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[] {
					new UsedMeasurementOrFormulaReference(false, new Key16(18200)),
					new UsedMeasurementOrFormulaReference(false, new Key16(18300)),
					new UsedMeasurementOrFormulaReference(false, new Key16(17500)),
				};
				item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
				item.Key = Key16.Parse("16500");
				item.Description = "gid:{23b25722-92bb-448f-9078-2a7b43669c98}";
				
				var sizeData = item.CreateSizeSpecificMeasurementOrFormulaData();
				sizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
				// All three formulas get -1d for the selected size, where the measurement got a
				// concrete 8.
				sizeData.LengthInCm = -1d;
				item.AddSizeSpecificMeasurementOrFormulaData(sizeData);
				
				t.AddOrSet(item);
				
				// Reuses item for a fresh entry. The previous formula was already handed to
				// AddOrSet, so only the local reference is replaced.
				item = t.CreateItem();
				// 18200 takes the hypotenuse of a right triangle whose legs are F16300 and half
				// the difference between F16100 and F17900. It adds half of F17900 and subtracts
				// half of M7800. Example: F16300 = 4, F16100 = 10, F17900 = 4, M7800 = 2 gives
				// Sqrt(16 + 9) = 5, then 5 + 2 − 1 = 6.
				item.FormulaExpression = "Sqrt(Pow([F16300],2)+Pow(([F16100]-[F17900])/2,2))+[F17900]/2-[M7800]/2";
				// F17900 appears twice in the expression and is listed twice, keeping one entry
				// per occurrence. M7800 is the only reference built with true and the only name in
				// these expressions that starts with M rather than F.
				item.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[] {
					new UsedMeasurementOrFormulaReference(false, new Key16(16300)),
					new UsedMeasurementOrFormulaReference(false, new Key16(16100)),
					new UsedMeasurementOrFormulaReference(false, new Key16(17900)),
					new UsedMeasurementOrFormulaReference(false, new Key16(17900)),
					new UsedMeasurementOrFormulaReference(true, new Key16(7800)),
				};
				item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
				item.Key = Key16.Parse("18200");
				item.Description = "gid:{b319a93d-f588-4c7e-932c-182abff9b6cf}";
				
				sizeData = item.CreateSizeSpecificMeasurementOrFormulaData();
				sizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
				sizeData.LengthInCm = -1d;
				item.AddSizeSpecificMeasurementOrFormulaData(sizeData);
				
				t.AddOrSet(item);
				
				item = t.CreateItem();
				// 18300 is half of F16200 plus [P0.1]. With F16200 = 12 it is 6 plus whatever
				// [P0.1] resolves to.
				item.FormulaExpression = "[F16200]/2+[P0.1]";
				// Only F16200 is listed here. [P0.1] gets no reference entry, since the lists in
				// this block contain only F and M names.
				item.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[] {
					new UsedMeasurementOrFormulaReference(false, new Key16(16200)),
				};
				item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
				item.Key = Key16.Parse("18300");
				item.Description = "gid:{0c75f80a-b397-4da8-998d-f74b41b9a9c0}";
				
				sizeData = item.CreateSizeSpecificMeasurementOrFormulaData();
				sizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
				sizeData.LengthInCm = -1d;
				item.AddSizeSpecificMeasurementOrFormulaData(sizeData);
				
				t.AddOrSet(item);
			}
			
			// Dimensioning
			        {
				// Dimensioning block with thirteen entries. Each ties a fabric piece to either a
				// formula (FormulaKey) or a measurement (MeasurementKey), with one size-specific
				// record and one or more spans between two grading points. Each item key is the
				// formula or measurement key plus the fabric piece key, for example 16100 + 52 =
				// 16152 and 7800 + 66 = 7866.
				var t = shapeData.Grading.TableDimensioning;
				ITableItemRefDimensioning item;
				item = t.CreateItem();
				// IsHorizontal is set only on 16152, 17952, 7552, 7852, 16561 and 7766. The other
				// entries keep whatever value CreateItem gives them.
				item.IsHorizontal = true;
				item.FabricPieceKey = Key16.Parse("52");
				item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
				item.Key = Key16.Parse("16152");
				// 16152 dimensions formula 16100, which formula 18200 reads. Each entry in this
				// block sets exactly one of FormulaKey or MeasurementKey, never both.
				item.FormulaKey = Key16.Parse("16100");
				
				// No corrections are set on this size record. Only 16352 and 7852 set
				// CorrectionInCm and CorrectionInStitches.
				var sizeData = item.CreateSizeSpecificDimensioningData();
				sizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
				item.AddSizeSpecificDimensioningData(sizeData);
				
				// The span runs from grading point 2387 to 2388, a pair that mirror each other
				// about 2380, so this horizontal dimension crosses the mirror axis. Factor is 1 on
				// every span in this method; only Offset varies, here 13.
				var concreteData = item.CreateConcreteDimensioningData();
				concreteData.StartGradingPointKey = Key16.Parse("2387");
				concreteData.EndGradingPointKey = Key16.Parse("2388");
				concreteData.Factor = 1;
				concreteData.Offset = 13;
				
				// The span is attached before AddOrSet stores the item. Every dimensioning entry
				// follows this same create, fill, attach, store order.
				item.AddConcreteDimensioningData(concreteData);
				t.AddOrSet(item);
				
				item = t.CreateItem();
				item.FabricPieceKey = Key16.Parse("52");
				item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
				item.Key = Key16.Parse("16352");
				item.FormulaKey = Key16.Parse("16300");
				
				sizeData = item.CreateSizeSpecificDimensioningData();
				sizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
				// 16352 corrects the selected size by 0.7 cm and 3 stitches, giving the value in
				// both units. 7852 uses the same scheme with −0.5 cm and −3 stitches.
				sizeData.CorrectionInCm = 0.7;
				sizeData.CorrectionInStitches = 3;
				item.AddSizeSpecificDimensioningData(sizeData);
				
				concreteData = item.CreateConcreteDimensioningData();
				concreteData.StartGradingPointKey = Key16.Parse("2388");
				concreteData.EndGradingPointKey = Key16.Parse("2384");
				concreteData.Factor = 1;
				concreteData.Offset = 0;
				
				item.AddConcreteDimensioningData(concreteData);
				t.AddOrSet(item);
				
				item = t.CreateItem();
				// 17351 belongs to fabric piece 51 and carries two spans: 1301→1345 with Offset −9
				// and 1347→1301 with Offset 0. The second span runs toward the shared point 1301
				// rather than away from it.
				item.FabricPieceKey = Key16.Parse("51");
				item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
				item.Key = Key16.Parse("17351");
				item.FormulaKey = Key16.Parse("17300");
				
				sizeData = item.CreateSizeSpecificDimensioningData();
				sizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
				item.AddSizeSpecificDimensioningData(sizeData);
				
				concreteData = item.CreateConcreteDimensioningData();
				concreteData.StartGradingPointKey = Key16.Parse("1301");
				concreteData.EndGradingPointKey = Key16.Parse("1345");
				concreteData.Factor = 1;
				concreteData.Offset = -9;
				
				item.AddConcreteDimensioningData(concreteData);
				
				concreteData = item.CreateConcreteDimensioningData();
				concreteData.StartGradingPointKey = Key16.Parse("1347");
				concreteData.EndGradingPointKey = Key16.Parse("1301");
				concreteData.Factor = 1;
				concreteData.Offset = 0;
				
				item.AddConcreteDimensioningData(concreteData);
				t.AddOrSet(item);
				
				item = t.CreateItem();
				item.FabricPieceKey = Key16.Parse("52");
				item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
				// 17252 has four spans that all start at 2301 and end at 2345, 2361, 2387 and
				// 2389, with offsets −9, 0, −9 and −9.
				item.Key = Key16.Parse("17252");
				item.FormulaKey = Key16.Parse("17200");
				
				sizeData = item.CreateSizeSpecificDimensioningData();
				sizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
				item.AddSizeSpecificDimensioningData(sizeData);
				
				concreteData = item.CreateConcreteDimensioningData();
				concreteData.StartGradingPointKey = Key16.Parse("2301");
				concreteData.EndGradingPointKey = Key16.Parse("2345");
				concreteData.Factor = 1;
				concreteData.Offset = -9;
				
				item.AddConcreteDimensioningData(concreteData);
				
				concreteData = item.CreateConcreteDimensioningData();
				concreteData.StartGradingPointKey = Key16.Parse("2301");
				concreteData.EndGradingPointKey = Key16.Parse("2361");
				concreteData.Factor = 1;
				concreteData.Offset = 0;
				
				item.AddConcreteDimensioningData(concreteData);
				
				concreteData = item.CreateConcreteDimensioningData();
				concreteData.StartGradingPointKey = Key16.Parse("2301");
				concreteData.EndGradingPointKey = Key16.Parse("2387");
				concreteData.Factor = 1;
				concreteData.Offset = -9;
				
				item.AddConcreteDimensioningData(concreteData);
				
				concreteData = item.CreateConcreteDimensioningData();
				concreteData.StartGradingPointKey = Key16.Parse("2301");
				concreteData.EndGradingPointKey = Key16.Parse("2389");
				concreteData.Factor = 1;
				concreteData.Offset = -9;
				
				item.AddConcreteDimensioningData(concreteData);
				t.AddOrSet(item);
				
				item = t.CreateItem();
				// 17952 is horizontal across 2385 and 2386, another pair mirrored about 2380, with
				// Offset 10. It dimensions formula 17900, which formula 18200 reads twice.
				item.IsHorizontal = true;
				item.FabricPieceKey = Key16.Parse("52");
				item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
				item.Key = Key16.Parse("17952");
				item.FormulaKey = Key16.Parse("17900");
				
				sizeData = item.CreateSizeSpecificDimensioningData();
				sizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
				item.AddSizeSpecificDimensioningData(sizeData);
				
				concreteData = item.CreateConcreteDimensioningData();
				concreteData.StartGradingPointKey = Key16.Parse("2385");
				concreteData.EndGradingPointKey = Key16.Parse("2386");
				concreteData.Factor = 1;
				concreteData.Offset = 10;
				
				item.AddConcreteDimensioningData(concreteData);
				t.AddOrSet(item);
				
				item = t.CreateItem();
				item.IsHorizontal = true;
				item.FabricPieceKey = Key16.Parse("52");
				item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
				item.Key = Key16.Parse("7552");
				// From here on, several entries use MeasurementKey instead of FormulaKey: 7500,
				// 7800, 7700, 7600 and 6200.
				item.MeasurementKey = Key16.Parse("7500");
				
				sizeData = item.CreateSizeSpecificDimensioningData();
				sizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
				item.AddSizeSpecificDimensioningData(sizeData);
				
				concreteData = item.CreateConcreteDimensioningData();
				concreteData.StartGradingPointKey = Key16.Parse("2388");
				concreteData.EndGradingPointKey = Key16.Parse("2346");
				concreteData.Factor = 1;
				concreteData.Offset = 3;
				
				item.AddConcreteDimensioningData(concreteData);
				t.AddOrSet(item);
				
				item = t.CreateItem();
				item.IsHorizontal = true;
				item.FabricPieceKey = Key16.Parse("52");
				item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
				item.Key = Key16.Parse("7852");
				// 7852 dimensions measurement 7800, the value formula 18200 subtracts half of. Its
				// two spans, 2381→2382 and 2383→2384, each cross a mirrored pair, with offsets −2
				// and 4.
				item.MeasurementKey = Key16.Parse("7800");
				
				sizeData = item.CreateSizeSpecificDimensioningData();
				sizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
				sizeData.CorrectionInCm = -0.5;
				sizeData.CorrectionInStitches = -3;
				item.AddSizeSpecificDimensioningData(sizeData);
				
				concreteData = item.CreateConcreteDimensioningData();
				concreteData.StartGradingPointKey = Key16.Parse("2381");
				concreteData.EndGradingPointKey = Key16.Parse("2382");
				concreteData.Factor = 1;
				concreteData.Offset = -2;
				
				item.AddConcreteDimensioningData(concreteData);
				
				concreteData = item.CreateConcreteDimensioningData();
				concreteData.StartGradingPointKey = Key16.Parse("2383");
				concreteData.EndGradingPointKey = Key16.Parse("2384");
				concreteData.Factor = 1;
				concreteData.Offset = 4;
				
				item.AddConcreteDimensioningData(concreteData);
				t.AddOrSet(item);
				
				item = t.CreateItem();
				item.FabricPieceKey = Key16.Parse("52");
				item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
				item.Key = Key16.Parse("7752");
				// 7752 spans 2382→2384 with Offset 4. The same measurement, 7700, is dimensioned
				// on piece 66 as 7766.
				item.MeasurementKey = Key16.Parse("7700");
				
				sizeData = item.CreateSizeSpecificDimensioningData();
				sizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
				item.AddSizeSpecificDimensioningData(sizeData);
				
				concreteData = item.CreateConcreteDimensioningData();
				concreteData.StartGradingPointKey = Key16.Parse("2382");
				concreteData.EndGradingPointKey = Key16.Parse("2384");
				concreteData.Factor = 1;
				concreteData.Offset = 4;
				
				item.AddConcreteDimensioningData(concreteData);
				t.AddOrSet(item);
				
				item = t.CreateItem();
				// 7661 moves to fabric piece 61, whose grading points below are 11301–11312. It
				// has one span, 11304→11306, with Offset 5.
				item.FabricPieceKey = Key16.Parse("61");
				item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
				item.Key = Key16.Parse("7661");
				item.MeasurementKey = Key16.Parse("7600");
				
				sizeData = item.CreateSizeSpecificDimensioningData();
				sizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
				item.AddSizeSpecificDimensioningData(sizeData);
				
				concreteData = item.CreateConcreteDimensioningData();
				concreteData.StartGradingPointKey = Key16.Parse("11304");
				concreteData.EndGradingPointKey = Key16.Parse("11306");
				concreteData.Factor = 1;
				concreteData.Offset = 5;
				
				item.AddConcreteDimensioningData(concreteData);
				t.AddOrSet(item);
				
				item = t.CreateItem();
				item.IsHorizontal = true;
				item.FabricPieceKey = Key16.Parse("61");
				item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
				// 16561 dimensions formula 16500 on piece 61 across that piece's three mirrored
				// pairs, 11301/11302, 11303/11304 and 11305/11306, with offsets −4, 6 and 10.
				item.Key = Key16.Parse("16561");
				item.FormulaKey = Key16.Parse("16500");
				
				sizeData = item.CreateSizeSpecificDimensioningData();
				sizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
				item.AddSizeSpecificDimensioningData(sizeData);
				
				concreteData = item.CreateConcreteDimensioningData();
				concreteData.StartGradingPointKey = Key16.Parse("11301");
				concreteData.EndGradingPointKey = Key16.Parse("11302");
				concreteData.Factor = 1;
				concreteData.Offset = -4;
				
				item.AddConcreteDimensioningData(concreteData);
				
				concreteData = item.CreateConcreteDimensioningData();
				concreteData.StartGradingPointKey = Key16.Parse("11303");
				concreteData.EndGradingPointKey = Key16.Parse("11304");
				concreteData.Factor = 1;
				concreteData.Offset = 6;
				
				item.AddConcreteDimensioningData(concreteData);
				
				concreteData = item.CreateConcreteDimensioningData();
				concreteData.StartGradingPointKey = Key16.Parse("11305");
				concreteData.EndGradingPointKey = Key16.Parse("11306");
				concreteData.Factor = 1;
				concreteData.Offset = 10;
				
				item.AddConcreteDimensioningData(concreteData);
				t.AddOrSet(item);
				
				item = t.CreateItem();
				item.FabricPieceKey = Key16.Parse("61");
				item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
				// 6261 has five spans from 11301: one to 11305 and four to 11307–11310, all with
				// Offset −4. Points 11307–11310 are created below with no dependencies.
				item.Key = Key16.Parse("6261");
				item.MeasurementKey = Key16.Parse("6200");
				
				sizeData = item.CreateSizeSpecificDimensioningData();
				sizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
				item.AddSizeSpecificDimensioningData(sizeData);
				
				concreteData = item.CreateConcreteDimensioningData();
				concreteData.StartGradingPointKey = Key16.Parse("11301");
				concreteData.EndGradingPointKey = Key16.Parse("11305");
				concreteData.Factor = 1;
				concreteData.Offset = -4;
				
				item.AddConcreteDimensioningData(concreteData);
				
				concreteData = item.CreateConcreteDimensioningData();
				concreteData.StartGradingPointKey = Key16.Parse("11301");
				concreteData.EndGradingPointKey = Key16.Parse("11307");
				concreteData.Factor = 1;
				concreteData.Offset = -4;
				
				item.AddConcreteDimensioningData(concreteData);
				
				concreteData = item.CreateConcreteDimensioningData();
				concreteData.StartGradingPointKey = Key16.Parse("11301");
				concreteData.EndGradingPointKey = Key16.Parse("11308");
				concreteData.Factor = 1;
				concreteData.Offset = -4;
				
				item.AddConcreteDimensioningData(concreteData);
				
				concreteData = item.CreateConcreteDimensioningData();
				concreteData.StartGradingPointKey = Key16.Parse("11301");
				concreteData.EndGradingPointKey = Key16.Parse("11309");
				concreteData.Factor = 1;
				concreteData.Offset = -4;
				
				item.AddConcreteDimensioningData(concreteData);
				
				concreteData = item.CreateConcreteDimensioningData();
				concreteData.StartGradingPointKey = Key16.Parse("11301");
				concreteData.EndGradingPointKey = Key16.Parse("11310");
				concreteData.Factor = 1;
				concreteData.Offset = -4;
				
				item.AddConcreteDimensioningData(concreteData);
				t.AddOrSet(item);
				
				item = t.CreateItem();
				item.FabricPieceKey = Key16.Parse("66");
				item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
				// 7866 dimensions measurement 7800 again, now on piece 66, whose grading points
				// are 16301–16306. Its different item key keeps it apart from 7852.
				item.Key = Key16.Parse("7866");
				item.MeasurementKey = Key16.Parse("7800");
				
				sizeData = item.CreateSizeSpecificDimensioningData();
				sizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
				item.AddSizeSpecificDimensioningData(sizeData);
				
				concreteData = item.CreateConcreteDimensioningData();
				concreteData.StartGradingPointKey = Key16.Parse("16301");
				concreteData.EndGradingPointKey = Key16.Parse("16303");
				concreteData.Factor = 1;
				concreteData.Offset = -4;
				
				item.AddConcreteDimensioningData(concreteData);
				
				concreteData = item.CreateConcreteDimensioningData();
				concreteData.StartGradingPointKey = Key16.Parse("16301");
				concreteData.EndGradingPointKey = Key16.Parse("16305");
				concreteData.Factor = 1;
				concreteData.Offset = -4;
				
				item.AddConcreteDimensioningData(concreteData);
				t.AddOrSet(item);
				
				item = t.CreateItem();
				item.IsHorizontal = true;
				item.FabricPieceKey = Key16.Parse("66");
				item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
				item.Key = Key16.Parse("7766");
				// 7766 is horizontal across the mirrored pairs 16301/16302 and 16303/16304, with
				// offsets −4 and 4.
				item.MeasurementKey = Key16.Parse("7700");
				
				sizeData = item.CreateSizeSpecificDimensioningData();
				sizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
				item.AddSizeSpecificDimensioningData(sizeData);
				
				concreteData = item.CreateConcreteDimensioningData();
				concreteData.StartGradingPointKey = Key16.Parse("16301");
				concreteData.EndGradingPointKey = Key16.Parse("16302");
				concreteData.Factor = 1;
				concreteData.Offset = -4;
				
				item.AddConcreteDimensioningData(concreteData);
				
				concreteData = item.CreateConcreteDimensioningData();
				concreteData.StartGradingPointKey = Key16.Parse("16303");
				concreteData.EndGradingPointKey = Key16.Parse("16304");
				concreteData.Factor = 1;
				concreteData.Offset = 4;
				
				item.AddConcreteDimensioningData(concreteData);
				t.AddOrSet(item);
			}
			
			// GradingPoints
			        {
				// Grading point block. Most points carry a Mirror dependency with vertical
				// orientation that names their partner, and each partner names the point back. For
				// piece 52, most pairs also name 2380 as the mirror axis. Position dependencies
				// name one other point for a given orientation.
				var t = shapeData.Grading.TableGradingPoint;
				ITableItemRefGradingPoint item;
				item = t.CreateItem();
				item.FabricPieceKey = Key16.Parse("52");
				
				var dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
				dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
				dependency.KindMirrorGradingPointMirrored = Key16.Parse("2362");
				item.AddDependency(dependency);
				
				item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
				item.Key = Key16.Parse("2361");
				t.AddOrSet(item);
				
				item = t.CreateItem();
				item.FabricPieceKey = Key16.Parse("52");
				
				dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
				dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
				dependency.KindMirrorGradingPointMirrored = Key16.Parse("2361");
				item.AddDependency(dependency);
				
				item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
				item.Key = Key16.Parse("2362");
				t.AddOrSet(item);
				
				item = t.CreateItem();
				item.FabricPieceKey = Key16.Parse("52");
				item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
				item.Key = Key16.Parse("2380");
				// 2380 is the only point here with OriginKind.ShapeCenter. It is the axis named by
				// every mirror pair from 2381 to 2390, the origin of the additional triangle
				// element, and the grading point of the free shape mark of piece 52.
				item.OriginKind = OriginKind.ShapeCenter;
				// This point is stored before its dependencies are built, and the AddDependency
				// calls that follow act on the same item reference. Every other point created in
				// this block is stored last, after its dependencies.
				t.AddOrSet(item);
				
				// Five Axis dependencies follow, one per mirrored pair from 2381/2382 to
				// 2389/2390. These are the same pairs that name 2380 as their mirror axis.
				dependency = item.CreateDependency(GradingPointDependendyKind.Axis);
				dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
				dependency.KindAxisGradingPoint1 = Key16.Parse("2381");
				dependency.KindAxisGradingPoint2 = Key16.Parse("2382");
				item.AddDependency(dependency);
				
				dependency = item.CreateDependency(GradingPointDependendyKind.Axis);
				dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
				dependency.KindAxisGradingPoint1 = Key16.Parse("2383");
				dependency.KindAxisGradingPoint2 = Key16.Parse("2384");
				item.AddDependency(dependency);
				
				dependency = item.CreateDependency(GradingPointDependendyKind.Axis);
				dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
				dependency.KindAxisGradingPoint1 = Key16.Parse("2385");
				dependency.KindAxisGradingPoint2 = Key16.Parse("2386");
				item.AddDependency(dependency);
				
				dependency = item.CreateDependency(GradingPointDependendyKind.Axis);
				dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
				dependency.KindAxisGradingPoint1 = Key16.Parse("2387");
				dependency.KindAxisGradingPoint2 = Key16.Parse("2388");
				item.AddDependency(dependency);
				
				dependency = item.CreateDependency(GradingPointDependendyKind.Axis);
				dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
				dependency.KindAxisGradingPoint1 = Key16.Parse("2389");
				dependency.KindAxisGradingPoint2 = Key16.Parse("2390");
				item.AddDependency(dependency);
				
				// Vertically, 2380 follows 65483, and 65483 gets a vertical Position dependency on
				// 2380 a few steps later.
				dependency = item.CreateDependency(GradingPointDependendyKind.Position);
				dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
				dependency.KindPositionGradingPoint = Key16.Parse("65483");
				item.AddDependency(dependency);
				
				// Horizontally, 2380 follows 2381, and 2381 gets a horizontal Position dependency
				// on 2380 in return.
				dependency = item.CreateDependency(GradingPointDependendyKind.Position);
				dependency.Orientation = GradingPointDependencyOrientation.OnHorizontalAxis;
				dependency.KindPositionGradingPoint = Key16.Parse("2381");
				item.AddDependency(dependency);
				
				// The indexer fetches the existing point 65483 instead of creating one. The
				// dependency is added to that item, and no AddOrSet follows.
				item = t[Key16.Parse("65483")];
				dependency = item.CreateDependency(GradingPointDependendyKind.Position);
				dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
				dependency.KindPositionGradingPoint = Key16.Parse("2380");
				item.AddDependency(dependency);
				
				item = t.CreateItem();
				item.FabricPieceKey = Key16.Parse("52");
				
				dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
				dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
				dependency.KindMirrorGradingPointMirrored = Key16.Parse("2382");
				// From here, the piece-52 mirror dependencies also name 2380 as their axis. 2381
				// and 2382 name each other as the mirrored point.
				dependency.KindMirrorGradingPointAxis = Key16.Parse("2380");
				item.AddDependency(dependency);

				dependency = item.CreateDependency(GradingPointDependendyKind.Position);
				dependency.Orientation = GradingPointDependencyOrientation.OnHorizontalAxis;
				dependency.KindPositionGradingPoint = Key16.Parse("2380");
				item.AddDependency(dependency);
				
				item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
				item.Key = Key16.Parse("2381");
				t.AddOrSet(item);
				
				item = t.CreateItem();
				item.FabricPieceKey = Key16.Parse("52");
				
				dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
				dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
				dependency.KindMirrorGradingPointMirrored = Key16.Parse("2381");
				dependency.KindMirrorGradingPointAxis = Key16.Parse("2380");
				item.AddDependency(dependency);
				
				item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
				item.Key = Key16.Parse("2382");
				t.AddOrSet(item);
				
				item = t.CreateItem();
				item.FabricPieceKey = Key16.Parse("52");
				
				dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
				dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
				dependency.KindMirrorGradingPointMirrored = Key16.Parse("2384");
				dependency.KindMirrorGradingPointAxis = Key16.Parse("2380");
				item.AddDependency(dependency);
				
				item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
				item.Key = Key16.Parse("2383");
				t.AddOrSet(item);
				
				item = t.CreateItem();
				item.FabricPieceKey = Key16.Parse("52");
				
				dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
				dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
				dependency.KindMirrorGradingPointMirrored = Key16.Parse("2383");
				dependency.KindMirrorGradingPointAxis = Key16.Parse("2380");
				item.AddDependency(dependency);
				
				// 2384 also follows 2386 horizontally, and 2386 follows 2384, so their horizontal
				// positions are defined in terms of each other.
				dependency = item.CreateDependency(GradingPointDependendyKind.Position);
				dependency.Orientation = GradingPointDependencyOrientation.OnHorizontalAxis;
				dependency.KindPositionGradingPoint = Key16.Parse("2386");
				item.AddDependency(dependency);
				
				item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
				item.Key = Key16.Parse("2384");
				t.AddOrSet(item);
				
				item = t.CreateItem();
				item.FabricPieceKey = Key16.Parse("52");
				
				dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
				dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
				dependency.KindMirrorGradingPointMirrored = Key16.Parse("2386");
				dependency.KindMirrorGradingPointAxis = Key16.Parse("2380");
				item.AddDependency(dependency);
				
				item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
				item.Key = Key16.Parse("2385");
				t.AddOrSet(item);
				
				item = t.CreateItem();
				item.FabricPieceKey = Key16.Parse("52");
				
				dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
				dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
				dependency.KindMirrorGradingPointMirrored = Key16.Parse("2385");
				dependency.KindMirrorGradingPointAxis = Key16.Parse("2380");
				item.AddDependency(dependency);
				
				dependency = item.CreateDependency(GradingPointDependendyKind.Position);
				dependency.Orientation = GradingPointDependencyOrientation.OnHorizontalAxis;
				dependency.KindPositionGradingPoint = Key16.Parse("2384");
				item.AddDependency(dependency);
				
				item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
				item.Key = Key16.Parse("2386");
				t.AddOrSet(item);
				
				item = t.CreateItem();
				item.FabricPieceKey = Key16.Parse("52");
				
				dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
				dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
				dependency.KindMirrorGradingPointMirrored = Key16.Parse("2388");
				dependency.KindMirrorGradingPointAxis = Key16.Parse("2380");
				item.AddDependency(dependency);
				
				item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
				item.Key = Key16.Parse("2387");
				t.AddOrSet(item);
				
				item = t.CreateItem();
				item.FabricPieceKey = Key16.Parse("52");
				
				dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
				dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
				dependency.KindMirrorGradingPointMirrored = Key16.Parse("2387");
				dependency.KindMirrorGradingPointAxis = Key16.Parse("2380");
				item.AddDependency(dependency);
				
				item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
				item.Key = Key16.Parse("2388");
				t.AddOrSet(item);
				
				item = t.CreateItem();
				item.FabricPieceKey = Key16.Parse("52");
				
				dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
				dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
				dependency.KindMirrorGradingPointMirrored = Key16.Parse("2390");
				dependency.KindMirrorGradingPointAxis = Key16.Parse("2380");
				item.AddDependency(dependency);
				
				item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
				item.Key = Key16.Parse("2389");
				t.AddOrSet(item);
				
				item = t.CreateItem();
				item.FabricPieceKey = Key16.Parse("52");
				
				dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
				dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
				dependency.KindMirrorGradingPointMirrored = Key16.Parse("2389");
				dependency.KindMirrorGradingPointAxis = Key16.Parse("2380");
				item.AddDependency(dependency);
				
				item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
				item.Key = Key16.Parse("2390");
				t.AddOrSet(item);
				
				item = t.CreateItem();
				item.FabricPieceKey = Key16.Parse("61");
				item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
				// 65474 is the ShapeBorder point of piece 61, and the ShapeBorder shape mark 1 of
				// that piece sits on it. Its Position dependency on 11301 sets no Orientation, so
				// it keeps whatever CreateDependency assigns; 11301 names 65474 the same way.
				item.OriginKind = OriginKind.ShapeBorder;
				
				dependency = item.CreateDependency(GradingPointDependendyKind.Position);
				dependency.KindPositionGradingPoint = Key16.Parse("11301");
				item.AddDependency(dependency);
				item.Key = Key16.Parse("65474");
				t.AddOrSet(item);
				
				item = t.CreateItem();
				item.FabricPieceKey = Key16.Parse("61");
				
				// 11301 mirrors 11302 and names 65474 through a Position dependency. The piece-61
				// mirrors give no axis point.
				dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
				dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
				dependency.KindMirrorGradingPointMirrored = Key16.Parse("11302");
				item.AddDependency(dependency);
				
				item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
				dependency = item.CreateDependency(GradingPointDependendyKind.Position);
				dependency.KindPositionGradingPoint = Key16.Parse("65474");
				item.AddDependency(dependency);
				item.Key = Key16.Parse("11301");
				t.AddOrSet(item);
				
				item = t.CreateItem();
				item.FabricPieceKey = Key16.Parse("61");
				
				dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
				dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
				dependency.KindMirrorGradingPointMirrored = Key16.Parse("11304");
				item.AddDependency(dependency);
				
				item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
				item.Key = Key16.Parse("11303");
				t.AddOrSet(item);
				
				item = t.CreateItem();
				item.FabricPieceKey = Key16.Parse("61");
				
				dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
				dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
				dependency.KindMirrorGradingPointMirrored = Key16.Parse("11301");
				item.AddDependency(dependency);
				
				item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
				item.Key = Key16.Parse("11302");
				t.AddOrSet(item);
				
				item = t.CreateItem();
				item.FabricPieceKey = Key16.Parse("61");
				
				dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
				dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
				dependency.KindMirrorGradingPointMirrored = Key16.Parse("11303");
				item.AddDependency(dependency);
				
				item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
				item.Key = Key16.Parse("11304");
				t.AddOrSet(item);
				
				item = t.CreateItem();
				item.FabricPieceKey = Key16.Parse("61");
				
				dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
				dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
				dependency.KindMirrorGradingPointMirrored = Key16.Parse("11306");
				item.AddDependency(dependency);
				
				item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
				item.Key = Key16.Parse("11305");
				t.AddOrSet(item);
				
				item = t.CreateItem();
				item.FabricPieceKey = Key16.Parse("61");
				
				dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
				dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
				dependency.KindMirrorGradingPointMirrored = Key16.Parse("11305");
				item.AddDependency(dependency);
				
				item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
				item.Key = Key16.Parse("11306");
				t.AddOrSet(item);
				
				item = t.CreateItem();
				item.FabricPieceKey = Key16.Parse("61");
				item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
				item.Key = Key16.Parse("11307");
				t.AddOrSet(item);
				
				item = t.CreateItem();
				item.FabricPieceKey = Key16.Parse("61");
				item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
				item.Key = Key16.Parse("11308");
				t.AddOrSet(item);
				
				item = t.CreateItem();
				item.FabricPieceKey = Key16.Parse("61");
				item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
				item.Key = Key16.Parse("11309");
				t.AddOrSet(item);
				
				item = t.CreateItem();
				item.FabricPieceKey = Key16.Parse("61");
				item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
				item.Key = Key16.Parse("11310");
				t.AddOrSet(item);
				
				item = t.CreateItem();
				item.FabricPieceKey = Key16.Parse("61");
				item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
				item.Key = Key16.Parse("11312");
				t.AddOrSet(item);
				
				item = t.CreateItem();
				// Piece 66 repeats the piece-61 layout. Border point 65469 is linked both ways to
				// 16301, followed by three mirrored pairs, 16301/16302, 16303/16304 and
				// 16305/16306, without an axis point.
				item.FabricPieceKey = Key16.Parse("66");
				item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
				item.OriginKind = OriginKind.ShapeBorder;
				
				dependency = item.CreateDependency(GradingPointDependendyKind.Position);
				dependency.KindPositionGradingPoint = Key16.Parse("16301");
				item.AddDependency(dependency);
				item.Key = Key16.Parse("65469");
				t.AddOrSet(item);
				
				item = t.CreateItem();
				item.FabricPieceKey = Key16.Parse("66");
				
				dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
				dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
				dependency.KindMirrorGradingPointMirrored = Key16.Parse("16302");
				item.AddDependency(dependency);
				
				item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
				dependency = item.CreateDependency(GradingPointDependendyKind.Position);
				dependency.KindPositionGradingPoint = Key16.Parse("65469");
				item.AddDependency(dependency);
				item.Key = Key16.Parse("16301");
				t.AddOrSet(item);
				
				item = t.CreateItem();
				item.FabricPieceKey = Key16.Parse("66");
				
				dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
				dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
				dependency.KindMirrorGradingPointMirrored = Key16.Parse("16301");
				item.AddDependency(dependency);
				
				item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
				item.Key = Key16.Parse("16302");
				t.AddOrSet(item);
				
				item = t.CreateItem();
				item.FabricPieceKey = Key16.Parse("66");
				
				dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
				dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
				dependency.KindMirrorGradingPointMirrored = Key16.Parse("16304");
				item.AddDependency(dependency);
				
				item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
				item.Key = Key16.Parse("16303");
				t.AddOrSet(item);
				
				item = t.CreateItem();
				item.FabricPieceKey = Key16.Parse("66");
				
				dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
				dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
				dependency.KindMirrorGradingPointMirrored = Key16.Parse("16303");
				item.AddDependency(dependency);
				
				item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
				item.Key = Key16.Parse("16304");
				t.AddOrSet(item);
				
				item = t.CreateItem();
				item.FabricPieceKey = Key16.Parse("66");
				
				dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
				dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
				dependency.KindMirrorGradingPointMirrored = Key16.Parse("16306");
				item.AddDependency(dependency);
				
				item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
				item.Key = Key16.Parse("16305");
				t.AddOrSet(item);
				
				item = t.CreateItem();
				item.FabricPieceKey = Key16.Parse("66");
				
				dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
				dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
				dependency.KindMirrorGradingPointMirrored = Key16.Parse("16305");
				item.AddDependency(dependency);
				
				item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
				item.Key = Key16.Parse("16306");
				t.AddOrSet(item);
			}
			
			// FabricPieces
			        {
				// Fabric piece block: defines pieces 61 and 66, the pieces the two new shapes at
				// the end are assigned to.
				var t = shapeData.Grading.TableFabricPiece;
				ITableItemRefFabricPiece item;
				item = t.CreateItem();
				item.ShapeKind = SingleShapeKind.Wedge;
				item.PositionAtBody = SingleShapePositionAtBody.WidthCenter;
				item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
				item.VerticalReferenceGradingPointKey = Key16.Parse("11303");
				item.LinkingRowStitchLengthKey = Key16.Parse("4200");
				item.LinkingRowPosition = LinkingRowPositionKind.ConnectTranferRows;
				// The protection-row and fill settings are each parsed from a string with
				// UnionKeKeyOrId.Parse, and the values are kept as given.
				item.ProtectionRowsRef.WithCombKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("89daf70e-31a5-471b-acd0-0c801bcc22b1");
				item.ProtectionRowsRef.WithoutCombKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("bc9b7399-2988-4d39-b70c-bdb283586409");
				item.FillKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("2d8cf4ba-6604-4f39-aeac-216c032b581c");
				item.Key = Key16.Parse("61");
				item.Name = "gid:{933953e6-e20e-4230-9eb8-803adc0381a0}";
				t.AddOrSet(item);
				
				item = t.CreateItem();
				item.ShapeKind = SingleShapeKind.Right;
				item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
				item.VerticalReferenceGradingPointKey = Key16.Parse("16301");
				// Piece 66 differs from 61 in its shape kind, its vertical reference 16301, a
				// CountOfPiecesToKnit of 2 and a different LinkingRowPosition. Both pieces use
				// linking-row stitch length key 4200.
				item.CountOfPiecesToKnit = 2;
				item.LinkingRowStitchLengthKey = Key16.Parse("4200");
				item.LinkingRowPosition = LinkingRowPositionKind.ConnectFabricTriangle;
				item.ProtectionRowsRef.WithCombKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("8d6a2bf2-dece-45a3-8493-64196981b103");
				item.ProtectionRowsRef.WithoutCombKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("9d8c9677-002d-48fc-a113-29798caf5d16");
				item.FillKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("a1159eba-629b-4cc7-93e3-203586fd1bf1");
				item.Key = Key16.Parse("66");
				item.Name = "gid:{b478ba13-0f59-47a9-a520-1c8dc04975ab}";
				t.AddOrSet(item);
			}
			
			// ShapeElements
			// --------------------------------------------------------------------------------------------
			var shapeSize = shapeData.ShapeSizes.FirstOrDefault(size => (size.Id == Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8")));
			// Takes the first single shape of that size whose fabric piece key is 52. The lines,
			// triangle element and marks that follow are written into this existing shape, under
			// the same assumption that one matches.
			var shapePart = shapeSize.SingleShapes.FirstOrDefault(siSh => (siSh.FabricPieceKey.Key == 52));
			var shapeElement = shapePart.BaseShapeElement;

			// Picks the first existing line key that is a multiple of 200: 30200 % 200 is 0, but
			// 30100 % 200 is 100. In the lists this method builds, such keys form the RightHalf
			// group that follows the other lines.
			var sl = shapeElement.ShapeLineKeys.FirstOrDefault(k => (k.Key % 200 == 0));
			// 36100, a line without RightHalf, is inserted relative to that key rather than
			// appended. Its partner 36200, a RightHalf line, is appended at the end with
			// AddShapeLineKey.
			shapeElement.InsertShapeLineKey(new Key16(36100), sl);
			shapeElement.AddShapeLineKey(new Key16(36200));
			
			// Adds a second element of type TriangleRhfAdditional to the piece-52 shape, with
			// mirroring off for both geometry and attributes. Its ten lines are therefore given as
			// explicit pairs on mirrored grading points.
			var additionalShapeElement = shapePart.CreateAdditionalShapeElement(ShapeElementType.TriangleRhfAdditional);
			additionalShapeElement.GeometryMirrorType = MirrorKind.None;
			additionalShapeElement.AttributesMirrorType = MirrorKind.None;
			// The element's origin is 2380, the ShapeCenter point that is the axis of the pairs
			// 2381–2390 used by its lines.
			additionalShapeElement.OriginGradingPointKey = Key16.Parse("2380");
			// ZIndex and ZIndexFadeOut are set to the same value, so the element has one order for
			// both.
			additionalShapeElement.ZIndex = 2023000000;
			additionalShapeElement.ZIndexFadeOut = 2023000000;
			// The ten keys go in as 38100–38900 in steps of 200, then 38200–39000. The lines
			// without RightHalf come first and their RightHalf partners after. Each key matches a
			// TableShapeLine entry created below in the same shape.
			additionalShapeElement.AddShapeLineKey(new Key16(38100));
			additionalShapeElement.AddShapeLineKey(new Key16(38300));
			additionalShapeElement.AddShapeLineKey(new Key16(38500));
			additionalShapeElement.AddShapeLineKey(new Key16(38700));
			additionalShapeElement.AddShapeLineKey(new Key16(38900));
			additionalShapeElement.AddShapeLineKey(new Key16(38200));
			additionalShapeElement.AddShapeLineKey(new Key16(38400));
			additionalShapeElement.AddShapeLineKey(new Key16(38600));
			additionalShapeElement.AddShapeLineKey(new Key16(38800));
			additionalShapeElement.AddShapeLineKey(new Key16(39000));

			// ShapeLines
			// --------------------------------------------------------------------------------------------
				        {
					// Lines for piece 52 go into that shape's own TableShapeLine: 36100/36200 for
					// the base element and 38100–39000 for the triangle. Each line's grading point
					// follows its key, so 38100 uses 2381 and 36200 uses 2362.
					var t = shapePart.TableShapeLine;
					ITableItemRefShapeLine item;

					item = t.CreateItem();
					// 36100 is a plain line (WithoutFunction) of −3 stitches or −1 cm in X. Every
					// line in this method sets its size in both stitches and cm, and most use 3
					// stitches per cm.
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
					item.GradingPointKey = Key16.Parse("2361");
					item.Key = Key16.Parse("36100");
					item.ItemColor = new DataColor("#ffc04000");
					t.AddOrSet(item);
						
					item = t.CreateItem();
					item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
					// Only the second line of each pair sets LineLocationForMainLine to RightHalf.
					// 36200 sits on 2362, the mirror of 2361, the point of 36100.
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
					item.GradingPointKey = Key16.Parse("2362");
					item.Key = Key16.Parse("36200");
					item.ItemColor = new DataColor("#ff8c632b");
					t.AddOrSet(item);
						
					item = t.CreateItem();
					item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
					item.LineSteppingXInStitches = 0;
					item.LineSteppingYInStitches = 0;
					item.LineSizeXInStitches = -3;
					item.LineSizeYInStitches = 0;
					item.LineSizeXInCm = -1;
					item.LineSizeYInCm = 0;
					item.SteppingFactorHandKnitting = 0;
					// 38100 is a dynamic Narrowing line: narrowing width 1, filled with
					// ConstantId.PetinetAsNarrowingModule, with fade-out width 1. All ten triangle
					// lines use Narrowing with these same width and filling values.
					item.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
					item.IsDynamicLineFunction = true;
					item.Narrowing.Width = 1;
					item.Narrowing.FillingUnionKeyOrId = new UnionKeKeyOrId(ConstantId.PetinetAsNarrowingModule);
					item.GradingPointKey = Key16.Parse("2381");
					item.FadeOut.Width = 1;
					// Dynamic narrowing lines get step width 2, minimum step height 2 and 4 at the
					// end. The non-dynamic ones (38300, 38400, 38700, 38800) get 0, 0 and 2.
					item.CurveParameterForMainLine.StepWidthNarrowing = 2;
					item.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
					item.CurveParameterForMainLine.MinStepHeightAtEnd = 4;
					// Links the line to shape mark 10001 of this shape, which is NotMirrored and
					// aligned right-top. Its partner 38200 links 10002, which is Mirrored and
					// aligned left-top. Only 38100–38400 carry marks.
					item.AddShapeMarkKey(Key16.Parse("10001"));
					item.Key = Key16.Parse("38100");
					item.ItemColor = new DataColor("#ffc04000");
					t.AddOrSet(item);
						
					item = t.CreateItem();
					item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
					item.LineLocationForMainLine = LineLocation.RightHalf;
					item.LineSteppingXInStitches = 0;
					item.LineSteppingYInStitches = 0;
					item.LineSizeXInStitches = -3;
					item.LineSizeYInStitches = 0;
					item.LineSizeXInCm = -1;
					item.LineSizeYInCm = 0;
					item.SteppingFactorHandKnitting = 0;
					item.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
					item.IsDynamicLineFunction = true;
					item.Narrowing.Width = 1;
					item.Narrowing.FillingUnionKeyOrId = new UnionKeKeyOrId(ConstantId.PetinetAsNarrowingModule);
					item.GradingPointKey = Key16.Parse("2382");
					item.FadeOut.Width = 1;
					item.CurveParameterForMainLine.StepWidthNarrowing = 2;
					item.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
					item.CurveParameterForMainLine.MinStepHeightAtEnd = 4;
					item.AddShapeMarkKey(Key16.Parse("10002"));
					item.Key = Key16.Parse("38200");
					item.ItemColor = new DataColor("#ff8c632b");
					t.AddOrSet(item);
						
					// 38300 runs 18 stitches or 6 cm along Y with X at zero, unlike the X-only
					// lines before it, and is not dynamic.
					item = t.CreateItem();
					item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
					item.LineSteppingXInStitches = 0;
					item.LineSteppingYInStitches = 0;
					item.SteppingFactor = 0;
					item.LineSizeXInStitches = 0;
					item.LineSizeYInStitches = 18;
					item.LineSizeXInCm = 0;
					item.LineSizeYInCm = 6;
					item.SteppingFactorHandKnitting = 0;
					item.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
					item.IsDynamicLineFunction = false;
					item.Narrowing.Width = 1;
					item.Narrowing.FillingUnionKeyOrId = new UnionKeKeyOrId(ConstantId.PetinetAsNarrowingModule);
					item.GradingPointKey = Key16.Parse("2383");
					item.FadeOut.Width = 1;
					item.CurveParameterForMainLine.StepWidthNarrowing = 0;
					item.CurveParameterForMainLine.MinStepHeightNarrowing = 0;
					item.CurveParameterForMainLine.MinStepHeightAtEnd = 2;
					item.AddShapeMarkKey(Key16.Parse("10003"));
					item.Key = Key16.Parse("38300");
					item.ItemColor = new DataColor("#ff80c0c0");
					t.AddOrSet(item);
						
					item = t.CreateItem();
					item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
					item.LineLocationForMainLine = LineLocation.RightHalf;
					item.LineSteppingXInStitches = 0;
					item.LineSteppingYInStitches = 0;
					item.SteppingFactor = 0;
					item.LineSizeXInStitches = 0;
					item.LineSizeYInStitches = 18;
					item.LineSizeXInCm = 0;
					item.LineSizeYInCm = 6;
					item.SteppingFactorHandKnitting = 0;
					item.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
					item.IsDynamicLineFunction = false;
					item.Narrowing.Width = 1;
					item.Narrowing.FillingUnionKeyOrId = new UnionKeKeyOrId(ConstantId.PetinetAsNarrowingModule);
					item.GradingPointKey = Key16.Parse("2384");
					item.FadeOut.Width = 1;
					item.CurveParameterForMainLine.StepWidthNarrowing = 0;
					item.CurveParameterForMainLine.MinStepHeightNarrowing = 0;
					item.CurveParameterForMainLine.MinStepHeightAtEnd = 2;
					item.AddShapeMarkKey(Key16.Parse("10004"));
					item.Key = Key16.Parse("38400");
					item.ItemColor = new DataColor("#ff80c0c0");
					t.AddOrSet(item);
						
					item = t.CreateItem();
					item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
					item.LineSteppingXInStitches = 0;
					item.LineSteppingYInStitches = 0;
					item.LineSizeXInStitches = -3;
					item.LineSizeYInStitches = 0;
					item.LineSizeXInCm = -1;
					item.LineSizeYInCm = 0;
					item.SteppingFactorHandKnitting = 0;
					item.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
					item.IsDynamicLineFunction = true;
					item.Narrowing.Width = 1;
					item.Narrowing.FillingUnionKeyOrId = new UnionKeKeyOrId(ConstantId.PetinetAsNarrowingModule);
					item.GradingPointKey = Key16.Parse("2385");
					item.FadeOut.Width = 1;
					item.CurveParameterForMainLine.StepWidthNarrowing = 2;
					item.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
					item.CurveParameterForMainLine.MinStepHeightAtEnd = 4;
					item.Key = Key16.Parse("38500");
					item.ItemColor = new DataColor("#ffc04000");
					t.AddOrSet(item);
						
					item = t.CreateItem();
					item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
					item.LineLocationForMainLine = LineLocation.RightHalf;
					item.LineSteppingXInStitches = 0;
					item.LineSteppingYInStitches = 0;
					item.LineSizeXInStitches = -3;
					item.LineSizeYInStitches = 0;
					item.LineSizeXInCm = -1;
					item.LineSizeYInCm = 0;
					item.SteppingFactorHandKnitting = 0;
					item.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
					item.IsDynamicLineFunction = true;
					item.Narrowing.Width = 1;
					item.Narrowing.FillingUnionKeyOrId = new UnionKeKeyOrId(ConstantId.PetinetAsNarrowingModule);
					item.GradingPointKey = Key16.Parse("2386");
					item.FadeOut.Width = 1;
					item.CurveParameterForMainLine.StepWidthNarrowing = 2;
					item.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
					item.CurveParameterForMainLine.MinStepHeightAtEnd = 4;
					item.Key = Key16.Parse("38600");
					item.ItemColor = new DataColor("#ff8c632b");
					t.AddOrSet(item);
						
					// 38700 and 38800 are JCurves with sizes in both X and Y: −10 and 10 stitches,
					// or −2.5 and 2 cm. That makes X 4 stitches per cm and Y 5.
					item = t.CreateItem();
					item.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
					item.LineSteppingXInStitches = 0;
					item.LineSteppingYInStitches = 0;
					item.SteppingFactor = 0;
					item.LineSizeXInStitches = -10;
					item.LineSizeYInStitches = 10;
					item.LineSizeXInCm = -2.5;
					item.LineSizeYInCm = 2;
					item.SteppingFactorHandKnitting = 0;
					item.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
					item.IsDynamicLineFunction = false;
					item.Narrowing.Width = 1;
					item.Narrowing.FillingUnionKeyOrId = new UnionKeKeyOrId(ConstantId.PetinetAsNarrowingModule);
					item.GradingPointKey = Key16.Parse("2387");
					item.FadeOut.Width = 1;
					item.CurveParameterForMainLine.StepWidthNarrowing = 0;
					item.CurveParameterForMainLine.MinStepHeightNarrowing = 0;
					item.CurveParameterForMainLine.MinStepHeightAtEnd = 2;
					item.Key = Key16.Parse("38700");
					item.ItemColor = new DataColor("#ff80c0c0");
					t.AddOrSet(item);
						
					item = t.CreateItem();
					item.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
					item.LineLocationForMainLine = LineLocation.RightHalf;
					item.LineSteppingXInStitches = 0;
					item.LineSteppingYInStitches = 0;
					item.SteppingFactor = 0;
					item.LineSizeXInStitches = -10;
					item.LineSizeYInStitches = 10;
					item.LineSizeXInCm = -2.5;
					item.LineSizeYInCm = 2;
					item.SteppingFactorHandKnitting = 0;
					item.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
					item.IsDynamicLineFunction = false;
					item.Narrowing.Width = 1;
					item.Narrowing.FillingUnionKeyOrId = new UnionKeKeyOrId(ConstantId.PetinetAsNarrowingModule);
					item.GradingPointKey = Key16.Parse("2388");
					item.FadeOut.Width = 1;
					item.CurveParameterForMainLine.StepWidthNarrowing = 0;
					item.CurveParameterForMainLine.MinStepHeightNarrowing = 0;
					item.CurveParameterForMainLine.MinStepHeightAtEnd = 2;
					item.Key = Key16.Parse("38800");
					item.ItemColor = new DataColor("#ff80c0c0");
					t.AddOrSet(item);
						
					item = t.CreateItem();
					item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
					item.LineSteppingXInStitches = 0;
					item.LineSteppingYInStitches = 0;
					item.LineSizeXInStitches = 18;
					item.LineSizeYInStitches = 0;
					item.LineSizeXInCm = 6;
					item.LineSizeYInCm = 0;
					item.SteppingFactorHandKnitting = 0;
					item.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
					item.IsDynamicLineFunction = true;
					item.Narrowing.Width = 1;
					item.Narrowing.FillingUnionKeyOrId = new UnionKeKeyOrId(ConstantId.PetinetAsNarrowingModule);
					item.GradingPointKey = Key16.Parse("2389");
					item.FadeOut.Width = 1;
					item.CurveParameterForMainLine.StepWidthNarrowing = 2;
					item.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
					item.CurveParameterForMainLine.MinStepHeightAtEnd = 4;
					item.Key = Key16.Parse("38900");
					item.ItemColor = new DataColor("#ffc04000");
					t.AddOrSet(item);
						
					item = t.CreateItem();
					item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
					item.LineLocationForMainLine = LineLocation.RightHalf;
					item.LineSteppingXInStitches = 0;
					item.LineSteppingYInStitches = 0;
					item.LineSizeXInStitches = 18;
					item.LineSizeYInStitches = 0;
					item.LineSizeXInCm = 6;
					item.LineSizeYInCm = 0;
					item.SteppingFactorHandKnitting = 0;
					item.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
					item.IsDynamicLineFunction = true;
					item.Narrowing.Width = 1;
					item.Narrowing.FillingUnionKeyOrId = new UnionKeKeyOrId(ConstantId.PetinetAsNarrowingModule);
					item.GradingPointKey = Key16.Parse("2390");
					item.FadeOut.Width = 1;
					item.CurveParameterForMainLine.StepWidthNarrowing = 2;
					item.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
					item.CurveParameterForMainLine.MinStepHeightAtEnd = 4;
					item.Key = Key16.Parse("39000");
					item.ItemColor = new DataColor("#ff8c632b");
					t.AddOrSet(item);
				}
				
				// ShapeMarks
				        {
					// Marks of the piece-52 shape. The first is a free mark on the ShapeCenter
					// point 2380 with knitting-element content. The other four are line-dependent
					// marks at the end of the lines that reference them.
					var t = shapePart.TableShapeMark;
					ITableItemRefShapeMark item;
					item = t.CreateItem();
					item.GradingPointKey = Key16.Parse("2380");
					item.MarkContentKind = MarkContentKind.KnittingElement;
					item.OriginPointAllSizes = OriginKind.ShapeCenter;
					item.ShapeMarkKind = ShapeMarkKind.Free;
					// The key comes from GetNextFreeKey at this moment, before 10001–10004 are
					// added, so it reflects the table as it stands here. Every other mark in this
					// method uses a fixed key.
					item.Key = t.GetNextFreeKey();
					t.AddOrSet(item);
					
					item = t.CreateItem();
					item.ShapeMarkKind = ShapeMarkKind.LineDependend;
					item.PositionAtShapeLine = ShapeMarkLinePos.AtEndPosition;
					// The knitting-element string carries ;;NotMirrored for the left-hand lines
					// and ;;Mirrored for their RightHalf partners. The marks pair this with
					// RightTop or LeftTop alignment.
					item.KnittingElement = UnionKeKeyOrId.Parse("33ca440a-b14d-4e6c-bfa8-f76d693e2642;;NotMirrored");
					item.Key = Key16.Parse("10001");
					item.Alignment = ShapeSideAnchor.RightTop;
					t.AddOrSet(item);
					
					item = t.CreateItem();
					item.ShapeMarkKind = ShapeMarkKind.LineDependend;
					item.PositionAtShapeLine = ShapeMarkLinePos.AtEndPosition;
					item.KnittingElement = UnionKeKeyOrId.Parse("33ca440a-b14d-4e6c-bfa8-f76d693e2642;;Mirrored");
					item.Key = Key16.Parse("10002");
					item.Alignment = ShapeSideAnchor.LeftTop;
					t.AddOrSet(item);
					
					item = t.CreateItem();
					item.ShapeMarkKind = ShapeMarkKind.LineDependend;
					item.PositionAtShapeLine = ShapeMarkLinePos.AtEndPosition;
					item.KnittingElement = UnionKeKeyOrId.Parse("33ca440a-b14d-4e6c-bfa8-f76d693e2642;;NotMirrored");
					item.Key = Key16.Parse("10003");
					item.Alignment = ShapeSideAnchor.RightTop;
					t.AddOrSet(item);
						
					item = t.CreateItem();
					item.ShapeMarkKind = ShapeMarkKind.LineDependend;
					item.PositionAtShapeLine = ShapeMarkLinePos.AtEndPosition;
					item.KnittingElement = UnionKeKeyOrId.Parse("33ca440a-b14d-4e6c-bfa8-f76d693e2642;;Mirrored");
					item.Key = Key16.Parse("10004");
					item.Alignment = ShapeSideAnchor.LeftTop;
					t.AddOrSet(item);
				}

			// Starts a second shape in the same size. shapePart and, two steps later, shapeElement
			// now refer to the new shape, so everything after this writes there, not into piece
			// 52. CreateBaseShapeElement is called before BaseShapeElement is read.
			shapePart = shapeData.CreateNewSingleShape(shapeSize);
			shapePart.CreateBaseShapeElement();
			
			// SetDimension(150, 190) sizes the piece-61 shape. The piece-66 shape later uses 160
			// and 190.
			shapePart.SetDimension(150, 190);
			shapePart.ShapeInputType = ShapeInputType.Grading;
			shapePart.FabricPieceKey = Key16.Parse("61");
			shapeElement = shapePart.BaseShapeElement;

			// Geometry mirroring is off, and each mirrored pair of lines is entered as two
			// separate lines on separate grading points.
			shapeElement.GeometryMirrorType = MirrorKind.None;
			// Eleven lines: 30100–30900 in steps of 200, then 30200–31000 and 31200. Key 31100 is
			// not used, so 31200, on point 11312, is the sixth RightHalf line.
			shapeElement.AddShapeLineKey(new Key16(30100));
			shapeElement.AddShapeLineKey(new Key16(30300));
			shapeElement.AddShapeLineKey(new Key16(30500));
			shapeElement.AddShapeLineKey(new Key16(30700));
			shapeElement.AddShapeLineKey(new Key16(30900));
			shapeElement.AddShapeLineKey(new Key16(30200));
			shapeElement.AddShapeLineKey(new Key16(30400));
			shapeElement.AddShapeLineKey(new Key16(30600));
			shapeElement.AddShapeLineKey(new Key16(30800));
			shapeElement.AddShapeLineKey(new Key16(31000));
			shapeElement.AddShapeLineKey(new Key16(31200));

			// ShapeLines
			// --------------------------------------------------------------------------------------------
				        {
					// The piece-66 shape reuses keys 30100–30600. Each shape writes to its own
					// TableShapeLine, reached through shapePart.
					var t = shapePart.TableShapeLine;
					ITableItemRefShapeLine item;
					item = t.CreateItem();
					item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
					// 30100 runs 72 stitches or 24 cm in X from 11301, with LineSteppingX equal to
					// its size. No ShapeLineFunctionType is set, so it keeps the CreateItem
					// default.
					item.LineSteppingXInStitches = 72;
					item.LineSteppingYInStitches = 0;
					item.LineSizeXInStitches = 72;
					item.LineSizeYInStitches = 0;
					item.LineSizeXInCm = 24;
					item.LineSizeYInCm = 0;
					item.SteppingFactorHandKnitting = 0;
					item.IsDynamicLineFunction = true;
					item.GradingPointKey = Key16.Parse("11301");
					item.Key = Key16.Parse("30100");
					item.FadeOut.Width = 0;
					// Every line of pieces 61 and 66 explicitly sets fade-out width 0, a fade-out
					// filling parsed from this string, border widths 0 and Key16.Empty border
					// keys.
					item.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
					item.StitchLengthBorderWidthFront = 0;
					item.StitchLengthBorderWidthRear = 0;
					item.StitchLengthBorderKeyFront = Key16.Empty;
					item.StitchLengthBorderKeyRear = Key16.Empty;
					t.AddOrSet(item);
						
					item = t.CreateItem();
					item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
					item.LineSteppingXInStitches = 0;
					item.LineSteppingYInStitches = 6;
					item.LineSizeXInStitches = 0;
					item.LineSizeYInStitches = 6;
					item.LineSizeXInCm = 0;
					item.LineSizeYInCm = 2;
					item.SteppingFactorHandKnitting = 0;
					item.IsDynamicLineFunction = true;
					item.GradingPointKey = Key16.Parse("11303");
					// 30300 and its partner 30400 are the only lines flagged IsStartForMainLine.
					// 30300's point 11303 is also the vertical reference point of piece 61.
					item.IsStartForMainLine = true;
					item.Key = Key16.Parse("30300");
					item.FadeOut.Width = 0;
					item.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
					item.StitchLengthBorderWidthFront = 0;
					item.StitchLengthBorderWidthRear = 0;
					item.StitchLengthBorderKeyFront = Key16.Empty;
					item.StitchLengthBorderKeyRear = Key16.Empty;
					t.AddOrSet(item);
						
					item = t.CreateItem();
					item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
					item.LineLocationForMainLine = LineLocation.RightHalf;
					item.LineSteppingXInStitches = 72;
					item.LineSteppingYInStitches = 0;
					item.LineSizeXInStitches = 72;
					item.LineSizeYInStitches = 0;
					item.LineSizeXInCm = 24;
					item.LineSizeYInCm = 0;
					item.SteppingFactorHandKnitting = 0;
					item.IsDynamicLineFunction = true;
					item.GradingPointKey = Key16.Parse("11302");
					item.Key = Key16.Parse("30200");
					item.ItemColor = new DataColor("#ffffffa4");
					item.FadeOut.Width = 0;
					item.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
					item.StitchLengthBorderWidthFront = 0;
					item.StitchLengthBorderWidthRear = 0;
					item.StitchLengthBorderKeyFront = Key16.Empty;
					item.StitchLengthBorderKeyRear = Key16.Empty;
					t.AddOrSet(item);
						
					item = t.CreateItem();
					item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
					item.LineLocationForMainLine = LineLocation.RightHalf;
					item.LineSteppingXInStitches = 0;
					item.LineSteppingYInStitches = 6;
					item.LineSizeXInStitches = 0;
					item.LineSizeYInStitches = 6;
					item.LineSizeXInCm = 0;
					item.LineSizeYInCm = 2;
					item.SteppingFactorHandKnitting = 0;
					item.IsDynamicLineFunction = true;
					item.GradingPointKey = Key16.Parse("11304");
					item.IsStartForMainLine = true;
					item.Key = Key16.Parse("30400");
					item.ItemColor = new DataColor("#ffffffa4");
					item.FadeOut.Width = 0;
					item.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
					item.StitchLengthBorderWidthFront = 0;
					item.StitchLengthBorderWidthRear = 0;
					item.StitchLengthBorderKeyFront = Key16.Empty;
					item.StitchLengthBorderKeyRear = Key16.Empty;
					t.AddOrSet(item);
						
					item = t.CreateItem();
					item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
					item.LineSteppingXInStitches = 0;
					item.LineSteppingYInStitches = 3;
					item.LineSizeXInStitches = 0;
					item.LineSizeYInStitches = 3;
					item.LineSizeXInCm = 0;
					item.LineSizeYInCm = 1;
					item.SteppingFactorHandKnitting = 0;
					item.IsDynamicLineFunction = true;
					item.GradingPointKey = Key16.Parse("11305");
					item.Key = Key16.Parse("30500");
					item.ItemColor = new DataColor("#ff4040e0");
					item.FadeOut.Width = 0;
					item.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
					item.StitchLengthBorderWidthFront = 0;
					item.StitchLengthBorderWidthRear = 0;
					item.StitchLengthBorderKeyFront = Key16.Empty;
					item.StitchLengthBorderKeyRear = Key16.Empty;
					t.AddOrSet(item);
						
					item = t.CreateItem();
					item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
					item.LineLocationForMainLine = LineLocation.RightHalf;
					item.LineSteppingXInStitches = 0;
					item.LineSteppingYInStitches = 3;
					item.LineSizeXInStitches = 0;
					item.LineSizeYInStitches = 3;
					item.LineSizeXInCm = 0;
					item.LineSizeYInCm = 1;
					item.SteppingFactorHandKnitting = 0;
					item.IsDynamicLineFunction = true;
					item.GradingPointKey = Key16.Parse("11306");
					item.Key = Key16.Parse("30600");
					item.ItemColor = new DataColor("#ff408080");
					item.FadeOut.Width = 0;
					item.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
					item.StitchLengthBorderWidthFront = 0;
					item.StitchLengthBorderWidthRear = 0;
					item.StitchLengthBorderKeyFront = Key16.Empty;
					item.StitchLengthBorderKeyRear = Key16.Empty;
					t.AddOrSet(item);
						
					item = t.CreateItem();
					item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
					// 30700–31200 step −48 stitches in X while their size is −30 stitches or −10
					// cm. The earlier piece-61 lines have stepping equal to size.
					item.LineSteppingXInStitches = -48;
					item.LineSteppingYInStitches = 0;
					item.LineSizeXInStitches = -30;
					item.LineSizeYInStitches = 0;
					item.LineSizeXInCm = -10;
					item.LineSizeYInCm = 0;
					item.SteppingFactorHandKnitting = 0;
					item.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
					item.GradingPointKey = Key16.Parse("11307");
					// 30700 carries mark 10001, and 30900, 31000 and 31200 carry 10002, 10003 and
					// 10004. 30800 carries none.
					item.AddShapeMarkKey(Key16.Parse("10001"));
					item.Key = Key16.Parse("30700");
					item.ItemColor = new DataColor("#ffc04000");
					item.FadeOut.Width = 0;
					item.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
					item.StitchLengthBorderWidthFront = 0;
					item.StitchLengthBorderWidthRear = 0;
					item.StitchLengthBorderKeyFront = Key16.Empty;
					item.StitchLengthBorderKeyRear = Key16.Empty;
					t.AddOrSet(item);
						
					item = t.CreateItem();
					item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
					item.LineLocationForMainLine = LineLocation.RightHalf;
					item.LineSteppingXInStitches = -48;
					item.LineSteppingYInStitches = 0;
					item.LineSizeXInStitches = -30;
					item.LineSizeYInStitches = 0;
					item.LineSizeXInCm = -10;
					item.LineSizeYInCm = 0;
					item.SteppingFactorHandKnitting = 0;
					item.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
					item.GradingPointKey = Key16.Parse("11308");
					item.Key = Key16.Parse("30800");
					item.ItemColor = new DataColor("#ff8c632b");
					item.FadeOut.Width = 0;
					item.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
					item.StitchLengthBorderWidthFront = 0;
					item.StitchLengthBorderWidthRear = 0;
					item.StitchLengthBorderKeyFront = Key16.Empty;
					item.StitchLengthBorderKeyRear = Key16.Empty;
					t.AddOrSet(item);
						
					item = t.CreateItem();
					item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
					item.LineSteppingXInStitches = -48;
					item.LineSteppingYInStitches = 0;
					item.LineSizeXInStitches = -30;
					item.LineSizeYInStitches = 0;
					item.LineSizeXInCm = -10;
					item.LineSizeYInCm = 0;
					item.SteppingFactorHandKnitting = 0;
					item.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
					item.GradingPointKey = Key16.Parse("11309");
					item.AddShapeMarkKey(Key16.Parse("10002"));
					item.Key = Key16.Parse("30900");
					item.ItemColor = new DataColor("#ffc04000");
					item.FadeOut.Width = 0;
					item.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
					item.StitchLengthBorderWidthFront = 0;
					item.StitchLengthBorderWidthRear = 0;
					item.StitchLengthBorderKeyFront = Key16.Empty;
					item.StitchLengthBorderKeyRear = Key16.Empty;
					t.AddOrSet(item);
						
					item = t.CreateItem();
					item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
					item.LineLocationForMainLine = LineLocation.RightHalf;
					item.LineSteppingXInStitches = -48;
					item.LineSteppingYInStitches = 0;
					item.LineSizeXInStitches = -30;
					item.LineSizeYInStitches = 0;
					item.LineSizeXInCm = -10;
					item.LineSizeYInCm = 0;
					item.SteppingFactorHandKnitting = 0;
					item.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
					item.GradingPointKey = Key16.Parse("11310");
					item.AddShapeMarkKey(Key16.Parse("10003"));
					item.Key = Key16.Parse("31000");
					item.ItemColor = new DataColor("#ff8c632b");
					item.FadeOut.Width = 0;
					item.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
					item.StitchLengthBorderWidthFront = 0;
					item.StitchLengthBorderWidthRear = 0;
					item.StitchLengthBorderKeyFront = Key16.Empty;
					item.StitchLengthBorderKeyRear = Key16.Empty;
					t.AddOrSet(item);
						
					item = t.CreateItem();
					item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
					item.LineLocationForMainLine = LineLocation.RightHalf;
					item.LineSteppingXInStitches = -48;
					item.LineSteppingYInStitches = 0;
					item.LineSizeXInStitches = -30;
					item.LineSizeYInStitches = 0;
					item.LineSizeXInCm = -10;
					item.LineSizeYInCm = 0;
					item.SteppingFactorHandKnitting = 0;
					item.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
					item.GradingPointKey = Key16.Parse("11312");
					item.AddShapeMarkKey(Key16.Parse("10004"));
					item.Key = Key16.Parse("31200");
					item.ItemColor = new DataColor("#ff8c632b");
					item.FadeOut.Width = 0;
					item.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
					item.StitchLengthBorderWidthFront = 0;
					item.StitchLengthBorderWidthRear = 0;
					item.StitchLengthBorderKeyFront = Key16.Empty;
					item.StitchLengthBorderKeyRear = Key16.Empty;
					t.AddOrSet(item);
				}
				
				// ShapeMarks
				        {
					// Mark table of the piece-61 shape. Keys 10001–10004 repeat those of piece 52
					// but live in this shape's own table.
					var t = shapePart.TableShapeMark;
					ITableItemRefShapeMark item;
					item = t.CreateItem();
					// Mark 1 sits on the ShapeBorder point 65474 with a ShapeBorder origin. It
					// sets no ShapeMarkKind, unlike the free mark of piece 52.
					item.GradingPointKey = Key16.Parse("65474");
					item.MarkContentKind = MarkContentKind.KnittingElement;
					item.OriginPointAllSizes = OriginKind.ShapeBorder;
					item.Key = Key16.Parse("1");
					t.AddOrSet(item);
					
					item = t.CreateItem();
					item.ShapeMarkKind = ShapeMarkKind.LineDependend;
					item.PositionAtShapeLine = ShapeMarkLinePos.AtEndPosition;
					item.KnittingElement = UnionKeKeyOrId.Parse("7818be39-6538-4128-8113-5dd8aca12807");
					// The line-dependent marks here use grading point 0 with an offset of 0.3
					// units and 1 stitch along X, all aligned RightTop. 10001 and 10002 sit at the
					// end of their lines, and 10003 and 10004 at the start.
					item.OffsetInUnitAtShapeLine = new Position<double>(0.3, 0d);
					item.GradingPointKey = Key16.Parse("0");
					item.OffsetInStitchesAtShapeLine = new Position<int>(1, 0);
					item.Key = Key16.Parse("10001");
					item.Alignment = ShapeSideAnchor.RightTop;
					t.AddOrSet(item);
					
					item = t.CreateItem();
					item.ShapeMarkKind = ShapeMarkKind.LineDependend;
					item.PositionAtShapeLine = ShapeMarkLinePos.AtEndPosition;
					item.KnittingElement = UnionKeKeyOrId.Parse("7818be39-6538-4128-8113-5dd8aca12807");
					item.OffsetInUnitAtShapeLine = new Position<double>(0.3, 0d);
					item.GradingPointKey = Key16.Parse("0");
					item.OffsetInStitchesAtShapeLine = new Position<int>(1, 0);
					item.Key = Key16.Parse("10002");
					item.Alignment = ShapeSideAnchor.RightTop;
					t.AddOrSet(item);
					
					item = t.CreateItem();
					item.ShapeMarkKind = ShapeMarkKind.LineDependend;
					item.PositionAtShapeLine = ShapeMarkLinePos.AtStartPosition;
					item.KnittingElement = UnionKeKeyOrId.Parse("7818be39-6538-4128-8113-5dd8aca12807");
					item.OffsetInUnitAtShapeLine = new Position<double>(0.3, 0d);
					item.GradingPointKey = Key16.Parse("0");
					item.OffsetInStitchesAtShapeLine = new Position<int>(1, 0);
					item.Key = Key16.Parse("10003");
					item.Alignment = ShapeSideAnchor.RightTop;
					t.AddOrSet(item);
					
					item = t.CreateItem();
					item.ShapeMarkKind = ShapeMarkKind.LineDependend;
					item.PositionAtShapeLine = ShapeMarkLinePos.AtStartPosition;
					item.KnittingElement = UnionKeKeyOrId.Parse("7818be39-6538-4128-8113-5dd8aca12807");
					item.OffsetInUnitAtShapeLine = new Position<double>(0.3, 0d);
					item.GradingPointKey = Key16.Parse("0");
					item.OffsetInStitchesAtShapeLine = new Position<int>(1, 0);
					item.Key = Key16.Parse("10004");
					item.Alignment = ShapeSideAnchor.RightTop;
					t.AddOrSet(item);
				}

			// Third shape, for piece 66. It is built the same way as piece 61, with dimensions 160
			// by 190 and six lines.
			shapePart = shapeData.CreateNewSingleShape(shapeSize);
			shapePart.CreateBaseShapeElement();
			
			shapePart.SetDimension(160, 190);
			shapePart.ShapeInputType = ShapeInputType.Grading;
			shapePart.FabricPieceKey = Key16.Parse("66");
			shapeElement = shapePart.BaseShapeElement;

			shapeElement.GeometryMirrorType = MirrorKind.None;
			// Six lines in the same odd-then-even order: 30100, 30300 and 30500, then their
			// RightHalf partners 30200, 30400 and 30600.
			shapeElement.AddShapeLineKey(new Key16(30100));
			shapeElement.AddShapeLineKey(new Key16(30300));
			shapeElement.AddShapeLineKey(new Key16(30500));
			shapeElement.AddShapeLineKey(new Key16(30200));
			shapeElement.AddShapeLineKey(new Key16(30400));
			shapeElement.AddShapeLineKey(new Key16(30600));

			// ShapeLines
			// --------------------------------------------------------------------------------------------
				        {
					var t = shapePart.TableShapeLine;
					ITableItemRefShapeLine item;
					// No piece-66 line sets ShapeCurveTypeForMainLine, so each keeps the
					// CreateItem default. Every line of the other two shapes uses
					// AngularInsideForm or JCurve.
					item = t.CreateItem();
					item.LineSteppingXInStitches = 80;
					item.LineSteppingYInStitches = 0;
					item.LineSizeXInStitches = 80;
					item.LineSizeYInStitches = 0;
					item.LineSizeXInCm = 25;
					item.LineSizeYInCm = 0;
					item.SteppingFactorHandKnitting = 0;
					item.IsDynamicLineFunction = true;
					item.GradingPointKey = Key16.Parse("16301");
					item.Key = Key16.Parse("30100");
					item.FadeOut.Width = 0;
					item.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
					item.StitchLengthBorderWidthFront = 0;
					item.StitchLengthBorderWidthRear = 0;
					item.StitchLengthBorderKeyFront = Key16.Empty;
					item.StitchLengthBorderKeyRear = Key16.Empty;
					t.AddOrSet(item);
						
					item = t.CreateItem();
					item.LineLocationForMainLine = LineLocation.RightHalf;
					item.LineSteppingXInStitches = 80;
					item.LineSteppingYInStitches = 0;
					item.LineSizeXInStitches = 80;
					item.LineSizeYInStitches = 0;
					item.LineSizeXInCm = 25;
					item.LineSizeYInCm = 0;
					item.SteppingFactorHandKnitting = 0;
					item.IsDynamicLineFunction = true;
					item.GradingPointKey = Key16.Parse("16302");
					item.Key = Key16.Parse("30200");
					item.ItemColor = new DataColor("#ffffffa4");
					item.FadeOut.Width = 0;
					item.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
					item.StitchLengthBorderWidthFront = 0;
					item.StitchLengthBorderWidthRear = 0;
					item.StitchLengthBorderKeyFront = Key16.Empty;
					item.StitchLengthBorderKeyRear = Key16.Empty;
					t.AddOrSet(item);
						
					item = t.CreateItem();
					item.LineSteppingXInStitches = 0;
					// 30300 and 30400 run 190 stitches or 50 cm in Y. The piece-66 pairs do not
					// share one ratio: 80 and 25 in X is 3.2 stitches per cm, and 190 and 50 in Y
					// is 3.8.
					item.LineSteppingYInStitches = 190;
					item.LineSizeXInStitches = 0;
					item.LineSizeYInStitches = 190;
					item.LineSizeXInCm = 0;
					item.LineSizeYInCm = 50;
					item.SteppingFactorHandKnitting = 0;
					item.IsDynamicLineFunction = true;
					item.GradingPointKey = Key16.Parse("16303");
					item.Key = Key16.Parse("30300");
					item.ItemColor = new DataColor("#ffb88238");
					item.FadeOut.Width = 0;
					item.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
					item.StitchLengthBorderWidthFront = 0;
					item.StitchLengthBorderWidthRear = 0;
					item.StitchLengthBorderKeyFront = Key16.Empty;
					item.StitchLengthBorderKeyRear = Key16.Empty;
					t.AddOrSet(item);
						
					item = t.CreateItem();
					item.LineLocationForMainLine = LineLocation.RightHalf;
					item.LineSteppingXInStitches = 0;
					item.LineSteppingYInStitches = 190;
					item.LineSizeXInStitches = 0;
					item.LineSizeYInStitches = 190;
					item.LineSizeXInCm = 0;
					item.LineSizeYInCm = 50;
					item.SteppingFactorHandKnitting = 0;
					item.IsDynamicLineFunction = true;
					item.GradingPointKey = Key16.Parse("16304");
					item.Key = Key16.Parse("30400");
					item.ItemColor = new DataColor("#ff98984b");
					item.FadeOut.Width = 0;
					item.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
					item.StitchLengthBorderWidthFront = 0;
					item.StitchLengthBorderWidthRear = 0;
					item.StitchLengthBorderKeyFront = Key16.Empty;
					item.StitchLengthBorderKeyRear = Key16.Empty;
					t.AddOrSet(item);
						
					item = t.CreateItem();
					// 30500 and 30600 run −80 stitches or −25 cm in X, the negatives of 30100 and
					// 30200. They are the only piece-66 lines set to WithoutFunction.
					item.LineSteppingXInStitches = -80;
					item.LineSteppingYInStitches = 0;
					item.LineSizeXInStitches = -80;
					item.LineSizeYInStitches = 0;
					item.LineSizeXInCm = -25;
					item.LineSizeYInCm = 0;
					item.SteppingFactorHandKnitting = 0;
					item.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
					item.GradingPointKey = Key16.Parse("16305");
					item.Key = Key16.Parse("30500");
					item.ItemColor = new DataColor("#ff8c8c46");
					item.FadeOut.Width = 0;
					item.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
					item.StitchLengthBorderWidthFront = 0;
					item.StitchLengthBorderWidthRear = 0;
					item.StitchLengthBorderKeyFront = Key16.Empty;
					item.StitchLengthBorderKeyRear = Key16.Empty;
					t.AddOrSet(item);
						
					item = t.CreateItem();
					item.LineLocationForMainLine = LineLocation.RightHalf;
					item.LineSteppingXInStitches = -80;
					item.LineSteppingYInStitches = 0;
					item.LineSizeXInStitches = -80;
					item.LineSizeYInStitches = 0;
					item.LineSizeXInCm = -25;
					item.LineSizeYInCm = 0;
					item.SteppingFactorHandKnitting = 0;
					item.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
					item.GradingPointKey = Key16.Parse("16306");
					item.Key = Key16.Parse("30600");
					item.ItemColor = new DataColor("#ffc0dcc0");
					item.FadeOut.Width = 0;
					item.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
					item.StitchLengthBorderWidthFront = 0;
					item.StitchLengthBorderWidthRear = 0;
					item.StitchLengthBorderKeyFront = Key16.Empty;
					item.StitchLengthBorderKeyRear = Key16.Empty;
					t.AddOrSet(item);
				}
				
				// ShapeMarks
				        {
					var t = shapePart.TableShapeMark;
					ITableItemRefShapeMark item;
					item = t.CreateItem();
					// Piece 66 gets only border mark 1, on its ShapeBorder point 65469. None of
					// its lines carry shape mark keys.
					item.GradingPointKey = Key16.Parse("65469");
					item.MarkContentKind = MarkContentKind.KnittingElement;
					item.OriginPointAllSizes = OriginKind.ShapeBorder;
					item.Key = Key16.Parse("1");
					t.AddOrSet(item);
				}
		}
	}
}
