/*
 * Fills a shape collection with a ready-made starter pattern: grading tables, a measurement order
 * stored in metadata, one base shape size and three single shapes built on that size.
 * SetTemplateData works strictly top-down. It first writes five grading tables: measurements with
 * centimetre lengths, formulas over measurements and other formulas, dimensioning entries tying a
 * measurement or formula to a fabric piece and grading-point segments, grading points, and fabric
 * pieces. It then appends the measurement and formula keys to the MeasurementSequence metadata
 * entry, finds or creates the base size, and builds the shapes with their lines and marks. All
 * these parts are linked only by shared Key16 values and one shape-size GUID, so renumbering a key
 * means changing every place that repeats it.
 */
namespace Phx.Components.Data.Templates
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Phx.Components.Data.PatternData;
    using Phx.Components.Data.PatternData.Shape;
    using Phx.Components.Data.PatternData.Tables;

    /// <summary>
    /// File generated with creation of new GKS-Editor project for version 2.11.2100da.
    /// </summary>
    public sealed class GksTemplateSetter2basicData : IGksTemplateSetter
    {
        /// <summary>
        /// Sets the template data on the given shape collection.
        /// This method is used to encapsulate a trigger that is executed
        /// after the user selects an item from GKS-Editor File -> New ...
        /// </summary>
        /// <param name="shapeData">The instance to fill.</param>
        public void SetTemplateData(IShapeCollection shapeData)
        {
           // Populate the shape data

            {
                // Points the grading at the size id that every size-specific entry below also
                // carries and that the size lookup near the end searches for. This assignment runs
                // before that lookup, so the id is set even on a collection that has no such size
                // yet; the size itself is found or created only after all tables are filled.
                shapeData.Grading.SelectedShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            }
            
            // Fill the measurement table with data by setting gid/key pairs.
            {
                // Every entry in this block is built in the same steps: CreateItem on the table,
                // set the fields, build one size-specific length through the item, attach it, then
                // AddOrSet on the table. The item local is reassigned by CreateItem for each
                // entry; reusing the previous item after its AddOrSet instead of calling
                // CreateItem again would hand the table the same object a second time.
                var tableRef = shapeData.Grading.TableMeasurement;

                ITableItemRefMeasurement item;

                item = tableRef.CreateItem();
                // IsPrintOut is set to true only on the 17 entries keyed 5000 to 6700; the ten
                // entries from 7000 onward never assign it and keep whatever value CreateItem
                // gives them.
                item.IsPrintOut = true;
                // The same control id is written on every measurement, formula, dimensioning,
                // grading-point and fabric-piece entry in this method, so changing it in one block
                // and not the others would leave entries with different control ids side by side.
                item.ShapeTypeControlId = Guid.Parse("13a68841-3e2c-419e-afa2-ae35aba5abb2");
                // Key16.Parse turns the decimal text into the key. This key is the link other
                // parts use: formulas name it as [M5000], the MeasurementSequence list adds new
                // Key16(5000), and dimensioning entries name measurement keys through
                // MeasurementKey. Renumbering it means editing each of those by hand.
                item.Key = Key16.Parse("5000");
                // Description holds a gid-prefixed braced identifier rather than readable text,
                // and each entry in this file has its own; a copied block would otherwise share
                // the same one.
                item.Description = "gid:{ebb57bc1-c73d-479c-b426-4440c9de947a}";
                {
                    // CreateSizeSpecificMeasurementOrFormulaData only builds the object; it
                    // becomes part of the item through the AddSizeSpecificMeasurementOrFormulaData
                    // call two lines down. Each measurement here gets exactly one such entry, for
                    // the single size id used throughout the file.
                    var sizeMeas = item.CreateSizeSpecificMeasurementOrFormulaData();
                    sizeMeas.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                    // 50 cm for key 5000 at this size. Formula 15200 reads it as [M5000]: (50 -
                    // 40) / 2 * 1.35 = 6.75.
                    sizeMeas.LengthInCm = 50d;
                    item.AddSizeSpecificMeasurementOrFormulaData(sizeMeas);
                }
                // AddOrSet is called only after the length entry is attached, so the item reaches
                // the table with its size data already in place.
                tableRef.AddOrSet(item);
                
                item = tableRef.CreateItem();
                item.IsPrintOut = true;
                item.ShapeTypeControlId = Guid.Parse("13a68841-3e2c-419e-afa2-ae35aba5abb2");
                // Key 5100 (40 cm below) feeds two formulas: 15200 subtracts it from 5000, and
                // 16800 subtracts 5600 from it, giving (40 - 16) / 2 / 1.25 = 9.6.
                item.Key = Key16.Parse("5100");
                item.Description = "gid:{3cb9ff39-7725-4f83-aad9-6ffcd31976a6}";
                {
                    var sizeMeas = item.CreateSizeSpecificMeasurementOrFormulaData();
                    sizeMeas.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                    sizeMeas.LengthInCm = 40d;
                    item.AddSizeSpecificMeasurementOrFormulaData(sizeMeas);
                }
                tableRef.AddOrSet(item);
                
                item = tableRef.CreateItem();
                item.IsPrintOut = true;
                item.ShapeTypeControlId = Guid.Parse("13a68841-3e2c-419e-afa2-ae35aba5abb2");
                // Key 5200 is read by formula 15000 as [M5200] and by dimensioning entries 5251
                // and 5252 through MeasurementKey.
                item.Key = Key16.Parse("5200");
                item.Description = "gid:{c86bb8e2-0b3f-4236-9a38-c264bd5494ba}";
                {
                    var sizeMeas = item.CreateSizeSpecificMeasurementOrFormulaData();
                    sizeMeas.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                    // 62 cm. In formula 15000 this gives 62 - 42 - 3 / 2 = 18.5 when division
                    // binds tighter than subtraction.
                    sizeMeas.LengthInCm = 62d;
                    item.AddSizeSpecificMeasurementOrFormulaData(sizeMeas);
                }
                tableRef.AddOrSet(item);
                
                item = tableRef.CreateItem();
                item.IsPrintOut = true;
                item.ShapeTypeControlId = Guid.Parse("13a68841-3e2c-419e-afa2-ae35aba5abb2");
                // Key 5300 is the only measurement formula 16900 references; its 21 cm below is
                // the first operand of [M5300] - [P1.0].
                item.Key = Key16.Parse("5300");
                item.Description = "gid:{0ce66b4d-7b73-4a71-9e0e-f99c1e9df108}";
                {
                    var sizeMeas = item.CreateSizeSpecificMeasurementOrFormulaData();
                    sizeMeas.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                    sizeMeas.LengthInCm = 21d;
                    item.AddSizeSpecificMeasurementOrFormulaData(sizeMeas);
                }
                tableRef.AddOrSet(item);
                
                item = tableRef.CreateItem();
                item.IsPrintOut = true;
                item.ShapeTypeControlId = Guid.Parse("13a68841-3e2c-419e-afa2-ae35aba5abb2");
                item.Key = Key16.Parse("5400");
                item.Description = "gid:{22e4d824-d958-4d63-9c3b-2c6fb06ef99e}";
                {
                    var sizeMeas = item.CreateSizeSpecificMeasurementOrFormulaData();
                    sizeMeas.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                    sizeMeas.LengthInCm = 37d;
                    item.AddSizeSpecificMeasurementOrFormulaData(sizeMeas);
                }
                tableRef.AddOrSet(item);
                
                item = tableRef.CreateItem();
                item.IsPrintOut = true;
                item.ShapeTypeControlId = Guid.Parse("13a68841-3e2c-419e-afa2-ae35aba5abb2");
                item.Key = Key16.Parse("5500");
                item.Description = "gid:{3cef5342-fd0c-4436-9b05-c3e47197e9dd}";
                {
                    var sizeMeas = item.CreateSizeSpecificMeasurementOrFormulaData();
                    sizeMeas.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                    // Several measurements share 3 cm here (5500, 6200, 7000, 7800); only their
                    // keys tell them apart.
                    sizeMeas.LengthInCm = 3d;
                    item.AddSizeSpecificMeasurementOrFormulaData(sizeMeas);
                }
                tableRef.AddOrSet(item);
                
                item = tableRef.CreateItem();
                item.IsPrintOut = true;
                item.ShapeTypeControlId = Guid.Parse("13a68841-3e2c-419e-afa2-ae35aba5abb2");
                // Key 5600 is read by three formulas: 16100 and 16400 scale it, and 16800
                // subtracts it from 5100.
                item.Key = Key16.Parse("5600");
                item.Description = "gid:{8622165d-9a11-46fa-aacd-6b6411c4626e}";
                {
                    var sizeMeas = item.CreateSizeSpecificMeasurementOrFormulaData();
                    sizeMeas.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                    // 16 cm, so formula 16100 gives 16 * 0.75 = 12 and formula 16400 gives 16 *
                    // 0.35 = 5.6.
                    sizeMeas.LengthInCm = 16d;
                    item.AddSizeSpecificMeasurementOrFormulaData(sizeMeas);
                }
                tableRef.AddOrSet(item);
                
                item = tableRef.CreateItem();
                item.IsPrintOut = true;
                item.ShapeTypeControlId = Guid.Parse("13a68841-3e2c-419e-afa2-ae35aba5abb2");
                item.Key = Key16.Parse("5700");
                item.Description = "gid:{27c87e65-03f1-45f2-a909-0c2ca49123a0}";
                {
                    var sizeMeas = item.CreateSizeSpecificMeasurementOrFormulaData();
                    sizeMeas.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                    sizeMeas.LengthInCm = 7d;
                    item.AddSizeSpecificMeasurementOrFormulaData(sizeMeas);
                }
                tableRef.AddOrSet(item);
                
                item = tableRef.CreateItem();
                item.IsPrintOut = true;
                item.ShapeTypeControlId = Guid.Parse("13a68841-3e2c-419e-afa2-ae35aba5abb2");
                item.Key = Key16.Parse("5800");
                item.Description = "gid:{f3ec2a73-5850-4aa0-bc84-d4778839d60c}";
                {
                    var sizeMeas = item.CreateSizeSpecificMeasurementOrFormulaData();
                    sizeMeas.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                    sizeMeas.LengthInCm = 2d;
                    item.AddSizeSpecificMeasurementOrFormulaData(sizeMeas);
                }
                tableRef.AddOrSet(item);
                
                item = tableRef.CreateItem();
                item.IsPrintOut = true;
                item.ShapeTypeControlId = Guid.Parse("13a68841-3e2c-419e-afa2-ae35aba5abb2");
                item.Key = Key16.Parse("5900");
                item.Description = "gid:{f5765b6a-8bac-4830-8c9e-84be78b319b5}";
                {
                    var sizeMeas = item.CreateSizeSpecificMeasurementOrFormulaData();
                    sizeMeas.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                    sizeMeas.LengthInCm = 46d;
                    item.AddSizeSpecificMeasurementOrFormulaData(sizeMeas);
                }
                tableRef.AddOrSet(item);
                
                item = tableRef.CreateItem();
                item.IsPrintOut = true;
                item.ShapeTypeControlId = Guid.Parse("13a68841-3e2c-419e-afa2-ae35aba5abb2");
                // Key 6000 (42 cm) is the second operand of formula 15000, subtracted from 62
                // before the halved 7000 term is taken off.
                item.Key = Key16.Parse("6000");
                item.Description = "gid:{248149ab-5872-45f8-96c7-c9afc06be880}";
                {
                    var sizeMeas = item.CreateSizeSpecificMeasurementOrFormulaData();
                    sizeMeas.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                    sizeMeas.LengthInCm = 42d;
                    item.AddSizeSpecificMeasurementOrFormulaData(sizeMeas);
                }
                tableRef.AddOrSet(item);
                
                item = tableRef.CreateItem();
                item.IsPrintOut = true;
                item.ShapeTypeControlId = Guid.Parse("13a68841-3e2c-419e-afa2-ae35aba5abb2");
                item.Key = Key16.Parse("6100");
                item.Description = "gid:{967282bb-59c0-4e16-a291-f382ebcb4e3a}";
                {
                    var sizeMeas = item.CreateSizeSpecificMeasurementOrFormulaData();
                    sizeMeas.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                    sizeMeas.LengthInCm = 48d;
                    item.AddSizeSpecificMeasurementOrFormulaData(sizeMeas);
                }
                tableRef.AddOrSet(item);
                
                item = tableRef.CreateItem();
                item.IsPrintOut = true;
                item.ShapeTypeControlId = Guid.Parse("13a68841-3e2c-419e-afa2-ae35aba5abb2");
                item.Key = Key16.Parse("6200");
                item.Description = "gid:{e151aba2-8ade-4db7-ba04-3ab5ef7e5cf2}";
                {
                    var sizeMeas = item.CreateSizeSpecificMeasurementOrFormulaData();
                    sizeMeas.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                    sizeMeas.LengthInCm = 3d;
                    item.AddSizeSpecificMeasurementOrFormulaData(sizeMeas);
                }
                tableRef.AddOrSet(item);
                
                item = tableRef.CreateItem();
                item.IsPrintOut = true;
                item.ShapeTypeControlId = Guid.Parse("13a68841-3e2c-419e-afa2-ae35aba5abb2");
                // Key 6300 is the measurement behind dimensioning entries 6351 and 6352, one on
                // fabric piece 51 and one on piece 52.
                item.Key = Key16.Parse("6300");
                item.Description = "gid:{48ad3076-ff33-45d2-9b79-62e5fe2e21c0}";
                {
                    var sizeMeas = item.CreateSizeSpecificMeasurementOrFormulaData();
                    sizeMeas.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                    sizeMeas.LengthInCm = 5d;
                    item.AddSizeSpecificMeasurementOrFormulaData(sizeMeas);
                }
                tableRef.AddOrSet(item);
                
                item = tableRef.CreateItem();
                item.IsPrintOut = true;
                item.ShapeTypeControlId = Guid.Parse("13a68841-3e2c-419e-afa2-ae35aba5abb2");
                // Key 6400 backs dimensioning entry 6453 on fabric piece 53.
                item.Key = Key16.Parse("6400");
                item.Description = "gid:{572c5066-b7a4-4c5e-94c6-f133eb5a816b}";
                {
                    var sizeMeas = item.CreateSizeSpecificMeasurementOrFormulaData();
                    sizeMeas.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                    sizeMeas.LengthInCm = 5d;
                    item.AddSizeSpecificMeasurementOrFormulaData(sizeMeas);
                }
                tableRef.AddOrSet(item);
                
                item = tableRef.CreateItem();
                item.IsPrintOut = true;
                item.ShapeTypeControlId = Guid.Parse("13a68841-3e2c-419e-afa2-ae35aba5abb2");
                item.Key = Key16.Parse("6500");
                item.Description = "gid:{0c5614c8-51e6-4186-bbc4-4bc29e487b53}";
                {
                    var sizeMeas = item.CreateSizeSpecificMeasurementOrFormulaData();
                    sizeMeas.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                    // 10 cm for key 6500; formula 15400 turns it into 10 * 2 * 1.25 = 25.
                    sizeMeas.LengthInCm = 10d;
                    item.AddSizeSpecificMeasurementOrFormulaData(sizeMeas);
                }
                tableRef.AddOrSet(item);
                
                item = tableRef.CreateItem();
                item.IsPrintOut = true;
                item.ShapeTypeControlId = Guid.Parse("13a68841-3e2c-419e-afa2-ae35aba5abb2");
                item.Key = Key16.Parse("6700");
                item.Description = "gid:{1578136b-89ca-4814-b50d-5d4186f70c2c}";
                {
                    var sizeMeas = item.CreateSizeSpecificMeasurementOrFormulaData();
                    sizeMeas.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                    // 17 cm for key 6700; formula 15500 turns it into 17 * 2 * 1.05 = 35.7.
                    sizeMeas.LengthInCm = 17d;
                    item.AddSizeSpecificMeasurementOrFormulaData(sizeMeas);
                }
                tableRef.AddOrSet(item);
                
                // From this entry on IsPrintOut is not assigned; apart from that the blocks are
                // built exactly like the ones above.
                item = tableRef.CreateItem();
                item.ShapeTypeControlId = Guid.Parse("13a68841-3e2c-419e-afa2-ae35aba5abb2");
                // Key 7000 (3 cm) is the third operand of formula 15000, where it is halved: 3 / 2
                // = 1.5.
                item.Key = Key16.Parse("7000");
                item.Description = "gid:{78ce0ba8-fd8c-4e12-9a1a-69bb10bc542b}";
                {
                    var sizeMeas = item.CreateSizeSpecificMeasurementOrFormulaData();
                    sizeMeas.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                    sizeMeas.LengthInCm = 3d;
                    item.AddSizeSpecificMeasurementOrFormulaData(sizeMeas);
                }
                tableRef.AddOrSet(item);
                
                item = tableRef.CreateItem();
                item.ShapeTypeControlId = Guid.Parse("13a68841-3e2c-419e-afa2-ae35aba5abb2");
                item.Key = Key16.Parse("7100");
                item.Description = "gid:{6c256e56-11e6-4b57-a3e0-004d8bbe08de}";
                {
                    var sizeMeas = item.CreateSizeSpecificMeasurementOrFormulaData();
                    sizeMeas.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                    // A length of 0 cm is stored as an ordinary size entry; nothing in this method
                    // skips or treats zero specially.
                    sizeMeas.LengthInCm = 0d;
                    item.AddSizeSpecificMeasurementOrFormulaData(sizeMeas);
                }
                tableRef.AddOrSet(item);
                
                item = tableRef.CreateItem();
                item.ShapeTypeControlId = Guid.Parse("13a68841-3e2c-419e-afa2-ae35aba5abb2");
                item.Key = Key16.Parse("7200");
                item.Description = "gid:{fadb9590-5967-4754-9b3a-2ad230883399}";
                {
                    var sizeMeas = item.CreateSizeSpecificMeasurementOrFormulaData();
                    sizeMeas.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                    sizeMeas.LengthInCm = 7d;
                    item.AddSizeSpecificMeasurementOrFormulaData(sizeMeas);
                }
                tableRef.AddOrSet(item);
                
                item = tableRef.CreateItem();
                item.ShapeTypeControlId = Guid.Parse("13a68841-3e2c-419e-afa2-ae35aba5abb2");
                item.Key = Key16.Parse("7300");
                item.Description = "gid:{374e6478-1e66-407f-be0b-ea52dbe3e332}";
                {
                    var sizeMeas = item.CreateSizeSpecificMeasurementOrFormulaData();
                    sizeMeas.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                    // 3.2 cm for key 7300, which dimensioning entry 7353 on fabric piece 53
                    // measures between grading points 3372 and 3374.
                    sizeMeas.LengthInCm = 3.2d;
                    item.AddSizeSpecificMeasurementOrFormulaData(sizeMeas);
                }
                tableRef.AddOrSet(item);
                
                item = tableRef.CreateItem();
                item.ShapeTypeControlId = Guid.Parse("13a68841-3e2c-419e-afa2-ae35aba5abb2");
                item.Key = Key16.Parse("7400");
                item.Description = "gid:{ab05b22a-d71d-4a80-b00d-3ee6076617fe}";
                {
                    var sizeMeas = item.CreateSizeSpecificMeasurementOrFormulaData();
                    sizeMeas.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                    sizeMeas.LengthInCm = 6d;
                    item.AddSizeSpecificMeasurementOrFormulaData(sizeMeas);
                }
                tableRef.AddOrSet(item);
                
                item = tableRef.CreateItem();
                item.ShapeTypeControlId = Guid.Parse("13a68841-3e2c-419e-afa2-ae35aba5abb2");
                item.Key = Key16.Parse("7500");
                item.Description = "gid:{abae6647-0e1e-425c-a0ea-bed7a5f90d12}";
                {
                    var sizeMeas = item.CreateSizeSpecificMeasurementOrFormulaData();
                    sizeMeas.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                    sizeMeas.LengthInCm = 1d;
                    item.AddSizeSpecificMeasurementOrFormulaData(sizeMeas);
                }
                tableRef.AddOrSet(item);
                
                item = tableRef.CreateItem();
                item.ShapeTypeControlId = Guid.Parse("13a68841-3e2c-419e-afa2-ae35aba5abb2");
                item.Key = Key16.Parse("7600");
                item.Description = "gid:{76384f82-6c92-4637-b5b4-fa6aae134957}";
                {
                    var sizeMeas = item.CreateSizeSpecificMeasurementOrFormulaData();
                    sizeMeas.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                    // 0.8 cm is the smallest non-zero length in this table; the double literal
                    // keeps the fraction.
                    sizeMeas.LengthInCm = 0.8d;
                    item.AddSizeSpecificMeasurementOrFormulaData(sizeMeas);
                }
                tableRef.AddOrSet(item);
                
                item = tableRef.CreateItem();
                item.ShapeTypeControlId = Guid.Parse("13a68841-3e2c-419e-afa2-ae35aba5abb2");
                item.Key = Key16.Parse("7700");
                item.Description = "gid:{6132420e-8f5e-4998-bcb0-2251d53c70c6}";
                {
                    var sizeMeas = item.CreateSizeSpecificMeasurementOrFormulaData();
                    sizeMeas.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                    sizeMeas.LengthInCm = 13d;
                    item.AddSizeSpecificMeasurementOrFormulaData(sizeMeas);
                }
                tableRef.AddOrSet(item);
                
                item = tableRef.CreateItem();
                item.ShapeTypeControlId = Guid.Parse("13a68841-3e2c-419e-afa2-ae35aba5abb2");
                item.Key = Key16.Parse("7800");
                item.Description = "gid:{6ede75f2-aacc-4abf-898e-e0b7e16acaed}";
                {
                    var sizeMeas = item.CreateSizeSpecificMeasurementOrFormulaData();
                    sizeMeas.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                    sizeMeas.LengthInCm = 3d;
                    item.AddSizeSpecificMeasurementOrFormulaData(sizeMeas);
                }
                tableRef.AddOrSet(item);
                
                item = tableRef.CreateItem();
                item.ShapeTypeControlId = Guid.Parse("13a68841-3e2c-419e-afa2-ae35aba5abb2");
                // Key 8900 breaks the step of 100 that the keys before it follow (7800 jumps to
                // 8900); it still appears in the MeasurementSequence list, as the last of the
                // measurement keys.
                item.Key = Key16.Parse("8900");
                item.Description = "gid:{559492da-1524-4aa3-ad09-174b655d7702}";
                {
                    var sizeMeas = item.CreateSizeSpecificMeasurementOrFormulaData();
                    sizeMeas.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                    sizeMeas.LengthInCm = 3.5d;
                    item.AddSizeSpecificMeasurementOrFormulaData(sizeMeas);
                }
                tableRef.AddOrSet(item);
            }
            
            // Fill the formula table with data by setting gid/key pairs.
            {
                // Formula entries are built like measurements but also carry an expression string
                // and the list of keys it reads. Every formula here stores -1 as its length for
                // the size, while measurements store their centimetres, so no evaluated formula
                // result is written into this table by this method.
                var tableRef = shapeData.Grading.TableFormula;

                ITableItemRefFormula item;

                item = tableRef.CreateItem();
                // Bracketed [M....] terms name measurement keys. With this file's lengths and
                // usual precedence: 62 - 42 - 3 / 2 = 20 - 1.5 = 18.5.
                item.FormulaExpression = "[M5200]-[M6000]-[M7000]/2";
                // One reference per bracketed M or F term, in the order they appear in the
                // expression. In this file the first argument is true for every M term and false
                // for every F term, so the flag and the prefix in the expression are changed
                // together.
                item.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[]
                {
                    new UsedMeasurementOrFormulaReference(true, new Key16(5200)),
                    new UsedMeasurementOrFormulaReference(true, new Key16(6000)),
                    new UsedMeasurementOrFormulaReference(true, new Key16(7000))
                };
                item.ShapeTypeControlId = Guid.Parse("13a68841-3e2c-419e-afa2-ae35aba5abb2");
                item.Key = Key16.Parse("15000");
                item.Description = "gid:{a0ea11c3-1eea-4dc6-ba68-255d4ef59d9d}";
                {
                    var sizeMeas = item.CreateSizeSpecificMeasurementOrFormulaData();
                    sizeMeas.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                    // -1 is written for every formula entry in this block; unlike a measurement,
                    // no centimetre value is supplied.
                    sizeMeas.LengthInCm = -1d;
                    item.AddSizeSpecificMeasurementOrFormulaData(sizeMeas);
                }
                tableRef.AddOrSet(item);
                
                item = tableRef.CreateItem();
                // Parentheses force the subtraction first: (50 - 40) / 2 * 1.35 = 5 * 1.35 = 6.75.
                item.FormulaExpression = "([M5000]-[M5100])/2*1.35";
                // The closing brace sits on the last reference line, but this is still a
                // two-element array, 5000 then 5100.
                item.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[]
                {
                    new UsedMeasurementOrFormulaReference(true, new Key16(5000)),
                    new UsedMeasurementOrFormulaReference(true, new Key16(5100))};
                item.ShapeTypeControlId = Guid.Parse("13a68841-3e2c-419e-afa2-ae35aba5abb2");
                item.Key = Key16.Parse("15200");
                item.Description = "gid:{b3d43a98-f3db-4af9-a031-343afc51aa9f}";
                {
                    var sizeMeas = item.CreateSizeSpecificMeasurementOrFormulaData();
                    sizeMeas.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                    sizeMeas.LengthInCm = -1d;
                    item.AddSizeSpecificMeasurementOrFormulaData(sizeMeas);
                }
                tableRef.AddOrSet(item);
                
                item = tableRef.CreateItem();
                // With 6500 at 10 cm: 10 * 2 * 1.25 = 25. Dimensioning entry 15453 uses this
                // formula through FormulaKey 15400.
                item.FormulaExpression = "[M6500]*2*1.25";
                item.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[]
                {
                    new UsedMeasurementOrFormulaReference(true, new Key16(6500))
                };
                item.ShapeTypeControlId = Guid.Parse("13a68841-3e2c-419e-afa2-ae35aba5abb2");
                item.Key = Key16.Parse("15400");
                item.Description = "gid:{70dde7c6-37a6-4a2c-b3e8-b147fc0bdc19}";
                {
                    var sizeMeas = item.CreateSizeSpecificMeasurementOrFormulaData();
                    sizeMeas.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                    sizeMeas.LengthInCm = -1d;
                    item.AddSizeSpecificMeasurementOrFormulaData(sizeMeas);
                }
                tableRef.AddOrSet(item);
                
                item = tableRef.CreateItem();
                // With 6700 at 17 cm: 17 * 2 * 1.05 = 35.7. Dimensioning entry 15553 uses this
                // formula through FormulaKey 15500.
                item.FormulaExpression = "[M6700]*2*1.05";
                item.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[]
                {
                    new UsedMeasurementOrFormulaReference(true, new Key16(6700))
                };
                item.ShapeTypeControlId = Guid.Parse("13a68841-3e2c-419e-afa2-ae35aba5abb2");
                item.Key = Key16.Parse("15500");
                item.Description = "gid:{535a6e6c-0f3c-4565-b551-7a3c131ae7b8}";
                {
                    var sizeMeas = item.CreateSizeSpecificMeasurementOrFormulaData();
                    sizeMeas.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                    sizeMeas.LengthInCm = -1d;
                    item.AddSizeSpecificMeasurementOrFormulaData(sizeMeas);
                }
                tableRef.AddOrSet(item);
                
                item = tableRef.CreateItem();
                // Reads two formulas, not measurements, and both are added later in this block
                // (16800 and 16900); a reference is only a key, so it can name an entry inserted
                // after it. With 16800 = 9.6, division inside the parentheses comes first, so this
                // is (F16900 - 4.8) * 0.95.
                item.FormulaExpression = "([F16900]-[F16800]/2)*0.95";
                item.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[]
                {
                    new UsedMeasurementOrFormulaReference(false, new Key16(16900)),
                    new UsedMeasurementOrFormulaReference(false, new Key16(16800))
                };
                item.ShapeTypeControlId = Guid.Parse("13a68841-3e2c-419e-afa2-ae35aba5abb2");
                // Key 15800 is also the formula behind dimensioning entry 15853.
                item.Key = Key16.Parse("15800");
                item.Description = "gid:{318144ab-6636-45b3-a433-489c9aded945}";
                {
                    var sizeMeas = item.CreateSizeSpecificMeasurementOrFormulaData();
                    sizeMeas.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                    sizeMeas.LengthInCm = -1d;
                    item.AddSizeSpecificMeasurementOrFormulaData(sizeMeas);
                }
                tableRef.AddOrSet(item);

                item = tableRef.CreateItem();
                // With 5600 at 16 cm: 16 * 0.75 = 12.
                item.FormulaExpression = "[M5600] * 0.75";
                item.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[]
                {
                    new UsedMeasurementOrFormulaReference(true, new Key16(5600))
                };
                item.ShapeTypeControlId = Guid.Parse("13a68841-3e2c-419e-afa2-ae35aba5abb2");
                item.Key = Key16.Parse("16100");
                item.Description = "gid:{00867eb3-3377-47ef-a72b-f7c2b06f8f62}";
                {
                    var sizeMeas = item.CreateSizeSpecificMeasurementOrFormulaData();
                    sizeMeas.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                    sizeMeas.LengthInCm = -1d;
                    item.AddSizeSpecificMeasurementOrFormulaData(sizeMeas);
                }
                tableRef.AddOrSet(item);
                
                item = tableRef.CreateItem();
                // Same measurement as 16100 with a smaller factor: 16 * 0.35 = 5.6.
                item.FormulaExpression = "[M5600]*0.35";
                item.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[]
                {
                    new UsedMeasurementOrFormulaReference(true, new Key16(5600))
                };
                item.ShapeTypeControlId = Guid.Parse("13a68841-3e2c-419e-afa2-ae35aba5abb2");
                item.Key = Key16.Parse("16400");
                item.Description = "gid:{29ca4c37-765e-4197-aca0-1247fca1246d}";
                {
                    var sizeMeas = item.CreateSizeSpecificMeasurementOrFormulaData();
                    sizeMeas.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                    sizeMeas.LengthInCm = -1d;
                    item.AddSizeSpecificMeasurementOrFormulaData(sizeMeas);
                }
                tableRef.AddOrSet(item);

                item = tableRef.CreateItem();
                // A single M term, so the reference array below holds one entry with the flag
                // true, like the other one-measurement formulas here.
                item.FormulaExpression = "[M6600]*0.97";
                item.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[]
                {
                    new UsedMeasurementOrFormulaReference(true, new Key16(6600))
                };
                item.ShapeTypeControlId = Guid.Parse("13a68841-3e2c-419e-afa2-ae35aba5abb2");
                item.Key = Key16.Parse("16700");
                item.Description = "gid:{1e4b9d92-eee3-4494-b328-964a0d0db41c}";
                {
                    var sizeMeas = item.CreateSizeSpecificMeasurementOrFormulaData();
                    sizeMeas.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                    sizeMeas.LengthInCm = -1d;
                    item.AddSizeSpecificMeasurementOrFormulaData(sizeMeas);
                }
                tableRef.AddOrSet(item);

                item = tableRef.CreateItem();
                // (40 - 16) / 2 / 1.25 = 24 / 2 / 1.25 = 9.6. This result is reused by formulas
                // 15800, 17000 and 17100 and by the horizontal dimensioning entry 16853.
                item.FormulaExpression = "([M5100]-[M5600])/2/1.25";
                item.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[]
                {
                    new UsedMeasurementOrFormulaReference(true, new Key16(5100)),
                    new UsedMeasurementOrFormulaReference(true, new Key16(5600))
                };
                item.ShapeTypeControlId = Guid.Parse("13a68841-3e2c-419e-afa2-ae35aba5abb2");
                item.Key = Key16.Parse("16800");
                item.Description = "gid:{495cdac0-b3bc-4819-9240-3d7d25cc543e}";
                {
                    var sizeMeas = item.CreateSizeSpecificMeasurementOrFormulaData();
                    sizeMeas.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                    sizeMeas.LengthInCm = -1d;
                    item.AddSizeSpecificMeasurementOrFormulaData(sizeMeas);
                }
                tableRef.AddOrSet(item);
                
                item = tableRef.CreateItem();
                // The [P1.0] term has neither an M nor an F prefix and gets no entry in the
                // reference array below, which lists only 5300. With 5300 at 21 cm the result is
                // 21 minus whatever [P1.0] evaluates to.
                item.FormulaExpression = "[M5300] - [P1.0]";
                item.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[]
                {
                    new UsedMeasurementOrFormulaReference(true, new Key16(5300))
                };
                item.ShapeTypeControlId = Guid.Parse("13a68841-3e2c-419e-afa2-ae35aba5abb2");
                item.Key = Key16.Parse("16900");
                item.Description = "gid:{fdfe398b-29fb-49d3-81b7-fbcf5de3f627}";
                {
                    var sizeMeas = item.CreateSizeSpecificMeasurementOrFormulaData();
                    sizeMeas.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                    sizeMeas.LengthInCm = -1d;
                    item.AddSizeSpecificMeasurementOrFormulaData(sizeMeas);
                }
                tableRef.AddOrSet(item);

                item = tableRef.CreateItem();
                // Built on two other formulas: with 17100 = F16900 - 4.8 and 16800 = 9.6, this
                // gives F16900 - 4.8 + 9.6 = F16900 + 4.8.
                item.FormulaExpression = "[F17100]+[F16800]";
                item.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[]
                {
                    new UsedMeasurementOrFormulaReference(false, new Key16(17100)),
                    new UsedMeasurementOrFormulaReference(false, new Key16(16800))
                };
                item.ShapeTypeControlId = Guid.Parse("13a68841-3e2c-419e-afa2-ae35aba5abb2");
                item.Key = Key16.Parse("17000");
                item.Description = "gid:{6e41e6cb-b9c9-4e5d-a332-8947bc26fe6e}";
                {
                    var sizeMeas = item.CreateSizeSpecificMeasurementOrFormulaData();
                    sizeMeas.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                    sizeMeas.LengthInCm = -1d;
                    item.AddSizeSpecificMeasurementOrFormulaData(sizeMeas);
                }
                tableRef.AddOrSet(item);

                item = tableRef.CreateItem();
                // The same expression as the inner part of 15800 without the 0.95 factor. The
                // parentheses around [F16800]/2 only make explicit what precedence already does,
                // so with 16800 = 9.6 the result is F16900 - 4.8.
                item.FormulaExpression = "[F16900]-([F16800]/2)";
                item.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[]
                {
                    new UsedMeasurementOrFormulaReference(false, new Key16(16900)),
                    new UsedMeasurementOrFormulaReference(false, new Key16(16800))
                };
                item.ShapeTypeControlId = Guid.Parse("13a68841-3e2c-419e-afa2-ae35aba5abb2");
                item.Key = Key16.Parse("17100");
                item.Description = "gid:{d4315d21-95c4-4bf4-b259-d33683a7960e}";
                {
                    var sizeMeas = item.CreateSizeSpecificMeasurementOrFormulaData();
                    sizeMeas.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                    sizeMeas.LengthInCm = -1d;
                    item.AddSizeSpecificMeasurementOrFormulaData(sizeMeas);
                }
                tableRef.AddOrSet(item);
            }

            // Fill the dimensioning table with data by setting gid/key pairs.
            {
                // Each dimensioning entry ties one measurement (MeasurementKey) or one formula
                // (FormulaKey) to a fabric piece and to one or more concrete segments between two
                // grading points, each with a Factor and an Offset. In this file the entry key is
                // the measured key plus the fabric-piece key, and the grading-point keys carry the
                // piece in their first digit: 13xx for 51, 23xx for 52, 33xx for 53.
                var tableRef = shapeData.Grading.TableDimensioning;

                ITableItemRefDimensioning item;

                item = tableRef.CreateItem();
                item.FabricPieceKey = Key16.Parse("51");
                item.ShapeTypeControlId = Guid.Parse("13a68841-3e2c-419e-afa2-ae35aba5abb2");
                // 6351 = 6300 + 51. The entry for the same measurement on piece 52 below uses
                // 6352.
                item.Key = Key16.Parse("6351");
                item.MeasurementKey = Key16.Parse("6300");
                {
                    // Dimensioning size data carries only the size id here; unlike measurements,
                    // no length is given per size.
                    var dim = item.CreateSizeSpecificDimensioningData();
                    dim.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                    item.AddSizeSpecificDimensioningData(dim);
                }
                {
                    // One segment from grading point 1302 to 1304 with Factor 1 and Offset 4. 1302
                    // is the mirror partner of 1301 and 1304 that of 1303 in the grading point
                    // table below.
                    var dim = item.CreateConcreteDimensioningData();
                    dim.StartGradingPointKey = Key16.Parse("1302");
                    dim.EndGradingPointKey = Key16.Parse("1304");
                    dim.Factor = 1d;
                    dim.Offset = 4d;
                    item.AddConcreteDimensioningData(dim);
                }
                tableRef.AddOrSet(item);

                item = tableRef.CreateItem();
                item.FabricPieceKey = Key16.Parse("52");
                item.ShapeTypeControlId = Guid.Parse("13a68841-3e2c-419e-afa2-ae35aba5abb2");
                item.Key = Key16.Parse("6352");
                item.MeasurementKey = Key16.Parse("6300");
                {
                    var dim = item.CreateSizeSpecificDimensioningData();
                    dim.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                    item.AddSizeSpecificDimensioningData(dim);
                }
                {
                    var dim = item.CreateConcreteDimensioningData();
                    // The same segment as on piece 51, moved to the 23xx grading points of piece
                    // 52.
                    dim.StartGradingPointKey = Key16.Parse("2302");
                    dim.EndGradingPointKey = Key16.Parse("2304");
                    dim.Factor = 1d;
                    dim.Offset = 4d;
                    item.AddConcreteDimensioningData(dim);
                }
                tableRef.AddOrSet(item);

                item = tableRef.CreateItem();
                item.FabricPieceKey = Key16.Parse("51");
                item.ShapeTypeControlId = Guid.Parse("13a68841-3e2c-419e-afa2-ae35aba5abb2");
                // 5251 = 5200 + 51, measuring key 5200 (62 cm) on piece 51.
                item.Key = Key16.Parse("5251");
                item.MeasurementKey = Key16.Parse("5200");
                {
                    var dim = item.CreateSizeSpecificDimensioningData();
                    dim.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                    item.AddSizeSpecificDimensioningData(dim);
                }
                {
                    // Two segments are attached to this entry with AddConcreteDimensioningData, in
                    // this order: 1301 to 1351 with Offset -8, then 1361 back to 1301 with Offset
                    // 0.
                    var dim = item.CreateConcreteDimensioningData();
                    dim.StartGradingPointKey = Key16.Parse("1301");
                    dim.EndGradingPointKey = Key16.Parse("1351");
                    dim.Factor = 1d;
                    dim.Offset = -8d;
                    item.AddConcreteDimensioningData(dim);
                }
                {
                    var dim = item.CreateConcreteDimensioningData();
                    dim.StartGradingPointKey = Key16.Parse("1361");
                    dim.EndGradingPointKey = Key16.Parse("1301");
                    dim.Factor = 1d;
                    dim.Offset = 0d;
                    item.AddConcreteDimensioningData(dim);
                }
                tableRef.AddOrSet(item);

                item = tableRef.CreateItem();
                item.FabricPieceKey = Key16.Parse("52");
                item.ShapeTypeControlId = Guid.Parse("13a68841-3e2c-419e-afa2-ae35aba5abb2");
                // The piece 52 counterpart of 5251: 5252 = 5200 + 52, first segment 2301 to 2351
                // with the same -8 offset, second segment from 2353 back to 2301.
                item.Key = Key16.Parse("5252");
                item.MeasurementKey = Key16.Parse("5200");
                {
                    var dim = item.CreateSizeSpecificDimensioningData();
                    dim.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                    item.AddSizeSpecificDimensioningData(dim);
                }
                {
                    var dim = item.CreateConcreteDimensioningData();
                    dim.StartGradingPointKey = Key16.Parse("2301");
                    dim.EndGradingPointKey = Key16.Parse("2351");
                    dim.Factor = 1d;
                    dim.Offset = -8d;
                    item.AddConcreteDimensioningData(dim);
                }
                {
                    var dim = item.CreateConcreteDimensioningData();
                    dim.StartGradingPointKey = Key16.Parse("2353");
                    dim.EndGradingPointKey = Key16.Parse("2301");
                    dim.Factor = 1d;
                    dim.Offset = 0d;
                    item.AddConcreteDimensioningData(dim);
                }
                tableRef.AddOrSet(item);

                item = tableRef.CreateItem();
                item.FabricPieceKey = Key16.Parse("53");
                item.ShapeTypeControlId = Guid.Parse("13a68841-3e2c-419e-afa2-ae35aba5abb2");
                // 6453 = 6400 + 53, measured from 3302 to 3304 with Offset 4, the same offset as
                // the 6300 entries on pieces 51 and 52.
                item.Key = Key16.Parse("6453");
                item.MeasurementKey = Key16.Parse("6400");
                {
                    var dim = item.CreateSizeSpecificDimensioningData();
                    dim.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                    item.AddSizeSpecificDimensioningData(dim);
                }
                {
                    var dim = item.CreateConcreteDimensioningData();
                    dim.StartGradingPointKey = Key16.Parse("3302");
                    dim.EndGradingPointKey = Key16.Parse("3304");
                    dim.Factor = 1d;
                    dim.Offset = 4d;
                    item.AddConcreteDimensioningData(dim);
                }
                tableRef.AddOrSet(item);

                item = tableRef.CreateItem();
                // IsHorizontal is set only on the formula entries 15453, 15553 and 16853; every
                // other dimensioning entry, including formula entry 15853, leaves it unset.
                item.IsHorizontal = true;
                item.FabricPieceKey = Key16.Parse("53");
                item.ShapeTypeControlId = Guid.Parse("13a68841-3e2c-419e-afa2-ae35aba5abb2");
                item.Key = Key16.Parse("15453");
                // FormulaKey takes the place of MeasurementKey, so this entry dimensions formula
                // 15400 (25 with this file's values) instead of a measurement. Its own key follows
                // the same sum: 15400 + 53 = 15453.
                item.FormulaKey = Key16.Parse("15400");
                {
                    var dim = item.CreateSizeSpecificDimensioningData();
                    dim.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                    item.AddSizeSpecificDimensioningData(dim);
                }
                {
                    // Two segments, 3301 to 3302 with Offset -4 and 3303 to 3304 with Offset 0;
                    // each runs between a grading point and its mirror partner from the grading
                    // point table.
                    var dim = item.CreateConcreteDimensioningData();
                    dim.StartGradingPointKey = Key16.Parse("3301");
                    dim.EndGradingPointKey = Key16.Parse("3302");
                    dim.Factor = 1d;
                    dim.Offset = -4d;
                    item.AddConcreteDimensioningData(dim);
                }
                {
                    var dim = item.CreateConcreteDimensioningData();
                    dim.StartGradingPointKey = Key16.Parse("3303");
                    dim.EndGradingPointKey = Key16.Parse("3304");
                    dim.Factor = 1d;
                    dim.Offset = 0d;
                    item.AddConcreteDimensioningData(dim);
                }
                tableRef.AddOrSet(item);

                item = tableRef.CreateItem();
                item.FabricPieceKey = Key16.Parse("53");
                item.ShapeTypeControlId = Guid.Parse("13a68841-3e2c-419e-afa2-ae35aba5abb2");
                item.Key = Key16.Parse("7353");
                // 7353 = 7300 + 53, measured between 3372 and 3374, the right-hand points of the
                // mirrored pairs 3371/3372 and 3373/3374.
                item.MeasurementKey = Key16.Parse("7300");
                {
                    var dim = item.CreateSizeSpecificDimensioningData();
                    dim.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                    item.AddSizeSpecificDimensioningData(dim);
                }
                {
                    var dim = item.CreateConcreteDimensioningData();
                    dim.StartGradingPointKey = Key16.Parse("3372");
                    dim.EndGradingPointKey = Key16.Parse("3374");
                    dim.Factor = 1d;
                    dim.Offset = 4d;
                    item.AddConcreteDimensioningData(dim);
                }
                tableRef.AddOrSet(item);

                item = tableRef.CreateItem();
                item.IsHorizontal = true;
                item.FabricPieceKey = Key16.Parse("53");
                item.ShapeTypeControlId = Guid.Parse("13a68841-3e2c-419e-afa2-ae35aba5abb2");
                item.Key = Key16.Parse("15553");
                // Dimensions formula 15500 (35.7 with this file's values) with two zero-offset
                // segments, 3373 to 3374 and then 3371 to 3372, both across mirrored pairs.
                item.FormulaKey = Key16.Parse("15500");
                {
                    var dim = item.CreateSizeSpecificDimensioningData();
                    dim.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                    item.AddSizeSpecificDimensioningData(dim);
                }
                {
                    var dim = item.CreateConcreteDimensioningData();
                    dim.StartGradingPointKey = Key16.Parse("3373");
                    dim.EndGradingPointKey = Key16.Parse("3374");
                    dim.Factor = 1d;
                    dim.Offset = 0d;
                    item.AddConcreteDimensioningData(dim);
                }
                {
                    var dim = item.CreateConcreteDimensioningData();
                    dim.StartGradingPointKey = Key16.Parse("3371");
                    dim.EndGradingPointKey = Key16.Parse("3372");
                    dim.Factor = 1d;
                    dim.Offset = 0d;
                    item.AddConcreteDimensioningData(dim);
                }
                tableRef.AddOrSet(item);

                item = tableRef.CreateItem();
                item.IsHorizontal = true;
                item.FabricPieceKey = Key16.Parse("53");
                item.ShapeTypeControlId = Guid.Parse("13a68841-3e2c-419e-afa2-ae35aba5abb2");
                item.Key = Key16.Parse("16853");
                // Dimensions formula 16800 (9.6 with this file's values) across the mirrored pair
                // 3377/3378 with Offset 4.
                item.FormulaKey = Key16.Parse("16800");
                {
                    var dim = item.CreateSizeSpecificDimensioningData();
                    dim.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                    item.AddSizeSpecificDimensioningData(dim);
                }
                {
                    var dim = item.CreateConcreteDimensioningData();
                    dim.StartGradingPointKey = Key16.Parse("3377");
                    dim.EndGradingPointKey = Key16.Parse("3378");
                    dim.Factor = 1d;
                    dim.Offset = 4d;
                    item.AddConcreteDimensioningData(dim);
                }
                tableRef.AddOrSet(item);

                item = tableRef.CreateItem();
                item.FabricPieceKey = Key16.Parse("53");
                item.ShapeTypeControlId = Guid.Parse("13a68841-3e2c-419e-afa2-ae35aba5abb2");
                item.Key = Key16.Parse("15853");
                // Dimensions formula 15800 from 3373 to 3377 with no offset; unlike the three
                // formula entries above, it is not marked horizontal.
                item.FormulaKey = Key16.Parse("15800");
                {
                    var dim = item.CreateSizeSpecificDimensioningData();
                    dim.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                    item.AddSizeSpecificDimensioningData(dim);
                }
                {
                    var dim = item.CreateConcreteDimensioningData();
                    dim.StartGradingPointKey = Key16.Parse("3373");
                    dim.EndGradingPointKey = Key16.Parse("3377");
                    dim.Factor = 1d;
                    dim.Offset = 0d;
                    item.AddConcreteDimensioningData(dim);
                }
                tableRef.AddOrSet(item);
            }

            // Fill the grading point table with data by setting gid/key pairs.
            {
                // Grading points come in two kinds here: three anchors with an absolute origin
                // (65484, 65483, 65482, one each for pieces 51, 52 and 53) and pairs of points
                // that name each other through a mirror dependency on the vertical axis. Each
                // item's Key is assigned just before AddOrSet, after its dependencies are
                // attached.
                var tableRef = shapeData.Grading.TableGradingPoint;

                ITableItemRefGradingPoint item;

                item = tableRef.CreateItem();
                item.FabricPieceKey = Key16.Parse("51");
                item.ShapeTypeControlId = Guid.Parse("13a68841-3e2c-419e-afa2-ae35aba5abb2");
                // Only these three anchor entries set OriginKind.Absolute; the mirrored points
                // below leave OriginKind unset.
                item.OriginKind = OriginKind.Absolute;
                {
                    // CreateDependency builds a dependency of the given kind and AddDependency
                    // attaches it. This anchor depends by position on 1301, and 1301 in turn names
                    // this anchor in its own position dependency further down.
                    var gp = item.CreateDependency(GradingPointDependendyKind.Position);
                    gp.KindPositionGradingPoint = Key16.Parse("1301");
                    item.AddDependency(gp);
                }

                // 65484 is also the grading point of shape mark 1 on the shape for fabric piece
                // 51.
                item.Key = Key16.Parse("65484");
                tableRef.AddOrSet(item);
                
                item = tableRef.CreateItem();
                item.FabricPieceKey = Key16.Parse("52");
                item.ShapeTypeControlId = Guid.Parse("13a68841-3e2c-419e-afa2-ae35aba5abb2");
                item.OriginKind = OriginKind.Absolute;
                {
                    var gp = item.CreateDependency(GradingPointDependendyKind.Position);
                    // Anchor for piece 52, tied to 2301; shape mark 1 of the piece 52 shape uses
                    // this key, 65483.
                    gp.KindPositionGradingPoint = Key16.Parse("2301");
                    item.AddDependency(gp);
                }
                item.Key = Key16.Parse("65483");
                tableRef.AddOrSet(item);
                
                item = tableRef.CreateItem();
                item.FabricPieceKey = Key16.Parse("53");
                item.ShapeTypeControlId = Guid.Parse("13a68841-3e2c-419e-afa2-ae35aba5abb2");
                item.OriginKind = OriginKind.Absolute;
                {
                    var gp = item.CreateDependency(GradingPointDependendyKind.Position);
                    // Anchor for piece 53, tied to 3301; shape mark 1 of the piece 53 shape uses
                    // this key, 65482.
                    gp.KindPositionGradingPoint = Key16.Parse("3301");
                    item.AddDependency(gp);
                }

                item.Key = Key16.Parse("65482");
                tableRef.AddOrSet(item);
                
                item = tableRef.CreateItem();
                item.FabricPieceKey = Key16.Parse("51");
                {
                    // 1301 is mirrored with 1302 on the vertical axis and, through the second
                    // dependency below, positioned by anchor 65484. 1301, 2301 and 3301 are the
                    // only points in this table with both a mirror and a position dependency.
                    var gp = item.CreateDependency(GradingPointDependendyKind.Mirror);
                    gp.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                    gp.KindMirrorGradingPointMirrored = Key16.Parse("1302");
                    item.AddDependency(gp);
                }

                item.ShapeTypeControlId = Guid.Parse("13a68841-3e2c-419e-afa2-ae35aba5abb2");
                {
                    var gp = item.CreateDependency(GradingPointDependendyKind.Position);
                    gp.KindPositionGradingPoint = Key16.Parse("65484");
                    item.AddDependency(gp);
                }

                item.Key = Key16.Parse("1301");
                tableRef.AddOrSet(item);
                
                item = tableRef.CreateItem();
                item.FabricPieceKey = Key16.Parse("51");
                {
                    var gp = item.CreateDependency(GradingPointDependendyKind.Mirror);
                    gp.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                    gp.KindMirrorGradingPointMirrored = Key16.Parse("1301");
                    item.AddDependency(gp);
                }

                item.ShapeTypeControlId = Guid.Parse("13a68841-3e2c-419e-afa2-ae35aba5abb2");
                item.Key = Key16.Parse("1302");
                tableRef.AddOrSet(item);
                
                item = tableRef.CreateItem();
                item.FabricPieceKey = Key16.Parse("52");
                {
                    var gp = item.CreateDependency(GradingPointDependendyKind.Mirror);
                    gp.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                    gp.KindMirrorGradingPointMirrored = Key16.Parse("2302");
                    item.AddDependency(gp);
                }

                item.ShapeTypeControlId = Guid.Parse("13a68841-3e2c-419e-afa2-ae35aba5abb2");
                {
                    var gp = item.CreateDependency(GradingPointDependendyKind.Position);
                    gp.KindPositionGradingPoint = Key16.Parse("65483");
                    item.AddDependency(gp);
                }

                // Same pattern as 1301 for piece 52: mirrored with 2302 and positioned by anchor
                // 65483.
                item.Key = Key16.Parse("2301");
                tableRef.AddOrSet(item);
                
                item = tableRef.CreateItem();
                item.FabricPieceKey = Key16.Parse("52");
                {
                    var gp = item.CreateDependency(GradingPointDependendyKind.Mirror);
                    gp.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                    gp.KindMirrorGradingPointMirrored = Key16.Parse("2301");
                    item.AddDependency(gp);
                }

                item.ShapeTypeControlId = Guid.Parse("13a68841-3e2c-419e-afa2-ae35aba5abb2");
                item.Key = Key16.Parse("2302");
                tableRef.AddOrSet(item);
                
                item = tableRef.CreateItem();
                item.FabricPieceKey = Key16.Parse("53");
                {
                    var gp = item.CreateDependency(GradingPointDependendyKind.Mirror);
                    gp.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                    gp.KindMirrorGradingPointMirrored = Key16.Parse("3302");
                    item.AddDependency(gp);
                }

                item.ShapeTypeControlId = Guid.Parse("13a68841-3e2c-419e-afa2-ae35aba5abb2");
                {
                    var gp = item.CreateDependency(GradingPointDependendyKind.Position);
                    gp.KindPositionGradingPoint = Key16.Parse("65482");
                    item.AddDependency(gp);
                }
                // Same pattern for piece 53: mirrored with 3302 and positioned by anchor 65482.
                item.Key = Key16.Parse("3301");
                tableRef.AddOrSet(item);

                item = tableRef.CreateItem();
                item.FabricPieceKey = Key16.Parse("53");
                {
                    var gp = item.CreateDependency(GradingPointDependendyKind.Mirror);
                    gp.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                    gp.KindMirrorGradingPointMirrored = Key16.Parse("3301");
                    item.AddDependency(gp);
                }

                item.ShapeTypeControlId = Guid.Parse("13a68841-3e2c-419e-afa2-ae35aba5abb2");
                item.Key = Key16.Parse("3302");
                tableRef.AddOrSet(item);
                
                item = tableRef.CreateItem();
                item.FabricPieceKey = Key16.Parse("51");
                {
                    var gp = item.CreateDependency(GradingPointDependendyKind.Mirror);
                    gp.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                    gp.KindMirrorGradingPointMirrored = Key16.Parse("1304");
                    item.AddDependency(gp);
                }

                item.ShapeTypeControlId = Guid.Parse("13a68841-3e2c-419e-afa2-ae35aba5abb2");
                item.Key = Key16.Parse("1303");
                tableRef.AddOrSet(item);
                
                item = tableRef.CreateItem();
                item.FabricPieceKey = Key16.Parse("51");
                {
                    var gp = item.CreateDependency(GradingPointDependendyKind.Mirror);
                    gp.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                    gp.KindMirrorGradingPointMirrored = Key16.Parse("1303");
                    item.AddDependency(gp);
                }

                item.ShapeTypeControlId = Guid.Parse("13a68841-3e2c-419e-afa2-ae35aba5abb2");
                item.Key = Key16.Parse("1304");
                tableRef.AddOrSet(item);
                
                item = tableRef.CreateItem();
                item.FabricPieceKey = Key16.Parse("52");
                {
                    var gp = item.CreateDependency(GradingPointDependendyKind.Mirror);
                    gp.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                    gp.KindMirrorGradingPointMirrored = Key16.Parse("2304");
                    item.AddDependency(gp);
                }

                item.ShapeTypeControlId = Guid.Parse("13a68841-3e2c-419e-afa2-ae35aba5abb2");
                item.Key = Key16.Parse("2303");
                tableRef.AddOrSet(item);
                
                item = tableRef.CreateItem();
                item.FabricPieceKey = Key16.Parse("52");
                {
                    var gp = item.CreateDependency(GradingPointDependendyKind.Mirror);
                    gp.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                    gp.KindMirrorGradingPointMirrored = Key16.Parse("2303");
                    item.AddDependency(gp);
                }

                item.ShapeTypeControlId = Guid.Parse("13a68841-3e2c-419e-afa2-ae35aba5abb2");
                item.Key = Key16.Parse("2304");
                tableRef.AddOrSet(item);
                
                item = tableRef.CreateItem();
                item.FabricPieceKey = Key16.Parse("53");
                {
                    var gp = item.CreateDependency(GradingPointDependendyKind.Mirror);
                    gp.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                    gp.KindMirrorGradingPointMirrored = Key16.Parse("3304");
                    item.AddDependency(gp);
                }

                item.ShapeTypeControlId = Guid.Parse("13a68841-3e2c-419e-afa2-ae35aba5abb2");
                item.Key = Key16.Parse("3303");
                tableRef.AddOrSet(item);
                
                item = tableRef.CreateItem();
                item.FabricPieceKey = Key16.Parse("53");
                {
                    var gp = item.CreateDependency(GradingPointDependendyKind.Mirror);
                    gp.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                    gp.KindMirrorGradingPointMirrored = Key16.Parse("3303");
                    item.AddDependency(gp);
                }

                item.ShapeTypeControlId = Guid.Parse("13a68841-3e2c-419e-afa2-ae35aba5abb2");
                item.Key = Key16.Parse("3304");
                tableRef.AddOrSet(item);
                
                item = tableRef.CreateItem();
                item.FabricPieceKey = Key16.Parse("53");
                {
                    var gp = item.CreateDependency(GradingPointDependendyKind.Mirror);
                    gp.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                    gp.KindMirrorGradingPointMirrored = Key16.Parse("3372");
                    item.AddDependency(gp);
                }

                item.ShapeTypeControlId = Guid.Parse("13a68841-3e2c-419e-afa2-ae35aba5abb2");
                item.Key = Key16.Parse("3371");
                tableRef.AddOrSet(item);

                item = tableRef.CreateItem();
                item.FabricPieceKey = Key16.Parse("53");
                {
                    var gp = item.CreateDependency(GradingPointDependendyKind.Mirror);
                    gp.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                    gp.KindMirrorGradingPointMirrored = Key16.Parse("3371");
                    item.AddDependency(gp);
                }
                item.ShapeTypeControlId = Guid.Parse("13a68841-3e2c-419e-afa2-ae35aba5abb2");
                item.Key = Key16.Parse("3372");
                tableRef.AddOrSet(item);

                item = tableRef.CreateItem();
                item.FabricPieceKey = Key16.Parse("53");
                {
                    var gp = item.CreateDependency(GradingPointDependendyKind.Mirror);
                    gp.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                    gp.KindMirrorGradingPointMirrored = Key16.Parse("3374");
                    item.AddDependency(gp);
                }

                item.ShapeTypeControlId = Guid.Parse("13a68841-3e2c-419e-afa2-ae35aba5abb2");
                item.Key = Key16.Parse("3373");
                tableRef.AddOrSet(item);

                item = tableRef.CreateItem();
                item.FabricPieceKey = Key16.Parse("53");
                {
                    var gp = item.CreateDependency(GradingPointDependendyKind.Mirror);
                    gp.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                    gp.KindMirrorGradingPointMirrored = Key16.Parse("3373");
                    item.AddDependency(gp);
                }

                item.ShapeTypeControlId = Guid.Parse("13a68841-3e2c-419e-afa2-ae35aba5abb2");
                item.Key = Key16.Parse("3374");
                tableRef.AddOrSet(item);

                item = tableRef.CreateItem();
                item.FabricPieceKey = Key16.Parse("53");
                {
                    var gp = item.CreateDependency(GradingPointDependendyKind.Mirror);
                    gp.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                    gp.KindMirrorGradingPointMirrored = Key16.Parse("3378");
                    item.AddDependency(gp);
                }

                item.ShapeTypeControlId = Guid.Parse("13a68841-3e2c-419e-afa2-ae35aba5abb2");
                item.Key = Key16.Parse("3377");
                tableRef.AddOrSet(item);

                item = tableRef.CreateItem();
                item.FabricPieceKey = Key16.Parse("53");
                {
                    var gp = item.CreateDependency(GradingPointDependendyKind.Mirror);
                    gp.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                    gp.KindMirrorGradingPointMirrored = Key16.Parse("3377");
                    item.AddDependency(gp);
                }

                item.ShapeTypeControlId = Guid.Parse("13a68841-3e2c-419e-afa2-ae35aba5abb2");
                item.Key = Key16.Parse("3378");
                tableRef.AddOrSet(item);

                item = tableRef.CreateItem();
                item.FabricPieceKey = Key16.Parse("53");
                {
                    var gp = item.CreateDependency(GradingPointDependendyKind.Mirror);
                    gp.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                    gp.KindMirrorGradingPointMirrored = Key16.Parse("3380");
                    item.AddDependency(gp);
                }

                item.ShapeTypeControlId = Guid.Parse("13a68841-3e2c-419e-afa2-ae35aba5abb2");
                item.Key = Key16.Parse("3379");
                tableRef.AddOrSet(item);

                item = tableRef.CreateItem();
                item.FabricPieceKey = Key16.Parse("53");
                {
                    var gp = item.CreateDependency(GradingPointDependendyKind.Mirror);
                    gp.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                    gp.KindMirrorGradingPointMirrored = Key16.Parse("3379");
                    item.AddDependency(gp);
                }

                item.ShapeTypeControlId = Guid.Parse("13a68841-3e2c-419e-afa2-ae35aba5abb2");
                item.Key = Key16.Parse("3380");
                tableRef.AddOrSet(item);
            }

            // Fill the fabric piece table with data by setting gid/key pairs.
            {
                // One entry per fabric-piece key, 51, 52 and 53; these are the keys that the
                // dimensioning entries, grading points and each shape's FabricPieceKey refer to.
                var tableRef = shapeData.Grading.TableFabricPiece;

                ITableItemRefFabricPiece item;

                item = tableRef.CreateItem();
                // Pieces 51 and 52 are Separate and only 53 is Attached. Piece 51 is placed
                // BodyLeft, while piece 52 never assigns PositionAtBody.
                item.ShapeKind = SingleShapeKind.Separate;
                item.PositionAtBody = SingleShapePositionAtBody.BodyLeft;
                item.ShapeTypeControlId = Guid.Parse("13a68841-3e2c-419e-afa2-ae35aba5abb2");
                // The vertical references 1321, 2321 and 3373 follow the first-digit numbering of
                // their piece's grading points.
                item.VerticalReferenceGradingPointKey = Key16.Parse("1321");
                item.Key = Key16.Parse("51");
                // Name, like the descriptions in the measurement and formula tables, is a
                // gid-prefixed identifier string.
                item.Name = "gid:{9706c5cf-df30-445c-94eb-b28e8d74ac46}";
                tableRef.AddOrSet(item);
                
                item = tableRef.CreateItem();
                item.ShapeKind = SingleShapeKind.Separate;
                item.ShapeTypeControlId = Guid.Parse("13a68841-3e2c-419e-afa2-ae35aba5abb2");
                item.VerticalReferenceGradingPointKey = Key16.Parse("2321");
                item.Key = Key16.Parse("52");
                item.Name = "gid:{c13a3604-f9a5-4d09-8995-0ac25f621eac}";
                tableRef.AddOrSet(item);
                
                item = tableRef.CreateItem();
                item.ShapeKind = SingleShapeKind.Attached;
                item.PositionAtBody = SingleShapePositionAtBody.BodyFront;
                item.ShapeTypeControlId = Guid.Parse("13a68841-3e2c-419e-afa2-ae35aba5abb2");
                item.VerticalReferenceGradingPointKey = Key16.Parse("3373");
                // CountOfPiecesToKnit is set to 2 only on piece 53; the other pieces keep the
                // value CreateItem gives them.
                item.CountOfPiecesToKnit = 2;
                item.Key = Key16.Parse("53");
                item.Name = "gid:{70b828a5-ff5a-4b7d-a907-692a517c87ab}";
                tableRef.AddOrSet(item);
            }

            // Fill the meta data with required data by calling function of interface
            if (shapeData.MetaData.GetCustomMetaData("MeasurementSequence") is not CustomMetaDataItem seqItem)
            {
                // Reached when no MeasurementSequence entry exists or the stored object is not a
                // CustomMetaDataItem. The new item starts with an empty List<Key16>, so the 40
                // keys below become the whole sequence.
                seqItem = new CustomMetaDataItem { Value = new List<Key16>() };
            }

            // as yields null when Value is not a List<Key16>, and AddRange on null throws
            // NullReferenceException, so an existing entry must hold exactly that list type. When
            // it does, seq is that same list, and the keys are appended after what it already
            // held; running this method twice on one collection appends the same 40 keys again,
            // because List.AddRange does not check for duplicates.
            var seq = seqItem.Value as List<Key16>;

            // Add all measurements and formulas to the sequence.
            seq.AddRange(new[]
            {
                new Key16(5000), new Key16(5100), new Key16(5200), new Key16(5300), new Key16(5400), new Key16(5500), new Key16(5600), new Key16(5700), new Key16(5800), new Key16(5900), 
                new Key16(6000), new Key16(6100), new Key16(6200), new Key16(6300), new Key16(6400), new Key16(6500), new Key16(6600), new Key16(6700),
                new Key16(7000), new Key16(7100), new Key16(7200), new Key16(7300), new Key16(7400), new Key16(7500), new Key16(7600), new Key16(7700), new Key16(7800), new Key16(8900), 
                new Key16(15000), new Key16(15200), new Key16(15400), new Key16(15500), new Key16(15800), new Key16(16100), new Key16(16400), new Key16(16700), new Key16(16800), new Key16(16900),
                new Key16(17000), new Key16(17100)
            });

            // The list is stored back under the same name wrapped in a fresh CustomMetaDataItem;
            // when seq came from an existing entry, it is the same list object that entry held,
            // now with the keys added.
            shapeData.MetaData.SetCustomMetaData("MeasurementSequence", new CustomMetaDataItem { Value = seq });

            // Create shape size's

            var defaultSize = shapeData.ShapeSizes.FirstOrDefault(size => size.Id == Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"));
            // The lookup above compares each existing size id with the same GUID the tables use;
            // only if none matches is a size created. An existing size with that id is used as it
            // is, so its name and IsBase value are left alone.
            if (defaultSize == null)
            {
                // CreateShapeSize gets the name "M"; the id is set afterwards so that it equals
                // SelectedShapeSizeId and the size id on every size-specific table entry.
                defaultSize = shapeData.CreateShapeSize("M");
                // The created size is flagged as base; it is the size passed to all three
                // CreateNewSingleShape calls below.
                defaultSize.IsBase = true;
                defaultSize.Id = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            }

            // Create the shapes

            // Body
            {
                // Every shape is created on defaultSize, so this section depends on the
                // find-or-create step above having run first.
                var shape = shapeData.CreateNewSingleShape(defaultSize);
                // CreateBaseShapeElement is called before BaseShapeElement is read a few lines
                // down; each shape repeats this order.
                shape.CreateBaseShapeElement();
                // SetDimension receives (150, 187) here, (150, 190) for the sleeve and (108, 192)
                // for the third shape.
                shape.SetDimension(150, 187);
                shape.ShapeInputType = ShapeInputType.Grading;//requirement for decendents
                // FabricPieceKey 51 ties this shape to the first fabric piece, whose 13xx grading
                // points its lines use.
                shape.FabricPieceKey = new Key16(51);

                var baseShapeElement = shape.BaseShapeElement;
                // Every base element in this method is NotMirrored, and each right side is listed
                // as its own line item with LineLocation.RightHalf.
                baseShapeElement.GeometryMirrorType = PatternData.MirrorKind.NotMirrored;

                // The base element lists its line keys in the order 30100, 30300, 30200, 30400,
                // which differs from the order the items are added to the line table below; the
                // keys are plain values, and the matching line items are only added afterwards.
                baseShapeElement.AddShapeLineKey(new Key16(30100));
                baseShapeElement.AddShapeLineKey(new Key16(30300));
                baseShapeElement.AddShapeLineKey(new Key16(30200));
                baseShapeElement.AddShapeLineKey(new Key16(30400));

                var shapeTable = shape.TableShapeLine;
                var item = shapeTable.CreateItem();
                item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                // 720 / 10 is C# integer division, giving 72 stitches; 240 / 10.0 below is
                // floating division, giving 24.0 cm. 72 stitches over 24 cm is 3 stitches per cm,
                // and the vertical lines' 15 stitches over 5 cm give the same 3.
                item.LineSteppingXInStitches = 720 / 10;
                item.LineSteppingYInStitches = 0;
                item.LineSizeXInStitches = 720 / 10;
                item.LineSizeYInStitches = 0;
                item.LineSizeXInCm = 240 / 10.0;
                item.LineSizeYInCm = 0;
                item.SteppingFactorHandKnitting = 0;
                item.IsDynamicLineFunction = true;
                item.GradingPointKey = new Key16(1301);
                item.Key = new Key16(30100);
                item.ItemColor = new DataColor("#ffe9ae5f");
                shapeTable.AddOrSet(item);


                item = shapeTable.CreateItem();
                item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                // Each right-half line repeats its left partner's sizes and adds
                // LineLocation.RightHalf; the keys differ by 100 (30100 and 30200, 30300 and
                // 30400).
                item.LineLocationForMainLine = LineLocation.RightHalf;
                item.LineSteppingXInStitches = 720 / 10;
                item.LineSteppingYInStitches = 0;
                item.LineSizeXInStitches = 720 / 10;
                item.LineSizeYInStitches = 0;
                item.LineSizeXInCm = 240 / 10.0;
                item.LineSizeYInCm = 0;
                item.SteppingFactorHandKnitting = 0;
                item.IsDynamicLineFunction = true;
                item.GradingPointKey = new Key16(1302);
                item.Key = new Key16(30200);
                item.ItemColor = new DataColor("#ffffffa4");
                shapeTable.AddOrSet(item);

                item = shapeTable.CreateItem();
                item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                item.LineSteppingXInStitches = 0;
                // 150 / 10 and 50 / 10 are integer divisions giving exactly 15 stitches and 5 cm,
                // so nothing is truncated here.
                item.LineSteppingYInStitches = 150 / 10;
                item.LineSizeXInStitches = 0;
                item.LineSizeYInStitches = 150 / 10;
                item.LineSizeXInCm = 0;
                item.LineSizeYInCm = 50 / 10;
                item.SteppingFactorHandKnitting = 0;
                item.IsDynamicLineFunction = true;
                item.GradingPointKey = new Key16(1303);
                item.IsStartForMainLine = true;
                item.Key = new Key16(30300);
                item.ItemColor = new DataColor("#ffe9ae5f");
                shapeTable.AddOrSet(item);

                item = shapeTable.CreateItem();
                item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                item.LineLocationForMainLine = LineLocation.RightHalf;
                item.LineSteppingXInStitches = 0;
                item.LineSteppingYInStitches = 150 / 10;
                item.LineSizeXInStitches = 0;
                item.LineSizeYInStitches = 150 / 10;
                item.LineSizeXInCm = 0;
                item.LineSizeYInCm = 50 / 10;
                item.SteppingFactorHandKnitting = 0;
                item.IsDynamicLineFunction = true;
                item.GradingPointKey = new Key16(1304);
                item.IsStartForMainLine = true;
                item.Key = new Key16(30400);
                item.ItemColor = new DataColor("#ffffffa4");
                shapeTable.AddOrSet(item);

                // Each shape gets its own mark table, and mark key 1 is reused in each of them.
                // Here the mark sits on anchor 65484, the absolute-origin point of piece 51.
                var shapeMarkTable = shape.TableShapeMark;
                var itemMark = shapeMarkTable.CreateItem();
                itemMark.GradingPointKey = new Key16(65484);
                // dependent on the shape!
                itemMark.MarkContentKind = MarkContentKind.KnittingElement;
                // Absolute here matches the OriginKind.Absolute that the anchor 65484 has in the
                // grading point table.
                itemMark.OriginPointAllSizes = OriginKind.Absolute;
                itemMark.Key = new Key16(1);
                shapeMarkTable.AddOrSet(itemMark);

            }

            // Sleeve
            {
                // Same construction as the block above, for piece 52: identical line sizes and
                // colors, grading points 2301 to 2304 instead of 1301 to 1304, and anchor 65483
                // for the mark.
                var shape = shapeData.CreateNewSingleShape(defaultSize);
                shape.CreateBaseShapeElement();
                shape.SetDimension(150, 190);
                shape.ShapeInputType = ShapeInputType.Grading;//requirement for decendents
                shape.FabricPieceKey = new Key16(52);

                var baseShapeElement = shape.BaseShapeElement;
                baseShapeElement.GeometryMirrorType = PatternData.MirrorKind.NotMirrored;

                baseShapeElement.AddShapeLineKey(new Key16(30100));
                baseShapeElement.AddShapeLineKey(new Key16(30300));
                baseShapeElement.AddShapeLineKey(new Key16(30200));
                baseShapeElement.AddShapeLineKey(new Key16(30400));

                var shapeTable = shape.TableShapeLine;
                var item = shapeTable.CreateItem();
                item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                item.LineSteppingXInStitches = 720 / 10;
                item.LineSteppingYInStitches = 0;
                item.LineSizeXInStitches = 720 / 10;
                item.LineSizeYInStitches = 0;
                item.LineSizeXInCm = 240 / 10.0;
                item.LineSizeYInCm = 0;
                item.SteppingFactorHandKnitting = 0;
                item.IsDynamicLineFunction = true;
                // Only the grading-point keys change from the first shape; the line keys 30100 to
                // 30400 are reused, since each shape has its own line table.
                item.GradingPointKey = new Key16(2301);
                item.Key = new Key16(30100);
                item.ItemColor = new DataColor("#ffe9ae5f");
                shapeTable.AddOrSet(item);


                item = shapeTable.CreateItem();
                item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                item.LineLocationForMainLine = LineLocation.RightHalf;
                item.LineSteppingXInStitches = 720 / 10;
                item.LineSteppingYInStitches = 0;
                item.LineSizeXInStitches = 720 / 10;
                item.LineSizeYInStitches = 0;
                item.LineSizeXInCm = 240 / 10.0;
                item.LineSizeYInCm = 0;
                item.SteppingFactorHandKnitting = 0;
                item.IsDynamicLineFunction = true;
                item.GradingPointKey = new Key16(2302);
                item.Key = new Key16(30200);
                item.ItemColor = new DataColor("#ffffffa4");
                shapeTable.AddOrSet(item);

                item = shapeTable.CreateItem();
                item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                item.LineSteppingXInStitches = 0;
                item.LineSteppingYInStitches = 150 / 10;
                item.LineSizeXInStitches = 0;
                item.LineSizeYInStitches = 150 / 10;
                item.LineSizeXInCm = 0;
                item.LineSizeYInCm = 50 / 10;
                item.SteppingFactorHandKnitting = 0;
                item.IsDynamicLineFunction = true;
                item.GradingPointKey = new Key16(2303);
                item.IsStartForMainLine = true;
                item.Key = new Key16(30300);
                item.ItemColor = new DataColor("#ffe9ae5f");
                shapeTable.AddOrSet(item);

                item = shapeTable.CreateItem();
                item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                item.LineLocationForMainLine = LineLocation.RightHalf;
                item.LineSteppingXInStitches = 0;
                item.LineSteppingYInStitches = 150 / 10;
                item.LineSizeXInStitches = 0;
                item.LineSizeYInStitches = 150 / 10;
                item.LineSizeXInCm = 0;
                item.LineSizeYInCm = 50 / 10;
                item.SteppingFactorHandKnitting = 0;
                item.IsDynamicLineFunction = true;
                item.GradingPointKey = new Key16(2304);
                item.IsStartForMainLine = true;
                item.Key = new Key16(30400);
                item.ItemColor = new DataColor("#ffffffa4");
                shapeTable.AddOrSet(item);

                var shapeMarkTable = shape.TableShapeMark;
                var itemMark = shapeMarkTable.CreateItem();
                // Anchor 65483, the absolute-origin point of piece 52.
                itemMark.GradingPointKey = new Key16(65483);
                // dependent on the shape!
                itemMark.MarkContentKind = MarkContentKind.KnittingElement;
                itemMark.OriginPointAllSizes = OriginKind.Absolute;
                itemMark.Key = new Key16(1);
                shapeMarkTable.AddOrSet(itemMark);
            }

            // Ärmelabschluss Ripp
            {
                // This shape, for piece 53, starts with the same four frame lines as the others at
                // 38 stitches wide, then adds widening, narrowing and rib sub-lines, plus a second
                // mark that one of its lines names by key.
                var shape = shapeData.CreateNewSingleShape(defaultSize);
                shape.CreateBaseShapeElement();
                shape.SetDimension(108, 192);
                shape.ShapeInputType = ShapeInputType.Grading;//requirement for decendents
                shape.FabricPieceKey = new Key16(53);

                var baseShapeElement = shape.BaseShapeElement;
                baseShapeElement.GeometryMirrorType = PatternData.MirrorKind.NotMirrored;

                // Left-side keys are listed first, 30100 to 37900, then the right-side ones, each
                // being its left key plus 100 (37100 and 37200, 37701 and 37801, 37900 and 38000).
                baseShapeElement.AddShapeLineKey(new Key16(30100));
                baseShapeElement.AddShapeLineKey(new Key16(30300));
                baseShapeElement.AddShapeLineKey(new Key16(37100));
                baseShapeElement.AddShapeLineKey(new Key16(37300));
                baseShapeElement.AddShapeLineKey(new Key16(37700));
                baseShapeElement.AddShapeLineKey(new Key16(37701));
                baseShapeElement.AddShapeLineKey(new Key16(37702));
                baseShapeElement.AddShapeLineKey(new Key16(37703));
                baseShapeElement.AddShapeLineKey(new Key16(37704));
                baseShapeElement.AddShapeLineKey(new Key16(37705));
                baseShapeElement.AddShapeLineKey(new Key16(37706));
                baseShapeElement.AddShapeLineKey(new Key16(37900));

                baseShapeElement.AddShapeLineKey(new Key16(30200));
                baseShapeElement.AddShapeLineKey(new Key16(30400));
                baseShapeElement.AddShapeLineKey(new Key16(37200));
                baseShapeElement.AddShapeLineKey(new Key16(37400));
                baseShapeElement.AddShapeLineKey(new Key16(37800));
                baseShapeElement.AddShapeLineKey(new Key16(37801));
                baseShapeElement.AddShapeLineKey(new Key16(37802));
                baseShapeElement.AddShapeLineKey(new Key16(37803));
                baseShapeElement.AddShapeLineKey(new Key16(37804));
                baseShapeElement.AddShapeLineKey(new Key16(37805));
                baseShapeElement.AddShapeLineKey(new Key16(37806));
                baseShapeElement.AddShapeLineKey(new Key16(38000));

                var shapeTable = shape.TableShapeLine;
                var item = shapeTable.CreateItem();
                item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                // 380 / 10 = 38 stitches against 12.5 cm, about 3.04 stitches per cm, close to the
                // 3 per cm of the other shapes.
                item.LineSteppingXInStitches = 380 / 10;
                item.LineSteppingYInStitches = 0;
                item.LineSizeXInStitches = 380 / 10;
                item.LineSizeYInStitches = 0;
                item.LineSizeXInCm = 12.5;
                item.LineSizeYInCm = 0;
                item.SteppingFactorHandKnitting = 0;
                item.IsDynamicLineFunction = true;
                item.GradingPointKey = new Key16(3301);
                item.Key = new Key16(30100);
                item.ItemColor = new DataColor("#ffe9ae5f");
                shapeTable.AddOrSet(item);


                item = shapeTable.CreateItem();
                item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                item.LineLocationForMainLine = LineLocation.RightHalf;
                item.LineSteppingXInStitches = 380 / 10;
                item.LineSteppingYInStitches = 0;
                item.LineSizeXInStitches = 380 / 10;
                item.LineSizeYInStitches = 0;
                item.LineSizeXInCm = 12.5;
                item.LineSizeYInCm = 0;
                item.SteppingFactorHandKnitting = 0;
                item.IsDynamicLineFunction = true;
                item.GradingPointKey = new Key16(3302);
                item.Key = new Key16(30200);
                item.ItemColor = new DataColor("#ffffffa4");
                shapeTable.AddOrSet(item);

                item = shapeTable.CreateItem();
                item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                item.LineSteppingXInStitches = 0;
                item.LineSteppingYInStitches = 150 / 10;
                item.LineSizeXInStitches = 0;
                item.LineSizeYInStitches = 150 / 10;
                item.LineSizeXInCm = 0;
                item.LineSizeYInCm = 50 / 10;
                item.SteppingFactorHandKnitting = 0;
                item.IsDynamicLineFunction = true;
                item.GradingPointKey = new Key16(3303);
                item.IsStartForMainLine = true;
                item.Key = new Key16(30300);
                item.ItemColor = new DataColor("#ffe9ae5f");
                shapeTable.AddOrSet(item);

                item = shapeTable.CreateItem();
                item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                item.LineLocationForMainLine = LineLocation.RightHalf;
                item.LineSteppingXInStitches = 0;
                item.LineSteppingYInStitches = 150 / 10;
                item.LineSizeXInStitches = 0;
                item.LineSizeYInStitches = 150 / 10;
                item.LineSizeXInCm = 0;
                item.LineSizeYInCm = 50 / 10;
                item.SteppingFactorHandKnitting = 0;
                item.IsDynamicLineFunction = true;
                item.GradingPointKey = new Key16(3304);
                item.IsStartForMainLine = true;
                item.Key = new Key16(30400);
                item.ItemColor = new DataColor("#ffffffa4");
                shapeTable.AddOrSet(item);


                // Fabric
                item = shapeTable.CreateItem();
                // Widening line at 3371: 1600 / 100 = 16 stitches across and (12 * 1000 + 400) /
                // 100 = 12400 / 100 = 124 rows, both integer divisions without remainder. Against
                // 5.35 and 41.33 cm that is close to 3 per cm in each direction.
                item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularOutsideForm;
                item.LineSteppingXInStitches = 0;
                item.LineSteppingYInStitches = 0;
                item.SteppingFactor = 0;
                item.LineSizeXInStitches = 1600 / 100;
                item.LineSizeYInStitches = (12 * 1000 + 400) / 100;
                item.LineSizeXInCm = 5.35;
                item.LineSizeYInCm = 41.33;
                item.SteppingFactorHandKnitting = 0;
                item.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
                item.IsDynamicLineFunction = true;
                item.GradingPointKey = new Key16(3371);
                item.Key = new Key16(37100);
                item.ItemColor = new DataColor("#ff4040e0");
                shapeTable.AddOrSet(item);

                item = shapeTable.CreateItem();
                item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                item.LineSteppingXInStitches = 0;
                // 1000 / 100 = 10 stitches up over 3.2 cm, about 3.1 per cm.
                item.LineSteppingYInStitches = 1000 / 100;
                item.LineSizeXInStitches = 0;
                item.LineSizeYInStitches = 1000 / 100;
                item.LineSizeXInCm = 0;
                item.LineSizeYInCm = 3.2;
                item.SteppingFactorHandKnitting = 0;
                item.IsDynamicLineFunction = true;
                item.GradingPointKey = new Key16(3373);
                item.Key = new Key16(37300);
                item.ItemColor = new DataColor("#ff80ff00");
                shapeTable.AddOrSet(item);

                item = shapeTable.CreateItem();
                // PresetStepping narrowing at 3377. The int cast truncates toward zero: 66 * 0.6 =
                // 39.6, negated to -39.6, becomes -39; 73 * 0.6 = 43.8 becomes 43. The cm sizes
                // -13.1 and 14.49 are given separately and are not computed from these.
                item.ShapeCurveTypeForMainLine = ShapeCurveType.PresetStepping;
                item.LineSteppingXInStitches = 0;
                item.LineSteppingYInStitches = 0;
                item.SteppingFactor = 0;
                item.LineSizeXInStitches = (int)(-1 * (66 * 0.6));
                item.LineSizeYInStitches = (int)(73 * 0.6);
                item.LineSizeXInCm = -13.1;
                item.LineSizeYInCm = 14.49;
                item.SteppingFactorHandKnitting = 0;
                item.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                item.IsDynamicLineFunction = true;
                item.GradingPointKey = new Key16(3377);
                // These five curve settings are repeated on the right-half twin 37800; changing
                // one side only would make the two halves differ.
                item.CurveParameterForMainLine.StepWidthNarrowing = 2;
                item.CurveParameterForMainLine.IsCurveBindOffAllowed = true;
                item.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
                item.CurveParameterForMainLine.MinStepHeightAtEnd = 4;
                item.CurveParameterForMainLine.IsFixedBindOffWidthInStitches = true;
                item.Key = new Key16(37700);
                item.ItemColor = new DataColor("#ff80c0c0");
                shapeTable.AddOrSet(item);

                item = shapeTable.CreateItem();
                item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                // 4 * 3.6 = 14.4, negated and cast to int gives -14 stitches; the cm size -1 * (16
                // * 0.3) stays a double, -4.8.
                item.LineSteppingXInStitches = (int)(-1 * (4 * 3.6));
                item.LineSteppingYInStitches = 0;
                item.LineSizeXInStitches = (int)(-1 * (4 * 3.6));
                item.LineSizeYInStitches = 0;
                item.LineSizeXInCm = -1 * (16 * 0.3);
                item.LineSizeYInCm = 0;
                item.SteppingFactorHandKnitting = 0;
                // 37900 and its twin 38000 use WithoutFunction, and unlike the frame and fabric
                // lines around them they never set IsDynamicLineFunction.
                item.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                item.GradingPointKey = new Key16(3379);
                // Links this line to shape mark 10001 by key; the mark with that key is added to
                // this shape's mark table only at the end of the block.
                item.AddShapeMarkKey(new Key16(10001));
                item.Key = new Key16(37900);
                item.ItemColor = new DataColor("#ff7a7a3c");
                shapeTable.AddOrSet(item);

                item = shapeTable.CreateItem();
                item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularOutsideForm;
                // Right-half twin of 37100 at 3372 with the same sizes; only location, grading
                // point, key and color differ.
                item.LineLocationForMainLine = LineLocation.RightHalf;
                item.LineSteppingXInStitches = 0;
                item.LineSteppingYInStitches = 0;
                item.SteppingFactor = 0;
                item.LineSizeXInStitches = 1600 / 100;
                item.LineSizeYInStitches = (12 * 1000 + 400) / 100;
                item.LineSizeXInCm = 5.35;
                item.LineSizeYInCm = 41.33;
                item.SteppingFactorHandKnitting = 0;
                item.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
                item.IsDynamicLineFunction = true;
                item.GradingPointKey = new Key16(3372);
                item.Key = new Key16(37200);
                item.ItemColor = new DataColor("#ff408080");
                shapeTable.AddOrSet(item);

                item = shapeTable.CreateItem();
                item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                item.LineLocationForMainLine = LineLocation.RightHalf;
                item.LineSteppingXInStitches = 0;
                item.LineSteppingYInStitches = 1000 / 100;
                item.LineSizeXInStitches = 0;
                item.LineSizeYInStitches = 1000 / 100;
                item.LineSizeXInCm = 0;
                item.LineSizeYInCm = 3.2;
                item.SteppingFactorHandKnitting = 0;
                item.IsDynamicLineFunction = true;
                item.GradingPointKey = new Key16(3374);
                item.Key = new Key16(37400);
                item.ItemColor = new DataColor("#ffa0a0e0");
                // Twin of 37300 at 3374, the same 10 stitches over 3.2 cm on the right half.
                shapeTable.AddOrSet(item);

                item = shapeTable.CreateItem();
                item.ShapeCurveTypeForMainLine = ShapeCurveType.PresetStepping;
                item.LineLocationForMainLine = LineLocation.RightHalf;
                item.LineSteppingXInStitches = 0;
                item.LineSteppingYInStitches = 0;
                item.SteppingFactor = 0;
                item.LineSizeXInStitches = (int)(-1 * (66 * 0.6));
                item.LineSizeYInStitches = (int)(73 * 0.6);
                item.LineSizeXInCm = -13.1;
                item.LineSizeYInCm = 14.49;
                item.SteppingFactorHandKnitting = 0;
                item.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                item.IsDynamicLineFunction = true;
                item.GradingPointKey = new Key16(3378);
                item.CurveParameterForMainLine.StepWidthNarrowing = 2;
                item.CurveParameterForMainLine.IsCurveBindOffAllowed = true;
                item.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
                item.CurveParameterForMainLine.MinStepHeightAtEnd = 4;
                item.CurveParameterForMainLine.IsFixedBindOffWidthInStitches = true;
                item.Key = new Key16(37800);
                item.ItemColor = new DataColor("#ffff40c0");
                // Twin of 37700 at 3378 with the same truncated sizes, -39 and 43 stitches.
                shapeTable.AddOrSet(item);

                item = shapeTable.CreateItem();
                item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                item.LineLocationForMainLine = LineLocation.RightHalf;
                item.LineSteppingXInStitches = (int)(-1 * (4 * 3.6));
                item.LineSteppingYInStitches = 0;
                item.LineSizeXInStitches = (int)(-1 * (4 * 3.6));
                item.LineSizeYInStitches = 0;
                item.LineSizeXInCm = -1 * (16 * 0.3);
                item.LineSizeYInCm = 0;
                item.SteppingFactorHandKnitting = 0;
                item.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                item.GradingPointKey = new Key16(3380);
                // Twin of 37900 at 3380; unlike 37900 it names no shape mark.
                item.Key = new Key16(38000);
                item.ItemColor = new DataColor("#ffaadf09");
                shapeTable.AddOrSet(item);

                // rib:
                item = shapeTable.CreateItem();
                // Rib sub-lines: none of them sets a grading point or a main-line curve type, and
                // all use StitchDensityKey 1. They come as left/right twins keyed 377xx and 378xx,
                // the right ones marked RightHalf; 37706 and 37806 are added last, after the 378xx
                // lines.
                item.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                item.IsDynamicLineFunction = true;
                item.LineSteppingXInStitches = 0;
                item.LineSteppingYInStitches = 0;
                item.LineSizeXInStitches = 0;
                item.LineSizeYInStitches = 0;
                // 37701 has zero stitch sizes and steppings but -1.5 cm across, with the
                // fixed-stepping and inserted-by-bind-off flags set; 37801 repeats it on the
                // right.
                item.LineSizeXInCm = -1.5d;
                item.LineSizeYInCm = 0;
                item.StitchDensityKey = new Key16(1);
                item.IsSteppingFactorFixedForSubLine = true;
                item.IsInsertedByBindOffForSubLine = true;
                item.Key = new Key16(37701);
                item.ItemColor = new DataColor("#ff99cccc");
                shapeTable.AddOrSet(item);

                item = shapeTable.CreateItem();
                item.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                item.IsDynamicLineFunction = true;
                item.SteppingFactor = 0;
                // (int)(-1 * (0.5 * 4)) = -2 stitches across and (int)(60 * 0.1) = 6 rows per
                // step. Only stepping is set on this line, no size.
                item.LineSteppingXInStitches = (int)(-1 * (0.5 * 4));
                item.LineSteppingYInStitches = (int)(60 * 0.1);
                item.StitchDensityKey = new Key16(1);
                item.Key = new Key16(37702);
                item.ItemColor = new DataColor("#ff008000");
                shapeTable.AddOrSet(item);

                item = shapeTable.CreateItem();
                item.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                item.IsDynamicLineFunction = true;
                item.SteppingFactor = 0;
                item.LineSteppingXInStitches = (int)(-1 * (0.5 * 4));
                // Same as 37702 except 40 * 0.1 = 4 rows per step.
                item.LineSteppingYInStitches = (int)(40 * 0.1);
                item.StitchDensityKey = new Key16(1);
                item.Key = new Key16(37703);
                item.ItemColor = new DataColor("#ffc0c0ff");
                shapeTable.AddOrSet(item);

                item = shapeTable.CreateItem();
                item.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                item.IsDynamicLineFunction = true;
                // 140 / 10 = 14. Size over stepping gives that same 14 in both directions: -42 /
                // -3 = 14 and 56 / 4 = 14, with 140 * 0.4 = 56 and 40 * 0.1 = 4. The cm sizes
                // -11.51 and 13.49 are set directly.
                item.SteppingFactor = 140 / 10;
                item.LineSteppingXInStitches = -3;
                item.LineSteppingYInStitches = (int)(40 * 0.1);
                item.LineSizeXInStitches = (int)(-1 * (42 * 1.0));
                item.LineSizeYInStitches = (int)(140 * 0.4);
                item.LineSizeXInCm = -11.51;
                item.LineSizeYInCm = 13.49 * 1.0;
                item.StitchDensityKey = new Key16(1);
                item.Key = new Key16(37704);
                item.ItemColor = new DataColor("#ff7a7a3c");
                shapeTable.AddOrSet(item);

                item = shapeTable.CreateItem();
                item.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                item.IsDynamicLineFunction = true;
                // SteppingFactor 4 again equals size over stepping, -4 / -1 = 4 and 4 / 1 = 4; the
                // multiplications by 1 and 1.0 change no value.
                item.SteppingFactor = 4;
                item.LineSteppingXInStitches = (int)(-1 * (1 * 1));
                item.LineSteppingYInStitches = (int)(1 * 1);
                item.LineSizeXInStitches = (int)(-1 * (4 * 1));
                item.LineSizeYInStitches = (int)(4 * 1);
                item.LineSizeXInCm = -1.1 * 1.0;
                item.LineSizeYInCm = 0.96;
                item.StitchDensityKey = new Key16(1);
                item.Key = new Key16(37705);
                item.ItemColor = new DataColor("#ff5c00b9");
                shapeTable.AddOrSet(item);


                // From here the right-half twins 37801 to 37805 repeat 37701 to 37705 value for
                // value, differing only in RightHalf, key and color.
                item = shapeTable.CreateItem();
                item.LineLocationForMainLine = LineLocation.RightHalf;
                item.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                item.IsDynamicLineFunction = true;
                item.LineSteppingXInStitches = 0;
                item.LineSteppingYInStitches = 0;
                item.LineSizeXInStitches = 0;
                item.LineSizeYInStitches = 0;
                item.LineSizeXInCm = -1.5d;
                item.LineSizeYInCm = 0;
                item.StitchDensityKey = new Key16(1);
                item.IsSteppingFactorFixedForSubLine = true;
                item.IsInsertedByBindOffForSubLine = true;
                item.Key = new Key16(37801);
                item.ItemColor = new DataColor("#ffdfc097");
                shapeTable.AddOrSet(item);

                item = shapeTable.CreateItem();
                item.LineLocationForMainLine = LineLocation.RightHalf;
                item.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                item.IsDynamicLineFunction = true;
                item.SteppingFactor = 0;
                item.LineSteppingXInStitches = (int)(-1 * (0.5 * 4));
                item.LineSteppingYInStitches = (int)(60 * 0.1);
                item.StitchDensityKey = new Key16(1);
                item.Key = new Key16(37802);
                item.ItemColor = new DataColor("#ff5c5cff");
                shapeTable.AddOrSet(item);

                item = shapeTable.CreateItem();
                item.LineLocationForMainLine = LineLocation.RightHalf;
                item.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                item.IsDynamicLineFunction = true;
                item.SteppingFactor = 0;
                item.LineSteppingXInStitches = (int)(-1 * (0.5 * 4));
                item.LineSteppingYInStitches = (int)(40 * 0.1);
                item.StitchDensityKey = new Key16(1);
                item.Key = new Key16(37803);
                item.ItemColor = new DataColor("#ffb4b464");
                shapeTable.AddOrSet(item);

                item = shapeTable.CreateItem();
                item.LineLocationForMainLine = LineLocation.RightHalf;
                item.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                item.IsDynamicLineFunction = true;
                item.SteppingFactor = 140 / 10;
                item.LineSteppingXInStitches = -3;
                item.LineSteppingYInStitches = (int)(40 * 0.1);
                item.LineSizeXInStitches = (int)(-1 * (42 * 1.0));
                item.LineSizeYInStitches = (int)(140 * 0.4);
                item.LineSizeXInCm = -11.51;
                item.LineSizeYInCm = 13.49 * 1.0;
                item.StitchDensityKey = new Key16(1);
                item.Key = new Key16(37804);
                item.ItemColor = new DataColor("#ffaadf09");
                shapeTable.AddOrSet(item);

                item = shapeTable.CreateItem();
                item.LineLocationForMainLine = LineLocation.RightHalf;
                item.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                item.IsDynamicLineFunction = true;
                item.SteppingFactor = 4;
                item.LineSteppingXInStitches = (int)(-1 * (1 * 1));
                item.LineSteppingYInStitches = (int)(1 * 1);
                item.LineSizeXInStitches = (int)(-1 * (4 * 1));
                item.LineSizeYInStitches = (int)(4 * 1);
                item.LineSizeXInCm = -1.1 * 1.0;
                item.LineSizeYInCm = 0.96;
                item.StitchDensityKey = new Key16(1);
                item.Key = new Key16(37805);
                item.ItemColor = new DataColor("#ff4b9898");
                shapeTable.AddOrSet(item);

                // 37706 steps 0 stitches across and 4 rows, with SteppingFactor 0 and no size;
                // 37806 below is its right-half twin.
                item = shapeTable.CreateItem();
                item.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                item.IsDynamicLineFunction = true;
                item.SteppingFactor = 0;
                item.LineSteppingXInStitches = 0;
                item.LineSteppingYInStitches = (int)(40 * 0.1);
                item.StitchDensityKey = new Key16(1);
                item.Key = new Key16(37706);
                item.ItemColor = new DataColor("#ffffffa4");
                shapeTable.AddOrSet(item);

                item = shapeTable.CreateItem();
                item.LineLocationForMainLine = LineLocation.RightHalf;
                item.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                item.IsDynamicLineFunction = true;
                item.SteppingFactor = 0;
                item.LineSteppingXInStitches = 0;
                item.LineSteppingYInStitches = (int)(40 * 0.1);
                item.StitchDensityKey = new Key16(1);
                item.Key = new Key16(37806);
                item.ItemColor = new DataColor("#ffb88238");
                shapeTable.AddOrSet(item);


                // The same anchor mark as on the other shapes, on 65482, the absolute-origin point
                // of piece 53.
                var shapeMarkTable = shape.TableShapeMark;
                var itemMark = shapeMarkTable.CreateItem();
                itemMark.GradingPointKey = new Key16(65482);
                itemMark.MarkContentKind = MarkContentKind.KnittingElement;
                itemMark.OriginPointAllSizes = OriginKind.Absolute;
                itemMark.Key = new Key16(1);
                shapeMarkTable.AddOrSet(itemMark);

                itemMark = shapeMarkTable.CreateItem();
                itemMark.ShapeMarkKind = ShapeMarkKind.LineDependend;
                itemMark.PositionAtShapeLine = ShapeMarkLinePos.AtEndPosition;
                // UnionKeKeyOrId.Parse takes the knitting-element reference as a single
                // semicolon-separated string.
                itemMark.KnittingElement = UnionKeKeyOrId.Parse("33ca440a-b14d-4e6c-bfa8-f76d693e2642;;NotMirrored");
                itemMark.OffsetInUnitAtShapeLine = new Position<double>(0.3, 0.0);
                // This mark's grading-point key is 0, while the other marks in this method name an
                // anchor point.
                itemMark.GradingPointKey = new Key16(0);
                itemMark.OffsetInStitchesAtShapeLine = new Position<int>(1, 0);
                itemMark.Key = new Key16(10001);
                itemMark.Alignment = ShapeSideAnchor.RightTop;
                // Added after all lines, so this shape's mark table ends up with keys 1 and 10001.
                shapeMarkTable.AddOrSet(itemMark);
            }
        }
    }
}
