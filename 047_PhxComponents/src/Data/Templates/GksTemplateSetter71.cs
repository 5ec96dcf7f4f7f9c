/*
 * Writes a fixed size-table dimensioning layout into a shape collection's grading data.
 * SetTemplateData selects one shape size, then builds six table items from the grading's
 * TableDimensioning object. Each item gets its orientation, fabric piece, shape type control, item
 * key and formula key, one size-specific entry tied to the selected size, and a list of grading
 * point spans with a factor and offset. Only after that is it stored through AddOrSet. The method
 * reads nothing from shapeData, and the result is the same on every call.
 */
using System;
using System.Runtime.InteropServices;

using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Data.Templates;

/// <summary>
/// Set the size table dimensioning
/// </summary>
[Guid("bb28ebe6-8ab7-404c-8fac-40e945b1a192")]
public sealed class GksTemplateSetter71 : IGksTemplateSetter
{
	/// <summary>
	/// Needs shapeData, its Grading and its TableDimensioning to be non-null. Guid.Parse throws
	/// FormatException if any GUID literal is malformed.
	/// </summary>
	public void SetTemplateData(IShapeCollection shapeData)
	{
		// Seven literals carry this GUID: this one and one in each item's size-specific entry.
		// Every item therefore refers to the size chosen here, and all seven must change together.
		shapeData.Grading.SelectedShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

		ITableRefDimensioning dimensioning = shapeData.Grading.TableDimensioning;

		// Item keys follow formula key plus piece number: 18300 + 61 = 18361, 18600 + 63 = 18663
		// and 18800 + 64 = 18864.
		ITableItemRefDimensioning tRef18361 = dimensioning.CreateItem();
		tRef18361.IsHorizontal = true;
		tRef18361.FabricPieceKey = Key16.Parse("61");
		tRef18361.ShapeTypeControlId = Guid.Parse("c55d49dd-62f5-4963-80cb-562d9f50f73d");
		tRef18361.Key = Key16.Parse("18361");
		tRef18361.FormulaKey = Key16.Parse("18300");
		ISizeSpecificDimensioningData sz = tRef18361.CreateSizeSpecificDimensioningData();
		sz.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
		tRef18361.AddSizeSpecificDimensioningData(sz);
		// Piece 61 has two items with two spans each, all with factor 1.0 and offset 1.5. Item
		// 18361 covers 11305–11307 and 11306–11308, and item 19061 moves each of those two keys on
		// by two, to 11307–11309 and 11308–11310.
		IConcreteDimensioningData data = tRef18361.CreateConcreteDimensioningData();
		data.StartGradingPointKey = Key16.Parse("11305");
		data.EndGradingPointKey = Key16.Parse("11307");
		data.Factor = 1.0;
		data.Offset = 1.5;
		tRef18361.AddConcreteDimensioningData(data);
		IConcreteDimensioningData data2 = tRef18361.CreateConcreteDimensioningData();
		data2.StartGradingPointKey = Key16.Parse("11306");
		data2.EndGradingPointKey = Key16.Parse("11308");
		data2.Factor = 1.0;
		data2.Offset = 1.5;
		tRef18361.AddConcreteDimensioningData(data2);

		// The item is added only after all its fields and entries are set. The six item keys in
		// this method are all different.
		dimensioning.AddOrSet(tRef18361);

		ITableItemRefDimensioning tRef19061 = dimensioning.CreateItem();
		tRef19061.IsHorizontal = true;
		tRef19061.FabricPieceKey = Key16.Parse("61");
		tRef19061.ShapeTypeControlId = Guid.Parse("c55d49dd-62f5-4963-80cb-562d9f50f73d");
		tRef19061.Key = Key16.Parse("19061");
		tRef19061.FormulaKey = Key16.Parse("19000");
		// sz is reassigned from this item's own CreateSizeSpecificDimensioningData call before
		// being set and added, so each item gets the entry its own create call returned.
		sz = tRef19061.CreateSizeSpecificDimensioningData();
		sz.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
		tRef19061.AddSizeSpecificDimensioningData(sz);
		IConcreteDimensioningData data3 = tRef19061.CreateConcreteDimensioningData();
		data3.StartGradingPointKey = Key16.Parse("11307");
		data3.EndGradingPointKey = Key16.Parse("11309");
		data3.Factor = 1.0;
		data3.Offset = 1.5;
		tRef19061.AddConcreteDimensioningData(data3);
		IConcreteDimensioningData data4 = tRef19061.CreateConcreteDimensioningData();
		data4.StartGradingPointKey = Key16.Parse("11308");
		data4.EndGradingPointKey = Key16.Parse("11310");
		data4.Factor = 1.0;
		data4.Offset = 1.5;
		tRef19061.AddConcreteDimensioningData(data4);

		dimensioning.AddOrSet(tRef19061);

		ITableItemRefDimensioning tRef18663 = dimensioning.CreateItem();
		tRef18663.IsHorizontal = true;
		tRef18663.FabricPieceKey = Key16.Parse("63");
		tRef18663.ShapeTypeControlId = Guid.Parse("c55d49dd-62f5-4963-80cb-562d9f50f73d");
		tRef18663.Key = Key16.Parse("18663");
		// Formula key 18600 is shared by items 18663 and 18664, and 18800 by items 18863 and
		// 18864. Their item keys still differ because each one adds its own piece number.
		tRef18663.FormulaKey = Key16.Parse("18600");
		sz = tRef18663.CreateSizeSpecificDimensioningData();
		sz.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
		tRef18663.AddSizeSpecificDimensioningData(sz);
		// Spans 13301–13302, 13303–13304 and 13305–13306 take offsets -4.0, 6.0 and 10.0. Item
		// 18664 gives the same offsets to the matching 143xx spans of piece 64.
		IConcreteDimensioningData data5 = tRef18663.CreateConcreteDimensioningData();
		data5.StartGradingPointKey = Key16.Parse("13301");
		data5.EndGradingPointKey = Key16.Parse("13302");
		data5.Factor = 1.0;
		data5.Offset = -4.0;
		tRef18663.AddConcreteDimensioningData(data5);
		IConcreteDimensioningData data6 = tRef18663.CreateConcreteDimensioningData();
		data6.StartGradingPointKey = Key16.Parse("13303");
		data6.EndGradingPointKey = Key16.Parse("13304");
		data6.Factor = 1.0;
		data6.Offset = 6.0;
		tRef18663.AddConcreteDimensioningData(data6);
		IConcreteDimensioningData data7 = tRef18663.CreateConcreteDimensioningData();
		data7.StartGradingPointKey = Key16.Parse("13305");
		data7.EndGradingPointKey = Key16.Parse("13306");
		data7.Factor = 1.0;
		data7.Offset = 10.0;
		tRef18663.AddConcreteDimensioningData(data7);

		dimensioning.AddOrSet(tRef18663);

		ITableItemRefDimensioning tRef18664 = dimensioning.CreateItem();
		tRef18664.IsHorizontal = true;
		tRef18664.FabricPieceKey = Key16.Parse("64");
		tRef18664.ShapeTypeControlId = Guid.Parse("c55d49dd-62f5-4963-80cb-562d9f50f73d");
		tRef18664.Key = Key16.Parse("18664");
		tRef18664.FormulaKey = Key16.Parse("18600");
		sz = tRef18664.CreateSizeSpecificDimensioningData();
		sz.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
		tRef18664.AddSizeSpecificDimensioningData(sz);
		IConcreteDimensioningData data8 = tRef18664.CreateConcreteDimensioningData();
		data8.StartGradingPointKey = Key16.Parse("14301");
		data8.EndGradingPointKey = Key16.Parse("14302");
		data8.Factor = 1.0;
		data8.Offset = -4.0;
		tRef18664.AddConcreteDimensioningData(data8);
		IConcreteDimensioningData data9 = tRef18664.CreateConcreteDimensioningData();
		data9.StartGradingPointKey = Key16.Parse("14303");
		data9.EndGradingPointKey = Key16.Parse("14304");
		data9.Factor = 1.0;
		data9.Offset = 6.0;
		tRef18664.AddConcreteDimensioningData(data9);
		IConcreteDimensioningData data10 = tRef18664.CreateConcreteDimensioningData();
		data10.StartGradingPointKey = Key16.Parse("14305");
		data10.EndGradingPointKey = Key16.Parse("14306");
		data10.Factor = 1.0;
		data10.Offset = 10.0;
		tRef18664.AddConcreteDimensioningData(data10);

		dimensioning.AddOrSet(tRef18664);

		// A single span, 13305 to 13307 at offset 1.5, which starts at the same point as the third
		// span of item 18663.
		ITableItemRefDimensioning tRef18863 = dimensioning.CreateItem();
		tRef18863.IsHorizontal = true;
		tRef18863.FabricPieceKey = Key16.Parse("63");
		tRef18863.ShapeTypeControlId = Guid.Parse("c55d49dd-62f5-4963-80cb-562d9f50f73d");
		tRef18863.Key = Key16.Parse("18863");
		tRef18863.FormulaKey = Key16.Parse("18800");
		sz = tRef18863.CreateSizeSpecificDimensioningData();
		sz.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
		tRef18863.AddSizeSpecificDimensioningData(sz);
		IConcreteDimensioningData data11 = tRef18863.CreateConcreteDimensioningData();
		data11.StartGradingPointKey = Key16.Parse("13305");
		data11.EndGradingPointKey = Key16.Parse("13307");
		data11.Factor = 1.0;
		data11.Offset = 1.5;
		tRef18863.AddConcreteDimensioningData(data11);

		dimensioning.AddOrSet(tRef18863);

		ITableItemRefDimensioning tRef18864 = dimensioning.CreateItem();
		tRef18864.IsHorizontal = true;
		tRef18864.FabricPieceKey = Key16.Parse("64");
		tRef18864.ShapeTypeControlId = Guid.Parse("c55d49dd-62f5-4963-80cb-562d9f50f73d");
		tRef18864.Key = Key16.Parse("18864");
		tRef18864.FormulaKey = Key16.Parse("18800");
		sz = tRef18864.CreateSizeSpecificDimensioningData();
		sz.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
		tRef18864.AddSizeSpecificDimensioningData(sz);
		// This span runs from 14306 to 14308, which is one key later at both ends than the 13305
		// to 13307 span of item 18863.
		IConcreteDimensioningData data12 = tRef18864.CreateConcreteDimensioningData();
		data12.StartGradingPointKey = Key16.Parse("14306");
		data12.EndGradingPointKey = Key16.Parse("14308");
		data12.Factor = 1.0;
		data12.Offset = 1.5;
		tRef18864.AddConcreteDimensioningData(data12);

		dimensioning.AddOrSet(tRef18864);
	}
}
