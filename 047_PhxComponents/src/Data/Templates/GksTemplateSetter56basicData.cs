/*
 * Fills a shape collection with one fixed grading template for a single base size. It adds 27
 * measurements and 13 formulas built on them, dimensionings that tie those values to pairs of
 * grading points, and 20 grading points linked by position and mirror dependencies. It also adds
 * four fabric pieces keyed 51, 52, 53 and 56, a measurement-sequence list in the metadata, and one
 * single shape per fabric piece with its shape lines and marks. Items refer to each other only
 * through Key16 values and one shared size Guid, so those keys have to line up across every table.
 * The size and the single shapes are created only when absent; an existing single shape has the
 * new line keys spliced into its current key list.
 */
using System;
using System.Linq;

using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Data.Templates
{
    /// <summary>
    /// Implements IGksTemplateSetter with no fields of its own, so each call works only on the
    /// shapeData passed in; the one method writes into that object and returns nothing.
    /// </summary>
    public sealed class GksTemplateSetter56basicData : IGksTemplateSetter
    {
        /// <summary>
        /// Writes the template in a fixed order: selected size, measurements, formulas,
        /// dimensionings, grading points, fabric pieces, metadata, then the size and its single
        /// shapes. shapeData, its Grading tables, MetaData and ShapeSizes are dereferenced without
        /// null checks, so all of them must be present. The size Guid literal appears in
        /// SelectedShapeSizeId, in every size-specific entry and in the size lookup near the end;
        /// changing one copy without the others points entries at a different size. A second call
        /// appends the sequence keys again and takes the else branches, inserting the four line
        /// keys into each base element again.
        /// </summary>
        public void SetTemplateData(IShapeCollection shapeData)
        {
            ///Grading
            // Set the correct size - from now on rules and dependencies are the same for different sizes.
            shapeData.Grading.SelectedShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

            ///Measurements
            var measurementTable = shapeData.Grading.TableMeasurement;
			
            // Each measurement goes through the same steps: CreateItem, set flags, control id and
            // key, build one size-specific entry holding the base-size length, attach it, set the
            // description, then AddOrSet. Every block here assigns Key before AddOrSet, and
            // AddOrSet comes last so the table receives the finished item.
            var measurement = measurementTable.CreateItem();
            // IsPrintOut is set to true on the 17 measurements from 5000 through 6700; the blocks
            // from 7000 onward leave it at whatever CreateItem supplies.
            measurement.IsPrintOut = true;
            // The same control Guid is assigned to every measurement, formula, dimensioning,
            // grading point and fabric piece in this method; one group is written with an
            // upper-case E, which Guid parsing reads the same as lower case.
            measurement.ShapeTypeControlId = Guid.Parse("5b668885-dbd4-43E7-9299-832036c02e33");
            // Measurement keys are parsed from strings and go up in steps of 100 from 5000.
            // Formula references later build the same numbers with new Key16(int), so a key
            // changed here must also be changed in those references, in the dimensionings and in
            // the sequence list.
            measurement.Key = Key16.Parse("5000");
            // The size-specific entry is created from the measurement itself but only becomes part
            // of it through AddSizeSpecificMeasurementOrFormulaData; each measurement here gets
            // exactly one entry, for the base size.
            var sizeSpecificMeasurement = measurement.CreateSizeSpecificMeasurementOrFormulaData();
            sizeSpecificMeasurement.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            // 5000 holds 50 cm for the base size; no formula or dimensioning in this method reads
            // it.
            sizeSpecificMeasurement.LengthInCm = 50;
            measurement.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificMeasurement);
            // The description is a gid token string, stored exactly as written.
            measurement.Description = @"gid:{ebb57bc1-c73d-479c-b426-4440c9de947a}";
            // After AddOrSet the measurement variable is rebound to a new CreateItem result, so
            // the stored item is not modified again by this method.
            measurementTable.AddOrSet(measurement);



            // 5100 stores 40 cm. Like 5000, it is read by no formula or dimensioning here but
            // still appears in the sequence list.
            measurement = measurementTable.CreateItem();
            measurement.IsPrintOut = true;
            measurement.ShapeTypeControlId = Guid.Parse("5b668885-dbd4-43E7-9299-832036c02e33");
            measurement.Key = Key16.Parse("5100");
            sizeSpecificMeasurement = measurement.CreateSizeSpecificMeasurementOrFormulaData();
            sizeSpecificMeasurement.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeSpecificMeasurement.LengthInCm = 40;
            measurement.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificMeasurement);
            measurement.Description = @"gid:{3cb9ff39-7725-4f83-aad9-6ffcd31976a6}";
            measurementTable.AddOrSet(measurement);

			// 5200 stores 62 cm. Formula 15000 subtracts from it, and dimensionings 5251 and 5252
			// map it onto grading points of pieces 51 and 52, so changing this length affects
			// both.
			measurement = measurementTable.CreateItem();
            measurement.IsPrintOut = true;
            measurement.ShapeTypeControlId = Guid.Parse("5b668885-dbd4-43E7-9299-832036c02e33");
            measurement.Key = Key16.Parse("5200");
            sizeSpecificMeasurement = measurement.CreateSizeSpecificMeasurementOrFormulaData();
            sizeSpecificMeasurement.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeSpecificMeasurement.LengthInCm = 62;
            measurement.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificMeasurement);
            measurement.Description = @"gid:{c86bb8e2-0b3f-4236-9a38-c264bd5494ba}";
            measurementTable.AddOrSet(measurement);

			// 5300 (21 cm), 5400 (34 cm) and 5500 (3 cm) follow. None of them is read by a formula
			// or dimensioning in this method, so their values only reach the table and the
			// sequence list.
			measurement = measurementTable.CreateItem();
            measurement.IsPrintOut = true;
            measurement.ShapeTypeControlId = Guid.Parse("5b668885-dbd4-43E7-9299-832036c02e33");
            measurement.Key = Key16.Parse("5300");
            sizeSpecificMeasurement = measurement.CreateSizeSpecificMeasurementOrFormulaData();
            sizeSpecificMeasurement.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeSpecificMeasurement.LengthInCm = 21;
            measurement.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificMeasurement);
            measurement.Description = @"gid:{0ce66b4d-7b73-4a71-9e0e-f99c1e9df108}";
            measurementTable.AddOrSet(measurement);

			measurement = measurementTable.CreateItem();
            measurement.IsPrintOut = true;
            measurement.ShapeTypeControlId = Guid.Parse("5b668885-dbd4-43E7-9299-832036c02e33");
            measurement.Key = Key16.Parse("5400");
            sizeSpecificMeasurement = measurement.CreateSizeSpecificMeasurementOrFormulaData();
            sizeSpecificMeasurement.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeSpecificMeasurement.LengthInCm = 34;
            measurement.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificMeasurement);
            measurement.Description = @"gid:{22e4d824-d958-4d63-9c3b-2c6fb06ef99e}";
            measurementTable.AddOrSet(measurement);

			measurement = measurementTable.CreateItem();
            measurement.IsPrintOut = true;
            measurement.ShapeTypeControlId = Guid.Parse("5b668885-dbd4-43E7-9299-832036c02e33");
            measurement.Key = Key16.Parse("5500");
            sizeSpecificMeasurement = measurement.CreateSizeSpecificMeasurementOrFormulaData();
            sizeSpecificMeasurement.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeSpecificMeasurement.LengthInCm = 3;
            measurement.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificMeasurement);
            measurement.Description = @"gid:{3cef5342-fd0c-4436-9b05-c3e47197e9dd}";
            measurementTable.AddOrSet(measurement);

			// 5600 stores 16 cm and feeds three formulas: 16100 and 16200 subtract constant terms
			// from it, and 16400 takes 0.35 of it, 16 × 0.35 = 5.6.
			measurement = measurementTable.CreateItem();
            measurement.IsPrintOut = true;
            measurement.ShapeTypeControlId = Guid.Parse("5b668885-dbd4-43E7-9299-832036c02e33");
            measurement.Key = Key16.Parse("5600");
            sizeSpecificMeasurement = measurement.CreateSizeSpecificMeasurementOrFormulaData();
            sizeSpecificMeasurement.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeSpecificMeasurement.LengthInCm = 16;
            measurement.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificMeasurement);
            measurement.Description = @"gid:{8622165d-9a11-46fa-aacd-6b6411c4626e}";
            measurementTable.AddOrSet(measurement);

			// 5700 stores 7 cm; neither it nor 5900 further down is referenced by any formula
			// here.
			measurement = measurementTable.CreateItem();
            measurement.IsPrintOut = true;
            measurement.ShapeTypeControlId = Guid.Parse("5b668885-dbd4-43E7-9299-832036c02e33");
            measurement.Key = Key16.Parse("5700");
            sizeSpecificMeasurement = measurement.CreateSizeSpecificMeasurementOrFormulaData();
            sizeSpecificMeasurement.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeSpecificMeasurement.LengthInCm = 7;
            measurement.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificMeasurement);
            measurement.Description = @"gid:{27c87e65-03f1-45f2-a909-0c2ca49123a0}";
            measurementTable.AddOrSet(measurement);

			// 5800 stores 2 cm; formula 15800 subtracts it from formula 16000.
			measurement = measurementTable.CreateItem();
            measurement.IsPrintOut = true;
            measurement.ShapeTypeControlId = Guid.Parse("5b668885-dbd4-43E7-9299-832036c02e33");
            measurement.Key = Key16.Parse("5800");
            sizeSpecificMeasurement = measurement.CreateSizeSpecificMeasurementOrFormulaData();
            sizeSpecificMeasurement.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeSpecificMeasurement.LengthInCm = 2;
            measurement.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificMeasurement);
            measurement.Description = @"gid:{f3ec2a73-5850-4aa0-bc84-d4778839d60c}";
            measurementTable.AddOrSet(measurement);

			// 5900 stores 46 cm, the largest length after 5200's 62 and 6100's 48.
			measurement = measurementTable.CreateItem();
            measurement.IsPrintOut = true;
            measurement.ShapeTypeControlId = Guid.Parse("5b668885-dbd4-43E7-9299-832036c02e33");
            measurement.Key = Key16.Parse("5900");
            sizeSpecificMeasurement = measurement.CreateSizeSpecificMeasurementOrFormulaData();
            sizeSpecificMeasurement.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeSpecificMeasurement.LengthInCm = 46;
            measurement.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificMeasurement);
            measurement.Description = @"gid:{f5765b6a-8bac-4830-8c9e-84be78b319b5}";
            measurementTable.AddOrSet(measurement);

			// 6000 stores 42 cm and is the second operand of formula 15000.
			measurement = measurementTable.CreateItem();
            measurement.IsPrintOut = true;
            measurement.ShapeTypeControlId = Guid.Parse("5b668885-dbd4-43E7-9299-832036c02e33");
            measurement.Key = Key16.Parse("6000");
            sizeSpecificMeasurement = measurement.CreateSizeSpecificMeasurementOrFormulaData();
            sizeSpecificMeasurement.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeSpecificMeasurement.LengthInCm = 42;
            measurement.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificMeasurement);
            measurement.Description = @"gid:{248149ab-5872-45f8-96c7-c9afc06be880}";
            measurementTable.AddOrSet(measurement);

			// 6100 (48 cm) and 6200 (3 cm) feed no formula or dimensioning in this method.
			measurement = measurementTable.CreateItem();
            measurement.IsPrintOut = true;
            measurement.ShapeTypeControlId = Guid.Parse("5b668885-dbd4-43E7-9299-832036c02e33");
            measurement.Key = Key16.Parse("6100");
            sizeSpecificMeasurement = measurement.CreateSizeSpecificMeasurementOrFormulaData();
            sizeSpecificMeasurement.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeSpecificMeasurement.LengthInCm = 48;
            measurement.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificMeasurement);
            measurement.Description = @"gid:{967282bb-59c0-4e16-a291-f382ebcb4e3a}";
            measurementTable.AddOrSet(measurement);

			measurement = measurementTable.CreateItem();
            measurement.IsPrintOut = true;
            measurement.ShapeTypeControlId = Guid.Parse("5b668885-dbd4-43E7-9299-832036c02e33");
            measurement.Key = Key16.Parse("6200");
            sizeSpecificMeasurement = measurement.CreateSizeSpecificMeasurementOrFormulaData();
            sizeSpecificMeasurement.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeSpecificMeasurement.LengthInCm = 3;
            measurement.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificMeasurement);
            measurement.Description = @"gid:{e151aba2-8ade-4db7-ba04-3ab5ef7e5cf2}";
            measurementTable.AddOrSet(measurement);

			// 6300 stores 5 cm. Dimensionings 6351 and 6352 map it onto the 1302–1304 and
			// 2302–2304 point pairs with an offset of 4.
			measurement = measurementTable.CreateItem();
            measurement.IsPrintOut = true;
            measurement.ShapeTypeControlId = Guid.Parse("5b668885-dbd4-43E7-9299-832036c02e33");
            measurement.Key = Key16.Parse("6300");
            sizeSpecificMeasurement = measurement.CreateSizeSpecificMeasurementOrFormulaData();
            sizeSpecificMeasurement.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeSpecificMeasurement.LengthInCm = 5;
            measurement.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificMeasurement);
            measurement.Description = @"gid:{48ad3076-ff33-45d2-9b79-62e5fe2e21c0}";
            measurementTable.AddOrSet(measurement);

			// 6400 also stores 5 cm, but dimensionings 6453 and 6456 map it onto the sleeve pieces
			// 53 and 56 with an offset of -5.
			measurement = measurementTable.CreateItem();
            measurement.IsPrintOut = true;
            measurement.ShapeTypeControlId = Guid.Parse("5b668885-dbd4-43E7-9299-832036c02e33");
            measurement.Key = Key16.Parse("6400");
            sizeSpecificMeasurement = measurement.CreateSizeSpecificMeasurementOrFormulaData();
            sizeSpecificMeasurement.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeSpecificMeasurement.LengthInCm = 5;
            measurement.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificMeasurement);
            measurement.Description = @"gid:{572c5066-b7a4-4c5e-94c6-f133eb5a816b}";
            measurementTable.AddOrSet(measurement);

			// 6500 stores 10 cm. Formula 15400 scales it by 2 and by 1.25, giving 10 × 2 × 1.25 =
			// 25 for the base size.
			measurement = measurementTable.CreateItem();
            measurement.IsPrintOut = true;
            measurement.ShapeTypeControlId = Guid.Parse("5b668885-dbd4-43E7-9299-832036c02e33");
            measurement.Key = Key16.Parse("6500");
            sizeSpecificMeasurement = measurement.CreateSizeSpecificMeasurementOrFormulaData();
            sizeSpecificMeasurement.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeSpecificMeasurement.LengthInCm = 10;
            measurement.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificMeasurement);
            measurement.Description = @"gid:{0c5614c8-51e6-4186-bbc4-4bc29e487b53}";
            measurementTable.AddOrSet(measurement);

			// 6700 stores 17 cm; formula 15500 computes 17 × 2 × 1.05 = 35.7. The keys go from
			// 6500 to 6700 here, and this method creates no item for 6600, although the sequence
			// list names it.
			measurement = measurementTable.CreateItem();
            measurement.IsPrintOut = true;
            measurement.ShapeTypeControlId = Guid.Parse("5b668885-dbd4-43E7-9299-832036c02e33");
            measurement.Key = Key16.Parse("6700");
            sizeSpecificMeasurement = measurement.CreateSizeSpecificMeasurementOrFormulaData();
            sizeSpecificMeasurement.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeSpecificMeasurement.LengthInCm = 17;
            measurement.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificMeasurement);
            measurement.Description = @"gid:{1578136b-89ca-4814-b50d-5d4186f70c2c}";
            measurementTable.AddOrSet(measurement);

			// From 7000 onward, IsPrintOut is not assigned. 7000 stores 3 cm and enters formula
			// 15000 as [M7000]/2, which contributes 1.5.
			measurement = measurementTable.CreateItem();
            measurement.ShapeTypeControlId = Guid.Parse("5b668885-dbd4-43E7-9299-832036c02e33");
            measurement.Key = Key16.Parse("7000");
            sizeSpecificMeasurement = measurement.CreateSizeSpecificMeasurementOrFormulaData();
            sizeSpecificMeasurement.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeSpecificMeasurement.LengthInCm = 3;
            measurement.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificMeasurement);
            measurement.Description = @"gid:{78ce0ba8-fd8c-4e12-9a1a-69bb10bc542b}";
            measurementTable.AddOrSet(measurement);

			// 7200 stores 7 cm and drives three formulas: 16300 = 7 × 0.65 = 4.55, 17200 adds the
			// [P1.0] term to it, and 19100 = 7 − 0.5 = 6.5.
			measurement = measurementTable.CreateItem();
            measurement.ShapeTypeControlId = Guid.Parse("5b668885-dbd4-43E7-9299-832036c02e33");
            measurement.Key = Key16.Parse("7200");
            sizeSpecificMeasurement = measurement.CreateSizeSpecificMeasurementOrFormulaData();
            sizeSpecificMeasurement.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeSpecificMeasurement.LengthInCm = 7;
            measurement.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificMeasurement);
            measurement.Description = @"gid:{fadb9590-5967-4754-9b3a-2ad230883399}";
            measurementTable.AddOrSet(measurement);

			// 7300 stores 3.5 cm, which shows that LengthInCm takes fractional values; 8900 later
			// uses the same length.
			measurement = measurementTable.CreateItem();
            measurement.ShapeTypeControlId = Guid.Parse("5b668885-dbd4-43E7-9299-832036c02e33");
            measurement.Key = Key16.Parse("7300");
            sizeSpecificMeasurement = measurement.CreateSizeSpecificMeasurementOrFormulaData();
            sizeSpecificMeasurement.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeSpecificMeasurement.LengthInCm = 3.5;
            measurement.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificMeasurement);
            measurement.Description = @"gid:{374e6478-1e66-407f-be0b-ea52dbe3e332}";
            measurementTable.AddOrSet(measurement);

			// 7400 (6 cm), 7500 (1 cm), 7700 (12 cm) and 7800 (3 cm) are not read by any formula
			// or dimensioning in this method.
			measurement = measurementTable.CreateItem();
            measurement.ShapeTypeControlId = Guid.Parse("5b668885-dbd4-43E7-9299-832036c02e33");
            measurement.Key = Key16.Parse("7400");
            sizeSpecificMeasurement = measurement.CreateSizeSpecificMeasurementOrFormulaData();
            sizeSpecificMeasurement.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeSpecificMeasurement.LengthInCm = 6;
            measurement.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificMeasurement);
            measurement.Description = @"gid:{ab05b22a-d71d-4a80-b00d-3ee6076617fe}";
            measurementTable.AddOrSet(measurement);

			measurement = measurementTable.CreateItem();
            measurement.ShapeTypeControlId = Guid.Parse("5b668885-dbd4-43E7-9299-832036c02e33");
            measurement.Key = Key16.Parse("7500");
            sizeSpecificMeasurement = measurement.CreateSizeSpecificMeasurementOrFormulaData();
            sizeSpecificMeasurement.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeSpecificMeasurement.LengthInCm = 1;
            measurement.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificMeasurement);
            measurement.Description = @"gid:{abae6647-0e1e-425c-a0ea-bed7a5f90d12}";
            measurementTable.AddOrSet(measurement);

			// 7600 stores 0.8 cm.
			measurement = measurementTable.CreateItem();
            measurement.ShapeTypeControlId = Guid.Parse("5b668885-dbd4-43E7-9299-832036c02e33");
            measurement.Key = Key16.Parse("7600");
            sizeSpecificMeasurement = measurement.CreateSizeSpecificMeasurementOrFormulaData();
            sizeSpecificMeasurement.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeSpecificMeasurement.LengthInCm = 0.8;
            measurement.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificMeasurement);
            // Unlike the other measurement descriptions, this one has the key digits and a space
            // in front of the gid token; the string is stored exactly as written.
            measurement.Description = @"7600 gid:{76384f82-6c92-4637-b5b4-fa6aae134957}";
            measurementTable.AddOrSet(measurement);

			measurement = measurementTable.CreateItem();
            measurement.ShapeTypeControlId = Guid.Parse("5b668885-dbd4-43E7-9299-832036c02e33");
            measurement.Key = Key16.Parse("7700");
            sizeSpecificMeasurement = measurement.CreateSizeSpecificMeasurementOrFormulaData();
            sizeSpecificMeasurement.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeSpecificMeasurement.LengthInCm = 12;
            measurement.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificMeasurement);
            measurement.Description = @"gid:{6132420e-8f5e-4998-bcb0-2251d53c70c6}";
            measurementTable.AddOrSet(measurement);

			measurement = measurementTable.CreateItem();
            measurement.ShapeTypeControlId = Guid.Parse("5b668885-dbd4-43E7-9299-832036c02e33");
            measurement.Key = Key16.Parse("7800");
            sizeSpecificMeasurement = measurement.CreateSizeSpecificMeasurementOrFormulaData();
            sizeSpecificMeasurement.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeSpecificMeasurement.LengthInCm = 3;
            measurement.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificMeasurement);
            measurement.Description = @"gid:{6ede75f2-aacc-4abf-898e-e0b7e16acaed}";
            measurementTable.AddOrSet(measurement);

            // 7900 stores 0.5 cm, the smallest length in the table, and is subtracted in formula
            // 19100.
            measurement = measurementTable.CreateItem();
            measurement.ShapeTypeControlId = Guid.Parse("5b668885-dbd4-43E7-9299-832036c02e33");
            measurement.Key = Key16.Parse("7900");
            sizeSpecificMeasurement = measurement.CreateSizeSpecificMeasurementOrFormulaData();
            sizeSpecificMeasurement.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeSpecificMeasurement.LengthInCm = 0.5;
            measurement.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificMeasurement);
            measurement.Description = @"gid:{f0eb531d-8d6c-49ca-9179-cac35c2e4a75}";
            measurementTable.AddOrSet(measurement);

            // 8900 stores 3.5 cm. It is the last measurement, and its key skips from 7900 straight
            // to 8900.
            measurement = measurementTable.CreateItem();
            measurement.ShapeTypeControlId = Guid.Parse("5b668885-dbd4-43E7-9299-832036c02e33");
            measurement.Key = Key16.Parse("8900");
            sizeSpecificMeasurement = measurement.CreateSizeSpecificMeasurementOrFormulaData();
            sizeSpecificMeasurement.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeSpecificMeasurement.LengthInCm = 3.5;
            measurement.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificMeasurement);
            measurement.Description = @"gid:{559492da-1524-4aa3-ad09-174b655d7702}";
            measurementTable.AddOrSet(measurement);


            ///Formula
            var formulaTable = shapeData.Grading.TableFormula;

            // Each formula pairs an expression string with the list of keys it reads, then gets a
            // size-specific entry like a measurement. For 15000, [M5200]-[M6000]-[M7000]/2 with
            // base lengths 62, 42 and 3 gives 62 − 42 − 1.5 = 18.5 under the usual precedence,
            // where division binds first.
            var formula = formulaTable.CreateItem();
            formula.FormulaExpression = "[M5200]-[M6000]-[M7000]/2";
            // In every formula here, the reference list names each [M…] token of the expression
            // with true and each [F…] token with false, while [P…] tokens are never listed. Adding
            // a token to an expression without adding its reference breaks that pairing.
            formula.UsedMeasurementOrFormula = new[]
            {
                new UsedMeasurementOrFormulaReference(true, new Key16(5200)),
                new UsedMeasurementOrFormulaReference(true, new Key16(6000)),
                new UsedMeasurementOrFormulaReference(true, new Key16(7000)),
            };
            formula.ShapeTypeControlId = Guid.Parse("5b668885-dbd4-43E7-9299-832036c02e33");
            // Formula keys start at 15000, well above the measurement range, and are parsed from
            // strings like measurement keys.
            formula.Key = Key16.Parse("15000");
            var sizeSpecificFormula = formula.CreateSizeSpecificMeasurementOrFormulaData();
            sizeSpecificFormula.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            // Every formula here stores -1 in its size-specific LengthInCm, whereas every
            // measurement stores a positive length.
            sizeSpecificFormula.LengthInCm = -1;
            formula.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificFormula);
            formula.Description = @"gid:{a0ea11c3-1eea-4dc6-ba68-255d4ef59d9d}";
            formulaTable.AddOrSet(formula);

            // 15400 = [M6500]*2*1.25 = 25 for the base size. Its key is the FormulaKey of the
            // horizontal dimensionings 15453 and 15456 further down.
            formula = formulaTable.CreateItem();
            formula.FormulaExpression = "[M6500]*2*1.25";
            formula.UsedMeasurementOrFormula = new[]
            {
                new UsedMeasurementOrFormulaReference(true, new Key16(6500)),
            };
            formula.ShapeTypeControlId = Guid.Parse("5b668885-dbd4-43E7-9299-832036c02e33");
            formula.Key = Key16.Parse("15400");
            sizeSpecificFormula = formula.CreateSizeSpecificMeasurementOrFormulaData();
            sizeSpecificFormula.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeSpecificFormula.LengthInCm = -1;
            formula.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificFormula);
            formula.Description = @"gid:{70dde7c6-37a6-4a2c-b3e8-b147fc0bdc19}";
            formulaTable.AddOrSet(formula);

            // 15500 = 17 × 2 × 1.05 = 35.7; formulas 20500 and 20600 each take a share of it.
            formula = formulaTable.CreateItem();
            formula.FormulaExpression = "[M6700]*2*1.05";
            formula.UsedMeasurementOrFormula = new[]
            {
                new UsedMeasurementOrFormulaReference(true, new Key16(6700)),
            };
            formula.ShapeTypeControlId = Guid.Parse("5b668885-dbd4-43E7-9299-832036c02e33");
            formula.Key = Key16.Parse("15500");
            sizeSpecificFormula = formula.CreateSizeSpecificMeasurementOrFormulaData();
            sizeSpecificFormula.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeSpecificFormula.LengthInCm = -1;
            formula.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificFormula);
            formula.Description = @"gid:{535a6e6c-0f3c-4565-b551-7a3c131ae7b8}";
            formulaTable.AddOrSet(formula);

            // 15700 is built only from other formulas, so both of its references carry false. It
            // reads 16300, which is added later in this method, so the table receives 15700 before
            // the formula it uses.
            formula = formulaTable.CreateItem();
            formula.FormulaExpression = "[F16000]-[F16300]";
            formula.UsedMeasurementOrFormula = new[]
            {
                new UsedMeasurementOrFormulaReference(false, new Key16(16000)),
                new UsedMeasurementOrFormulaReference(false, new Key16(16300)),
            };
            formula.ShapeTypeControlId = Guid.Parse("5b668885-dbd4-43E7-9299-832036c02e33");
            formula.Key = Key16.Parse("15700");
            sizeSpecificFormula = formula.CreateSizeSpecificMeasurementOrFormulaData();
            sizeSpecificFormula.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeSpecificFormula.LengthInCm = -1;
            formula.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificFormula);
            formula.Description = @"gid:{75740aaf-d277-4cce-a39c-eefb63a77bcc}";
            formulaTable.AddOrSet(formula);

            // 15800 mixes kinds: [F16000] is listed with false and [M5800] with true. With 5800 at
            // 2 cm, the result is the value of formula 16000 minus 2.
            formula = formulaTable.CreateItem();
            formula.FormulaExpression = "[F16000]-[M5800]";
            formula.UsedMeasurementOrFormula = new[]
            {
                new UsedMeasurementOrFormulaReference(false, new Key16(16000)),
                new UsedMeasurementOrFormulaReference(true, new Key16(5800)),
            };
            formula.ShapeTypeControlId = Guid.Parse("5b668885-dbd4-43E7-9299-832036c02e33");
            formula.Key = Key16.Parse("15800");
            sizeSpecificFormula = formula.CreateSizeSpecificMeasurementOrFormulaData();
            sizeSpecificFormula.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeSpecificFormula.LengthInCm = -1;
            formula.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificFormula);
            formula.Description = @"gid:{318144ab-6636-45b3-a433-489c9aded945}";
            formulaTable.AddOrSet(formula);

            // 16100 subtracts the [P3.0] term from 5600 (16 cm); only the measurement appears in
            // the references.
            formula = formulaTable.CreateItem();
            formula.FormulaExpression = "[M5600]-[P3.0]";
            formula.UsedMeasurementOrFormula = new[]
            {
                new UsedMeasurementOrFormulaReference(true, new Key16(5600)),
            };
            formula.ShapeTypeControlId = Guid.Parse("5b668885-dbd4-43E7-9299-832036c02e33");
            formula.Key = Key16.Parse("16100");
            sizeSpecificFormula = formula.CreateSizeSpecificMeasurementOrFormulaData();
            sizeSpecificFormula.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeSpecificFormula.LengthInCm = -1;
            formula.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificFormula);
            formula.Description = @"gid:{e7b633db-cc3f-4524-8feb-bd8df73c58e4}";
            formulaTable.AddOrSet(formula);

            // 16200 differs from 16100 only in its constant term, [P5.0] instead of [P3.0], so the
            // two results differ by whatever those terms evaluate to.
            formula = formulaTable.CreateItem();
            formula.FormulaExpression = "[M5600]-[P5.0]";
            formula.UsedMeasurementOrFormula = new[]
            {
                new UsedMeasurementOrFormulaReference(true, new Key16(5600)),
            };
            formula.ShapeTypeControlId = Guid.Parse("5b668885-dbd4-43E7-9299-832036c02e33");
            formula.Key = Key16.Parse("16200");
            sizeSpecificFormula = formula.CreateSizeSpecificMeasurementOrFormulaData();
            sizeSpecificFormula.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeSpecificFormula.LengthInCm = -1;
            formula.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificFormula);
            formula.Description = @"gid:{a4cb7eb0-e47f-43b2-b3c3-1e9661457071}";
            formulaTable.AddOrSet(formula);

            // 16300 = 7 × 0.65 = 4.55 for the base size; it is the second operand of 15700.
            formula = formulaTable.CreateItem();
            formula.FormulaExpression = "[M7200]*0.65";
            formula.UsedMeasurementOrFormula = new[]
            {
                new UsedMeasurementOrFormulaReference(true, new Key16(7200)),
            };
            formula.ShapeTypeControlId = Guid.Parse("5b668885-dbd4-43E7-9299-832036c02e33");
            formula.Key = Key16.Parse("16300");
            sizeSpecificFormula = formula.CreateSizeSpecificMeasurementOrFormulaData();
            sizeSpecificFormula.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeSpecificFormula.LengthInCm = -1;
            formula.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificFormula);
            formula.Description = @"gid:{495cdac0-b3bc-4819-9240-3d7d25cc543e}";
            formulaTable.AddOrSet(formula);

            // 16400 = 16 × 0.35 = 5.6 for the base size.
            formula = formulaTable.CreateItem();
            formula.FormulaExpression = "[M5600]*0.35";
            formula.UsedMeasurementOrFormula = new[]
            {
                new UsedMeasurementOrFormulaReference(true, new Key16(5600)),
            };
            formula.ShapeTypeControlId = Guid.Parse("5b668885-dbd4-43E7-9299-832036c02e33");
            formula.Key = Key16.Parse("16400");
            sizeSpecificFormula = formula.CreateSizeSpecificMeasurementOrFormulaData();
            sizeSpecificFormula.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeSpecificFormula.LengthInCm = -1;
            formula.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificFormula);
            formula.Description = @"gid:{29ca4c37-765e-4197-aca0-1247fca1246d}";
            formulaTable.AddOrSet(formula);

            // 17200 adds the [P1.0] term to 7200 (7 cm); as with the other [P…] tokens, it has no
            // reference entry.
            formula = formulaTable.CreateItem();
            formula.FormulaExpression = "[M7200]+[P1.0]";
            formula.UsedMeasurementOrFormula = new[]
            {
                new UsedMeasurementOrFormulaReference(true, new Key16(7200)),
            };
            formula.ShapeTypeControlId = Guid.Parse("5b668885-dbd4-43E7-9299-832036c02e33");
            formula.Key = Key16.Parse("17200");
            sizeSpecificFormula = formula.CreateSizeSpecificMeasurementOrFormulaData();
            sizeSpecificFormula.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeSpecificFormula.LengthInCm = -1;
            formula.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificFormula);
            formula.Description = @"gid:{09f17cee-e757-41a9-89f6-75af253e0aae}";
            formulaTable.AddOrSet(formula);

            // 19100 = 7 − 0.5 = 6.5 for the base size, with both operands listed as measurements.
            formula = formulaTable.CreateItem();
            formula.FormulaExpression = "[M7200]-[M7900]";
            formula.UsedMeasurementOrFormula = new[]
            {
                new UsedMeasurementOrFormulaReference(true, new Key16(7200)),
                new UsedMeasurementOrFormulaReference(true, new Key16(7900)),
            };
            formula.ShapeTypeControlId = Guid.Parse("5b668885-dbd4-43E7-9299-832036c02e33");
            formula.Key = Key16.Parse("19100");
            sizeSpecificFormula = formula.CreateSizeSpecificMeasurementOrFormulaData();
            sizeSpecificFormula.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeSpecificFormula.LengthInCm = -1;
            formula.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificFormula);
            formula.Description = @"gid:{1c736b88-6a90-4f9d-9684-b67c4ebd708e}";
            formulaTable.AddOrSet(formula);

            // 20500 = 35.7 × 0.375 = 13.3875 for the base size. Its description comes from the
            // translation manager rather than a gid token, and it is assigned before the
            // size-specific entry is created.
            formula = formulaTable.CreateItem();
            formula.FormulaExpression = "[F15500]*0.375";
            formula.UsedMeasurementOrFormula = new[]
            {
                new UsedMeasurementOrFormulaReference(false, new Key16(15500)),
            };
            formula.ShapeTypeControlId = Guid.Parse("5b668885-dbd4-43E7-9299-832036c02e33");
            formula.Key = Key16.Parse("20500");
            // The translation indexer is looked up by key and converted with ToString, so the
            // description holds the text returned at the moment this method runs.
            formula.Description = Phx.Translation.TranslationManager.Translation["GKS_Template_Formula_RearSleeveSphere"].ToString();
            sizeSpecificFormula = formula.CreateSizeSpecificMeasurementOrFormulaData();
            sizeSpecificFormula.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeSpecificFormula.LengthInCm = -1;
            formula.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificFormula);
            formulaTable.AddOrSet(formula);

            // 20600 = 35.7 × 0.325 = 11.6025. Together with 20500 it takes 0.375 + 0.325 = 0.7 of
            // formula 15500, which is 24.99 for the base size.
            formula = formulaTable.CreateItem();
            formula.FormulaExpression = "[F15500]*0.325";
            formula.UsedMeasurementOrFormula = new[]
            {
                new UsedMeasurementOrFormulaReference(false, new Key16(15500)),
            };
            formula.ShapeTypeControlId = Guid.Parse("5b668885-dbd4-43E7-9299-832036c02e33");
            formula.Key = Key16.Parse("20600");
            formula.Description = Phx.Translation.TranslationManager.Translation["GKS_Template_Formula_FrontSleeveSphere"].ToString();
            sizeSpecificFormula = formula.CreateSizeSpecificMeasurementOrFormulaData();
            sizeSpecificFormula.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeSpecificFormula.LengthInCm = -1;
            formula.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificFormula);
            formulaTable.AddOrSet(formula);


            ///Grading Points
            var dimensioningTable = shapeData.Grading.TableDimensioning;

            // Each dimensioning ties one measurement or formula to one or more start/end
            // grading-point pairs on a fabric piece. Its key is the source key plus the fabric
            // piece key: 5200 + 51 = 5251, 6400 + 56 = 6456, 15400 + 53 = 15453.
            var dimensioning = dimensioningTable.CreateItem();
            // FabricPieceKey 51 matches the fabric piece and the single shape created later under
            // the same key.
            dimensioning.FabricPieceKey = Key16.Parse("51");
            dimensioning.ShapeTypeControlId = Guid.Parse("5b668885-dbd4-43E7-9299-832036c02e33");
            dimensioning.Key = Key16.Parse("5251");
            // MeasurementKey points at measurement 5200 (62 cm). The horizontal dimensionings set
            // FormulaKey instead, so each dimensioning here sets exactly one of the two.
            dimensioning.MeasurementKey = Key16.Parse("5200");
            // The size-specific part carries only the ShapeSizeId, with no length, and is attached
            // before the concrete pairs.
            var sizeSpecificDimensioning = dimensioning.CreateSizeSpecificDimensioningData();
            sizeSpecificDimensioning.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            dimensioning.AddSizeSpecificDimensioningData(sizeSpecificDimensioning);
            // The concrete part spans grading point 1301 to 1001 with Factor 1 and Offset -8.
            // Every dimensioning here uses Factor 1; only the offsets vary: -8 for 5200, 4 for
            // 6300, -5 for 6400 and 0 for 15400.
            var concreteDimensioning = dimensioning.CreateConcreteDimensioningData();
            concreteDimensioning.StartGradingPointKey = Key16.Parse("1301");
            concreteDimensioning.EndGradingPointKey = Key16.Parse("1001");
            concreteDimensioning.Factor = 1;
            concreteDimensioning.Offset = -8;
            dimensioning.AddConcreteDimensioningData(concreteDimensioning);
            dimensioningTable.AddOrSet(dimensioning);

            // 5252 repeats 5251 for piece 52, with the 23xx/20xx points in place of 13xx/10xx and
            // the same offset of -8.
            dimensioning = dimensioningTable.CreateItem();
            dimensioning.FabricPieceKey = Key16.Parse("52");
            dimensioning.ShapeTypeControlId = Guid.Parse("5b668885-dbd4-43E7-9299-832036c02e33");
            dimensioning.Key = Key16.Parse("5252");
            dimensioning.MeasurementKey = Key16.Parse("5200");
            sizeSpecificDimensioning = dimensioning.CreateSizeSpecificDimensioningData();
            sizeSpecificDimensioning.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            dimensioning.AddSizeSpecificDimensioningData(sizeSpecificDimensioning);
            concreteDimensioning = dimensioning.CreateConcreteDimensioningData();
            concreteDimensioning.StartGradingPointKey = Key16.Parse("2301");
            concreteDimensioning.EndGradingPointKey = Key16.Parse("2001");
            concreteDimensioning.Factor = 1;
            concreteDimensioning.Offset = -8;
            dimensioning.AddConcreteDimensioningData(concreteDimensioning);
            dimensioningTable.AddOrSet(dimensioning);

			// 6351 spans 1302 to 1304, one point from each mirrored pair of piece 51, with offset
			// 4.
			dimensioning = dimensioningTable.CreateItem();
            dimensioning.FabricPieceKey = Key16.Parse("51");
            dimensioning.ShapeTypeControlId = Guid.Parse("5b668885-dbd4-43E7-9299-832036c02e33");
            dimensioning.Key = Key16.Parse("6351");
            dimensioning.MeasurementKey = Key16.Parse("6300");
            sizeSpecificDimensioning = dimensioning.CreateSizeSpecificDimensioningData();
            sizeSpecificDimensioning.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            dimensioning.AddSizeSpecificDimensioningData(sizeSpecificDimensioning);
            concreteDimensioning = dimensioning.CreateConcreteDimensioningData();
            concreteDimensioning.StartGradingPointKey = Key16.Parse("1302");
            concreteDimensioning.EndGradingPointKey = Key16.Parse("1304");
            concreteDimensioning.Factor = 1;
            concreteDimensioning.Offset = 4;
            dimensioning.AddConcreteDimensioningData(concreteDimensioning);
            dimensioningTable.AddOrSet(dimensioning);

			// 6352 is the piece-52 counterpart of 6351, spanning 2302 to 2304.
			dimensioning = dimensioningTable.CreateItem();
            dimensioning.FabricPieceKey = Key16.Parse("52");
            dimensioning.ShapeTypeControlId = Guid.Parse("5b668885-dbd4-43E7-9299-832036c02e33");
            dimensioning.Key = Key16.Parse("6352");
            dimensioning.MeasurementKey = Key16.Parse("6300");
            sizeSpecificDimensioning = dimensioning.CreateSizeSpecificDimensioningData();
            sizeSpecificDimensioning.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            dimensioning.AddSizeSpecificDimensioningData(sizeSpecificDimensioning);
            concreteDimensioning = dimensioning.CreateConcreteDimensioningData();
            concreteDimensioning.StartGradingPointKey = Key16.Parse("2302");
            concreteDimensioning.EndGradingPointKey = Key16.Parse("2304");
            concreteDimensioning.Factor = 1;
            concreteDimensioning.Offset = 4;
            dimensioning.AddConcreteDimensioningData(concreteDimensioning);
            dimensioningTable.AddOrSet(dimensioning);

            // 6453 and 6456 map measurement 6400 onto the two sleeve pieces, 53 and 56. Each runs
            // from the xx01 point to the xx03 point with offset -5.
            dimensioning = dimensioningTable.CreateItem();
            dimensioning.FabricPieceKey = Key16.Parse("53");
            dimensioning.ShapeTypeControlId = Guid.Parse("5b668885-dbd4-43E7-9299-832036c02e33");
            dimensioning.Key = Key16.Parse("6453");
            dimensioning.MeasurementKey = Key16.Parse("6400");
            sizeSpecificDimensioning = dimensioning.CreateSizeSpecificDimensioningData();
            sizeSpecificDimensioning.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            dimensioning.AddSizeSpecificDimensioningData(sizeSpecificDimensioning);
            concreteDimensioning = dimensioning.CreateConcreteDimensioningData();
            concreteDimensioning.StartGradingPointKey = Key16.Parse("3301");
            concreteDimensioning.EndGradingPointKey = Key16.Parse("3303");
            concreteDimensioning.Factor = 1;
            concreteDimensioning.Offset = -5;
            dimensioning.AddConcreteDimensioningData(concreteDimensioning);
            dimensioningTable.AddOrSet(dimensioning);

            dimensioning = dimensioningTable.CreateItem();
            dimensioning.FabricPieceKey = Key16.Parse("56");
            dimensioning.ShapeTypeControlId = Guid.Parse("5b668885-dbd4-43E7-9299-832036c02e33");
            dimensioning.Key = Key16.Parse("6456");
            dimensioning.MeasurementKey = Key16.Parse("6400");
            sizeSpecificDimensioning = dimensioning.CreateSizeSpecificDimensioningData();
            sizeSpecificDimensioning.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            dimensioning.AddSizeSpecificDimensioningData(sizeSpecificDimensioning);
            concreteDimensioning = dimensioning.CreateConcreteDimensioningData();
            concreteDimensioning.StartGradingPointKey = Key16.Parse("6301");
            concreteDimensioning.EndGradingPointKey = Key16.Parse("6303");
            concreteDimensioning.Factor = 1;
            concreteDimensioning.Offset = -5;
            dimensioning.AddConcreteDimensioningData(concreteDimensioning);
            dimensioningTable.AddOrSet(dimensioning);



			// IsHorizontal is set only on the two 15400 dimensionings. 15453 carries two concrete
			// pairs, 3301→3302 and 3303→3304, which are the two mirrored pairs of piece 53, each
			// with offset 0.
			dimensioning = dimensioningTable.CreateItem();
            dimensioning.IsHorizontal = true;
            dimensioning.FabricPieceKey = Key16.Parse("53");
            dimensioning.ShapeTypeControlId = Guid.Parse("5b668885-dbd4-43E7-9299-832036c02e33");
            dimensioning.Key = Key16.Parse("15453");
            dimensioning.FormulaKey = Key16.Parse("15400");
            sizeSpecificDimensioning = dimensioning.CreateSizeSpecificDimensioningData();
            sizeSpecificDimensioning.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            dimensioning.AddSizeSpecificDimensioningData(sizeSpecificDimensioning);
            concreteDimensioning = dimensioning.CreateConcreteDimensioningData();
            concreteDimensioning.StartGradingPointKey = Key16.Parse("3301");
            concreteDimensioning.EndGradingPointKey = Key16.Parse("3302");
            concreteDimensioning.Factor = 1;
            concreteDimensioning.Offset = 0;
            dimensioning.AddConcreteDimensioningData(concreteDimensioning);
            // The variable is reassigned from a second CreateConcreteDimensioningData call and
            // then added, so this dimensioning ends up with two concrete entries.
            concreteDimensioning = dimensioning.CreateConcreteDimensioningData();
            concreteDimensioning.StartGradingPointKey = Key16.Parse("3303");
            concreteDimensioning.EndGradingPointKey = Key16.Parse("3304");
            concreteDimensioning.Factor = 1;
            concreteDimensioning.Offset = 0;
            dimensioning.AddConcreteDimensioningData(concreteDimensioning);
            dimensioningTable.AddOrSet(dimensioning);

			// 15456 applies the same formula and the same two-pair layout to piece 56, using
			// 6301→6302 and 6303→6304.
			dimensioning = dimensioningTable.CreateItem();
            dimensioning.IsHorizontal = true;
            dimensioning.FabricPieceKey = Key16.Parse("56");
            dimensioning.ShapeTypeControlId = Guid.Parse("5b668885-dbd4-43E7-9299-832036c02e33");
            dimensioning.Key = Key16.Parse("15456");
			dimensioning.FormulaKey = Key16.Parse("15400");
            sizeSpecificDimensioning = dimensioning.CreateSizeSpecificDimensioningData();
            sizeSpecificDimensioning.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            dimensioning.AddSizeSpecificDimensioningData(sizeSpecificDimensioning);
            concreteDimensioning = dimensioning.CreateConcreteDimensioningData();
            concreteDimensioning.StartGradingPointKey = Key16.Parse("6301");
            concreteDimensioning.EndGradingPointKey = Key16.Parse("6302");
            concreteDimensioning.Factor = 1;
            concreteDimensioning.Offset = 0;
            dimensioning.AddConcreteDimensioningData(concreteDimensioning);
			concreteDimensioning = dimensioning.CreateConcreteDimensioningData();
            concreteDimensioning.StartGradingPointKey = Key16.Parse("6303");
            concreteDimensioning.EndGradingPointKey = Key16.Parse("6304");
            concreteDimensioning.Factor = 1;
            concreteDimensioning.Offset = 0;
            dimensioning.AddConcreteDimensioningData(concreteDimensioning);
            dimensioningTable.AddOrSet(dimensioning);
			
            // Each piece gets one center point plus two mirrored pairs of grading points. The keys
            // follow the piece number: piece 51 uses 13xx, 52 uses 23xx, 53 uses 33xx and 56 uses
            // 63xx.
            var gradingPointTable = shapeData.Grading.TableGradingPoint;

            // The center point of piece 51 has key 65484, which is 65535 − 51. The other centers
            // follow the same arithmetic: 65483, 65482 and 65479 for pieces 52, 53 and 56.
            var gradingPoint = gradingPointTable.CreateItem();
            gradingPoint.FabricPieceKey = Key16.Parse("51");
            gradingPoint.ShapeTypeControlId = Guid.Parse("5b668885-dbd4-43E7-9299-832036c02e33");
            // OriginKind.Center is set only on the four center points; the mirrored points leave
            // OriginKind at its CreateItem value.
            gradingPoint.OriginKind = OriginKind.Center;
            // The center point gets a Position dependency on 1301, and 1301 below gets a Position
            // dependency back on 65484, so the two are linked in both directions.
            var dependency = gradingPoint.CreateDependency(GradingPointDependendyKind.Position);
            dependency.KindPositionGradingPoint = Key16.Parse("1301");
            gradingPoint.AddDependency(dependency);
            // Here the key is set after the dependency is added; AddOrSet still comes after the
            // key.
            gradingPoint.Key = Key16.Parse("65484");
            gradingPointTable.AddOrSet(gradingPoint);

            // The center of piece 52, 65483, is tied to 2301 in the same two-way manner.
            gradingPoint = gradingPointTable.CreateItem();
            gradingPoint.FabricPieceKey = Key16.Parse("52");
            gradingPoint.ShapeTypeControlId = Guid.Parse("5b668885-dbd4-43E7-9299-832036c02e33");
            gradingPoint.OriginKind = OriginKind.Center;
            dependency = gradingPoint.CreateDependency(GradingPointDependendyKind.Position);
            dependency.KindPositionGradingPoint = Key16.Parse("2301");
            gradingPoint.AddDependency(dependency);
            gradingPoint.Key = Key16.Parse("65483");
            gradingPointTable.AddOrSet(gradingPoint);

            // The center of piece 53, 65482, is tied to 3301.
            gradingPoint = gradingPointTable.CreateItem();
            gradingPoint.FabricPieceKey = Key16.Parse("53");
            gradingPoint.ShapeTypeControlId = Guid.Parse("5b668885-dbd4-43E7-9299-832036c02e33");
            gradingPoint.OriginKind = OriginKind.Center;
            dependency = gradingPoint.CreateDependency(GradingPointDependendyKind.Position);
            dependency.KindPositionGradingPoint = Key16.Parse("3301");
            gradingPoint.AddDependency(dependency);
            gradingPoint.Key = Key16.Parse("65482");
            gradingPointTable.AddOrSet(gradingPoint);

            // The center of piece 56, 65479, is tied to 6301. The drop from 65482 to 65479 matches
            // the jump from piece key 53 to 56.
            gradingPoint = gradingPointTable.CreateItem();
            gradingPoint.FabricPieceKey = Key16.Parse("56");
            gradingPoint.ShapeTypeControlId = Guid.Parse("5b668885-dbd4-43E7-9299-832036c02e33");
            gradingPoint.OriginKind = OriginKind.Center;
            dependency = gradingPoint.CreateDependency(GradingPointDependendyKind.Position);
            dependency.KindPositionGradingPoint = Key16.Parse("6301");
            gradingPoint.AddDependency(dependency);
            gradingPoint.Key = Key16.Parse("65479");
            gradingPointTable.AddOrSet(gradingPoint);

            // 1301 carries two dependencies: a vertical-axis Mirror of 1302 and a Position on
            // center point 65484. The Mirror is added first, then the variable is reassigned for
            // the Position dependency.
            gradingPoint = gradingPointTable.CreateItem();
            gradingPoint.FabricPieceKey = Key16.Parse("51");
            var dependency2 = gradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency2.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependency2.KindMirrorGradingPointMirrored = Key16.Parse("1302");
            gradingPoint.AddDependency(dependency2);
            gradingPoint.ShapeTypeControlId = Guid.Parse("5b668885-dbd4-43E7-9299-832036c02e33");
            dependency2 = gradingPoint.CreateDependency(GradingPointDependendyKind.Position);
            dependency2.KindPositionGradingPoint = Key16.Parse("65484");
            gradingPoint.AddDependency(dependency2);
            gradingPoint.Key = Key16.Parse("1301");
            gradingPointTable.AddOrSet(gradingPoint);

            // 1302 mirrors 1301 on the vertical axis, so the two name each other as mirror
            // partners; unlike 1301, 1302 has no Position dependency.
            gradingPoint = gradingPointTable.CreateItem();
            gradingPoint.FabricPieceKey = Key16.Parse("51");
            var dependency3 = gradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency3.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependency3.KindMirrorGradingPointMirrored = Key16.Parse("1301");
            gradingPoint.AddDependency(dependency3);
            gradingPoint.ShapeTypeControlId = Guid.Parse("5b668885-dbd4-43E7-9299-832036c02e33");
            gradingPoint.Key = Key16.Parse("1302");
            gradingPointTable.AddOrSet(gradingPoint);

            gradingPoint = gradingPointTable.CreateItem();
            gradingPoint.FabricPieceKey = Key16.Parse("51");
            var dependency4 = gradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency4.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependency4.KindMirrorGradingPointMirrored = Key16.Parse("1304");
            gradingPoint.AddDependency(dependency4);
            gradingPoint.ShapeTypeControlId = Guid.Parse("5b668885-dbd4-43E7-9299-832036c02e33");
            gradingPoint.Key = Key16.Parse("1303");
            gradingPointTable.AddOrSet(gradingPoint);

            // 1304 names 1303 as its mirror partner, which closes the pair.
            gradingPoint = gradingPointTable.CreateItem();
            gradingPoint.FabricPieceKey = Key16.Parse("51");
            var dependency5 = gradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency5.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependency5.KindMirrorGradingPointMirrored = Key16.Parse("1303");
            gradingPoint.AddDependency(dependency5);
            gradingPoint.ShapeTypeControlId = Guid.Parse("5b668885-dbd4-43E7-9299-832036c02e33");
            gradingPoint.Key = Key16.Parse("1304");
            gradingPointTable.AddOrSet(gradingPoint);

            // Piece 52 repeats the pattern: 2301 mirrors 2302 and is positioned on center 65483.
            gradingPoint = gradingPointTable.CreateItem();
            gradingPoint.FabricPieceKey = Key16.Parse("52");
            var dependency6 = gradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency6.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependency6.KindMirrorGradingPointMirrored = Key16.Parse("2302");
            gradingPoint.AddDependency(dependency6);
            gradingPoint.ShapeTypeControlId = Guid.Parse("5b668885-dbd4-43E7-9299-832036c02e33");
            dependency6 = gradingPoint.CreateDependency(GradingPointDependendyKind.Position);
            dependency6.KindPositionGradingPoint = Key16.Parse("65483");
            gradingPoint.AddDependency(dependency6);
            gradingPoint.Key = Key16.Parse("2301");
            gradingPointTable.AddOrSet(gradingPoint);

            // 2302 mirrors 2301 and has no Position dependency, like 1302.
            gradingPoint = gradingPointTable.CreateItem();
            gradingPoint.FabricPieceKey = Key16.Parse("52");
            var dependency7 = gradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency7.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependency7.KindMirrorGradingPointMirrored = Key16.Parse("2301");
            gradingPoint.AddDependency(dependency7);
            gradingPoint.ShapeTypeControlId = Guid.Parse("5b668885-dbd4-43E7-9299-832036c02e33");
            gradingPoint.Key = Key16.Parse("2302");
            gradingPointTable.AddOrSet(gradingPoint);

            // 2303 and 2304 are the second mirrored pair of piece 52 and anchor its vertical shape
            // lines.
            gradingPoint = gradingPointTable.CreateItem();
            gradingPoint.FabricPieceKey = Key16.Parse("52");
            var dependency8 = gradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency8.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependency8.KindMirrorGradingPointMirrored = Key16.Parse("2304");
            gradingPoint.AddDependency(dependency8);
            gradingPoint.ShapeTypeControlId = Guid.Parse("5b668885-dbd4-43E7-9299-832036c02e33");
            gradingPoint.Key = Key16.Parse("2303");
            gradingPointTable.AddOrSet(gradingPoint);

            gradingPoint = gradingPointTable.CreateItem();
            gradingPoint.FabricPieceKey = Key16.Parse("52");
            var dependency9 = gradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency9.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependency9.KindMirrorGradingPointMirrored = Key16.Parse("2303");
            gradingPoint.AddDependency(dependency9);
            gradingPoint.ShapeTypeControlId = Guid.Parse("5b668885-dbd4-43E7-9299-832036c02e33");
            gradingPoint.Key = Key16.Parse("2304");
            gradingPointTable.AddOrSet(gradingPoint);

			// 3301 mirrors 3302 and is positioned on 65482; it is also the start point of
			// dimensionings 6453 and 15453.
			gradingPoint = gradingPointTable.CreateItem();
            gradingPoint.FabricPieceKey = Key16.Parse("53");
            var dependency10 = gradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency10.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependency10.KindMirrorGradingPointMirrored = Key16.Parse("3302");
            gradingPoint.AddDependency(dependency10);
            gradingPoint.ShapeTypeControlId = Guid.Parse("5b668885-dbd4-43E7-9299-832036c02e33");
            dependency10 = gradingPoint.CreateDependency(GradingPointDependendyKind.Position);
            dependency10.KindPositionGradingPoint = Key16.Parse("65482");
            gradingPoint.AddDependency(dependency10);
            gradingPoint.Key = Key16.Parse("3301");
            gradingPointTable.AddOrSet(gradingPoint);

			// 3302 is the end point of the first concrete pair of 15453.
			gradingPoint = gradingPointTable.CreateItem();
            gradingPoint.FabricPieceKey = Key16.Parse("53");
            var dependency11 = gradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency11.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependency11.KindMirrorGradingPointMirrored = Key16.Parse("3301");
            gradingPoint.AddDependency(dependency11);
            gradingPoint.ShapeTypeControlId = Guid.Parse("5b668885-dbd4-43E7-9299-832036c02e33");
            gradingPoint.Key = Key16.Parse("3302");
            gradingPointTable.AddOrSet(gradingPoint);

            // 3303 and 3304 are the second pair of piece 53; 15453 spans them as its second
            // concrete entry.
            gradingPoint = gradingPointTable.CreateItem();
            gradingPoint.FabricPieceKey = Key16.Parse("53");
            var dependency12 = gradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency12.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependency12.KindMirrorGradingPointMirrored = Key16.Parse("3304");
            gradingPoint.AddDependency(dependency12);
            gradingPoint.ShapeTypeControlId = Guid.Parse("5b668885-dbd4-43E7-9299-832036c02e33");
            gradingPoint.Key = Key16.Parse("3303");
            gradingPointTable.AddOrSet(gradingPoint);

			gradingPoint = gradingPointTable.CreateItem();
            gradingPoint.FabricPieceKey = Key16.Parse("53");
            var dependency13 = gradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency13.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependency13.KindMirrorGradingPointMirrored = Key16.Parse("3303");
            gradingPoint.AddDependency(dependency13);
            gradingPoint.ShapeTypeControlId = Guid.Parse("5b668885-dbd4-43E7-9299-832036c02e33");
            gradingPoint.Key = Key16.Parse("3304");
            gradingPointTable.AddOrSet(gradingPoint);

            // 6301 mirrors 6302 and is positioned on 65479, following the same structure as piece
            // 53.
            gradingPoint = gradingPointTable.CreateItem();
            gradingPoint.FabricPieceKey = Key16.Parse("56");
            var dependency14 = gradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency14.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependency14.KindMirrorGradingPointMirrored = Key16.Parse("6302");
            gradingPoint.AddDependency(dependency14);
            gradingPoint.ShapeTypeControlId = Guid.Parse("5b668885-dbd4-43E7-9299-832036c02e33");
            dependency14 = gradingPoint.CreateDependency(GradingPointDependendyKind.Position);
            dependency14.KindPositionGradingPoint = Key16.Parse("65479");
            gradingPoint.AddDependency(dependency14);
            gradingPoint.Key = Key16.Parse("6301");
            gradingPointTable.AddOrSet(gradingPoint);

			gradingPoint = gradingPointTable.CreateItem();
            gradingPoint.FabricPieceKey = Key16.Parse("56");
            var dependency15 = gradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency15.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependency15.KindMirrorGradingPointMirrored = Key16.Parse("6301");
            gradingPoint.AddDependency(dependency15);
            gradingPoint.ShapeTypeControlId = Guid.Parse("5b668885-dbd4-43E7-9299-832036c02e33");
            gradingPoint.Key = Key16.Parse("6302");
            gradingPointTable.AddOrSet(gradingPoint);

			// 6303 and 6304 complete the point set for piece 56; 6303 is also the end point of
			// dimensioning 6456.
			gradingPoint = gradingPointTable.CreateItem();
            gradingPoint.FabricPieceKey = Key16.Parse("56");
            var dependency16 = gradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency16.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependency16.KindMirrorGradingPointMirrored = Key16.Parse("6304");
            gradingPoint.AddDependency(dependency16);
            gradingPoint.ShapeTypeControlId = Guid.Parse("5b668885-dbd4-43E7-9299-832036c02e33");
            gradingPoint.Key = Key16.Parse("6303");
            gradingPointTable.AddOrSet(gradingPoint);

            gradingPoint = gradingPointTable.CreateItem();
            gradingPoint.FabricPieceKey = Key16.Parse("56");
            var dependency17 = gradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency17.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependency17.KindMirrorGradingPointMirrored = Key16.Parse("6303");
            gradingPoint.AddDependency(dependency17);
            gradingPoint.ShapeTypeControlId = Guid.Parse("5b668885-dbd4-43E7-9299-832036c02e33");
            gradingPoint.Key = Key16.Parse("6304");
            gradingPointTable.AddOrSet(gradingPoint);

            // Four fabric pieces are added with keys 51, 52, 53 and 56, the same keys used by the
            // dimensionings, grading points and single shapes.
            var fabricpieces = shapeData.Grading.TableFabricPiece;
			
            // Piece 51 is a Fullness shape at the front. Its vertical reference key, 1321, follows
            // the same 13xx numbering as its grading points.
            var fabricPiece = fabricpieces.CreateItem();
            fabricPiece.ShapeKind = SingleShapeKind.Fullness;
            fabricPiece.PositionAtBody = SingleShapePositionAtBody.Front;
            fabricPiece.ShapeTypeControlId = Guid.Parse("5b668885-dbd4-43E7-9299-832036c02e33");
            fabricPiece.VerticalReferenceGradingPointKey = Key16.Parse("1321");
            fabricPiece.Key = Key16.Parse("51");
            fabricPiece.Name = @"gid:{9706c5cf-df30-445c-94eb-b28e8d74ac46}";
            fabricpieces.AddOrSet(fabricPiece);

            // Piece 52 is also Fullness, but PositionAtBody is not assigned, so it keeps the value
            // CreateItem gives it.
            fabricPiece = fabricpieces.CreateItem();
            fabricPiece.ShapeKind = SingleShapeKind.Fullness;
            fabricPiece.ShapeTypeControlId = Guid.Parse("5b668885-dbd4-43E7-9299-832036c02e33");
            fabricPiece.VerticalReferenceGradingPointKey = Key16.Parse("2321");
            fabricPiece.Key = Key16.Parse("52");
            fabricPiece.Name = @"gid:{c13a3604-f9a5-4d09-8995-0ac25f621eac}";
            fabricpieces.AddOrSet(fabricPiece);

            // Piece 53 is a Sleeve on the left, with vertical reference 3321.
            fabricPiece = fabricpieces.CreateItem();
            fabricPiece.ShapeKind = SingleShapeKind.Sleeve;
            fabricPiece.PositionAtBody = SingleShapePositionAtBody.Left;
            fabricPiece.ShapeTypeControlId = Guid.Parse("5b668885-dbd4-43E7-9299-832036c02e33");
            fabricPiece.VerticalReferenceGradingPointKey = Key16.Parse("3321");
            fabricPiece.Key = Key16.Parse("53");
            fabricPiece.Name = @"gid:{b3253c12-9b26-4c03-a2d1-90604ba5abfa}";
            fabricpieces.AddOrSet(fabricPiece);

            // Piece 56 is a SleeveHem on the left, with vertical reference 6321.
            fabricPiece = fabricpieces.CreateItem();
            fabricPiece.ShapeKind = SingleShapeKind.SleeveHem;
            fabricPiece.PositionAtBody = SingleShapePositionAtBody.Left;
            fabricPiece.ShapeTypeControlId = Guid.Parse("5b668885-dbd4-43E7-9299-832036c02e33");
            fabricPiece.VerticalReferenceGradingPointKey = Key16.Parse("6321");
            fabricPiece.Key = Key16.Parse("56");
            fabricPiece.Name = @"gid:{6cfd4fa8-c846-4080-bb71-c7783feaaec1}";
            fabricpieces.AddOrSet(fabricPiece);

            // The measurement sequence is kept as custom metadata under the name
            // MeasurementSequence; an existing entry is extended rather than replaced.
            var measurementSequence = shapeData.MetaData.GetCustomMetaData("MeasurementSequence");

            // When no entry exists, a new item with an empty List<Key16> is created locally. It is
            // stored only by the SetCustomMetaData call below.
            if (measurementSequence == null)
            {
                measurementSequence = new CustomMetaDataItem
                {
                    Value = new System.Collections.Generic.List<Key16>()
                };
            }

            // The as-cast yields null when an existing value is not a List<Key16>, and AddRange on
            // null throws NullReferenceException, so a stored value must be that list type or
            // derive from it.
            var convertedMetaData = measurementSequence.Value as System.Collections.Generic.List<Key16>;
            // AddRange appends 47 keys without checking for duplicates, so keys already present,
            // or a second call of this method, leave repeated entries. The keys stay in the order
            // written, which is not numeric: 16700 and 17200 come before 16500.
            convertedMetaData.AddRange(new[]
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
                new Key16(6400),
                new Key16(6500),
                new Key16(6600),
                new Key16(6700),
                new Key16(7000),
                new Key16(7200),
                new Key16(7300),
                new Key16(7400),
                new Key16(7500),
                new Key16(7600),
                new Key16(7700),
                new Key16(7800),
                new Key16(7900),
                new Key16(8900),
                new Key16(15000),
                new Key16(15400),
                new Key16(15500),
                new Key16(15700),
                new Key16(15800),
                new Key16(16000),
                new Key16(16100),
                new Key16(16200),
                new Key16(16300),
                new Key16(16400),
                new Key16(16700),
                new Key16(17200),
                new Key16(16500),
                new Key16(18200),
                new Key16(18300),
                new Key16(19000),
                new Key16(19100),
                new Key16(20500),
                new Key16(20600),
            });
            // The list is written back wrapped in a new CustomMetaDataItem, which is also what
            // stores the item created in the null case above.
            shapeData.MetaData.SetCustomMetaData("MeasurementSequence", new CustomMetaDataItem
            {
                Value = convertedMetaData,
            });

            //Grading
            var size = shapeData.ShapeSizes.FirstOrDefault(size => size.Id == Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"));

            // The base size is looked up by the same Guid that was set as SelectedShapeSizeId; a
            // new size is created only when no size has that Guid.
            if (size == null)
            {
                // CreateShapeSize is passed the name "M". The new size is marked IsBase and then
                // given the template Guid, so the checks below run against it.
                size = shapeData.CreateShapeSize("M");
                size.IsBase = true;
                size.Id = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            }

            // Each fabric piece gets one single shape on this size. The Any check chooses between
            // building a new shape for key 51 and extending the existing one; both branches add
            // the same four shape lines and three marks.
            if (!size.SingleShapes.Any(siSh => siSh.FabricPieceKey.Key == 51))
            {
                // CreateNewSingleShape receives the size. CreateBaseShapeElement has to run before
                // BaseShapeElement is read a few steps later.
                var singleShape = shapeData.CreateNewSingleShape(size);
                singleShape.CreateBaseShapeElement();
                // Piece 51's single shape is sized 150 by 187; piece 52 uses 150 by 190, and both
                // sleeve pieces use 108 by 192.
                singleShape.SetDimension(150, 187);
                // ShapeInputType.Grading is set on every single shape this method creates.
                singleShape.ShapeInputType = ShapeInputType.Grading;
                // FabricPieceKey 51 is what the Any check above and the else branch's lookups
                // match on.
                singleShape.FabricPieceKey = Key16.Parse("51");

                // Line keys are added to the base element in the order 30100, 30300, 30200, 30400,
                // while the line table below receives the lines as 30100, 30200, 30300, 30400.
                var singleShapeBase = singleShape.BaseShapeElement;
                // GeometryMirrorType is set to None on each base element this method creates.
                singleShapeBase.GeometryMirrorType = MirrorKind.None;
                singleShapeBase.AddShapeLineKey(new Key16(30100));
                singleShapeBase.AddShapeLineKey(new Key16(30300));
                singleShapeBase.AddShapeLineKey(new Key16(30200));
                singleShapeBase.AddShapeLineKey(new Key16(30400));

            // Shape lines go into this single shape's own table, so the same four keys are reused
            // for every piece.
            var shapelines = singleShape.TableShapeLine;

            // 30100 is a horizontal line of 72 stitches over 24 cm, which is 3 stitches per cm,
            // with stepping equal to size on both axes. It is anchored at grading point 1301.
            var shapeline = shapelines.CreateItem();
            shapeline.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            // On each line here, stepping and size carry the same stitch counts,
            // SteppingFactorHandKnitting is 0 and IsDynamicLineFunction is true.
            shapeline.LineSteppingXInStitches = 72;
            shapeline.LineSteppingYInStitches = 0;
            shapeline.LineSizeXInStitches = 72;
            shapeline.LineSizeYInStitches = 0;
            shapeline.LineSizeXInCm = 24;
            shapeline.LineSizeYInCm = 0;
            shapeline.SteppingFactorHandKnitting = 0;
            shapeline.IsDynamicLineFunction = true;
            // GradingPointKey ties the line to a grading point of the same piece, so renaming a
            // point in the grading-point table requires the same change here.
            shapeline.GradingPointKey = Key16.Parse("1301");
            shapeline.Key = Key16.Parse("30100");
            shapeline.ItemColor = new DataColor("#ffe9ae5f");
            shapelines.AddOrSet(shapeline);

            shapeline = shapelines.CreateItem();
            shapeline.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeline.LineLocationForMainLine = LineLocation.RightHalf;
            shapeline.LineSteppingXInStitches = 72;
            shapeline.LineSteppingYInStitches = 0;
            shapeline.LineSizeXInStitches = 72;
            shapeline.LineSizeYInStitches = 0;
            shapeline.LineSizeXInCm = 24;
            shapeline.LineSizeYInCm = 0;
            shapeline.SteppingFactorHandKnitting = 0;
            shapeline.IsDynamicLineFunction = true;
            shapeline.GradingPointKey = Key16.Parse("1302");
            shapeline.Key = Key16.Parse("30200");
            shapeline.ItemColor = new DataColor("#ffffffa4");
            shapelines.AddOrSet(shapeline);

            // 30300 is vertical: 15 stitches over 5 cm, again 3 per cm, anchored at 1303. It is
            // flagged IsStartForMainLine, as is 30400; the horizontal lines do not set that flag.
            shapeline = shapelines.CreateItem();
            shapeline.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeline.LineSteppingXInStitches = 0;
            shapeline.LineSteppingYInStitches = 15;
            shapeline.LineSizeXInStitches = 0;
            shapeline.LineSizeYInStitches = 15;
            shapeline.LineSizeXInCm = 0;
            shapeline.LineSizeYInCm = 5;
            shapeline.SteppingFactorHandKnitting = 0;
            shapeline.IsDynamicLineFunction = true;
            shapeline.GradingPointKey = Key16.Parse("1303");
            shapeline.IsStartForMainLine = true;
            shapeline.Key = Key16.Parse("30300");
            shapeline.ItemColor = new DataColor("#ffe9ae5f");
            shapelines.AddOrSet(shapeline);

            // 30400 is the RightHalf counterpart of 30300, anchored at 1304.
            shapeline = shapelines.CreateItem();
            shapeline.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeline.LineLocationForMainLine = LineLocation.RightHalf;
            shapeline.LineSteppingXInStitches = 0;
            shapeline.LineSteppingYInStitches = 15;
            shapeline.LineSizeXInStitches = 0;
            shapeline.LineSizeYInStitches = 15;
            shapeline.LineSizeXInCm = 0;
            shapeline.LineSizeYInCm = 5;
            shapeline.SteppingFactorHandKnitting = 0;
            shapeline.IsDynamicLineFunction = true;
            shapeline.GradingPointKey = Key16.Parse("1304");
            shapeline.IsStartForMainLine = true;
            shapeline.Key = Key16.Parse("30400");
            shapeline.ItemColor = new DataColor("#ffffffa4");
            shapelines.AddOrSet(shapeline);

                // Shape marks go into the single shape's own mark table: keys 1, 2 and 3 for
                // pieces 51 and 52, and only key 1 for the sleeve pieces.
                var shapemarks = singleShape.TableShapeMark;

                // Mark 1 sits on center grading point 65484 as a KnittingElement, with a Center
                // origin for all sizes.
                var shapemark = shapemarks.CreateItem();
                shapemark.GradingPointKey = Key16.Parse("65484");
                shapemark.MarkContentKind = MarkContentKind.KnittingElement;
                shapemark.OriginPointAllSizes = OriginKind.Center;
                shapemark.Key = Key16.Parse("1");
                shapemarks.AddOrSet(shapemark);

                // Marks 2 and 3 are placed at the start position of a shape line with offsets (-8,
                // 62) and (8, 62), mirror images across x, on grading points 1001 and 1002.
                shapemark = shapemarks.CreateItem();
                shapemark.PositionAtShapeLine = ShapeMarkLinePos.AtStartPosition;
                shapemark.OffsetInUnitAtShapeLine = new Position<double>(-8, 62);
                shapemark.GradingPointKey = Key16.Parse("1001");
                shapemark.Key = Key16.Parse("2");
                shapemarks.AddOrSet(shapemark);

                // Mark 3 is the positive-x counterpart of mark 2 and uses the other point, 1002.
                shapemark = shapemarks.CreateItem();
                shapemark.PositionAtShapeLine = ShapeMarkLinePos.AtStartPosition;
                shapemark.OffsetInUnitAtShapeLine = new Position<double>(8, 62);
                shapemark.GradingPointKey = Key16.Parse("1002");
                shapemark.Key = Key16.Parse("3");
                shapemarks.AddOrSet(shapemark);
            }
            else
            {
                // The Any check guarantees that FirstOrDefault finds a shape here, so
                // BaseShapeElement is read without a null check. The same lookup is repeated for
                // the line and mark tables.
                var singleShapeBase = size.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 51).BaseShapeElement;
                // Picks the first existing line key that is a multiple of 200, for example 30200
                // (30200 % 200 = 0) but not 30100 (remainder 100). If no key matches,
                // FirstOrDefault returns default(Key16), and that value is passed on as is.
                var shapeLine = singleShapeBase.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0);

                // 30100 and 30300 are both inserted relative to the same found key, 30100 first,
                // while 30200 and 30400 are appended with AddShapeLineKey.
                singleShapeBase.InsertShapeLineKey(new Key16(30100), shapeLine);
                singleShapeBase.InsertShapeLineKey(new Key16(30300), shapeLine);
                singleShapeBase.AddShapeLineKey(new Key16(30200));
                singleShapeBase.AddShapeLineKey(new Key16(30400));

                // The line values below repeat the create branch exactly, so a change in one
                // branch must be copied to the other to keep both paths producing the same lines.
                var shapelines = size.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 51).TableShapeLine;

                var shapeline = shapelines.CreateItem();
                shapeline.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                shapeline.LineSteppingXInStitches = 72;
                shapeline.LineSteppingYInStitches = 0;
                shapeline.LineSizeXInStitches = 72;
                shapeline.LineSizeYInStitches = 0;
                shapeline.LineSizeXInCm = 24;
                shapeline.LineSizeYInCm = 0;
                shapeline.SteppingFactorHandKnitting = 0;
                shapeline.IsDynamicLineFunction = true;
                shapeline.GradingPointKey = Key16.Parse("1301");
                shapeline.Key = Key16.Parse("30100");
                shapeline.ItemColor = new DataColor("#ffe9ae5f");
                shapelines.AddOrSet(shapeline);

                shapeline = shapelines.CreateItem();
                shapeline.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                shapeline.LineLocationForMainLine = LineLocation.RightHalf;
                shapeline.LineSteppingXInStitches = 72;
                shapeline.LineSteppingYInStitches = 0;
                shapeline.LineSizeXInStitches = 72;
                shapeline.LineSizeYInStitches = 0;
                shapeline.LineSizeXInCm = 24;
                shapeline.LineSizeYInCm = 0;
                shapeline.SteppingFactorHandKnitting = 0;
                shapeline.IsDynamicLineFunction = true;
                shapeline.GradingPointKey = Key16.Parse("1302");
                shapeline.Key = Key16.Parse("30200");
                shapeline.ItemColor = new DataColor("#ffffffa4");
                shapelines.AddOrSet(shapeline);

                shapeline = shapelines.CreateItem();
                shapeline.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                shapeline.LineSteppingXInStitches = 0;
                shapeline.LineSteppingYInStitches = 15;
                shapeline.LineSizeXInStitches = 0;
                shapeline.LineSizeYInStitches = 15;
                shapeline.LineSizeXInCm = 0;
                shapeline.LineSizeYInCm = 5;
                shapeline.SteppingFactorHandKnitting = 0;
                shapeline.IsDynamicLineFunction = true;
                shapeline.GradingPointKey = Key16.Parse("1303");
                shapeline.IsStartForMainLine = true;
                shapeline.Key = Key16.Parse("30300");
                shapeline.ItemColor = new DataColor("#ffe9ae5f");
                shapelines.AddOrSet(shapeline);

                shapeline = shapelines.CreateItem();
                shapeline.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                shapeline.LineLocationForMainLine = LineLocation.RightHalf;
                shapeline.LineSteppingXInStitches = 0;
                shapeline.LineSteppingYInStitches = 15;
                shapeline.LineSizeXInStitches = 0;
                shapeline.LineSizeYInStitches = 15;
                shapeline.LineSizeXInCm = 0;
                shapeline.LineSizeYInCm = 5;
                shapeline.SteppingFactorHandKnitting = 0;
                shapeline.IsDynamicLineFunction = true;
                shapeline.GradingPointKey = Key16.Parse("1304");
                shapeline.IsStartForMainLine = true;
                shapeline.Key = Key16.Parse("30400");
                shapeline.ItemColor = new DataColor("#ffffffa4");
                shapelines.AddOrSet(shapeline);

                // The marks repeat the create branch, including keys 1, 2 and 3 and grading points
                // 65484, 1001 and 1002.
                var shapemarks = size.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 51).TableShapeMark;

                var shapemark = shapemarks.CreateItem();
                shapemark.GradingPointKey = Key16.Parse("65484");
                shapemark.MarkContentKind = MarkContentKind.KnittingElement;
                shapemark.OriginPointAllSizes = OriginKind.Center;
                shapemark.Key = Key16.Parse("1");
                shapemarks.AddOrSet(shapemark);

                shapemark = shapemarks.CreateItem();
                shapemark.PositionAtShapeLine = ShapeMarkLinePos.AtStartPosition;
                shapemark.OffsetInUnitAtShapeLine = new Position<double>(-8, 62);
                shapemark.GradingPointKey = Key16.Parse("1001");
                shapemark.Key = Key16.Parse("2");
                shapemarks.AddOrSet(shapemark);

                shapemark = shapemarks.CreateItem();
                shapemark.PositionAtShapeLine = ShapeMarkLinePos.AtStartPosition;
                shapemark.OffsetInUnitAtShapeLine = new Position<double>(8, 62);
                shapemark.GradingPointKey = Key16.Parse("1002");
                shapemark.Key = Key16.Parse("3");
                shapemarks.AddOrSet(shapemark);
            }

            // Piece 52 follows piece 51's block with its own values: size 150 by 190, line anchors
            // 2301–2304, the center mark on 65483 and marks 2 and 3 on 2001 and 2002.
            if (!size.SingleShapes.Any(siSh => siSh.FabricPieceKey.Key == 52))
            {
                var singleShape = shapeData.CreateNewSingleShape(size);
                singleShape.CreateBaseShapeElement();
                singleShape.SetDimension(150, 190);
                singleShape.ShapeInputType = ShapeInputType.Grading;
                // FabricPieceKey 52 links this shape to fabric piece 52 and to dimensionings 5252
                // and 6352.
                singleShape.FabricPieceKey = Key16.Parse("52");

                var singleShapeBase = singleShape.BaseShapeElement;
                singleShapeBase.GeometryMirrorType = MirrorKind.None;
                singleShapeBase.AddShapeLineKey(new Key16(30100));
                singleShapeBase.AddShapeLineKey(new Key16(30300));
                singleShapeBase.AddShapeLineKey(new Key16(30200));
                singleShapeBase.AddShapeLineKey(new Key16(30400));

                var shapelines = singleShape.TableShapeLine;

                var shapeline = shapelines.CreateItem();
                shapeline.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                shapeline.LineSteppingXInStitches = 72;
                shapeline.LineSteppingYInStitches = 0;
                shapeline.LineSizeXInStitches = 72;
                shapeline.LineSizeYInStitches = 0;
                shapeline.LineSizeXInCm = 24;
                shapeline.LineSizeYInCm = 0;
                shapeline.SteppingFactorHandKnitting = 0;
                shapeline.IsDynamicLineFunction = true;
                // The anchors switch to the 23xx points; sizes, stepping and colors match piece
                // 51.
                shapeline.GradingPointKey = Key16.Parse("2301");
                shapeline.Key = Key16.Parse("30100");
                shapeline.ItemColor = new DataColor("#ffe9ae5f");
                shapelines.AddOrSet(shapeline);

                shapeline = shapelines.CreateItem();
                shapeline.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                shapeline.LineLocationForMainLine = LineLocation.RightHalf;
                shapeline.LineSteppingXInStitches = 72;
                shapeline.LineSteppingYInStitches = 0;
                shapeline.LineSizeXInStitches = 72;
                shapeline.LineSizeYInStitches = 0;
                shapeline.LineSizeXInCm = 24;
                shapeline.LineSizeYInCm = 0;
                shapeline.SteppingFactorHandKnitting = 0;
                shapeline.IsDynamicLineFunction = true;
                shapeline.GradingPointKey = Key16.Parse("2302");
                shapeline.Key = Key16.Parse("30200");
                shapeline.ItemColor = new DataColor("#ffffffa4");
                shapelines.AddOrSet(shapeline);

                shapeline = shapelines.CreateItem();
                shapeline.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                shapeline.LineSteppingXInStitches = 0;
                shapeline.LineSteppingYInStitches = 15;
                shapeline.LineSizeXInStitches = 0;
                shapeline.LineSizeYInStitches = 15;
                shapeline.LineSizeXInCm = 0;
                shapeline.LineSizeYInCm = 5;
                shapeline.SteppingFactorHandKnitting = 0;
                shapeline.IsDynamicLineFunction = true;
                shapeline.GradingPointKey = Key16.Parse("2303");
                shapeline.IsStartForMainLine = true;
                shapeline.Key = Key16.Parse("30300");
                shapeline.ItemColor = new DataColor("#ffe9ae5f");
                shapelines.AddOrSet(shapeline);

                shapeline = shapelines.CreateItem();
                shapeline.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                shapeline.LineLocationForMainLine = LineLocation.RightHalf;
                shapeline.LineSteppingXInStitches = 0;
                shapeline.LineSteppingYInStitches = 15;
                shapeline.LineSizeXInStitches = 0;
                shapeline.LineSizeYInStitches = 15;
                shapeline.LineSizeXInCm = 0;
                shapeline.LineSizeYInCm = 5;
                shapeline.SteppingFactorHandKnitting = 0;
                shapeline.IsDynamicLineFunction = true;
                shapeline.GradingPointKey = Key16.Parse("2304");
                shapeline.IsStartForMainLine = true;
                shapeline.Key = Key16.Parse("30400");
                shapeline.ItemColor = new DataColor("#ffffffa4");
                shapelines.AddOrSet(shapeline);

                var shapemarks = singleShape.TableShapeMark;

                var shapemark = shapemarks.CreateItem();
                // The center mark uses 65483, the center grading point of piece 52.
                shapemark.GradingPointKey = Key16.Parse("65483");
                shapemark.MarkContentKind = MarkContentKind.KnittingElement;
                shapemark.OriginPointAllSizes = OriginKind.Center;
                shapemark.Key = Key16.Parse("1");
                shapemarks.AddOrSet(shapemark);

                shapemark = shapemarks.CreateItem();
                shapemark.PositionAtShapeLine = ShapeMarkLinePos.AtStartPosition;
                shapemark.OffsetInUnitAtShapeLine = new Position<double>(-8, 62);
                shapemark.GradingPointKey = Key16.Parse("2001");
                shapemark.Key = Key16.Parse("2");
                shapemarks.AddOrSet(shapemark);

                shapemark = shapemarks.CreateItem();
                shapemark.PositionAtShapeLine = ShapeMarkLinePos.AtStartPosition;
                shapemark.OffsetInUnitAtShapeLine = new Position<double>(8, 62);
                shapemark.GradingPointKey = Key16.Parse("2002");
                shapemark.Key = Key16.Parse("3");
                shapemarks.AddOrSet(shapemark);
            }
            else
            {
                // For an existing piece 52, the code applies the same splice as for 51, inserting
                // at the first line key divisible by 200.
                var singleShapeBase = size.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 52).BaseShapeElement;
                var shapeLine = singleShapeBase.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0);

                singleShapeBase.InsertShapeLineKey(new Key16(30100), shapeLine);
                singleShapeBase.InsertShapeLineKey(new Key16(30300), shapeLine);
                singleShapeBase.AddShapeLineKey(new Key16(30200));
                singleShapeBase.AddShapeLineKey(new Key16(30400));

                var shapelines = size.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 52).TableShapeLine;

                var shapeline = shapelines.CreateItem();
                shapeline.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                shapeline.LineSteppingXInStitches = 72;
                shapeline.LineSteppingYInStitches = 0;
                shapeline.LineSizeXInStitches = 72;
                shapeline.LineSizeYInStitches = 0;
                shapeline.LineSizeXInCm = 24;
                shapeline.LineSizeYInCm = 0;
                shapeline.SteppingFactorHandKnitting = 0;
                shapeline.IsDynamicLineFunction = true;
                shapeline.GradingPointKey = Key16.Parse("2301");
                shapeline.Key = Key16.Parse("30100");
                shapeline.ItemColor = new DataColor("#ffe9ae5f");
                shapelines.AddOrSet(shapeline);

                shapeline = shapelines.CreateItem();
                shapeline.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                shapeline.LineLocationForMainLine = LineLocation.RightHalf;
                shapeline.LineSteppingXInStitches = 72;
                shapeline.LineSteppingYInStitches = 0;
                shapeline.LineSizeXInStitches = 72;
                shapeline.LineSizeYInStitches = 0;
                shapeline.LineSizeXInCm = 24;
                shapeline.LineSizeYInCm = 0;
                shapeline.SteppingFactorHandKnitting = 0;
                shapeline.IsDynamicLineFunction = true;
                shapeline.GradingPointKey = Key16.Parse("2302");
                shapeline.Key = Key16.Parse("30200");
                shapeline.ItemColor = new DataColor("#ffffffa4");
                shapelines.AddOrSet(shapeline);

                shapeline = shapelines.CreateItem();
                shapeline.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                shapeline.LineSteppingXInStitches = 0;
                shapeline.LineSteppingYInStitches = 15;
                shapeline.LineSizeXInStitches = 0;
                shapeline.LineSizeYInStitches = 15;
                shapeline.LineSizeXInCm = 0;
                shapeline.LineSizeYInCm = 5;
                shapeline.SteppingFactorHandKnitting = 0;
                shapeline.IsDynamicLineFunction = true;
                shapeline.GradingPointKey = Key16.Parse("2303");
                shapeline.IsStartForMainLine = true;
                shapeline.Key = Key16.Parse("30300");
                shapeline.ItemColor = new DataColor("#ffe9ae5f");
                shapelines.AddOrSet(shapeline);

                shapeline = shapelines.CreateItem();
                shapeline.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                shapeline.LineLocationForMainLine = LineLocation.RightHalf;
                shapeline.LineSteppingXInStitches = 0;
                shapeline.LineSteppingYInStitches = 15;
                shapeline.LineSizeXInStitches = 0;
                shapeline.LineSizeYInStitches = 15;
                shapeline.LineSizeXInCm = 0;
                shapeline.LineSizeYInCm = 5;
                shapeline.SteppingFactorHandKnitting = 0;
                shapeline.IsDynamicLineFunction = true;
                shapeline.GradingPointKey = Key16.Parse("2304");
                shapeline.IsStartForMainLine = true;
                shapeline.Key = Key16.Parse("30400");
                shapeline.ItemColor = new DataColor("#ffffffa4");
                shapelines.AddOrSet(shapeline);

                // The marks repeat the create branch for piece 52, on 65483, 2001 and 2002.
                var shapemarks = size.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 52).TableShapeMark;

                var shapemark = shapemarks.CreateItem();
                shapemark.GradingPointKey = Key16.Parse("65483");
                shapemark.MarkContentKind = MarkContentKind.KnittingElement;
                shapemark.OriginPointAllSizes = OriginKind.Center;
                shapemark.Key = Key16.Parse("1");
                shapemarks.AddOrSet(shapemark);

                shapemark = shapemarks.CreateItem();
                shapemark.PositionAtShapeLine = ShapeMarkLinePos.AtStartPosition;
                shapemark.OffsetInUnitAtShapeLine = new Position<double>(-8, 62);
                shapemark.GradingPointKey = Key16.Parse("2001");
                shapemark.Key = Key16.Parse("2");
                shapemarks.AddOrSet(shapemark);

                shapemark = shapemarks.CreateItem();
                shapemark.PositionAtShapeLine = ShapeMarkLinePos.AtStartPosition;
                shapemark.OffsetInUnitAtShapeLine = new Position<double>(8, 62);
                shapemark.GradingPointKey = Key16.Parse("2002");
                shapemark.Key = Key16.Parse("3");
                shapemarks.AddOrSet(shapemark);
            }

            // Sleeve piece 53 gets the same four-line layout, but with shorter horizontal lines
            // and only the center mark.
            if (!size.SingleShapes.Any(siSh => siSh.FabricPieceKey.Key == 53))
            {
                var singleShape = shapeData.CreateNewSingleShape(size);
                singleShape.CreateBaseShapeElement();
                // 108 by 192 is shared with piece 56.
                singleShape.SetDimension(108, 192);
                singleShape.ShapeInputType = ShapeInputType.Grading;
                singleShape.FabricPieceKey = Key16.Parse("53");

                var singleShapeBase = singleShape.BaseShapeElement;
                singleShapeBase.GeometryMirrorType = MirrorKind.None;
                singleShapeBase.AddShapeLineKey(new Key16(30100));
                singleShapeBase.AddShapeLineKey(new Key16(30300));
                singleShapeBase.AddShapeLineKey(new Key16(30200));
                singleShapeBase.AddShapeLineKey(new Key16(30400));

                var shapelines = singleShape.TableShapeLine;

                var shapeline = shapelines.CreateItem();
                shapeline.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                // The sleeve's horizontal lines span 38 stitches over 12.5 cm, 3.04 stitches per
                // cm, against 72 over 24 for pieces 51 and 52; the vertical lines keep 15 over 5.
                shapeline.LineSteppingXInStitches = 38;
                shapeline.LineSteppingYInStitches = 0;
                shapeline.LineSizeXInStitches = 38;
                shapeline.LineSizeYInStitches = 0;
                shapeline.LineSizeXInCm = 12.5;
                shapeline.LineSizeYInCm = 0;
                shapeline.SteppingFactorHandKnitting = 0;
                shapeline.IsDynamicLineFunction = true;
                shapeline.GradingPointKey = Key16.Parse("3301");
                shapeline.Key = Key16.Parse("30100");
                shapeline.ItemColor = new DataColor("#ffe9ae5f");
                shapelines.AddOrSet(shapeline);

                shapeline = shapelines.CreateItem();
                shapeline.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                shapeline.LineLocationForMainLine = LineLocation.RightHalf;
                shapeline.LineSteppingXInStitches = 38;
                shapeline.LineSteppingYInStitches = 0;
                shapeline.LineSizeXInStitches = 38;
                shapeline.LineSizeYInStitches = 0;
                shapeline.LineSizeXInCm = 12.5;
                shapeline.LineSizeYInCm = 0;
                shapeline.SteppingFactorHandKnitting = 0;
                shapeline.IsDynamicLineFunction = true;
                shapeline.GradingPointKey = Key16.Parse("3302");
                shapeline.Key = Key16.Parse("30200");
                shapeline.ItemColor = new DataColor("#ffffffa4");
                shapelines.AddOrSet(shapeline);

                shapeline = shapelines.CreateItem();
                shapeline.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                shapeline.LineSteppingXInStitches = 0;
                shapeline.LineSteppingYInStitches = 15;
                shapeline.LineSizeXInStitches = 0;
                shapeline.LineSizeYInStitches = 15;
                shapeline.LineSizeXInCm = 0;
                shapeline.LineSizeYInCm = 5;
                shapeline.SteppingFactorHandKnitting = 0;
                shapeline.IsDynamicLineFunction = true;
                shapeline.GradingPointKey = Key16.Parse("3303");
                shapeline.IsStartForMainLine = true;
                shapeline.Key = Key16.Parse("30300");
                shapeline.ItemColor = new DataColor("#ffe9ae5f");
                shapelines.AddOrSet(shapeline);

                shapeline = shapelines.CreateItem();
                shapeline.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                shapeline.LineLocationForMainLine = LineLocation.RightHalf;
                shapeline.LineSteppingXInStitches = 0;
                shapeline.LineSteppingYInStitches = 15;
                shapeline.LineSizeXInStitches = 0;
                shapeline.LineSizeYInStitches = 15;
                shapeline.LineSizeXInCm = 0;
                shapeline.LineSizeYInCm = 5;
                shapeline.SteppingFactorHandKnitting = 0;
                shapeline.IsDynamicLineFunction = true;
                shapeline.GradingPointKey = Key16.Parse("3304");
                shapeline.IsStartForMainLine = true;
                shapeline.Key = Key16.Parse("30400");
                shapeline.ItemColor = new DataColor("#ffffffa4");
                shapelines.AddOrSet(shapeline);

                var shapemarks = singleShape.TableShapeMark;

                // Only mark 1, on center 65482, is added for piece 53; the sleeve pieces get no
                // start-position marks.
                var shapemark = shapemarks.CreateItem();
                shapemark.GradingPointKey = Key16.Parse("65482");
                shapemark.MarkContentKind = MarkContentKind.KnittingElement;
                shapemark.OriginPointAllSizes = OriginKind.Center;
                shapemark.Key = Key16.Parse("1");
                shapemarks.AddOrSet(shapemark);
            }
            else
            {
                // For an existing piece 53, the code applies the same splice, the same 38-stitch
                // lines and the single center mark.
                var singleShapeBase = size.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 53).BaseShapeElement;
                var shapeLine = singleShapeBase.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0);

                singleShapeBase.InsertShapeLineKey(new Key16(30100), shapeLine);
                singleShapeBase.InsertShapeLineKey(new Key16(30300), shapeLine);
                singleShapeBase.AddShapeLineKey(new Key16(30200));
                singleShapeBase.AddShapeLineKey(new Key16(30400));

                var shapelines = size.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 53).TableShapeLine;

                var shapeline = shapelines.CreateItem();
                shapeline.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                shapeline.LineSteppingXInStitches = 38;
                shapeline.LineSteppingYInStitches = 0;
                shapeline.LineSizeXInStitches = 38;
                shapeline.LineSizeYInStitches = 0;
                shapeline.LineSizeXInCm = 12.5;
                shapeline.LineSizeYInCm = 0;
                shapeline.SteppingFactorHandKnitting = 0;
                shapeline.IsDynamicLineFunction = true;
                shapeline.GradingPointKey = Key16.Parse("3301");
                shapeline.Key = Key16.Parse("30100");
                shapeline.ItemColor = new DataColor("#ffe9ae5f");
                shapelines.AddOrSet(shapeline);

                shapeline = shapelines.CreateItem();
                shapeline.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                shapeline.LineLocationForMainLine = LineLocation.RightHalf;
                shapeline.LineSteppingXInStitches = 38;
                shapeline.LineSteppingYInStitches = 0;
                shapeline.LineSizeXInStitches = 38;
                shapeline.LineSizeYInStitches = 0;
                shapeline.LineSizeXInCm = 12.5;
                shapeline.LineSizeYInCm = 0;
                shapeline.SteppingFactorHandKnitting = 0;
                shapeline.IsDynamicLineFunction = true;
                shapeline.GradingPointKey = Key16.Parse("3302");
                shapeline.Key = Key16.Parse("30200");
                shapeline.ItemColor = new DataColor("#ffffffa4");
                shapelines.AddOrSet(shapeline);

                shapeline = shapelines.CreateItem();
                shapeline.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                shapeline.LineSteppingXInStitches = 0;
                shapeline.LineSteppingYInStitches = 15;
                shapeline.LineSizeXInStitches = 0;
                shapeline.LineSizeYInStitches = 15;
                shapeline.LineSizeXInCm = 0;
                shapeline.LineSizeYInCm = 5;
                shapeline.SteppingFactorHandKnitting = 0;
                shapeline.IsDynamicLineFunction = true;
                shapeline.GradingPointKey = Key16.Parse("3303");
                shapeline.IsStartForMainLine = true;
                shapeline.Key = Key16.Parse("30300");
                shapeline.ItemColor = new DataColor("#ffe9ae5f");
                shapelines.AddOrSet(shapeline);

                shapeline = shapelines.CreateItem();
                shapeline.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                shapeline.LineLocationForMainLine = LineLocation.RightHalf;
                shapeline.LineSteppingXInStitches = 0;
                shapeline.LineSteppingYInStitches = 15;
                shapeline.LineSizeXInStitches = 0;
                shapeline.LineSizeYInStitches = 15;
                shapeline.LineSizeXInCm = 0;
                shapeline.LineSizeYInCm = 5;
                shapeline.SteppingFactorHandKnitting = 0;
                shapeline.IsDynamicLineFunction = true;
                shapeline.GradingPointKey = Key16.Parse("3304");
                shapeline.IsStartForMainLine = true;
                shapeline.Key = Key16.Parse("30400");
                shapeline.ItemColor = new DataColor("#ffffffa4");
                shapelines.AddOrSet(shapeline);

                var shapemarks = size.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 53).TableShapeMark;

                var shapemark = shapemarks.CreateItem();
                shapemark.GradingPointKey = Key16.Parse("65482");
                shapemark.MarkContentKind = MarkContentKind.KnittingElement;
                shapemark.OriginPointAllSizes = OriginKind.Center;
                shapemark.Key = Key16.Parse("1");
                shapemarks.AddOrSet(shapemark);
            }

            // Piece 56 uses exactly the dimensions and line sizes of piece 53, 108 by 192 with 38-
            // and 15-stitch lines, anchored at 6301–6304 with its center mark on 65479.
            if (!size.SingleShapes.Any(siSh => siSh.FabricPieceKey.Key == 56))
            {
                var singleShape = shapeData.CreateNewSingleShape(size);
                singleShape.CreateBaseShapeElement();
                singleShape.SetDimension(108, 192);
                singleShape.ShapeInputType = ShapeInputType.Grading;
                singleShape.FabricPieceKey = Key16.Parse("56");

                var singleShapeBase = singleShape.BaseShapeElement;
                singleShapeBase.GeometryMirrorType = MirrorKind.None;
                singleShapeBase.AddShapeLineKey(new Key16(30100));
                singleShapeBase.AddShapeLineKey(new Key16(30300));
                singleShapeBase.AddShapeLineKey(new Key16(30200));
                singleShapeBase.AddShapeLineKey(new Key16(30400));

                var shapelines = singleShape.TableShapeLine;

                var shapeline = shapelines.CreateItem();
                shapeline.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                shapeline.LineSteppingXInStitches = 38;
                shapeline.LineSteppingYInStitches = 0;
                shapeline.LineSizeXInStitches = 38;
                shapeline.LineSizeYInStitches = 0;
                shapeline.LineSizeXInCm = 12.5;
                shapeline.LineSizeYInCm = 0;
                shapeline.SteppingFactorHandKnitting = 0;
                shapeline.IsDynamicLineFunction = true;
                shapeline.GradingPointKey = Key16.Parse("6301");
                shapeline.Key = Key16.Parse("30100");
                shapeline.ItemColor = new DataColor("#ffe9ae5f");
                shapelines.AddOrSet(shapeline);

                shapeline = shapelines.CreateItem();
                shapeline.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                shapeline.LineLocationForMainLine = LineLocation.RightHalf;
                shapeline.LineSteppingXInStitches = 38;
                shapeline.LineSteppingYInStitches = 0;
                shapeline.LineSizeXInStitches = 38;
                shapeline.LineSizeYInStitches = 0;
                shapeline.LineSizeXInCm = 12.5;
                shapeline.LineSizeYInCm = 0;
                shapeline.SteppingFactorHandKnitting = 0;
                shapeline.IsDynamicLineFunction = true;
                shapeline.GradingPointKey = Key16.Parse("6302");
                shapeline.Key = Key16.Parse("30200");
                shapeline.ItemColor = new DataColor("#ffffffa4");
                shapelines.AddOrSet(shapeline);

                shapeline = shapelines.CreateItem();
                shapeline.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                shapeline.LineSteppingXInStitches = 0;
                shapeline.LineSteppingYInStitches = 15;
                shapeline.LineSizeXInStitches = 0;
                shapeline.LineSizeYInStitches = 15;
                shapeline.LineSizeXInCm = 0;
                shapeline.LineSizeYInCm = 5;
                shapeline.SteppingFactorHandKnitting = 0;
                shapeline.IsDynamicLineFunction = true;
                shapeline.GradingPointKey = Key16.Parse("6303");
                shapeline.IsStartForMainLine = true;
                shapeline.Key = Key16.Parse("30300");
                shapeline.ItemColor = new DataColor("#ffe9ae5f");
                shapelines.AddOrSet(shapeline);

                shapeline = shapelines.CreateItem();
                shapeline.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                shapeline.LineLocationForMainLine = LineLocation.RightHalf;
                shapeline.LineSteppingXInStitches = 0;
                shapeline.LineSteppingYInStitches = 15;
                shapeline.LineSizeXInStitches = 0;
                shapeline.LineSizeYInStitches = 15;
                shapeline.LineSizeXInCm = 0;
                shapeline.LineSizeYInCm = 5;
                shapeline.SteppingFactorHandKnitting = 0;
                shapeline.IsDynamicLineFunction = true;
                shapeline.GradingPointKey = Key16.Parse("6304");
                shapeline.IsStartForMainLine = true;
                shapeline.Key = Key16.Parse("30400");
                shapeline.ItemColor = new DataColor("#ffffffa4");
                shapelines.AddOrSet(shapeline);

                var shapemarks = singleShape.TableShapeMark;

                var shapemark = shapemarks.CreateItem();
                shapemark.GradingPointKey = Key16.Parse("65479");
                shapemark.MarkContentKind = MarkContentKind.KnittingElement;
                shapemark.OriginPointAllSizes = OriginKind.Center;
                shapemark.Key = Key16.Parse("1");
                shapemarks.AddOrSet(shapemark);
            }
            else
            {
                // For an existing piece 56, the splice and lines match piece 53, using the 63xx
                // anchors.
                var singleShapeBase = size.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 56).BaseShapeElement;
                var shapeLine = singleShapeBase.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0);

                singleShapeBase.InsertShapeLineKey(new Key16(30100), shapeLine);
                singleShapeBase.InsertShapeLineKey(new Key16(30300), shapeLine);
                singleShapeBase.AddShapeLineKey(new Key16(30200));
                singleShapeBase.AddShapeLineKey(new Key16(30400));

                var shapelines = size.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 56).TableShapeLine;

                var shapeline = shapelines.CreateItem();
                shapeline.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                shapeline.LineSteppingXInStitches = 38;
                shapeline.LineSteppingYInStitches = 0;
                shapeline.LineSizeXInStitches = 38;
                shapeline.LineSizeYInStitches = 0;
                shapeline.LineSizeXInCm = 12.5;
                shapeline.LineSizeYInCm = 0;
                shapeline.SteppingFactorHandKnitting = 0;
                shapeline.IsDynamicLineFunction = true;
                shapeline.GradingPointKey = Key16.Parse("6301");
                shapeline.Key = Key16.Parse("30100");
                shapeline.ItemColor = new DataColor("#ffe9ae5f");
                shapelines.AddOrSet(shapeline);

                shapeline = shapelines.CreateItem();
                shapeline.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                shapeline.LineLocationForMainLine = LineLocation.RightHalf;
                shapeline.LineSteppingXInStitches = 38;
                shapeline.LineSteppingYInStitches = 0;
                shapeline.LineSizeXInStitches = 38;
                shapeline.LineSizeYInStitches = 0;
                shapeline.LineSizeXInCm = 12.5;
                shapeline.LineSizeYInCm = 0;
                shapeline.SteppingFactorHandKnitting = 0;
                shapeline.IsDynamicLineFunction = true;
                shapeline.GradingPointKey = Key16.Parse("6302");
                shapeline.Key = Key16.Parse("30200");
                shapeline.ItemColor = new DataColor("#ffffffa4");
                shapelines.AddOrSet(shapeline);

                shapeline = shapelines.CreateItem();
                shapeline.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                shapeline.LineSteppingXInStitches = 0;
                shapeline.LineSteppingYInStitches = 15;
                shapeline.LineSizeXInStitches = 0;
                shapeline.LineSizeYInStitches = 15;
                shapeline.LineSizeXInCm = 0;
                shapeline.LineSizeYInCm = 5;
                shapeline.SteppingFactorHandKnitting = 0;
                shapeline.IsDynamicLineFunction = true;
                shapeline.GradingPointKey = Key16.Parse("6303");
                shapeline.IsStartForMainLine = true;
                shapeline.Key = Key16.Parse("30300");
                shapeline.ItemColor = new DataColor("#ffe9ae5f");
                shapelines.AddOrSet(shapeline);

                shapeline = shapelines.CreateItem();
                shapeline.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                shapeline.LineLocationForMainLine = LineLocation.RightHalf;
                shapeline.LineSteppingXInStitches = 0;
                shapeline.LineSteppingYInStitches = 15;
                shapeline.LineSizeXInStitches = 0;
                shapeline.LineSizeYInStitches = 15;
                shapeline.LineSizeXInCm = 0;
                shapeline.LineSizeYInCm = 5;
                shapeline.SteppingFactorHandKnitting = 0;
                shapeline.IsDynamicLineFunction = true;
                shapeline.GradingPointKey = Key16.Parse("6304");
                shapeline.IsStartForMainLine = true;
                shapeline.Key = Key16.Parse("30400");
                shapeline.ItemColor = new DataColor("#ffffffa4");
                shapelines.AddOrSet(shapeline);

                var shapemarks = size.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 56).TableShapeMark;

                var shapemark = shapemarks.CreateItem();
                // The last mark this method writes: key 1 on center point 65479 of piece 56.
                shapemark.GradingPointKey = Key16.Parse("65479");
                shapemark.MarkContentKind = MarkContentKind.KnittingElement;
                shapemark.OriginPointAllSizes = OriginKind.Center;
                shapemark.Key = Key16.Parse("1");
                shapemarks.AddOrSet(shapemark);
            }
        }
    }
}
