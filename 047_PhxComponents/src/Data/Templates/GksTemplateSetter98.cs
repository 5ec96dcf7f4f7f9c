/*
 * Fills a shape collection with a fixed template for two pieces whose fabric piece keys are 51 and
 * 52, all bound to one shape size identifier. SetTemplateData first selects that size on the
 * grading data. It then writes twelve dimensioning entries, six per piece, and sixteen grading
 * points that mirror each other in pairs across the vertical axis. Next it finds or creates the
 * shape size and, for each piece, either builds a new single shape or extends the one already
 * present. Each piece gets eight shape lines whose grading point keys match the points written
 * earlier. Keys for piece 51 start with 13 and those for piece 52 with 23, so both halves share
 * one layout.
 */
#nullable disable
using System;
using System.Linq;
using System.Runtime.InteropServices;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Data.Templates
{
    /// <summary>
    /// The Guid attribute from System.Runtime.InteropServices fixes the identifier that Type.GUID
    /// reports for this class, so it does not change between builds; editing the literal changes
    /// that identity.
    /// </summary>
    [
        Guid("354e1283-d72b-4725-a406-380192c1ab52")
    ]
    public sealed class GksTemplateSetter98 : IGksTemplateSetter
    {
        /// <summary>
        /// Writes the whole template into shapeData in one pass and returns nothing. shapeData and
        /// shapeData.Grading are dereferenced without checks, so a null in either throws
        /// NullReferenceException before anything is written. The steps run in a fixed order:
        /// grading selection, dimensioning table, grading point table, shape size lookup, then the
        /// single shapes for piece 51 and piece 52. Both tables name the size identifier before the
        /// size itself is looked up or created near the end.
        /// </summary>
        public void SetTemplateData(Phx.Components.Data.PatternData.Shape.IShapeCollection shapeData)
        {
            // Selects the shape size by a fixed identifier. The same literal appears in every
            // ShapeSizeId below and in the lookup and creation of the size. All copies must change
            // together, or the entries point at a different size than the one that is found or
            // created.
            shapeData.Grading.SelectedShapeSizeId = System.Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            // All twelve dimensioning entries go into this one table. Each entry follows the same
            // sequence: CreateItem, set the plain fields, attach one size-specific record and one
            // or two concrete records, then pass the finished item to AddOrSet.
            Phx.Components.Data.PatternData.Tables.ITableRefDimensioning tableDimensioning = shapeData.Grading.TableDimensioning;
            // The local variable is reused for every entry, so each entry is passed to AddOrSet
            // before the next CreateItem overwrites the variable.
            Phx.Components.Data.PatternData.Tables.ITableItemRefDimensioning dimensioningItem = tableDimensioning.CreateItem();
            // IsHorizontal is set to true only on the first six entries, keys 5051 through 6152.
            // The entries from 7051 on never assign it.
            dimensioningItem.IsHorizontal = true;
            // Entries come in pairs, one for fabric piece 51 and one for 52, and both members of a
            // pair share a measurement or formula key.
            dimensioningItem.FabricPieceKey = Key16.Parse("51");
            // Every dimensioning entry and every grading point in this method carries this same
            // ShapeTypeControlId literal.
            dimensioningItem.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            // The entry key is the measurement key plus the fabric piece key: 5000 + 51 = 5051,
            // and the piece 52 partner gets 5000 + 52 = 5052. The same sum gives 5951/5952,
            // 6151/6152, 7051/7052, 8951/8952 and, with the formula key, 15051/15052.
            dimensioningItem.Key = Key16.Parse("5051");
            // Measurement key 5000 is shared by both entries of this pair; the two differ only in
            // piece, entry key, grading point keys and correction.
            dimensioningItem.MeasurementKey = Key16.Parse("5000");
            // Each entry gets exactly one size-specific record, bound to the same size as
            // SelectedShapeSizeId. No correction is assigned here, so CorrectionInCm and
            // CorrectionInStitches stay as CreateSizeSpecificDimensioningData returned them.
            Phx.Components.Data.PatternData.Tables.ISizeSpecificDimensioningData sizeSpecificData = dimensioningItem.CreateSizeSpecificDimensioningData();
            // new Guid(string) and Guid.Parse both accept this hyphenated form and yield equal
            // values, so mixing the two forms in this file does not change which size is
            // referenced.
            sizeSpecificData.ShapeSizeId = new System.Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            // Creating a record and adding it to the item are separate calls. Both are made for
            // every record in this method.
            dimensioningItem.AddSizeSpecificDimensioningData(sizeSpecificData);
            // A concrete record names a start and an end grading point together with a Factor and
            // an Offset. This entry has two, one for each of the first two mirrored point pairs.
            Phx.Components.Data.PatternData.Tables.IConcreteDimensioningData concreteData1 = dimensioningItem.CreateConcreteDimensioningData();
            // The pairs 1321 to 1322 and, next, 1323 to 1324 are exactly the pairs that the
            // grading point table below declares as mirrors of each other.
            concreteData1.StartGradingPointKey = Key16.Parse("1321");
            concreteData1.EndGradingPointKey = Key16.Parse("1322");
            // Factor is 1 in every concrete record of this file. Offset is 0 here; the later
            // entries use -4, 4 and 6.
            concreteData1.Factor = 1; concreteData1.Offset = 0;
            // The second concrete record is built the same way, so this entry ends up with two
            // records in the order they are added.
            dimensioningItem.AddConcreteDimensioningData(concreteData1);
            Phx.Components.Data.PatternData.Tables.IConcreteDimensioningData concreteData2 = dimensioningItem.CreateConcreteDimensioningData();
            concreteData2.StartGradingPointKey = Key16.Parse("1323");
            concreteData2.EndGradingPointKey = Key16.Parse("1324");
            concreteData2.Factor = 1; concreteData2.Offset = 0;
            dimensioningItem.AddConcreteDimensioningData(concreteData2);
            // The item reaches the table only after all its fields and child records are set. The
            // same create, fill, AddOrSet order holds for every entry, grading point and shape
            // line in the method.
            TableExtensionsForTemplates.AddOrSet(tableDimensioning, dimensioningItem);
            // Piece 52 partner of 5051, with the same measurement key and the matching 23xx
            // grading points.
            dimensioningItem = tableDimensioning.CreateItem();
            dimensioningItem.IsHorizontal = true;
            dimensioningItem.FabricPieceKey = Key16.Parse("52");
            dimensioningItem.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            // Entry key 5052 follows the sum 5000 + 52.
            dimensioningItem.Key = Key16.Parse("5052");
            dimensioningItem.MeasurementKey = Key16.Parse("5000");
            // This size-specific record is the one place where the pair differs in correction
            // values.
            Phx.Components.Data.PatternData.Tables.ISizeSpecificDimensioningData sizeSpecificData1 = dimensioningItem.CreateSizeSpecificDimensioningData();
            sizeSpecificData1.ShapeSizeId = new System.Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            // Only the piece 52 entries of the first three pairs carry a correction, 1.5 cm and 9
            // stitches. Their piece 51 partners set none, so the two pieces differ here even
            // though their grading points are laid out alike.
            sizeSpecificData1.CorrectionInCm = 1.5; sizeSpecificData1.CorrectionInStitches = 9;
            dimensioningItem.AddSizeSpecificDimensioningData(sizeSpecificData1);
            Phx.Components.Data.PatternData.Tables.IConcreteDimensioningData concreteData3 = dimensioningItem.CreateConcreteDimensioningData();
            concreteData3.StartGradingPointKey = Key16.Parse("2321");
            concreteData3.EndGradingPointKey = Key16.Parse("2322");
            concreteData3.Factor = 1; concreteData3.Offset = 0;
            dimensioningItem.AddConcreteDimensioningData(concreteData3);
            Phx.Components.Data.PatternData.Tables.IConcreteDimensioningData concreteData4 = dimensioningItem.CreateConcreteDimensioningData();
            concreteData4.StartGradingPointKey = Key16.Parse("2323");
            concreteData4.EndGradingPointKey = Key16.Parse("2324");
            concreteData4.Factor = 1; concreteData4.Offset = 0;
            dimensioningItem.AddConcreteDimensioningData(concreteData4);
            TableExtensionsForTemplates.AddOrSet(tableDimensioning, dimensioningItem);
            // Pair with measurement key 5900. Its concrete records use the other two mirrored
            // pairs, 1325/1326 and 1327/1328, which the 5000 pair does not touch.
            dimensioningItem = tableDimensioning.CreateItem();
            dimensioningItem.IsHorizontal = true;
            // Fabric piece 51 again: every pair writes the piece 51 entry first and the piece 52
            // entry second.
            dimensioningItem.FabricPieceKey = Key16.Parse("51");
            dimensioningItem.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            dimensioningItem.Key = Key16.Parse("5951");
            dimensioningItem.MeasurementKey = Key16.Parse("5900");
            Phx.Components.Data.PatternData.Tables.ISizeSpecificDimensioningData sizeSpecificData2 = dimensioningItem.CreateSizeSpecificDimensioningData();
            sizeSpecificData2.ShapeSizeId = new System.Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            dimensioningItem.AddSizeSpecificDimensioningData(sizeSpecificData2);
            Phx.Components.Data.PatternData.Tables.IConcreteDimensioningData concreteData5 = dimensioningItem.CreateConcreteDimensioningData();
            concreteData5.StartGradingPointKey = Key16.Parse("1325");
            concreteData5.EndGradingPointKey = Key16.Parse("1326");
            concreteData5.Factor = 1; concreteData5.Offset = 0;
            dimensioningItem.AddConcreteDimensioningData(concreteData5);
            Phx.Components.Data.PatternData.Tables.IConcreteDimensioningData concreteData6 = dimensioningItem.CreateConcreteDimensioningData();
            concreteData6.StartGradingPointKey = Key16.Parse("1327");
            concreteData6.EndGradingPointKey = Key16.Parse("1328");
            concreteData6.Factor = 1; concreteData6.Offset = 0;
            dimensioningItem.AddConcreteDimensioningData(concreteData6);
            TableExtensionsForTemplates.AddOrSet(tableDimensioning, dimensioningItem);
            // Piece 52 partner of 5951, using 2325/2326 and 2327/2328 and the same 1.5 cm and 9
            // stitch correction as 5052.
            dimensioningItem = tableDimensioning.CreateItem();
            dimensioningItem.IsHorizontal = true;
            dimensioningItem.FabricPieceKey = Key16.Parse("52");
            dimensioningItem.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            // 5900 + 52 = 5952.
            dimensioningItem.Key = Key16.Parse("5952");
            dimensioningItem.MeasurementKey = Key16.Parse("5900");
            Phx.Components.Data.PatternData.Tables.ISizeSpecificDimensioningData sizeSpecificData3 = dimensioningItem.CreateSizeSpecificDimensioningData();
            sizeSpecificData3.ShapeSizeId = new System.Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeSpecificData3.CorrectionInCm = 1.5; sizeSpecificData3.CorrectionInStitches = 9;
            dimensioningItem.AddSizeSpecificDimensioningData(sizeSpecificData3);
            Phx.Components.Data.PatternData.Tables.IConcreteDimensioningData concreteData7 = dimensioningItem.CreateConcreteDimensioningData();
            concreteData7.StartGradingPointKey = Key16.Parse("2325");
            concreteData7.EndGradingPointKey = Key16.Parse("2326");
            concreteData7.Factor = 1; concreteData7.Offset = 0;
            dimensioningItem.AddConcreteDimensioningData(concreteData7);
            Phx.Components.Data.PatternData.Tables.IConcreteDimensioningData concreteData8 = dimensioningItem.CreateConcreteDimensioningData();
            concreteData8.StartGradingPointKey = Key16.Parse("2327");
            concreteData8.EndGradingPointKey = Key16.Parse("2328");
            concreteData8.Factor = 1; concreteData8.Offset = 0;
            dimensioningItem.AddConcreteDimensioningData(concreteData8);
            TableExtensionsForTemplates.AddOrSet(tableDimensioning, dimensioningItem);
            // Pair with measurement key 6100. Unlike the earlier pairs, its concrete records refer
            // to grading points 1301 to 1304, or 2301 to 2304 for piece 52, which are not among
            // the sixteen grading points this method writes.
            dimensioningItem = tableDimensioning.CreateItem();
            dimensioningItem.IsHorizontal = true;
            dimensioningItem.FabricPieceKey = Key16.Parse("51");
            dimensioningItem.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            dimensioningItem.Key = Key16.Parse("6151");
            // Both entries of this pair share measurement key 6100; 6100 + 51 = 6151.
            dimensioningItem.MeasurementKey = Key16.Parse("6100");
            Phx.Components.Data.PatternData.Tables.ISizeSpecificDimensioningData sizeSpecificData4 = dimensioningItem.CreateSizeSpecificDimensioningData();
            sizeSpecificData4.ShapeSizeId = new System.Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            dimensioningItem.AddSizeSpecificDimensioningData(sizeSpecificData4);
            Phx.Components.Data.PatternData.Tables.IConcreteDimensioningData concreteData9 = dimensioningItem.CreateConcreteDimensioningData();
            concreteData9.StartGradingPointKey = Key16.Parse("1301");
            concreteData9.EndGradingPointKey = Key16.Parse("1302");
            // The first record of this pair has Offset -4 while the second keeps 0; the piece 52
            // partner repeats the same two offsets.
            concreteData9.Factor = 1; concreteData9.Offset = -4;
            dimensioningItem.AddConcreteDimensioningData(concreteData9);
            Phx.Components.Data.PatternData.Tables.IConcreteDimensioningData concreteData10 = dimensioningItem.CreateConcreteDimensioningData();
            concreteData10.StartGradingPointKey = Key16.Parse("1303");
            concreteData10.EndGradingPointKey = Key16.Parse("1304");
            concreteData10.Factor = 1; concreteData10.Offset = 0;
            dimensioningItem.AddConcreteDimensioningData(concreteData10);
            TableExtensionsForTemplates.AddOrSet(tableDimensioning, dimensioningItem);
            // Piece 52 partner of 6151, with the same -4 and 0 offsets and the 1.5 cm and 9 stitch
            // correction.
            dimensioningItem = tableDimensioning.CreateItem();
            dimensioningItem.IsHorizontal = true;
            dimensioningItem.FabricPieceKey = Key16.Parse("52");
            dimensioningItem.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            // 6100 + 52 = 6152.
            dimensioningItem.Key = Key16.Parse("6152");
            dimensioningItem.MeasurementKey = Key16.Parse("6100");
            Phx.Components.Data.PatternData.Tables.ISizeSpecificDimensioningData sizeSpecificData5 = dimensioningItem.CreateSizeSpecificDimensioningData();
            sizeSpecificData5.ShapeSizeId = new System.Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeSpecificData5.CorrectionInCm = 1.5; sizeSpecificData5.CorrectionInStitches = 9;
            dimensioningItem.AddSizeSpecificDimensioningData(sizeSpecificData5);
            Phx.Components.Data.PatternData.Tables.IConcreteDimensioningData concreteData11 = dimensioningItem.CreateConcreteDimensioningData();
            concreteData11.StartGradingPointKey = Key16.Parse("2301");
            concreteData11.EndGradingPointKey = Key16.Parse("2302");
            concreteData11.Factor = 1; concreteData11.Offset = -4;
            dimensioningItem.AddConcreteDimensioningData(concreteData11);
            Phx.Components.Data.PatternData.Tables.IConcreteDimensioningData concreteData12 = dimensioningItem.CreateConcreteDimensioningData();
            concreteData12.StartGradingPointKey = Key16.Parse("2303");
            concreteData12.EndGradingPointKey = Key16.Parse("2304");
            concreteData12.Factor = 1; concreteData12.Offset = 0;
            dimensioningItem.AddConcreteDimensioningData(concreteData12);
            TableExtensionsForTemplates.AddOrSet(tableDimensioning, dimensioningItem);
            // From here on the entries leave IsHorizontal unassigned and each entry has a single
            // concrete record.
            dimensioningItem = tableDimensioning.CreateItem();
            dimensioningItem.FabricPieceKey = Key16.Parse("51");
            dimensioningItem.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            dimensioningItem.Key = Key16.Parse("7051");
            dimensioningItem.MeasurementKey = Key16.Parse("7000");
            Phx.Components.Data.PatternData.Tables.ISizeSpecificDimensioningData sizeSpecificData6 = dimensioningItem.CreateSizeSpecificDimensioningData();
            sizeSpecificData6.ShapeSizeId = new System.Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            dimensioningItem.AddSizeSpecificDimensioningData(sizeSpecificData6);
            Phx.Components.Data.PatternData.Tables.IConcreteDimensioningData concreteData13 = dimensioningItem.CreateConcreteDimensioningData();
            // One record runs from 1326 to 1328, which are the ends of two different mirrored
            // pairs, with Offset 6.
            concreteData13.StartGradingPointKey = Key16.Parse("1326");
            concreteData13.EndGradingPointKey = Key16.Parse("1328");
            concreteData13.Factor = 1; concreteData13.Offset = 6;
            dimensioningItem.AddConcreteDimensioningData(concreteData13);
            TableExtensionsForTemplates.AddOrSet(tableDimensioning, dimensioningItem);
            // Piece 52 partner: 2326 to 2328, Offset 6, and no correction on its size-specific
            // record.
            dimensioningItem = tableDimensioning.CreateItem();
            dimensioningItem.FabricPieceKey = Key16.Parse("52");
            dimensioningItem.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            dimensioningItem.Key = Key16.Parse("7052");
            // 7000 + 52 = 7052.
            dimensioningItem.MeasurementKey = Key16.Parse("7000");
            Phx.Components.Data.PatternData.Tables.ISizeSpecificDimensioningData sizeSpecificData7 = dimensioningItem.CreateSizeSpecificDimensioningData();
            sizeSpecificData7.ShapeSizeId = new System.Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            dimensioningItem.AddSizeSpecificDimensioningData(sizeSpecificData7);
            Phx.Components.Data.PatternData.Tables.IConcreteDimensioningData concreteData14 = dimensioningItem.CreateConcreteDimensioningData();
            concreteData14.StartGradingPointKey = Key16.Parse("2326");
            concreteData14.EndGradingPointKey = Key16.Parse("2328");
            concreteData14.Factor = 1; concreteData14.Offset = 6;
            dimensioningItem.AddConcreteDimensioningData(concreteData14);
            TableExtensionsForTemplates.AddOrSet(tableDimensioning, dimensioningItem);
            // Pair with measurement key 8900, again one concrete record per entry and no
            // correction.
            dimensioningItem = tableDimensioning.CreateItem();
            dimensioningItem.FabricPieceKey = Key16.Parse("51");
            dimensioningItem.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            dimensioningItem.Key = Key16.Parse("8951");
            // 8900 + 51 = 8951.
            dimensioningItem.MeasurementKey = Key16.Parse("8900");
            Phx.Components.Data.PatternData.Tables.ISizeSpecificDimensioningData sizeSpecificData8 = dimensioningItem.CreateSizeSpecificDimensioningData();
            sizeSpecificData8.ShapeSizeId = new System.Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            dimensioningItem.AddSizeSpecificDimensioningData(sizeSpecificData8);
            Phx.Components.Data.PatternData.Tables.IConcreteDimensioningData concreteData15 = dimensioningItem.CreateConcreteDimensioningData();
            // Start key 1324 is higher than end key 1322, the reverse of the order that the 5000
            // pair uses for the same two points. The record keeps the order as given, with Offset
            // 4.
            concreteData15.StartGradingPointKey = Key16.Parse("1324");
            concreteData15.EndGradingPointKey = Key16.Parse("1322");
            concreteData15.Factor = 1; concreteData15.Offset = 4;
            dimensioningItem.AddConcreteDimensioningData(concreteData15);
            TableExtensionsForTemplates.AddOrSet(tableDimensioning, dimensioningItem);
            // Piece 52 partner: 2324 to 2322, Offset 4.
            dimensioningItem = tableDimensioning.CreateItem();
            dimensioningItem.FabricPieceKey = Key16.Parse("52");
            dimensioningItem.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            dimensioningItem.Key = Key16.Parse("8952");
            dimensioningItem.MeasurementKey = Key16.Parse("8900");
            Phx.Components.Data.PatternData.Tables.ISizeSpecificDimensioningData sizeSpecificData9 = dimensioningItem.CreateSizeSpecificDimensioningData();
            sizeSpecificData9.ShapeSizeId = new System.Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            dimensioningItem.AddSizeSpecificDimensioningData(sizeSpecificData9);
            Phx.Components.Data.PatternData.Tables.IConcreteDimensioningData concreteData16 = dimensioningItem.CreateConcreteDimensioningData();
            concreteData16.StartGradingPointKey = Key16.Parse("2324");
            concreteData16.EndGradingPointKey = Key16.Parse("2322");
            concreteData16.Factor = 1; concreteData16.Offset = 4;
            dimensioningItem.AddConcreteDimensioningData(concreteData16);
            TableExtensionsForTemplates.AddOrSet(tableDimensioning, dimensioningItem);
            // The last pair sets FormulaKey 15000 instead of a MeasurementKey and is the only pair
            // of that kind here. Both of its entries carry a 0.5 cm and 2 stitch correction.
            dimensioningItem = tableDimensioning.CreateItem();
            dimensioningItem.FabricPieceKey = Key16.Parse("51");
            dimensioningItem.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            dimensioningItem.Key = Key16.Parse("15051");
            // 15000 + 51 = 15051, the same key sum the measurement pairs use.
            dimensioningItem.FormulaKey = Key16.Parse("15000");
            Phx.Components.Data.PatternData.Tables.ISizeSpecificDimensioningData sizeSpecificData10 = dimensioningItem.CreateSizeSpecificDimensioningData();
            sizeSpecificData10.ShapeSizeId = new System.Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeSpecificData10.CorrectionInCm = 0.5; sizeSpecificData10.CorrectionInStitches = 2;
            dimensioningItem.AddSizeSpecificDimensioningData(sizeSpecificData10);
            Phx.Components.Data.PatternData.Tables.IConcreteDimensioningData concreteData17 = dimensioningItem.CreateConcreteDimensioningData();
            // One record runs from 1301, a point outside the grading point table, to 1327, with
            // Offset -4.
            concreteData17.StartGradingPointKey = Key16.Parse("1301");
            concreteData17.EndGradingPointKey = Key16.Parse("1327");
            concreteData17.Factor = 1; concreteData17.Offset = -4;
            dimensioningItem.AddConcreteDimensioningData(concreteData17);
            TableExtensionsForTemplates.AddOrSet(tableDimensioning, dimensioningItem);
            // Last dimensioning entry, the piece 52 partner, after which the method moves on to
            // the grading point table.
            dimensioningItem = tableDimensioning.CreateItem();
            dimensioningItem.FabricPieceKey = Key16.Parse("52");
            dimensioningItem.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            dimensioningItem.Key = Key16.Parse("15052");
            // 15000 + 52 = 15052.
            dimensioningItem.FormulaKey = Key16.Parse("15000");
            Phx.Components.Data.PatternData.Tables.ISizeSpecificDimensioningData sizeSpecificData11 = dimensioningItem.CreateSizeSpecificDimensioningData();
            sizeSpecificData11.ShapeSizeId = new System.Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeSpecificData11.CorrectionInCm = 0.5; sizeSpecificData11.CorrectionInStitches = 2;
            dimensioningItem.AddSizeSpecificDimensioningData(sizeSpecificData11);
            Phx.Components.Data.PatternData.Tables.IConcreteDimensioningData concreteData18 = dimensioningItem.CreateConcreteDimensioningData();
            concreteData18.StartGradingPointKey = Key16.Parse("2301");
            // 2301 to 2327 with Offset -4 mirrors the piece 51 record exactly.
            concreteData18.EndGradingPointKey = Key16.Parse("2327");
            concreteData18.Factor = 1; concreteData18.Offset = -4;
            dimensioningItem.AddConcreteDimensioningData(concreteData18);
            TableExtensionsForTemplates.AddOrSet(tableDimensioning, dimensioningItem);
            // Sixteen grading points, eight per piece, come next. Each holds one Mirror dependency
            // on its partner, and every pair is declared from both sides: 1327 mirrors 1328 and
            // 1328 mirrors 1327, and likewise 1325/1326, 1323/1324 and 1321/1322, with the same
            // pairs under 23xx for piece 52.
            Phx.Components.Data.PatternData.Tables.ITableRefGradingPoint tableGradingPoint = shapeData.Grading.TableGradingPoint;
            // Piece 51 points are written in the order 1327, 1325, 1323, 1321, then 1328, 1326,
            // 1324, 1322. That is the same order in which the shape line keys are added later.
            Phx.Components.Data.PatternData.Tables.ITableItemRefGradingPoint gradingPointItem = tableGradingPoint.CreateItem();
            gradingPointItem.FabricPieceKey = Key16.Parse("51");
            // CreateDependency takes the dependency kind. The returned object is filled in and
            // then attached with AddDependency, the same separate create and add calls used for
            // the dimensioning records.
            Phx.Components.Data.PatternData.Tables.IGradingPointDependencyRef mirrorDependency1 = gradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
            // OnVerticalAxis is the orientation of all sixteen dependencies.
            mirrorDependency1.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            // KindMirrorGradingPointMirrored names the partner point; here point 1327 names 1328.
            mirrorDependency1.KindMirrorGradingPointMirrored = Key16.Parse("1328");
            gradingPointItem.AddDependency(mirrorDependency1);
            // ShapeTypeControlId and the point's own Key are set after the dependency is attached.
            // The item reaches AddOrSet only once both are in place.
            gradingPointItem.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            gradingPointItem.Key = Key16.Parse("1327");
            TableExtensionsForTemplates.AddOrSet(tableGradingPoint, gradingPointItem);
            // Point 1325, mirroring 1326.
            gradingPointItem = tableGradingPoint.CreateItem();
            gradingPointItem.FabricPieceKey = Key16.Parse("51");
            Phx.Components.Data.PatternData.Tables.IGradingPointDependencyRef mirrorDependency2 = gradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
            mirrorDependency2.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            mirrorDependency2.KindMirrorGradingPointMirrored = Key16.Parse("1326");
            gradingPointItem.AddDependency(mirrorDependency2);
            gradingPointItem.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            gradingPointItem.Key = Key16.Parse("1325");
            TableExtensionsForTemplates.AddOrSet(tableGradingPoint, gradingPointItem);
            // Point 1323, mirroring 1324.
            gradingPointItem = tableGradingPoint.CreateItem();
            gradingPointItem.FabricPieceKey = Key16.Parse("51");
            Phx.Components.Data.PatternData.Tables.IGradingPointDependencyRef mirrorDependency3 = gradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
            mirrorDependency3.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            mirrorDependency3.KindMirrorGradingPointMirrored = Key16.Parse("1324");
            gradingPointItem.AddDependency(mirrorDependency3);
            gradingPointItem.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            gradingPointItem.Key = Key16.Parse("1323");
            TableExtensionsForTemplates.AddOrSet(tableGradingPoint, gradingPointItem);
            // Point 1321, mirroring 1322; this completes the four odd-numbered points of piece 51.
            gradingPointItem = tableGradingPoint.CreateItem();
            gradingPointItem.FabricPieceKey = Key16.Parse("51");
            Phx.Components.Data.PatternData.Tables.IGradingPointDependencyRef mirrorDependency4 = gradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
            mirrorDependency4.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            mirrorDependency4.KindMirrorGradingPointMirrored = Key16.Parse("1322");
            gradingPointItem.AddDependency(mirrorDependency4);
            gradingPointItem.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            gradingPointItem.Key = Key16.Parse("1321");
            TableExtensionsForTemplates.AddOrSet(tableGradingPoint, gradingPointItem);
            // The even-numbered points start here. 1328 mirrors back to 1327, closing the pair
            // opened with the first point.
            gradingPointItem = tableGradingPoint.CreateItem();
            gradingPointItem.FabricPieceKey = Key16.Parse("51");
            Phx.Components.Data.PatternData.Tables.IGradingPointDependencyRef mirrorDependency5 = gradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
            mirrorDependency5.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            mirrorDependency5.KindMirrorGradingPointMirrored = Key16.Parse("1327");
            gradingPointItem.AddDependency(mirrorDependency5);
            gradingPointItem.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            gradingPointItem.Key = Key16.Parse("1328");
            TableExtensionsForTemplates.AddOrSet(tableGradingPoint, gradingPointItem);
            gradingPointItem = tableGradingPoint.CreateItem();
            gradingPointItem.FabricPieceKey = Key16.Parse("51");
            Phx.Components.Data.PatternData.Tables.IGradingPointDependencyRef mirrorDependency6 = gradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
            mirrorDependency6.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            // 1326 mirrors 1325, closing the second pair.
            mirrorDependency6.KindMirrorGradingPointMirrored = Key16.Parse("1325");
            gradingPointItem.AddDependency(mirrorDependency6);
            gradingPointItem.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            gradingPointItem.Key = Key16.Parse("1326");
            TableExtensionsForTemplates.AddOrSet(tableGradingPoint, gradingPointItem);
            gradingPointItem = tableGradingPoint.CreateItem();
            gradingPointItem.FabricPieceKey = Key16.Parse("51");
            Phx.Components.Data.PatternData.Tables.IGradingPointDependencyRef mirrorDependency7 = gradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
            mirrorDependency7.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            mirrorDependency7.KindMirrorGradingPointMirrored = Key16.Parse("1323");
            gradingPointItem.AddDependency(mirrorDependency7);
            gradingPointItem.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            gradingPointItem.Key = Key16.Parse("1324");
            TableExtensionsForTemplates.AddOrSet(tableGradingPoint, gradingPointItem);
            gradingPointItem = tableGradingPoint.CreateItem();
            gradingPointItem.FabricPieceKey = Key16.Parse("51");
            Phx.Components.Data.PatternData.Tables.IGradingPointDependencyRef mirrorDependency8 = gradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
            mirrorDependency8.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            mirrorDependency8.KindMirrorGradingPointMirrored = Key16.Parse("1321");
            gradingPointItem.AddDependency(mirrorDependency8);
            gradingPointItem.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            gradingPointItem.Key = Key16.Parse("1322");
            TableExtensionsForTemplates.AddOrSet(tableGradingPoint, gradingPointItem);
            // Piece 52 points begin here with the same eight-step pattern, keys moved from 13xx to
            // 23xx.
            gradingPointItem = tableGradingPoint.CreateItem();
            gradingPointItem.FabricPieceKey = Key16.Parse("52");
            Phx.Components.Data.PatternData.Tables.IGradingPointDependencyRef mirrorDependency9 = gradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
            mirrorDependency9.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            // 2327 mirrors 2328, just as 1327 mirrors 1328 on piece 51.
            mirrorDependency9.KindMirrorGradingPointMirrored = Key16.Parse("2328");
            gradingPointItem.AddDependency(mirrorDependency9);
            gradingPointItem.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            gradingPointItem.Key = Key16.Parse("2327");
            TableExtensionsForTemplates.AddOrSet(tableGradingPoint, gradingPointItem);
            gradingPointItem = tableGradingPoint.CreateItem();
            gradingPointItem.FabricPieceKey = Key16.Parse("52");
            Phx.Components.Data.PatternData.Tables.IGradingPointDependencyRef mirrorDependency10 = gradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
            mirrorDependency10.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            mirrorDependency10.KindMirrorGradingPointMirrored = Key16.Parse("2326");
            gradingPointItem.AddDependency(mirrorDependency10);
            gradingPointItem.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            gradingPointItem.Key = Key16.Parse("2325");
            TableExtensionsForTemplates.AddOrSet(tableGradingPoint, gradingPointItem);
            gradingPointItem = tableGradingPoint.CreateItem();
            gradingPointItem.FabricPieceKey = Key16.Parse("52");
            Phx.Components.Data.PatternData.Tables.IGradingPointDependencyRef mirrorDependency11 = gradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
            mirrorDependency11.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            mirrorDependency11.KindMirrorGradingPointMirrored = Key16.Parse("2324");
            gradingPointItem.AddDependency(mirrorDependency11);
            gradingPointItem.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            gradingPointItem.Key = Key16.Parse("2323");
            TableExtensionsForTemplates.AddOrSet(tableGradingPoint, gradingPointItem);
            gradingPointItem = tableGradingPoint.CreateItem();
            gradingPointItem.FabricPieceKey = Key16.Parse("52");
            Phx.Components.Data.PatternData.Tables.IGradingPointDependencyRef mirrorDependency12 = gradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
            mirrorDependency12.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            mirrorDependency12.KindMirrorGradingPointMirrored = Key16.Parse("2322");
            gradingPointItem.AddDependency(mirrorDependency12);
            gradingPointItem.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            gradingPointItem.Key = Key16.Parse("2321");
            TableExtensionsForTemplates.AddOrSet(tableGradingPoint, gradingPointItem);
            gradingPointItem = tableGradingPoint.CreateItem();
            gradingPointItem.FabricPieceKey = Key16.Parse("52");
            Phx.Components.Data.PatternData.Tables.IGradingPointDependencyRef mirrorDependency13 = gradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
            mirrorDependency13.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            mirrorDependency13.KindMirrorGradingPointMirrored = Key16.Parse("2327");
            gradingPointItem.AddDependency(mirrorDependency13);
            gradingPointItem.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            // 2328 mirrors back to 2327.
            gradingPointItem.Key = Key16.Parse("2328");
            TableExtensionsForTemplates.AddOrSet(tableGradingPoint, gradingPointItem);
            gradingPointItem = tableGradingPoint.CreateItem();
            gradingPointItem.FabricPieceKey = Key16.Parse("52");
            Phx.Components.Data.PatternData.Tables.IGradingPointDependencyRef mirrorDependency14 = gradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
            mirrorDependency14.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            mirrorDependency14.KindMirrorGradingPointMirrored = Key16.Parse("2325");
            gradingPointItem.AddDependency(mirrorDependency14);
            gradingPointItem.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            gradingPointItem.Key = Key16.Parse("2326");
            TableExtensionsForTemplates.AddOrSet(tableGradingPoint, gradingPointItem);
            gradingPointItem = tableGradingPoint.CreateItem();
            gradingPointItem.FabricPieceKey = Key16.Parse("52");
            Phx.Components.Data.PatternData.Tables.IGradingPointDependencyRef mirrorDependency15 = gradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
            mirrorDependency15.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            mirrorDependency15.KindMirrorGradingPointMirrored = Key16.Parse("2323");
            gradingPointItem.AddDependency(mirrorDependency15);
            gradingPointItem.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            gradingPointItem.Key = Key16.Parse("2324");
            TableExtensionsForTemplates.AddOrSet(tableGradingPoint, gradingPointItem);
            // Last grading point, 2322 mirroring 2321.
            gradingPointItem = tableGradingPoint.CreateItem();
            gradingPointItem.FabricPieceKey = Key16.Parse("52");
            Phx.Components.Data.PatternData.Tables.IGradingPointDependencyRef mirrorDependency16 = gradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
            mirrorDependency16.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            mirrorDependency16.KindMirrorGradingPointMirrored = Key16.Parse("2321");
            gradingPointItem.AddDependency(mirrorDependency16);
            gradingPointItem.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            gradingPointItem.Key = Key16.Parse("2322");
            TableExtensionsForTemplates.AddOrSet(tableGradingPoint, gradingPointItem);
            // The shape size is resolved only now, after both tables already refer to its
            // identifier.
            Phx.Components.Data.PatternData.Shape.IShapeSizeData shapeSize;
            // FirstOrDefault returns the first size whose Id equals the template identifier, or
            // null when none does. Guid.Parse runs again for each size tested.
            shapeSize = shapeData.ShapeSizes.FirstOrDefault(size => size.Id == System.Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"));
            // With no such size in the collection a new one is created, so the single shapes below
            // always have a size to attach to.
            if (shapeSize == null)
            {
                // CreateShapeSize receives the argument "M". The new size is then marked as base
                // and given the template identifier, which makes it match SelectedShapeSizeId and
                // every ShapeSizeId set above.
                shapeSize = shapeData.CreateShapeSize("M");
                shapeSize.IsBase = true;
                // Setting Id here is what lets a later lookup by the same literal find this size.
                shapeSize.Id = System.Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            }
            // These three locals serve both pieces. newShapeLineA holds lines on the piece 51
            // create path, and existingShapeLine holds lines on the extend path of either piece.
            // insertBeforeKey is recomputed for each piece that already exists.
            Phx.Components.Data.PatternData.Tables.ITableItemRefShapeLine newShapeLineA;
            Key16 insertBeforeKey;
            Phx.Components.Data.PatternData.Tables.ITableItemRefShapeLine existingShapeLine;
            // The branch is chosen per piece. If no single shape of this size has fabric piece key
            // 51, a new one is built with its eight lines; otherwise the existing shape is
            // extended. For example, a size holding only a piece 52 shape takes this create path
            // for 51 and the extend path for 52.
            if (!shapeSize.SingleShapes.Any(siSh => siSh.FabricPieceKey.Key == 51))
            {
                // The new single shape is created against the resolved size.
                // CreateBaseShapeElement is called before BaseShapeElement is read below.
                Phx.Components.Data.PatternData.Shape.ISingleShapeData siSh_A = shapeData.CreateNewSingleShape(shapeSize);
                siSh_A.CreateBaseShapeElement();
                // Both pieces get the same SetDimension arguments, 150 and 187, and the Grading
                // input type.
                siSh_A.SetDimension(150, 187);
                siSh_A.ShapeInputType = ShapeInputType.Grading;
                // Fabric piece key 51 here matches the key used by the piece 51 dimensioning
                // entries and grading points written above.
                siSh_A.FabricPieceKey = Key16.Parse("51");
                Phx.Components.Data.PatternData.Shape.IShapeElementData siSh_A_sh = siSh_A.BaseShapeElement;
                // Geometry mirroring is switched off. The right-hand side is described by its own
                // four lines marked RightHalf below, each tied to the mirror partner of a
                // left-hand point.
                siSh_A_sh.GeometryMirrorType = MirrorKind.None;
                // Line keys are added as four left-hand keys, 32700, 32500, 32300 and 32100,
                // followed by four right-hand keys, 32800, 32600, 32400 and 32200. Each key 32d00
                // pairs with grading point 132d of this piece, so 32700 goes with 1327 and 32200
                // with 1322.
                siSh_A_sh.AddShapeLineKey(new Key16(32700));
                siSh_A_sh.AddShapeLineKey(new Key16(32500));
                siSh_A_sh.AddShapeLineKey(new Key16(32300));
                siSh_A_sh.AddShapeLineKey(new Key16(32100));
                siSh_A_sh.AddShapeLineKey(new Key16(32800));
                siSh_A_sh.AddShapeLineKey(new Key16(32600));
                siSh_A_sh.AddShapeLineKey(new Key16(32400));
                siSh_A_sh.AddShapeLineKey(new Key16(32200));
                // The shape's own line table gets one item per key added above, each built with
                // CreateItem, filled in, then passed to AddOrSet.
                Phx.Components.Data.PatternData.Tables.ITableRefShapeLine tableShapeLineA = siSh_A.TableShapeLine;
                newShapeLineA = tableShapeLineA.CreateItem();
                // Every line in this template uses AngularInsideForm for its main line curve.
                newShapeLineA.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                // Stepping values and SteppingFactor are zero. The line measures -3 stitches
                // across and 41 up, with -1 cm and 13.5 cm as the matching centimetre values.
                newShapeLineA.LineSteppingXInStitches = 0; newShapeLineA.LineSteppingYInStitches = 0; newShapeLineA.SteppingFactor = 0; newShapeLineA.LineSizeXInStitches = -3; newShapeLineA.LineSizeYInStitches = 41;
                newShapeLineA.LineSizeXInCm = -1; newShapeLineA.LineSizeYInCm = 13.5; newShapeLineA.SteppingFactorHandKnitting = 0;
                // This line narrows. Its right-hand counterpart 32800 has identical sizes and also
                // narrows.
                newShapeLineA.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                // IsDynamicLineFunction is true on all sixteen lines of the template.
                newShapeLineA.IsDynamicLineFunction = true;
                newShapeLineA.GradingPointKey = Key16.Parse("1327");
                newShapeLineA.Key = Key16.Parse("32700");
                newShapeLineA.ItemColor = new DataColor("#ff80ff00");
                // The line key 32700 set just above matches the first key added to the base
                // element.
                TableExtensionsForTemplates.AddOrSet(tableShapeLineA, newShapeLineA);
                newShapeLineA = tableShapeLineA.CreateItem();
                newShapeLineA.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                newShapeLineA.LineSteppingXInStitches = 0; newShapeLineA.LineSteppingYInStitches = 9; newShapeLineA.LineSizeXInStitches = 0; newShapeLineA.LineSizeYInStitches = 9; newShapeLineA.LineSizeXInCm = 0;
                newShapeLineA.LineSizeYInCm = 3; newShapeLineA.SteppingFactorHandKnitting = 0;
                newShapeLineA.IsDynamicLineFunction = true;
                // Point 1325 is the first member of the pair 1325/1326.
                newShapeLineA.GradingPointKey = Key16.Parse("1325");
                newShapeLineA.Key = Key16.Parse("32500");
                newShapeLineA.ItemColor = new DataColor("#ff00c0ff");
                TableExtensionsForTemplates.AddOrSet(tableShapeLineA, newShapeLineA);
                newShapeLineA = tableShapeLineA.CreateItem();
                newShapeLineA.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                newShapeLineA.LineSteppingXInStitches = 0; newShapeLineA.LineSteppingYInStitches = 0; newShapeLineA.SteppingFactor = 0; newShapeLineA.LineSizeXInStitches = 6; newShapeLineA.LineSizeYInStitches = 42;
                newShapeLineA.LineSizeXInCm = 2; newShapeLineA.LineSizeYInCm = 14; newShapeLineA.SteppingFactorHandKnitting = 0;
                newShapeLineA.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
                newShapeLineA.IsDynamicLineFunction = true;
                newShapeLineA.GradingPointKey = Key16.Parse("1323");
                newShapeLineA.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
                newShapeLineA.Key = Key16.Parse("32300");
                newShapeLineA.ItemColor = new DataColor("#ff4040e0");
                TableExtensionsForTemplates.AddOrSet(tableShapeLineA, newShapeLineA);
                newShapeLineA = tableShapeLineA.CreateItem();
                newShapeLineA.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                newShapeLineA.LineSteppingXInStitches = 0; newShapeLineA.LineSteppingYInStitches = 11; newShapeLineA.LineSizeXInStitches = 0; newShapeLineA.LineSizeYInStitches = 11; newShapeLineA.LineSizeXInCm = 0;
                newShapeLineA.LineSizeYInCm = 3.5; newShapeLineA.SteppingFactorHandKnitting = 0;
                newShapeLineA.IsDynamicLineFunction = true;
                // Point 1321 is the last odd-numbered point, and its line is the last left-hand
                // line.
                newShapeLineA.GradingPointKey = Key16.Parse("1321");
                newShapeLineA.Key = Key16.Parse("32100");
                newShapeLineA.ItemColor = new DataColor("#ff40a080");
                TableExtensionsForTemplates.AddOrSet(tableShapeLineA, newShapeLineA);
                // The next four lines are the right-hand copies of 32700, 32500, 32300 and 32100
                // in turn. They carry the same values but set LineLocationForMainLine to RightHalf
                // and use the even points 1328, 1326, 1324 and 1322.
                newShapeLineA = tableShapeLineA.CreateItem();
                newShapeLineA.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                newShapeLineA.LineLocationForMainLine = LineLocation.RightHalf;
                newShapeLineA.LineSteppingXInStitches = 0; newShapeLineA.LineSteppingYInStitches = 0; newShapeLineA.SteppingFactor = 0; newShapeLineA.LineSizeXInStitches = -3; newShapeLineA.LineSizeYInStitches = 41;
                newShapeLineA.LineSizeXInCm = -1; newShapeLineA.LineSizeYInCm = 13.5; newShapeLineA.SteppingFactorHandKnitting = 0;
                newShapeLineA.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                newShapeLineA.IsDynamicLineFunction = true;
                newShapeLineA.GradingPointKey = Key16.Parse("1328");
                newShapeLineA.Key = Key16.Parse("32800");
                // 32800 has its own colour, distinct from its left partner 32700.
                newShapeLineA.ItemColor = new DataColor("#ff808080");
                TableExtensionsForTemplates.AddOrSet(tableShapeLineA, newShapeLineA);
                newShapeLineA = tableShapeLineA.CreateItem();
                newShapeLineA.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                // Only the right-hand lines set LineLocationForMainLine; the left-hand lines leave
                // it as CreateItem returned it.
                newShapeLineA.LineLocationForMainLine = LineLocation.RightHalf;
                newShapeLineA.LineSteppingXInStitches = 0; newShapeLineA.LineSteppingYInStitches = 9; newShapeLineA.LineSizeXInStitches = 0; newShapeLineA.LineSizeYInStitches = 9; newShapeLineA.LineSizeXInCm = 0;
                newShapeLineA.LineSizeYInCm = 3; newShapeLineA.SteppingFactorHandKnitting = 0;
                newShapeLineA.IsDynamicLineFunction = true;
                newShapeLineA.GradingPointKey = Key16.Parse("1326");
                newShapeLineA.Key = Key16.Parse("32600");
                newShapeLineA.ItemColor = new DataColor("#ffa0a0e0");
                TableExtensionsForTemplates.AddOrSet(tableShapeLineA, newShapeLineA);
                // Right-hand widening line, keeping MinStepHeightAtEnd 6 like its left partner
                // 32300.
                newShapeLineA = tableShapeLineA.CreateItem();
                newShapeLineA.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                newShapeLineA.LineLocationForMainLine = LineLocation.RightHalf;
                newShapeLineA.LineSteppingXInStitches = 0; newShapeLineA.LineSteppingYInStitches = 0; newShapeLineA.SteppingFactor = 0; newShapeLineA.LineSizeXInStitches = 6; newShapeLineA.LineSizeYInStitches = 42;
                newShapeLineA.LineSizeXInCm = 2; newShapeLineA.LineSizeYInCm = 14; newShapeLineA.SteppingFactorHandKnitting = 0;
                newShapeLineA.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
                newShapeLineA.IsDynamicLineFunction = true;
                newShapeLineA.GradingPointKey = Key16.Parse("1324");
                newShapeLineA.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
                newShapeLineA.Key = Key16.Parse("32400");
                newShapeLineA.ItemColor = new DataColor("#ff408080");
                TableExtensionsForTemplates.AddOrSet(tableShapeLineA, newShapeLineA);
                // Last right-hand line of a new piece 51 shape: the vertical run matching 32100,
                // tied to 1322.
                newShapeLineA = tableShapeLineA.CreateItem();
                newShapeLineA.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                newShapeLineA.LineLocationForMainLine = LineLocation.RightHalf;
                newShapeLineA.LineSteppingXInStitches = 0; newShapeLineA.LineSteppingYInStitches = 11; newShapeLineA.LineSizeXInStitches = 0; newShapeLineA.LineSizeYInStitches = 11; newShapeLineA.LineSizeXInCm = 0;
                newShapeLineA.LineSizeYInCm = 3.5; newShapeLineA.SteppingFactorHandKnitting = 0;
                newShapeLineA.IsDynamicLineFunction = true;
                newShapeLineA.GradingPointKey = Key16.Parse("1322");
                newShapeLineA.Key = Key16.Parse("32200");
                newShapeLineA.ItemColor = new DataColor("#ffd09800");
                TableExtensionsForTemplates.AddOrSet(tableShapeLineA, newShapeLineA);
            }
            else
            {
                // Extend path. The shape is found with the same predicate the Any test used. Its
                // dimensions, input type and mirror type are left untouched.
                Phx.Components.Data.PatternData.Shape.ISingleShapeData siSh_A = shapeSize.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 51);
                Phx.Components.Data.PatternData.Shape.IShapeElementData siSh_A_sh = siSh_A.BaseShapeElement;
                // The first existing line key divisible by 200 marks where the left-hand keys go.
                // Among multiples of 100, keys with an even hundreds digit pass: 32400 % 200 = 0
                // while 32700 % 200 = 100. With existing keys 31100 and 31200 the result is 31200.
                // If no key passes, FirstOrDefault returns default(Key16).
                insertBeforeKey = siSh_A_sh.ShapeLineKeys.FirstOrDefault(k => (k.Key % 200) == 0);
                // All four left-hand keys are inserted against the same insertBeforeKey, in the
                // order 32700, 32500, 32300, 32100, which is the order the create path uses.
                siSh_A_sh.InsertShapeLineKey(new Key16(32700), insertBeforeKey);
                siSh_A_sh.InsertShapeLineKey(new Key16(32500), insertBeforeKey);
                siSh_A_sh.InsertShapeLineKey(new Key16(32300), insertBeforeKey);
                siSh_A_sh.InsertShapeLineKey(new Key16(32100), insertBeforeKey);
                // The right-hand keys are appended to the end of the key list, not inserted.
                siSh_A_sh.AddShapeLineKey(new Key16(32800));
                siSh_A_sh.AddShapeLineKey(new Key16(32600));
                siSh_A_sh.AddShapeLineKey(new Key16(32400));
                siSh_A_sh.AddShapeLineKey(new Key16(32200));
                // The eight line items written here carry the same values as on the create path. A
                // change to one path's values has to be repeated on the other to keep new and
                // extended shapes alike.
                Phx.Components.Data.PatternData.Tables.ITableRefShapeLine tableShapeLineA = siSh_A.TableShapeLine;
                // existingShapeLine holds a fresh item from CreateItem each time, not a line read
                // from the table. This one is written under key 32700.
                existingShapeLine = tableShapeLineA.CreateItem();
                existingShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                existingShapeLine.LineSteppingXInStitches = 0; existingShapeLine.LineSteppingYInStitches = 0; existingShapeLine.SteppingFactor = 0; existingShapeLine.LineSizeXInStitches = -3; existingShapeLine.LineSizeYInStitches = 41;
                existingShapeLine.LineSizeXInCm = -1; existingShapeLine.LineSizeYInCm = 13.5; existingShapeLine.SteppingFactorHandKnitting = 0;
                existingShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                existingShapeLine.IsDynamicLineFunction = true;
                existingShapeLine.GradingPointKey = Key16.Parse("1327");
                existingShapeLine.Key = Key16.Parse("32700");
                existingShapeLine.ItemColor = new DataColor("#ff80ff00");
                // As on the create path, the item is passed to AddOrSet only after its key,
                // grading point and colour are set.
                TableExtensionsForTemplates.AddOrSet(tableShapeLineA, existingShapeLine);
                existingShapeLine = tableShapeLineA.CreateItem();
                existingShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                existingShapeLine.LineSteppingXInStitches = 0; existingShapeLine.LineSteppingYInStitches = 9; existingShapeLine.LineSizeXInStitches = 0; existingShapeLine.LineSizeYInStitches = 9; existingShapeLine.LineSizeXInCm = 0;
                existingShapeLine.LineSizeYInCm = 3; existingShapeLine.SteppingFactorHandKnitting = 0;
                existingShapeLine.IsDynamicLineFunction = true;
                existingShapeLine.GradingPointKey = Key16.Parse("1325");
                existingShapeLine.Key = Key16.Parse("32500");
                existingShapeLine.ItemColor = new DataColor("#ff00c0ff");
                TableExtensionsForTemplates.AddOrSet(tableShapeLineA, existingShapeLine);
                existingShapeLine = tableShapeLineA.CreateItem();
                existingShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                existingShapeLine.LineSteppingXInStitches = 0; existingShapeLine.LineSteppingYInStitches = 0; existingShapeLine.SteppingFactor = 0; existingShapeLine.LineSizeXInStitches = 6; existingShapeLine.LineSizeYInStitches = 42;
                existingShapeLine.LineSizeXInCm = 2; existingShapeLine.LineSizeYInCm = 14; existingShapeLine.SteppingFactorHandKnitting = 0;
                existingShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
                existingShapeLine.IsDynamicLineFunction = true;
                existingShapeLine.GradingPointKey = Key16.Parse("1323");
                // MinStepHeightAtEnd 6 on the widening line, as on the create path.
                existingShapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
                existingShapeLine.Key = Key16.Parse("32300");
                existingShapeLine.ItemColor = new DataColor("#ff4040e0");
                TableExtensionsForTemplates.AddOrSet(tableShapeLineA, existingShapeLine);
                existingShapeLine = tableShapeLineA.CreateItem();
                existingShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                existingShapeLine.LineSteppingXInStitches = 0; existingShapeLine.LineSteppingYInStitches = 11; existingShapeLine.LineSizeXInStitches = 0; existingShapeLine.LineSizeYInStitches = 11; existingShapeLine.LineSizeXInCm = 0;
                existingShapeLine.LineSizeYInCm = 3.5; existingShapeLine.SteppingFactorHandKnitting = 0;
                existingShapeLine.IsDynamicLineFunction = true;
                existingShapeLine.GradingPointKey = Key16.Parse("1321");
                existingShapeLine.Key = Key16.Parse("32100");
                existingShapeLine.ItemColor = new DataColor("#ff40a080");
                TableExtensionsForTemplates.AddOrSet(tableShapeLineA, existingShapeLine);
                // Right-hand lines start here, as on the create path.
                existingShapeLine = tableShapeLineA.CreateItem();
                existingShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                existingShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
                existingShapeLine.LineSteppingXInStitches = 0; existingShapeLine.LineSteppingYInStitches = 0; existingShapeLine.SteppingFactor = 0; existingShapeLine.LineSizeXInStitches = -3; existingShapeLine.LineSizeYInStitches = 41;
                existingShapeLine.LineSizeXInCm = -1; existingShapeLine.LineSizeYInCm = 13.5; existingShapeLine.SteppingFactorHandKnitting = 0;
                existingShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                existingShapeLine.IsDynamicLineFunction = true;
                existingShapeLine.GradingPointKey = Key16.Parse("1328");
                existingShapeLine.Key = Key16.Parse("32800");
                // Same colour for 32800 as on the create path.
                existingShapeLine.ItemColor = new DataColor("#ff808080");
                TableExtensionsForTemplates.AddOrSet(tableShapeLineA, existingShapeLine);
                existingShapeLine = tableShapeLineA.CreateItem();
                existingShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                existingShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
                existingShapeLine.LineSteppingXInStitches = 0; existingShapeLine.LineSteppingYInStitches = 9; existingShapeLine.LineSizeXInStitches = 0; existingShapeLine.LineSizeYInStitches = 9; existingShapeLine.LineSizeXInCm = 0;
                existingShapeLine.LineSizeYInCm = 3; existingShapeLine.SteppingFactorHandKnitting = 0;
                existingShapeLine.IsDynamicLineFunction = true;
                existingShapeLine.GradingPointKey = Key16.Parse("1326");
                existingShapeLine.Key = Key16.Parse("32600");
                existingShapeLine.ItemColor = new DataColor("#ffa0a0e0");
                TableExtensionsForTemplates.AddOrSet(tableShapeLineA, existingShapeLine);
                existingShapeLine = tableShapeLineA.CreateItem();
                existingShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                existingShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
                existingShapeLine.LineSteppingXInStitches = 0; existingShapeLine.LineSteppingYInStitches = 0; existingShapeLine.SteppingFactor = 0; existingShapeLine.LineSizeXInStitches = 6; existingShapeLine.LineSizeYInStitches = 42;
                existingShapeLine.LineSizeXInCm = 2; existingShapeLine.LineSizeYInCm = 14; existingShapeLine.SteppingFactorHandKnitting = 0;
                existingShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
                existingShapeLine.IsDynamicLineFunction = true;
                existingShapeLine.GradingPointKey = Key16.Parse("1324");
                existingShapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
                existingShapeLine.Key = Key16.Parse("32400");
                existingShapeLine.ItemColor = new DataColor("#ff408080");
                TableExtensionsForTemplates.AddOrSet(tableShapeLineA, existingShapeLine);
                existingShapeLine = tableShapeLineA.CreateItem();
                existingShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                existingShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
                existingShapeLine.LineSteppingXInStitches = 0; existingShapeLine.LineSteppingYInStitches = 11; existingShapeLine.LineSizeXInStitches = 0; existingShapeLine.LineSizeYInStitches = 11; existingShapeLine.LineSizeXInCm = 0;
                existingShapeLine.LineSizeYInCm = 3.5; existingShapeLine.SteppingFactorHandKnitting = 0;
                existingShapeLine.IsDynamicLineFunction = true;
                existingShapeLine.GradingPointKey = Key16.Parse("1322");
                existingShapeLine.Key = Key16.Parse("32200");
                existingShapeLine.ItemColor = new DataColor("#ffd09800");
                TableExtensionsForTemplates.AddOrSet(tableShapeLineA, existingShapeLine);
            }
            // Piece 52 follows the same create-or-extend pattern as piece 51, with 23xx grading
            // point keys and its own centimetre values.
            Phx.Components.Data.PatternData.Tables.ITableItemRefShapeLine newShapeLineB;
            // This test does not depend on the piece 51 branch, so each piece is created or
            // extended on its own.
            if (!shapeSize.SingleShapes.Any(siSh => siSh.FabricPieceKey.Key == 52))
            {
                // Built like piece 51: a new single shape on the resolved size, a base element,
                // dimension 150 by 187, Grading input, no geometry mirroring and the same eight
                // line keys in the same order.
                Phx.Components.Data.PatternData.Shape.ISingleShapeData siSh_B = shapeData.CreateNewSingleShape(shapeSize);
                siSh_B.CreateBaseShapeElement();
                siSh_B.SetDimension(150, 187);
                siSh_B.ShapeInputType = ShapeInputType.Grading;
                // Fabric piece key 52 matches the piece 52 dimensioning entries and grading
                // points.
                siSh_B.FabricPieceKey = Key16.Parse("52");
                Phx.Components.Data.PatternData.Shape.IShapeElementData siSh_B_sh = siSh_B.BaseShapeElement;
                siSh_B_sh.GeometryMirrorType = MirrorKind.None;
                siSh_B_sh.AddShapeLineKey(new Key16(32700));
                siSh_B_sh.AddShapeLineKey(new Key16(32500));
                siSh_B_sh.AddShapeLineKey(new Key16(32300));
                siSh_B_sh.AddShapeLineKey(new Key16(32100));
                siSh_B_sh.AddShapeLineKey(new Key16(32800));
                siSh_B_sh.AddShapeLineKey(new Key16(32600));
                siSh_B_sh.AddShapeLineKey(new Key16(32400));
                siSh_B_sh.AddShapeLineKey(new Key16(32200));
                // Piece 52 lines use the same stitch counts as piece 51, except that the widening
                // lines span 48 stitches up instead of 42. Their centimetre values differ too.
                Phx.Components.Data.PatternData.Tables.ITableRefShapeLine tableShapeLineB = siSh_B.TableShapeLine;
                newShapeLineB = tableShapeLineB.CreateItem();
                newShapeLineB.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                newShapeLineB.LineSteppingXInStitches = 0; newShapeLineB.LineSteppingYInStitches = 0; newShapeLineB.SteppingFactor = 0; newShapeLineB.LineSizeXInStitches = -3; newShapeLineB.LineSizeYInStitches = 41;
                // Centimetre values here are -0.9 and 13.9, against -1 and 13.5 for piece 51, with
                // the same -3 and 41 stitches.
                newShapeLineB.LineSizeXInCm = -.9; newShapeLineB.LineSizeYInCm = 13.9; newShapeLineB.SteppingFactorHandKnitting = 0;
                newShapeLineB.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                newShapeLineB.IsDynamicLineFunction = true;
                // Point 2327 plays the role that 1327 plays on piece 51.
                newShapeLineB.GradingPointKey = Key16.Parse("2327");
                newShapeLineB.Key = Key16.Parse("32700");
                newShapeLineB.ItemColor = new DataColor("#ff80ff00");
                TableExtensionsForTemplates.AddOrSet(tableShapeLineB, newShapeLineB);
                newShapeLineB = tableShapeLineB.CreateItem();
                newShapeLineB.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                newShapeLineB.LineSteppingXInStitches = 0; newShapeLineB.LineSteppingYInStitches = 9; newShapeLineB.LineSizeXInStitches = 0; newShapeLineB.LineSizeYInStitches = 9; newShapeLineB.LineSizeXInCm = 0;
                // 3.2 cm for 9 stitches, where piece 51 uses 3 cm.
                newShapeLineB.LineSizeYInCm = 3.2; newShapeLineB.SteppingFactorHandKnitting = 0;
                newShapeLineB.IsDynamicLineFunction = true;
                newShapeLineB.GradingPointKey = Key16.Parse("2325");
                newShapeLineB.Key = Key16.Parse("32500");
                newShapeLineB.ItemColor = new DataColor("#ff00c0ff");
                TableExtensionsForTemplates.AddOrSet(tableShapeLineB, newShapeLineB);
                newShapeLineB = tableShapeLineB.CreateItem();
                newShapeLineB.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                // Widening line of 6 stitches across and 48 up, with 1.9 cm and 12.3 cm; piece 51
                // uses 42 stitches, 2 cm and 14 cm.
                newShapeLineB.LineSteppingXInStitches = 0; newShapeLineB.LineSteppingYInStitches = 0; newShapeLineB.SteppingFactor = 0; newShapeLineB.LineSizeXInStitches = 6; newShapeLineB.LineSizeYInStitches = 48;
                newShapeLineB.LineSizeXInCm = 1.9; newShapeLineB.LineSizeYInCm = 12.3; newShapeLineB.SteppingFactorHandKnitting = 0;
                newShapeLineB.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
                newShapeLineB.IsDynamicLineFunction = true;
                newShapeLineB.GradingPointKey = Key16.Parse("2323");
                // MinStepHeightAtEnd 6 matches the value on piece 51's widening lines.
                newShapeLineB.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
                newShapeLineB.Key = Key16.Parse("32300");
                newShapeLineB.ItemColor = new DataColor("#ff4040e0");
                TableExtensionsForTemplates.AddOrSet(tableShapeLineB, newShapeLineB);
                newShapeLineB = tableShapeLineB.CreateItem();
                newShapeLineB.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                newShapeLineB.LineSteppingXInStitches = 0; newShapeLineB.LineSteppingYInStitches = 11; newShapeLineB.LineSizeXInStitches = 0; newShapeLineB.LineSizeYInStitches = 11; newShapeLineB.LineSizeXInCm = 0;
                // 3.5 cm for 11 stitches, the same as on piece 51.
                newShapeLineB.LineSizeYInCm = 3.5; newShapeLineB.SteppingFactorHandKnitting = 0;
                newShapeLineB.IsDynamicLineFunction = true;
                newShapeLineB.GradingPointKey = Key16.Parse("2321");
                newShapeLineB.Key = Key16.Parse("32100");
                newShapeLineB.ItemColor = new DataColor("#ff40a080");
                TableExtensionsForTemplates.AddOrSet(tableShapeLineB, newShapeLineB);
                // Right-hand copies for piece 52 begin here, tied to grading points 2328, 2326,
                // 2324 and 2322.
                newShapeLineB = tableShapeLineB.CreateItem();
                newShapeLineB.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                newShapeLineB.LineLocationForMainLine = LineLocation.RightHalf;
                newShapeLineB.LineSteppingXInStitches = 0; newShapeLineB.LineSteppingYInStitches = 0; newShapeLineB.SteppingFactor = 0; newShapeLineB.LineSizeXInStitches = -3; newShapeLineB.LineSizeYInStitches = 41;
                newShapeLineB.LineSizeXInCm = -.9; newShapeLineB.LineSizeYInCm = 13.9; newShapeLineB.SteppingFactorHandKnitting = 0;
                newShapeLineB.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                newShapeLineB.IsDynamicLineFunction = true;
                newShapeLineB.GradingPointKey = Key16.Parse("2328");
                // Same line key and colour as the piece 51 right-hand narrowing line.
                newShapeLineB.Key = Key16.Parse("32800");
                newShapeLineB.ItemColor = new DataColor("#ff808080");
                TableExtensionsForTemplates.AddOrSet(tableShapeLineB, newShapeLineB);
                newShapeLineB = tableShapeLineB.CreateItem();
                newShapeLineB.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                newShapeLineB.LineLocationForMainLine = LineLocation.RightHalf;
                newShapeLineB.LineSteppingXInStitches = 0; newShapeLineB.LineSteppingYInStitches = 9; newShapeLineB.LineSizeXInStitches = 0; newShapeLineB.LineSizeYInStitches = 9; newShapeLineB.LineSizeXInCm = 0;
                newShapeLineB.LineSizeYInCm = 3.2; newShapeLineB.SteppingFactorHandKnitting = 0;
                newShapeLineB.IsDynamicLineFunction = true;
                newShapeLineB.GradingPointKey = Key16.Parse("2326");
                newShapeLineB.Key = Key16.Parse("32600");
                newShapeLineB.ItemColor = new DataColor("#ffa0a0e0");
                TableExtensionsForTemplates.AddOrSet(tableShapeLineB, newShapeLineB);
                newShapeLineB = tableShapeLineB.CreateItem();
                newShapeLineB.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                newShapeLineB.LineLocationForMainLine = LineLocation.RightHalf;
                newShapeLineB.LineSteppingXInStitches = 0; newShapeLineB.LineSteppingYInStitches = 0; newShapeLineB.SteppingFactor = 0; newShapeLineB.LineSizeXInStitches = 6; newShapeLineB.LineSizeYInStitches = 48;
                newShapeLineB.LineSizeXInCm = 1.9; newShapeLineB.LineSizeYInCm = 12.3; newShapeLineB.SteppingFactorHandKnitting = 0;
                // Right-hand widening line with the same 48 stitch height as its left partner
                // 32300.
                newShapeLineB.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
                newShapeLineB.IsDynamicLineFunction = true;
                newShapeLineB.GradingPointKey = Key16.Parse("2324");
                newShapeLineB.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
                newShapeLineB.Key = Key16.Parse("32400");
                newShapeLineB.ItemColor = new DataColor("#ff408080");
                TableExtensionsForTemplates.AddOrSet(tableShapeLineB, newShapeLineB);
                newShapeLineB = tableShapeLineB.CreateItem();
                newShapeLineB.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                newShapeLineB.LineLocationForMainLine = LineLocation.RightHalf;
                newShapeLineB.LineSteppingXInStitches = 0; newShapeLineB.LineSteppingYInStitches = 11; newShapeLineB.LineSizeXInStitches = 0; newShapeLineB.LineSizeYInStitches = 11; newShapeLineB.LineSizeXInCm = 0;
                newShapeLineB.LineSizeYInCm = 3.5; newShapeLineB.SteppingFactorHandKnitting = 0;
                newShapeLineB.IsDynamicLineFunction = true;
                newShapeLineB.GradingPointKey = Key16.Parse("2322");
                newShapeLineB.Key = Key16.Parse("32200");
                newShapeLineB.ItemColor = new DataColor("#ffd09800");
                TableExtensionsForTemplates.AddOrSet(tableShapeLineB, newShapeLineB);
            }
            else 
            {
                // Extend path for piece 52, with the same lookup, insertion rule and key order as
                // for piece 51.
                Phx.Components.Data.PatternData.Shape.ISingleShapeData siSh_B = shapeSize.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 52);
                Phx.Components.Data.PatternData.Shape.IShapeElementData siSh_B_sh = siSh_B.BaseShapeElement;
                // insertBeforeKey is recomputed from this shape's own keys; the value found for
                // piece 51 is not reused.
                insertBeforeKey = siSh_B_sh.ShapeLineKeys.FirstOrDefault(k => (k.Key % 200) == 0);
                // The four left-hand keys again share one insertBeforeKey and keep the order
                // 32700, 32500, 32300, 32100.
                siSh_B_sh.InsertShapeLineKey(new Key16(32700), insertBeforeKey);
                siSh_B_sh.InsertShapeLineKey(new Key16(32500), insertBeforeKey);
                siSh_B_sh.InsertShapeLineKey(new Key16(32300), insertBeforeKey);
                siSh_B_sh.InsertShapeLineKey(new Key16(32100), insertBeforeKey);
                // Right-hand keys are appended at the end, as for piece 51.
                siSh_B_sh.AddShapeLineKey(new Key16(32800));
                siSh_B_sh.AddShapeLineKey(new Key16(32600));
                siSh_B_sh.AddShapeLineKey(new Key16(32400));
                siSh_B_sh.AddShapeLineKey(new Key16(32200));
                Phx.Components.Data.PatternData.Tables.ITableRefShapeLine tableShapeLineB = siSh_B.TableShapeLine;
                // Values match the piece 52 create path item by item, including 48 stitches and
                // 12.3 cm on the widening lines.
                existingShapeLine = tableShapeLineB.CreateItem();
                existingShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                existingShapeLine.LineSteppingXInStitches = 0; existingShapeLine.LineSteppingYInStitches = 0; existingShapeLine.SteppingFactor = 0; existingShapeLine.LineSizeXInStitches = -3; existingShapeLine.LineSizeYInStitches = 41;
                existingShapeLine.LineSizeXInCm = -.9; existingShapeLine.LineSizeYInCm = 13.9; existingShapeLine.SteppingFactorHandKnitting = 0;
                existingShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                existingShapeLine.IsDynamicLineFunction = true;
                // Point 2327, the piece 52 counterpart of 1327.
                existingShapeLine.GradingPointKey = Key16.Parse("2327");
                existingShapeLine.Key = Key16.Parse("32700");
                existingShapeLine.ItemColor = new DataColor("#ff80ff00");
                TableExtensionsForTemplates.AddOrSet(tableShapeLineB, existingShapeLine);
                existingShapeLine = tableShapeLineB.CreateItem();
                existingShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                existingShapeLine.LineSteppingXInStitches = 0; existingShapeLine.LineSteppingYInStitches = 9; existingShapeLine.LineSizeXInStitches = 0; existingShapeLine.LineSizeYInStitches = 9; existingShapeLine.LineSizeXInCm = 0;
                existingShapeLine.LineSizeYInCm = 3.2; existingShapeLine.SteppingFactorHandKnitting = 0;
                existingShapeLine.IsDynamicLineFunction = true;
                existingShapeLine.GradingPointKey = Key16.Parse("2325");
                existingShapeLine.Key = Key16.Parse("32500");
                existingShapeLine.ItemColor = new DataColor("#ff00c0ff");
                TableExtensionsForTemplates.AddOrSet(tableShapeLineB, existingShapeLine);
                existingShapeLine = tableShapeLineB.CreateItem();
                existingShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                existingShapeLine.LineSteppingXInStitches = 0; existingShapeLine.LineSteppingYInStitches = 0; existingShapeLine.SteppingFactor = 0; existingShapeLine.LineSizeXInStitches = 6; existingShapeLine.LineSizeYInStitches = 48;
                existingShapeLine.LineSizeXInCm = 1.9; existingShapeLine.LineSizeYInCm = 12.3; existingShapeLine.SteppingFactorHandKnitting = 0;
                existingShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
                existingShapeLine.IsDynamicLineFunction = true;
                existingShapeLine.GradingPointKey = Key16.Parse("2323");
                // MinStepHeightAtEnd 6, as on every widening line of the template.
                existingShapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
                existingShapeLine.Key = Key16.Parse("32300");
                existingShapeLine.ItemColor = new DataColor("#ff4040e0");
                TableExtensionsForTemplates.AddOrSet(tableShapeLineB, existingShapeLine);
                existingShapeLine = tableShapeLineB.CreateItem();
                existingShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                existingShapeLine.LineSteppingXInStitches = 0; existingShapeLine.LineSteppingYInStitches = 11; existingShapeLine.LineSizeXInStitches = 0; existingShapeLine.LineSizeYInStitches = 11; existingShapeLine.LineSizeXInCm = 0;
                existingShapeLine.LineSizeYInCm = 3.5; existingShapeLine.SteppingFactorHandKnitting = 0;
                existingShapeLine.IsDynamicLineFunction = true;
                existingShapeLine.GradingPointKey = Key16.Parse("2321");
                existingShapeLine.Key = Key16.Parse("32100");
                existingShapeLine.ItemColor = new DataColor("#ff40a080");
                TableExtensionsForTemplates.AddOrSet(tableShapeLineB, existingShapeLine);
                // Right-hand lines for piece 52 start here.
                existingShapeLine = tableShapeLineB.CreateItem();
                existingShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                existingShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
                existingShapeLine.LineSteppingXInStitches = 0; existingShapeLine.LineSteppingYInStitches = 0; existingShapeLine.SteppingFactor = 0; existingShapeLine.LineSizeXInStitches = -3; existingShapeLine.LineSizeYInStitches = 41;
                existingShapeLine.LineSizeXInCm = -.9; existingShapeLine.LineSizeYInCm = 13.9; existingShapeLine.SteppingFactorHandKnitting = 0;
                existingShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                existingShapeLine.IsDynamicLineFunction = true;
                existingShapeLine.GradingPointKey = Key16.Parse("2328");
                existingShapeLine.Key = Key16.Parse("32800");
                existingShapeLine.ItemColor = new DataColor("#ff808080");
                TableExtensionsForTemplates.AddOrSet(tableShapeLineB, existingShapeLine);
                existingShapeLine = tableShapeLineB.CreateItem();
                existingShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                existingShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
                existingShapeLine.LineSteppingXInStitches = 0; existingShapeLine.LineSteppingYInStitches = 9; existingShapeLine.LineSizeXInStitches = 0; existingShapeLine.LineSizeYInStitches = 9; existingShapeLine.LineSizeXInCm = 0;
                existingShapeLine.LineSizeYInCm = 3.2; existingShapeLine.SteppingFactorHandKnitting = 0;
                existingShapeLine.IsDynamicLineFunction = true;
                existingShapeLine.GradingPointKey = Key16.Parse("2326");
                existingShapeLine.Key = Key16.Parse("32600");
                existingShapeLine.ItemColor = new DataColor("#ffa0a0e0");
                TableExtensionsForTemplates.AddOrSet(tableShapeLineB, existingShapeLine);
                existingShapeLine = tableShapeLineB.CreateItem();
                existingShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                existingShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
                existingShapeLine.LineSteppingXInStitches = 0; existingShapeLine.LineSteppingYInStitches = 0; existingShapeLine.SteppingFactor = 0; existingShapeLine.LineSizeXInStitches = 6; existingShapeLine.LineSizeYInStitches = 48;
                existingShapeLine.LineSizeXInCm = 1.9; existingShapeLine.LineSizeYInCm = 12.3; existingShapeLine.SteppingFactorHandKnitting = 0;
                existingShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
                existingShapeLine.IsDynamicLineFunction = true;
                existingShapeLine.GradingPointKey = Key16.Parse("2324");
                existingShapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
                existingShapeLine.Key = Key16.Parse("32400");
                existingShapeLine.ItemColor = new DataColor("#ff408080");
                TableExtensionsForTemplates.AddOrSet(tableShapeLineB, existingShapeLine);
                // Last line of the template, 32200 tied to 2322. After its AddOrSet the method
                // returns with no further writes.
                existingShapeLine = tableShapeLineB.CreateItem();
                existingShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                existingShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
                existingShapeLine.LineSteppingXInStitches = 0; existingShapeLine.LineSteppingYInStitches = 11; existingShapeLine.LineSizeXInStitches = 0; existingShapeLine.LineSizeYInStitches = 11; existingShapeLine.LineSizeXInCm = 0;
                existingShapeLine.LineSizeYInCm = 3.5; existingShapeLine.SteppingFactorHandKnitting = 0;
                existingShapeLine.IsDynamicLineFunction = true;
                existingShapeLine.GradingPointKey = Key16.Parse("2322");
                existingShapeLine.Key = Key16.Parse("32200");
                existingShapeLine.ItemColor = new DataColor("#ffd09800");
                TableExtensionsForTemplates.AddOrSet(tableShapeLineB, existingShapeLine);
            }
        }
    }
}
