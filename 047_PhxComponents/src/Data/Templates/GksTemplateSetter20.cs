/*
 * Writes a fixed grading template into a shape collection: it selects one shape size, then creates
 * five horizontal items in the dimensioning table. Each item carries one size-specific record for
 * that same size and between one and three concrete records, ten in all. Each concrete record
 * joins a start and end grading point key with factor 1 and an offset. Every item is completed
 * before AddOrSet receives it, and the local item variable is then pointed at a new CreateItem
 * result. The class holds no fields.
 */
using System;
using System.Runtime.InteropServices;

using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Data.Templates;

/// <summary>
/// GuidAttribute gives this type a fixed identifier, readable through Type.GUID, that differs from
/// the other setters here.
/// </summary>
[Guid("bb28ebe6-8ab7-404c-8fac-40e945b1a192")]
public sealed class GksTemplateSetter20 : IGksTemplateSetter
{
    /// <inheritdoc/>
    public void SetTemplateData(IShapeCollection shapeData)
    {
        // A null shapeData throws NullReferenceException on this first access, before any item is
        // built. The same GUID is reused for every size-specific record below.
        shapeData.Grading.SelectedShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        var tableRef = shapeData.Grading.TableDimensioning;
        var item = tableRef.CreateItem();
        item.IsHorizontal = true;
        item.FabricPieceKey = Key16.Parse("61");
        item.ShapeTypeControlId = Guid.Parse("c55d49dd-62f5-4963-80cb-562d9f50f73d");
        // Unlike the first item of GksTemplateSetter19, this one uses Key 18361 and FormulaKey
        // 18300 and carries two concrete records, both with factor 1.
        item.Key = Key16.Parse("18361");
        item.FormulaKey = Key16.Parse("18300");
        var dimData0 = item.CreateSizeSpecificDimensioningData();
        dimData0.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        item.AddSizeSpecificDimensioningData(dimData0);
        var dimDataC0 = item.CreateConcreteDimensioningData();
        dimDataC0.StartGradingPointKey = Key16.Parse("11305");
        dimDataC0.EndGradingPointKey = Key16.Parse("11307");
        dimDataC0.Factor = 1;
        dimDataC0.Offset = 1.5;
        item.AddConcreteDimensioningData(dimDataC0);
        // The second record starts at 11306 rather than at the first record's start, giving this
        // item two spans with equal factor and offset.
        var dimDataC1 = item.CreateConcreteDimensioningData();
        dimDataC1.StartGradingPointKey = Key16.Parse("11306");
        dimDataC1.EndGradingPointKey = Key16.Parse("11308");
        dimDataC1.Factor = 1;
        dimDataC1.Offset = 1.5;
        item.AddConcreteDimensioningData(dimDataC1);
        // All child records are attached before the item is passed on.
        tableRef.AddOrSet(item);
        // A new item is created; the previous one is not modified after AddOrSet.
        item = tableRef.CreateItem();
        item.IsHorizontal = true;
        item.FabricPieceKey = Key16.Parse("63");
        item.ShapeTypeControlId = Guid.Parse("c55d49dd-62f5-4963-80cb-562d9f50f73d");
        // Items two and three share FormulaKey 18600 and differ in fabric piece (63, 64) and Key.
        // Formula keys repeat across items, but Key stays distinct: 18361, 18663, 18664, 18863,
        // 18864.
        item.Key = Key16.Parse("18663");
        item.FormulaKey = Key16.Parse("18600");
        var dimData1 = item.CreateSizeSpecificDimensioningData();
        dimData1.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        item.AddSizeSpecificDimensioningData(dimData1);
        var dimDataC2 = item.CreateConcreteDimensioningData();
        dimDataC2.StartGradingPointKey = Key16.Parse("13301");
        dimDataC2.EndGradingPointKey = Key16.Parse("13302");
        dimDataC2.Factor = 1;
        // Offsets are double values and may be negative; the three records of this item use -4.0,
        // 6.0 and 10.0.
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
        // These three records repeat the previous item's offsets exactly, with 143xx keys in place
        // of 133xx.
        var dimDataC5 = item.CreateConcreteDimensioningData();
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
        // The same fabric piece key, 63, now appears on a second item, paired with a different Key
        // and FormulaKey 18800.
        item.FabricPieceKey = Key16.Parse("63");
        item.ShapeTypeControlId = Guid.Parse("c55d49dd-62f5-4963-80cb-562d9f50f73d");
        item.Key = Key16.Parse("18863");
        item.FormulaKey = Key16.Parse("18800");
        var dimData3 = item.CreateSizeSpecificDimensioningData();
        dimData3.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        item.AddSizeSpecificDimensioningData(dimData3);
        var dimDataC8 = item.CreateConcreteDimensioningData();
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
        // The matching record in GksTemplateSetter19 runs from 14305 to 14307, while this one
        // starts at 14306 and ends at 14308.
        dimDataC9.StartGradingPointKey = Key16.Parse("14306");
        dimDataC9.EndGradingPointKey = Key16.Parse("14308");
        dimDataC9.Factor = 1;
        dimDataC9.Offset = 1.5;
        item.AddConcreteDimensioningData(dimDataC9);
        // The method does not clear the table first, so entries already present are affected only
        // as far as AddOrSet affects them.
        tableRef.AddOrSet(item);
    }
}
