/*
 * Fills the grading data of a shape collection with a fixed set of horizontal dimensioning
 * entries. SetTemplateData first sets the selected shape size and then builds five items in the
 * grading dimensioning table, one after another. Each item gets a fabric piece key, a shared shape
 * type control id, its own key and a formula key. It also gets one size-specific record tied to
 * the selected size, and one or more concrete records that span a start and end grading point with
 * a factor and offset. Each item is fully filled before AddOrSet takes it, nothing is read back,
 * and the class keeps no state.
 */
using System;
using System.Runtime.InteropServices;

using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Data.Templates;

/// <summary>
/// GuidAttribute fixes the identifier the runtime reports for this type, for example through
/// Type.GUID, instead of a generated one; each setter class in this document carries a different
/// value.
/// </summary>
[Guid("a9d8144d-d70e-4e92-b18a-d4fbbe04b9e9")]
public sealed class GksTemplateSetter19 : IGksTemplateSetter
{
    /// <inheritdoc/>
    public void SetTemplateData(IShapeCollection shapeData)
    {
        // The selection is set before any table work, and the same GUID text is later given to
        // every size-specific record. A null shapeData fails here with a NullReferenceException
        // before the table is touched.
        shapeData.Grading.SelectedShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        // The table is fetched once, and every item below is created from and handed back to this
        // same reference.
        var tableRef = shapeData.Grading.TableDimensioning;
        // Items come from the table's own factory rather than a constructor, and this code only
        // fills them in.
        var item = tableRef.CreateItem();
        item.IsHorizontal = true;
        item.FabricPieceKey = Key16.Parse("61");
        item.ShapeTypeControlId = Guid.Parse("c55d49dd-62f5-4963-80cb-562d9f50f73d");
        // Key differs among all five items in this method (18261, 18361, 18863, 18764, 18864),
        // while FormulaKey may repeat: 18800 is used by both the third and fifth items.
        item.Key = Key16.Parse("18261");
        item.FormulaKey = Key16.Parse("18200");
        var dimData0 = item.CreateSizeSpecificDimensioningData();
        // The Guid(string) constructor accepts the same hyphenated form as Guid.Parse, so this
        // value equals the SelectedShapeSizeId set at the top of the method.
        dimData0.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        item.AddSizeSpecificDimensioningData(dimData0);
        var dimDataC0 = item.CreateConcreteDimensioningData();
        dimDataC0.StartGradingPointKey = Key16.Parse("11305");
        dimDataC0.EndGradingPointKey = Key16.Parse("11307");
        // Only the two items for fabric piece 61 use a factor of 2; every other concrete record in
        // this method uses 1.
        dimDataC0.Factor = 2;
        dimDataC0.Offset = 1.5;
        item.AddConcreteDimensioningData(dimDataC0);
        // The item reaches the table only after its size-specific and concrete records are
        // attached.
        tableRef.AddOrSet(item);
        // Reassigning the local starts a fresh item, and the one just passed to AddOrSet is not
        // touched again.
        item = tableRef.CreateItem();
        item.IsHorizontal = true;
        item.FabricPieceKey = Key16.Parse("61");
        item.ShapeTypeControlId = Guid.Parse("c55d49dd-62f5-4963-80cb-562d9f50f73d");
        item.Key = Key16.Parse("18361");
        item.FormulaKey = Key16.Parse("18300");
        var dimData1 = item.CreateSizeSpecificDimensioningData();
        dimData1.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        item.AddSizeSpecificDimensioningData(dimData1);
        var dimDataC1 = item.CreateConcreteDimensioningData();
        dimDataC1.StartGradingPointKey = Key16.Parse("11310");
        dimDataC1.EndGradingPointKey = Key16.Parse("11308");
        dimDataC1.Factor = 2;
        dimDataC1.Offset = 1.5;
        item.AddConcreteDimensioningData(dimDataC1);
        tableRef.AddOrSet(item);
        item = tableRef.CreateItem();
        item.IsHorizontal = true;
        item.FabricPieceKey = Key16.Parse("63");
        item.ShapeTypeControlId = Guid.Parse("c55d49dd-62f5-4963-80cb-562d9f50f73d");
        item.Key = Key16.Parse("18863");
        item.FormulaKey = Key16.Parse("18800");
        var dimData2 = item.CreateSizeSpecificDimensioningData();
        dimData2.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        item.AddSizeSpecificDimensioningData(dimData2);
        var dimDataC2 = item.CreateConcreteDimensioningData();
        dimDataC2.StartGradingPointKey = Key16.Parse("13301");
        dimDataC2.EndGradingPointKey = Key16.Parse("13302");
        dimDataC2.Factor = 1;
        // This item holds four concrete records, the most of any item in this method, with offsets
        // of -4.0, 6.0, 10.0 and 1.5.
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
        var dimDataC5 = item.CreateConcreteDimensioningData();
        // This record shares start key 13305 with the previous record but ends at 13307, so one
        // start point is used by two spans in the same item.
        dimDataC5.StartGradingPointKey = Key16.Parse("13305");
        dimDataC5.EndGradingPointKey = Key16.Parse("13307");
        dimDataC5.Factor = 1;
        dimDataC5.Offset = 1.5;
        item.AddConcreteDimensioningData(dimDataC5);
        tableRef.AddOrSet(item);
        item = tableRef.CreateItem();
        item.IsHorizontal = true;
        item.FabricPieceKey = Key16.Parse("64");
        item.ShapeTypeControlId = Guid.Parse("c55d49dd-62f5-4963-80cb-562d9f50f73d");
        item.Key = Key16.Parse("18764");
        item.FormulaKey = Key16.Parse("18700");
        var dimData3 = item.CreateSizeSpecificDimensioningData();
        dimData3.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        item.AddSizeSpecificDimensioningData(dimData3);
        // The three records of this item repeat the factors and offsets of the previous item's
        // first three records, with 143xx keys in place of 133xx.
        var dimDataC6 = item.CreateConcreteDimensioningData();
        dimDataC6.StartGradingPointKey = Key16.Parse("14301");
        dimDataC6.EndGradingPointKey = Key16.Parse("14302");
        dimDataC6.Factor = 1;
        dimDataC6.Offset = -4.0;
        item.AddConcreteDimensioningData(dimDataC6);
        var dimDataC7 = item.CreateConcreteDimensioningData();
        dimDataC7.StartGradingPointKey = Key16.Parse("14303");
        dimDataC7.EndGradingPointKey = Key16.Parse("14304");
        dimDataC7.Factor = 1;
        dimDataC7.Offset = 6.0;
        item.AddConcreteDimensioningData(dimDataC7);
        var dimDataC8 = item.CreateConcreteDimensioningData();
        dimDataC8.StartGradingPointKey = Key16.Parse("14305");
        dimDataC8.EndGradingPointKey = Key16.Parse("14306");
        dimDataC8.Factor = 1;
        dimDataC8.Offset = 10.0;
        item.AddConcreteDimensioningData(dimDataC8);
        tableRef.AddOrSet(item);
        item = tableRef.CreateItem();
        item.IsHorizontal = true;
        item.FabricPieceKey = Key16.Parse("64");
        item.ShapeTypeControlId = Guid.Parse("c55d49dd-62f5-4963-80cb-562d9f50f73d");
        // The last item reuses fabric piece 64 and FormulaKey 18800 but has its own Key, and holds
        // a single record from 14305 to 14307 with offset 1.5.
        item.Key = Key16.Parse("18864");
        item.FormulaKey = Key16.Parse("18800");
        var dimData4 = item.CreateSizeSpecificDimensioningData();
        dimData4.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        item.AddSizeSpecificDimensioningData(dimData4);
        var dimDataC9 = item.CreateConcreteDimensioningData();
        dimDataC9.StartGradingPointKey = Key16.Parse("14305");
        dimDataC9.EndGradingPointKey = Key16.Parse("14307");
        dimDataC9.Factor = 1;
        dimDataC9.Offset = 1.5;
        item.AddConcreteDimensioningData(dimDataC9);
        tableRef.AddOrSet(item);
    }
}
