/*
 * Fills a shape collection's grading data with a fixed measurement template for one shape size. A
 * single call to SetTemplateData selects that size, then builds ten measurement-table items and
 * passes each to TableExtensionsForTemplates.AddOrSet. Every item carries one length in
 * centimetres, stored against the same size id that the method selects. The method finally appends
 * the ten keys, in a fixed display order, to the "MeasurementSequence" custom metadata and stores
 * the list back on the collection.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;


namespace Phx.Components.Data.Templates;

/// <summary>
/// Holds no state, so one instance can fill any number of shape collections.
/// </summary>
public sealed class GksTemplateSetter92basicData :  IGksTemplateSetter
{
    /// <summary>
    /// The caller must supply a collection whose Grading, TableMeasurement and MetaData are already
    /// set, because each is dereferenced without a check.
    /// </summary>
    public void SetTemplateData(IShapeCollection shapeData)
    {
        // This is the same id that every size-specific entry below is tied to, so all ten lengths
        // belong to the selected size.
        shapeData.Grading.SelectedShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        var tableMeasurement = shapeData.Grading.TableMeasurement;
        // Each item is created by the table it will join but is only added at the AddOrSet call,
        // after its fields and size data are filled in.
        var item = tableMeasurement.CreateItem();
        item.IsPrintOut = true;
        // Only this first item uses this control id; the other nine all share one different id.
        item.ShapeTypeControlId = Guid.Parse("fab3e5c5-d239-47f2-90cf-18e681800a56");
        item.Key = Key16.Parse("5200");
        item.Description = "gid:{c86bb8e2-0b3f-4236-9a38-c264bd5494ba}";
        // Each item gets exactly one size-specific entry, made by the item itself, given a size id
        // and a length, and then attached to that same item.
        var sizeSpecificData = item.CreateSizeSpecificMeasurementOrFormulaData();
        sizeSpecificData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        sizeSpecificData.LengthInCm = 94.0;
        item.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificData);
        // Each block repeats the same create, fill, attach and AddOrSet steps, and only the
        // control id, key, description and length change. The ten blocks use keys 5200, 9200,
        // 9300, 9400, 5900, 9500, 9600, 9700, 9800 and 9900.
        TableExtensionsForTemplates.AddOrSet(tableMeasurement, item);
        // The variable is reused for the next item, so the previous item must already have been
        // handed to AddOrSet before this point.
        item = tableMeasurement.CreateItem();
        item.IsPrintOut = true;
        item.ShapeTypeControlId = Guid.Parse("e759d515-6124-4ead-b1e8-b2ef17fe5d9b");
        item.Key = Key16.Parse("9200");
        item.Description = "gid:{6bd46465-18c0-4704-95b2-b9e04bbceea6}";
        sizeSpecificData = item.CreateSizeSpecificMeasurementOrFormulaData();
        sizeSpecificData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        sizeSpecificData.LengthInCm = 20.0;
        item.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificData);
        TableExtensionsForTemplates.AddOrSet(tableMeasurement, item);
        item = tableMeasurement.CreateItem();
        item.IsPrintOut = true;
        item.ShapeTypeControlId = Guid.Parse("e759d515-6124-4ead-b1e8-b2ef17fe5d9b");
        item.Key = Key16.Parse("9300");
        item.Description = "gid:{259792bc-ba82-42b0-9d48-2b94f8eaff67}";
        sizeSpecificData = item.CreateSizeSpecificMeasurementOrFormulaData();
        sizeSpecificData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        sizeSpecificData.LengthInCm = 57.0;
        item.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificData);
        TableExtensionsForTemplates.AddOrSet(tableMeasurement, item);
        item = tableMeasurement.CreateItem();
        item.IsPrintOut = true;
        item.ShapeTypeControlId = Guid.Parse("e759d515-6124-4ead-b1e8-b2ef17fe5d9b");
        item.Key = Key16.Parse("9400");
        item.Description = "gid:{f805d061-3616-4014-9576-3b1dc7792283}";
        sizeSpecificData = item.CreateSizeSpecificMeasurementOrFormulaData();
        sizeSpecificData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        sizeSpecificData.LengthInCm = 3.0; 
        item.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificData);
        TableExtensionsForTemplates.AddOrSet(tableMeasurement, item);
        item = tableMeasurement.CreateItem();
        item.IsPrintOut = true;
        item.ShapeTypeControlId = Guid.Parse("e759d515-6124-4ead-b1e8-b2ef17fe5d9b");
        item.Key = Key16.Parse("5900");
        item.Description = "gid:{f5765b6a-8bac-4830-8c9e-84be78b319b5}";
        sizeSpecificData = item.CreateSizeSpecificMeasurementOrFormulaData();
        sizeSpecificData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        sizeSpecificData.LengthInCm = 17.0;
        item.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificData);
        TableExtensionsForTemplates.AddOrSet(tableMeasurement, item);
        item = tableMeasurement.CreateItem();
        item.IsPrintOut = true;
        item.ShapeTypeControlId = Guid.Parse("e759d515-6124-4ead-b1e8-b2ef17fe5d9b");
        item.Key = Key16.Parse("9500");
        item.Description = "gid:{8e1e6aae-a424-47b9-bdc2-0214b209239e}";
        sizeSpecificData = item.CreateSizeSpecificMeasurementOrFormulaData();
        sizeSpecificData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        sizeSpecificData.LengthInCm = 25.0;
        item.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificData);
        TableExtensionsForTemplates.AddOrSet(tableMeasurement, item);
        item = tableMeasurement.CreateItem();
        item.IsPrintOut = true;
        item.ShapeTypeControlId = Guid.Parse("e759d515-6124-4ead-b1e8-b2ef17fe5d9b");
        item.Key = Key16.Parse("9600");
        item.Description = "gid:{3d785847-58a3-4620-bd22-d5c17b57ea4f}";
        sizeSpecificData = item.CreateSizeSpecificMeasurementOrFormulaData();
        sizeSpecificData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        sizeSpecificData.LengthInCm = 18.0;
        item.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificData);
        TableExtensionsForTemplates.AddOrSet(tableMeasurement, item);
        item = tableMeasurement.CreateItem();
        item.IsPrintOut = true;
        item.ShapeTypeControlId = Guid.Parse("e759d515-6124-4ead-b1e8-b2ef17fe5d9b");
        item.Key = Key16.Parse("9700");
        item.Description = "gid:{5ced227e-e053-4bd8-a36b-2081bfcceeed}";
        
        sizeSpecificData = item.CreateSizeSpecificMeasurementOrFormulaData();
        sizeSpecificData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        sizeSpecificData.LengthInCm = 11.0;
        item.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificData);
        TableExtensionsForTemplates.AddOrSet(tableMeasurement, item);
        item = tableMeasurement.CreateItem();
        item.IsPrintOut = true;
        item.ShapeTypeControlId = Guid.Parse("e759d515-6124-4ead-b1e8-b2ef17fe5d9b");
        item.Key = Key16.Parse("9800");
        item.Description = "gid:{d323c3ba-6df5-4d88-9395-66615922036f}";
        sizeSpecificData = item.CreateSizeSpecificMeasurementOrFormulaData();
        sizeSpecificData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        sizeSpecificData.LengthInCm = 5.0;
        item.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificData);
        TableExtensionsForTemplates.AddOrSet(tableMeasurement, item);
        item = tableMeasurement.CreateItem();
        item.IsPrintOut = true;
        item.ShapeTypeControlId = Guid.Parse("e759d515-6124-4ead-b1e8-b2ef17fe5d9b");
        item.Key = Key16.Parse("9900");
        item.Description = "gid:{39b07109-fb61-43a0-998a-af0903da4c87}";
        sizeSpecificData = item.CreateSizeSpecificMeasurementOrFormulaData();
        sizeSpecificData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        // This is the only length in the template that is not a whole number of centimetres.
        sizeSpecificData.LengthInCm = 3.5;
        item.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificData);
        TableExtensionsForTemplates.AddOrSet(tableMeasurement, item);

        // The measurement order is kept as custom metadata under this name, apart from the table
        // itself.
        var metadata = shapeData.MetaData.GetCustomMetaData("MeasurementSequence");
        if (metadata == null)
        {
            // A new item is created here when none exists, but it is not stored until the
            // SetCustomMetaData call at the end.
            metadata = new CustomMetaDataItem {Value = new List<Key16>()};
        }

        // If the stored value is anything other than a List<Key16>, the "as" cast yields null and
        // the AddRange below throws.
        var measureItemsSequence = metadata.Value as List<Key16>;
        
        // This order differs from the order in which the items were created. For example, 9800 and
        // 9900 come right after 9400, and 5900 comes last. AddRange appends without checking for
        // existing keys, so calling the method again adds all ten keys a second time.
        measureItemsSequence.AddRange(new[] {new Key16(5200), new Key16(9200), new Key16(9300), new Key16(9400), new Key16(9800), new Key16(9900), new Key16(9700), new Key16(9600), new Key16(9500), new Key16(5900)});

        // The list is written back in a new item, so the sequence is stored even when the metadata
        // item was created fresh above.
        shapeData.MetaData.SetCustomMetaData("MeasurementSequence", new CustomMetaDataItem {Value = measureItemsSequence});
    }
}
