/*
 * Fills a shape collection with a fixed grading template for fabric pieces 51 and 52 in a single
 * size. SetTemplateData first selects that size, then adds twelve dimensioning entries that tie
 * measurement or formula keys to pairs of grading points. Next come sixteen grading-point entries,
 * each naming a mirror partner on the vertical axis. Last it finds or creates the size and, for
 * each piece, either builds a new single shape with eight shape lines or extends the existing
 * shape's base element and line table. Grading point keys 1321–1328 and 2321–2328 link the
 * dimensioning entries, mirror entries and shape lines.
 */
namespace Phx.Components.Data.Templates
{
    using System;
    using System.Linq;
    using System.Runtime.InteropServices;
    using Phx.Components.Data.PatternData;
    using Phx.Components.Data.PatternData.Shape;
    using Phx.Components.Data.PatternData.Tables;
    /// <summary>
    /// The fixed GuidAttribute from System.Runtime.InteropServices gives this template class a
    /// stable identifier, so changing the value changes how the type is identified wherever that
    /// Guid is looked up. The class is sealed and declares no fields, so each call to
    /// SetTemplateData reads and writes only the collection passed to it.
    /// </summary>
    [Guid("354e1283-d72b-4725-a406-380192c1ab52")]
    public sealed class GksTemplateSetter59 : IGksTemplateSetter
    {
        /// <summary>
        /// Mutates shapeData in place and returns nothing. The steps run in a fixed order: select
        /// the size, fill the dimensioning table, fill the grading point table, then create or
        /// extend the single shapes of that size. A null shapeData, or a null Grading, throws a
        /// NullReferenceException at the first statement, before anything is written.
        /// </summary>
        public void SetTemplateData(IShapeCollection shapeData)
        {
            // Selects the size that every size-specific entry below and the later ShapeSizes
            // lookup refer to. Guid.Parse here and new Guid elsewhere turn the same text into
            // equal Guid values, so all of those comparisons and assignments agree; editing one
            // copy of the text without the others would split them.
            shapeData.Grading.SelectedShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

            // All twelve dimensioning entries go into this one table, in pairs: for each
            // measurement or formula key there is one entry for fabric piece 51 and one for piece
            // 52, with the same shape of data and grading points offset by 1000.
            ITableRefDimensioning table3 = shapeData.Grading.TableDimensioning;

            // Each item comes from the table's own factory, is filled completely, including its
            // size-specific and concrete data, and only then is passed to AddOrSet. New entries
            // should keep that order so the table receives a finished item.
            var table3item = table3.CreateItem();

            // IsHorizontal is set to true on the six entries for measurement keys 5000, 5900 and
            // 6100; the entries for 7000, 8900 and 15000 do not set it and keep whatever value
            // CreateItem gives.
            table3item.IsHorizontal = true;
            // Throughout this method fabric piece 51 is paired with grading points numbered 13xx
            // and piece 52 with 23xx, so 1321 here corresponds to 2321 in the matching piece-52
            // entry.
            table3item.FabricPieceKey = new Key16(51);
            // The same ShapeTypeControlId value is written on every dimensioning item and every
            // grading point item in this method.
            table3item.ShapeTypeControlId = new Guid("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            // Each entry key is its measurement or formula key plus the fabric piece key: 5000 +
            // 51 = 5051 here and 5000 + 52 = 5052 for the next entry. All twelve keys in this
            // table differ, so no two entries written here share a key.
            table3item.Key = new Key16(5051);
            // Both entries of a pair share this measurement key and differ only in fabric piece,
            // item key and grading points.
            table3item.MeasurementKey = new Key16(5000);

            // Size-specific data is built on the item, bound to a size by its ShapeSizeId, and
            // then attached with AddSizeSpecificDimensioningData.
            var sizeDimData = table3item.CreateSizeSpecificDimensioningData();

            // Uses the same size identifier as SelectedShapeSizeId, so this data belongs to the
            // size that is later found or created in ShapeSizes.
            sizeDimData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

            // Piece 51's entry sets no correction, so CorrectionInCm and CorrectionInStitches keep
            // the values CreateSizeSpecificDimensioningData gives; the matching piece-52 entry
            // sets 1.5 cm and 9 stitches.
            table3item.AddSizeSpecificDimensioningData(sizeDimData);

            // Concrete dimensioning data names a start and an end grading point with a factor and
            // an offset; each one is created on the item, filled, then attached with
            // AddConcreteDimensioningData.
            var concrDimData = table3item.CreateConcreteDimensioningData();

            // 1321 and 1322 form a mirror pair in the grading point table written further down,
            // and so do 1323 and 1324 used by the second concrete entry of this item.
            concrDimData.StartGradingPointKey = new Key16(1321);
            concrDimData.EndGradingPointKey = new Key16(1322);
            // Every concrete entry in this method uses Factor 1; only the offsets vary between
            // entries, taking the values 0, -4, 4 and 6.
            concrDimData.Factor = 1;
            concrDimData.Offset = 0;

            table3item.AddConcreteDimensioningData(concrDimData);

            // An item can hold more than one concrete entry; the 5000, 5900 and 6100 entries hold
            // two each, while the 7000, 8900 and 15000 entries hold one.
            var concrDimData2 = table3item.CreateConcreteDimensioningData();

            concrDimData2.StartGradingPointKey = new Key16(1323);
            concrDimData2.EndGradingPointKey = new Key16(1324);
            concrDimData2.Factor = 1;
            concrDimData2.Offset = 0;

            table3item.AddConcreteDimensioningData(concrDimData2);

            // The piece-51 entry for measurement key 5000 is complete here; the next block writes
            // its piece-52 counterpart under key 5052.
            table3.AddOrSet(table3item);




            // Piece-52 counterpart of the previous entry: same measurement key 5000 and horizontal
            // flag, grading points moved from 13xx to 23xx, and a size-specific correction added.
            var table3item16 = table3.CreateItem();

            table3item16.IsHorizontal = true;
            table3item16.FabricPieceKey = new Key16(52);
            table3item16.ShapeTypeControlId = new Guid("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            table3item16.Key = new Key16(5052);
            table3item16.MeasurementKey = new Key16(5000);

            var sizeDimData16 = table3item16.CreateSizeSpecificDimensioningData();

            sizeDimData16.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            // Piece-52 entries for measurement keys 5000, 5900 and 6100 each carry a correction of
            // 1.5 cm and 9 stitches, while their piece-51 partners carry none; the 15000 formula
            // entries give both pieces 0.5 cm and 2 stitches.
            sizeDimData16.CorrectionInCm = 1.5;
            sizeDimData16.CorrectionInStitches = 9;

            table3item16.AddSizeSpecificDimensioningData(sizeDimData16);

            var concrDimData16 = table3item16.CreateConcreteDimensioningData();

            // 2321 and 2322 are 1321 and 1322 shifted by 1000, and they too form a mirror pair in
            // the grading point table.
            concrDimData16.StartGradingPointKey = new Key16(2321);
            concrDimData16.EndGradingPointKey = new Key16(2322);
            concrDimData16.Factor = 1;
            concrDimData16.Offset = 0;

            table3item16.AddConcreteDimensioningData(concrDimData16);

            // Second concrete entry for piece 52, spanning the mirror pair 2323 and 2324 with
            // factor 1 and no offset.
            var concrDimData16_2 = table3item16.CreateConcreteDimensioningData();

            concrDimData16_2.StartGradingPointKey = new Key16(2323);
            concrDimData16_2.EndGradingPointKey = new Key16(2324);
            concrDimData16_2.Factor = 1;
            concrDimData16_2.Offset = 0;

            table3item16.AddConcreteDimensioningData(concrDimData16_2);

            // After this call the 5000 pair is complete: keys 5051 and 5052.
            table3.AddOrSet(table3item16);


            // The 5900 pair follows the same layout as the 5000 pair, but its concrete entries
            // span grading points 1325–1326 and 1327–1328 instead of 1321–1322 and 1323–1324.
            var table3item17 = table3.CreateItem();

            table3item17.IsHorizontal = true;
            table3item17.FabricPieceKey = new Key16(51);
            table3item17.ShapeTypeControlId = new Guid("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            // 5900 + 51 = 5951, following the same key rule as the other entries.
            table3item17.Key = new Key16(5951);
            table3item17.MeasurementKey = new Key16(5900);

            var sizeDimData17 = table3item17.CreateSizeSpecificDimensioningData();

            sizeDimData17.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

            table3item17.AddSizeSpecificDimensioningData(sizeDimData17);

            var concrDimData17 = table3item17.CreateConcreteDimensioningData();

            // 1325/1326 and 1327/1328 are the remaining two mirror pairs of piece 51, so the 5000
            // and 5900 pairs together span all four mirror pairs.
            concrDimData17.StartGradingPointKey = new Key16(1325);
            concrDimData17.EndGradingPointKey = new Key16(1326);
            concrDimData17.Factor = 1;
            concrDimData17.Offset = 0;

            table3item17.AddConcreteDimensioningData(concrDimData17);

            var concrDimData17_2 = table3item17.CreateConcreteDimensioningData();

            concrDimData17_2.StartGradingPointKey = new Key16(1327);
            concrDimData17_2.EndGradingPointKey = new Key16(1328);
            concrDimData17_2.Factor = 1;
            concrDimData17_2.Offset = 0;

            table3item17.AddConcreteDimensioningData(concrDimData17_2);

            // Piece-51 entry for measurement key 5900 stored under key 5951.
            table3.AddOrSet(table3item17);

            // Piece-52 counterpart for measurement key 5900, with key 5952, grading points
            // 2325–2328 and the 1.5 cm / 9 stitch correction.
            var table3item18 = table3.CreateItem();

            table3item18.IsHorizontal = true;
            table3item18.FabricPieceKey = new Key16(52);
            table3item18.ShapeTypeControlId = new Guid("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            table3item18.Key = new Key16(5952);
            table3item18.MeasurementKey = new Key16(5900);

            var sizeDimData18 = table3item18.CreateSizeSpecificDimensioningData();

            sizeDimData18.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            // Same correction as the other piece-52 entries for measurement keys 5000, 5900 and
            // 6100.
            sizeDimData18.CorrectionInCm = 1.5;
            sizeDimData18.CorrectionInStitches = 9;

            table3item18.AddSizeSpecificDimensioningData(sizeDimData18);

            var concrDimData18 = table3item18.CreateConcreteDimensioningData();

            concrDimData18.StartGradingPointKey = new Key16(2325);
            concrDimData18.EndGradingPointKey = new Key16(2326);
            concrDimData18.Factor = 1;
            concrDimData18.Offset = 0;

            table3item18.AddConcreteDimensioningData(concrDimData18);

            var concrDimData18_2 = table3item18.CreateConcreteDimensioningData();

            concrDimData18_2.StartGradingPointKey = new Key16(2327);
            concrDimData18_2.EndGradingPointKey = new Key16(2328);
            concrDimData18_2.Factor = 1;
            concrDimData18_2.Offset = 0;

            table3item18.AddConcreteDimensioningData(concrDimData18_2);

            // The 5900 pair is complete with keys 5951 and 5952.
            table3.AddOrSet(table3item18);



            // The 6100 pair uses grading points 1301–1304 and 2301–2304; none of these receive
            // entries in the grading point table written by this method.
            var table3item19 = table3.CreateItem();

            table3item19.IsHorizontal = true;
            table3item19.FabricPieceKey = new Key16(51);
            table3item19.ShapeTypeControlId = new Guid("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            // 6100 + 51 = 6151.
            table3item19.Key = new Key16(6151);
            table3item19.MeasurementKey = new Key16(6100);

            var sizeDimData19 = table3item19.CreateSizeSpecificDimensioningData();

            sizeDimData19.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

            table3item19.AddSizeSpecificDimensioningData(sizeDimData19);

            var concrDimData19 = table3item19.CreateConcreteDimensioningData();

            // First concrete entry of the 6100 pair, the only one in that pair with a nonzero
            // offset.
            concrDimData19.StartGradingPointKey = new Key16(1301);
            concrDimData19.EndGradingPointKey = new Key16(1302);
            concrDimData19.Factor = 1;
            // Offset -4.0 applies only to the 1301–1302 span; the second span 1303–1304 keeps
            // offset 0.
            concrDimData19.Offset = -4.0;

            table3item19.AddConcreteDimensioningData(concrDimData19);

            var concrDimData19_2 = table3item19.CreateConcreteDimensioningData();

            concrDimData19_2.StartGradingPointKey = new Key16(1303);
            concrDimData19_2.EndGradingPointKey = new Key16(1304);
            concrDimData19_2.Factor = 1;
            concrDimData19_2.Offset = 0;

            table3item19.AddConcreteDimensioningData(concrDimData19_2);

            // Piece-51 entry for measurement key 6100 stored under key 6151.
            table3.AddOrSet(table3item19);

            // Piece-52 counterpart of the 6100 entry, key 6152, with the same -4.0 offset on its
            // first span and the 1.5 cm / 9 stitch correction.
            var table3item20 = table3.CreateItem();

            table3item20.IsHorizontal = true;
            table3item20.FabricPieceKey = new Key16(52);
            table3item20.ShapeTypeControlId = new Guid("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            table3item20.Key = new Key16(6152);
            table3item20.MeasurementKey = new Key16(6100);

            var sizeDimData20 = table3item20.CreateSizeSpecificDimensioningData();

            sizeDimData20.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeDimData20.CorrectionInCm = 1.5;
            sizeDimData20.CorrectionInStitches = 9;

            table3item20.AddSizeSpecificDimensioningData(sizeDimData20);

            var concrDimData20 = table3item20.CreateConcreteDimensioningData();

            concrDimData20.StartGradingPointKey = new Key16(2301);
            concrDimData20.EndGradingPointKey = new Key16(2302);
            concrDimData20.Factor = 1;
            // Matches the -4.0 offset of the piece-51 partner, so both pieces are dimensioned
            // alike for this measurement.
            concrDimData20.Offset = -4.0;

            table3item20.AddConcreteDimensioningData(concrDimData20);

            var concrDimData20_2 = table3item20.CreateConcreteDimensioningData();

            concrDimData20_2.StartGradingPointKey = new Key16(2303);
            concrDimData20_2.EndGradingPointKey = new Key16(2304);
            concrDimData20_2.Factor = 1;
            concrDimData20_2.Offset = 0;

            table3item20.AddConcreteDimensioningData(concrDimData20_2);

            // The 6100 pair is complete with keys 6151 and 6152.
            table3.AddOrSet(table3item20);



            // From here on the entries set no IsHorizontal value and carry one concrete entry
            // each; this pair uses measurement key 7000.
            var table3item21 = table3.CreateItem();

            table3item21.FabricPieceKey = new Key16(51);
            table3item21.ShapeTypeControlId = new Guid("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            // 7000 + 51 = 7051.
            table3item21.Key = new Key16(7051);
            table3item21.MeasurementKey = new Key16(7000);

            var sizeDimData21 = table3item21.CreateSizeSpecificDimensioningData();

            sizeDimData21.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

            table3item21.AddSizeSpecificDimensioningData(sizeDimData21);

            var concrDimData21 = table3item21.CreateConcreteDimensioningData();

            concrDimData21.StartGradingPointKey = new Key16(1326);
            concrDimData21.EndGradingPointKey = new Key16(1328);
            concrDimData21.Factor = 1;
            // Offset 6.0 is the largest offset used in this method; the piece-52 partner uses the
            // same value.
            concrDimData21.Offset = 6.0;

            table3item21.AddConcreteDimensioningData(concrDimData21);

            // Piece-51 entry for measurement key 7000 stored under key 7051.
            table3.AddOrSet(table3item21);

            // Piece-52 counterpart, key 7052, spanning 2326 to 2328 with the same 6.0 offset and
            // no size correction.
            var table3item22 = table3.CreateItem();

            table3item22.FabricPieceKey = new Key16(52);
            table3item22.ShapeTypeControlId = new Guid("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            table3item22.Key = new Key16(7052);
            table3item22.MeasurementKey = new Key16(7000);

            var sizeDimData22 = table3item22.CreateSizeSpecificDimensioningData();

            sizeDimData22.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

            table3item22.AddSizeSpecificDimensioningData(sizeDimData22);

            var concrDimData22 = table3item22.CreateConcreteDimensioningData();

            // 2326 and 2328 are 1326 and 1328 shifted by 1000.
            concrDimData22.StartGradingPointKey = new Key16(2326);
            concrDimData22.EndGradingPointKey = new Key16(2328);
            concrDimData22.Factor = 1;
            concrDimData22.Offset = 6.0;

            table3item22.AddConcreteDimensioningData(concrDimData22);

            // The 7000 pair is complete with keys 7051 and 7052.
            table3.AddOrSet(table3item22);

            // The 8900 pair measures between the two points of a single mirror pair in reverse key
            // order.
            var table3item23 = table3.CreateItem();

            table3item23.FabricPieceKey = new Key16(51);
            table3item23.ShapeTypeControlId = new Guid("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            // 8900 + 51 = 8951.
            table3item23.Key = new Key16(8951);
            table3item23.MeasurementKey = new Key16(8900);

            var sizeDimData23 = table3item23.CreateSizeSpecificDimensioningData();

            sizeDimData23.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

            table3item23.AddSizeSpecificDimensioningData(sizeDimData23);

            var concrDimData23 = table3item23.CreateConcreteDimensioningData();

            // Here the start key is the higher one, 1324, and the end key is 1322; in every other
            // entry the start key is lower. Keep this order as written when editing, since the
            // shown code does not reveal whether direction matters.
            concrDimData23.StartGradingPointKey = new Key16(1324);
            concrDimData23.EndGradingPointKey = new Key16(1322);
            concrDimData23.Factor = 1;
            // Offset 4.0 on this single span; the piece-52 partner matches it.
            concrDimData23.Offset = 4.0;

            table3item23.AddConcreteDimensioningData(concrDimData23);

            // Piece-51 entry for measurement key 8900 stored under key 8951.
            table3.AddOrSet(table3item23);

            // Piece-52 counterpart, key 8952, spanning 2324 to 2322 in the same reversed order
            // with offset 4.0.
            var table3item24 = table3.CreateItem();

            table3item24.FabricPieceKey = new Key16(52);
            table3item24.ShapeTypeControlId = new Guid("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            table3item24.Key = new Key16(8952);
            table3item24.MeasurementKey = new Key16(8900);

            var sizeDimData24 = table3item24.CreateSizeSpecificDimensioningData();

            sizeDimData24.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

            table3item24.AddSizeSpecificDimensioningData(sizeDimData24);

            var concrDimData24 = table3item24.CreateConcreteDimensioningData();

            concrDimData24.StartGradingPointKey = new Key16(2324);
            concrDimData24.EndGradingPointKey = new Key16(2322);
            concrDimData24.Factor = 1;
            concrDimData24.Offset = 4.0;

            table3item24.AddConcreteDimensioningData(concrDimData24);

            // The 8900 pair is complete with keys 8951 and 8952.
            table3.AddOrSet(table3item24);



            // The 15000 pair sets FormulaKey instead of MeasurementKey; MeasurementKey is left at
            // whatever CreateItem gives. Its key still follows the same rule: 15000 + 51 = 15051.
            var table3item25 = table3.CreateItem();

            table3item25.FabricPieceKey = new Key16(51);
            table3item25.ShapeTypeControlId = new Guid("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            table3item25.Key = new Key16(15051);
            table3item25.FormulaKey = new Key16(15000);

            var sizeDimData25 = table3item25.CreateSizeSpecificDimensioningData();

            sizeDimData25.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            // This is the only pair where both pieces receive a correction, 0.5 cm and 2 stitches
            // each.
            sizeDimData25.CorrectionInCm = 0.5;
            sizeDimData25.CorrectionInStitches = 2;

            table3item25.AddSizeSpecificDimensioningData(sizeDimData25);

            var concrDimData25 = table3item25.CreateConcreteDimensioningData();

            // Spans from 1301, also used by the 6100 pair, to 1327, a point of the mirror pair
            // 1327/1328, with offset -4.0.
            concrDimData25.StartGradingPointKey = new Key16(1301);
            concrDimData25.EndGradingPointKey = new Key16(1327);
            concrDimData25.Factor = 1;
            concrDimData25.Offset = -4.0;

            table3item25.AddConcreteDimensioningData(concrDimData25);

            // Piece-51 entry for formula key 15000 stored under key 15051.
            table3.AddOrSet(table3item25);

            // Piece-52 counterpart, key 15052, same formula key, same correction and same -4.0
            // offset on the span 2301 to 2327.
            var table3item26 = table3.CreateItem();

            table3item26.FabricPieceKey = new Key16(52);
            table3item26.ShapeTypeControlId = new Guid("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            table3item26.Key = new Key16(15052);
            table3item26.FormulaKey = new Key16(15000);

            var sizeDimData26 = table3item26.CreateSizeSpecificDimensioningData();

            sizeDimData26.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeDimData26.CorrectionInCm = 0.5;
            sizeDimData26.CorrectionInStitches = 2;

            table3item26.AddSizeSpecificDimensioningData(sizeDimData26);

            var concrDimData26 = table3item26.CreateConcreteDimensioningData();

            concrDimData26.StartGradingPointKey = new Key16(2301);
            concrDimData26.EndGradingPointKey = new Key16(2327);
            concrDimData26.Factor = 1;
            concrDimData26.Offset = -4.0;

            table3item26.AddConcreteDimensioningData(concrDimData26);

            // Last of the twelve dimensioning entries; after this call the grading point table is
            // filled.
            table3.AddOrSet(table3item26);

            // Sixteen grading point entries follow, eight per piece. Each names a partner point
            // through a Mirror dependency on the vertical axis, and each partner names it back, so
            // the points form pairs: 1321/1322, 1323/1324, 1325/1326, 1327/1328 and the same with
            // 23xx.
            var table4 = shapeData.Grading.TableGradingPoint;

            // Each grading point item is created from the table, given its fabric piece and
            // dependency, then its control id and key, and only then passed to AddOrSet.
            var table4item1 = table4.CreateItem();

            table4item1.FabricPieceKey = new Key16(51);

            // The dependency comes from the item's own factory with the Mirror kind, is filled
            // with orientation and partner, and is attached with AddDependency; creating it alone
            // does not attach it in the code shown.
            var gradPointDependency1 = table4item1.CreateDependency(GradingPointDependendyKind.Mirror);
            gradPointDependency1.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            // Point 1327 names 1328 as its mirrored partner; the entry for 1328 further down names
            // 1327, closing the pair.
            gradPointDependency1.KindMirrorGradingPointMirrored = new Key16(1328);

            table4item1.AddDependency(gradPointDependency1);

            table4item1.ShapeTypeControlId = new Guid("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            table4item1.Key = new Key16(1327);
            table4.AddOrSet(table4item1);


            // Point 1325 is paired with 1326; the variable is named gradPointDependency without a
            // number but plays the same role as the numbered ones.
            var table4item2 = table4.CreateItem();

            table4item2.FabricPieceKey = new Key16(51);

            var gradPointDependency = table4item2.CreateDependency(GradingPointDependendyKind.Mirror);
            gradPointDependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradPointDependency.KindMirrorGradingPointMirrored = new Key16(1326);

            table4item2.AddDependency(gradPointDependency);

            table4item2.ShapeTypeControlId = new Guid("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            table4item2.Key = new Key16(1325);
            table4.AddOrSet(table4item2);

            // Point 1323 is paired with 1324, the two points of the second concrete span of the
            // 5000 entries.
            var table4item3 = table4.CreateItem();

            table4item3.FabricPieceKey = new Key16(51);

            var gradPointDependency2 = table4item3.CreateDependency(GradingPointDependendyKind.Mirror);
            gradPointDependency2.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradPointDependency2.KindMirrorGradingPointMirrored = new Key16(1324);

            table4item3.AddDependency(gradPointDependency2);

            table4item3.ShapeTypeControlId = new Guid("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            table4item3.Key = new Key16(1323);
            table4.AddOrSet(table4item3);

            // Point 1321 is paired with 1322, the first span of the 5000 entries.
            var table4item4 = table4.CreateItem();

            table4item4.FabricPieceKey = new Key16(51);

            var gradPointDependency3 = table4item4.CreateDependency(GradingPointDependendyKind.Mirror);
            gradPointDependency3.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradPointDependency3.KindMirrorGradingPointMirrored = new Key16(1322);

            table4item4.AddDependency(gradPointDependency3);

            table4item4.ShapeTypeControlId = new Guid("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            table4item4.Key = new Key16(1321);
            table4.AddOrSet(table4item4);

            // The next four entries are the reverse half of each pair: 1328 back to 1327, 1326 to
            // 1325, 1324 to 1323 and 1322 to 1321. There is no gradPointDependency4; the numbering
            // skips from 3 to 5.
            var table4item5 = table4.CreateItem();

            table4item5.FabricPieceKey = new Key16(51);

            var gradPointDependency5 = table4item5.CreateDependency(GradingPointDependendyKind.Mirror);
            gradPointDependency5.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradPointDependency5.KindMirrorGradingPointMirrored = new Key16(1327);

            table4item5.AddDependency(gradPointDependency5);

            table4item5.ShapeTypeControlId = new Guid("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            table4item5.Key = new Key16(1328);
            table4.AddOrSet(table4item5);

            var table4item6 = table4.CreateItem();

            table4item6.FabricPieceKey = new Key16(51);

            var gradPointDependency6 = table4item6.CreateDependency(GradingPointDependendyKind.Mirror);
            gradPointDependency6.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradPointDependency6.KindMirrorGradingPointMirrored = new Key16(1325);

            table4item6.AddDependency(gradPointDependency6);

            table4item6.ShapeTypeControlId = new Guid("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            table4item6.Key = new Key16(1326);
            table4.AddOrSet(table4item6);

            var table4item7 = table4.CreateItem();

            table4item7.FabricPieceKey = new Key16(51);

            var gradPointDependency7 = table4item7.CreateDependency(GradingPointDependendyKind.Mirror);
            gradPointDependency7.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradPointDependency7.KindMirrorGradingPointMirrored = new Key16(1323);

            table4item7.AddDependency(gradPointDependency7);

            table4item7.ShapeTypeControlId = new Guid("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            table4item7.Key = new Key16(1324);
            table4.AddOrSet(table4item7);

            var table4item8 = table4.CreateItem();

            table4item8.FabricPieceKey = new Key16(51);

            var gradPointDependency8 = table4item8.CreateDependency(GradingPointDependendyKind.Mirror);
            gradPointDependency8.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradPointDependency8.KindMirrorGradingPointMirrored = new Key16(1321);

            table4item8.AddDependency(gradPointDependency8);

            table4item8.ShapeTypeControlId = new Guid("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            table4item8.Key = new Key16(1322);
            table4.AddOrSet(table4item8);


            // The piece-52 half repeats the same eight pairings with every key shifted by 1000, so
            // 2327 mirrors 2328 just as 1327 mirrors 1328.
            var table4item9 = table4.CreateItem();

            table4item9.FabricPieceKey = new Key16(52);

            var gradPointDependency9 = table4item9.CreateDependency(GradingPointDependendyKind.Mirror);
            gradPointDependency9.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradPointDependency9.KindMirrorGradingPointMirrored = new Key16(2328);

            table4item9.AddDependency(gradPointDependency9);

            table4item9.ShapeTypeControlId = new Guid("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            table4item9.Key = new Key16(2327);
            table4.AddOrSet(table4item9);


            var table4item10 = table4.CreateItem();

            table4item10.FabricPieceKey = new Key16(52);

            var gradPointDependency10 = table4item10.CreateDependency(GradingPointDependendyKind.Mirror);
            gradPointDependency10.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradPointDependency10.KindMirrorGradingPointMirrored = new Key16(2326);

            table4item10.AddDependency(gradPointDependency10);

            table4item10.ShapeTypeControlId = new Guid("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            table4item10.Key = new Key16(2325);
            table4.AddOrSet(table4item10);

            // Point 2323 is paired with 2324.
            var table4item11 = table4.CreateItem();

            table4item11.FabricPieceKey = new Key16(52);

            var gradPointDependency11 = table4item11.CreateDependency(GradingPointDependendyKind.Mirror);
            gradPointDependency11.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradPointDependency11.KindMirrorGradingPointMirrored = new Key16(2324);

            table4item11.AddDependency(gradPointDependency11);

            table4item11.ShapeTypeControlId = new Guid("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            table4item11.Key = new Key16(2323);
            table4.AddOrSet(table4item11);

            // Point 2321 is paired with 2322.
            var table4item12 = table4.CreateItem();

            table4item12.FabricPieceKey = new Key16(52);

            var gradPointDependency12 = table4item12.CreateDependency(GradingPointDependendyKind.Mirror);
            gradPointDependency12.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradPointDependency12.KindMirrorGradingPointMirrored = new Key16(2322);

            table4item12.AddDependency(gradPointDependency12);

            table4item12.ShapeTypeControlId = new Guid("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            table4item12.Key = new Key16(2321);
            table4.AddOrSet(table4item12);

            // Reverse halves of the piece-52 pairs begin here, 2328 back to 2327.
            var table4item13 = table4.CreateItem();

            table4item13.FabricPieceKey = new Key16(52);

            var gradPointDependency13 = table4item13.CreateDependency(GradingPointDependendyKind.Mirror);
            gradPointDependency13.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradPointDependency13.KindMirrorGradingPointMirrored = new Key16(2327);

            table4item13.AddDependency(gradPointDependency13);

            table4item13.ShapeTypeControlId = new Guid("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            table4item13.Key = new Key16(2328);
            table4.AddOrSet(table4item13);

            var table4item14 = table4.CreateItem();

            table4item14.FabricPieceKey = new Key16(52);

            var gradPointDependency14 = table4item14.CreateDependency(GradingPointDependendyKind.Mirror);
            gradPointDependency14.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradPointDependency14.KindMirrorGradingPointMirrored = new Key16(2325);

            table4item14.AddDependency(gradPointDependency14);

            table4item14.ShapeTypeControlId = new Guid("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            table4item14.Key = new Key16(2326);
            table4.AddOrSet(table4item14);

            var table4item15 = table4.CreateItem();

            table4item15.FabricPieceKey = new Key16(52);

            var gradPointDependency15 = table4item15.CreateDependency(GradingPointDependendyKind.Mirror);
            gradPointDependency15.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradPointDependency15.KindMirrorGradingPointMirrored = new Key16(2323);

            table4item15.AddDependency(gradPointDependency15);

            table4item15.ShapeTypeControlId = new Guid("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            table4item15.Key = new Key16(2324);
            table4.AddOrSet(table4item15);

            var table4item16 = table4.CreateItem();

            table4item16.FabricPieceKey = new Key16(52);

            var gradPointDependency16 = table4item16.CreateDependency(GradingPointDependendyKind.Mirror);
            gradPointDependency16.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradPointDependency16.KindMirrorGradingPointMirrored = new Key16(2321);

            table4item16.AddDependency(gradPointDependency16);

            table4item16.ShapeTypeControlId = new Guid("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            table4item16.Key = new Key16(2322);
            // Last of the sixteen grading point entries; all keys 1321–1328 and 2321–2328 now have
            // a mirror partner.
            table4.AddOrSet(table4item16);


            // Looks up the size by the same Guid used for SelectedShapeSizeId; FirstOrDefault
            // returns null when no size in ShapeSizes has that Id.
            var singleShapeNo1 = shapeData.ShapeSizes
                                                       .FirstOrDefault(size => size.Id == new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"));

            // When the size is missing it is created here, so the code below can rely on
            // singleShapeNo1 being non-null.
            if (singleShapeNo1 == null)
            {
                // The new size gets the name string "M", is marked as base with IsBase and
                // receives the same Id that the lookup searched for.
                singleShapeNo1 = shapeData.CreateShapeSize("M");
                singleShapeNo1.IsBase = true;
                singleShapeNo1.Id = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            }

            // Decides per fabric piece whether to build a whole new single shape or extend the one
            // already present. The test compares the int Key inside FabricPieceKey with 51.
            if (!singleShapeNo1.SingleShapes.Any(siSh => siSh.FabricPieceKey.Key== 51))
            {
                // The new single shape is created for this size; its fabric piece, input type and
                // dimension are set on the following lines.
                var shapeShape = shapeData.CreateNewSingleShape(singleShapeNo1);
                // The base element is created before BaseShapeElement is read below, where the
                // eight line keys are attached to it.
                shapeShape.CreateBaseShapeElement();
                // Both fabric pieces receive the same SetDimension arguments, 150 and 187.
                shapeShape.SetDimension(150, 187);
                shapeShape.ShapeInputType = ShapeInputType.Grading;
                shapeShape.FabricPieceKey = new Key16(51);
                var shapeRItem = shapeShape.BaseShapeElement;
                // Geometry mirroring is set to None; the right-half lines are instead listed
                // explicitly as their own four shape lines.
                shapeRItem.GeometryMirrorType = MirrorKind.None;
                // Key order is 32700, 32500, 32300, 32100, then 32800, 32600, 32400, 32200. Each
                // key matches a shape line added to TableShapeLine below, and each line key comes
                // from its grading point: 1327 gives 32700, 1326 gives 32600.
                shapeRItem.AddShapeLineKey(new Key16(32700));
                shapeRItem.AddShapeLineKey(new Key16(32500));
                shapeRItem.AddShapeLineKey(new Key16(32300));
                shapeRItem.AddShapeLineKey(new Key16(32100));
                shapeRItem.AddShapeLineKey(new Key16(32800));
                shapeRItem.AddShapeLineKey(new Key16(32600));
                shapeRItem.AddShapeLineKey(new Key16(32400));
                shapeRItem.AddShapeLineKey(new Key16(32200));
                // The shape's line table receives eight items, one per key attached to the base
                // element; each is created, filled and then passed to AddOrSet.
                var tableShapeShapeLine = shapeShape.TableShapeLine;
                var lineRItem = tableShapeShapeLine.CreateItem();
                // Every line in this method uses AngularInsideForm as its main curve type.
                lineRItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                lineRItem.LineSteppingXInStitches = 0;
                lineRItem.LineSteppingYInStitches = 0;
                lineRItem.SteppingFactor = 0;
                // Narrowing lines have a negative X size, here -3 stitches and -1.0 cm, while
                // widening lines have a positive one, 6 stitches and 2.0 cm.
                lineRItem.LineSizeXInStitches = -3;
                lineRItem.LineSizeYInStitches = 41;
                lineRItem.LineSizeXInCm = -1.0;
                lineRItem.LineSizeYInCm = 13.5;
                lineRItem.SteppingFactorHandKnitting = 0;
                // The four lines with zero stepping and SteppingFactor 0 carry a line function:
                // 32700 and 32800 narrowing, 32300 and 32400 widening.
                lineRItem.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                lineRItem.IsDynamicLineFunction = true;
                // Links this line to grading point 1327, the point that is mirrored with 1328 and
                // used at the end of the 15000 formula span.
                lineRItem.GradingPointKey = new Key16(1327);
                lineRItem.Key = new Key16(32700);
                lineRItem.ItemColor = new DataColor("#ff80ff00");
                tableShapeShapeLine.AddOrSet(lineRItem);
                // The same variable is reused for the next line; the previous item has already
                // been passed to AddOrSet.
                lineRItem = tableShapeShapeLine.CreateItem();
                lineRItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                lineRItem.LineSteppingXInStitches = 0;
                // Stepping Y equals size Y, 9 stitches, with zero X size; this line sets no
                // SteppingFactor and no ShapeLineFunctionType, so those keep the values CreateItem
                // gives.
                lineRItem.LineSteppingYInStitches = 9;
                lineRItem.LineSizeXInStitches = 0;
                lineRItem.LineSizeYInStitches = 9;
                lineRItem.LineSizeXInCm = 0.0;
                lineRItem.LineSizeYInCm = 3.0;
                lineRItem.SteppingFactorHandKnitting = 0;
                lineRItem.IsDynamicLineFunction = true;
                lineRItem.GradingPointKey = new Key16(1325);
                lineRItem.Key = new Key16(32500);
                lineRItem.ItemColor = new DataColor("#ff00c0ff");
                tableShapeShapeLine.AddOrSet(lineRItem);
                lineRItem = tableShapeShapeLine.CreateItem();
                lineRItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                lineRItem.LineSteppingXInStitches = 0;
                lineRItem.LineSteppingYInStitches = 0;
                lineRItem.SteppingFactor = 0;
                // 6 stitches over 42 rows, 2.0 cm by 14.0 cm for piece 51; piece 52 uses 6 over 48
                // and 1.9 cm by 12.3 cm.
                lineRItem.LineSizeXInStitches = 6;
                lineRItem.LineSizeYInStitches = 42;
                lineRItem.LineSizeXInCm = 2.0;
                lineRItem.LineSizeYInCm = 14.0;
                lineRItem.SteppingFactorHandKnitting = 0;
                lineRItem.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
                lineRItem.IsDynamicLineFunction = true;
                lineRItem.GradingPointKey = new Key16(1323);
                lineRItem.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
                lineRItem.Key = new Key16(32300);
                lineRItem.ItemColor = new DataColor("#ff4040e0");
                tableShapeShapeLine.AddOrSet(lineRItem);
                lineRItem = tableShapeShapeLine.CreateItem();
                lineRItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                lineRItem.LineSteppingXInStitches = 0;
                lineRItem.LineSteppingYInStitches = 11;
                lineRItem.LineSizeXInStitches = 0;
                lineRItem.LineSizeYInStitches = 11;
                lineRItem.LineSizeXInCm = 0.0;
                lineRItem.LineSizeYInCm = 3.5;
                lineRItem.SteppingFactorHandKnitting = 0;
                lineRItem.IsDynamicLineFunction = true;
                lineRItem.GradingPointKey = new Key16(1321);
                lineRItem.Key = new Key16(32100);
                lineRItem.ItemColor = new DataColor("#ff40a080");
                tableShapeShapeLine.AddOrSet(lineRItem);
                // The last four lines repeat the first four with LineLocationForMainLine set to
                // RightHalf and the mirror partner as grading point; the first four leave the
                // location at its default.
                lineRItem = tableShapeShapeLine.CreateItem();
                lineRItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                lineRItem.LineLocationForMainLine = LineLocation.RightHalf;
                lineRItem.LineSteppingXInStitches = 0;
                lineRItem.LineSteppingYInStitches = 0;
                lineRItem.SteppingFactor = 0;
                lineRItem.LineSizeXInStitches = -3;
                lineRItem.LineSizeYInStitches = 41;
                lineRItem.LineSizeXInCm = -1.0;
                lineRItem.LineSizeYInCm = 13.5;
                lineRItem.SteppingFactorHandKnitting = 0;
                lineRItem.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                lineRItem.IsDynamicLineFunction = true;
                lineRItem.GradingPointKey = new Key16(1328);
                lineRItem.Key = new Key16(32800);
                lineRItem.ItemColor = new DataColor("#ff808080");
                tableShapeShapeLine.AddOrSet(lineRItem);
                lineRItem = tableShapeShapeLine.CreateItem();
                lineRItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                lineRItem.LineLocationForMainLine = LineLocation.RightHalf;
                lineRItem.LineSteppingXInStitches = 0;
                lineRItem.LineSteppingYInStitches = 9;
                lineRItem.LineSizeXInStitches = 0;
                lineRItem.LineSizeYInStitches = 9;
                lineRItem.LineSizeXInCm = 0.0;
                lineRItem.LineSizeYInCm = 3.0;
                lineRItem.SteppingFactorHandKnitting = 0;
                lineRItem.IsDynamicLineFunction = true;
                lineRItem.GradingPointKey = new Key16(1326);
                lineRItem.Key = new Key16(32600);
                lineRItem.ItemColor = new DataColor("#ffa0a0e0");
                tableShapeShapeLine.AddOrSet(lineRItem);
                lineRItem = tableShapeShapeLine.CreateItem();
                lineRItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                lineRItem.LineLocationForMainLine = LineLocation.RightHalf;
                lineRItem.LineSteppingXInStitches = 0;
                lineRItem.LineSteppingYInStitches = 0;
                lineRItem.SteppingFactor = 0;
                lineRItem.LineSizeXInStitches = 6;
                lineRItem.LineSizeYInStitches = 42;
                lineRItem.LineSizeXInCm = 2.0;
                lineRItem.LineSizeYInCm = 14.0;
                lineRItem.SteppingFactorHandKnitting = 0;
                lineRItem.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
                lineRItem.IsDynamicLineFunction = true;
                lineRItem.GradingPointKey = new Key16(1324);
                lineRItem.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
                lineRItem.Key = new Key16(32400);
                lineRItem.ItemColor = new DataColor("#ff408080");
                tableShapeShapeLine.AddOrSet(lineRItem);
                lineRItem = tableShapeShapeLine.CreateItem();
                lineRItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                lineRItem.LineLocationForMainLine = LineLocation.RightHalf;
                lineRItem.LineSteppingXInStitches = 0;
                lineRItem.LineSteppingYInStitches = 11;
                lineRItem.LineSizeXInStitches = 0;
                lineRItem.LineSizeYInStitches = 11;
                lineRItem.LineSizeXInCm = 0.0;
                lineRItem.LineSizeYInCm = 3.5;
                lineRItem.SteppingFactorHandKnitting = 0;
                lineRItem.IsDynamicLineFunction = true;
                lineRItem.GradingPointKey = new Key16(1322);
                lineRItem.Key = new Key16(32200);
                lineRItem.ItemColor = new DataColor("#ffd09800");
                tableShapeShapeLine.AddOrSet(lineRItem);
            }
            else
            {
                // This branch runs when piece 51 already exists. Any returned true for the same
                // predicate, so this lookup finds a shape and currentSS is not null.
                var currentSS = singleShapeNo1.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 51);
                var lineRItem = currentSS.BaseShapeElement;
                // Picks the first existing line key that is a multiple of 200, such as 32600
                // (32600 % 200 = 0), and not one like 32700 (remainder 100). It is computed before
                // any key is added, so the new keys cannot be picked. If no key matches,
                // FirstOrDefault returns the default value of the key type.
                var maxListKeyI = lineRItem.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0);
                // All four left-half keys are inserted relative to the same anchor key, in the
                // order 32700, 32500, 32300, 32100.
                lineRItem.InsertShapeLineKey(new Key16(32700), maxListKeyI);
                lineRItem.InsertShapeLineKey(new Key16(32500), maxListKeyI);
                lineRItem.InsertShapeLineKey(new Key16(32300), maxListKeyI);
                lineRItem.InsertShapeLineKey(new Key16(32100), maxListKeyI);
                // The four right-half keys are appended at the end instead of being inserted at
                // the anchor.
                lineRItem.AddShapeLineKey(new Key16(32800));
                lineRItem.AddShapeLineKey(new Key16(32600));
                lineRItem.AddShapeLineKey(new Key16(32400));
                lineRItem.AddShapeLineKey(new Key16(32200));

                // The line items written here have the same keys and values as in the new-shape
                // branch for piece 51, so both branches leave equal line data in the table.
                var tableShapeShapeLine = currentSS.TableShapeLine;
                // A separate variable, lineRItem2, is used because lineRItem in this branch holds
                // the base element.
                var lineRItem2 = tableShapeShapeLine.CreateItem();
                lineRItem2.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                lineRItem2.LineSteppingXInStitches = 0;
                lineRItem2.LineSteppingYInStitches = 0;
                lineRItem2.SteppingFactor = 0;
                lineRItem2.LineSizeXInStitches = -3;
                lineRItem2.LineSizeYInStitches = 41;
                lineRItem2.LineSizeXInCm = -1.0;
                lineRItem2.LineSizeYInCm = 13.5;
                lineRItem2.SteppingFactorHandKnitting = 0;
                lineRItem2.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                lineRItem2.IsDynamicLineFunction = true;
                lineRItem2.GradingPointKey = new Key16(1327);
                lineRItem2.Key = new Key16(32700);
                lineRItem2.ItemColor = new DataColor("#ff80ff00");
                tableShapeShapeLine.AddOrSet(lineRItem2);
                lineRItem2 = tableShapeShapeLine.CreateItem();
                lineRItem2.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                lineRItem2.LineSteppingXInStitches = 0;
                lineRItem2.LineSteppingYInStitches = 9;
                lineRItem2.LineSizeXInStitches = 0;
                lineRItem2.LineSizeYInStitches = 9;
                lineRItem2.LineSizeXInCm = 0.0;
                lineRItem2.LineSizeYInCm = 3.0;
                lineRItem2.SteppingFactorHandKnitting = 0;
                lineRItem2.IsDynamicLineFunction = true;
                lineRItem2.GradingPointKey = new Key16(1325);
                lineRItem2.Key = new Key16(32500);
                lineRItem2.ItemColor = new DataColor("#ff00c0ff");
                tableShapeShapeLine.AddOrSet(lineRItem2);
                lineRItem2 = tableShapeShapeLine.CreateItem();
                lineRItem2.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                lineRItem2.LineSteppingXInStitches = 0;
                lineRItem2.LineSteppingYInStitches = 0;
                lineRItem2.SteppingFactor = 0;
                lineRItem2.LineSizeXInStitches = 6;
                lineRItem2.LineSizeYInStitches = 42;
                lineRItem2.LineSizeXInCm = 2.0;
                lineRItem2.LineSizeYInCm = 14.0;
                lineRItem2.SteppingFactorHandKnitting = 0;
                lineRItem2.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
                lineRItem2.IsDynamicLineFunction = true;
                lineRItem2.GradingPointKey = new Key16(1323);
                lineRItem2.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
                lineRItem2.Key = new Key16(32300);
                lineRItem2.ItemColor = new DataColor("#ff4040e0");
                tableShapeShapeLine.AddOrSet(lineRItem2);
                lineRItem2 = tableShapeShapeLine.CreateItem();
                lineRItem2.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                lineRItem2.LineSteppingXInStitches = 0;
                lineRItem2.LineSteppingYInStitches = 11;
                lineRItem2.LineSizeXInStitches = 0;
                lineRItem2.LineSizeYInStitches = 11;
                lineRItem2.LineSizeXInCm = 0.0;
                lineRItem2.LineSizeYInCm = 3.5;
                lineRItem2.SteppingFactorHandKnitting = 0;
                lineRItem2.IsDynamicLineFunction = true;
                lineRItem2.GradingPointKey = new Key16(1321);
                lineRItem2.Key = new Key16(32100);
                lineRItem2.ItemColor = new DataColor("#ff40a080");
                tableShapeShapeLine.AddOrSet(lineRItem2);
                lineRItem2 = tableShapeShapeLine.CreateItem();
                lineRItem2.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                lineRItem2.LineLocationForMainLine = LineLocation.RightHalf;
                lineRItem2.LineSteppingXInStitches = 0;
                lineRItem2.LineSteppingYInStitches = 0;
                lineRItem2.SteppingFactor = 0;
                lineRItem2.LineSizeXInStitches = -3;
                lineRItem2.LineSizeYInStitches = 41;
                lineRItem2.LineSizeXInCm = -1.0;
                lineRItem2.LineSizeYInCm = 13.5;
                lineRItem2.SteppingFactorHandKnitting = 0;
                lineRItem2.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                lineRItem2.IsDynamicLineFunction = true;
                lineRItem2.GradingPointKey = new Key16(1328);
                lineRItem2.Key = new Key16(32800);
                lineRItem2.ItemColor = new DataColor("#ff808080");
                tableShapeShapeLine.AddOrSet(lineRItem2);
                lineRItem2 = tableShapeShapeLine.CreateItem();
                lineRItem2.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                lineRItem2.LineLocationForMainLine = LineLocation.RightHalf;
                lineRItem2.LineSteppingXInStitches = 0;
                lineRItem2.LineSteppingYInStitches = 9;
                lineRItem2.LineSizeXInStitches = 0;
                lineRItem2.LineSizeYInStitches = 9;
                lineRItem2.LineSizeXInCm = 0.0;
                lineRItem2.LineSizeYInCm = 3.0;
                lineRItem2.SteppingFactorHandKnitting = 0;
                lineRItem2.IsDynamicLineFunction = true;
                lineRItem2.GradingPointKey = new Key16(1326);
                lineRItem2.Key = new Key16(32600);
                lineRItem2.ItemColor = new DataColor("#ffa0a0e0");
                tableShapeShapeLine.AddOrSet(lineRItem2);
                lineRItem2 = tableShapeShapeLine.CreateItem();
                lineRItem2.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                lineRItem2.LineLocationForMainLine = LineLocation.RightHalf;
                lineRItem2.LineSteppingXInStitches = 0;
                lineRItem2.LineSteppingYInStitches = 0;
                lineRItem2.SteppingFactor = 0;
                lineRItem2.LineSizeXInStitches = 6;
                lineRItem2.LineSizeYInStitches = 42;
                lineRItem2.LineSizeXInCm = 2.0;
                lineRItem2.LineSizeYInCm = 14.0;
                lineRItem2.SteppingFactorHandKnitting = 0;
                lineRItem2.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
                lineRItem2.IsDynamicLineFunction = true;
                lineRItem2.GradingPointKey = new Key16(1324);
                lineRItem2.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
                lineRItem2.Key = new Key16(32400);
                lineRItem2.ItemColor = new DataColor("#ff408080");
                tableShapeShapeLine.AddOrSet(lineRItem2);
                lineRItem2 = tableShapeShapeLine.CreateItem();
                lineRItem2.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                lineRItem2.LineLocationForMainLine = LineLocation.RightHalf;
                lineRItem2.LineSteppingXInStitches = 0;
                lineRItem2.LineSteppingYInStitches = 11;
                lineRItem2.LineSizeXInStitches = 0;
                lineRItem2.LineSizeYInStitches = 11;
                lineRItem2.LineSizeXInCm = 0.0;
                lineRItem2.LineSizeYInCm = 3.5;
                lineRItem2.SteppingFactorHandKnitting = 0;
                lineRItem2.IsDynamicLineFunction = true;
                lineRItem2.GradingPointKey = new Key16(1322);
                lineRItem2.Key = new Key16(32200);
                lineRItem2.ItemColor = new DataColor("#ffd09800");
                // Last piece-51 line in the extend branch; the table now holds all eight keys that
                // were attached to the base element above.
                tableShapeShapeLine.AddOrSet(lineRItem2);

            }
            // Same decision for fabric piece 52, made against the size's shapes after piece 51 has
            // been handled.
            if (!singleShapeNo1.SingleShapes.Any(siSh => siSh.FabricPieceKey.Key == 52))
            {
                // New single shape for piece 52, built in the same order and with the same
                // dimension and key list as piece 51.
                var shapeShape = shapeData.CreateNewSingleShape(singleShapeNo1);
                shapeShape.CreateBaseShapeElement();
                shapeShape.SetDimension(150, 187);
                shapeShape.ShapeInputType = ShapeInputType.Grading;
                shapeShape.FabricPieceKey = new Key16(52);
                var shapeRItem = shapeShape.BaseShapeElement;
                shapeRItem.GeometryMirrorType = MirrorKind.None;
                shapeRItem.AddShapeLineKey(new Key16(32700));
                shapeRItem.AddShapeLineKey(new Key16(32500));
                shapeRItem.AddShapeLineKey(new Key16(32300));
                shapeRItem.AddShapeLineKey(new Key16(32100));
                shapeRItem.AddShapeLineKey(new Key16(32800));
                shapeRItem.AddShapeLineKey(new Key16(32600));
                shapeRItem.AddShapeLineKey(new Key16(32400));
                shapeRItem.AddShapeLineKey(new Key16(32200));
                var tableShapeShapeLine = shapeShape.TableShapeLine;
                var lineRItem = tableShapeShapeLine.CreateItem();
                lineRItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                lineRItem.LineSteppingXInStitches = 0;
                lineRItem.LineSteppingYInStitches = 0;
                lineRItem.SteppingFactor = 0;
                lineRItem.LineSizeXInStitches = -3;
                lineRItem.LineSizeYInStitches = 41;
                // Piece 52 keeps the stitch sizes of piece 51 (-3 by 41) but uses -0.9 cm and 13.9
                // cm instead of -1.0 and 13.5.
                lineRItem.LineSizeXInCm = -0.9;
                lineRItem.LineSizeYInCm = 13.9;
                lineRItem.SteppingFactorHandKnitting = 0;
                lineRItem.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                lineRItem.IsDynamicLineFunction = true;
                // Piece-52 lines point to grading points 23xx; the line keys stay 32100–32800, the
                // same as for piece 51.
                lineRItem.GradingPointKey = new Key16(2327);
                lineRItem.Key = new Key16(32700);
                lineRItem.ItemColor = new DataColor("#ff80ff00");
                tableShapeShapeLine.AddOrSet(lineRItem);
                lineRItem = tableShapeShapeLine.CreateItem();
                lineRItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                lineRItem.LineSteppingXInStitches = 0;
                lineRItem.LineSteppingYInStitches = 9;
                lineRItem.LineSizeXInStitches = 0;
                lineRItem.LineSizeYInStitches = 9;
                lineRItem.LineSizeXInCm = 0.0;
                // 3.2 cm here against 3.0 cm for piece 51, with the same 9 stitches.
                lineRItem.LineSizeYInCm = 3.2;
                lineRItem.SteppingFactorHandKnitting = 0;
                lineRItem.IsDynamicLineFunction = true;
                lineRItem.GradingPointKey = new Key16(2325);
                lineRItem.Key = new Key16(32500);
                lineRItem.ItemColor = new DataColor("#ff00c0ff");
                tableShapeShapeLine.AddOrSet(lineRItem);
                lineRItem = tableShapeShapeLine.CreateItem();
                lineRItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                lineRItem.LineSteppingXInStitches = 0;
                lineRItem.LineSteppingYInStitches = 0;
                lineRItem.SteppingFactor = 0;
                lineRItem.LineSizeXInStitches = 6;
                // 48 rows here against 42 for piece 51, with 1.9 cm by 12.3 cm.
                lineRItem.LineSizeYInStitches = 48;
                lineRItem.LineSizeXInCm = 1.9;
                lineRItem.LineSizeYInCm = 12.3;
                lineRItem.SteppingFactorHandKnitting = 0;
                lineRItem.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
                lineRItem.IsDynamicLineFunction = true;
                lineRItem.GradingPointKey = new Key16(2323);
                lineRItem.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
                lineRItem.Key = new Key16(32300);
                lineRItem.ItemColor = new DataColor("#ff4040e0");
                tableShapeShapeLine.AddOrSet(lineRItem);
                lineRItem = tableShapeShapeLine.CreateItem();
                lineRItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                lineRItem.LineSteppingXInStitches = 0;
                lineRItem.LineSteppingYInStitches = 11;
                lineRItem.LineSizeXInStitches = 0;
                lineRItem.LineSizeYInStitches = 11;
                lineRItem.LineSizeXInCm = 0.0;
                // This line keeps the piece-51 values of 11 stitches and 3.5 cm.
                lineRItem.LineSizeYInCm = 3.5;
                lineRItem.SteppingFactorHandKnitting = 0;
                lineRItem.IsDynamicLineFunction = true;
                lineRItem.GradingPointKey = new Key16(2321);
                lineRItem.Key = new Key16(32100);
                lineRItem.ItemColor = new DataColor("#ff40a080");
                tableShapeShapeLine.AddOrSet(lineRItem);
                // Right-half lines for piece 52 begin here and repeat the left-half values with
                // RightHalf location and the mirrored grading points.
                lineRItem = tableShapeShapeLine.CreateItem();
                lineRItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                lineRItem.LineLocationForMainLine = LineLocation.RightHalf;
                lineRItem.LineSteppingXInStitches = 0;
                lineRItem.LineSteppingYInStitches = 0;
                lineRItem.SteppingFactor = 0;
                lineRItem.LineSizeXInStitches = -3;
                lineRItem.LineSizeYInStitches = 41;
                lineRItem.LineSizeXInCm = -0.9;
                lineRItem.LineSizeYInCm = 13.9;
                lineRItem.SteppingFactorHandKnitting = 0;
                lineRItem.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                lineRItem.IsDynamicLineFunction = true;
                lineRItem.GradingPointKey = new Key16(2328);
                lineRItem.Key = new Key16(32800);
                lineRItem.ItemColor = new DataColor("#ff808080");
                tableShapeShapeLine.AddOrSet(lineRItem);
                lineRItem = tableShapeShapeLine.CreateItem();
                lineRItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                lineRItem.LineLocationForMainLine = LineLocation.RightHalf;
                lineRItem.LineSteppingXInStitches = 0;
                lineRItem.LineSteppingYInStitches = 9;
                lineRItem.LineSizeXInStitches = 0;
                lineRItem.LineSizeYInStitches = 9;
                lineRItem.LineSizeXInCm = 0.0;
                lineRItem.LineSizeYInCm = 3.2;
                lineRItem.SteppingFactorHandKnitting = 0;
                lineRItem.IsDynamicLineFunction = true;
                lineRItem.GradingPointKey = new Key16(2326);
                lineRItem.Key = new Key16(32600);
                lineRItem.ItemColor = new DataColor("#ffa0a0e0");
                tableShapeShapeLine.AddOrSet(lineRItem);
                lineRItem = tableShapeShapeLine.CreateItem();
                lineRItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                lineRItem.LineLocationForMainLine = LineLocation.RightHalf;
                lineRItem.LineSteppingXInStitches = 0;
                lineRItem.LineSteppingYInStitches = 0;
                lineRItem.SteppingFactor = 0;
                lineRItem.LineSizeXInStitches = 6;
                lineRItem.LineSizeYInStitches = 48;
                lineRItem.LineSizeXInCm = 1.9;
                lineRItem.LineSizeYInCm = 12.3;
                lineRItem.SteppingFactorHandKnitting = 0;
                lineRItem.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
                lineRItem.IsDynamicLineFunction = true;
                lineRItem.GradingPointKey = new Key16(2324);
                lineRItem.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
                lineRItem.Key = new Key16(32400);
                lineRItem.ItemColor = new DataColor("#ff408080");
                tableShapeShapeLine.AddOrSet(lineRItem);
                lineRItem = tableShapeShapeLine.CreateItem();
                lineRItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                lineRItem.LineLocationForMainLine = LineLocation.RightHalf;
                lineRItem.LineSteppingXInStitches = 0;
                lineRItem.LineSteppingYInStitches = 11;
                lineRItem.LineSizeXInStitches = 0;
                lineRItem.LineSizeYInStitches = 11;
                lineRItem.LineSizeXInCm = 0.0;
                lineRItem.LineSizeYInCm = 3.5;
                lineRItem.SteppingFactorHandKnitting = 0;
                lineRItem.IsDynamicLineFunction = true;
                lineRItem.GradingPointKey = new Key16(2322);
                lineRItem.Key = new Key16(32200);
                lineRItem.ItemColor = new DataColor("#ffd09800");
                // Last line of the new piece-52 shape; the table now holds all eight keys attached
                // to its base element.
                tableShapeShapeLine.AddOrSet(lineRItem);
            }
            else
            {
                // Runs when piece 52 already exists; the preceding Any check guarantees the lookup
                // finds it.
                var currentSS = singleShapeNo1.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 52);
                var lineRItem = currentSS.BaseShapeElement;
                // Same anchor rule as for piece 51: the first existing key divisible by 200,
                // chosen before the new keys are added.
                var maxListKeyI = lineRItem.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0);
                lineRItem.InsertShapeLineKey(new Key16(32700), maxListKeyI);
                lineRItem.InsertShapeLineKey(new Key16(32500), maxListKeyI);
                lineRItem.InsertShapeLineKey(new Key16(32300), maxListKeyI);
                lineRItem.InsertShapeLineKey(new Key16(32100), maxListKeyI);
                // Right-half keys are appended after the inserted left-half keys, as for piece 51.
                lineRItem.AddShapeLineKey(new Key16(32800));
                lineRItem.AddShapeLineKey(new Key16(32600));
                lineRItem.AddShapeLineKey(new Key16(32400));
                lineRItem.AddShapeLineKey(new Key16(32200));

                // Line values in this branch match the new-shape branch for piece 52, including
                // the 0.9, 13.9, 3.2 and 12.3 cm sizes.
                var tableShapeShapeLine = currentSS.TableShapeLine;
                var lineRItem2 = tableShapeShapeLine.CreateItem();
                lineRItem2.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                lineRItem2.LineSteppingXInStitches = 0;
                lineRItem2.LineSteppingYInStitches = 0;
                lineRItem2.SteppingFactor = 0;
                lineRItem2.LineSizeXInStitches = -3;
                lineRItem2.LineSizeYInStitches = 41;
                lineRItem2.LineSizeXInCm = -0.9;
                lineRItem2.LineSizeYInCm = 13.9;
                lineRItem2.SteppingFactorHandKnitting = 0;
                lineRItem2.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                lineRItem2.IsDynamicLineFunction = true;
                lineRItem2.GradingPointKey = new Key16(2327);
                lineRItem2.Key = new Key16(32700);
                lineRItem2.ItemColor = new DataColor("#ff80ff00");
                tableShapeShapeLine.AddOrSet(lineRItem2);
                lineRItem2 = tableShapeShapeLine.CreateItem();
                lineRItem2.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                lineRItem2.LineSteppingXInStitches = 0;
                lineRItem2.LineSteppingYInStitches = 9;
                lineRItem2.LineSizeXInStitches = 0;
                lineRItem2.LineSizeYInStitches = 9;
                lineRItem2.LineSizeXInCm = 0.0;
                lineRItem2.LineSizeYInCm = 3.2;
                lineRItem2.SteppingFactorHandKnitting = 0;
                lineRItem2.IsDynamicLineFunction = true;
                lineRItem2.GradingPointKey = new Key16(2325);
                lineRItem2.Key = new Key16(32500);
                lineRItem2.ItemColor = new DataColor("#ff00c0ff");
                tableShapeShapeLine.AddOrSet(lineRItem2);
                lineRItem2 = tableShapeShapeLine.CreateItem();
                lineRItem2.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                lineRItem2.LineSteppingXInStitches = 0;
                lineRItem2.LineSteppingYInStitches = 0;
                lineRItem2.SteppingFactor = 0;
                lineRItem2.LineSizeXInStitches = 6;
                lineRItem2.LineSizeYInStitches = 48;
                lineRItem2.LineSizeXInCm = 1.9;
                lineRItem2.LineSizeYInCm = 12.3;
                lineRItem2.SteppingFactorHandKnitting = 0;
                lineRItem2.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
                lineRItem2.IsDynamicLineFunction = true;
                lineRItem2.GradingPointKey = new Key16(2323);
                lineRItem2.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
                lineRItem2.Key = new Key16(32300);
                lineRItem2.ItemColor = new DataColor("#ff4040e0");
                tableShapeShapeLine.AddOrSet(lineRItem2);
                lineRItem2 = tableShapeShapeLine.CreateItem();
                lineRItem2.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                lineRItem2.LineSteppingXInStitches = 0;
                lineRItem2.LineSteppingYInStitches = 11;
                lineRItem2.LineSizeXInStitches = 0;
                lineRItem2.LineSizeYInStitches = 11;
                lineRItem2.LineSizeXInCm = 0.0;
                lineRItem2.LineSizeYInCm = 3.5;
                lineRItem2.SteppingFactorHandKnitting = 0;
                lineRItem2.IsDynamicLineFunction = true;
                lineRItem2.GradingPointKey = new Key16(2321);
                lineRItem2.Key = new Key16(32100);
                lineRItem2.ItemColor = new DataColor("#ff40a080");
                tableShapeShapeLine.AddOrSet(lineRItem2);
                lineRItem2 = tableShapeShapeLine.CreateItem();
                lineRItem2.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                lineRItem2.LineLocationForMainLine = LineLocation.RightHalf;
                lineRItem2.LineSteppingXInStitches = 0;
                lineRItem2.LineSteppingYInStitches = 0;
                lineRItem2.SteppingFactor = 0;
                lineRItem2.LineSizeXInStitches = -3;
                lineRItem2.LineSizeYInStitches = 41;
                lineRItem2.LineSizeXInCm = -0.9;
                lineRItem2.LineSizeYInCm = 13.9;
                lineRItem2.SteppingFactorHandKnitting = 0;
                lineRItem2.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                lineRItem2.IsDynamicLineFunction = true;
                lineRItem2.GradingPointKey = new Key16(2328);
                lineRItem2.Key = new Key16(32800);
                lineRItem2.ItemColor = new DataColor("#ff808080");
                tableShapeShapeLine.AddOrSet(lineRItem2);
                lineRItem2 = tableShapeShapeLine.CreateItem();
                lineRItem2.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                lineRItem2.LineLocationForMainLine = LineLocation.RightHalf;
                lineRItem2.LineSteppingXInStitches = 0;
                lineRItem2.LineSteppingYInStitches = 9;
                lineRItem2.LineSizeXInStitches = 0;
                lineRItem2.LineSizeYInStitches = 9;
                lineRItem2.LineSizeXInCm = 0.0;
                lineRItem2.LineSizeYInCm = 3.2;
                lineRItem2.SteppingFactorHandKnitting = 0;
                lineRItem2.IsDynamicLineFunction = true;
                lineRItem2.GradingPointKey = new Key16(2326);
                lineRItem2.Key = new Key16(32600);
                lineRItem2.ItemColor = new DataColor("#ffa0a0e0");
                tableShapeShapeLine.AddOrSet(lineRItem2);
                lineRItem2 = tableShapeShapeLine.CreateItem();
                lineRItem2.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                lineRItem2.LineLocationForMainLine = LineLocation.RightHalf;
                lineRItem2.LineSteppingXInStitches = 0;
                lineRItem2.LineSteppingYInStitches = 0;
                lineRItem2.SteppingFactor = 0;
                lineRItem2.LineSizeXInStitches = 6;
                lineRItem2.LineSizeYInStitches = 48;
                lineRItem2.LineSizeXInCm = 1.9;
                lineRItem2.LineSizeYInCm = 12.3;
                lineRItem2.SteppingFactorHandKnitting = 0;
                lineRItem2.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
                lineRItem2.IsDynamicLineFunction = true;
                lineRItem2.GradingPointKey = new Key16(2324);
                lineRItem2.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
                lineRItem2.Key = new Key16(32400);
                lineRItem2.ItemColor = new DataColor("#ff408080");
                tableShapeShapeLine.AddOrSet(lineRItem2);
                lineRItem2 = tableShapeShapeLine.CreateItem();
                lineRItem2.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                lineRItem2.LineLocationForMainLine = LineLocation.RightHalf;
                lineRItem2.LineSteppingXInStitches = 0;
                lineRItem2.LineSteppingYInStitches = 11;
                lineRItem2.LineSizeXInStitches = 0;
                lineRItem2.LineSizeYInStitches = 11;
                lineRItem2.LineSizeXInCm = 0.0;
                lineRItem2.LineSizeYInCm = 3.5;
                lineRItem2.SteppingFactorHandKnitting = 0;
                lineRItem2.IsDynamicLineFunction = true;
                lineRItem2.GradingPointKey = new Key16(2322);
                lineRItem2.Key = new Key16(32200);
                lineRItem2.ItemColor = new DataColor("#ffd09800");
                // Last piece-52 line in the extend branch; after this the method returns with both
                // pieces holding eight shape lines each.
                tableShapeShapeLine.AddOrSet(lineRItem2);
            }
        }
        /// <summary>
        /// Parameterless and empty; the class keeps no state, so all work happens in
        /// SetTemplateData.
        /// </summary>
        public GksTemplateSetter59()
        {
        }

    }


   



}
