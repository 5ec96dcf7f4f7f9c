/*
 * Fills a shape collection's grading data with a fixed template, selecting one shape size and
 * building seven horizontal dimensioning items in its table dimensioning. Every item goes through
 * the same steps. It comes from CreateItem, is given a fabric piece, control id, key and formula
 * key, and gets one size-specific entry for the selected size. It then gets one or more concrete
 * entries, each joining a start and an end grading point key with a factor and an offset, before
 * AddOrSet is called. Three items belong to fabric piece 61 and four to pieces 63 and 64, paired
 * by formula key. The class holds no fields, so each call writes only into the passed shapeData.
 */
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using System;
using System.Runtime.InteropServices;

namespace Phx.Components.Data.Templates
{
	/// <summary>
	/// Gives this setter its own fixed Type.GUID, distinct from the value on GksTemplateSetter106.
	/// </summary>
	[Guid("ecba72d1-4cab-45d6-92f7-ee859b8a89f4")]
	public sealed class GksTemplateSetter107 : IGksTemplateSetter
	{
		/// <summary>
		/// All data is written through shapeData; a null argument, or a null Grading, throws
		/// NullReferenceException on the first statement, before the table is touched.
		/// </summary>
		public void SetTemplateData(IShapeCollection shapeData)
		{
			// Selected first; the same GUID is repeated as ShapeSizeId in each of the seven
			// size-specific entries below, tying every item to this size, so a change here has to
			// be made in all eight places.
			shapeData.Grading.SelectedShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

			// Cached so all seven items come from and go back to one table reference.
			ITableRefDimensioning dims = shapeData.Grading.TableDimensioning;
			// Reassigned at the start of each block, so each block has to end in AddOrSet or its
			// item is dropped without being added.
			ITableItemRefDimensioning tableItemRefDimensioning;

			// HOM_Rücken
			tableItemRefDimensioning = dims.CreateItem() as ITableItemRefDimensioning;

			// All items share IsHorizontal true and one ShapeTypeControlId; what varies is the
			// piece, the keys and the point data.
			tableItemRefDimensioning.IsHorizontal = true;
			tableItemRefDimensioning.FabricPieceKey = Key16.Parse("61");
			tableItemRefDimensioning.ShapeTypeControlId = Guid.Parse("c55d49dd-62f5-4963-80cb-562d9f50f73d");
			// As in every item here, the Key is the FormulaKey with its last two digits replaced
			// by the piece key: 17500 and 61 give 17561.
			tableItemRefDimensioning.Key = Key16.Parse("17561");
			tableItemRefDimensioning.FormulaKey = Key16.Parse("17500");

			// Each item gets exactly one size-specific entry, filled in between the item's Create
			// and Add calls.
			ISizeSpecificDimensioningData dimsData;
			dimsData = tableItemRefDimensioning.CreateSizeSpecificDimensioningData();
			dimsData.ShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
			tableItemRefDimensioning.AddSizeSpecificDimensioningData(dimsData);

			// Shared by all concrete entries; each one is created by the item, filled, and added
			// before the variable is reassigned.
			IConcreteDimensioningData concreteDimensioningData;
			concreteDimensioningData = tableItemRefDimensioning.CreateConcreteDimensioningData();
			concreteDimensioningData.StartGradingPointKey = Key16.Parse("11307");
			concreteDimensioningData.EndGradingPointKey = Key16.Parse("11309");
			// Both entries of this item use Factor 1 and Offset 1.5; the second pair is the first
			// moved up by one key, 11307 to 11309 then 11308 to 11310.
			concreteDimensioningData.Factor = 1;
			concreteDimensioningData.Offset = 1.5;
			tableItemRefDimensioning.AddConcreteDimensioningData(concreteDimensioningData);

			concreteDimensioningData = tableItemRefDimensioning.CreateConcreteDimensioningData();
			concreteDimensioningData.StartGradingPointKey = Key16.Parse("11308");
			concreteDimensioningData.EndGradingPointKey = Key16.Parse("11310");
			concreteDimensioningData.Factor = 1;
			concreteDimensioningData.Offset = 1.5;
			tableItemRefDimensioning.AddConcreteDimensioningData(concreteDimensioningData);

			dims.AddOrSet(tableItemRefDimensioning);

			// HOM_Rücken
			tableItemRefDimensioning = dims.CreateItem() as ITableItemRefDimensioning;

			tableItemRefDimensioning.IsHorizontal = true;
			tableItemRefDimensioning.FabricPieceKey = Key16.Parse("61");
			tableItemRefDimensioning.ShapeTypeControlId = Guid.Parse("c55d49dd-62f5-4963-80cb-562d9f50f73d");
			// Second piece 61 item, key 18261 under formula key 18200, with one entry from 11305
			// to 11307, ending at the key where the item above starts.
			tableItemRefDimensioning.Key = Key16.Parse("18261");
			tableItemRefDimensioning.FormulaKey = Key16.Parse("18200");

			dimsData = tableItemRefDimensioning.CreateSizeSpecificDimensioningData();
			dimsData.ShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
			tableItemRefDimensioning.AddSizeSpecificDimensioningData(dimsData);

			concreteDimensioningData = tableItemRefDimensioning.CreateConcreteDimensioningData();
			concreteDimensioningData.StartGradingPointKey = Key16.Parse("11305");
			concreteDimensioningData.EndGradingPointKey = Key16.Parse("11307");
			concreteDimensioningData.Factor = 1;
			concreteDimensioningData.Offset = 1.5;
			tableItemRefDimensioning.AddConcreteDimensioningData(concreteDimensioningData);

			dims.AddOrSet(tableItemRefDimensioning);

			// HOM_Rücken
			tableItemRefDimensioning = dims.CreateItem() as ITableItemRefDimensioning;

			tableItemRefDimensioning.IsHorizontal = true;
			tableItemRefDimensioning.FabricPieceKey = Key16.Parse("61");
			tableItemRefDimensioning.ShapeTypeControlId = Guid.Parse("c55d49dd-62f5-4963-80cb-562d9f50f73d");
			// Third piece 61 item, key 18361 under 18300; GksTemplateSetter106 uses the same key
			// but gives it two different entries, while here it has a single one.
			tableItemRefDimensioning.Key = Key16.Parse("18361");
			tableItemRefDimensioning.FormulaKey = Key16.Parse("18300");

			dimsData = tableItemRefDimensioning.CreateSizeSpecificDimensioningData();
			dimsData.ShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
			tableItemRefDimensioning.AddSizeSpecificDimensioningData(dimsData);

			concreteDimensioningData = tableItemRefDimensioning.CreateConcreteDimensioningData();
			concreteDimensioningData.StartGradingPointKey = Key16.Parse("11309");
			concreteDimensioningData.EndGradingPointKey = Key16.Parse("11310");
			// The only entry in this method with a Factor other than 1: 11309 to 11310 uses Factor
			// 2 with Offset 1.5.
			concreteDimensioningData.Factor = 2;
			concreteDimensioningData.Offset = 1.5;
			tableItemRefDimensioning.AddConcreteDimensioningData(concreteDimensioningData);

			// After this call the three piece 61 items use point keys from 11305 up to 11310
			// between them.
			dims.AddOrSet(tableItemRefDimensioning);

			// Vorderteil
			tableItemRefDimensioning = dims.CreateItem() as ITableItemRefDimensioning;

			// Start of the piece 63 and 64 items, whose values match the corresponding items of
			// GksTemplateSetter106: FormulaKey 18600 for this pair, then 18800.
			tableItemRefDimensioning.IsHorizontal = true;
			tableItemRefDimensioning.FabricPieceKey = Key16.Parse("63");
			tableItemRefDimensioning.ShapeTypeControlId = Guid.Parse("c55d49dd-62f5-4963-80cb-562d9f50f73d");
			tableItemRefDimensioning.Key = Key16.Parse("18663");
			tableItemRefDimensioning.FormulaKey = Key16.Parse("18600");

			dimsData = tableItemRefDimensioning.CreateSizeSpecificDimensioningData();
			dimsData.ShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
			tableItemRefDimensioning.AddSizeSpecificDimensioningData(dimsData);

			// Three entries over consecutive point keys, 13301 to 13302, 13303 to 13304 and 13305
			// to 13306, with Factor 1 and offsets -4, 6 and 10 in that order.
			concreteDimensioningData = tableItemRefDimensioning.CreateConcreteDimensioningData();
			concreteDimensioningData.StartGradingPointKey = Key16.Parse("13301");
			concreteDimensioningData.EndGradingPointKey = Key16.Parse("13302");
			concreteDimensioningData.Factor = 1;
			concreteDimensioningData.Offset = -4;
			tableItemRefDimensioning.AddConcreteDimensioningData(concreteDimensioningData);

			concreteDimensioningData = tableItemRefDimensioning.CreateConcreteDimensioningData();
			concreteDimensioningData.StartGradingPointKey = Key16.Parse("13303");
			concreteDimensioningData.EndGradingPointKey = Key16.Parse("13304");
			concreteDimensioningData.Factor = 1;
			// The unary plus leaves the value unchanged; Offset is 6.
			concreteDimensioningData.Offset = +6;
			tableItemRefDimensioning.AddConcreteDimensioningData(concreteDimensioningData);

			concreteDimensioningData = tableItemRefDimensioning.CreateConcreteDimensioningData();
			concreteDimensioningData.StartGradingPointKey = Key16.Parse("13305");
			concreteDimensioningData.EndGradingPointKey = Key16.Parse("13306");
			concreteDimensioningData.Factor = 1;
			concreteDimensioningData.Offset = 10;
			tableItemRefDimensioning.AddConcreteDimensioningData(concreteDimensioningData);

			dims.AddOrSet(tableItemRefDimensioning);

			// Vorderteil
			tableItemRefDimensioning = dims.CreateItem() as ITableItemRefDimensioning;

			// Piece 64 counterpart of the item above, sharing FormulaKey 18600 and the same
			// offsets, with point keys 14301 to 14306.
			tableItemRefDimensioning.IsHorizontal = true;
			tableItemRefDimensioning.FabricPieceKey = Key16.Parse("64");
			tableItemRefDimensioning.ShapeTypeControlId = Guid.Parse("c55d49dd-62f5-4963-80cb-562d9f50f73d");
			tableItemRefDimensioning.Key = Key16.Parse("18664");
			tableItemRefDimensioning.FormulaKey = Key16.Parse("18600");

			dimsData = tableItemRefDimensioning.CreateSizeSpecificDimensioningData();
			dimsData.ShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
			tableItemRefDimensioning.AddSizeSpecificDimensioningData(dimsData);

			concreteDimensioningData = tableItemRefDimensioning.CreateConcreteDimensioningData();
			concreteDimensioningData.StartGradingPointKey = Key16.Parse("14301");
			concreteDimensioningData.EndGradingPointKey = Key16.Parse("14302");
			concreteDimensioningData.Factor = 1;
			concreteDimensioningData.Offset = -4;
			tableItemRefDimensioning.AddConcreteDimensioningData(concreteDimensioningData);

			concreteDimensioningData = tableItemRefDimensioning.CreateConcreteDimensioningData();
			concreteDimensioningData.StartGradingPointKey = Key16.Parse("14303");
			concreteDimensioningData.EndGradingPointKey = Key16.Parse("14304");
			concreteDimensioningData.Factor = 1;
			concreteDimensioningData.Offset = +6;
			tableItemRefDimensioning.AddConcreteDimensioningData(concreteDimensioningData);

			concreteDimensioningData = tableItemRefDimensioning.CreateConcreteDimensioningData();
			concreteDimensioningData.StartGradingPointKey = Key16.Parse("14305");
			concreteDimensioningData.EndGradingPointKey = Key16.Parse("14306");
			concreteDimensioningData.Factor = 1;
			concreteDimensioningData.Offset = 10;
			tableItemRefDimensioning.AddConcreteDimensioningData(concreteDimensioningData);

			dims.AddOrSet(tableItemRefDimensioning);

			// Vorderteil
			tableItemRefDimensioning = dims.CreateItem() as ITableItemRefDimensioning;

			// Piece 63 item under FormulaKey 18800 with a single entry; its start key 13305 is
			// also the start of the third entry of item 18663.
			tableItemRefDimensioning.IsHorizontal = true;
			tableItemRefDimensioning.FabricPieceKey = Key16.Parse("63");
			tableItemRefDimensioning.ShapeTypeControlId = Guid.Parse("c55d49dd-62f5-4963-80cb-562d9f50f73d");
			tableItemRefDimensioning.Key = Key16.Parse("18863");
			tableItemRefDimensioning.FormulaKey = Key16.Parse("18800");

			dimsData = tableItemRefDimensioning.CreateSizeSpecificDimensioningData();
			dimsData.ShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
			tableItemRefDimensioning.AddSizeSpecificDimensioningData(dimsData);

			concreteDimensioningData = tableItemRefDimensioning.CreateConcreteDimensioningData();
			concreteDimensioningData.StartGradingPointKey = Key16.Parse("13305");
			concreteDimensioningData.EndGradingPointKey = Key16.Parse("13307");
			concreteDimensioningData.Factor = 1;
			concreteDimensioningData.Offset = 1.5;
			tableItemRefDimensioning.AddConcreteDimensioningData(concreteDimensioningData);

			dims.AddOrSet(tableItemRefDimensioning);

			// Vorderteil
			tableItemRefDimensioning = dims.CreateItem() as ITableItemRefDimensioning;

			// Piece 64 counterpart of item 18863, sharing FormulaKey 18800, with one entry from
			// 14306 to 14308.
			tableItemRefDimensioning.IsHorizontal = true;
			tableItemRefDimensioning.FabricPieceKey = Key16.Parse("64");
			tableItemRefDimensioning.ShapeTypeControlId = Guid.Parse("c55d49dd-62f5-4963-80cb-562d9f50f73d");
			tableItemRefDimensioning.Key = Key16.Parse("18864");
			tableItemRefDimensioning.FormulaKey = Key16.Parse("18800");

			dimsData = tableItemRefDimensioning.CreateSizeSpecificDimensioningData();
			dimsData.ShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
			tableItemRefDimensioning.AddSizeSpecificDimensioningData(dimsData);

			concreteDimensioningData = tableItemRefDimensioning.CreateConcreteDimensioningData();
			concreteDimensioningData.StartGradingPointKey = Key16.Parse("14306");
			concreteDimensioningData.EndGradingPointKey = Key16.Parse("14308");
			concreteDimensioningData.Factor = 1;
			concreteDimensioningData.Offset = 1.5;
			tableItemRefDimensioning.AddConcreteDimensioningData(concreteDimensioningData);

			// Seventh and last AddOrSet; no key repeats within this method, so each call passes a
			// distinct key.
			dims.AddOrSet(tableItemRefDimensioning);
		}
	}
}
