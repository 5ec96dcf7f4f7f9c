/*
 * Fills a shape collection's grading data with a fixed set of dimensioning entries for one shape
 * size. SetTemplateData first marks that size as selected, then builds seven horizontal table
 * items, each in its own brace block. Each item is created by the table and given a fabric piece,
 * keys, one size-specific record and one to three concrete records. A concrete record pairs a
 * start and end grading point with a factor and an offset, and the finished item goes back to the
 * table through AddOrSet. The blocks share only the table reference and the literal values they
 * repeat.
 */
using System;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using System.Runtime.InteropServices;

namespace Phx.Components.Data.Templates;

/// <summary>
/// GKS Template Setter for shapeIds 6010c7e4-e9b8-4079-98f4-7ae8c32312a8 .
/// </summary>
[Guid("ecba72d1-4cab-45d6-92f7-ee859b8a89f4")]
public sealed class GksTemplateSetter72 : IGksTemplateSetter
{
    /// <inheritdoc/>
    public void SetTemplateData(IShapeCollection shapeData)
    {
        // The same size GUID is written into every item's size-specific record below, so changing
        // the target size means editing all eight literals together. Guid.Parse throws
        // FormatException on malformed text, so a mistyped literal fails at run time, not at
        // compile time.
        shapeData.Grading.SelectedShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        // Fetched once and reused by every block, so all seven items are created by, and added to,
        // this one table object.
        ITableRefDimensioning tableDimensioning = shapeData.Grading.TableDimensioning;

        {
            // Each brace block scopes its own tableItem, sizeSpecifcData and concreteData locals,
            // which lets every block reuse the same names without clashing with the others.
            ITableItemRefDimensioning tableItem = tableDimensioning.CreateItem();
            tableItem.IsHorizontal = true;
            tableItem.FabricPieceKey = Key16.Parse("61");
            tableItem.ShapeTypeControlId = Guid.Parse("c55d49dd-62f5-4963-80cb-562d9f50f73d");
            // In every block the item key's leading digits follow its formula key and its last two
            // digits match the fabric piece key; for example, 19061 pairs formula 19000 with piece
            // 61.
            tableItem.Key = Key16.Parse("19061");
            tableItem.FormulaKey = Key16.Parse("19000");
            // The record is created by the item and then handed back with
            // AddSizeSpecificDimensioningData; creating it alone does not attach it.
            ISizeSpecificDimensioningData sizeSpecifcData = tableItem.CreateSizeSpecificDimensioningData();
            sizeSpecifcData.ShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            tableItem.AddSizeSpecificDimensioningData(sizeSpecifcData);
            // Concrete records follow the same create, fill, add sequence, and an item may carry
            // several of them, as this block shows with two.
            IConcreteDimensioningData concreteData = tableItem.CreateConcreteDimensioningData();
            concreteData.StartGradingPointKey = Key16.Parse("11307");
            concreteData.EndGradingPointKey = Key16.Parse("11309");
            concreteData.Factor = 1.0d;
            // Every item except the fifth and sixth uses this offset of 1.5; those two carry three
            // records each with offsets of -4, +6 and +10.
            concreteData.Offset = 1.5d;
            tableItem.AddConcreteDimensioningData(concreteData);
            // Reassigning the local only points it at a fresh record; the first record, already
            // passed to AddConcreteDimensioningData, is not changed by the assignments that
            // follow.
            concreteData = tableItem.CreateConcreteDimensioningData();
            concreteData.StartGradingPointKey = Key16.Parse("11308");
            concreteData.EndGradingPointKey = Key16.Parse("11310");
            concreteData.Factor = 1.0d;
            concreteData.Offset = 1.5d;
            tableItem.AddConcreteDimensioningData(concreteData);
            // The item is passed to the table only after all its fields and records are set, so
            // the table receives it fully populated.
            tableDimensioning.AddOrSet(tableItem);
        }

        {
            // Second item for piece 61, with formula 18200 and a single concrete record whose end
            // point, 11307, is the start point of the first record above.
            ITableItemRefDimensioning tableItem = tableDimensioning.CreateItem();
            tableItem.IsHorizontal = true;
            tableItem.FabricPieceKey = Key16.Parse("61");
            tableItem.ShapeTypeControlId = Guid.Parse("c55d49dd-62f5-4963-80cb-562d9f50f73d");
            tableItem.Key = Key16.Parse("18261");
            tableItem.FormulaKey = Key16.Parse("18200");
            ISizeSpecificDimensioningData sizeSpecifcData = tableItem.CreateSizeSpecificDimensioningData();
            sizeSpecifcData.ShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            tableItem.AddSizeSpecificDimensioningData(sizeSpecifcData);
            IConcreteDimensioningData concreteData = tableItem.CreateConcreteDimensioningData();
            concreteData.StartGradingPointKey = Key16.Parse("11305");
            concreteData.EndGradingPointKey = Key16.Parse("11307");
            concreteData.Factor = 1.0d;
            concreteData.Offset = 1.5d;
            tableItem.AddConcreteDimensioningData(concreteData);
            tableDimensioning.AddOrSet(tableItem);
        }

        {
            // Third item for piece 61; its span 11309 to 11310 reuses the end points of the first
            // block's two records.
            ITableItemRefDimensioning tableItem = tableDimensioning.CreateItem();
            tableItem.IsHorizontal = true;
            tableItem.FabricPieceKey = Key16.Parse("61");
            tableItem.ShapeTypeControlId = Guid.Parse("c55d49dd-62f5-4963-80cb-562d9f50f73d");
            tableItem.Key = Key16.Parse("18361");
            tableItem.FormulaKey = Key16.Parse("18300");
            ISizeSpecificDimensioningData sizeSpecifcData = tableItem.CreateSizeSpecificDimensioningData();
            sizeSpecifcData.ShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            tableItem.AddSizeSpecificDimensioningData(sizeSpecifcData);
            IConcreteDimensioningData concreteData = tableItem.CreateConcreteDimensioningData();
            concreteData.StartGradingPointKey = Key16.Parse("11309");
            concreteData.EndGradingPointKey = Key16.Parse("11310");
            // This is the only record in the template with a factor of 2.0 rather than 1.0.
            concreteData.Factor = 2.0d;
            concreteData.Offset = 1.5d;
            tableItem.AddConcreteDimensioningData(concreteData);
            tableDimensioning.AddOrSet(tableItem);
        }

        {
            // The fourth and fifth items share formula 18600 and are built the same way: piece 63
            // uses points in the 133xx range, and piece 64 uses the matching 143xx points.
            ITableItemRefDimensioning tableItem = tableDimensioning.CreateItem();
            tableItem.IsHorizontal = true;
            tableItem.FabricPieceKey = Key16.Parse("63");
            tableItem.ShapeTypeControlId = Guid.Parse("c55d49dd-62f5-4963-80cb-562d9f50f73d");
            tableItem.Key = Key16.Parse("18663");
            tableItem.FormulaKey = Key16.Parse("18600");
            ISizeSpecificDimensioningData sizeSpecifcData = tableItem.CreateSizeSpecificDimensioningData();
            sizeSpecifcData.ShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            tableItem.AddSizeSpecificDimensioningData(sizeSpecifcData);
            IConcreteDimensioningData concreteData = tableItem.CreateConcreteDimensioningData();
            concreteData.StartGradingPointKey = Key16.Parse("13301");
            concreteData.EndGradingPointKey = Key16.Parse("13302");
            concreteData.Factor = 1.0d;
            // The three offsets -4, +6 and +10 apply to consecutive point pairs 13301–13302,
            // 13303–13304 and 13305–13306 in the order they are added.
            concreteData.Offset = -4.00d;
            tableItem.AddConcreteDimensioningData(concreteData);
            concreteData = tableItem.CreateConcreteDimensioningData();
            concreteData.StartGradingPointKey = Key16.Parse("13303");
            concreteData.EndGradingPointKey = Key16.Parse("13304");
            concreteData.Factor = 1.0d;
            // The explicit plus sign has no effect on the value; it only lines up visually with
            // the negative offset above.
            concreteData.Offset = +6.00d;
            tableItem.AddConcreteDimensioningData(concreteData);
            concreteData = tableItem.CreateConcreteDimensioningData();
            concreteData.StartGradingPointKey = Key16.Parse("13305");
            concreteData.EndGradingPointKey = Key16.Parse("13306");
            concreteData.Factor = 1.0d;
            concreteData.Offset = +10.00d;
            tableItem.AddConcreteDimensioningData(concreteData);
            tableDimensioning.AddOrSet(tableItem);
        }

        {
            ITableItemRefDimensioning tableItem = tableDimensioning.CreateItem();
            tableItem.IsHorizontal = true;
            tableItem.FabricPieceKey = Key16.Parse("64");
            tableItem.ShapeTypeControlId = Guid.Parse("c55d49dd-62f5-4963-80cb-562d9f50f73d");
            tableItem.Key = Key16.Parse("18664");
            // Formula key 18600 is shared with the previous item; only the piece key, item key and
            // grading points differ.
            tableItem.FormulaKey = Key16.Parse("18600");
            ISizeSpecificDimensioningData sizeSpecifcData = tableItem.CreateSizeSpecificDimensioningData();
            sizeSpecifcData.ShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            tableItem.AddSizeSpecificDimensioningData(sizeSpecifcData);
            IConcreteDimensioningData concreteData = tableItem.CreateConcreteDimensioningData();
            concreteData.StartGradingPointKey = Key16.Parse("14301");
            concreteData.EndGradingPointKey = Key16.Parse("14302");
            concreteData.Factor = 1.0d;
            concreteData.Offset = -4.00d;
            tableItem.AddConcreteDimensioningData(concreteData);
            concreteData = tableItem.CreateConcreteDimensioningData();
            concreteData.StartGradingPointKey = Key16.Parse("14303");
            concreteData.EndGradingPointKey = Key16.Parse("14304");
            concreteData.Factor = 1.0d;
            concreteData.Offset = +6.00d;
            tableItem.AddConcreteDimensioningData(concreteData);
            concreteData = tableItem.CreateConcreteDimensioningData();
            concreteData.StartGradingPointKey = Key16.Parse("14305");
            concreteData.EndGradingPointKey = Key16.Parse("14306");
            concreteData.Factor = 1.0d;
            concreteData.Offset = +10.00d;
            tableItem.AddConcreteDimensioningData(concreteData);
            tableDimensioning.AddOrSet(tableItem);
        }

        {
            // The sixth and seventh items share formula 18800 and reuse point ranges from the two
            // items before them, each with a single 1.5 offset.
            ITableItemRefDimensioning tableItem = tableDimensioning.CreateItem();
            tableItem.IsHorizontal = true;
            tableItem.FabricPieceKey = Key16.Parse("63");
            tableItem.ShapeTypeControlId = Guid.Parse("c55d49dd-62f5-4963-80cb-562d9f50f73d");
            tableItem.Key = Key16.Parse("18863");
            tableItem.FormulaKey = Key16.Parse("18800");
            ISizeSpecificDimensioningData sizeSpecifcData = tableItem.CreateSizeSpecificDimensioningData();
            sizeSpecifcData.ShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            tableItem.AddSizeSpecificDimensioningData(sizeSpecifcData);
            IConcreteDimensioningData concreteData = tableItem.CreateConcreteDimensioningData();
            // Starts at 13305, the start point of the third record for piece 63 above, and ends
            // two points later at 13307.
            concreteData.StartGradingPointKey = Key16.Parse("13305");
            concreteData.EndGradingPointKey = Key16.Parse("13307");
            concreteData.Factor = 1.0d;
            concreteData.Offset = 1.5d;
            tableItem.AddConcreteDimensioningData(concreteData);
            tableDimensioning.AddOrSet(tableItem);
        }

        {
            // Last item, for piece 64; like the others it is built from scratch rather than copied
            // from the sixth item.
            ITableItemRefDimensioning tableItem = tableDimensioning.CreateItem();
            tableItem.IsHorizontal = true;
            tableItem.FabricPieceKey = Key16.Parse("64");
            tableItem.ShapeTypeControlId = Guid.Parse("c55d49dd-62f5-4963-80cb-562d9f50f73d");
            tableItem.Key = Key16.Parse("18864");
            tableItem.FormulaKey = Key16.Parse("18800");
            ISizeSpecificDimensioningData sizeSpecifcData = tableItem.CreateSizeSpecificDimensioningData();
            sizeSpecifcData.ShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            tableItem.AddSizeSpecificDimensioningData(sizeSpecifcData);
            IConcreteDimensioningData concreteData = tableItem.CreateConcreteDimensioningData();
            // Unlike the sixth item's 13305, this span starts at 14306, the end point of piece
            // 64's last record above, and runs to 14308.
            concreteData.StartGradingPointKey = Key16.Parse("14306");
            concreteData.EndGradingPointKey = Key16.Parse("14308");
            concreteData.Factor = 1.0d;
            concreteData.Offset = 1.5d;
            tableItem.AddConcreteDimensioningData(concreteData);
            tableDimensioning.AddOrSet(tableItem);
        }
    }
}
