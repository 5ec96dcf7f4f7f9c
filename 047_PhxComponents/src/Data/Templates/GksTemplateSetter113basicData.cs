/*
 * Fills a caller-supplied shape collection with one fixed knitting template whose size-specific
 * values all belong to a single base size identified by one GUID. Grading rows are written first:
 * measurements, formulas, dimensionings, grading points and fabric pieces. A measurement sequence
 * is then appended to the collection's metadata. Last, the base size is found or created and three
 * single shapes are built on it, each with its own shape-line and shape-mark tables. Every row
 * follows the same cycle of CreateItem, filling its properties and child data, then AddOrSet, and
 * rows refer to each other only through matching Key16 values.
 */
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Data.Templates
{
	/// <summary>
	/// Has no fields, so a call works only on the collection passed in. The whole template is built
	/// inside the one method below, through the interfaces of the shape data rather than through
	/// concrete types.
	/// </summary>
	public sealed class GksTemplateSetter113basicData : IGksTemplateSetter
	{
		/// <summary>
		/// Writes every row unconditionally. Nothing is checked for null, so shapeData, its Grading
		/// tables, MetaData and ShapeSizes must all be present, or the first missing one throws
		/// NullReferenceException. Only the metadata list and the size lookup look at existing
		/// content. A second call on the same collection passes every row to AddOrSet again,
		/// appends the sequence keys again and calls CreateNewSingleShape three more times.
		/// </summary>
		public void SetTemplateData(IShapeCollection shapeData)
		{
			// This GUID is the shape size used by the selection here, by every size-specific entry
			// below and by the size lookup near the end. Guid.Parse and new Guid(string) yield
			// equal values for the same text. Changing it in only some of those places leaves rows
			// naming a size that the lookup neither finds nor creates.
			shapeData.Grading.SelectedShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
			// Measurement rows come first, in 24 blocks. Every block reuses the same local
			// variable, so once the next block reassigns it from CreateItem, the previous row can
			// no longer be edited through it. Any property meant for a row has to be set before
			// the following CreateItem call.
			ITableRefMeasurement tableMeasurement = shapeData.Grading.TableMeasurement;
			ITableItemRefMeasurement tableItemRefMeasurement = tableMeasurement.CreateItem();
			// IsPrintOut is set to true on the sixteen rows keyed 5000 through 6700. The eight
			// rows from 7000 onward never assign it and keep whatever CreateItem starts with.
			tableItemRefMeasurement.IsPrintOut = true;
			tableItemRefMeasurement.ShapeTypeControlId = Guid.Parse("fab3e5c5-d239-47f2-90cf-18e681800a56");
			// Keys are given here as decimal strings to Key16.Parse, but as integers to new Key16
			// in the formula references and the sequence list. A key quoted elsewhere therefore
			// has to carry the same digits as the string used here, for example "5000" here and
			// 5000 there.
			tableItemRefMeasurement.Key = Key16.Parse("5000");
			// Descriptions are opaque gid strings stored as given; nothing in this method reads
			// them back.
			tableItemRefMeasurement.Description = "gid:{ebb57bc1-c73d-479c-b426-4440c9de947a}";
			// Each measurement row gets exactly one size-specific entry, for the base size only.
			// The entry is created from the row, filled, and attached with
			// AddSizeSpecificMeasurementOrFormulaData. Only then does the row itself go to
			// AddOrSet.
			ISizeSpecificMeasurementOrFormulaData sizeSpecificMeasurementOrFormulaData = tableItemRefMeasurement.CreateSizeSpecificMeasurementOrFormulaData();
			sizeSpecificMeasurementOrFormulaData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
			// Base-size value of measurement 5000. Formula 15200 subtracts measurement 5100 from
			// it.
			sizeSpecificMeasurementOrFormulaData.LengthInCm = 50.0;
			tableItemRefMeasurement.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificMeasurementOrFormulaData);
			// The row reaches its table only after its size-specific entry is attached, so
			// AddOrSet is handed a row that already carries its length.
			tableMeasurement.AddOrSet(tableItemRefMeasurement);
			tableItemRefMeasurement = tableMeasurement.CreateItem();
			tableItemRefMeasurement.IsPrintOut = true;
			tableItemRefMeasurement.ShapeTypeControlId = Guid.Parse("fab3e5c5-d239-47f2-90cf-18e681800a56");
			tableItemRefMeasurement.Key = Key16.Parse("5100");
			tableItemRefMeasurement.Description = "gid:{3cb9ff39-7725-4f83-aad9-6ffcd31976a6}";
			sizeSpecificMeasurementOrFormulaData = tableItemRefMeasurement.CreateSizeSpecificMeasurementOrFormulaData();
			sizeSpecificMeasurementOrFormulaData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
			sizeSpecificMeasurementOrFormulaData.LengthInCm = 40.0;
			tableItemRefMeasurement.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificMeasurementOrFormulaData);
			tableMeasurement.AddOrSet(tableItemRefMeasurement);
			tableItemRefMeasurement = tableMeasurement.CreateItem();
			tableItemRefMeasurement.IsPrintOut = true;
			tableItemRefMeasurement.ShapeTypeControlId = Guid.Parse("fab3e5c5-d239-47f2-90cf-18e681800a56");
			tableItemRefMeasurement.Key = Key16.Parse("5200");
			tableItemRefMeasurement.Description = "gid:{c86bb8e2-0b3f-4236-9a38-c264bd5494ba}";
			sizeSpecificMeasurementOrFormulaData = tableItemRefMeasurement.CreateSizeSpecificMeasurementOrFormulaData();
			sizeSpecificMeasurementOrFormulaData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
			// 62.0 is the 5200 value that formula 15000 starts from. Dimensioning rows 5251 and
			// 5252 also name key 5200 as their measurement.
			sizeSpecificMeasurementOrFormulaData.LengthInCm = 62.0;
			tableItemRefMeasurement.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificMeasurementOrFormulaData);
			tableMeasurement.AddOrSet(tableItemRefMeasurement);
			tableItemRefMeasurement = tableMeasurement.CreateItem();
			tableItemRefMeasurement.IsPrintOut = true;
			tableItemRefMeasurement.ShapeTypeControlId = Guid.Parse("fab3e5c5-d239-47f2-90cf-18e681800a56");
			tableItemRefMeasurement.Key = Key16.Parse("5400");
			tableItemRefMeasurement.Description = "gid:{22e4d824-d958-4d63-9c3b-2c6fb06ef99e}";
			sizeSpecificMeasurementOrFormulaData = tableItemRefMeasurement.CreateSizeSpecificMeasurementOrFormulaData();
			sizeSpecificMeasurementOrFormulaData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
			sizeSpecificMeasurementOrFormulaData.LengthInCm = 37.0;
			tableItemRefMeasurement.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificMeasurementOrFormulaData);
			tableMeasurement.AddOrSet(tableItemRefMeasurement);
			tableItemRefMeasurement = tableMeasurement.CreateItem();
			tableItemRefMeasurement.IsPrintOut = true;
			tableItemRefMeasurement.ShapeTypeControlId = Guid.Parse("fab3e5c5-d239-47f2-90cf-18e681800a56");
			tableItemRefMeasurement.Key = Key16.Parse("5500");
			tableItemRefMeasurement.Description = "gid:{3cef5342-fd0c-4436-9b05-c3e47197e9dd}";
			sizeSpecificMeasurementOrFormulaData = tableItemRefMeasurement.CreateSizeSpecificMeasurementOrFormulaData();
			sizeSpecificMeasurementOrFormulaData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
			sizeSpecificMeasurementOrFormulaData.LengthInCm = 3.0;
			tableItemRefMeasurement.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificMeasurementOrFormulaData);
			tableMeasurement.AddOrSet(tableItemRefMeasurement);
			tableItemRefMeasurement = tableMeasurement.CreateItem();
			tableItemRefMeasurement.IsPrintOut = true;
			tableItemRefMeasurement.ShapeTypeControlId = Guid.Parse("fab3e5c5-d239-47f2-90cf-18e681800a56");
			tableItemRefMeasurement.Key = Key16.Parse("5600");
			tableItemRefMeasurement.Description = "gid:{8622165d-9a11-46fa-aacd-6b6411c4626e}";
			sizeSpecificMeasurementOrFormulaData = tableItemRefMeasurement.CreateSizeSpecificMeasurementOrFormulaData();
			sizeSpecificMeasurementOrFormulaData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
			// Measurement 5600 feeds two formulas, 16400 and 16800, so changing this value moves
			// both of them.
			sizeSpecificMeasurementOrFormulaData.LengthInCm = 16.0;
			tableItemRefMeasurement.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificMeasurementOrFormulaData);
			tableMeasurement.AddOrSet(tableItemRefMeasurement);
			tableItemRefMeasurement = tableMeasurement.CreateItem();
			tableItemRefMeasurement.IsPrintOut = true;
			tableItemRefMeasurement.ShapeTypeControlId = Guid.Parse("fab3e5c5-d239-47f2-90cf-18e681800a56");
			tableItemRefMeasurement.Key = Key16.Parse("5700");
			tableItemRefMeasurement.Description = "gid:{27c87e65-03f1-45f2-a909-0c2ca49123a0}";
			sizeSpecificMeasurementOrFormulaData = tableItemRefMeasurement.CreateSizeSpecificMeasurementOrFormulaData();
			sizeSpecificMeasurementOrFormulaData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
			sizeSpecificMeasurementOrFormulaData.LengthInCm = 7.0;
			tableItemRefMeasurement.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificMeasurementOrFormulaData);
			tableMeasurement.AddOrSet(tableItemRefMeasurement);
			tableItemRefMeasurement = tableMeasurement.CreateItem();
			tableItemRefMeasurement.IsPrintOut = true;
			tableItemRefMeasurement.ShapeTypeControlId = Guid.Parse("fab3e5c5-d239-47f2-90cf-18e681800a56");
			tableItemRefMeasurement.Key = Key16.Parse("5800");
			tableItemRefMeasurement.Description = "gid:{f3ec2a73-5850-4aa0-bc84-d4778839d60c}";
			sizeSpecificMeasurementOrFormulaData = tableItemRefMeasurement.CreateSizeSpecificMeasurementOrFormulaData();
			sizeSpecificMeasurementOrFormulaData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
			sizeSpecificMeasurementOrFormulaData.LengthInCm = 2.0;
			tableItemRefMeasurement.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificMeasurementOrFormulaData);
			tableMeasurement.AddOrSet(tableItemRefMeasurement);
			tableItemRefMeasurement = tableMeasurement.CreateItem();
			tableItemRefMeasurement.IsPrintOut = true;
			tableItemRefMeasurement.ShapeTypeControlId = Guid.Parse("fab3e5c5-d239-47f2-90cf-18e681800a56");
			tableItemRefMeasurement.Key = Key16.Parse("5900");
			tableItemRefMeasurement.Description = "gid:{f5765b6a-8bac-4830-8c9e-84be78b319b5}";
			sizeSpecificMeasurementOrFormulaData = tableItemRefMeasurement.CreateSizeSpecificMeasurementOrFormulaData();
			sizeSpecificMeasurementOrFormulaData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
			sizeSpecificMeasurementOrFormulaData.LengthInCm = 46.0;
			tableItemRefMeasurement.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificMeasurementOrFormulaData);
			tableMeasurement.AddOrSet(tableItemRefMeasurement);
			tableItemRefMeasurement = tableMeasurement.CreateItem();
			tableItemRefMeasurement.IsPrintOut = true;
			tableItemRefMeasurement.ShapeTypeControlId = Guid.Parse("fab3e5c5-d239-47f2-90cf-18e681800a56");
			tableItemRefMeasurement.Key = Key16.Parse("6000");
			tableItemRefMeasurement.Description = "gid:{248149ab-5872-45f8-96c7-c9afc06be880}";
			sizeSpecificMeasurementOrFormulaData = tableItemRefMeasurement.CreateSizeSpecificMeasurementOrFormulaData();
			sizeSpecificMeasurementOrFormulaData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
			// 42.0 for key 6000 is the second term subtracted in formula 15000.
			sizeSpecificMeasurementOrFormulaData.LengthInCm = 42.0;
			tableItemRefMeasurement.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificMeasurementOrFormulaData);
			tableMeasurement.AddOrSet(tableItemRefMeasurement);
			tableItemRefMeasurement = tableMeasurement.CreateItem();
			tableItemRefMeasurement.IsPrintOut = true;
			tableItemRefMeasurement.ShapeTypeControlId = Guid.Parse("fab3e5c5-d239-47f2-90cf-18e681800a56");
			tableItemRefMeasurement.Key = Key16.Parse("6100");
			tableItemRefMeasurement.Description = "gid:{967282bb-59c0-4e16-a291-f382ebcb4e3a}";
			sizeSpecificMeasurementOrFormulaData = tableItemRefMeasurement.CreateSizeSpecificMeasurementOrFormulaData();
			sizeSpecificMeasurementOrFormulaData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
			sizeSpecificMeasurementOrFormulaData.LengthInCm = 48.0;
			tableItemRefMeasurement.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificMeasurementOrFormulaData);
			tableMeasurement.AddOrSet(tableItemRefMeasurement);
			tableItemRefMeasurement = tableMeasurement.CreateItem();
			tableItemRefMeasurement.IsPrintOut = true;
			tableItemRefMeasurement.ShapeTypeControlId = Guid.Parse("fab3e5c5-d239-47f2-90cf-18e681800a56");
			tableItemRefMeasurement.Key = Key16.Parse("6200");
			tableItemRefMeasurement.Description = "gid:{e151aba2-8ade-4db7-ba04-3ab5ef7e5cf2}";
			sizeSpecificMeasurementOrFormulaData = tableItemRefMeasurement.CreateSizeSpecificMeasurementOrFormulaData();
			sizeSpecificMeasurementOrFormulaData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
			sizeSpecificMeasurementOrFormulaData.LengthInCm = 3.0;
			tableItemRefMeasurement.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificMeasurementOrFormulaData);
			tableMeasurement.AddOrSet(tableItemRefMeasurement);
			tableItemRefMeasurement = tableMeasurement.CreateItem();
			tableItemRefMeasurement.IsPrintOut = true;
			tableItemRefMeasurement.ShapeTypeControlId = Guid.Parse("fab3e5c5-d239-47f2-90cf-18e681800a56");
			// Key 6300 is the measurement behind dimensioning rows 6351 and 6352, one on each
			// front piece.
			tableItemRefMeasurement.Key = Key16.Parse("6300");
			tableItemRefMeasurement.Description = "gid:{48ad3076-ff33-45d2-9b79-62e5fe2e21c0}";
			sizeSpecificMeasurementOrFormulaData = tableItemRefMeasurement.CreateSizeSpecificMeasurementOrFormulaData();
			sizeSpecificMeasurementOrFormulaData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
			sizeSpecificMeasurementOrFormulaData.LengthInCm = 5.0;
			tableItemRefMeasurement.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificMeasurementOrFormulaData);
			tableMeasurement.AddOrSet(tableItemRefMeasurement);
			tableItemRefMeasurement = tableMeasurement.CreateItem();
			tableItemRefMeasurement.IsPrintOut = true;
			tableItemRefMeasurement.ShapeTypeControlId = Guid.Parse("fab3e5c5-d239-47f2-90cf-18e681800a56");
			// Key 6400 is the measurement named by dimensioning row 6453 on piece 53.
			tableItemRefMeasurement.Key = Key16.Parse("6400");
			tableItemRefMeasurement.Description = "gid:{572c5066-b7a4-4c5e-94c6-f133eb5a816b}";
			sizeSpecificMeasurementOrFormulaData = tableItemRefMeasurement.CreateSizeSpecificMeasurementOrFormulaData();
			sizeSpecificMeasurementOrFormulaData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
			sizeSpecificMeasurementOrFormulaData.LengthInCm = 5.0;
			tableItemRefMeasurement.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificMeasurementOrFormulaData);
			tableMeasurement.AddOrSet(tableItemRefMeasurement);
			tableItemRefMeasurement = tableMeasurement.CreateItem();
			tableItemRefMeasurement.IsPrintOut = true;
			tableItemRefMeasurement.ShapeTypeControlId = Guid.Parse("fab3e5c5-d239-47f2-90cf-18e681800a56");
			tableItemRefMeasurement.Key = Key16.Parse("6500");
			tableItemRefMeasurement.Description = "gid:{0c5614c8-51e6-4186-bbc4-4bc29e487b53}";
			sizeSpecificMeasurementOrFormulaData = tableItemRefMeasurement.CreateSizeSpecificMeasurementOrFormulaData();
			sizeSpecificMeasurementOrFormulaData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
			// Key 6500 is the only input of formula 15400.
			sizeSpecificMeasurementOrFormulaData.LengthInCm = 10.0;
			tableItemRefMeasurement.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificMeasurementOrFormulaData);
			tableMeasurement.AddOrSet(tableItemRefMeasurement);
			tableItemRefMeasurement = tableMeasurement.CreateItem();
			tableItemRefMeasurement.IsPrintOut = true;
			tableItemRefMeasurement.ShapeTypeControlId = Guid.Parse("fab3e5c5-d239-47f2-90cf-18e681800a56");
			tableItemRefMeasurement.Key = Key16.Parse("6700");
			tableItemRefMeasurement.Description = "gid:{1578136b-89ca-4814-b50d-5d4186f70c2c}";
			sizeSpecificMeasurementOrFormulaData = tableItemRefMeasurement.CreateSizeSpecificMeasurementOrFormulaData();
			sizeSpecificMeasurementOrFormulaData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
			// Key 6700 is the only input of formula 15500.
			sizeSpecificMeasurementOrFormulaData.LengthInCm = 17.0;
			tableItemRefMeasurement.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificMeasurementOrFormulaData);
			tableMeasurement.AddOrSet(tableItemRefMeasurement);
			// From this row on, IsPrintOut is never assigned for the remaining eight measurement
			// rows.
			tableItemRefMeasurement = tableMeasurement.CreateItem();
			tableItemRefMeasurement.ShapeTypeControlId = Guid.Parse("fab3e5c5-d239-47f2-90cf-18e681800a56");
			tableItemRefMeasurement.Key = Key16.Parse("7000");
			tableItemRefMeasurement.Description = "gid:{78ce0ba8-fd8c-4e12-9a1a-69bb10bc542b}";
			sizeSpecificMeasurementOrFormulaData = tableItemRefMeasurement.CreateSizeSpecificMeasurementOrFormulaData();
			sizeSpecificMeasurementOrFormulaData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
			// Key 7000 is the third, halved term of formula 15000.
			sizeSpecificMeasurementOrFormulaData.LengthInCm = 3.0;
			tableItemRefMeasurement.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificMeasurementOrFormulaData);
			tableMeasurement.AddOrSet(tableItemRefMeasurement);
			tableItemRefMeasurement = tableMeasurement.CreateItem();
			tableItemRefMeasurement.ShapeTypeControlId = Guid.Parse("fab3e5c5-d239-47f2-90cf-18e681800a56");
			// Key 7200 at 9.5 is used twice. Formula 15700 subtracts half of it (9.5 / 2 = 4.75),
			// and the horizontal dimensioning row 7253 names it directly.
			tableItemRefMeasurement.Key = Key16.Parse("7200");
			tableItemRefMeasurement.Description = "gid:{fadb9590-5967-4754-9b3a-2ad230883399}";
			sizeSpecificMeasurementOrFormulaData = tableItemRefMeasurement.CreateSizeSpecificMeasurementOrFormulaData();
			sizeSpecificMeasurementOrFormulaData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
			sizeSpecificMeasurementOrFormulaData.LengthInCm = 9.5;
			tableItemRefMeasurement.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificMeasurementOrFormulaData);
			tableMeasurement.AddOrSet(tableItemRefMeasurement);
			tableItemRefMeasurement = tableMeasurement.CreateItem();
			tableItemRefMeasurement.ShapeTypeControlId = Guid.Parse("fab3e5c5-d239-47f2-90cf-18e681800a56");
			// Key 7300 backs dimensioning row 7353 on the sleeve piece.
			tableItemRefMeasurement.Key = Key16.Parse("7300");
			tableItemRefMeasurement.Description = "gid:{374e6478-1e66-407f-be0b-ea52dbe3e332}";
			sizeSpecificMeasurementOrFormulaData = tableItemRefMeasurement.CreateSizeSpecificMeasurementOrFormulaData();
			sizeSpecificMeasurementOrFormulaData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
			sizeSpecificMeasurementOrFormulaData.LengthInCm = 3.5;
			tableItemRefMeasurement.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificMeasurementOrFormulaData);
			tableMeasurement.AddOrSet(tableItemRefMeasurement);
			tableItemRefMeasurement = tableMeasurement.CreateItem();
			tableItemRefMeasurement.ShapeTypeControlId = Guid.Parse("fab3e5c5-d239-47f2-90cf-18e681800a56");
			tableItemRefMeasurement.Key = Key16.Parse("7600");
			tableItemRefMeasurement.Description = "7600 gid:{76384f82-6c92-4637-b5b4-fa6aae134957}";
			sizeSpecificMeasurementOrFormulaData = tableItemRefMeasurement.CreateSizeSpecificMeasurementOrFormulaData();
			sizeSpecificMeasurementOrFormulaData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
			sizeSpecificMeasurementOrFormulaData.LengthInCm = 0.8;
			tableItemRefMeasurement.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificMeasurementOrFormulaData);
			tableMeasurement.AddOrSet(tableItemRefMeasurement);
			tableItemRefMeasurement = tableMeasurement.CreateItem();
			tableItemRefMeasurement.ShapeTypeControlId = Guid.Parse("fab3e5c5-d239-47f2-90cf-18e681800a56");
			tableItemRefMeasurement.Key = Key16.Parse("7700");
			tableItemRefMeasurement.Description = "gid:{6132420e-8f5e-4998-bcb0-2251d53c70c6}";
			sizeSpecificMeasurementOrFormulaData = tableItemRefMeasurement.CreateSizeSpecificMeasurementOrFormulaData();
			sizeSpecificMeasurementOrFormulaData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
			sizeSpecificMeasurementOrFormulaData.LengthInCm = 13.0;
			tableItemRefMeasurement.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificMeasurementOrFormulaData);
			tableMeasurement.AddOrSet(tableItemRefMeasurement);
			tableItemRefMeasurement = tableMeasurement.CreateItem();
			tableItemRefMeasurement.ShapeTypeControlId = Guid.Parse("fab3e5c5-d239-47f2-90cf-18e681800a56");
			tableItemRefMeasurement.Key = Key16.Parse("7800");
			tableItemRefMeasurement.Description = "gid:{6ede75f2-aacc-4abf-898e-e0b7e16acaed}";
			sizeSpecificMeasurementOrFormulaData = tableItemRefMeasurement.CreateSizeSpecificMeasurementOrFormulaData();
			sizeSpecificMeasurementOrFormulaData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
			sizeSpecificMeasurementOrFormulaData.LengthInCm = 3.0;
			tableItemRefMeasurement.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificMeasurementOrFormulaData);
			tableMeasurement.AddOrSet(tableItemRefMeasurement);
			tableItemRefMeasurement = tableMeasurement.CreateItem();
			tableItemRefMeasurement.ShapeTypeControlId = Guid.Parse("fab3e5c5-d239-47f2-90cf-18e681800a56");
			tableItemRefMeasurement.Key = Key16.Parse("8900");
			tableItemRefMeasurement.Description = "gid:{559492da-1524-4aa3-ad09-174b655d7702}";
			sizeSpecificMeasurementOrFormulaData = tableItemRefMeasurement.CreateSizeSpecificMeasurementOrFormulaData();
			sizeSpecificMeasurementOrFormulaData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
			sizeSpecificMeasurementOrFormulaData.LengthInCm = 3.5;
			tableItemRefMeasurement.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificMeasurementOrFormulaData);
			tableMeasurement.AddOrSet(tableItemRefMeasurement);
			tableItemRefMeasurement = tableMeasurement.CreateItem();
			// This is the only row whose ShapeTypeControlId differs from the one every other row
			// in the method sets. It is also added after 8900, and the sequence list below keeps
			// 7500 in that same place rather than in numeric order.
			tableItemRefMeasurement.ShapeTypeControlId = Guid.Parse("5b668885-dbd4-43E7-9299-832036c02e33");
			tableItemRefMeasurement.Key = Key16.Parse("7500");
			tableItemRefMeasurement.Description = "gid:{abae6647-0e1e-425c-a0ea-bed7a5f90d12}";
			sizeSpecificMeasurementOrFormulaData = tableItemRefMeasurement.CreateSizeSpecificMeasurementOrFormulaData();
			sizeSpecificMeasurementOrFormulaData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
			sizeSpecificMeasurementOrFormulaData.LengthInCm = 1.0;
			tableItemRefMeasurement.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificMeasurementOrFormulaData);
			tableMeasurement.AddOrSet(tableItemRefMeasurement);
			// Formula rows follow. Each holds an expression whose bracketed tokens quote other
			// rows by key: M with a measurement row's key, F with a formula row's key. A
			// UsedMeasurementOrFormula array repeats those references as objects. The expression
			// and the array are kept in step by hand, so editing one means editing the other.
			ITableRefFormula tableFormula = shapeData.Grading.TableFormula;
			ITableItemRefFormula tableItemRefFormula = tableFormula.CreateItem();
			// With the base-size values 5200 = 62, 6000 = 42 and 7000 = 3, and division binding
			// tighter than subtraction, this reads 62 - 42 - 1.5 = 18.5.
			tableItemRefFormula.FormulaExpression = "[M5200]-[M6000]-[M7000]/2";
			// The boolean in each reference is true for every [M...] token and false for every
			// [F...] token in this method. It follows the kind of row the key names. The
			// references appear in the same order as their tokens in the expression.
			tableItemRefFormula.UsedMeasurementOrFormula = new[]
			{
				new UsedMeasurementOrFormulaReference(true, new Key16(5200)),
				new UsedMeasurementOrFormulaReference(true, new Key16(6000)),
				new UsedMeasurementOrFormulaReference(true, new Key16(7000))
			};
			tableItemRefFormula.ShapeTypeControlId = Guid.Parse("fab3e5c5-d239-47f2-90cf-18e681800a56");
			tableItemRefFormula.Key = Key16.Parse("15000");
			tableItemRefFormula.Description = "gid:{a0ea11c3-1eea-4dc6-ba68-255d4ef59d9d}";
			sizeSpecificMeasurementOrFormulaData = tableItemRefFormula.CreateSizeSpecificMeasurementOrFormulaData();
			sizeSpecificMeasurementOrFormulaData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
			// Every formula row stores -1.0 as its base-size length, while every measurement row
			// above stores a positive length. The computed value of the expression is not written
			// anywhere in this method.
			sizeSpecificMeasurementOrFormulaData.LengthInCm = -1.0;
			tableItemRefFormula.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificMeasurementOrFormulaData);
			tableFormula.AddOrSet(tableItemRefFormula);
			tableItemRefFormula = tableFormula.CreateItem();
			// For the base size, (50 - 40) / 2 * 1.35 = 5 * 1.35 = 6.75, with / and * taken left
			// to right.
			tableItemRefFormula.FormulaExpression = "([M5000]-[M5100])/2*1.35";
			tableItemRefFormula.UsedMeasurementOrFormula = new[]
			{
				new UsedMeasurementOrFormulaReference(true, new Key16(5000)),
				new UsedMeasurementOrFormulaReference(true, new Key16(5100))
			};
			tableItemRefFormula.ShapeTypeControlId = Guid.Parse("fab3e5c5-d239-47f2-90cf-18e681800a56");
			tableItemRefFormula.Key = Key16.Parse("15200");
			tableItemRefFormula.Description = "gid:{b3d43a98-f3db-4af9-a031-343afc51aa9f}";
			sizeSpecificMeasurementOrFormulaData = tableItemRefFormula.CreateSizeSpecificMeasurementOrFormulaData();
			sizeSpecificMeasurementOrFormulaData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
			sizeSpecificMeasurementOrFormulaData.LengthInCm = -1.0;
			tableItemRefFormula.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificMeasurementOrFormulaData);
			tableFormula.AddOrSet(tableItemRefFormula);
			tableItemRefFormula = tableFormula.CreateItem();
			// A single-input formula: 10 * 2 * 1.25 = 25 from measurement 6500. Dimensioning row
			// 15453 names this formula's key.
			tableItemRefFormula.FormulaExpression = "[M6500]*2*1.25";
			tableItemRefFormula.UsedMeasurementOrFormula = new[]
			{
				new UsedMeasurementOrFormulaReference(true, new Key16(6500))
			};
			tableItemRefFormula.ShapeTypeControlId = Guid.Parse("fab3e5c5-d239-47f2-90cf-18e681800a56");
			tableItemRefFormula.Key = Key16.Parse("15400");
			tableItemRefFormula.Description = "gid:{70dde7c6-37a6-4a2c-b3e8-b147fc0bdc19}";
			sizeSpecificMeasurementOrFormulaData = tableItemRefFormula.CreateSizeSpecificMeasurementOrFormulaData();
			sizeSpecificMeasurementOrFormulaData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
			sizeSpecificMeasurementOrFormulaData.LengthInCm = -1.0;
			tableItemRefFormula.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificMeasurementOrFormulaData);
			tableFormula.AddOrSet(tableItemRefFormula);
			tableItemRefFormula = tableFormula.CreateItem();
			// 17 * 2 * 1.05 = 35.7 from measurement 6700. Dimensioning row 15553 names this
			// formula's key.
			tableItemRefFormula.FormulaExpression = "[M6700]*2*1.05";
			tableItemRefFormula.UsedMeasurementOrFormula = new[]
			{
				new UsedMeasurementOrFormulaReference(true, new Key16(6700))
			};
			tableItemRefFormula.ShapeTypeControlId = Guid.Parse("fab3e5c5-d239-47f2-90cf-18e681800a56");
			tableItemRefFormula.Key = Key16.Parse("15500");
			tableItemRefFormula.Description = "gid:{535a6e6c-0f3c-4565-b551-7a3c131ae7b8}";
			sizeSpecificMeasurementOrFormulaData = tableItemRefFormula.CreateSizeSpecificMeasurementOrFormulaData();
			sizeSpecificMeasurementOrFormulaData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
			sizeSpecificMeasurementOrFormulaData.LengthInCm = -1.0;
			tableItemRefFormula.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificMeasurementOrFormulaData);
			tableFormula.AddOrSet(tableItemRefFormula);
			tableItemRefFormula = tableFormula.CreateItem();
			// Mixes a formula reference, flagged false, with a measurement reference, flagged
			// true. Formula 16000 is added to the table after this row, because formula rows go in
			// ascending key order rather than in the order their values depend on each other. The
			// 7200 term contributes 9.5 / 2 = 4.75 before the result is scaled by 0.95.
			tableItemRefFormula.FormulaExpression = "([F16000]-[M7200]/2)*0.95";
			tableItemRefFormula.UsedMeasurementOrFormula = new[]
			{
				new UsedMeasurementOrFormulaReference(false, new Key16(16000)),
				new UsedMeasurementOrFormulaReference(true, new Key16(7200))
			};
			tableItemRefFormula.ShapeTypeControlId = Guid.Parse("fab3e5c5-d239-47f2-90cf-18e681800a56");
			tableItemRefFormula.Key = Key16.Parse("15700");
			tableItemRefFormula.Description = "gid:{75740aaf-d277-4cce-a39c-eefb63a77bcc}";
			sizeSpecificMeasurementOrFormulaData = tableItemRefFormula.CreateSizeSpecificMeasurementOrFormulaData();
			sizeSpecificMeasurementOrFormulaData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
			sizeSpecificMeasurementOrFormulaData.LengthInCm = -1.0;
			tableItemRefFormula.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificMeasurementOrFormulaData);
			tableFormula.AddOrSet(tableItemRefFormula);
			tableItemRefFormula = tableFormula.CreateItem();
			// Only the M5300 token gets a reference entry; the [P1.0] token has none. The
			// reference array therefore lists only the M and F row keys, not every bracketed
			// token.
			tableItemRefFormula.FormulaExpression = "[M5300]-[P1.0]";
			tableItemRefFormula.UsedMeasurementOrFormula = new[]
			{
				new UsedMeasurementOrFormulaReference(true, new Key16(5300))
			};
			tableItemRefFormula.ShapeTypeControlId = Guid.Parse("fab3e5c5-d239-47f2-90cf-18e681800a56");
			tableItemRefFormula.Key = Key16.Parse("16000");
			tableItemRefFormula.Description = "gid:{52e2441d-97c1-4cd2-9e5c-c11baa1330eb}";
			sizeSpecificMeasurementOrFormulaData = tableItemRefFormula.CreateSizeSpecificMeasurementOrFormulaData();
			sizeSpecificMeasurementOrFormulaData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
			sizeSpecificMeasurementOrFormulaData.LengthInCm = -1.0;
			tableItemRefFormula.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificMeasurementOrFormulaData);
			tableFormula.AddOrSet(tableItemRefFormula);
			tableItemRefFormula = tableFormula.CreateItem();
			// For the base size this is 16 * 0.35 = 5.6.
			tableItemRefFormula.FormulaExpression = "[M5600]*0.35";
			tableItemRefFormula.UsedMeasurementOrFormula = new[]
			{
				new UsedMeasurementOrFormulaReference(true, new Key16(5600))
			};
			tableItemRefFormula.ShapeTypeControlId = Guid.Parse("fab3e5c5-d239-47f2-90cf-18e681800a56");
			tableItemRefFormula.Key = Key16.Parse("16400");
			tableItemRefFormula.Description = "gid:{29ca4c37-765e-4197-aca0-1247fca1246d}";
			sizeSpecificMeasurementOrFormulaData = tableItemRefFormula.CreateSizeSpecificMeasurementOrFormulaData();
			sizeSpecificMeasurementOrFormulaData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
			sizeSpecificMeasurementOrFormulaData.LengthInCm = -1.0;
			tableItemRefFormula.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificMeasurementOrFormulaData);
			tableFormula.AddOrSet(tableItemRefFormula);
			tableItemRefFormula = tableFormula.CreateItem();
			// Both inputs are formula keys, each doubled, and both are flagged false in the
			// reference array.
			tableItemRefFormula.FormulaExpression = "[F18200]*2+[F18300]*2";
			tableItemRefFormula.UsedMeasurementOrFormula = new[]
			{
				new UsedMeasurementOrFormulaReference(false, new Key16(18200)),
				new UsedMeasurementOrFormulaReference(false, new Key16(18300))
			};
			tableItemRefFormula.ShapeTypeControlId = Guid.Parse("fab3e5c5-d239-47f2-90cf-18e681800a56");
			tableItemRefFormula.Key = Key16.Parse("16500");
			tableItemRefFormula.Description = "gid:{23b25722-92bb-448f-9078-2a7b43669c98}";
			sizeSpecificMeasurementOrFormulaData = tableItemRefFormula.CreateSizeSpecificMeasurementOrFormulaData();
			sizeSpecificMeasurementOrFormulaData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
			sizeSpecificMeasurementOrFormulaData.LengthInCm = -1.0;
			tableItemRefFormula.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificMeasurementOrFormulaData);
			tableFormula.AddOrSet(tableItemRefFormula);
			tableItemRefFormula = tableFormula.CreateItem();
			// Reads the same 5600 measurement as formula 16400 but with a factor of 0.75, giving
			// 16 * 0.75 = 12.
			tableItemRefFormula.FormulaExpression = "[M5600]*0.75";
			tableItemRefFormula.UsedMeasurementOrFormula = new[]
			{
				new UsedMeasurementOrFormulaReference(true, new Key16(5600))
			};
			tableItemRefFormula.ShapeTypeControlId = Guid.Parse("fab3e5c5-d239-47f2-90cf-18e681800a56");
			tableItemRefFormula.Key = Key16.Parse("16800");
			tableItemRefFormula.Description = "gid:{00867eb3-3377-47ef-a72b-f7c2b06f8f62}";
			sizeSpecificMeasurementOrFormulaData = tableItemRefFormula.CreateSizeSpecificMeasurementOrFormulaData();
			sizeSpecificMeasurementOrFormulaData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
			sizeSpecificMeasurementOrFormulaData.LengthInCm = -1.0;
			tableItemRefFormula.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificMeasurementOrFormulaData);
			tableFormula.AddOrSet(tableItemRefFormula);
			// Dimensioning rows follow. Every row key here equals the key of the measurement or
			// formula it refers to plus its fabric piece key, for example 6300 + 51 = 6351 and
			// 15400 + 53 = 15453. Because source keys are multiples of 100 and piece keys stay
			// below 100, keys built this way stay distinct as long as each source is dimensioned
			// at most once per piece.
			ITableRefDimensioning tableDimensioning = shapeData.Grading.TableDimensioning;
			ITableItemRefDimensioning tableItemRefDimensioning = tableDimensioning.CreateItem();
			tableItemRefDimensioning.FabricPieceKey = Key16.Parse("51");
			tableItemRefDimensioning.ShapeTypeControlId = Guid.Parse("fab3e5c5-d239-47f2-90cf-18e681800a56");
			tableItemRefDimensioning.Key = Key16.Parse("6351");
			// The row key 6351 is derived from MeasurementKey 6300 and fabric piece 51.
			tableItemRefDimensioning.MeasurementKey = Key16.Parse("6300");
			// Each dimensioning row gets one size-specific entry that sets only the base size's
			// id. Unlike the measurement and formula entries, it stores no length.
			ISizeSpecificDimensioningData sizeSpecificDimensioningData = tableItemRefDimensioning.CreateSizeSpecificDimensioningData();
			sizeSpecificDimensioningData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
			tableItemRefDimensioning.AddSizeSpecificDimensioningData(sizeSpecificDimensioningData);
			// A concrete entry names the two grading points the dimension spans, plus Factor and
			// Offset. Every concrete entry in this method uses Factor 1.0; only the point keys and
			// offsets vary. Here the span runs from 1302 to 1304 on piece 51 with an offset of
			// 4.0.
			IConcreteDimensioningData concreteDimensioningData = tableItemRefDimensioning.CreateConcreteDimensioningData();
			concreteDimensioningData.StartGradingPointKey = Key16.Parse("1302");
			concreteDimensioningData.EndGradingPointKey = Key16.Parse("1304");
			concreteDimensioningData.Factor = 1.0;
			concreteDimensioningData.Offset = 4.0;
			tableItemRefDimensioning.AddConcreteDimensioningData(concreteDimensioningData);
			tableDimensioning.AddOrSet(tableItemRefDimensioning);
			// Repeats row 6351 for the second front piece, with the 23xx points 2302 and 2304
			// standing in for 1302 and 1304.
			tableItemRefDimensioning = tableDimensioning.CreateItem();
			tableItemRefDimensioning.FabricPieceKey = Key16.Parse("52");
			tableItemRefDimensioning.ShapeTypeControlId = Guid.Parse("fab3e5c5-d239-47f2-90cf-18e681800a56");
			tableItemRefDimensioning.Key = Key16.Parse("6352");
			tableItemRefDimensioning.MeasurementKey = Key16.Parse("6300");
			sizeSpecificDimensioningData = tableItemRefDimensioning.CreateSizeSpecificDimensioningData();
			sizeSpecificDimensioningData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
			tableItemRefDimensioning.AddSizeSpecificDimensioningData(sizeSpecificDimensioningData);
			concreteDimensioningData = tableItemRefDimensioning.CreateConcreteDimensioningData();
			concreteDimensioningData.StartGradingPointKey = Key16.Parse("2302");
			concreteDimensioningData.EndGradingPointKey = Key16.Parse("2304");
			concreteDimensioningData.Factor = 1.0;
			concreteDimensioningData.Offset = 4.0;
			tableItemRefDimensioning.AddConcreteDimensioningData(concreteDimensioningData);
			tableDimensioning.AddOrSet(tableItemRefDimensioning);
			tableItemRefDimensioning = tableDimensioning.CreateItem();
			tableItemRefDimensioning.FabricPieceKey = Key16.Parse("51");
			tableItemRefDimensioning.ShapeTypeControlId = Guid.Parse("fab3e5c5-d239-47f2-90cf-18e681800a56");
			// Row 5251 carries three concrete entries. All three start at 1301 with offset -8.0,
			// and they end at 1361, 1363 and 1389. Each entry is attached before the variable is
			// reassigned by the next CreateConcreteDimensioningData call.
			tableItemRefDimensioning.Key = Key16.Parse("5251");
			tableItemRefDimensioning.MeasurementKey = Key16.Parse("5200");
			sizeSpecificDimensioningData = tableItemRefDimensioning.CreateSizeSpecificDimensioningData();
			sizeSpecificDimensioningData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
			tableItemRefDimensioning.AddSizeSpecificDimensioningData(sizeSpecificDimensioningData);
			concreteDimensioningData = tableItemRefDimensioning.CreateConcreteDimensioningData();
			concreteDimensioningData.StartGradingPointKey = Key16.Parse("1301");
			concreteDimensioningData.EndGradingPointKey = Key16.Parse("1361");
			concreteDimensioningData.Factor = 1.0;
			concreteDimensioningData.Offset = -8.0;
			tableItemRefDimensioning.AddConcreteDimensioningData(concreteDimensioningData);
			concreteDimensioningData = tableItemRefDimensioning.CreateConcreteDimensioningData();
			concreteDimensioningData.StartGradingPointKey = Key16.Parse("1301");
			concreteDimensioningData.EndGradingPointKey = Key16.Parse("1363");
			concreteDimensioningData.Factor = 1.0;
			concreteDimensioningData.Offset = -8.0;
			tableItemRefDimensioning.AddConcreteDimensioningData(concreteDimensioningData);
			concreteDimensioningData = tableItemRefDimensioning.CreateConcreteDimensioningData();
			concreteDimensioningData.StartGradingPointKey = Key16.Parse("1301");
			concreteDimensioningData.EndGradingPointKey = Key16.Parse("1389");
			concreteDimensioningData.Factor = 1.0;
			concreteDimensioningData.Offset = -8.0;
			tableItemRefDimensioning.AddConcreteDimensioningData(concreteDimensioningData);
			tableDimensioning.AddOrSet(tableItemRefDimensioning);
			tableItemRefDimensioning = tableDimensioning.CreateItem();
			tableItemRefDimensioning.FabricPieceKey = Key16.Parse("52");
			tableItemRefDimensioning.ShapeTypeControlId = Guid.Parse("fab3e5c5-d239-47f2-90cf-18e681800a56");
			// Repeats row 5251 for piece 52, with every grading point key moved from the 13xx
			// range to the 23xx range.
			tableItemRefDimensioning.Key = Key16.Parse("5252");
			tableItemRefDimensioning.MeasurementKey = Key16.Parse("5200");
			sizeSpecificDimensioningData = tableItemRefDimensioning.CreateSizeSpecificDimensioningData();
			sizeSpecificDimensioningData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
			tableItemRefDimensioning.AddSizeSpecificDimensioningData(sizeSpecificDimensioningData);
			concreteDimensioningData = tableItemRefDimensioning.CreateConcreteDimensioningData();
			concreteDimensioningData.StartGradingPointKey = Key16.Parse("2301");
			concreteDimensioningData.EndGradingPointKey = Key16.Parse("2361");
			concreteDimensioningData.Factor = 1.0;
			concreteDimensioningData.Offset = -8.0;
			tableItemRefDimensioning.AddConcreteDimensioningData(concreteDimensioningData);
			concreteDimensioningData = tableItemRefDimensioning.CreateConcreteDimensioningData();
			concreteDimensioningData.StartGradingPointKey = Key16.Parse("2301");
			concreteDimensioningData.EndGradingPointKey = Key16.Parse("2363");
			concreteDimensioningData.Factor = 1.0;
			concreteDimensioningData.Offset = -8.0;
			tableItemRefDimensioning.AddConcreteDimensioningData(concreteDimensioningData);
			concreteDimensioningData = tableItemRefDimensioning.CreateConcreteDimensioningData();
			concreteDimensioningData.StartGradingPointKey = Key16.Parse("2301");
			concreteDimensioningData.EndGradingPointKey = Key16.Parse("2389");
			concreteDimensioningData.Factor = 1.0;
			concreteDimensioningData.Offset = -8.0;
			tableItemRefDimensioning.AddConcreteDimensioningData(concreteDimensioningData);
			tableDimensioning.AddOrSet(tableItemRefDimensioning);
			tableItemRefDimensioning = tableDimensioning.CreateItem();
			// The sleeve rows begin here. All remaining dimensioning rows belong to piece 53 and
			// use 33xx grading points.
			tableItemRefDimensioning.FabricPieceKey = Key16.Parse("53");
			tableItemRefDimensioning.ShapeTypeControlId = Guid.Parse("fab3e5c5-d239-47f2-90cf-18e681800a56");
			tableItemRefDimensioning.Key = Key16.Parse("6453");
			tableItemRefDimensioning.MeasurementKey = Key16.Parse("6400");
			sizeSpecificDimensioningData = tableItemRefDimensioning.CreateSizeSpecificDimensioningData();
			sizeSpecificDimensioningData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
			tableItemRefDimensioning.AddSizeSpecificDimensioningData(sizeSpecificDimensioningData);
			concreteDimensioningData = tableItemRefDimensioning.CreateConcreteDimensioningData();
			concreteDimensioningData.StartGradingPointKey = Key16.Parse("3301");
			concreteDimensioningData.EndGradingPointKey = Key16.Parse("3303");
			concreteDimensioningData.Factor = 1.0;
			concreteDimensioningData.Offset = -5.0;
			tableItemRefDimensioning.AddConcreteDimensioningData(concreteDimensioningData);
			tableDimensioning.AddOrSet(tableItemRefDimensioning);
			tableItemRefDimensioning = tableDimensioning.CreateItem();
			// IsHorizontal is set only on rows 15453, 7253 and 15553; the other rows leave it at
			// the CreateItem default.
			tableItemRefDimensioning.IsHorizontal = true;
			tableItemRefDimensioning.FabricPieceKey = Key16.Parse("53");
			tableItemRefDimensioning.ShapeTypeControlId = Guid.Parse("fab3e5c5-d239-47f2-90cf-18e681800a56");
			tableItemRefDimensioning.Key = Key16.Parse("15453");
			// Formula-backed rows set FormulaKey instead of MeasurementKey. Every dimensioning row
			// in this method sets exactly one of the two.
			tableItemRefDimensioning.FormulaKey = Key16.Parse("15400");
			sizeSpecificDimensioningData = tableItemRefDimensioning.CreateSizeSpecificDimensioningData();
			sizeSpecificDimensioningData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
			tableItemRefDimensioning.AddSizeSpecificDimensioningData(sizeSpecificDimensioningData);
			concreteDimensioningData = tableItemRefDimensioning.CreateConcreteDimensioningData();
			concreteDimensioningData.StartGradingPointKey = Key16.Parse("3301");
			concreteDimensioningData.EndGradingPointKey = Key16.Parse("3302");
			concreteDimensioningData.Factor = 1.0;
			concreteDimensioningData.Offset = -4.0;
			tableItemRefDimensioning.AddConcreteDimensioningData(concreteDimensioningData);
			// A second span with offset 0.0. This row thus spans two point pairs, 3301 to 3302 and
			// 3303 to 3304, both of which the grading point table declares as mirror pairs.
			concreteDimensioningData = tableItemRefDimensioning.CreateConcreteDimensioningData();
			concreteDimensioningData.StartGradingPointKey = Key16.Parse("3303");
			concreteDimensioningData.EndGradingPointKey = Key16.Parse("3304");
			concreteDimensioningData.Factor = 1.0;
			concreteDimensioningData.Offset = 0.0;
			tableItemRefDimensioning.AddConcreteDimensioningData(concreteDimensioningData);
			tableDimensioning.AddOrSet(tableItemRefDimensioning);
			tableItemRefDimensioning = tableDimensioning.CreateItem();
			tableItemRefDimensioning.IsHorizontal = true;
			tableItemRefDimensioning.FabricPieceKey = Key16.Parse("53");
			tableItemRefDimensioning.ShapeTypeControlId = Guid.Parse("fab3e5c5-d239-47f2-90cf-18e681800a56");
			tableItemRefDimensioning.Key = Key16.Parse("7253");
			tableItemRefDimensioning.MeasurementKey = Key16.Parse("7200");
			sizeSpecificDimensioningData = tableItemRefDimensioning.CreateSizeSpecificDimensioningData();
			sizeSpecificDimensioningData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
			tableItemRefDimensioning.AddSizeSpecificDimensioningData(sizeSpecificDimensioningData);
			concreteDimensioningData = tableItemRefDimensioning.CreateConcreteDimensioningData();
			concreteDimensioningData.StartGradingPointKey = Key16.Parse("3341");
			concreteDimensioningData.EndGradingPointKey = Key16.Parse("3342");
			concreteDimensioningData.Factor = 1.0;
			concreteDimensioningData.Offset = 4.0;
			tableItemRefDimensioning.AddConcreteDimensioningData(concreteDimensioningData);
			tableDimensioning.AddOrSet(tableItemRefDimensioning);
			tableItemRefDimensioning = tableDimensioning.CreateItem();
			tableItemRefDimensioning.FabricPieceKey = Key16.Parse("53");
			tableItemRefDimensioning.ShapeTypeControlId = Guid.Parse("fab3e5c5-d239-47f2-90cf-18e681800a56");
			tableItemRefDimensioning.Key = Key16.Parse("7353");
			tableItemRefDimensioning.MeasurementKey = Key16.Parse("7300");
			sizeSpecificDimensioningData = tableItemRefDimensioning.CreateSizeSpecificDimensioningData();
			sizeSpecificDimensioningData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
			tableItemRefDimensioning.AddSizeSpecificDimensioningData(sizeSpecificDimensioningData);
			concreteDimensioningData = tableItemRefDimensioning.CreateConcreteDimensioningData();
			concreteDimensioningData.StartGradingPointKey = Key16.Parse("3324");
			concreteDimensioningData.EndGradingPointKey = Key16.Parse("3322");
			concreteDimensioningData.Factor = 1.0;
			concreteDimensioningData.Offset = 4.0;
			tableItemRefDimensioning.AddConcreteDimensioningData(concreteDimensioningData);
			tableDimensioning.AddOrSet(tableItemRefDimensioning);
			tableItemRefDimensioning = tableDimensioning.CreateItem();
			tableItemRefDimensioning.IsHorizontal = true;
			tableItemRefDimensioning.FabricPieceKey = Key16.Parse("53");
			tableItemRefDimensioning.ShapeTypeControlId = Guid.Parse("fab3e5c5-d239-47f2-90cf-18e681800a56");
			tableItemRefDimensioning.Key = Key16.Parse("15553");
			tableItemRefDimensioning.FormulaKey = Key16.Parse("15500");
			sizeSpecificDimensioningData = tableItemRefDimensioning.CreateSizeSpecificDimensioningData();
			sizeSpecificDimensioningData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
			tableItemRefDimensioning.AddSizeSpecificDimensioningData(sizeSpecificDimensioningData);
			// Again two spans with zero offset, over 3323 to 3324 and 3321 to 3322. The grading
			// point table below declares these two pairs as mirror pairs too.
			concreteDimensioningData = tableItemRefDimensioning.CreateConcreteDimensioningData();
			concreteDimensioningData.StartGradingPointKey = Key16.Parse("3323");
			concreteDimensioningData.EndGradingPointKey = Key16.Parse("3324");
			concreteDimensioningData.Factor = 1.0;
			concreteDimensioningData.Offset = 0.0;
			tableItemRefDimensioning.AddConcreteDimensioningData(concreteDimensioningData);
			concreteDimensioningData = tableItemRefDimensioning.CreateConcreteDimensioningData();
			concreteDimensioningData.StartGradingPointKey = Key16.Parse("3321");
			concreteDimensioningData.EndGradingPointKey = Key16.Parse("3322");
			concreteDimensioningData.Factor = 1.0;
			concreteDimensioningData.Offset = 0.0;
			tableItemRefDimensioning.AddConcreteDimensioningData(concreteDimensioningData);
			tableDimensioning.AddOrSet(tableItemRefDimensioning);
			tableItemRefDimensioning = tableDimensioning.CreateItem();
			tableItemRefDimensioning.FabricPieceKey = Key16.Parse("53");
			tableItemRefDimensioning.ShapeTypeControlId = Guid.Parse("fab3e5c5-d239-47f2-90cf-18e681800a56");
			// Row 15753 names formula 15700 and, unlike 15453 and 15553, does not set
			// IsHorizontal.
			tableItemRefDimensioning.Key = Key16.Parse("15753");
			tableItemRefDimensioning.FormulaKey = Key16.Parse("15700");
			sizeSpecificDimensioningData = tableItemRefDimensioning.CreateSizeSpecificDimensioningData();
			sizeSpecificDimensioningData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
			tableItemRefDimensioning.AddSizeSpecificDimensioningData(sizeSpecificDimensioningData);
			concreteDimensioningData = tableItemRefDimensioning.CreateConcreteDimensioningData();
			concreteDimensioningData.StartGradingPointKey = Key16.Parse("3321");
			concreteDimensioningData.EndGradingPointKey = Key16.Parse("3341");
			concreteDimensioningData.Factor = 1.0;
			concreteDimensioningData.Offset = -4.0;
			tableItemRefDimensioning.AddConcreteDimensioningData(concreteDimensioningData);
			tableDimensioning.AddOrSet(tableItemRefDimensioning);
			tableItemRefDimensioning = tableDimensioning.CreateItem();
			tableItemRefDimensioning.FabricPieceKey = Key16.Parse("53");
			tableItemRefDimensioning.ShapeTypeControlId = Guid.Parse("fab3e5c5-d239-47f2-90cf-18e681800a56");
			tableItemRefDimensioning.Key = Key16.Parse("16753");
			tableItemRefDimensioning.FormulaKey = Key16.Parse("16700");
			sizeSpecificDimensioningData = tableItemRefDimensioning.CreateSizeSpecificDimensioningData();
			sizeSpecificDimensioningData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
			tableItemRefDimensioning.AddSizeSpecificDimensioningData(sizeSpecificDimensioningData);
			// Row 16753 has two spans, both starting at 3301 with offset -13.0, ending at 3341 and
			// at 3361.
			concreteDimensioningData = tableItemRefDimensioning.CreateConcreteDimensioningData();
			concreteDimensioningData.StartGradingPointKey = Key16.Parse("3301");
			concreteDimensioningData.EndGradingPointKey = Key16.Parse("3341");
			concreteDimensioningData.Factor = 1.0;
			concreteDimensioningData.Offset = -13.0;
			tableItemRefDimensioning.AddConcreteDimensioningData(concreteDimensioningData);
			concreteDimensioningData = tableItemRefDimensioning.CreateConcreteDimensioningData();
			concreteDimensioningData.StartGradingPointKey = Key16.Parse("3301");
			concreteDimensioningData.EndGradingPointKey = Key16.Parse("3361");
			concreteDimensioningData.Factor = 1.0;
			concreteDimensioningData.Offset = -13.0;
			tableItemRefDimensioning.AddConcreteDimensioningData(concreteDimensioningData);
			tableDimensioning.AddOrSet(tableItemRefDimensioning);
			// Grading points come next. The first three rows are origin points, one per fabric
			// piece: 65484 for 51, 65483 for 52 and 65482 for 53. Each is marked
			// BodyMeasurementOrCalculated and holds a Position dependency on its piece's x301
			// point. Further down, that x301 point holds a Position dependency back on its origin.
			ITableRefGradingPoint tableGradingPoint = shapeData.Grading.TableGradingPoint;
			ITableItemRefGradingPoint tableItemRefGradingPoint = tableGradingPoint.CreateItem();
			tableItemRefGradingPoint.FabricPieceKey = Key16.Parse("51");
			tableItemRefGradingPoint.ShapeTypeControlId = Guid.Parse("fab3e5c5-d239-47f2-90cf-18e681800a56");
			tableItemRefGradingPoint.OriginKind = OriginKind.BodyMeasurementOrCalculated;
			// Every dependency here is created from its row with a kind, filled, and then attached
			// with AddDependency. The method always pairs CreateDependency with AddDependency.
			IGradingPointDependencyRef gradingPointDependencyRef = tableItemRefGradingPoint.CreateDependency(GradingPointDependendyKind.Position);
			gradingPointDependencyRef.KindPositionGradingPoint = Key16.Parse("1301");
			tableItemRefGradingPoint.AddDependency(gradingPointDependencyRef);
			// The key is assigned after the dependency is attached. Origin rows go into the table
			// before the 1301, 2301 and 3301 rows they name, so the table is not filled in
			// dependency order.
			tableItemRefGradingPoint.Key = Key16.Parse("65484");
			tableGradingPoint.AddOrSet(tableItemRefGradingPoint);
			tableItemRefGradingPoint = tableGradingPoint.CreateItem();
			tableItemRefGradingPoint.FabricPieceKey = Key16.Parse("52");
			tableItemRefGradingPoint.ShapeTypeControlId = Guid.Parse("fab3e5c5-d239-47f2-90cf-18e681800a56");
			tableItemRefGradingPoint.OriginKind = OriginKind.BodyMeasurementOrCalculated;
			gradingPointDependencyRef = tableItemRefGradingPoint.CreateDependency(GradingPointDependendyKind.Position);
			gradingPointDependencyRef.KindPositionGradingPoint = Key16.Parse("2301");
			tableItemRefGradingPoint.AddDependency(gradingPointDependencyRef);
			tableItemRefGradingPoint.Key = Key16.Parse("65483");
			tableGradingPoint.AddOrSet(tableItemRefGradingPoint);
			tableItemRefGradingPoint = tableGradingPoint.CreateItem();
			tableItemRefGradingPoint.FabricPieceKey = Key16.Parse("53");
			tableItemRefGradingPoint.ShapeTypeControlId = Guid.Parse("fab3e5c5-d239-47f2-90cf-18e681800a56");
			tableItemRefGradingPoint.OriginKind = OriginKind.BodyMeasurementOrCalculated;
			gradingPointDependencyRef = tableItemRefGradingPoint.CreateDependency(GradingPointDependendyKind.Position);
			gradingPointDependencyRef.KindPositionGradingPoint = Key16.Parse("3301");
			tableItemRefGradingPoint.AddDependency(gradingPointDependencyRef);
			tableItemRefGradingPoint.Key = Key16.Parse("65482");
			tableGradingPoint.AddOrSet(tableItemRefGradingPoint);
			// Point 1301 carries two dependencies: a Mirror on the vertical axis to 1302, and a
			// Position on origin 65484. Only the x301 point of each piece gets a Position link;
			// every other point in the table carries a single Mirror dependency.
			tableItemRefGradingPoint = tableGradingPoint.CreateItem();
			tableItemRefGradingPoint.FabricPieceKey = Key16.Parse("51");
			gradingPointDependencyRef = tableItemRefGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
			gradingPointDependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
			gradingPointDependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("1302");
			tableItemRefGradingPoint.AddDependency(gradingPointDependencyRef);
			tableItemRefGradingPoint.ShapeTypeControlId = Guid.Parse("fab3e5c5-d239-47f2-90cf-18e681800a56");
			gradingPointDependencyRef = tableItemRefGradingPoint.CreateDependency(GradingPointDependendyKind.Position);
			gradingPointDependencyRef.KindPositionGradingPoint = Key16.Parse("65484");
			tableItemRefGradingPoint.AddDependency(gradingPointDependencyRef);
			tableItemRefGradingPoint.Key = Key16.Parse("1301");
			tableGradingPoint.AddOrSet(tableItemRefGradingPoint);
			// Mirror links are declared from both sides: 1301 names 1302 and 1302 names 1301.
			// Every mirrored point in this table follows that pairing, so adding or removing one
			// side of a pair means editing its partner as well.
			tableItemRefGradingPoint = tableGradingPoint.CreateItem();
			tableItemRefGradingPoint.FabricPieceKey = Key16.Parse("51");
			gradingPointDependencyRef = tableItemRefGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
			gradingPointDependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
			gradingPointDependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("1301");
			tableItemRefGradingPoint.AddDependency(gradingPointDependencyRef);
			tableItemRefGradingPoint.ShapeTypeControlId = Guid.Parse("fab3e5c5-d239-47f2-90cf-18e681800a56");
			tableItemRefGradingPoint.Key = Key16.Parse("1302");
			tableGradingPoint.AddOrSet(tableItemRefGradingPoint);
			tableItemRefGradingPoint = tableGradingPoint.CreateItem();
			tableItemRefGradingPoint.FabricPieceKey = Key16.Parse("52");
			gradingPointDependencyRef = tableItemRefGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
			gradingPointDependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
			gradingPointDependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("2302");
			tableItemRefGradingPoint.AddDependency(gradingPointDependencyRef);
			tableItemRefGradingPoint.ShapeTypeControlId = Guid.Parse("fab3e5c5-d239-47f2-90cf-18e681800a56");
			gradingPointDependencyRef = tableItemRefGradingPoint.CreateDependency(GradingPointDependendyKind.Position);
			gradingPointDependencyRef.KindPositionGradingPoint = Key16.Parse("65483");
			tableItemRefGradingPoint.AddDependency(gradingPointDependencyRef);
			tableItemRefGradingPoint.Key = Key16.Parse("2301");
			tableGradingPoint.AddOrSet(tableItemRefGradingPoint);
			tableItemRefGradingPoint = tableGradingPoint.CreateItem();
			tableItemRefGradingPoint.FabricPieceKey = Key16.Parse("52");
			gradingPointDependencyRef = tableItemRefGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
			gradingPointDependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
			gradingPointDependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("2301");
			tableItemRefGradingPoint.AddDependency(gradingPointDependencyRef);
			tableItemRefGradingPoint.ShapeTypeControlId = Guid.Parse("fab3e5c5-d239-47f2-90cf-18e681800a56");
			tableItemRefGradingPoint.Key = Key16.Parse("2302");
			tableGradingPoint.AddOrSet(tableItemRefGradingPoint);
			tableItemRefGradingPoint = tableGradingPoint.CreateItem();
			tableItemRefGradingPoint.FabricPieceKey = Key16.Parse("53");
			gradingPointDependencyRef = tableItemRefGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
			gradingPointDependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
			gradingPointDependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("3302");
			tableItemRefGradingPoint.AddDependency(gradingPointDependencyRef);
			tableItemRefGradingPoint.ShapeTypeControlId = Guid.Parse("fab3e5c5-d239-47f2-90cf-18e681800a56");
			gradingPointDependencyRef = tableItemRefGradingPoint.CreateDependency(GradingPointDependendyKind.Position);
			gradingPointDependencyRef.KindPositionGradingPoint = Key16.Parse("65482");
			tableItemRefGradingPoint.AddDependency(gradingPointDependencyRef);
			tableItemRefGradingPoint.Key = Key16.Parse("3301");
			tableGradingPoint.AddOrSet(tableItemRefGradingPoint);
			tableItemRefGradingPoint = tableGradingPoint.CreateItem();
			tableItemRefGradingPoint.FabricPieceKey = Key16.Parse("53");
			gradingPointDependencyRef = tableItemRefGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
			gradingPointDependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
			gradingPointDependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("3301");
			tableItemRefGradingPoint.AddDependency(gradingPointDependencyRef);
			tableItemRefGradingPoint.ShapeTypeControlId = Guid.Parse("fab3e5c5-d239-47f2-90cf-18e681800a56");
			tableItemRefGradingPoint.Key = Key16.Parse("3302");
			tableGradingPoint.AddOrSet(tableItemRefGradingPoint);
			tableItemRefGradingPoint = tableGradingPoint.CreateItem();
			tableItemRefGradingPoint.FabricPieceKey = Key16.Parse("51");
			gradingPointDependencyRef = tableItemRefGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
			gradingPointDependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
			gradingPointDependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("1304");
			tableItemRefGradingPoint.AddDependency(gradingPointDependencyRef);
			tableItemRefGradingPoint.ShapeTypeControlId = Guid.Parse("fab3e5c5-d239-47f2-90cf-18e681800a56");
			tableItemRefGradingPoint.Key = Key16.Parse("1303");
			tableGradingPoint.AddOrSet(tableItemRefGradingPoint);
			tableItemRefGradingPoint = tableGradingPoint.CreateItem();
			tableItemRefGradingPoint.FabricPieceKey = Key16.Parse("51");
			gradingPointDependencyRef = tableItemRefGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
			gradingPointDependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
			gradingPointDependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("1303");
			tableItemRefGradingPoint.AddDependency(gradingPointDependencyRef);
			tableItemRefGradingPoint.ShapeTypeControlId = Guid.Parse("fab3e5c5-d239-47f2-90cf-18e681800a56");
			tableItemRefGradingPoint.Key = Key16.Parse("1304");
			tableGradingPoint.AddOrSet(tableItemRefGradingPoint);
			tableItemRefGradingPoint = tableGradingPoint.CreateItem();
			tableItemRefGradingPoint.FabricPieceKey = Key16.Parse("52");
			gradingPointDependencyRef = tableItemRefGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
			gradingPointDependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
			gradingPointDependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("2304");
			tableItemRefGradingPoint.AddDependency(gradingPointDependencyRef);
			tableItemRefGradingPoint.ShapeTypeControlId = Guid.Parse("fab3e5c5-d239-47f2-90cf-18e681800a56");
			tableItemRefGradingPoint.Key = Key16.Parse("2303");
			tableGradingPoint.AddOrSet(tableItemRefGradingPoint);
			tableItemRefGradingPoint = tableGradingPoint.CreateItem();
			tableItemRefGradingPoint.FabricPieceKey = Key16.Parse("52");
			gradingPointDependencyRef = tableItemRefGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
			gradingPointDependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
			gradingPointDependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("2303");
			tableItemRefGradingPoint.AddDependency(gradingPointDependencyRef);
			tableItemRefGradingPoint.ShapeTypeControlId = Guid.Parse("fab3e5c5-d239-47f2-90cf-18e681800a56");
			tableItemRefGradingPoint.Key = Key16.Parse("2304");
			tableGradingPoint.AddOrSet(tableItemRefGradingPoint);
			tableItemRefGradingPoint = tableGradingPoint.CreateItem();
			tableItemRefGradingPoint.FabricPieceKey = Key16.Parse("53");
			gradingPointDependencyRef = tableItemRefGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
			gradingPointDependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
			gradingPointDependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("3304");
			tableItemRefGradingPoint.AddDependency(gradingPointDependencyRef);
			tableItemRefGradingPoint.ShapeTypeControlId = Guid.Parse("fab3e5c5-d239-47f2-90cf-18e681800a56");
			tableItemRefGradingPoint.Key = Key16.Parse("3303");
			tableGradingPoint.AddOrSet(tableItemRefGradingPoint);
			tableItemRefGradingPoint = tableGradingPoint.CreateItem();
			tableItemRefGradingPoint.FabricPieceKey = Key16.Parse("53");
			gradingPointDependencyRef = tableItemRefGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
			gradingPointDependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
			gradingPointDependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("3303");
			tableItemRefGradingPoint.AddDependency(gradingPointDependencyRef);
			tableItemRefGradingPoint.ShapeTypeControlId = Guid.Parse("fab3e5c5-d239-47f2-90cf-18e681800a56");
			tableItemRefGradingPoint.Key = Key16.Parse("3304");
			tableGradingPoint.AddOrSet(tableItemRefGradingPoint);
			// The sleeve piece has six mirror pairs in all: 3301/3302, 3303/3304, 3323/3324,
			// 3321/3322, 3341/3342 and 3361/3362. Every one of them mirrors on the vertical axis.
			tableItemRefGradingPoint = tableGradingPoint.CreateItem();
			tableItemRefGradingPoint.FabricPieceKey = Key16.Parse("53");
			gradingPointDependencyRef = tableItemRefGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
			gradingPointDependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
			gradingPointDependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("3324");
			tableItemRefGradingPoint.AddDependency(gradingPointDependencyRef);
			tableItemRefGradingPoint.ShapeTypeControlId = Guid.Parse("fab3e5c5-d239-47f2-90cf-18e681800a56");
			tableItemRefGradingPoint.Key = Key16.Parse("3323");
			tableGradingPoint.AddOrSet(tableItemRefGradingPoint);
			tableItemRefGradingPoint = tableGradingPoint.CreateItem();
			tableItemRefGradingPoint.FabricPieceKey = Key16.Parse("53");
			gradingPointDependencyRef = tableItemRefGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
			gradingPointDependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
			gradingPointDependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("3322");
			tableItemRefGradingPoint.AddDependency(gradingPointDependencyRef);
			tableItemRefGradingPoint.ShapeTypeControlId = Guid.Parse("fab3e5c5-d239-47f2-90cf-18e681800a56");
			tableItemRefGradingPoint.Key = Key16.Parse("3321");
			tableGradingPoint.AddOrSet(tableItemRefGradingPoint);
			tableItemRefGradingPoint = tableGradingPoint.CreateItem();
			tableItemRefGradingPoint.FabricPieceKey = Key16.Parse("53");
			gradingPointDependencyRef = tableItemRefGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
			gradingPointDependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
			gradingPointDependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("3342");
			tableItemRefGradingPoint.AddDependency(gradingPointDependencyRef);
			tableItemRefGradingPoint.ShapeTypeControlId = Guid.Parse("fab3e5c5-d239-47f2-90cf-18e681800a56");
			tableItemRefGradingPoint.Key = Key16.Parse("3341");
			tableGradingPoint.AddOrSet(tableItemRefGradingPoint);
			tableItemRefGradingPoint = tableGradingPoint.CreateItem();
			tableItemRefGradingPoint.FabricPieceKey = Key16.Parse("53");
			gradingPointDependencyRef = tableItemRefGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
			gradingPointDependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
			gradingPointDependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("3362");
			tableItemRefGradingPoint.AddDependency(gradingPointDependencyRef);
			tableItemRefGradingPoint.ShapeTypeControlId = Guid.Parse("fab3e5c5-d239-47f2-90cf-18e681800a56");
			tableItemRefGradingPoint.Key = Key16.Parse("3361");
			tableGradingPoint.AddOrSet(tableItemRefGradingPoint);
			tableItemRefGradingPoint = tableGradingPoint.CreateItem();
			tableItemRefGradingPoint.FabricPieceKey = Key16.Parse("53");
			gradingPointDependencyRef = tableItemRefGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
			gradingPointDependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
			gradingPointDependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("3323");
			tableItemRefGradingPoint.AddDependency(gradingPointDependencyRef);
			tableItemRefGradingPoint.ShapeTypeControlId = Guid.Parse("fab3e5c5-d239-47f2-90cf-18e681800a56");
			tableItemRefGradingPoint.Key = Key16.Parse("3324");
			tableGradingPoint.AddOrSet(tableItemRefGradingPoint);
			tableItemRefGradingPoint = tableGradingPoint.CreateItem();
			tableItemRefGradingPoint.FabricPieceKey = Key16.Parse("53");
			gradingPointDependencyRef = tableItemRefGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
			gradingPointDependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
			gradingPointDependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("3321");
			tableItemRefGradingPoint.AddDependency(gradingPointDependencyRef);
			tableItemRefGradingPoint.ShapeTypeControlId = Guid.Parse("fab3e5c5-d239-47f2-90cf-18e681800a56");
			tableItemRefGradingPoint.Key = Key16.Parse("3322");
			tableGradingPoint.AddOrSet(tableItemRefGradingPoint);
			tableItemRefGradingPoint = tableGradingPoint.CreateItem();
			tableItemRefGradingPoint.FabricPieceKey = Key16.Parse("53");
			gradingPointDependencyRef = tableItemRefGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
			gradingPointDependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
			gradingPointDependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("3341");
			tableItemRefGradingPoint.AddDependency(gradingPointDependencyRef);
			tableItemRefGradingPoint.ShapeTypeControlId = Guid.Parse("fab3e5c5-d239-47f2-90cf-18e681800a56");
			tableItemRefGradingPoint.Key = Key16.Parse("3342");
			tableGradingPoint.AddOrSet(tableItemRefGradingPoint);
			tableItemRefGradingPoint = tableGradingPoint.CreateItem();
			tableItemRefGradingPoint.FabricPieceKey = Key16.Parse("53");
			gradingPointDependencyRef = tableItemRefGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
			gradingPointDependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
			gradingPointDependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("3361");
			tableItemRefGradingPoint.AddDependency(gradingPointDependencyRef);
			tableItemRefGradingPoint.ShapeTypeControlId = Guid.Parse("fab3e5c5-d239-47f2-90cf-18e681800a56");
			tableItemRefGradingPoint.Key = Key16.Parse("3362");
			tableGradingPoint.AddOrSet(tableItemRefGradingPoint);
			// Fabric piece rows close the grading part. Their keys 51, 52 and 53 are the
			// FabricPieceKey values quoted by the dimensioning and grading point rows above and by
			// the three single shapes below.
			ITableRefFabricPiece tableFabricPiece = shapeData.Grading.TableFabricPiece;
			ITableItemRefFabricPiece tableItemRefFabricPiece = tableFabricPiece.CreateItem();
			// Piece 51 is a front piece at the front position. Piece 52 is also a FrontPiece but
			// leaves PositionAtBody unset.
			tableItemRefFabricPiece.ShapeKind = SingleShapeKind.FrontPiece;
			tableItemRefFabricPiece.PositionAtBody = SingleShapePositionAtBody.IsFrontPosition;
			tableItemRefFabricPiece.ShapeTypeControlId = Guid.Parse("fab3e5c5-d239-47f2-90cf-18e681800a56");
			tableItemRefFabricPiece.VerticalReferenceGradingPointKey = Key16.Parse("1321");
			tableItemRefFabricPiece.Key = Key16.Parse("51");
			tableItemRefFabricPiece.Name = "gid:{9706c5cf-df30-445c-94eb-b28e8d74ac46}";
			tableFabricPiece.AddOrSet(tableItemRefFabricPiece);
			tableItemRefFabricPiece = tableFabricPiece.CreateItem();
			tableItemRefFabricPiece.ShapeKind = SingleShapeKind.FrontPiece;
			tableItemRefFabricPiece.ShapeTypeControlId = Guid.Parse("fab3e5c5-d239-47f2-90cf-18e681800a56");
			tableItemRefFabricPiece.VerticalReferenceGradingPointKey = Key16.Parse("2321");
			tableItemRefFabricPiece.Key = Key16.Parse("52");
			tableItemRefFabricPiece.Name = "gid:{c13a3604-f9a5-4d09-8995-0ac25f621eac}";
			tableFabricPiece.AddOrSet(tableItemRefFabricPiece);
			tableItemRefFabricPiece = tableFabricPiece.CreateItem();
			tableItemRefFabricPiece.ShapeKind = SingleShapeKind.SleevePiece;
			tableItemRefFabricPiece.PositionAtBody = SingleShapePositionAtBody.IsSleevePosition;
			tableItemRefFabricPiece.ShapeTypeControlId = Guid.Parse("fab3e5c5-d239-47f2-90cf-18e681800a56");
			// Each piece names a vertical reference point from its own key range: 1321, 2321 and
			// 3321.
			tableItemRefFabricPiece.VerticalReferenceGradingPointKey = Key16.Parse("3321");
			// Only the sleeve sets a count, 2; the front pieces leave CountOfPiecesToKnit at its
			// default.
			tableItemRefFabricPiece.CountOfPiecesToKnit = 2;
			tableItemRefFabricPiece.Key = Key16.Parse("53");
			tableItemRefFabricPiece.Name = "gid:{70b828a5-ff5a-4b7d-a907-692a517c87ab}";
			tableFabricPiece.AddOrSet(tableItemRefFabricPiece);
			// The measurement sequence is kept in metadata under a fixed string key. This block
			// reads the current list, appends to it and writes it back, so keys already stored
			// there are kept ahead of the new ones.
			CustomMetaDataItem customMetaDataItem = shapeData.MetaData.GetCustomMetaData("MeasurementSequence");
			if (customMetaDataItem == null)
			{
				// When nothing is stored yet, a fresh item with an empty List<Key16> is used. It
				// is not written to metadata until the SetCustomMetaData call below.
				customMetaDataItem = new CustomMetaDataItem
				{
					Value = new List<Key16>()
				};
			}
			// The stored Value must be a List<Key16>. Any other type makes the as-cast yield null,
			// and the AddRange call then throws NullReferenceException.
			List<Key16> list = customMetaDataItem.Value as List<Key16>;
			// Appends 36 keys: 26 measurement keys first, then 10 formula keys. List.AddRange does
			// not skip duplicates, so keys already present, or a repeated call of this method,
			// leave repeated entries in the sequence.
			list.AddRange(new Key16[]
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
				new Key16(7600),
				new Key16(7700),
				new Key16(7800),
				new Key16(8900),
				new Key16(7500),
				new Key16(15000),
				new Key16(15200),
				new Key16(15400),
				new Key16(15500),
				new Key16(15700),
				new Key16(16000),
				new Key16(16400),
				new Key16(16700),
				new Key16(16800),
				new Key16(16500)
			});
			// A new CustomMetaDataItem wraps the same list object and is stored under the same
			// key. The item fetched above is not itself passed back.
			shapeData.MetaData.SetCustomMetaData("MeasurementSequence", new CustomMetaDataItem
			{
				Value = list
			});
			// Looks for an existing size with the template's GUID. Guid.Parse runs inside the
			// lambda once for each size examined. FirstOrDefault stops at the first match and
			// returns null when nothing matches, including when ShapeSizes is empty.
			IShapeSizeData shapeSizeData = shapeData.ShapeSizes.FirstOrDefault((IShapeSizeData size) => size.Id == Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"));
			if (shapeSizeData == null)
			{
				// A size is created only when none matches; it is named "M", marked as base and
				// given the GUID. A size that already exists keeps its own name and IsBase value.
				shapeSizeData = shapeData.CreateShapeSize("M");
				shapeSizeData.IsBase = true;
				shapeSizeData.Id = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
			}
			// All three single shapes are created on this one size. Each shape's line and mark
			// tables are read from that shape's own TableShapeLine and TableShapeMark properties.
			// That is why the same line keys 30100 to 30400 can be reused in every shape.
			ISingleShapeData singleShapeData = shapeData.CreateNewSingleShape(shapeSizeData);
			// CreateBaseShapeElement runs before BaseShapeElement is read a few lines further
			// down. All three shapes keep that order.
			singleShapeData.CreateBaseShapeElement();
			// Dimensions differ per shape: 150 by 187 here, 150 by 190 for piece 52 and 108 by 192
			// for the sleeve.
			singleShapeData.SetDimension(150, 187);
			singleShapeData.ShapeInputType = ShapeInputType.Grading;
			// The shape is tied to fabric piece 51, and its lines quote only 13xx grading points,
			// the points declared for that piece. The second and third shapes do the same with
			// pieces 52 and 53 and their own ranges.
			singleShapeData.FabricPieceKey = Key16.Parse("51");
			IShapeElementData baseShapeElement = singleShapeData.BaseShapeElement;
			// The element lists first the lines that leave LineLocationForMainLine unset (30100,
			// 30300), then the RightHalf lines (30200, 30400). The sleeve shape keeps the same
			// split, so a new line key belongs in the group that matches its location.
			baseShapeElement.GeometryMirrorType = MirrorKind.NotMirrored;
			baseShapeElement.AddShapeLineKey(new Key16(30100));
			baseShapeElement.AddShapeLineKey(new Key16(30300));
			baseShapeElement.AddShapeLineKey(new Key16(30200));
			baseShapeElement.AddShapeLineKey(new Key16(30400));
			ITableRefShapeLine tableShapeLine = singleShapeData.TableShapeLine;
			ITableItemRefShapeLine tableItemRefShapeLine = tableShapeLine.CreateItem();
			tableItemRefShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			// On these plain lines the stepping equals the size, and the stitch counts match the
			// centimetre sizes at 3 stitches per cm: 72 / 24.0 = 3 here and 15 / 5.0 = 3 on the
			// vertical lines. Changing one unit without the other makes the pair disagree.
			tableItemRefShapeLine.LineSteppingXInStitches = 72;
			tableItemRefShapeLine.LineSteppingYInStitches = 0;
			tableItemRefShapeLine.LineSizeXInStitches = 72;
			tableItemRefShapeLine.LineSizeYInStitches = 0;
			tableItemRefShapeLine.LineSizeXInCm = 24.0;
			tableItemRefShapeLine.LineSizeYInCm = 0.0;
			tableItemRefShapeLine.SteppingFactorHandKnitting = 0;
			tableItemRefShapeLine.IsDynamicLineFunction = true;
			tableItemRefShapeLine.GradingPointKey = Key16.Parse("1301");
			tableItemRefShapeLine.Key = Key16.Parse("30100");
			tableShapeLine.AddOrSet(tableItemRefShapeLine);
			tableItemRefShapeLine = tableShapeLine.CreateItem();
			tableItemRefShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			tableItemRefShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
			tableItemRefShapeLine.LineSteppingXInStitches = 72;
			tableItemRefShapeLine.LineSteppingYInStitches = 0;
			tableItemRefShapeLine.LineSizeXInStitches = 72;
			tableItemRefShapeLine.LineSizeYInStitches = 0;
			tableItemRefShapeLine.LineSizeXInCm = 24.0;
			tableItemRefShapeLine.LineSizeYInCm = 0.0;
			tableItemRefShapeLine.SteppingFactorHandKnitting = 0;
			tableItemRefShapeLine.IsDynamicLineFunction = true;
			tableItemRefShapeLine.GradingPointKey = Key16.Parse("1302");
			tableItemRefShapeLine.Key = Key16.Parse("30200");
			// On the two front shapes only the RightHalf lines get a color, and both get the same
			// string.
			tableItemRefShapeLine.ItemColor = new DataColor("#ffffffa4");
			tableShapeLine.AddOrSet(tableItemRefShapeLine);
			tableItemRefShapeLine = tableShapeLine.CreateItem();
			tableItemRefShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			tableItemRefShapeLine.LineSteppingXInStitches = 0;
			tableItemRefShapeLine.LineSteppingYInStitches = 15;
			tableItemRefShapeLine.LineSizeXInStitches = 0;
			tableItemRefShapeLine.LineSizeYInStitches = 15;
			tableItemRefShapeLine.LineSizeXInCm = 0.0;
			tableItemRefShapeLine.LineSizeYInCm = 5.0;
			tableItemRefShapeLine.SteppingFactorHandKnitting = 0;
			tableItemRefShapeLine.IsDynamicLineFunction = true;
			tableItemRefShapeLine.GradingPointKey = Key16.Parse("1303");
			tableItemRefShapeLine.IsStartForMainLine = true;
			tableItemRefShapeLine.Key = Key16.Parse("30300");
			tableShapeLine.AddOrSet(tableItemRefShapeLine);
			tableItemRefShapeLine = tableShapeLine.CreateItem();
			tableItemRefShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			tableItemRefShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
			tableItemRefShapeLine.LineSteppingXInStitches = 0;
			tableItemRefShapeLine.LineSteppingYInStitches = 15;
			tableItemRefShapeLine.LineSizeXInStitches = 0;
			tableItemRefShapeLine.LineSizeYInStitches = 15;
			tableItemRefShapeLine.LineSizeXInCm = 0.0;
			tableItemRefShapeLine.LineSizeYInCm = 5.0;
			tableItemRefShapeLine.SteppingFactorHandKnitting = 0;
			tableItemRefShapeLine.IsDynamicLineFunction = true;
			tableItemRefShapeLine.GradingPointKey = Key16.Parse("1304");
			tableItemRefShapeLine.IsStartForMainLine = true;
			tableItemRefShapeLine.Key = Key16.Parse("30400");
			tableItemRefShapeLine.ItemColor = new DataColor("#ffffffa4");
			tableShapeLine.AddOrSet(tableItemRefShapeLine);
			// Each shape's mark table gets a mark with key 1, placed on that piece's origin
			// grading point (65484 here). It has KnittingElement content and the same
			// BodyMeasurementOrCalculated origin kind as the origin row.
			ITableRefShapeMark tableShapeMark = singleShapeData.TableShapeMark;
			ITableItemRefShapeMark tableItemRefShapeMark = tableShapeMark.CreateItem();
			tableItemRefShapeMark.GradingPointKey = Key16.Parse("65484");
			tableItemRefShapeMark.MarkContentKind = MarkContentKind.KnittingElement;
			tableItemRefShapeMark.OriginPointAllSizes = OriginKind.BodyMeasurementOrCalculated;
			tableItemRefShapeMark.Key = Key16.Parse("1");
			tableShapeMark.AddOrSet(tableItemRefShapeMark);
			// The second shape repeats the first, line for line, for piece 52. It has the same
			// line keys and values, grading points moved to the 23xx range, and its mark on origin
			// 65483; its dimension is 150 by 190.
			ISingleShapeData singleShapeData2 = shapeData.CreateNewSingleShape(shapeSizeData);
			singleShapeData2.CreateBaseShapeElement();
			singleShapeData2.SetDimension(150, 190);
			singleShapeData2.ShapeInputType = ShapeInputType.Grading;
			singleShapeData2.FabricPieceKey = Key16.Parse("52");
			IShapeElementData baseShapeElement2 = singleShapeData2.BaseShapeElement;
			baseShapeElement2.GeometryMirrorType = MirrorKind.NotMirrored;
			baseShapeElement2.AddShapeLineKey(new Key16(30100));
			baseShapeElement2.AddShapeLineKey(new Key16(30300));
			baseShapeElement2.AddShapeLineKey(new Key16(30200));
			baseShapeElement2.AddShapeLineKey(new Key16(30400));
			ITableRefShapeLine tableShapeLine2 = singleShapeData2.TableShapeLine;
			tableItemRefShapeLine = tableShapeLine2.CreateItem();
			tableItemRefShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			tableItemRefShapeLine.LineSteppingXInStitches = 72;
			tableItemRefShapeLine.LineSteppingYInStitches = 0;
			tableItemRefShapeLine.LineSizeXInStitches = 72;
			tableItemRefShapeLine.LineSizeYInStitches = 0;
			tableItemRefShapeLine.LineSizeXInCm = 24.0;
			tableItemRefShapeLine.LineSizeYInCm = 0.0;
			tableItemRefShapeLine.SteppingFactorHandKnitting = 0;
			tableItemRefShapeLine.IsDynamicLineFunction = true;
			tableItemRefShapeLine.GradingPointKey = Key16.Parse("2301");
			tableItemRefShapeLine.Key = Key16.Parse("30100");
			tableShapeLine2.AddOrSet(tableItemRefShapeLine);
			tableItemRefShapeLine = tableShapeLine2.CreateItem();
			tableItemRefShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			tableItemRefShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
			tableItemRefShapeLine.LineSteppingXInStitches = 72;
			tableItemRefShapeLine.LineSteppingYInStitches = 0;
			tableItemRefShapeLine.LineSizeXInStitches = 72;
			tableItemRefShapeLine.LineSizeYInStitches = 0;
			tableItemRefShapeLine.LineSizeXInCm = 24.0;
			tableItemRefShapeLine.LineSizeYInCm = 0.0;
			tableItemRefShapeLine.SteppingFactorHandKnitting = 0;
			tableItemRefShapeLine.IsDynamicLineFunction = true;
			tableItemRefShapeLine.GradingPointKey = Key16.Parse("2302");
			tableItemRefShapeLine.Key = Key16.Parse("30200");
			tableItemRefShapeLine.ItemColor = new DataColor("#ffffffa4");
			tableShapeLine2.AddOrSet(tableItemRefShapeLine);
			tableItemRefShapeLine = tableShapeLine2.CreateItem();
			tableItemRefShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			tableItemRefShapeLine.LineSteppingXInStitches = 0;
			tableItemRefShapeLine.LineSteppingYInStitches = 15;
			tableItemRefShapeLine.LineSizeXInStitches = 0;
			tableItemRefShapeLine.LineSizeYInStitches = 15;
			tableItemRefShapeLine.LineSizeXInCm = 0.0;
			tableItemRefShapeLine.LineSizeYInCm = 5.0;
			tableItemRefShapeLine.SteppingFactorHandKnitting = 0;
			tableItemRefShapeLine.IsDynamicLineFunction = true;
			tableItemRefShapeLine.GradingPointKey = Key16.Parse("2303");
			tableItemRefShapeLine.IsStartForMainLine = true;
			tableItemRefShapeLine.Key = Key16.Parse("30300");
			tableShapeLine2.AddOrSet(tableItemRefShapeLine);
			tableItemRefShapeLine = tableShapeLine2.CreateItem();
			tableItemRefShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			tableItemRefShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
			tableItemRefShapeLine.LineSteppingXInStitches = 0;
			tableItemRefShapeLine.LineSteppingYInStitches = 15;
			tableItemRefShapeLine.LineSizeXInStitches = 0;
			tableItemRefShapeLine.LineSizeYInStitches = 15;
			tableItemRefShapeLine.LineSizeXInCm = 0.0;
			tableItemRefShapeLine.LineSizeYInCm = 5.0;
			tableItemRefShapeLine.SteppingFactorHandKnitting = 0;
			tableItemRefShapeLine.IsDynamicLineFunction = true;
			tableItemRefShapeLine.GradingPointKey = Key16.Parse("2304");
			tableItemRefShapeLine.IsStartForMainLine = true;
			tableItemRefShapeLine.Key = Key16.Parse("30400");
			tableItemRefShapeLine.ItemColor = new DataColor("#ffffffa4");
			tableShapeLine2.AddOrSet(tableItemRefShapeLine);
			ITableRefShapeMark tableShapeMark2 = singleShapeData2.TableShapeMark;
			tableItemRefShapeMark = tableShapeMark2.CreateItem();
			tableItemRefShapeMark.GradingPointKey = Key16.Parse("65483");
			tableItemRefShapeMark.MarkContentKind = MarkContentKind.KnittingElement;
			tableItemRefShapeMark.OriginPointAllSizes = OriginKind.BodyMeasurementOrCalculated;
			tableItemRefShapeMark.Key = Key16.Parse("1");
			tableShapeMark2.AddOrSet(tableItemRefShapeMark);
			// The sleeve shape for piece 53 has fourteen lines. The two horizontal and two
			// vertical lines of the front shapes come back, narrower at 38 stitches. On each side
			// they are joined by a widening line, a short vertical line, a narrowing line, a
			// bind-off line and a final horizontal line.
			ISingleShapeData singleShapeData3 = shapeData.CreateNewSingleShape(shapeSizeData);
			singleShapeData3.CreateBaseShapeElement();
			singleShapeData3.SetDimension(108, 192);
			singleShapeData3.ShapeInputType = ShapeInputType.Grading;
			singleShapeData3.FabricPieceKey = Key16.Parse("53");
			IShapeElementData baseShapeElement3 = singleShapeData3.BaseShapeElement;
			baseShapeElement3.GeometryMirrorType = MirrorKind.NotMirrored;
			// Each entry in the left group has a partner in the RightHalf group, in the same
			// sequence: 32300 with 32400, 34100 with 34200, and so on. Every such pair carries
			// identical sizes and function settings.
			baseShapeElement3.AddShapeLineKey(new Key16(30100));
			baseShapeElement3.AddShapeLineKey(new Key16(30300));
			baseShapeElement3.AddShapeLineKey(new Key16(32300));
			baseShapeElement3.AddShapeLineKey(new Key16(32100));
			baseShapeElement3.AddShapeLineKey(new Key16(34100));
			baseShapeElement3.AddShapeLineKey(new Key16(34101));
			baseShapeElement3.AddShapeLineKey(new Key16(36100));
			baseShapeElement3.AddShapeLineKey(new Key16(30200));
			baseShapeElement3.AddShapeLineKey(new Key16(30400));
			baseShapeElement3.AddShapeLineKey(new Key16(32400));
			baseShapeElement3.AddShapeLineKey(new Key16(32200));
			baseShapeElement3.AddShapeLineKey(new Key16(34200));
			baseShapeElement3.AddShapeLineKey(new Key16(34201));
			baseShapeElement3.AddShapeLineKey(new Key16(36200));
			ITableRefShapeLine tableShapeLine3 = singleShapeData3.TableShapeLine;
			tableItemRefShapeLine = tableShapeLine3.CreateItem();
			tableItemRefShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			// 38 stitches over 12.5 cm is about 3.04 per cm, close to the 3 per cm of the front
			// shapes but not exact.
			tableItemRefShapeLine.LineSteppingXInStitches = 38;
			tableItemRefShapeLine.LineSteppingYInStitches = 0;
			tableItemRefShapeLine.LineSizeXInStitches = 38;
			tableItemRefShapeLine.LineSizeYInStitches = 0;
			tableItemRefShapeLine.LineSizeXInCm = 12.5;
			tableItemRefShapeLine.LineSizeYInCm = 0.0;
			tableItemRefShapeLine.SteppingFactorHandKnitting = 0;
			tableItemRefShapeLine.IsDynamicLineFunction = true;
			tableItemRefShapeLine.GradingPointKey = Key16.Parse("3301");
			tableItemRefShapeLine.Key = Key16.Parse("30100");
			tableShapeLine3.AddOrSet(tableItemRefShapeLine);
			tableItemRefShapeLine = tableShapeLine3.CreateItem();
			tableItemRefShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			tableItemRefShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
			tableItemRefShapeLine.LineSteppingXInStitches = 38;
			tableItemRefShapeLine.LineSteppingYInStitches = 0;
			tableItemRefShapeLine.LineSizeXInStitches = 38;
			tableItemRefShapeLine.LineSizeYInStitches = 0;
			tableItemRefShapeLine.LineSizeXInCm = 12.5;
			tableItemRefShapeLine.LineSizeYInCm = 0.0;
			tableItemRefShapeLine.SteppingFactorHandKnitting = 0;
			tableItemRefShapeLine.IsDynamicLineFunction = true;
			tableItemRefShapeLine.GradingPointKey = Key16.Parse("3302");
			tableItemRefShapeLine.Key = Key16.Parse("30200");
			tableItemRefShapeLine.ItemColor = new DataColor("#ffffffa4");
			tableShapeLine3.AddOrSet(tableItemRefShapeLine);
			tableItemRefShapeLine = tableShapeLine3.CreateItem();
			tableItemRefShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			tableItemRefShapeLine.LineSteppingXInStitches = 0;
			tableItemRefShapeLine.LineSteppingYInStitches = 15;
			tableItemRefShapeLine.LineSizeXInStitches = 0;
			tableItemRefShapeLine.LineSizeYInStitches = 15;
			tableItemRefShapeLine.LineSizeXInCm = 0.0;
			tableItemRefShapeLine.LineSizeYInCm = 5.0;
			tableItemRefShapeLine.SteppingFactorHandKnitting = 0;
			tableItemRefShapeLine.IsDynamicLineFunction = true;
			tableItemRefShapeLine.GradingPointKey = Key16.Parse("3303");
			tableItemRefShapeLine.IsStartForMainLine = true;
			tableItemRefShapeLine.Key = Key16.Parse("30300");
			// On the sleeve, this vertical line has its own color, while 30300 on the front shapes
			// has none.
			tableItemRefShapeLine.ItemColor = new DataColor("#ffe9ae5f");
			tableShapeLine3.AddOrSet(tableItemRefShapeLine);
			tableItemRefShapeLine = tableShapeLine3.CreateItem();
			tableItemRefShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			tableItemRefShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
			tableItemRefShapeLine.LineSteppingXInStitches = 0;
			tableItemRefShapeLine.LineSteppingYInStitches = 15;
			tableItemRefShapeLine.LineSizeXInStitches = 0;
			tableItemRefShapeLine.LineSizeYInStitches = 15;
			tableItemRefShapeLine.LineSizeXInCm = 0.0;
			tableItemRefShapeLine.LineSizeYInCm = 5.0;
			tableItemRefShapeLine.SteppingFactorHandKnitting = 0;
			tableItemRefShapeLine.IsDynamicLineFunction = true;
			tableItemRefShapeLine.GradingPointKey = Key16.Parse("3304");
			tableItemRefShapeLine.IsStartForMainLine = true;
			tableItemRefShapeLine.Key = Key16.Parse("30400");
			tableItemRefShapeLine.ItemColor = new DataColor("#ffffffa4");
			tableShapeLine3.AddOrSet(tableItemRefShapeLine);
			tableItemRefShapeLine = tableShapeLine3.CreateItem();
			// A widening line. Its stepping is zero and SteppingFactor is set to 0, unlike the
			// plain lines whose stepping equals their size. Its size of 16 by 124 stitches against
			// 5.35 by 41.33 cm again stays near 3 stitches per cm (124 / 41.33 ≈ 3.0).
			tableItemRefShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularOutsideForm;
			tableItemRefShapeLine.LineSteppingXInStitches = 0;
			tableItemRefShapeLine.LineSteppingYInStitches = 0;
			tableItemRefShapeLine.SteppingFactor = 0;
			tableItemRefShapeLine.LineSizeXInStitches = 16;
			tableItemRefShapeLine.LineSizeYInStitches = 124;
			tableItemRefShapeLine.LineSizeXInCm = 5.35;
			tableItemRefShapeLine.LineSizeYInCm = 41.33;
			tableItemRefShapeLine.SteppingFactorHandKnitting = 0;
			tableItemRefShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
			tableItemRefShapeLine.IsDynamicLineFunction = true;
			tableItemRefShapeLine.GradingPointKey = Key16.Parse("3323");
			tableItemRefShapeLine.Key = Key16.Parse("32300");
			tableItemRefShapeLine.ItemColor = new DataColor("#ff4040e0");
			tableShapeLine3.AddOrSet(tableItemRefShapeLine);
			tableItemRefShapeLine = tableShapeLine3.CreateItem();
			tableItemRefShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			tableItemRefShapeLine.LineSteppingXInStitches = 0;
			tableItemRefShapeLine.LineSteppingYInStitches = 10;
			tableItemRefShapeLine.LineSizeXInStitches = 0;
			tableItemRefShapeLine.LineSizeYInStitches = 10;
			tableItemRefShapeLine.LineSizeXInCm = 0.0;
			tableItemRefShapeLine.LineSizeYInCm = 3.2;
			tableItemRefShapeLine.SteppingFactorHandKnitting = 0;
			tableItemRefShapeLine.IsDynamicLineFunction = true;
			// A short vertical line on 3321, the point that fabric piece 53 names as its vertical
			// reference: 10 stitches for 3.2 cm.
			tableItemRefShapeLine.GradingPointKey = Key16.Parse("3321");
			tableItemRefShapeLine.Key = Key16.Parse("32100");
			tableItemRefShapeLine.ItemColor = new DataColor("#ff80ff00");
			tableShapeLine3.AddOrSet(tableItemRefShapeLine);
			tableItemRefShapeLine = tableShapeLine3.CreateItem();
			tableItemRefShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularOutsideForm;
			tableItemRefShapeLine.LineSteppingXInStitches = 0;
			tableItemRefShapeLine.LineSteppingYInStitches = 0;
			tableItemRefShapeLine.SteppingFactor = 0;
			// The narrowing runs back inward, hence the negative X size of -39 stitches against
			// -13.1 cm. Y rises 43 stitches over 14.49 cm.
			tableItemRefShapeLine.LineSizeXInStitches = -39;
			tableItemRefShapeLine.LineSizeYInStitches = 43;
			tableItemRefShapeLine.LineSizeXInCm = -13.1;
			tableItemRefShapeLine.LineSizeYInCm = 14.49;
			tableItemRefShapeLine.SteppingFactorHandKnitting = 0;
			tableItemRefShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
			tableItemRefShapeLine.IsDynamicLineFunction = true;
			tableItemRefShapeLine.GradingPointKey = Key16.Parse("3341");
			tableItemRefShapeLine.CurveParameterForMainLine.StepWidthNarrowing = 2;
			tableItemRefShapeLine.CurveParameterForMainLine.IsCurveBindOffAllowed = true;
			tableItemRefShapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 4;
			tableItemRefShapeLine.CurveParameterForMainLine.IsFixedBindOffWidthInStitches = true;
			tableItemRefShapeLine.Key = Key16.Parse("34100");
			tableItemRefShapeLine.ItemColor = new DataColor("#ff80c0c0");
			tableShapeLine3.AddOrSet(tableItemRefShapeLine);
			tableItemRefShapeLine = tableShapeLine3.CreateItem();
			// A bind-off sub line following the narrowing. It sets no grading point and no curve
			// type, and names stitch density key 1. IsInsertedByBindOffForSubLine and
			// IsSteppingFactorFixedForSubLine are set only on 34101 and its mirror 34201.
			tableItemRefShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
			tableItemRefShapeLine.IsDynamicLineFunction = true;
			tableItemRefShapeLine.LineSteppingXInStitches = 0;
			tableItemRefShapeLine.LineSteppingYInStitches = 0;
			tableItemRefShapeLine.LineSizeXInStitches = 0;
			tableItemRefShapeLine.LineSizeYInStitches = 0;
			// Its only nonzero size is -1.5 cm in X; every stitch field is left at 0.
			tableItemRefShapeLine.LineSizeXInCm = -1.5;
			tableItemRefShapeLine.LineSizeYInCm = 0.0;
			tableItemRefShapeLine.StitchDensityKey = Key16.Parse("1");
			tableItemRefShapeLine.IsInsertedByBindOffForSubLine = true;
			tableItemRefShapeLine.IsSteppingFactorFixedForSubLine = true;
			tableItemRefShapeLine.Key = Key16.Parse("34101");
			tableItemRefShapeLine.ItemColor = new DataColor("#ffa4ffa4");
			tableShapeLine3.AddOrSet(tableItemRefShapeLine);
			tableItemRefShapeLine = tableShapeLine3.CreateItem();
			tableItemRefShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			// The final horizontal line, at 3361: -14 stitches for -4.75 cm, set to
			// WithoutFunction. This line and its mirror 36200 are the only lines in the method
			// that never set IsDynamicLineFunction.
			tableItemRefShapeLine.LineSteppingXInStitches = -14;
			tableItemRefShapeLine.LineSteppingYInStitches = 0;
			tableItemRefShapeLine.LineSizeXInStitches = -14;
			tableItemRefShapeLine.LineSizeYInStitches = 0;
			tableItemRefShapeLine.LineSizeXInCm = -4.75;
			tableItemRefShapeLine.LineSizeYInCm = 0.0;
			tableItemRefShapeLine.SteppingFactorHandKnitting = 0;
			tableItemRefShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
			tableItemRefShapeLine.GradingPointKey = Key16.Parse("3361");
			tableItemRefShapeLine.AddShapeMarkKey(new Key16(10001));
			tableItemRefShapeLine.Key = Key16.Parse("36100");
			tableItemRefShapeLine.ItemColor = new DataColor("#ff7a7a3c");
			tableShapeLine3.AddOrSet(tableItemRefShapeLine);
			tableItemRefShapeLine = tableShapeLine3.CreateItem();
			// The right-half mirror of 32300, with the same sizes and function; only the location
			// and the color differ.
			tableItemRefShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularOutsideForm;
			tableItemRefShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
			tableItemRefShapeLine.LineSteppingXInStitches = 0;
			tableItemRefShapeLine.LineSteppingYInStitches = 0;
			tableItemRefShapeLine.SteppingFactor = 0;
			tableItemRefShapeLine.LineSizeXInStitches = 16;
			tableItemRefShapeLine.LineSizeYInStitches = 124;
			tableItemRefShapeLine.LineSizeXInCm = 5.35;
			tableItemRefShapeLine.LineSizeYInCm = 41.33;
			tableItemRefShapeLine.SteppingFactorHandKnitting = 0;
			tableItemRefShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
			tableItemRefShapeLine.IsDynamicLineFunction = true;
			tableItemRefShapeLine.GradingPointKey = Key16.Parse("3324");
			tableItemRefShapeLine.Key = Key16.Parse("32400");
			tableItemRefShapeLine.ItemColor = new DataColor("#ff408080");
			tableShapeLine3.AddOrSet(tableItemRefShapeLine);
			tableItemRefShapeLine = tableShapeLine3.CreateItem();
			tableItemRefShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			tableItemRefShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
			tableItemRefShapeLine.LineSteppingXInStitches = 0;
			tableItemRefShapeLine.LineSteppingYInStitches = 10;
			tableItemRefShapeLine.LineSizeXInStitches = 0;
			tableItemRefShapeLine.LineSizeYInStitches = 10;
			tableItemRefShapeLine.LineSizeXInCm = 0.0;
			tableItemRefShapeLine.LineSizeYInCm = 3.2;
			tableItemRefShapeLine.SteppingFactorHandKnitting = 0;
			tableItemRefShapeLine.IsDynamicLineFunction = true;
			tableItemRefShapeLine.GradingPointKey = Key16.Parse("3322");
			tableItemRefShapeLine.Key = Key16.Parse("32200");
			tableItemRefShapeLine.ItemColor = new DataColor("#ffa0a0e0");
			tableShapeLine3.AddOrSet(tableItemRefShapeLine);
			tableItemRefShapeLine = tableShapeLine3.CreateItem();
			tableItemRefShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularOutsideForm;
			tableItemRefShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
			tableItemRefShapeLine.LineSteppingXInStitches = 0;
			tableItemRefShapeLine.LineSteppingYInStitches = 0;
			tableItemRefShapeLine.SteppingFactor = 0;
			tableItemRefShapeLine.LineSizeXInStitches = -39;
			tableItemRefShapeLine.LineSizeYInStitches = 43;
			tableItemRefShapeLine.LineSizeXInCm = -13.1;
			tableItemRefShapeLine.LineSizeYInCm = 14.49;
			tableItemRefShapeLine.SteppingFactorHandKnitting = 0;
			tableItemRefShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
			tableItemRefShapeLine.IsDynamicLineFunction = true;
			tableItemRefShapeLine.GradingPointKey = Key16.Parse("3342");
			tableItemRefShapeLine.CurveParameterForMainLine.StepWidthNarrowing = 2;
			tableItemRefShapeLine.CurveParameterForMainLine.IsCurveBindOffAllowed = true;
			tableItemRefShapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 4;
			tableItemRefShapeLine.CurveParameterForMainLine.IsFixedBindOffWidthInStitches = true;
			tableItemRefShapeLine.Key = Key16.Parse("34200");
			tableItemRefShapeLine.ItemColor = new DataColor("#ffff40c0");
			tableShapeLine3.AddOrSet(tableItemRefShapeLine);
			tableItemRefShapeLine = tableShapeLine3.CreateItem();
			// The mirror of 34101 on the right half. This bind-off row sets
			// LineLocationForMainLine, while 34101 leaves it unset.
			tableItemRefShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
			tableItemRefShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
			tableItemRefShapeLine.IsDynamicLineFunction = true;
			tableItemRefShapeLine.LineSteppingXInStitches = 0;
			tableItemRefShapeLine.LineSteppingYInStitches = 0;
			tableItemRefShapeLine.LineSizeXInStitches = 0;
			tableItemRefShapeLine.LineSizeYInStitches = 0;
			tableItemRefShapeLine.LineSizeXInCm = -1.5;
			tableItemRefShapeLine.LineSizeYInCm = 0.0;
			tableItemRefShapeLine.StitchDensityKey = Key16.Parse("1");
			tableItemRefShapeLine.IsInsertedByBindOffForSubLine = true;
			tableItemRefShapeLine.IsSteppingFactorFixedForSubLine = true;
			tableItemRefShapeLine.Key = Key16.Parse("34201");
			tableItemRefShapeLine.ItemColor = new DataColor("#ffc0c0ff");
			tableShapeLine3.AddOrSet(tableItemRefShapeLine);
			tableItemRefShapeLine = tableShapeLine3.CreateItem();
			tableItemRefShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			tableItemRefShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
			tableItemRefShapeLine.LineSteppingXInStitches = -14;
			tableItemRefShapeLine.LineSteppingYInStitches = 0;
			tableItemRefShapeLine.LineSizeXInStitches = -14;
			tableItemRefShapeLine.LineSizeYInStitches = 0;
			tableItemRefShapeLine.LineSizeXInCm = -4.75;
			tableItemRefShapeLine.LineSizeYInCm = 0.0;
			tableItemRefShapeLine.SteppingFactorHandKnitting = 0;
			tableItemRefShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
			tableItemRefShapeLine.GradingPointKey = Key16.Parse("3362");
			tableItemRefShapeLine.Key = Key16.Parse("36200");
			tableItemRefShapeLine.ItemColor = new DataColor("#ffaadf09");
			tableShapeLine3.AddOrSet(tableItemRefShapeLine);
			ITableRefShapeMark tableShapeMark3 = singleShapeData3.TableShapeMark;
			// Mark key 1 on origin 65482, matching the origin marks of the two front shapes.
			tableItemRefShapeMark = tableShapeMark3.CreateItem();
			tableItemRefShapeMark.GradingPointKey = Key16.Parse("65482");
			tableItemRefShapeMark.MarkContentKind = MarkContentKind.KnittingElement;
			tableItemRefShapeMark.OriginPointAllSizes = OriginKind.BodyMeasurementOrCalculated;
			tableItemRefShapeMark.Key = Key16.Parse("1");
			tableShapeMark3.AddOrSet(tableItemRefShapeMark);
			tableItemRefShapeMark = tableShapeMark3.CreateItem();
			tableItemRefShapeMark.ShapeMarkKind = ShapeMarkKind.LineDependend;
			tableItemRefShapeMark.PositionAtShapeLine = ShapeMarkLinePos.AtEndPosition;
			tableItemRefShapeMark.KnittingElement = UnionKeKeyOrId.Parse("33ca440a-b14d-4e6c-bfa8-f76d693e2642;;NotMirrored");
			// The offset is given twice, as 0.3 in unit and as 1 stitch, both along X with 0 in Y.
			tableItemRefShapeMark.OffsetInUnitAtShapeLine = new Position<double>(0.3, 0.0);
			tableItemRefShapeMark.GradingPointKey = Key16.Parse("0");
			tableItemRefShapeMark.OffsetInStitchesAtShapeLine = new Position<int>(1, 0);
			tableItemRefShapeMark.Key = Key16.Parse("10001");
			tableItemRefShapeMark.Alignment = ShapeSideAnchor.RightTop;
			tableShapeMark3.AddOrSet(tableItemRefShapeMark);
		}
	}
}
