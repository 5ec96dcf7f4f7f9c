/*
 * Fills a shape collection's dimensioning table with five horizontal entries across fabric pieces
 * 61, 63 and 64, all for one selected size. SetTemplateData sets the selected size, then repeats
 * one pattern per entry. It creates the item, sets orientation, piece, control id, key and formula
 * key, and attaches one size-specific entry. It then adds one or more start-to-end grading-point
 * spans, each with a factor and an offset, and passes the item to
 * TableExtensionsForTemplates.AddOrSet. The item, size and span variables are shared and
 * reassigned block by block.
 */
using System;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Data.Templates
{
    [System.Runtime.InteropServices.GuidAttribute("8f733c3f-8d67-42e2-864b-cce25e912cbc")]
    public sealed class GksTemplateSetter130 : IGksTemplateSetter
    {
        public void SetTemplateData(IShapeCollection shapeData)
        {
            shapeData.Grading.SelectedShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            // Declared once and reused by every block. Each block begins with table.CreateItem,
            // and each span with CreateConcreteDimensioningData, so a variable is only reassigned
            // after its previous object has been added.
            ITableRefDimensioning table = shapeData.Grading.TableDimensioning;
            ITableItemRefDimensioning item;
            ISizeSpecificDimensioningData sizeData;
            IConcreteDimensioningData data;

            //  Horizontal Dimensioning - Form 61
            item = table.CreateItem();
            item.IsHorizontal = true;
            item.FabricPieceKey = Key16.Parse("61");
            item.ShapeTypeControlId = Guid.Parse("c55d49dd-62f5-4963-80cb-562d9f50f73d");
            // Every entry's key equals its FormulaKey plus its fabric piece number: 18300 + 61 =
            // 18361 here, then 18200 + 61 = 18261, 18700 + 63 = 18763, 18800 + 63 = 18863 and
            // 18800 + 64 = 18864 below.
            item.Key = Key16.Parse("18361");
            item.FormulaKey = Key16.Parse("18300");
            // The size entry carries only the selected size id; no length is set on it, unlike the
            // spans that follow.
            sizeData = item.CreateSizeSpecificDimensioningData();
            sizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            item.AddSizeSpecificDimensioningData(sizeData);
            data = item.CreateConcreteDimensioningData();
            data.StartGradingPointKey = Key16.Parse("11305");
            data.EndGradingPointKey = Key16.Parse("11307");
            // Factor 2 with offset 1.5, here and in the next entry for piece 61; the entries for
            // pieces 63 and 64 use factor 1.
            data.Factor = 2;
            data.Offset = 1.5;
            item.AddConcreteDimensioningData(data);
            TableExtensionsForTemplates.AddOrSet(table, item);

            //  Horizontal Dimensioning - Form 61
            item = table.CreateItem();
            item.IsHorizontal = true;
            item.FabricPieceKey = Key16.Parse("61");
            item.ShapeTypeControlId = Guid.Parse("c55d49dd-62f5-4963-80cb-562d9f50f73d");
            item.Key = Key16.Parse("18261");
            item.FormulaKey = Key16.Parse("18200");
            sizeData = item.CreateSizeSpecificDimensioningData();
            sizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            item.AddSizeSpecificDimensioningData(sizeData);
            data = item.CreateConcreteDimensioningData();
            data.StartGradingPointKey = Key16.Parse("11310");
            data.EndGradingPointKey = Key16.Parse("11308");
            data.Factor = 2;
            data.Offset = 1.5;
            item.AddConcreteDimensioningData(data);
            TableExtensionsForTemplates.AddOrSet(table, item);

            //  Horizontal Dimensioning - Form 63
            item = table.CreateItem();
            // This one item takes three spans, over points 13301 to 13302, 13303 to 13304 and
            // 13305 to 13306, with offsets -4, 6 and 10. Each span is added before the data
            // variable is reused.
            item.IsHorizontal = true;
            item.FabricPieceKey = Key16.Parse("63");
            item.ShapeTypeControlId = Guid.Parse("c55d49dd-62f5-4963-80cb-562d9f50f73d");
            item.Key = Key16.Parse("18763");
            item.FormulaKey = Key16.Parse("18700");
            sizeData = item.CreateSizeSpecificDimensioningData();
            sizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            item.AddSizeSpecificDimensioningData(sizeData);
            data = item.CreateConcreteDimensioningData();
            data.StartGradingPointKey = Key16.Parse("13301");
            data.EndGradingPointKey = Key16.Parse("13302");
            data.Factor = 1;
            data.Offset = -4;
            item.AddConcreteDimensioningData(data);
            data = item.CreateConcreteDimensioningData();
            data.StartGradingPointKey = Key16.Parse("13303");
            data.EndGradingPointKey = Key16.Parse("13304");
            data.Factor = 1;
            data.Offset = 6;
            item.AddConcreteDimensioningData(data);
            data = item.CreateConcreteDimensioningData();
            data.StartGradingPointKey = Key16.Parse("13305");
            data.EndGradingPointKey = Key16.Parse("13306");
            data.Factor = 1;
            data.Offset = 10;
            item.AddConcreteDimensioningData(data);
            TableExtensionsForTemplates.AddOrSet(table, item);

            //  Horizontal Dimensioning  - Form 63
            item = table.CreateItem();
            // Shares FormulaKey 18800 with the piece 64 entry below. Its single span starts at
            // 13305, the same point where the previous entry's last span starts.
            item.IsHorizontal = true;
            item.FabricPieceKey = Key16.Parse("63");
            item.ShapeTypeControlId = Guid.Parse("c55d49dd-62f5-4963-80cb-562d9f50f73d");
            item.Key = Key16.Parse("18863");
            item.FormulaKey = Key16.Parse("18800");
            sizeData = item.CreateSizeSpecificDimensioningData();
            sizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            item.AddSizeSpecificDimensioningData(sizeData);
            data = item.CreateConcreteDimensioningData();
            data.StartGradingPointKey = Key16.Parse("13305");
            data.EndGradingPointKey = Key16.Parse("13307");
            data.Factor = 1;
            data.Offset = 1.5;
            item.AddConcreteDimensioningData(data);
            TableExtensionsForTemplates.AddOrSet(table, item);

            //  Horizontal Dimensioning - Form 64
            item = table.CreateItem();
            // Gathers under key 18864 the spans of both piece 63 entries, with start points moved
            // into the 14300s. These are the three spans with offsets -4, 6 and 10, then the 1.5
            // span from 14305 to 14307, so point 14305 starts two spans.
            item.IsHorizontal = true;
            item.FabricPieceKey = Key16.Parse("64");
            item.ShapeTypeControlId = Guid.Parse("c55d49dd-62f5-4963-80cb-562d9f50f73d");
            item.Key = Key16.Parse("18864");
            item.FormulaKey = Key16.Parse("18800");
            sizeData = item.CreateSizeSpecificDimensioningData();
            sizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            item.AddSizeSpecificDimensioningData(sizeData);
            data = item.CreateConcreteDimensioningData();
            data.StartGradingPointKey = Key16.Parse("14301");
            data.EndGradingPointKey = Key16.Parse("14302");
            data.Factor = 1;
            data.Offset = -4;
            item.AddConcreteDimensioningData(data);
            data = item.CreateConcreteDimensioningData();
            data.StartGradingPointKey = Key16.Parse("14303");
            data.EndGradingPointKey = Key16.Parse("14304");
            data.Factor = 1;
            data.Offset = 6;
            item.AddConcreteDimensioningData(data);
            data = item.CreateConcreteDimensioningData();
            data.StartGradingPointKey = Key16.Parse("14305");
            data.EndGradingPointKey = Key16.Parse("14306");
            data.Factor = 1;
            data.Offset = 10;
            item.AddConcreteDimensioningData(data);
            data = item.CreateConcreteDimensioningData();
            data.StartGradingPointKey = Key16.Parse("14305");
            data.EndGradingPointKey = Key16.Parse("14307");
            data.Factor = 1;
            data.Offset = 1.5;
            item.AddConcreteDimensioningData(data);
            TableExtensionsForTemplates.AddOrSet(table, item);
        }
    }
}
