/*
 * Loads a fixed set of grading dimensioning entries into a shape collection. It selects one shape
 * size and then builds five horizontal items in the dimensioning table, each with its fabric piece
 * key, Key and FormulaKey. Each item also gets one size-specific record for the selected size and
 * one to three concrete records of start and end grading points, factor 1 and an offset. From the
 * second item on, the items and records match GksTemplateSetter20 exactly; only the first item's
 * Key and FormulaKey differ. Items are filled completely before AddOrSet, and no state is kept.
 */
using System;
using System.Runtime.InteropServices;

using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Data.Templates;

/// <summary>
/// The GuidAttribute sets the identifier reported by Type.GUID; its value is distinct from the
/// other two setters in this document.
/// </summary>
[Guid("ecba72d1-4cab-45d6-92f7-ee859b8a89f4")]
public sealed class GksTemplateSetter21 : IGksTemplateSetter
{
    /// <inheritdoc/>
    public void SetTemplateData(IShapeCollection shapeData)
    {
        // This line dereferences shapeData first, so a null argument throws NullReferenceException
        // here, and no table entry is written.
        shapeData.Grading.SelectedShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        var tableRef = shapeData.Grading.TableDimensioning;
        var item = tableRef.CreateItem();
        item.IsHorizontal = true;
        item.FabricPieceKey = Key16.Parse("61");
        item.ShapeTypeControlId = Guid.Parse("c55d49dd-62f5-4963-80cb-562d9f50f73d");
        // The first item shares Key 18261 and FormulaKey 18200 with the first item of
        // GksTemplateSetter19. As in GksTemplateSetter20, it holds two records with factor 1
        // rather than one record with factor 2.
        item.Key = Key16.Parse("18261");
        item.FormulaKey = Key16.Parse("18200");
        var dimData0 = item.CreateSizeSpecificDimensioningData();
        dimData0.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        // Each item gets exactly one size-specific record before its concrete records, and in all
        // five items that record names the same size as SelectedShapeSizeId.
        item.AddSizeSpecificDimensioningData(dimData0);
        var dimDataC0 = item.CreateConcreteDimensioningData();
        dimDataC0.StartGradingPointKey = Key16.Parse("11305");
        dimDataC0.EndGradingPointKey = Key16.Parse("11307");
        dimDataC0.Factor = 1;
        dimDataC0.Offset = 1.5;
        item.AddConcreteDimensioningData(dimDataC0);
        var dimDataC1 = item.CreateConcreteDimensioningData();
        // This record starts at 11306, next to the previous record's 11305, and both use offset
        // 1.5.
        dimDataC1.StartGradingPointKey = Key16.Parse("11306");
        dimDataC1.EndGradingPointKey = Key16.Parse("11308");
        dimDataC1.Factor = 1;
        dimDataC1.Offset = 1.5;
        item.AddConcreteDimensioningData(dimDataC1);
        // The finished item, with all three child records, goes to the table here.
        tableRef.AddOrSet(item);
        // Rebinding the local leaves the item already given to AddOrSet unchanged.
        item = tableRef.CreateItem();
        item.IsHorizontal = true;
        item.FabricPieceKey = Key16.Parse("63");
        item.ShapeTypeControlId = Guid.Parse("c55d49dd-62f5-4963-80cb-562d9f50f73d");
        // Key stays unique within the method (18261, 18663, 18664, 18863, 18864), while FormulaKey
        // 18600 and later 18800 are each shared by two items.
        item.Key = Key16.Parse("18663");
        item.FormulaKey = Key16.Parse("18600");
        var dimData1 = item.CreateSizeSpecificDimensioningData();
        dimData1.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        item.AddSizeSpecificDimensioningData(dimData1);
        var dimDataC2 = item.CreateConcreteDimensioningData();
        dimDataC2.StartGradingPointKey = Key16.Parse("13301");
        dimDataC2.EndGradingPointKey = Key16.Parse("13302");
        dimDataC2.Factor = 1;
        // Offsets are doubles and can be negative; this item's three records use -4.0, 6.0 and
        // 10.0.
        dimDataC2.Offset = -4.0;
        item.AddConcreteDimensioningData(dimDataC2);
        var dimDataC3 = item.CreateConcreteDimensioningData();
        dimDataC3.StartGradingPointKey = Key16.Parse("13303");
        dimDataC3.EndGradingPointKey = Key16.Parse("13304");
        dimDataC3.Factor = 1;
        dimDataC3.Offset = 6.0;
        item.AddConcreteDimensioningData(dimDataC3);
        var dimDataC4 = item.CreateConcreteDimensioningData();
        dimDataC4.StartGradingPointKey = Key16.Parse("13305");
        dimDataC4.EndGradingPointKey = Key16.Parse("13306");
        dimDataC4.Factor = 1;
        dimDataC4.Offset = 10.0;
        item.AddConcreteDimensioningData(dimDataC4);
        tableRef.AddOrSet(item);
        item = tableRef.CreateItem();
        item.IsHorizontal = true;
        item.FabricPieceKey = Key16.Parse("64");
        item.ShapeTypeControlId = Guid.Parse("c55d49dd-62f5-4963-80cb-562d9f50f73d");
        item.Key = Key16.Parse("18664");
        item.FormulaKey = Key16.Parse("18600");
        var dimData2 = item.CreateSizeSpecificDimensioningData();
        dimData2.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        item.AddSizeSpecificDimensioningData(dimData2);
        var dimDataC5 = item.CreateConcreteDimensioningData();
        // The three records repeat the previous item's factors and offsets, with 143xx keys in
        // place of 133xx.
        dimDataC5.StartGradingPointKey = Key16.Parse("14301");
        dimDataC5.EndGradingPointKey = Key16.Parse("14302");
        dimDataC5.Factor = 1;
        dimDataC5.Offset = -4.0;
        item.AddConcreteDimensioningData(dimDataC5);
        var dimDataC6 = item.CreateConcreteDimensioningData();
        dimDataC6.StartGradingPointKey = Key16.Parse("14303");
        dimDataC6.EndGradingPointKey = Key16.Parse("14304");
        dimDataC6.Factor = 1;
        dimDataC6.Offset = 6.0;
        item.AddConcreteDimensioningData(dimDataC6);
        var dimDataC7 = item.CreateConcreteDimensioningData();
        dimDataC7.StartGradingPointKey = Key16.Parse("14305");
        dimDataC7.EndGradingPointKey = Key16.Parse("14306");
        dimDataC7.Factor = 1;
        dimDataC7.Offset = 10.0;
        item.AddConcreteDimensioningData(dimDataC7);
        tableRef.AddOrSet(item);
        item = tableRef.CreateItem();
        item.IsHorizontal = true;
        item.FabricPieceKey = Key16.Parse("63");
        item.ShapeTypeControlId = Guid.Parse("c55d49dd-62f5-4963-80cb-562d9f50f73d");
        item.Key = Key16.Parse("18863");
        item.FormulaKey = Key16.Parse("18800");
        var dimData3 = item.CreateSizeSpecificDimensioningData();
        dimData3.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        item.AddSizeSpecificDimensioningData(dimData3);
        var dimDataC8 = item.CreateConcreteDimensioningData();
        // This record reuses start key 13305, which the second item already uses with end key
        // 13306, and pairs it here with 13307.
        dimDataC8.StartGradingPointKey = Key16.Parse("13305");
        dimDataC8.EndGradingPointKey = Key16.Parse("13307");
        dimDataC8.Factor = 1;
        dimDataC8.Offset = 1.5;
        item.AddConcreteDimensioningData(dimDataC8);
        tableRef.AddOrSet(item);
        item = tableRef.CreateItem();
        item.IsHorizontal = true;
        item.FabricPieceKey = Key16.Parse("64");
        item.ShapeTypeControlId = Guid.Parse("c55d49dd-62f5-4963-80cb-562d9f50f73d");
        item.Key = Key16.Parse("18864");
        item.FormulaKey = Key16.Parse("18800");
        var dimData4 = item.CreateSizeSpecificDimensioningData();
        dimData4.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        item.AddSizeSpecificDimensioningData(dimData4);
        var dimDataC9 = item.CreateConcreteDimensioningData();
        // This span runs from 14306 to 14308, matching GksTemplateSetter20 and not
        // GksTemplateSetter19.
        dimDataC9.StartGradingPointKey = Key16.Parse("14306");
        dimDataC9.EndGradingPointKey = Key16.Parse("14308");
        dimDataC9.Factor = 1;
        dimDataC9.Offset = 1.5;
        item.AddConcreteDimensioningData(dimDataC9);
        // The method ends after this fifth AddOrSet without reading the table back or returning a
        // value.
        tableRef.AddOrSet(item);
    }
}
