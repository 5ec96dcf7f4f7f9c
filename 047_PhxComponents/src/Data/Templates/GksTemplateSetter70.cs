/*
 * Fills a shape collection's grading data with a fixed set of size-table dimensioning entries.
 * SetTemplateData first marks one shape size as selected, then builds six table items from the
 * grading's TableDimensioning object. Each item is given a horizontal flag, fabric piece key,
 * shape type control ID, item key and formula key. It is then linked to the selected size through
 * one size-specific entry and given one or more start-to-end grading point spans, each with a
 * factor and an offset, before it goes back into the table through AddOrSet. Every value comes
 * from literals, and nothing is kept between calls.
 */
using System;
using System.Runtime.InteropServices;

using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.Templates;

namespace Phx.Components.Data.Templates;

/// <summary>
/// Set the size table dimensioning
/// </summary>
[Guid("a9d8144d-d70e-4e92-b18a-d4fbbe04b9e9")]
public sealed class GksTemplateSetter70 : IGksTemplateSetter
{
	/// <summary>
	/// Writes only into shapeData.Grading, so shapeData, its Grading and its TableDimensioning must
	/// be non-null. The literals are parsed on every call, and Guid.Parse throws FormatException on
	/// a malformed one.
	/// </summary>
	public void SetTemplateData(IShapeCollection shapeData)
	{
		// The same GUID is written into each item's size-specific entry below, so all six items
		// point at the size selected here. Changing the size means changing all seven literals;
		// Guid.Parse and new Guid(string) give equal values for this text.
		shapeData.Grading.SelectedShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

		// Every item is created from this one table object and added back to it.
		ITableRefDimensioning dimensioning = shapeData.Grading.TableDimensioning;

		// Each item key here is its formula key plus its fabric piece number: 19000 + 61 gives
		// 19061, 18700 + 64 gives 18764, and 18800 + 63 gives 18863.
		ITableItemRefDimensioning tRef19061 = dimensioning.CreateItem();
		tRef19061.IsHorizontal = true;
		tRef19061.FabricPieceKey = Key16.Parse("61");
		tRef19061.ShapeTypeControlId = Guid.Parse("c55d49dd-62f5-4963-80cb-562d9f50f73d");
		tRef19061.Key = Key16.Parse("19061");
		tRef19061.FormulaKey = Key16.Parse("19000");
		// sz is reused by each later item, but each time it is first reassigned from that item's
		// own CreateSizeSpecificDimensioningData call and only then set and added.
		ISizeSpecificDimensioningData sz = tRef19061.CreateSizeSpecificDimensioningData();
		sz.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
		tRef19061.AddSizeSpecificDimensioningData(sz);
		// This item gets two spans, 11305 to 11307 and 11309 to 11310, both with factor 1.0 and
		// offset 1.5. The stretch 11307 to 11309 goes to item 18261 below, and 11310 to 11308 goes
		// to item 18361.
		IConcreteDimensioningData data = tRef19061.CreateConcreteDimensioningData();
		data.StartGradingPointKey = Key16.Parse("11305");
		data.EndGradingPointKey = Key16.Parse("11307");
		data.Factor = 1.0;
		data.Offset = 1.5;
		tRef19061.AddConcreteDimensioningData(data);
		IConcreteDimensioningData data2 = tRef19061.CreateConcreteDimensioningData();
		data2.StartGradingPointKey = Key16.Parse("11309");
		data2.EndGradingPointKey = Key16.Parse("11310");
		data2.Factor = 1.0;
		data2.Offset = 1.5;
		tRef19061.AddConcreteDimensioningData(data2);

		// AddOrSet receives the item only after its keys, size entry and spans are all filled in.
		// The six item keys in this method are all different.
		dimensioning.AddOrSet(tRef19061);

		ITableItemRefDimensioning tRef18261 = dimensioning.CreateItem();
		tRef18261.IsHorizontal = true;
		tRef18261.FabricPieceKey = Key16.Parse("61");
		tRef18261.ShapeTypeControlId = Guid.Parse("c55d49dd-62f5-4963-80cb-562d9f50f73d");
		tRef18261.Key = Key16.Parse("18261");
		tRef18261.FormulaKey = Key16.Parse("18200");
		sz = tRef18261.CreateSizeSpecificDimensioningData();
		sz.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
		tRef18261.AddSizeSpecificDimensioningData(sz);
		// Items 18261 and 18361 are the only ones here with factor 2.0, each on a single span.
		IConcreteDimensioningData data3 = tRef18261.CreateConcreteDimensioningData();
		data3.StartGradingPointKey = Key16.Parse("11307");
		data3.EndGradingPointKey = Key16.Parse("11309");
		data3.Factor = 2.0;
		data3.Offset = 1.5;
		tRef18261.AddConcreteDimensioningData(data3);

		dimensioning.AddOrSet(tRef18261);

		ITableItemRefDimensioning tRef18361 = dimensioning.CreateItem();
		tRef18361.IsHorizontal = true;
		tRef18361.FabricPieceKey = Key16.Parse("61");
		tRef18361.ShapeTypeControlId = Guid.Parse("c55d49dd-62f5-4963-80cb-562d9f50f73d");
		tRef18361.Key = Key16.Parse("18361");
		tRef18361.FormulaKey = Key16.Parse("18300");
		sz = tRef18361.CreateSizeSpecificDimensioningData();
		sz.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
		tRef18361.AddSizeSpecificDimensioningData(sz);
		IConcreteDimensioningData data4 = tRef18361.CreateConcreteDimensioningData();
		// Start key 11310 is higher than end key 11308, so this span runs the opposite way to the
		// other spans on piece 61.
		data4.StartGradingPointKey = Key16.Parse("11310");
		data4.EndGradingPointKey = Key16.Parse("11308");
		data4.Factor = 2.0;
		data4.Offset = 1.5;
		tRef18361.AddConcreteDimensioningData(data4);

		dimensioning.AddOrSet(tRef18361);

		ITableItemRefDimensioning tRef18863 = dimensioning.CreateItem();
		tRef18863.IsHorizontal = true;
		// Piece 63 uses grading points in the 133xx range and piece 64 uses the 143xx range, while
		// piece 61 uses 113xx.
		tRef18863.FabricPieceKey = Key16.Parse("63");
		tRef18863.ShapeTypeControlId = Guid.Parse("c55d49dd-62f5-4963-80cb-562d9f50f73d");
		tRef18863.Key = Key16.Parse("18863");
		tRef18863.FormulaKey = Key16.Parse("18800");
		sz = tRef18863.CreateSizeSpecificDimensioningData();
		sz.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
		tRef18863.AddSizeSpecificDimensioningData(sz);
		// The three spans 13301–13302, 13303–13304 and 13305–13306 take offsets -4.0, 6.0 and
		// 10.0. Item 18764 repeats the same offsets on the matching 143xx points of piece 64.
		IConcreteDimensioningData data5 = tRef18863.CreateConcreteDimensioningData();
		data5.StartGradingPointKey = Key16.Parse("13301");
		data5.EndGradingPointKey = Key16.Parse("13302");
		data5.Factor = 1.0;
		data5.Offset = -4.0;
		tRef18863.AddConcreteDimensioningData(data5);
		IConcreteDimensioningData data6 = tRef18863.CreateConcreteDimensioningData();
		data6.StartGradingPointKey = Key16.Parse("13303");
		data6.EndGradingPointKey = Key16.Parse("13304");
		data6.Factor = 1.0;
		data6.Offset = 6.0;
		tRef18863.AddConcreteDimensioningData(data6);
		IConcreteDimensioningData data7 = tRef18863.CreateConcreteDimensioningData();
		data7.StartGradingPointKey = Key16.Parse("13305");
		data7.EndGradingPointKey = Key16.Parse("13306");
		data7.Factor = 1.0;
		data7.Offset = 10.0;
		tRef18863.AddConcreteDimensioningData(data7);
		// This fourth span starts at 13305, like the one before it, but ends at 13307 with offset
		// 1.5. For piece 64 the matching 14305 to 14307 span sits in its own item, 18864, rather
		// than in 18764.
		IConcreteDimensioningData data8 = tRef18863.CreateConcreteDimensioningData();
		data8.StartGradingPointKey = Key16.Parse("13305");
		data8.EndGradingPointKey = Key16.Parse("13307");
		data8.Factor = 1.0;
		data8.Offset = 1.5;
		tRef18863.AddConcreteDimensioningData(data8);

		dimensioning.AddOrSet(tRef18863);

		ITableItemRefDimensioning tRef18764 = dimensioning.CreateItem();
		tRef18764.IsHorizontal = true;
		tRef18764.FabricPieceKey = Key16.Parse("64");
		tRef18764.ShapeTypeControlId = Guid.Parse("c55d49dd-62f5-4963-80cb-562d9f50f73d");
		tRef18764.Key = Key16.Parse("18764");
		tRef18764.FormulaKey = Key16.Parse("18700");
		sz = tRef18764.CreateSizeSpecificDimensioningData();
		sz.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
		tRef18764.AddSizeSpecificDimensioningData(sz);
		IConcreteDimensioningData data9 = tRef18764.CreateConcreteDimensioningData();
		data9.StartGradingPointKey = Key16.Parse("14301");
		data9.EndGradingPointKey = Key16.Parse("14302");
		data9.Factor = 1.0;
		data9.Offset = -4.0;
		tRef18764.AddConcreteDimensioningData(data9);
		IConcreteDimensioningData data10 = tRef18764.CreateConcreteDimensioningData();
		data10.StartGradingPointKey = Key16.Parse("14303");
		data10.EndGradingPointKey = Key16.Parse("14304");
		data10.Factor = 1.0;
		data10.Offset = 6.0;
		tRef18764.AddConcreteDimensioningData(data10);
		IConcreteDimensioningData data11 = tRef18764.CreateConcreteDimensioningData();
		data11.StartGradingPointKey = Key16.Parse("14305");
		data11.EndGradingPointKey = Key16.Parse("14306");
		data11.Factor = 1.0;
		data11.Offset = 10.0;
		tRef18764.AddConcreteDimensioningData(data11);

		dimensioning.AddOrSet(tRef18764);

		ITableItemRefDimensioning tRef18864 = dimensioning.CreateItem();
		tRef18864.IsHorizontal = true;
		tRef18864.FabricPieceKey = Key16.Parse("64");
		tRef18864.ShapeTypeControlId = Guid.Parse("c55d49dd-62f5-4963-80cb-562d9f50f73d");
		tRef18864.Key = Key16.Parse("18864");
		// Shares formula key 18800 with item 18863; the piece number keeps the item keys apart
		// (18800 + 64 = 18864).
		tRef18864.FormulaKey = Key16.Parse("18800");
		sz = tRef18864.CreateSizeSpecificDimensioningData();
		sz.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
		tRef18864.AddSizeSpecificDimensioningData(sz);
		IConcreteDimensioningData data12 = tRef18864.CreateConcreteDimensioningData();
		data12.StartGradingPointKey = Key16.Parse("14305");
		data12.EndGradingPointKey = Key16.Parse("14307");
		data12.Factor = 1.0;
		data12.Offset = 1.5;
		tRef18864.AddConcreteDimensioningData(data12);

		dimensioning.AddOrSet(tRef18864);
	}
}
