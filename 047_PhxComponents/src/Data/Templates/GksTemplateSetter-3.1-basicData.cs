/*
 * Fills a shape collection with a fixed template: a selected shape size, measurement and formula
 * tables, dimensioning rules, grading points, fabric pieces, a measurement-order list in custom
 * metadata, and one grading shape for each of the three fabric pieces 51, 52 and 53. All of it
 * happens in one pass through SetTemplateData, and the parts are tied together only by numeric
 * Key16 values. Formulas cite measurement and formula keys, dimensioning items cite those keys
 * plus grading point keys, grading points cite one another, and shapes cite fabric piece keys and
 * grading points. Every size-specific record uses one shape size Id, which the method looks up or
 * creates only after the tables are filled. Because of that, keys and the size Id must stay
 * consistent across sections when any one of them is edited.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.Templates;

namespace Phx.Components.Data.Templates
{
    /// <summary>
    /// Template setter with no fields and no state of its own. All output goes into the
    /// IShapeCollection passed to SetTemplateData, so one instance can fill several collections.
    /// </summary>
    public sealed class GksTemplateSetter31basicData : IGksTemplateSetter
    {
        /// <summary>
        /// Writes the whole template into shapeData in a fixed order: grading tables, then the
        /// metadata sequence, then the shape size, then the three single shapes. Each table item
        /// goes through the same four steps: CreateItem, set properties, attach any child data
        /// created from that same item, then AddOrSet. This way an item is fully populated before
        /// it enters its table. Nothing is cleared first, and the metadata list is appended to
        /// rather than replaced. A second call on the same collection therefore adds the 32
        /// sequence keys again.
        /// </summary>
        public void SetTemplateData(IShapeCollection shapeData)
        {
            // The selected size is set to the same Id that every size-specific record below uses.
            // The matching IShapeSizeData is only looked up or created near the end of the method,
            // so this assignment does not depend on that size already existing.
            shapeData.Grading.SelectedShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

            // Builds 22 measurement items. Each one holds a single length in cm for the base size.
            // The keys of these items are the numbers that formulas cite as [Mnnnn] and that
            // dimensioning items cite through MeasurementKey.
            var gradingMeasurement = shapeData.Grading.TableMeasurement;
            // CreateItem comes from the measurement table itself. The new item is not part of the
            // table until AddOrSet runs at the end of its block.
            var gradingMeasurementItem = gradingMeasurement.CreateItem();
            // IsPrintOut is set to true on the first 15 measurement items (5000 through 6300, plus
            // 9000). The last 7 items (9100, 7000, 7500, 7600, 7700, 7800, 8900) never assign it,
            // so they keep whatever CreateItem gives them.
            gradingMeasurementItem.IsPrintOut = true;
            // Every item in the five Grading tables gets this same ShapeTypeControlId. A new item
            // added by hand should use the same value to stay consistent with the rest of the
            // template.
            gradingMeasurementItem.ShapeTypeControlId = Guid.Parse("25e03650-be72-4869-9e6b-df72e084e60c");
            // The key is parsed from text here. The formula references and the metadata sequence
            // build the same numbers with new Key16(int), and they refer back to this item by that
            // number.
            gradingMeasurementItem.Key = Key16.Parse("5000");
            // Descriptions are stored as the literal "gid:{...}" strings, each one different. The
            // method never resolves or reads them again.
            gradingMeasurementItem.Description = "gid:{ebb57bc1-c73d-479c-b426-4440c9de947a}";
            // The size-specific record is created from the item, filled, and then handed back
            // through AddSizeSpecificMeasurementOrFormulaData. Creating it alone does not attach
            // it, so the Add call that follows is required for the length to be stored.
            var gradingMeasurementItemSizeData = gradingMeasurementItem.CreateSizeSpecificMeasurementOrFormulaData();
            gradingMeasurementItemSizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            // Measurement 5000 is 50 cm. Together with 5100 (40 cm), it feeds formula 15200, and
            // it appears again inside formula 16700 as ([M5000]-[M5100])/2 = (50-40)/2 = 5.
            gradingMeasurementItemSizeData.LengthInCm = 50;
            // The size data is added to the item before the item goes to AddOrSet, so the table
            // receives an item that already carries its length.
            gradingMeasurementItem.AddSizeSpecificMeasurementOrFormulaData(gradingMeasurementItemSizeData);
            gradingMeasurement.AddOrSet(gradingMeasurementItem);

            // The variables are reused for every following item. Each block calls CreateItem
            // again, so no state carries over from the previous measurement apart from the local
            // variable name.
            gradingMeasurementItem = gradingMeasurement.CreateItem();
            gradingMeasurementItem.IsPrintOut = true;
            gradingMeasurementItem.ShapeTypeControlId = Guid.Parse("25e03650-be72-4869-9e6b-df72e084e60c");
            gradingMeasurementItem.Key = Key16.Parse("5100");
            gradingMeasurementItem.Description = "gid:{3cb9ff39-7725-4f83-aad9-6ffcd31976a6}";
            gradingMeasurementItemSizeData = gradingMeasurementItem.CreateSizeSpecificMeasurementOrFormulaData();
            gradingMeasurementItemSizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            // Measurement 5100 is 40 cm. It is the second operand in both places where the
            // template uses the difference 5000 minus 5100.
            gradingMeasurementItemSizeData.LengthInCm = 40;
            gradingMeasurementItem.AddSizeSpecificMeasurementOrFormulaData(gradingMeasurementItemSizeData);
            gradingMeasurement.AddOrSet(gradingMeasurementItem);

            gradingMeasurementItem = gradingMeasurement.CreateItem();
            gradingMeasurementItem.IsPrintOut = true;
            gradingMeasurementItem.ShapeTypeControlId = Guid.Parse("25e03650-be72-4869-9e6b-df72e084e60c");
            gradingMeasurementItem.Key = Key16.Parse("5200");
            gradingMeasurementItem.Description = "gid:{c86bb8e2-0b3f-4236-9a38-c264bd5494ba}";
            gradingMeasurementItemSizeData = gradingMeasurementItem.CreateSizeSpecificMeasurementOrFormulaData();
            gradingMeasurementItemSizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            // Measurement 5200 is 62 cm. It is the first term of formula 15000, and dimensioning
            // items 5251 and 5252 measure it on pieces 51 and 52.
            gradingMeasurementItemSizeData.LengthInCm = 62;
            gradingMeasurementItem.AddSizeSpecificMeasurementOrFormulaData(gradingMeasurementItemSizeData);
            gradingMeasurement.AddOrSet(gradingMeasurementItem);

            gradingMeasurementItem = gradingMeasurement.CreateItem();
            gradingMeasurementItem.IsPrintOut = true;
            gradingMeasurementItem.ShapeTypeControlId = Guid.Parse("25e03650-be72-4869-9e6b-df72e084e60c");
            gradingMeasurementItem.Key = Key16.Parse("5300");
            gradingMeasurementItem.Description = "gid:{0ce66b4d-7b73-4a71-9e0e-f99c1e9df108}";
            gradingMeasurementItemSizeData = gradingMeasurementItem.CreateSizeSpecificMeasurementOrFormulaData();
            gradingMeasurementItemSizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            // Measurement 5300 is 21 cm. Formulas 16000 and 16900 both start from it.
            gradingMeasurementItemSizeData.LengthInCm = 21;
            gradingMeasurementItem.AddSizeSpecificMeasurementOrFormulaData(gradingMeasurementItemSizeData);
            gradingMeasurement.AddOrSet(gradingMeasurementItem);

            gradingMeasurementItem = gradingMeasurement.CreateItem();
            gradingMeasurementItem.IsPrintOut = true;
            gradingMeasurementItem.ShapeTypeControlId = Guid.Parse("25e03650-be72-4869-9e6b-df72e084e60c");
            gradingMeasurementItem.Key = Key16.Parse("5400");
            gradingMeasurementItem.Description = "gid:{22e4d824-d958-4d63-9c3b-2c6fb06ef99e}";
            gradingMeasurementItemSizeData = gradingMeasurementItem.CreateSizeSpecificMeasurementOrFormulaData();
            gradingMeasurementItemSizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            // Measurement 5400 is 37 cm. Within this method it appears only in its own table entry
            // and in the metadata sequence.
            gradingMeasurementItemSizeData.LengthInCm = 37;
            gradingMeasurementItem.AddSizeSpecificMeasurementOrFormulaData(gradingMeasurementItemSizeData);
            gradingMeasurement.AddOrSet(gradingMeasurementItem);

            gradingMeasurementItem = gradingMeasurement.CreateItem();
            gradingMeasurementItem.IsPrintOut = true;
            gradingMeasurementItem.ShapeTypeControlId = Guid.Parse("25e03650-be72-4869-9e6b-df72e084e60c");
            gradingMeasurementItem.Key = Key16.Parse("5500");
            gradingMeasurementItem.Description = "gid:{3cef5342-fd0c-4436-9b05-c3e47197e9dd}";
            gradingMeasurementItemSizeData = gradingMeasurementItem.CreateSizeSpecificMeasurementOrFormulaData();
            gradingMeasurementItemSizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            // Measurement 5500 is 3 cm. Apart from the metadata sequence, nothing else in this
            // method refers to it.
            gradingMeasurementItemSizeData.LengthInCm = 3;
            gradingMeasurementItem.AddSizeSpecificMeasurementOrFormulaData(gradingMeasurementItemSizeData);
            gradingMeasurement.AddOrSet(gradingMeasurementItem);

            gradingMeasurementItem = gradingMeasurement.CreateItem();
            gradingMeasurementItem.IsPrintOut = true;
            gradingMeasurementItem.ShapeTypeControlId = Guid.Parse("25e03650-be72-4869-9e6b-df72e084e60c");
            gradingMeasurementItem.Key = Key16.Parse("5600");
            gradingMeasurementItem.Description = "gid:{8622165d-9a11-46fa-aacd-6b6411c4626e}";
            gradingMeasurementItemSizeData = gradingMeasurementItem.CreateSizeSpecificMeasurementOrFormulaData();
            gradingMeasurementItemSizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            // Measurement 5600 is 16 cm. Formulas 16100 and 16400 scale it by 0.75 and 0.35, which
            // gives 12 and 5.6 for the base size.
            gradingMeasurementItemSizeData.LengthInCm = 16;
            gradingMeasurementItem.AddSizeSpecificMeasurementOrFormulaData(gradingMeasurementItemSizeData);
            gradingMeasurement.AddOrSet(gradingMeasurementItem);

            gradingMeasurementItem = gradingMeasurement.CreateItem();
            gradingMeasurementItem.IsPrintOut = true;
            gradingMeasurementItem.ShapeTypeControlId = Guid.Parse("25e03650-be72-4869-9e6b-df72e084e60c");
            gradingMeasurementItem.Key = Key16.Parse("5700");
            gradingMeasurementItem.Description = "gid:{27c87e65-03f1-45f2-a909-0c2ca49123a0}";
            gradingMeasurementItemSizeData = gradingMeasurementItem.CreateSizeSpecificMeasurementOrFormulaData();
            gradingMeasurementItemSizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            // Measurement 5700 is 7 cm. Outside this table it appears only in the metadata
            // sequence.
            gradingMeasurementItemSizeData.LengthInCm = 7;
            gradingMeasurementItem.AddSizeSpecificMeasurementOrFormulaData(gradingMeasurementItemSizeData);
            gradingMeasurement.AddOrSet(gradingMeasurementItem);

            gradingMeasurementItem = gradingMeasurement.CreateItem();
            gradingMeasurementItem.IsPrintOut = true;
            gradingMeasurementItem.ShapeTypeControlId = Guid.Parse("25e03650-be72-4869-9e6b-df72e084e60c");
            gradingMeasurementItem.Key = Key16.Parse("5800");
            gradingMeasurementItem.Description = "gid:{f3ec2a73-5850-4aa0-bc84-d4778839d60c}";
            gradingMeasurementItemSizeData = gradingMeasurementItem.CreateSizeSpecificMeasurementOrFormulaData();
            gradingMeasurementItemSizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            // Measurement 5800 is 2 cm. Outside this table it appears only in the metadata
            // sequence.
            gradingMeasurementItemSizeData.LengthInCm = 2;
            gradingMeasurementItem.AddSizeSpecificMeasurementOrFormulaData(gradingMeasurementItemSizeData);
            gradingMeasurement.AddOrSet(gradingMeasurementItem);

            gradingMeasurementItem = gradingMeasurement.CreateItem();
            gradingMeasurementItem.IsPrintOut = true;
            gradingMeasurementItem.ShapeTypeControlId = Guid.Parse("25e03650-be72-4869-9e6b-df72e084e60c");
            gradingMeasurementItem.Key = Key16.Parse("5900");
            gradingMeasurementItem.Description = "gid:{f5765b6a-8bac-4830-8c9e-84be78b319b5}";
            gradingMeasurementItemSizeData = gradingMeasurementItem.CreateSizeSpecificMeasurementOrFormulaData();
            gradingMeasurementItemSizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            // Measurement 5900 is 46 cm. Outside this table it appears only in the metadata
            // sequence.
            gradingMeasurementItemSizeData.LengthInCm = 46;
            gradingMeasurementItem.AddSizeSpecificMeasurementOrFormulaData(gradingMeasurementItemSizeData);
            gradingMeasurement.AddOrSet(gradingMeasurementItem);

            gradingMeasurementItem = gradingMeasurement.CreateItem();
            gradingMeasurementItem.IsPrintOut = true;
            gradingMeasurementItem.ShapeTypeControlId = Guid.Parse("25e03650-be72-4869-9e6b-df72e084e60c");
            gradingMeasurementItem.Key = Key16.Parse("6000");
            gradingMeasurementItem.Description = "gid:{248149ab-5872-45f8-96c7-c9afc06be880}";
            gradingMeasurementItemSizeData = gradingMeasurementItem.CreateSizeSpecificMeasurementOrFormulaData();
            gradingMeasurementItemSizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            // Measurement 6000 is 42 cm. Formula 15000 subtracts it: 62 - 42 - 3/2.
            gradingMeasurementItemSizeData.LengthInCm = 42;
            gradingMeasurementItem.AddSizeSpecificMeasurementOrFormulaData(gradingMeasurementItemSizeData);
            gradingMeasurement.AddOrSet(gradingMeasurementItem);

            gradingMeasurementItem = gradingMeasurement.CreateItem();
            gradingMeasurementItem.IsPrintOut = true;
            gradingMeasurementItem.ShapeTypeControlId = Guid.Parse("25e03650-be72-4869-9e6b-df72e084e60c");
            gradingMeasurementItem.Key = Key16.Parse("6100");
            gradingMeasurementItem.Description = "gid:{967282bb-59c0-4e16-a291-f382ebcb4e3a}";
            gradingMeasurementItemSizeData = gradingMeasurementItem.CreateSizeSpecificMeasurementOrFormulaData();
            gradingMeasurementItemSizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            // Measurement 6100 is 48 cm. Outside this table it appears only in the metadata
            // sequence.
            gradingMeasurementItemSizeData.LengthInCm = 48;
            gradingMeasurementItem.AddSizeSpecificMeasurementOrFormulaData(gradingMeasurementItemSizeData);
            gradingMeasurement.AddOrSet(gradingMeasurementItem);

            gradingMeasurementItem = gradingMeasurement.CreateItem();
            gradingMeasurementItem.IsPrintOut = true;
            gradingMeasurementItem.ShapeTypeControlId = Guid.Parse("25e03650-be72-4869-9e6b-df72e084e60c");
            gradingMeasurementItem.Key = Key16.Parse("6200");
            gradingMeasurementItem.Description = "gid:{e151aba2-8ade-4db7-ba04-3ab5ef7e5cf2}";
            gradingMeasurementItemSizeData = gradingMeasurementItem.CreateSizeSpecificMeasurementOrFormulaData();
            gradingMeasurementItemSizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            // Measurement 6200 is 3 cm. Dimensioning item 6254 uses it through MeasurementKey.
            gradingMeasurementItemSizeData.LengthInCm = 3;
            gradingMeasurementItem.AddSizeSpecificMeasurementOrFormulaData(gradingMeasurementItemSizeData);
            gradingMeasurement.AddOrSet(gradingMeasurementItem);

            gradingMeasurementItem = gradingMeasurement.CreateItem();
            gradingMeasurementItem.IsPrintOut = true;
            gradingMeasurementItem.ShapeTypeControlId = Guid.Parse("25e03650-be72-4869-9e6b-df72e084e60c");
            gradingMeasurementItem.Key = Key16.Parse("6300");
            gradingMeasurementItem.Description = "gid:{48ad3076-ff33-45d2-9b79-62e5fe2e21c0}";
            gradingMeasurementItemSizeData = gradingMeasurementItem.CreateSizeSpecificMeasurementOrFormulaData();
            gradingMeasurementItemSizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            // Measurement 6300 is 5 cm. Two dimensioning items use it: 6351 on piece 51 and 6352
            // on piece 52.
            gradingMeasurementItemSizeData.LengthInCm = 5;
            gradingMeasurementItem.AddSizeSpecificMeasurementOrFormulaData(gradingMeasurementItemSizeData);
            gradingMeasurement.AddOrSet(gradingMeasurementItem);

            gradingMeasurementItem = gradingMeasurement.CreateItem();
            gradingMeasurementItem.IsPrintOut = true;
            gradingMeasurementItem.ShapeTypeControlId = Guid.Parse("25e03650-be72-4869-9e6b-df72e084e60c");
            gradingMeasurementItem.Key = Key16.Parse("9000");
            gradingMeasurementItem.Description = "gid:{696bfafc-3a81-4a7b-9ba8-eb0374d95268}";
            gradingMeasurementItemSizeData = gradingMeasurementItem.CreateSizeSpecificMeasurementOrFormulaData();
            gradingMeasurementItemSizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            // Measurement 9000 is 3 cm. It is the last item with IsPrintOut set, and dimensioning
            // item 9053 on piece 53 uses it.
            gradingMeasurementItemSizeData.LengthInCm = 3;
            gradingMeasurementItem.AddSizeSpecificMeasurementOrFormulaData(gradingMeasurementItemSizeData);
            gradingMeasurement.AddOrSet(gradingMeasurementItem);

            // From here on, the measurement items skip the IsPrintOut assignment.
            gradingMeasurementItem = gradingMeasurement.CreateItem();
            gradingMeasurementItem.ShapeTypeControlId = Guid.Parse("25e03650-be72-4869-9e6b-df72e084e60c");
            gradingMeasurementItem.Key = Key16.Parse("9100");
            gradingMeasurementItem.Description = "gid:{f285dd8f-de94-4951-a599-685fe725291b}";
            gradingMeasurementItemSizeData = gradingMeasurementItem.CreateSizeSpecificMeasurementOrFormulaData();
            gradingMeasurementItemSizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            // Measurement 9100 takes a fractional value, 0.8 cm. LengthInCm therefore holds
            // non-integer lengths. Dimensioning item 9153 on piece 53 uses this measurement.
            gradingMeasurementItemSizeData.LengthInCm = 0.8;
            gradingMeasurementItem.AddSizeSpecificMeasurementOrFormulaData(gradingMeasurementItemSizeData);
            gradingMeasurement.AddOrSet(gradingMeasurementItem);

            gradingMeasurementItem = gradingMeasurement.CreateItem();
            gradingMeasurementItem.ShapeTypeControlId = Guid.Parse("25e03650-be72-4869-9e6b-df72e084e60c");
            gradingMeasurementItem.Key = Key16.Parse("7000");
            gradingMeasurementItem.Description = "gid:{78ce0ba8-fd8c-4e12-9a1a-69bb10bc542b}";
            gradingMeasurementItemSizeData = gradingMeasurementItem.CreateSizeSpecificMeasurementOrFormulaData();
            gradingMeasurementItemSizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            // Measurement 7000 is 3 cm. In formula 15000 it is halved before being subtracted,
            // giving 1.5.
            gradingMeasurementItemSizeData.LengthInCm = 3;
            gradingMeasurementItem.AddSizeSpecificMeasurementOrFormulaData(gradingMeasurementItemSizeData);
            gradingMeasurement.AddOrSet(gradingMeasurementItem);

            gradingMeasurementItem = gradingMeasurement.CreateItem();
            gradingMeasurementItem.ShapeTypeControlId = Guid.Parse("25e03650-be72-4869-9e6b-df72e084e60c");
            gradingMeasurementItem.Key = Key16.Parse("7500");
            gradingMeasurementItem.Description = "gid:{abae6647-0e1e-425c-a0ea-bed7a5f90d12}";
            gradingMeasurementItemSizeData = gradingMeasurementItem.CreateSizeSpecificMeasurementOrFormulaData();
            gradingMeasurementItemSizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            // Measurement 7500 is 1 cm. Outside this table it appears only in the metadata
            // sequence.
            gradingMeasurementItemSizeData.LengthInCm = 1;
            gradingMeasurementItem.AddSizeSpecificMeasurementOrFormulaData(gradingMeasurementItemSizeData);
            gradingMeasurement.AddOrSet(gradingMeasurementItem);

            gradingMeasurementItem = gradingMeasurement.CreateItem();
            gradingMeasurementItem.ShapeTypeControlId = Guid.Parse("25e03650-be72-4869-9e6b-df72e084e60c");
            gradingMeasurementItem.Key = Key16.Parse("7600");
            gradingMeasurementItem.Description = "gid:{76384f82-6c92-4637-b5b4-fa6aae134957}";
            gradingMeasurementItemSizeData = gradingMeasurementItem.CreateSizeSpecificMeasurementOrFormulaData();
            gradingMeasurementItemSizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            // Measurement 7600 is 0.8 cm, the same value as 9100.
            gradingMeasurementItemSizeData.LengthInCm = 0.8;
            gradingMeasurementItem.AddSizeSpecificMeasurementOrFormulaData(gradingMeasurementItemSizeData);
            gradingMeasurement.AddOrSet(gradingMeasurementItem);

            gradingMeasurementItem = gradingMeasurement.CreateItem();
            gradingMeasurementItem.ShapeTypeControlId = Guid.Parse("25e03650-be72-4869-9e6b-df72e084e60c");
            gradingMeasurementItem.Key = Key16.Parse("7700");
            gradingMeasurementItem.Description = "gid:{6132420e-8f5e-4998-bcb0-2251d53c70c6}";
            gradingMeasurementItemSizeData = gradingMeasurementItem.CreateSizeSpecificMeasurementOrFormulaData();
            gradingMeasurementItemSizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            // Measurement 7700 is 13 cm. Outside this table it appears only in the metadata
            // sequence.
            gradingMeasurementItemSizeData.LengthInCm = 13;
            gradingMeasurementItem.AddSizeSpecificMeasurementOrFormulaData(gradingMeasurementItemSizeData);
            gradingMeasurement.AddOrSet(gradingMeasurementItem);

            gradingMeasurementItem = gradingMeasurement.CreateItem();
            gradingMeasurementItem.ShapeTypeControlId = Guid.Parse("25e03650-be72-4869-9e6b-df72e084e60c");
            gradingMeasurementItem.Key = Key16.Parse("7800");
            gradingMeasurementItem.Description = "gid:{6ede75f2-aacc-4abf-898e-e0b7e16acaed}";
            gradingMeasurementItemSizeData = gradingMeasurementItem.CreateSizeSpecificMeasurementOrFormulaData();
            gradingMeasurementItemSizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            // Measurement 7800 is 3 cm. Outside this table it appears only in the metadata
            // sequence.
            gradingMeasurementItemSizeData.LengthInCm = 3;
            gradingMeasurementItem.AddSizeSpecificMeasurementOrFormulaData(gradingMeasurementItemSizeData);
            gradingMeasurement.AddOrSet(gradingMeasurementItem);

            gradingMeasurementItem = gradingMeasurement.CreateItem();
            gradingMeasurementItem.ShapeTypeControlId = Guid.Parse("25e03650-be72-4869-9e6b-df72e084e60c");
            gradingMeasurementItem.Key = Key16.Parse("8900");
            gradingMeasurementItem.Description = "gid:{559492da-1524-4aa3-ad09-174b655d7702}";
            gradingMeasurementItemSizeData = gradingMeasurementItem.CreateSizeSpecificMeasurementOrFormulaData();
            gradingMeasurementItemSizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            // Measurement 8900 is 3.5 cm. It is the last of the 22 measurement items and the last
            // measurement key in the metadata sequence.
            gradingMeasurementItemSizeData.LengthInCm = 3.5;
            gradingMeasurementItem.AddSizeSpecificMeasurementOrFormulaData(gradingMeasurementItemSizeData);
            gradingMeasurement.AddOrSet(gradingMeasurementItem);


            // Builds 7 formula items. Each one has an expression string, a reference list, the
            // shared control id, a key and one size record. In the expressions, [Mnnnn] reads a
            // measurement key, [Fnnnnn] reads another formula's key, and [P1.0] appears in two
            // formulas with no matching reference entry.
            var gradingFormula = shapeData.Grading.TableFormula;
            var gradingFormulaItem = gradingFormula.CreateItem();
            // With the base-size lengths and ordinary arithmetic precedence, this reads as 62 - 42
            // - 3/2 = 18.5. The division applies only to [M7000].
            gradingFormulaItem.FormulaExpression = "[M5200]-[M6000]-[M7000]/2";
            // The reference list has one entry for each [M]/[F] token, in the order the tokens
            // appear in the expression. Its first argument is true for measurement tokens and
            // false for formula tokens, as formula 16700 shows by mixing both kinds.
            gradingFormulaItem.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[]
            {
                new UsedMeasurementOrFormulaReference(true, new Key16(5200)),
                new UsedMeasurementOrFormulaReference(true, new Key16(6000)),
                new UsedMeasurementOrFormulaReference(true, new Key16(7000))
            };
            gradingFormulaItem.ShapeTypeControlId = Guid.Parse("25e03650-be72-4869-9e6b-df72e084e60c");
            gradingFormulaItem.Key = Key16.Parse("15000");
            gradingFormulaItem.Description = "gid:{a0ea11c3-1eea-4dc6-ba68-255d4ef59d9d}";
            var gradingFormulaItemSizeData = gradingFormulaItem.CreateSizeSpecificMeasurementOrFormulaData();
            gradingFormulaItemSizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            // Every formula item stores -1 as its size-specific length. For a formula, the
            // expression string holds the calculation, not this number.
            gradingFormulaItemSizeData.LengthInCm = -1;
            gradingFormulaItem.AddSizeSpecificMeasurementOrFormulaData(gradingFormulaItemSizeData);
            gradingFormula.AddOrSet(gradingFormulaItem);

            gradingFormulaItem = gradingFormula.CreateItem();
            // With the base-size values: (50 - 40) / 2 * 1.35 = 5 * 1.35 = 6.75. Formula 16700
            // reuses this result twice through [F15200].
            gradingFormulaItem.FormulaExpression = "([M5000]-[M5100])/2*1.35";
            gradingFormulaItem.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[]
            {
                new UsedMeasurementOrFormulaReference(true, new Key16(5000)),
                new UsedMeasurementOrFormulaReference(true, new Key16(5100))
            };
            gradingFormulaItem.ShapeTypeControlId = Guid.Parse("25e03650-be72-4869-9e6b-df72e084e60c");
            gradingFormulaItem.Key = Key16.Parse("15200");
            gradingFormulaItem.Description = "gid:{b3d43a98-f3db-4af9-a031-343afc51aa9f}";
            gradingFormulaItemSizeData = gradingFormulaItem.CreateSizeSpecificMeasurementOrFormulaData();
            gradingFormulaItemSizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            gradingFormulaItemSizeData.LengthInCm = -1;
            gradingFormulaItem.AddSizeSpecificMeasurementOrFormulaData(gradingFormulaItemSizeData);
            gradingFormula.AddOrSet(gradingFormulaItem);

            gradingFormulaItem = gradingFormula.CreateItem();
            // Only [M5300] gets a reference entry. The [P1.0] token is part of the expression
            // string but has no UsedMeasurementOrFormulaReference.
            gradingFormulaItem.FormulaExpression = "[M5300]-[P1.0]";
            gradingFormulaItem.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[]
            {
                new UsedMeasurementOrFormulaReference(true, new Key16(5300))
            };
            gradingFormulaItem.ShapeTypeControlId = Guid.Parse("25e03650-be72-4869-9e6b-df72e084e60c");
            gradingFormulaItem.Key = Key16.Parse("16000");
            gradingFormulaItem.Description = "gid:{52e2441d-97c1-4cd2-9e5c-c11baa1330eb}";
            gradingFormulaItemSizeData = gradingFormulaItem.CreateSizeSpecificMeasurementOrFormulaData();
            gradingFormulaItemSizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            gradingFormulaItemSizeData.LengthInCm = -1;
            gradingFormulaItem.AddSizeSpecificMeasurementOrFormulaData(gradingFormulaItemSizeData);
            gradingFormula.AddOrSet(gradingFormulaItem);

            gradingFormulaItem = gradingFormula.CreateItem();
            // With the base-size value of 16 cm, this gives 16 * 0.75 = 12. The spaces around the
            // operator show that the expression text is not required to be compact.
            gradingFormulaItem.FormulaExpression = "[M5600] * 0.75";
            gradingFormulaItem.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[]
            {
                new UsedMeasurementOrFormulaReference(true, new Key16(5600))
            };
            gradingFormulaItem.ShapeTypeControlId = Guid.Parse("25e03650-be72-4869-9e6b-df72e084e60c");
            gradingFormulaItem.Key = Key16.Parse("16100");
            gradingFormulaItem.Description = "gid:{00867eb3-3377-47ef-a72b-f7c2b06f8f62}";
            gradingFormulaItemSizeData = gradingFormulaItem.CreateSizeSpecificMeasurementOrFormulaData();
            gradingFormulaItemSizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            gradingFormulaItemSizeData.LengthInCm = -1;
            gradingFormulaItem.AddSizeSpecificMeasurementOrFormulaData(gradingFormulaItemSizeData);
            gradingFormula.AddOrSet(gradingFormulaItem);


            gradingFormulaItem = gradingFormula.CreateItem();
            // Same source measurement as formula 16100 but with a smaller factor: 16 * 0.35 = 5.6
            // for the base size.
            gradingFormulaItem.FormulaExpression = "[M5600]*0.35";
            gradingFormulaItem.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[]
            {
                new UsedMeasurementOrFormulaReference(true, new Key16(5600))
            };
            gradingFormulaItem.ShapeTypeControlId = Guid.Parse("25e03650-be72-4869-9e6b-df72e084e60c");
            gradingFormulaItem.Key = Key16.Parse("16400");
            gradingFormulaItem.Description = "gid:{29ca4c37-765e-4197-aca0-1247fca1246d}";
            gradingFormulaItemSizeData = gradingFormulaItem.CreateSizeSpecificMeasurementOrFormulaData();
            gradingFormulaItemSizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            gradingFormulaItemSizeData.LengthInCm = -1;
            gradingFormulaItem.AddSizeSpecificMeasurementOrFormulaData(gradingFormulaItemSizeData);
            gradingFormula.AddOrSet(gradingFormulaItem);


            gradingFormulaItem = gradingFormula.CreateItem();
            // Combines two formulas and two measurements. The square root term is the hypotenuse
            // of legs [F15200] = 6.75 and (50-40)/2 = 5, so Sqrt(45.5625 + 25) ≈ 8.40. The whole
            // expression becomes ([F16000] - 6.75 + 8.40) * 2, which is 2 * [F16000] + 3.3
            // (rounded). Since it reads formulas 16000 and 15200, their definitions feed directly
            // into this value. Dimensioning item 16753 uses this formula.
            gradingFormulaItem.FormulaExpression = "([F16000]-[F15200]+Sqrt(Pow([F15200],2)+Pow(([M5000]-[M5100])/2,2)))*2";
            // [F15200] occurs twice in the expression and therefore appears twice here. The three
            // formula entries pass false and the two measurement entries pass true, keeping the
            // token order 16000, 15200, 15200, 5000, 5100.
            gradingFormulaItem.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[]
            {
                new UsedMeasurementOrFormulaReference(false, new Key16(16000)),
                new UsedMeasurementOrFormulaReference(false, new Key16(15200)),
                new UsedMeasurementOrFormulaReference(false, new Key16(15200)),
                new UsedMeasurementOrFormulaReference(true, new Key16(5000)),
                new UsedMeasurementOrFormulaReference(true, new Key16(5100))
            };
            gradingFormulaItem.ShapeTypeControlId = Guid.Parse("25e03650-be72-4869-9e6b-df72e084e60c");
            gradingFormulaItem.Key = Key16.Parse("16700");
            gradingFormulaItem.Description = "gid:{80551ce0-ddc4-4c12-8cc7-06251f6e7e42}";
            gradingFormulaItemSizeData = gradingFormulaItem.CreateSizeSpecificMeasurementOrFormulaData();
            gradingFormulaItemSizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            gradingFormulaItemSizeData.LengthInCm = -1;
            gradingFormulaItem.AddSizeSpecificMeasurementOrFormulaData(gradingFormulaItemSizeData);
            gradingFormula.AddOrSet(gradingFormulaItem);

            gradingFormulaItem = gradingFormula.CreateItem();
            // Same expression as formula 16000 except for the spaces around the minus sign. It has
            // the same single reference to 5300 and no entry for [P1.0].
            gradingFormulaItem.FormulaExpression = "[M5300] - [P1.0]";
            gradingFormulaItem.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[]
            {
                new UsedMeasurementOrFormulaReference(true, new Key16(5300))
            };
            gradingFormulaItem.ShapeTypeControlId = Guid.Parse("25e03650-be72-4869-9e6b-df72e084e60c");
            gradingFormulaItem.Key = Key16.Parse("16900");
            gradingFormulaItem.Description = "gid:{fdfe398b-29fb-49d3-81b7-fbcf5de3f627}";
            gradingFormulaItemSizeData = gradingFormulaItem.CreateSizeSpecificMeasurementOrFormulaData();
            gradingFormulaItemSizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            gradingFormulaItemSizeData.LengthInCm = -1;
            gradingFormulaItem.AddSizeSpecificMeasurementOrFormulaData(gradingFormulaItemSizeData);
            gradingFormula.AddOrSet(gradingFormulaItem);


            // Builds 9 dimensioning items. Each one ties a measurement (MeasurementKey) or a
            // formula (FormulaKey) to one fabric piece and to one or more pairs of grading points.
            // Every item key in this section is the measurement or formula key plus the fabric
            // piece key, for example 6200 + 54 = 6254 and 16700 + 53 = 16753.
            var gradingDimensioning = shapeData.Grading.TableDimensioning;
            var gradingDimensioningItem = gradingDimensioning.CreateItem();
            gradingDimensioningItem.FabricPieceKey = Key16.Parse("54");
            gradingDimensioningItem.ShapeTypeControlId = Guid.Parse("25e03650-be72-4869-9e6b-df72e084e60c");
            gradingDimensioningItem.Key = Key16.Parse("6254");
            gradingDimensioningItem.MeasurementKey = Key16.Parse("6200");
            // The size-specific dimensioning record gets only the shape size Id and no length,
            // unlike the measurement records. It is created from the item and must be added back
            // to it before AddOrSet.
            var sizeData = gradingDimensioningItem.CreateSizeSpecificDimensioningData();
            sizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            gradingDimensioningItem.AddSizeSpecificDimensioningData(sizeData);
            // Each concrete record spans a start and an end grading point with a factor and an
            // offset. Every record in this method uses Factor 1. The offsets used are -8, -4, 4, 5
            // and 8.
            var concreteData = gradingDimensioningItem.CreateConcreteDimensioningData();
            concreteData.StartGradingPointKey = Key16.Parse("4301");
            concreteData.EndGradingPointKey = Key16.Parse("4321");
            concreteData.Factor = 1;
            concreteData.Offset = -4;
            gradingDimensioningItem.AddConcreteDimensioningData(concreteData);
            gradingDimensioning.AddOrSet(gradingDimensioningItem);

            // One dimensioning item can carry several concrete spans. Here measurement 9000 on
            // piece 53 gets two spans from the same start point 3301, one ending at 3305 and one
            // at 3308, both with offset -4.
            gradingDimensioningItem = gradingDimensioning.CreateItem();
            gradingDimensioningItem.FabricPieceKey = Key16.Parse("53");
            gradingDimensioningItem.ShapeTypeControlId = Guid.Parse("25e03650-be72-4869-9e6b-df72e084e60c");
            gradingDimensioningItem.Key = Key16.Parse("9053");
            gradingDimensioningItem.MeasurementKey = Key16.Parse("9000");
            sizeData = gradingDimensioningItem.CreateSizeSpecificDimensioningData();
            sizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            gradingDimensioningItem.AddSizeSpecificDimensioningData(sizeData);
            concreteData = gradingDimensioningItem.CreateConcreteDimensioningData();
            concreteData.StartGradingPointKey = Key16.Parse("3301");
            concreteData.EndGradingPointKey = Key16.Parse("3305");
            concreteData.Factor = 1;
            concreteData.Offset = -4;
            gradingDimensioningItem.AddConcreteDimensioningData(concreteData);
            concreteData = gradingDimensioningItem.CreateConcreteDimensioningData();
            concreteData.StartGradingPointKey = Key16.Parse("3301");
            concreteData.EndGradingPointKey = Key16.Parse("3308");
            concreteData.Factor = 1;
            concreteData.Offset = -4;
            gradingDimensioningItem.AddConcreteDimensioningData(concreteData);
            gradingDimensioning.AddOrSet(gradingDimensioningItem);

            // The only span in this method with offset 5. It runs between 3304 and 3306 for
            // measurement 9100 on piece 53.
            gradingDimensioningItem = gradingDimensioning.CreateItem();
            gradingDimensioningItem.FabricPieceKey = Key16.Parse("53");
            gradingDimensioningItem.ShapeTypeControlId = Guid.Parse("25e03650-be72-4869-9e6b-df72e084e60c");
            gradingDimensioningItem.Key = Key16.Parse("9153");
            gradingDimensioningItem.MeasurementKey = Key16.Parse("9100");
            sizeData = gradingDimensioningItem.CreateSizeSpecificDimensioningData();
            sizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            gradingDimensioningItem.AddSizeSpecificDimensioningData(sizeData);
            concreteData = gradingDimensioningItem.CreateConcreteDimensioningData();
            concreteData.StartGradingPointKey = Key16.Parse("3304");
            concreteData.EndGradingPointKey = Key16.Parse("3306");
            concreteData.Factor = 1;
            concreteData.Offset = 5;
            gradingDimensioningItem.AddConcreteDimensioningData(concreteData);
            gradingDimensioning.AddOrSet(gradingDimensioningItem);

            // Horizontal items set FormulaKey instead of MeasurementKey, so their value comes from
            // a formula. This one uses formula key 16500, and its three spans have offsets -4, 4
            // and 8.
            gradingDimensioningItem = gradingDimensioning.CreateItem();
            gradingDimensioningItem.IsHorizontal = true;
            gradingDimensioningItem.FabricPieceKey = Key16.Parse("54");
            gradingDimensioningItem.ShapeTypeControlId = Guid.Parse("25e03650-be72-4869-9e6b-df72e084e60c");
            gradingDimensioningItem.Key = Key16.Parse("16554");
            gradingDimensioningItem.FormulaKey = Key16.Parse("16500");
            sizeData = gradingDimensioningItem.CreateSizeSpecificDimensioningData();
            sizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            gradingDimensioningItem.AddSizeSpecificDimensioningData(sizeData);
            concreteData = gradingDimensioningItem.CreateConcreteDimensioningData();
            concreteData.StartGradingPointKey = Key16.Parse("4301");
            concreteData.EndGradingPointKey = Key16.Parse("4302");
            concreteData.Factor = 1;
            concreteData.Offset = -4;
            gradingDimensioningItem.AddConcreteDimensioningData(concreteData);
            concreteData = gradingDimensioningItem.CreateConcreteDimensioningData();
            concreteData.StartGradingPointKey = Key16.Parse("4303");
            concreteData.EndGradingPointKey = Key16.Parse("4304");
            concreteData.Factor = 1;
            concreteData.Offset = 4;
            gradingDimensioningItem.AddConcreteDimensioningData(concreteData);
            concreteData = gradingDimensioningItem.CreateConcreteDimensioningData();
            concreteData.StartGradingPointKey = Key16.Parse("4321");
            concreteData.EndGradingPointKey = Key16.Parse("4322");
            concreteData.Factor = 1;
            concreteData.Offset = 8;
            gradingDimensioningItem.AddConcreteDimensioningData(concreteData);
            gradingDimensioning.AddOrSet(gradingDimensioningItem);

            // Second horizontal item, for piece 53, driven by formula 16700. Its three spans pair
            // the sleeve points 3301/3302, 3303/3304 and 3305/3306, which are the same mirrored
            // pairs set up in the grading point table.
            gradingDimensioningItem = gradingDimensioning.CreateItem();
            gradingDimensioningItem.IsHorizontal = true;
            gradingDimensioningItem.FabricPieceKey = Key16.Parse("53");
            gradingDimensioningItem.ShapeTypeControlId = Guid.Parse("25e03650-be72-4869-9e6b-df72e084e60c");
            gradingDimensioningItem.Key = Key16.Parse("16753");
            gradingDimensioningItem.FormulaKey = Key16.Parse("16700");
            sizeData = gradingDimensioningItem.CreateSizeSpecificDimensioningData();
            sizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            gradingDimensioningItem.AddSizeSpecificDimensioningData(sizeData);
            concreteData = gradingDimensioningItem.CreateConcreteDimensioningData();
            concreteData.StartGradingPointKey = Key16.Parse("3301");
            concreteData.EndGradingPointKey = Key16.Parse("3302");
            concreteData.Factor = 1;
            concreteData.Offset = -4;
            gradingDimensioningItem.AddConcreteDimensioningData(concreteData);
            concreteData = gradingDimensioningItem.CreateConcreteDimensioningData();
            concreteData.StartGradingPointKey = Key16.Parse("3303");
            concreteData.EndGradingPointKey = Key16.Parse("3304");
            concreteData.Factor = 1;
            concreteData.Offset = 4;
            gradingDimensioningItem.AddConcreteDimensioningData(concreteData);
            concreteData = gradingDimensioningItem.CreateConcreteDimensioningData();
            concreteData.StartGradingPointKey = Key16.Parse("3305");
            concreteData.EndGradingPointKey = Key16.Parse("3306");
            concreteData.Factor = 1;
            concreteData.Offset = 8;
            gradingDimensioningItem.AddConcreteDimensioningData(concreteData);
            gradingDimensioning.AddOrSet(gradingDimensioningItem);

            // Measurement 6300 is dimensioned separately on piece 51 (item 6351) and piece 52
            // (item 6352). The two items use point spans 1302–1304 and 2302–2304 respectively,
            // both with offset 4.
            gradingDimensioningItem = gradingDimensioning.CreateItem();
            gradingDimensioningItem.FabricPieceKey = Key16.Parse("51");
            gradingDimensioningItem.ShapeTypeControlId = Guid.Parse("25e03650-be72-4869-9e6b-df72e084e60c");
            gradingDimensioningItem.Key = Key16.Parse("6351");
            gradingDimensioningItem.MeasurementKey = Key16.Parse("6300");
            sizeData = gradingDimensioningItem.CreateSizeSpecificDimensioningData();
            sizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            gradingDimensioningItem.AddSizeSpecificDimensioningData(sizeData);
            concreteData = gradingDimensioningItem.CreateConcreteDimensioningData();
            concreteData.StartGradingPointKey = Key16.Parse("1302");
            concreteData.EndGradingPointKey = Key16.Parse("1304");
            concreteData.Factor = 1;
            concreteData.Offset = 4;
            gradingDimensioningItem.AddConcreteDimensioningData(concreteData);
            gradingDimensioning.AddOrSet(gradingDimensioningItem);

            gradingDimensioningItem = gradingDimensioning.CreateItem();
            gradingDimensioningItem.FabricPieceKey = Key16.Parse("52");
            gradingDimensioningItem.ShapeTypeControlId = Guid.Parse("25e03650-be72-4869-9e6b-df72e084e60c");
            gradingDimensioningItem.Key = Key16.Parse("6352");
            gradingDimensioningItem.MeasurementKey = Key16.Parse("6300");
            sizeData = gradingDimensioningItem.CreateSizeSpecificDimensioningData();
            sizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            gradingDimensioningItem.AddSizeSpecificDimensioningData(sizeData);
            concreteData = gradingDimensioningItem.CreateConcreteDimensioningData();
            concreteData.StartGradingPointKey = Key16.Parse("2302");
            concreteData.EndGradingPointKey = Key16.Parse("2304");
            concreteData.Factor = 1;
            concreteData.Offset = 4;
            gradingDimensioningItem.AddConcreteDimensioningData(concreteData);
            gradingDimensioning.AddOrSet(gradingDimensioningItem);

            // Measurement 5200 on piece 51 gets four spans that all start at 1301 and end at 1351,
            // 1353, 1361 and 1357, each with offset -8. The point keys on piece 51 start with 13,
            // those on piece 52 with 23, and those on piece 53 with 33.
            gradingDimensioningItem = gradingDimensioning.CreateItem();
            gradingDimensioningItem.FabricPieceKey = Key16.Parse("51");
            gradingDimensioningItem.ShapeTypeControlId = Guid.Parse("25e03650-be72-4869-9e6b-df72e084e60c");
            gradingDimensioningItem.Key = Key16.Parse("5251");
            gradingDimensioningItem.MeasurementKey = Key16.Parse("5200");
            sizeData = gradingDimensioningItem.CreateSizeSpecificDimensioningData();
            sizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            gradingDimensioningItem.AddSizeSpecificDimensioningData(sizeData);
            concreteData = gradingDimensioningItem.CreateConcreteDimensioningData();
            concreteData.StartGradingPointKey = Key16.Parse("1301");
            concreteData.EndGradingPointKey = Key16.Parse("1351");
            concreteData.Factor = 1;
            concreteData.Offset = -8;
            gradingDimensioningItem.AddConcreteDimensioningData(concreteData);
            concreteData = gradingDimensioningItem.CreateConcreteDimensioningData();
            concreteData.StartGradingPointKey = Key16.Parse("1301");
            concreteData.EndGradingPointKey = Key16.Parse("1353");
            concreteData.Factor = 1;
            concreteData.Offset = -8;
            gradingDimensioningItem.AddConcreteDimensioningData(concreteData);
            concreteData = gradingDimensioningItem.CreateConcreteDimensioningData();
            concreteData.StartGradingPointKey = Key16.Parse("1301");
            concreteData.EndGradingPointKey = Key16.Parse("1361");
            concreteData.Factor = 1;
            concreteData.Offset = -8;
            gradingDimensioningItem.AddConcreteDimensioningData(concreteData);
            concreteData = gradingDimensioningItem.CreateConcreteDimensioningData();
            concreteData.StartGradingPointKey = Key16.Parse("1301");
            concreteData.EndGradingPointKey = Key16.Parse("1357");
            concreteData.Factor = 1;
            concreteData.Offset = -8;
            gradingDimensioningItem.AddConcreteDimensioningData(concreteData);
            gradingDimensioning.AddOrSet(gradingDimensioningItem);

            // The piece-52 version of the item above has three spans from 2301 (to 2351, 2353 and
            // 2357) with the same offset of -8.
            gradingDimensioningItem = gradingDimensioning.CreateItem();
            gradingDimensioningItem.FabricPieceKey = Key16.Parse("52");
            gradingDimensioningItem.ShapeTypeControlId = Guid.Parse("25e03650-be72-4869-9e6b-df72e084e60c");
            gradingDimensioningItem.Key = Key16.Parse("5252");
            gradingDimensioningItem.MeasurementKey = Key16.Parse("5200");
            sizeData = gradingDimensioningItem.CreateSizeSpecificDimensioningData();
            sizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            gradingDimensioningItem.AddSizeSpecificDimensioningData(sizeData);
            concreteData = gradingDimensioningItem.CreateConcreteDimensioningData();
            concreteData.StartGradingPointKey = Key16.Parse("2301");
            concreteData.EndGradingPointKey = Key16.Parse("2351");
            concreteData.Factor = 1;
            concreteData.Offset = -8;
            gradingDimensioningItem.AddConcreteDimensioningData(concreteData);
            concreteData = gradingDimensioningItem.CreateConcreteDimensioningData();
            concreteData.StartGradingPointKey = Key16.Parse("2301");
            concreteData.EndGradingPointKey = Key16.Parse("2353");
            concreteData.Factor = 1;
            concreteData.Offset = -8;
            gradingDimensioningItem.AddConcreteDimensioningData(concreteData);
            concreteData = gradingDimensioningItem.CreateConcreteDimensioningData();
            concreteData.StartGradingPointKey = Key16.Parse("2301");
            concreteData.EndGradingPointKey = Key16.Parse("2357");
            concreteData.Factor = 1;
            concreteData.Offset = -8;
            gradingDimensioningItem.AddConcreteDimensioningData(concreteData);
            gradingDimensioning.AddOrSet(gradingDimensioningItem);


            // Builds 19 grading points. Three of them are anchor points (65484, 65483, 65482), one
            // per piece, each with OriginKind.None. The rest come in 8 mirrored pairs whose keys
            // differ by one (x301/x302, x303/x304, and so on). Each point's dependencies are
            // created from the point itself and must be added to it before AddOrSet.
            var gradingGradingPoint = shapeData.Grading.TableGradingPoint;
            var gradingGradingPointItem = gradingGradingPoint.CreateItem();
            gradingGradingPointItem.FabricPieceKey = Key16.Parse("51");
            gradingGradingPointItem.ShapeTypeControlId = Guid.Parse("25e03650-be72-4869-9e6b-df72e084e60c");
            gradingGradingPointItem.OriginKind = OriginKind.None;
            // Anchor 65484 on piece 51 takes its position from point 1301. Further down, 1301 also
            // gets a Position dependency on 65484, so the two points refer to each other.
            var dependency = gradingGradingPointItem.CreateDependency(GradingPointDependendyKind.Position);
            dependency.KindPositionGradingPoint = Key16.Parse("1301");
            gradingGradingPointItem.AddDependency(dependency);
            gradingGradingPointItem.Key = Key16.Parse("65484");
            gradingGradingPoint.AddOrSet(gradingGradingPointItem);

            gradingGradingPointItem = gradingGradingPoint.CreateItem();
            gradingGradingPointItem.FabricPieceKey = Key16.Parse("52");
            gradingGradingPointItem.ShapeTypeControlId = Guid.Parse("25e03650-be72-4869-9e6b-df72e084e60c");
            gradingGradingPointItem.OriginKind = OriginKind.None;
            dependency = gradingGradingPointItem.CreateDependency(GradingPointDependendyKind.Position);
            dependency.KindPositionGradingPoint = Key16.Parse("2301");
            gradingGradingPointItem.AddDependency(dependency);
            gradingGradingPointItem.Key = Key16.Parse("65483");
            gradingGradingPoint.AddOrSet(gradingGradingPointItem);

            gradingGradingPointItem = gradingGradingPoint.CreateItem();
            gradingGradingPointItem.FabricPieceKey = Key16.Parse("53");
            gradingGradingPointItem.ShapeTypeControlId = Guid.Parse("25e03650-be72-4869-9e6b-df72e084e60c");
            gradingGradingPointItem.OriginKind = OriginKind.None;
            dependency = gradingGradingPointItem.CreateDependency(GradingPointDependendyKind.Position);
            dependency.KindPositionGradingPoint = Key16.Parse("3301");
            gradingGradingPointItem.AddDependency(dependency);
            gradingGradingPointItem.Key = Key16.Parse("65482");
            gradingGradingPoint.AddOrSet(gradingGradingPointItem);

            // Point 1301 has two dependencies: a vertical-axis mirror of 1302 and a position taken
            // from anchor 65484. It is the only point on piece 51 that has both. The Key is
            // assigned after the dependencies are added and before AddOrSet.
            gradingGradingPointItem = gradingGradingPoint.CreateItem();
            gradingGradingPointItem.FabricPieceKey = Key16.Parse("51");
            dependency = gradingGradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependency.KindMirrorGradingPointMirrored = Key16.Parse("1302");
            gradingGradingPointItem.AddDependency(dependency);
            gradingGradingPointItem.ShapeTypeControlId = Guid.Parse("25e03650-be72-4869-9e6b-df72e084e60c");
            dependency = gradingGradingPointItem.CreateDependency(GradingPointDependendyKind.Position);
            dependency.KindPositionGradingPoint = Key16.Parse("65484");
            gradingGradingPointItem.AddDependency(dependency);
            gradingGradingPointItem.Key = Key16.Parse("1301");
            gradingGradingPoint.AddOrSet(gradingGradingPointItem);

            // Point 1302 completes its pair by mirroring 1301. Each point in a pair names the
            // other, so both directions of the mirror are stored.
            gradingGradingPointItem = gradingGradingPoint.CreateItem();
            gradingGradingPointItem.FabricPieceKey = Key16.Parse("51");
            dependency = gradingGradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependency.KindMirrorGradingPointMirrored = Key16.Parse("1301");
            gradingGradingPointItem.AddDependency(dependency);
            gradingGradingPointItem.ShapeTypeControlId = Guid.Parse("25e03650-be72-4869-9e6b-df72e084e60c");
            gradingGradingPointItem.Key = Key16.Parse("1302");
            gradingGradingPoint.AddOrSet(gradingGradingPointItem);

            gradingGradingPointItem = gradingGradingPoint.CreateItem();
            gradingGradingPointItem.FabricPieceKey = Key16.Parse("52");
            dependency = gradingGradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependency.KindMirrorGradingPointMirrored = Key16.Parse("2302");
            gradingGradingPointItem.AddDependency(dependency);
            gradingGradingPointItem.ShapeTypeControlId = Guid.Parse("25e03650-be72-4869-9e6b-df72e084e60c");
            dependency = gradingGradingPointItem.CreateDependency(GradingPointDependendyKind.Position);
            dependency.KindPositionGradingPoint = Key16.Parse("65483");
            gradingGradingPointItem.AddDependency(dependency);
            // Point 2301 on piece 52 follows the same pattern as 1301: it mirrors 2302 and is
            // positioned from anchor 65483.
            gradingGradingPointItem.Key = Key16.Parse("2301");
            gradingGradingPoint.AddOrSet(gradingGradingPointItem);

            gradingGradingPointItem = gradingGradingPoint.CreateItem();
            gradingGradingPointItem.FabricPieceKey = Key16.Parse("52");
            dependency = gradingGradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependency.KindMirrorGradingPointMirrored = Key16.Parse("2301");
            gradingGradingPointItem.AddDependency(dependency);
            gradingGradingPointItem.ShapeTypeControlId = Guid.Parse("25e03650-be72-4869-9e6b-df72e084e60c");
            gradingGradingPointItem.Key = Key16.Parse("2302");
            gradingGradingPoint.AddOrSet(gradingGradingPointItem);

            gradingGradingPointItem = gradingGradingPoint.CreateItem();
            gradingGradingPointItem.FabricPieceKey = Key16.Parse("53");
            dependency = gradingGradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependency.KindMirrorGradingPointMirrored = Key16.Parse("3302");
            gradingGradingPointItem.AddDependency(dependency);
            gradingGradingPointItem.ShapeTypeControlId = Guid.Parse("25e03650-be72-4869-9e6b-df72e084e60c");
            dependency = gradingGradingPointItem.CreateDependency(GradingPointDependendyKind.Position);
            dependency.KindPositionGradingPoint = Key16.Parse("65482");
            gradingGradingPointItem.AddDependency(dependency);
            // Point 3301 on piece 53 mirrors 3302 and is positioned from anchor 65482. It is also
            // the start point of five of the sleeve's concrete dimensioning spans.
            gradingGradingPointItem.Key = Key16.Parse("3301");
            gradingGradingPoint.AddOrSet(gradingGradingPointItem);

            gradingGradingPointItem = gradingGradingPoint.CreateItem();
            gradingGradingPointItem.FabricPieceKey = Key16.Parse("53");
            dependency = gradingGradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependency.KindMirrorGradingPointMirrored = Key16.Parse("3301");
            gradingGradingPointItem.AddDependency(dependency);
            gradingGradingPointItem.ShapeTypeControlId = Guid.Parse("25e03650-be72-4869-9e6b-df72e084e60c");
            gradingGradingPointItem.Key = Key16.Parse("3302");
            gradingGradingPoint.AddOrSet(gradingGradingPointItem);

            // Points 3303 to 3308 form three further mirrored pairs on the sleeve piece. They have
            // no Position dependency, only the mirror link to their partner.
            gradingGradingPointItem = gradingGradingPoint.CreateItem();
            gradingGradingPointItem.FabricPieceKey = Key16.Parse("53");
            dependency = gradingGradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependency.KindMirrorGradingPointMirrored = Key16.Parse("3304");
            gradingGradingPointItem.AddDependency(dependency);
            gradingGradingPointItem.ShapeTypeControlId = Guid.Parse("25e03650-be72-4869-9e6b-df72e084e60c");
            gradingGradingPointItem.Key = Key16.Parse("3303");
            gradingGradingPoint.AddOrSet(gradingGradingPointItem);

            gradingGradingPointItem = gradingGradingPoint.CreateItem();
            gradingGradingPointItem.FabricPieceKey = Key16.Parse("53");
            dependency = gradingGradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependency.KindMirrorGradingPointMirrored = Key16.Parse("3303");
            gradingGradingPointItem.AddDependency(dependency);
            gradingGradingPointItem.ShapeTypeControlId = Guid.Parse("25e03650-be72-4869-9e6b-df72e084e60c");
            gradingGradingPointItem.Key = Key16.Parse("3304");
            gradingGradingPoint.AddOrSet(gradingGradingPointItem);

            gradingGradingPointItem = gradingGradingPoint.CreateItem();
            gradingGradingPointItem.FabricPieceKey = Key16.Parse("53");
            dependency = gradingGradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependency.KindMirrorGradingPointMirrored = Key16.Parse("3306");
            gradingGradingPointItem.AddDependency(dependency);
            gradingGradingPointItem.ShapeTypeControlId = Guid.Parse("25e03650-be72-4869-9e6b-df72e084e60c");
            gradingGradingPointItem.Key = Key16.Parse("3305");
            gradingGradingPoint.AddOrSet(gradingGradingPointItem);

            gradingGradingPointItem = gradingGradingPoint.CreateItem();
            gradingGradingPointItem.FabricPieceKey = Key16.Parse("53");
            dependency = gradingGradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependency.KindMirrorGradingPointMirrored = Key16.Parse("3305");
            gradingGradingPointItem.AddDependency(dependency);
            gradingGradingPointItem.ShapeTypeControlId = Guid.Parse("25e03650-be72-4869-9e6b-df72e084e60c");
            gradingGradingPointItem.Key = Key16.Parse("3306");
            gradingGradingPoint.AddOrSet(gradingGradingPointItem);

            gradingGradingPointItem = gradingGradingPoint.CreateItem();
            gradingGradingPointItem.FabricPieceKey = Key16.Parse("53");
            dependency = gradingGradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependency.KindMirrorGradingPointMirrored = Key16.Parse("3308");
            gradingGradingPointItem.AddDependency(dependency);
            gradingGradingPointItem.ShapeTypeControlId = Guid.Parse("25e03650-be72-4869-9e6b-df72e084e60c");
            gradingGradingPointItem.Key = Key16.Parse("3307");
            gradingGradingPoint.AddOrSet(gradingGradingPointItem);

            gradingGradingPointItem = gradingGradingPoint.CreateItem();
            gradingGradingPointItem.FabricPieceKey = Key16.Parse("53");
            dependency = gradingGradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependency.KindMirrorGradingPointMirrored = Key16.Parse("3307");
            gradingGradingPointItem.AddDependency(dependency);
            gradingGradingPointItem.ShapeTypeControlId = Guid.Parse("25e03650-be72-4869-9e6b-df72e084e60c");
            gradingGradingPointItem.Key = Key16.Parse("3308");
            gradingGradingPoint.AddOrSet(gradingGradingPointItem);

            gradingGradingPointItem = gradingGradingPoint.CreateItem();
            gradingGradingPointItem.FabricPieceKey = Key16.Parse("51");
            dependency = gradingGradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependency.KindMirrorGradingPointMirrored = Key16.Parse("1304");
            gradingGradingPointItem.AddDependency(dependency);
            gradingGradingPointItem.ShapeTypeControlId = Guid.Parse("25e03650-be72-4869-9e6b-df72e084e60c");
            gradingGradingPointItem.Key = Key16.Parse("1303");
            gradingGradingPoint.AddOrSet(gradingGradingPointItem);

            gradingGradingPointItem = gradingGradingPoint.CreateItem();
            gradingGradingPointItem.FabricPieceKey = Key16.Parse("51");
            dependency = gradingGradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependency.KindMirrorGradingPointMirrored = Key16.Parse("1303");
            gradingGradingPointItem.AddDependency(dependency);
            gradingGradingPointItem.ShapeTypeControlId = Guid.Parse("25e03650-be72-4869-9e6b-df72e084e60c");
            gradingGradingPointItem.Key = Key16.Parse("1304");
            gradingGradingPoint.AddOrSet(gradingGradingPointItem);

            gradingGradingPointItem = gradingGradingPoint.CreateItem();
            gradingGradingPointItem.FabricPieceKey = Key16.Parse("52");
            dependency = gradingGradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependency.KindMirrorGradingPointMirrored = Key16.Parse("2304");
            gradingGradingPointItem.AddDependency(dependency);
            gradingGradingPointItem.ShapeTypeControlId = Guid.Parse("25e03650-be72-4869-9e6b-df72e084e60c");
            gradingGradingPointItem.Key = Key16.Parse("2303");
            gradingGradingPoint.AddOrSet(gradingGradingPointItem);

            gradingGradingPointItem = gradingGradingPoint.CreateItem();
            gradingGradingPointItem.FabricPieceKey = Key16.Parse("52");
            dependency = gradingGradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependency.KindMirrorGradingPointMirrored = Key16.Parse("2303");
            gradingGradingPointItem.AddDependency(dependency);
            gradingGradingPointItem.ShapeTypeControlId = Guid.Parse("25e03650-be72-4869-9e6b-df72e084e60c");
            gradingGradingPointItem.Key = Key16.Parse("2304");
            gradingGradingPoint.AddOrSet(gradingGradingPointItem);


            // Creates fabric pieces 51, 52 and 53. Their keys are the values that the dimensioning
            // items, grading points and single shapes store in FabricPieceKey. Each piece names a
            // vertical reference grading point.
            var gradingFabricPiece = shapeData.Grading.TableFabricPiece;
            var gradingFabricPieceItem = gradingFabricPiece.CreateItem();
            // Piece 51 is a ShapeFormGrading piece placed at the front, with vertical reference
            // point 1321.
            gradingFabricPieceItem.ShapeKind = SingleShapeKind.ShapeFormGrading;
            gradingFabricPieceItem.PositionAtBody = SingleShapePositionAtBody.Front;
            gradingFabricPieceItem.ShapeTypeControlId = Guid.Parse("25e03650-be72-4869-9e6b-df72e084e60c");
            gradingFabricPieceItem.VerticalReferenceGradingPointKey = Key16.Parse("1321");
            gradingFabricPieceItem.Key = Key16.Parse("51");
            gradingFabricPieceItem.Name = "gid:{9706c5cf-df30-445c-94eb-b28e8d74ac46}";
            gradingFabricPiece.AddOrSet(gradingFabricPieceItem);

            gradingFabricPieceItem = gradingFabricPiece.CreateItem();
            // Piece 52 is also ShapeFormGrading. It has no PositionAtBody assignment and keeps
            // whatever CreateItem supplies.
            gradingFabricPieceItem.ShapeKind = SingleShapeKind.ShapeFormGrading;
            gradingFabricPieceItem.ShapeTypeControlId = Guid.Parse("25e03650-be72-4869-9e6b-df72e084e60c");
            gradingFabricPieceItem.VerticalReferenceGradingPointKey = Key16.Parse("2321");
            gradingFabricPieceItem.Key = Key16.Parse("52");
            gradingFabricPieceItem.Name = "gid:{c13a3604-f9a5-4d09-8995-0ac25f621eac}";
            gradingFabricPiece.AddOrSet(gradingFabricPieceItem);

            gradingFabricPieceItem = gradingFabricPiece.CreateItem();
            // Piece 53 is the only Sleeve piece. It is placed at the rear and uses 3301, a point
            // defined above, as its vertical reference. It sets linking-row data (stitch length
            // key 4200, row below the lowest grading point), a piece count of 2, and a fill
            // element parsed from an Id string by UnionKeKeyOrId.Parse.
            gradingFabricPieceItem.ShapeKind = SingleShapeKind.Sleeve;
            gradingFabricPieceItem.PositionAtBody = SingleShapePositionAtBody.Rear;
            gradingFabricPieceItem.ShapeTypeControlId = Guid.Parse("25e03650-be72-4869-9e6b-df72e084e60c");
            gradingFabricPieceItem.VerticalReferenceGradingPointKey = Key16.Parse("3301");
            gradingFabricPieceItem.LinkingRowStitchLengthKey = Key16.Parse("4200");
            gradingFabricPieceItem.LinkingRowPosition = LinkingRowPositionKind.BelowLowerMostGradingPoint;
            gradingFabricPieceItem.CountOfPiecesToKnit = 2;
            gradingFabricPieceItem.FillKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("2d8cf4ba-6604-4f39-aeac-216c032b581c");
            gradingFabricPieceItem.Key = Key16.Parse("53");
            gradingFabricPieceItem.Name = "gid:{61b6470c-897d-4e07-87a3-e02ecbfe40a4}";
            gradingFabricPiece.AddOrSet(gradingFabricPieceItem);


            // The measurement order lives in custom metadata under the name "MeasurementSequence",
            // and its Value is a List<Key16>.
            CustomMetaDataItem metaDataItem = shapeData.MetaData.GetCustomMetaData("MeasurementSequence");
            // If the collection has no such entry yet, a fresh item with an empty list is made, so
            // AddRange below always has a list to work on when the key is absent.
            if (metaDataItem == null)
            {
                metaDataItem = new CustomMetaDataItem() { Value = new List<Key16>() };
            }
            // The existing Value is cast with "as". The method then extends the same list instance
            // instead of copying it.
            List<Key16> measurementKeySequence = metaDataItem.Value as List<Key16>;
            // Appends 32 keys: the 22 measurement keys in the order they were created, the 7
            // formula keys, then 16500, 18200 and 18300. Keys already present are not checked, so
            // repeated calls produce duplicate entries.
            measurementKeySequence.AddRange(new Key16[]
            {
                new Key16(5000),
                new Key16(5100),
                new Key16(5200),
                new Key16(5300),
                new Key16(5400),
                new Key16(5500),
                new Key16(5600),
                new Key16(5700),
                new Key16(5800),
                new Key16(5900),
                new Key16(6000),
                new Key16(6100),
                new Key16(6200),
                new Key16(6300),
                new Key16(9000),
                new Key16(9100),
                new Key16(7000),
                new Key16(7500),
                new Key16(7600),
                new Key16(7700),
                new Key16(7800),
                new Key16(8900),
                new Key16(15000),
                new Key16(15200),
                new Key16(16000),
                new Key16(16100),
                new Key16(16400),
                new Key16(16700),
                new Key16(16900),
                new Key16(16500),
                new Key16(18200),
                new Key16(18300),
            });
            // The extended list is written back in a new CustomMetaDataItem under the same name.
            // When the entry was missing, this is the step that actually stores it in the
            // metadata.
            shapeData.MetaData.SetCustomMetaData("MeasurementSequence", new CustomMetaDataItem() { Value = measurementKeySequence });

            // Looks for an existing shape size with the template's size Id. FirstOrDefault returns
            // null when the collection has no such size, and every size-specific record above
            // depends on this Id.
            IShapeSizeData shapeSize = shapeData.ShapeSizes.FirstOrDefault(size => size.Id == Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"));
            if (shapeSize == null)
            {
                // When the size is missing, it is created with the name "M", marked as the base
                // size, and given the same Id. The three shapes below are then created for it.
                shapeSize = shapeData.CreateShapeSize("M");
                shapeSize.IsBase = true;
                shapeSize.Id = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            }

            // The first single shape is for piece 51. It is created for the shape size found or
            // made above, and it needs CreateBaseShapeElement before BaseShapeElement can be
            // configured.
            var frontGrading = shapeData.CreateNewSingleShape(shapeSize);
            frontGrading.CreateBaseShapeElement();
            // Piece 51's shape is 150 by 187. The left shape uses 150 by 190, and the sleeve uses
            // 108 by 192.
            frontGrading.SetDimension(150, 187);
            frontGrading.ShapeInputType = ShapeInputType.Grading;
            frontGrading.FabricPieceKey = Key16.Parse("51");

            // The base element gets its outline as an ordered list of shape line keys: first the
            // lines without LineLocation (30100, 30300), then their RightHalf partners (30200,
            // 30400). MirrorKind.NoMirror is set explicitly here.
            var seamFront = frontGrading.BaseShapeElement;
            seamFront.GeometryMirrorType = MirrorKind.NoMirror;
            seamFront.AddShapeLineKey(new Key16(30100));
            seamFront.AddShapeLineKey(new Key16(30300));
            seamFront.AddShapeLineKey(new Key16(30200));
            seamFront.AddShapeLineKey(new Key16(30400));

            // Each shape line key 30n00 is tied to grading point x30n of its piece: 30100 to 1301,
            // 30200 to 1302, 30300 to 1303 and 30400 to 1304. Each shape has its own line table,
            // so the same line keys are reused on the other shapes.
            var shapeLine = frontGrading.TableShapeLine;
            var shapeLineItem = shapeLine.CreateItem();
            shapeLineItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            // A horizontal line: 72 stitches across and 24 cm wide, which gives 72 / 24 = 3
            // stitches per cm. Stepping equals size and Y is zero on both.
            shapeLineItem.LineSteppingXInStitches = 72;
            shapeLineItem.LineSteppingYInStitches = 0;
            shapeLineItem.LineSizeXInStitches = 72;
            shapeLineItem.LineSizeYInStitches = 0;
            shapeLineItem.LineSizeXInCm = 24;
            shapeLineItem.LineSizeYInCm = 0;
            shapeLineItem.SteppingFactorHandKnitting = 0;
            shapeLineItem.IsDynamicLineFunction = true;
            shapeLineItem.GradingPointKey = Key16.Parse("1301");
            shapeLineItem.Key = Key16.Parse("30100");
            shapeLineItem.ItemColor = new DataColor("#ffe9ae5f");
            shapeLine.AddOrSet(shapeLineItem);

            // The partner of 30100 sits on point 1302. It has identical stitch and cm sizes and
            // adds LineLocation.RightHalf. Every line on the even-numbered point of a mirrored
            // pair gets RightHalf.
            shapeLineItem = shapeLine.CreateItem();
            shapeLineItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLineItem.LineLocationForMainLine = LineLocation.RightHalf;
            shapeLineItem.LineSteppingXInStitches = 72;
            shapeLineItem.LineSteppingYInStitches = 0;
            shapeLineItem.LineSizeXInStitches = 72;
            shapeLineItem.LineSizeYInStitches = 0;
            shapeLineItem.LineSizeXInCm = 24;
            shapeLineItem.LineSizeYInCm = 0;
            shapeLineItem.SteppingFactorHandKnitting = 0;
            shapeLineItem.IsDynamicLineFunction = true;
            shapeLineItem.GradingPointKey = Key16.Parse("1302");
            shapeLineItem.Key = Key16.Parse("30200");
            shapeLineItem.ItemColor = new DataColor("#ffffffa4");
            shapeLine.AddOrSet(shapeLineItem);

            // A vertical line: 15 stitches over 5 cm, again 3 stitches per cm, matching the
            // horizontal line's density.
            shapeLineItem = shapeLine.CreateItem();
            shapeLineItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLineItem.LineSteppingXInStitches = 0;
            shapeLineItem.LineSteppingYInStitches = 15;
            shapeLineItem.LineSizeXInStitches = 0;
            shapeLineItem.LineSizeYInStitches = 15;
            shapeLineItem.LineSizeXInCm = 0;
            shapeLineItem.LineSizeYInCm = 5;
            shapeLineItem.SteppingFactorHandKnitting = 0;
            shapeLineItem.IsDynamicLineFunction = true;
            shapeLineItem.GradingPointKey = Key16.Parse("1303");
            shapeLineItem.IsStartForMainLine = true;
            shapeLineItem.Key = Key16.Parse("30300");
            shapeLineItem.ItemColor = new DataColor("#ffe9ae5f");
            shapeLine.AddOrSet(shapeLineItem);

            shapeLineItem = shapeLine.CreateItem();
            shapeLineItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLineItem.LineLocationForMainLine = LineLocation.RightHalf;
            shapeLineItem.LineSteppingXInStitches = 0;
            shapeLineItem.LineSteppingYInStitches = 15;
            shapeLineItem.LineSizeXInStitches = 0;
            shapeLineItem.LineSizeYInStitches = 15;
            shapeLineItem.LineSizeXInCm = 0;
            shapeLineItem.LineSizeYInCm = 5;
            shapeLineItem.SteppingFactorHandKnitting = 0;
            shapeLineItem.IsDynamicLineFunction = true;
            shapeLineItem.GradingPointKey = Key16.Parse("1304");
            shapeLineItem.IsStartForMainLine = true;
            shapeLineItem.Key = Key16.Parse("30400");
            shapeLineItem.ItemColor = new DataColor("#ffffffa4");
            shapeLine.AddOrSet(shapeLineItem);

            // Each shape gets a single mark with key 1, placed on its piece's anchor point (65484
            // here) with KnittingElement content. Marks live in a per-shape table, so the key 1
            // repeats without conflict across shapes.
            var shapeMark = frontGrading.TableShapeMark;
            var shapeMarkItem = shapeMark.CreateItem();
            shapeMarkItem.GradingPointKey = Key16.Parse("65484");
            shapeMarkItem.MarkContentKind = MarkContentKind.KnittingElement;
            shapeMarkItem.OriginPointAllSizes = OriginKind.None;
            shapeMarkItem.Key = Key16.Parse("1");
            shapeMark.AddOrSet(shapeMarkItem);


            // The piece-52 shape repeats the front shape's line layout point for point, using the
            // 23xx grading points and a height of 190 instead of 187.
            var leftGrading = shapeData.CreateNewSingleShape(shapeSize);
            leftGrading.CreateBaseShapeElement();
            leftGrading.SetDimension(150, 190);
            leftGrading.ShapeInputType = ShapeInputType.Grading;
            leftGrading.FabricPieceKey = Key16.Parse("52");

            var seamLeft = leftGrading.BaseShapeElement;
            seamLeft.GeometryMirrorType = MirrorKind.NoMirror;
            seamLeft.AddShapeLineKey(new Key16(30100));
            seamLeft.AddShapeLineKey(new Key16(30300));
            seamLeft.AddShapeLineKey(new Key16(30200));
            seamLeft.AddShapeLineKey(new Key16(30400));

            // The same four line keys and sizes as on the front shape, now bound to 2301, 2302,
            // 2303 and 2304 on piece 52.
            shapeLine = leftGrading.TableShapeLine;
            shapeLineItem = shapeLine.CreateItem();
            shapeLineItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLineItem.LineSteppingXInStitches = 72;
            shapeLineItem.LineSteppingYInStitches = 0;
            shapeLineItem.LineSizeXInStitches = 72;
            shapeLineItem.LineSizeYInStitches = 0;
            shapeLineItem.LineSizeXInCm = 24;
            shapeLineItem.LineSizeYInCm = 0;
            shapeLineItem.SteppingFactorHandKnitting = 0;
            shapeLineItem.IsDynamicLineFunction = true;
            shapeLineItem.GradingPointKey = Key16.Parse("2301");
            shapeLineItem.Key = Key16.Parse("30100");
            shapeLineItem.ItemColor = new DataColor("#ffe9ae5f");
            shapeLine.AddOrSet(shapeLineItem);

            shapeLineItem = shapeLine.CreateItem();
            shapeLineItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLineItem.LineLocationForMainLine = LineLocation.RightHalf;
            shapeLineItem.LineSteppingXInStitches = 72;
            shapeLineItem.LineSteppingYInStitches = 0;
            shapeLineItem.LineSizeXInStitches = 72;
            shapeLineItem.LineSizeYInStitches = 0;
            shapeLineItem.LineSizeXInCm = 24;
            shapeLineItem.LineSizeYInCm = 0;
            shapeLineItem.SteppingFactorHandKnitting = 0;
            shapeLineItem.IsDynamicLineFunction = true;
            shapeLineItem.GradingPointKey = Key16.Parse("2302");
            shapeLineItem.Key = Key16.Parse("30200");
            shapeLineItem.ItemColor = new DataColor("#ffffffa4");
            shapeLine.AddOrSet(shapeLineItem);

            shapeLineItem = shapeLine.CreateItem();
            shapeLineItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLineItem.LineSteppingXInStitches = 0;
            shapeLineItem.LineSteppingYInStitches = 15;
            shapeLineItem.LineSizeXInStitches = 0;
            shapeLineItem.LineSizeYInStitches = 15;
            shapeLineItem.LineSizeXInCm = 0;
            shapeLineItem.LineSizeYInCm = 5;
            shapeLineItem.SteppingFactorHandKnitting = 0;
            shapeLineItem.IsDynamicLineFunction = true;
            shapeLineItem.GradingPointKey = Key16.Parse("2303");
            shapeLineItem.IsStartForMainLine = true;
            shapeLineItem.Key = Key16.Parse("30300");
            shapeLineItem.ItemColor = new DataColor("#ffe9ae5f");
            shapeLine.AddOrSet(shapeLineItem);

            shapeLineItem = shapeLine.CreateItem();
            shapeLineItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLineItem.LineLocationForMainLine = LineLocation.RightHalf;
            shapeLineItem.LineSteppingXInStitches = 0;
            shapeLineItem.LineSteppingYInStitches = 15;
            shapeLineItem.LineSizeXInStitches = 0;
            shapeLineItem.LineSizeYInStitches = 15;
            shapeLineItem.LineSizeXInCm = 0;
            shapeLineItem.LineSizeYInCm = 5;
            shapeLineItem.SteppingFactorHandKnitting = 0;
            shapeLineItem.IsDynamicLineFunction = true;
            shapeLineItem.GradingPointKey = Key16.Parse("2304");
            shapeLineItem.IsStartForMainLine = true;
            shapeLineItem.Key = Key16.Parse("30400");
            shapeLineItem.ItemColor = new DataColor("#ffffffa4");
            shapeLine.AddOrSet(shapeLineItem);

            // The mark sits on anchor 65483, the piece-52 anchor that is positioned from 2301.
            shapeMark = leftGrading.TableShapeMark;
            shapeMarkItem = shapeMark.CreateItem();
            shapeMarkItem.GradingPointKey = Key16.Parse("65483");
            shapeMarkItem.MarkContentKind = MarkContentKind.KnittingElement;
            shapeMarkItem.OriginPointAllSizes = OriginKind.None;
            shapeMarkItem.Key = Key16.Parse("1");
            shapeMark.AddOrSet(shapeMarkItem);


            // The sleeve shape for piece 53 is 108 wide and has eight outline lines, bound to 3301
            // through 3308.
            var shapeGrading = shapeData.CreateNewSingleShape(shapeSize);
            shapeGrading.CreateBaseShapeElement();
            shapeGrading.SetDimension(108, 192);
            shapeGrading.ShapeInputType = ShapeInputType.Grading;
            shapeGrading.FabricPieceKey = Key16.Parse("53");

            // The outline order follows the same rule as the other shapes: the four lines without
            // LineLocation (30100, 30300, 30500, 30700) first, then the four RightHalf partners in
            // matching order.
            var shapePart = shapeGrading.BaseShapeElement;
            shapePart.GeometryMirrorType = MirrorKind.NoMirror;
            shapePart.AddShapeLineKey(new Key16(30100));
            shapePart.AddShapeLineKey(new Key16(30300));
            shapePart.AddShapeLineKey(new Key16(30500));
            shapePart.AddShapeLineKey(new Key16(30700));
            shapePart.AddShapeLineKey(new Key16(30200));
            shapePart.AddShapeLineKey(new Key16(30400));
            shapePart.AddShapeLineKey(new Key16(30600));
            shapePart.AddShapeLineKey(new Key16(30800));

            var shapeLinein = shapeGrading.TableShapeLine;
            // Unlike the front and left horizontal lines, the sleeve's top lines keep stepping at
            // zero while the size stays 72 stitches / 24 cm. These lines also set SteppingFactor
            // and FadeOut.Width to 0, which the first two shapes never touch.
            var shapeLinein1 = shapeLinein.CreateItem();
            shapeLinein1.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLinein1.LineSteppingXInStitches = 0;
            shapeLinein1.LineSteppingYInStitches = 0;
            shapeLinein1.SteppingFactor = 0;
            shapeLinein1.LineSizeXInStitches = 72;
            shapeLinein1.LineSizeYInStitches = 0;
            shapeLinein1.LineSizeXInCm = 24;
            shapeLinein1.LineSizeYInCm = 0;
            shapeLinein1.SteppingFactorHandKnitting = 0;
            shapeLinein1.IsDynamicLineFunction = true;
            shapeLinein1.GradingPointKey = Key16.Parse("3301");
            shapeLinein1.Key = Key16.Parse("30100");
            shapeLinein1.FadeOut.Width = 0;
            shapeLinein1.ItemColor = new DataColor("#ffe9ae5f");
            shapeLinein.AddOrSet(shapeLinein1);

            var shapeLinein2 = shapeLinein.CreateItem();
            shapeLinein2.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLinein2.LineLocationForMainLine = LineLocation.RightHalf;
            shapeLinein2.LineSteppingXInStitches = 0;
            shapeLinein2.LineSteppingYInStitches = 0;
            shapeLinein2.SteppingFactor = 0;
            shapeLinein2.LineSizeXInStitches = 72;
            shapeLinein2.LineSizeYInStitches = 0;
            shapeLinein2.LineSizeXInCm = 24;
            shapeLinein2.LineSizeYInCm = 0;
            shapeLinein2.SteppingFactorHandKnitting = 0;
            shapeLinein2.IsDynamicLineFunction = true;
            shapeLinein2.GradingPointKey = Key16.Parse("3302");
            shapeLinein2.Key = Key16.Parse("30200");
            shapeLinein2.FadeOut.Width = 0;
            shapeLinein2.ItemColor = new DataColor("#ffffffa4");
            shapeLinein.AddOrSet(shapeLinein2);

            var shapeLinein3 = shapeLinein.CreateItem();
            shapeLinein3.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLinein3.LineSteppingXInStitches = 0;
            shapeLinein3.LineSteppingYInStitches = 10;
            shapeLinein3.SteppingFactor = 0;
            shapeLinein3.LineSizeXInStitches = 0;
            shapeLinein3.LineSizeYInStitches = 15;
            shapeLinein3.LineSizeXInCm = 0;
            shapeLinein3.LineSizeYInCm = 5;
            shapeLinein3.SteppingFactorHandKnitting = 0;
            shapeLinein3.IsDynamicLineFunction = true;
            shapeLinein3.GradingPointKey = Key16.Parse("3303");
            shapeLinein3.IsStartForMainLine = true;
            shapeLinein3.Key = Key16.Parse("30300");
            shapeLinein3.FadeOut.Width = 0;
            shapeLinein3.ItemColor = new DataColor("#ffe9ae5f");
            shapeLinein.AddOrSet(shapeLinein3);

            var shapeLinein4 = shapeLinein.CreateItem();
            shapeLinein4.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLinein4.LineLocationForMainLine = LineLocation.RightHalf;
            shapeLinein4.LineSteppingXInStitches = 0;
            shapeLinein4.LineSteppingYInStitches = 15;
            shapeLinein4.LineSizeXInStitches = 0;
            shapeLinein4.LineSizeYInStitches = 15;
            shapeLinein4.LineSizeXInCm = 0;
            shapeLinein4.LineSizeYInCm = 5;
            shapeLinein4.SteppingFactorHandKnitting = 0;
            shapeLinein4.IsDynamicLineFunction = true;
            shapeLinein4.GradingPointKey = Key16.Parse("3304");
            shapeLinein4.IsStartForMainLine = true;
            shapeLinein4.Key = Key16.Parse("30400");
            shapeLinein4.FadeOut.Width = 0;
            shapeLinein4.ItemColor = new DataColor("#ffffffa4");
            shapeLinein.AddOrSet(shapeLinein4);

            // A short vertical line: 7 stitches over 2 cm gives 3.5 stitches per cm, denser than
            // the 3 per cm of the other lines. This line has no SteppingFactor assignment, unlike
            // its partner 30600.
            var shapeLinein5 = shapeLinein.CreateItem();
            shapeLinein5.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLinein5.LineSteppingXInStitches = 0;
            shapeLinein5.LineSteppingYInStitches = 0;
            shapeLinein5.LineSizeXInStitches = 0;
            shapeLinein5.LineSizeYInStitches = 7;
            shapeLinein5.LineSizeXInCm = 0;
            shapeLinein5.LineSizeYInCm = 2;
            shapeLinein5.SteppingFactorHandKnitting = 0;
            shapeLinein5.IsDynamicLineFunction = true;
            shapeLinein5.GradingPointKey = Key16.Parse("3305");
            shapeLinein5.Key = Key16.Parse("30500");
            shapeLinein5.FadeOut.Width = 0;
            shapeLinein5.ItemColor = new DataColor("#ff4040e0");
            shapeLinein.AddOrSet(shapeLinein5);

            var shapeLinein6 = shapeLinein.CreateItem();
            shapeLinein6.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLinein6.LineLocationForMainLine = LineLocation.RightHalf;
            shapeLinein6.LineSteppingXInStitches = 0;
            shapeLinein6.LineSteppingYInStitches = 0;
            shapeLinein6.SteppingFactor = 0;
            shapeLinein6.LineSizeXInStitches = 0;
            shapeLinein6.LineSizeYInStitches = 7;
            shapeLinein6.LineSizeXInCm = 0;
            shapeLinein6.LineSizeYInCm = 2;
            shapeLinein6.SteppingFactorHandKnitting = 0;
            shapeLinein6.IsDynamicLineFunction = true;
            shapeLinein6.GradingPointKey = Key16.Parse("3306");
            shapeLinein6.Key = Key16.Parse("30600");
            shapeLinein6.FadeOut.Width = 0;
            shapeLinein6.ItemColor = new DataColor("#ff408080");
            shapeLinein.AddOrSet(shapeLinein6);

            // The bottom lines run in the negative X direction, -72 stitches over -24 cm. The
            // ratio is still 3 stitches per cm.
            var shapeLinein7 = shapeLinein.CreateItem();
            shapeLinein7.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLinein7.LineSteppingXInStitches = 0;
            shapeLinein7.LineSteppingYInStitches = 0;
            shapeLinein7.SteppingFactor = 0;
            shapeLinein7.LineSizeXInStitches = -72;
            shapeLinein7.LineSizeYInStitches = 0;
            shapeLinein7.LineSizeXInCm = -24;
            shapeLinein7.LineSizeYInCm = 0;
            shapeLinein7.SteppingFactorHandKnitting = 0;
            // 30700 and 30800 are the only lines that set ShapeLineFunctionType.WithoutFunction
            // instead of IsDynamicLineFunction = true.
            shapeLinein7.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
            shapeLinein7.GradingPointKey = Key16.Parse("3307");
            shapeLinein7.Key = Key16.Parse("30700");
            shapeLinein7.FadeOut.Width = 0;
            shapeLinein7.ItemColor = new DataColor("#ffc04000");
            shapeLinein.AddOrSet(shapeLinein7);

            var shapeLinein8 = shapeLinein.CreateItem();
            shapeLinein8.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLinein8.LineLocationForMainLine = LineLocation.RightHalf;
            shapeLinein8.LineSteppingXInStitches = 0;
            shapeLinein8.LineSteppingYInStitches = 0;
            shapeLinein8.SteppingFactor = 0;
            shapeLinein8.LineSizeXInStitches = -72;
            shapeLinein8.LineSizeYInStitches = 0;
            shapeLinein8.LineSizeXInCm = -24;
            shapeLinein8.LineSizeYInCm = 0;
            shapeLinein8.SteppingFactorHandKnitting = 0;
            shapeLinein8.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
            shapeLinein8.GradingPointKey = Key16.Parse("3308");
            shapeLinein8.Key = Key16.Parse("30800");
            shapeLinein8.FadeOut.Width = 0;
            shapeLinein8.ItemColor = new DataColor("#ff8c632b");
            shapeLinein.AddOrSet(shapeLinein8);

            // The sleeve's mark sits on anchor 65482, which takes its position from 3301, the
            // sleeve's vertical reference point.
            var shapeMarkin = shapeGrading.TableShapeMark;
            var shapeMark1 = shapeMarkin.CreateItem();
            shapeMark1.GradingPointKey = Key16.Parse("65482");
            shapeMark1.MarkContentKind = MarkContentKind.KnittingElement;
            shapeMark1.OriginPointAllSizes = OriginKind.None;
            shapeMark1.Key = Key16.Parse("1");
            shapeMarkin.AddOrSet(shapeMark1);
        }
    }
}
