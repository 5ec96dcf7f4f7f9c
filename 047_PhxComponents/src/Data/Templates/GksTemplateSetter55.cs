/*
 * Loads one fixed template into the shape collection it is given, and changes only that collection
 * and the objects reached through it. It first writes the grading data: the selected size id, 18
 * dimensioning items and 22 grading points. Then it finds or creates the base size "M", and for
 * the single shapes with fabric piece keys 53 and 56 it registers shape line keys and fills 13
 * shape line table items each. One size Guid (6010c7e4…) links the selected size, every
 * size-specific dimensioning record and the looked-up size. The ShapeTypeControlId on every
 * dimensioning and grading point item equals the class's own Guid attribute.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace Phx.Components.Data.Templates
{
    /// <summary>Template setter for the shape table 55.</summary>
    [Guid("7259ee9b-c2db-46cb-a1e2-906e010c60f6")]
    public sealed class GksTemplateSetter55 : IGksTemplateSetter
    {
        #region IGksTemplateSetter belongings


        /// <summary>
        /// Runs straight through, with no loops and only one branch, and returns nothing. Every
        /// table goes through the same steps: CreateItem on the table, set the properties, then
        /// AddOrSet with the finished item. The grading part reads shapeData.Grading, and the shape
        /// line part reads shapeData.ShapeSizes and the single shapes inside the chosen size. The
        /// shape line items point back to grading point keys made in the grading part, such as 3323
        /// or 6362. A key renamed in one place must therefore be renamed in the other.
        /// </summary>
        public void SetTemplateData(IShapeCollection shapeData)
        {

            // Grading
            shapeData.Grading.SelectedShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

            // TableRefDimensioning
            ITableRefDimensioning tableDimensioning = shapeData.Grading.TableDimensioning;

            // First of 18 dimensioning items. Each item's Key is its MeasurementKey or FormulaKey
            // plus its FabricPieceKey: 7200 + 53 = 7253 here, and 7200 + 56 = 7256 in the next
            // block. Items for pieces 53 and 56 therefore never share a key, even when they share
            // a measurement or formula. A new entry has to follow the same sum, or its key can
            // clash with another item.
            ITableItemRefDimensioning dimensioning = tableDimensioning.CreateItem();
            // IsHorizontal is set only on some items. Blocks that leave it out, such as 7353 and
            // 7356, keep whatever value CreateItem gives.
            dimensioning.IsHorizontal = true;
            dimensioning.FabricPieceKey = Key16.Parse("53");
            // Same Guid as the GuidAttribute on this class. If the class Guid changes, every
            // ShapeTypeControlId string in this method has to change with it, or the items stop
            // matching this template.
            dimensioning.ShapeTypeControlId = Guid.Parse("7259ee9b-c2db-46cb-a1e2-906e010c60f6");
            // The 72xx keys use MeasurementKey. Later blocks use FormulaKey instead, and no item
            // sets both.
            dimensioning.Key = Key16.Parse("7253");
            dimensioning.MeasurementKey = Key16.Parse("7200");
            // The size-specific record has to be created from this dimensioning item and then
            // added back to it. Its ShapeSizeId is the same Guid that the method writes to
            // SelectedShapeSizeId and later uses to find or create the base size "M". All three
            // must stay equal, or the dimensioning no longer applies to that size.
            ISizeSpecificDimensioningData sizeSpecificDimensioningData = dimensioning.CreateSizeSpecificDimensioningData();
            sizeSpecificDimensioningData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            dimensioning.AddSizeSpecificDimensioningData(sizeSpecificDimensioningData);
            // Concrete records name a start and an end grading point on the same piece, here 3344
            // to 3341. Both keys are added to the grading point table further down, with
            // FabricPieceKey 53.
            IConcreteDimensioningData concreteDimensioningData = dimensioning.CreateConcreteDimensioningData();
            concreteDimensioningData.StartGradingPointKey = Key16.Parse("3344");
            concreteDimensioningData.EndGradingPointKey = Key16.Parse("3341");
            // Factor 1 with Offset 4 here. The 7300 items below use Offset -4 with the same
            // Factor, and the values are taken as given.
            concreteDimensioningData.Factor = 1;
            concreteDimensioningData.Offset = 4;
            dimensioning.AddConcreteDimensioningData(concreteDimensioningData);
            // Every property, including the size-specific record and the concrete record, is set
            // before AddOrSet, so the table gets the item complete.
            tableDimensioning.AddOrSet(dimensioning);

            // The same local variables are reused for each new item, so a new CreateItem call must
            // come before any assignment. Otherwise the properties would land on the item already
            // handed to AddOrSet. This is the piece 56 twin of 7253: same measurement 7200, Factor
            // and Offset, but the points are 6343 to 6342.
            dimensioning = tableDimensioning.CreateItem();
            dimensioning.IsHorizontal = true;
            dimensioning.FabricPieceKey = Key16.Parse("56");
            dimensioning.ShapeTypeControlId = Guid.Parse("7259ee9b-c2db-46cb-a1e2-906e010c60f6");
            dimensioning.Key = Key16.Parse("7256");
            dimensioning.MeasurementKey = Key16.Parse("7200");
            sizeSpecificDimensioningData = dimensioning.CreateSizeSpecificDimensioningData();
            sizeSpecificDimensioningData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            dimensioning.AddSizeSpecificDimensioningData(sizeSpecificDimensioningData);
            concreteDimensioningData = dimensioning.CreateConcreteDimensioningData();
            concreteDimensioningData.StartGradingPointKey = Key16.Parse("6343");
            concreteDimensioningData.EndGradingPointKey = Key16.Parse("6342");
            concreteDimensioningData.Factor = 1;
            concreteDimensioningData.Offset = 4;
            dimensioning.AddConcreteDimensioningData(concreteDimensioningData);
            tableDimensioning.AddOrSet(dimensioning);

            // 7353 has no IsHorizontal assignment and uses MeasurementKey 7300, so its key is 7300
            // + 53.
            dimensioning = tableDimensioning.CreateItem();
            dimensioning.FabricPieceKey = Key16.Parse("53");
            dimensioning.ShapeTypeControlId = Guid.Parse("7259ee9b-c2db-46cb-a1e2-906e010c60f6");
            dimensioning.Key = Key16.Parse("7353");
            dimensioning.MeasurementKey = Key16.Parse("7300");
            sizeSpecificDimensioningData = dimensioning.CreateSizeSpecificDimensioningData();
            sizeSpecificDimensioningData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            dimensioning.AddSizeSpecificDimensioningData(sizeSpecificDimensioningData);
            concreteDimensioningData = dimensioning.CreateConcreteDimensioningData();
            concreteDimensioningData.StartGradingPointKey = Key16.Parse("3323");
            concreteDimensioningData.EndGradingPointKey = Key16.Parse("3321");
            concreteDimensioningData.Factor = 1;
            // Offset -4, the negative of the 7200 items' +4, between points 3323 and 3321.
            concreteDimensioningData.Offset = -4;
            dimensioning.AddConcreteDimensioningData(concreteDimensioningData);
            tableDimensioning.AddOrSet(dimensioning);

            // Piece 56 twin of 7353. It uses points 6323 to 6321, each 3000 above the piece 53
            // keys 3323 and 3321.
            dimensioning = tableDimensioning.CreateItem();
            dimensioning.FabricPieceKey = Key16.Parse("56");
            dimensioning.ShapeTypeControlId = Guid.Parse("7259ee9b-c2db-46cb-a1e2-906e010c60f6");
            dimensioning.Key = Key16.Parse("7356");
            dimensioning.MeasurementKey = Key16.Parse("7300");
            sizeSpecificDimensioningData = dimensioning.CreateSizeSpecificDimensioningData();
            sizeSpecificDimensioningData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            dimensioning.AddSizeSpecificDimensioningData(sizeSpecificDimensioningData);
            concreteDimensioningData = dimensioning.CreateConcreteDimensioningData();
            concreteDimensioningData.StartGradingPointKey = Key16.Parse("6323");
            concreteDimensioningData.EndGradingPointKey = Key16.Parse("6321");
            concreteDimensioningData.Factor = 1;
            concreteDimensioningData.Offset = -4;
            dimensioning.AddConcreteDimensioningData(concreteDimensioningData);
            tableDimensioning.AddOrSet(dimensioning);

            // From here on, items use FormulaKey instead of MeasurementKey. 15553 = 15500 + 53.
            // This item has two concrete records, added one after the other to the same
            // dimensioning.
            dimensioning = tableDimensioning.CreateItem();
            dimensioning.IsHorizontal = true;
            dimensioning.FabricPieceKey = Key16.Parse("53");
            dimensioning.ShapeTypeControlId = Guid.Parse("7259ee9b-c2db-46cb-a1e2-906e010c60f6");
            dimensioning.Key = Key16.Parse("15553");
            dimensioning.FormulaKey = Key16.Parse("15500");
            sizeSpecificDimensioningData = dimensioning.CreateSizeSpecificDimensioningData();
            sizeSpecificDimensioningData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            dimensioning.AddSizeSpecificDimensioningData(sizeSpecificDimensioningData);
            concreteDimensioningData = dimensioning.CreateConcreteDimensioningData();
            concreteDimensioningData.StartGradingPointKey = Key16.Parse("3323");
            concreteDimensioningData.EndGradingPointKey = Key16.Parse("3324");
            concreteDimensioningData.Factor = 1;
            // The first record, 3323 to 3324, has Offset -2. The second record, 3321 to 3322, has
            // Offset -1.
            concreteDimensioningData.Offset = -2;
            dimensioning.AddConcreteDimensioningData(concreteDimensioningData);
            // CreateConcreteDimensioningData is called again to get a fresh record. Reusing the
            // one already added would change the first pair in place.
            concreteDimensioningData = dimensioning.CreateConcreteDimensioningData();
            concreteDimensioningData.StartGradingPointKey = Key16.Parse("3321");
            concreteDimensioningData.EndGradingPointKey = Key16.Parse("3322");
            concreteDimensioningData.Factor = 1;
            concreteDimensioningData.Offset = -1;
            dimensioning.AddConcreteDimensioningData(concreteDimensioningData);
            tableDimensioning.AddOrSet(dimensioning);

            // Piece 56 twin of 15553. It has the same two records with Offsets -2 and -1, moved to
            // the 63xx points.
            dimensioning = tableDimensioning.CreateItem();
            dimensioning.IsHorizontal = true;
            dimensioning.FabricPieceKey = Key16.Parse("56");
            dimensioning.ShapeTypeControlId = Guid.Parse("7259ee9b-c2db-46cb-a1e2-906e010c60f6");
            dimensioning.Key = Key16.Parse("15556");
            dimensioning.FormulaKey = Key16.Parse("15500");
            sizeSpecificDimensioningData = dimensioning.CreateSizeSpecificDimensioningData();
            sizeSpecificDimensioningData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            dimensioning.AddSizeSpecificDimensioningData(sizeSpecificDimensioningData);
            concreteDimensioningData = dimensioning.CreateConcreteDimensioningData();
            concreteDimensioningData.StartGradingPointKey = Key16.Parse("6323");
            concreteDimensioningData.EndGradingPointKey = Key16.Parse("6324");
            concreteDimensioningData.Factor = 1;
            concreteDimensioningData.Offset = -2;
            dimensioning.AddConcreteDimensioningData(concreteDimensioningData);
            concreteDimensioningData = dimensioning.CreateConcreteDimensioningData();
            concreteDimensioningData.StartGradingPointKey = Key16.Parse("6321");
            concreteDimensioningData.EndGradingPointKey = Key16.Parse("6322");
            concreteDimensioningData.Factor = 1;
            concreteDimensioningData.Offset = -1;
            dimensioning.AddConcreteDimensioningData(concreteDimensioningData);
            tableDimensioning.AddOrSet(dimensioning);


            // 15753 carries three concrete records. The first, 3321 to 3341, has Factor 1. The
            // next two, 3339 to 3321 and 3340 to 3322, have Factor 0.5, and all three have Offset
            // 0. IsHorizontal is not set here.
            dimensioning = tableDimensioning.CreateItem();
            dimensioning.FabricPieceKey = Key16.Parse("53");
            dimensioning.ShapeTypeControlId = Guid.Parse("7259ee9b-c2db-46cb-a1e2-906e010c60f6");
            dimensioning.Key = Key16.Parse("15753");
            dimensioning.FormulaKey = Key16.Parse("15700");
            sizeSpecificDimensioningData = dimensioning.CreateSizeSpecificDimensioningData();
            sizeSpecificDimensioningData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            dimensioning.AddSizeSpecificDimensioningData(sizeSpecificDimensioningData);
            concreteDimensioningData = dimensioning.CreateConcreteDimensioningData();
            concreteDimensioningData.StartGradingPointKey = Key16.Parse("3321");
            concreteDimensioningData.EndGradingPointKey = Key16.Parse("3341");
            concreteDimensioningData.Factor = 1;
            concreteDimensioningData.Offset = 0;
            dimensioning.AddConcreteDimensioningData(concreteDimensioningData);
            concreteDimensioningData = dimensioning.CreateConcreteDimensioningData();
            concreteDimensioningData.StartGradingPointKey = Key16.Parse("3339");
            concreteDimensioningData.EndGradingPointKey = Key16.Parse("3321");
            // Factor 0.5 is the only non-integer factor used. It appears just on the two
            // half-weighted pairs of the 15700 items.
            concreteDimensioningData.Factor = 0.5;
            concreteDimensioningData.Offset = 0;
            dimensioning.AddConcreteDimensioningData(concreteDimensioningData);
            concreteDimensioningData = dimensioning.CreateConcreteDimensioningData();
            concreteDimensioningData.StartGradingPointKey = Key16.Parse("3340");
            concreteDimensioningData.EndGradingPointKey = Key16.Parse("3322");
            concreteDimensioningData.Factor = 0.5;
            concreteDimensioningData.Offset = 0;
            dimensioning.AddConcreteDimensioningData(concreteDimensioningData);
            tableDimensioning.AddOrSet(dimensioning);

            // 20553 = 20500 + 53. Its single record runs from grading point 3339 to end key 65482,
            // with Factor 1 and Offset 0.
            dimensioning = tableDimensioning.CreateItem();
            dimensioning.IsHorizontal = true;
            dimensioning.FabricPieceKey = Key16.Parse("53");
            dimensioning.ShapeTypeControlId = Guid.Parse("7259ee9b-c2db-46cb-a1e2-906e010c60f6");
            dimensioning.Key = Key16.Parse("20553");
            dimensioning.FormulaKey = Key16.Parse("20500");
            sizeSpecificDimensioningData = dimensioning.CreateSizeSpecificDimensioningData();
            sizeSpecificDimensioningData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            dimensioning.AddSizeSpecificDimensioningData(sizeSpecificDimensioningData);
            concreteDimensioningData = dimensioning.CreateConcreteDimensioningData();
            concreteDimensioningData.StartGradingPointKey = Key16.Parse("3339");
            concreteDimensioningData.EndGradingPointKey = Key16.Parse("65482");
            concreteDimensioningData.Factor = 1;
            concreteDimensioningData.Offset = 0;
            dimensioning.AddConcreteDimensioningData(concreteDimensioningData);
            tableDimensioning.AddOrSet(dimensioning);

            // 20653 has the same shape as 20553 but uses FormulaKey 20600 and starts at 3340
            // instead of 3339. The end key 65482 stays the same.
            dimensioning = tableDimensioning.CreateItem();
            dimensioning.IsHorizontal = true;
            dimensioning.FabricPieceKey = Key16.Parse("53");
            dimensioning.ShapeTypeControlId = Guid.Parse("7259ee9b-c2db-46cb-a1e2-906e010c60f6");
            dimensioning.Key = Key16.Parse("20653");
            dimensioning.FormulaKey = Key16.Parse("20600");
            sizeSpecificDimensioningData = dimensioning.CreateSizeSpecificDimensioningData();
            sizeSpecificDimensioningData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            dimensioning.AddSizeSpecificDimensioningData(sizeSpecificDimensioningData);
            concreteDimensioningData = dimensioning.CreateConcreteDimensioningData();
            concreteDimensioningData.StartGradingPointKey = Key16.Parse("3340");
            concreteDimensioningData.EndGradingPointKey = Key16.Parse("65482");
            concreteDimensioningData.Factor = 1;
            concreteDimensioningData.Offset = 0;
            dimensioning.AddConcreteDimensioningData(concreteDimensioningData);
            tableDimensioning.AddOrSet(dimensioning);

            // Piece 56 version of 15753. It has the same three records and factors, with every
            // point raised by 3000 (3321 to 6321, 3339 to 6339).
            dimensioning = tableDimensioning.CreateItem();
            dimensioning.FabricPieceKey = Key16.Parse("56");
            dimensioning.ShapeTypeControlId = Guid.Parse("7259ee9b-c2db-46cb-a1e2-906e010c60f6");
            dimensioning.Key = Key16.Parse("15756");
            dimensioning.FormulaKey = Key16.Parse("15700");
            sizeSpecificDimensioningData = dimensioning.CreateSizeSpecificDimensioningData();
            sizeSpecificDimensioningData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            dimensioning.AddSizeSpecificDimensioningData(sizeSpecificDimensioningData);
            concreteDimensioningData = dimensioning.CreateConcreteDimensioningData();
            concreteDimensioningData.StartGradingPointKey = Key16.Parse("6321");
            concreteDimensioningData.EndGradingPointKey = Key16.Parse("6341");
            concreteDimensioningData.Factor = 1;
            concreteDimensioningData.Offset = 0;
            dimensioning.AddConcreteDimensioningData(concreteDimensioningData);
            concreteDimensioningData = dimensioning.CreateConcreteDimensioningData();
            concreteDimensioningData.StartGradingPointKey = Key16.Parse("6339");
            concreteDimensioningData.EndGradingPointKey = Key16.Parse("6321");
            concreteDimensioningData.Factor = 0.5;
            concreteDimensioningData.Offset = 0;
            dimensioning.AddConcreteDimensioningData(concreteDimensioningData);
            concreteDimensioningData = dimensioning.CreateConcreteDimensioningData();
            concreteDimensioningData.StartGradingPointKey = Key16.Parse("6340");
            concreteDimensioningData.EndGradingPointKey = Key16.Parse("6322");
            concreteDimensioningData.Factor = 0.5;
            concreteDimensioningData.Offset = 0;
            dimensioning.AddConcreteDimensioningData(concreteDimensioningData);
            tableDimensioning.AddOrSet(dimensioning);

            // 15853 has two records that both start at 3322, ending at 3344 and 3362. Both use
            // Factor 1 and Offset 4.
            dimensioning = tableDimensioning.CreateItem();
            dimensioning.FabricPieceKey = Key16.Parse("53");
            dimensioning.ShapeTypeControlId = Guid.Parse("7259ee9b-c2db-46cb-a1e2-906e010c60f6");
            dimensioning.Key = Key16.Parse("15853");
            dimensioning.FormulaKey = Key16.Parse("15800");
            sizeSpecificDimensioningData = dimensioning.CreateSizeSpecificDimensioningData();
            sizeSpecificDimensioningData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            dimensioning.AddSizeSpecificDimensioningData(sizeSpecificDimensioningData);
            concreteDimensioningData = dimensioning.CreateConcreteDimensioningData();
            concreteDimensioningData.StartGradingPointKey = Key16.Parse("3322");
            concreteDimensioningData.EndGradingPointKey = Key16.Parse("3344");
            concreteDimensioningData.Factor = 1;
            concreteDimensioningData.Offset = 4;
            dimensioning.AddConcreteDimensioningData(concreteDimensioningData);
            concreteDimensioningData = dimensioning.CreateConcreteDimensioningData();
            concreteDimensioningData.StartGradingPointKey = Key16.Parse("3322");
            concreteDimensioningData.EndGradingPointKey = Key16.Parse("3362");
            concreteDimensioningData.Factor = 1;
            concreteDimensioningData.Offset = 4;
            dimensioning.AddConcreteDimensioningData(concreteDimensioningData);
            tableDimensioning.AddOrSet(dimensioning);

            // Piece 56 twin of 15853. Both records start at 6322 and end at 6343 and 6361, so the
            // end points are not simply 3000 above the piece 53 ones.
            dimensioning = tableDimensioning.CreateItem();
            dimensioning.FabricPieceKey = Key16.Parse("56");
            dimensioning.ShapeTypeControlId = Guid.Parse("7259ee9b-c2db-46cb-a1e2-906e010c60f6");
            dimensioning.Key = Key16.Parse("15856");
            dimensioning.FormulaKey = Key16.Parse("15800");
            sizeSpecificDimensioningData = dimensioning.CreateSizeSpecificDimensioningData();
            sizeSpecificDimensioningData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            dimensioning.AddSizeSpecificDimensioningData(sizeSpecificDimensioningData);
            concreteDimensioningData = dimensioning.CreateConcreteDimensioningData();
            concreteDimensioningData.StartGradingPointKey = Key16.Parse("6322");
            concreteDimensioningData.EndGradingPointKey = Key16.Parse("6343");
            concreteDimensioningData.Factor = 1;
            concreteDimensioningData.Offset = 4;
            dimensioning.AddConcreteDimensioningData(concreteDimensioningData);
            concreteDimensioningData = dimensioning.CreateConcreteDimensioningData();
            concreteDimensioningData.StartGradingPointKey = Key16.Parse("6322");
            concreteDimensioningData.EndGradingPointKey = Key16.Parse("6361");
            concreteDimensioningData.Factor = 1;
            concreteDimensioningData.Offset = 4;
            dimensioning.AddConcreteDimensioningData(concreteDimensioningData);
            tableDimensioning.AddOrSet(dimensioning);

            // 20556 = 20500 + 56. On this piece, formula 20500 starts at 6340, the counterpart of
            // 3340. On piece 53, the same formula starts at 3339. The end key is 65479, not the
            // 65482 used on piece 53.
            dimensioning = tableDimensioning.CreateItem();
            dimensioning.IsHorizontal = true;
            dimensioning.FabricPieceKey = Key16.Parse("56");
            dimensioning.ShapeTypeControlId = Guid.Parse("7259ee9b-c2db-46cb-a1e2-906e010c60f6");
            dimensioning.Key = Key16.Parse("20556");
            dimensioning.FormulaKey = Key16.Parse("20500");
            sizeSpecificDimensioningData = dimensioning.CreateSizeSpecificDimensioningData();
            sizeSpecificDimensioningData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            dimensioning.AddSizeSpecificDimensioningData(sizeSpecificDimensioningData);
            concreteDimensioningData = dimensioning.CreateConcreteDimensioningData();
            concreteDimensioningData.StartGradingPointKey = Key16.Parse("6340");
            concreteDimensioningData.EndGradingPointKey = Key16.Parse("65479");
            concreteDimensioningData.Factor = 1;
            concreteDimensioningData.Offset = 0;
            dimensioning.AddConcreteDimensioningData(concreteDimensioningData);
            tableDimensioning.AddOrSet(dimensioning);

            // 20656 starts at 6339 with FormulaKey 20600. This is the other half of the swap noted
            // on 20556, and its end key is again 65479.
            dimensioning = tableDimensioning.CreateItem();
            dimensioning.IsHorizontal = true;
            dimensioning.FabricPieceKey = Key16.Parse("56");
            dimensioning.ShapeTypeControlId = Guid.Parse("7259ee9b-c2db-46cb-a1e2-906e010c60f6");
            dimensioning.Key = Key16.Parse("20656");
            dimensioning.FormulaKey = Key16.Parse("20600");
            sizeSpecificDimensioningData = dimensioning.CreateSizeSpecificDimensioningData();
            sizeSpecificDimensioningData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            dimensioning.AddSizeSpecificDimensioningData(sizeSpecificDimensioningData);
            concreteDimensioningData = dimensioning.CreateConcreteDimensioningData();
            concreteDimensioningData.StartGradingPointKey = Key16.Parse("6339");
            concreteDimensioningData.EndGradingPointKey = Key16.Parse("65479");
            concreteDimensioningData.Factor = 1;
            concreteDimensioningData.Offset = 0;
            dimensioning.AddConcreteDimensioningData(concreteDimensioningData);
            tableDimensioning.AddOrSet(dimensioning);

            // 17253 links 3341 to 3342, the mirrored pair declared in the grading point table,
            // with Offset -12.
            dimensioning = tableDimensioning.CreateItem();
            dimensioning.IsHorizontal = true;
            dimensioning.FabricPieceKey = Key16.Parse("53");
            dimensioning.ShapeTypeControlId = Guid.Parse("7259ee9b-c2db-46cb-a1e2-906e010c60f6");
            dimensioning.Key = Key16.Parse("17253");
            dimensioning.FormulaKey = Key16.Parse("17200");
            sizeSpecificDimensioningData = dimensioning.CreateSizeSpecificDimensioningData();
            sizeSpecificDimensioningData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            dimensioning.AddSizeSpecificDimensioningData(sizeSpecificDimensioningData);
            concreteDimensioningData = dimensioning.CreateConcreteDimensioningData();
            concreteDimensioningData.StartGradingPointKey = Key16.Parse("3341");
            concreteDimensioningData.EndGradingPointKey = Key16.Parse("3342");
            concreteDimensioningData.Factor = 1;
            concreteDimensioningData.Offset = -12;
            dimensioning.AddConcreteDimensioningData(concreteDimensioningData);
            tableDimensioning.AddOrSet(dimensioning);

            // Piece 56 twin of 17253: 6341 to 6342 with the same Offset -12.
            dimensioning = tableDimensioning.CreateItem();
            dimensioning.IsHorizontal = true;
            dimensioning.FabricPieceKey = Key16.Parse("56");
            dimensioning.ShapeTypeControlId = Guid.Parse("7259ee9b-c2db-46cb-a1e2-906e010c60f6");
            dimensioning.Key = Key16.Parse("17256");
            dimensioning.FormulaKey = Key16.Parse("17200");
            sizeSpecificDimensioningData = dimensioning.CreateSizeSpecificDimensioningData();
            sizeSpecificDimensioningData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            dimensioning.AddSizeSpecificDimensioningData(sizeSpecificDimensioningData);
            concreteDimensioningData = dimensioning.CreateConcreteDimensioningData();
            concreteDimensioningData.StartGradingPointKey = Key16.Parse("6341");
            concreteDimensioningData.EndGradingPointKey = Key16.Parse("6342");
            concreteDimensioningData.Factor = 1;
            concreteDimensioningData.Offset = -12;
            dimensioning.AddConcreteDimensioningData(concreteDimensioningData);
            tableDimensioning.AddOrSet(dimensioning);

            // 19153 runs from 3362 to 3341 with Factor 1 and Offset 0.5.
            dimensioning = tableDimensioning.CreateItem();
            dimensioning.IsHorizontal = true;
            dimensioning.FabricPieceKey = Key16.Parse("53");
            dimensioning.ShapeTypeControlId = Guid.Parse("7259ee9b-c2db-46cb-a1e2-906e010c60f6");
            dimensioning.Key = Key16.Parse("19153");
            dimensioning.FormulaKey = Key16.Parse("19100");
            sizeSpecificDimensioningData = dimensioning.CreateSizeSpecificDimensioningData();
            sizeSpecificDimensioningData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            dimensioning.AddSizeSpecificDimensioningData(sizeSpecificDimensioningData);
            concreteDimensioningData = dimensioning.CreateConcreteDimensioningData();
            concreteDimensioningData.StartGradingPointKey = Key16.Parse("3362");
            concreteDimensioningData.EndGradingPointKey = Key16.Parse("3341");
            concreteDimensioningData.Factor = 1;
            concreteDimensioningData.Offset =0.5;
            dimensioning.AddConcreteDimensioningData(concreteDimensioningData);
            tableDimensioning.AddOrSet(dimensioning);

            // Last of the 18 dimensioning items. It is the piece 56 twin of 19153, from 6362 to
            // 6342 with Offset 0.5.
            dimensioning = tableDimensioning.CreateItem();
            dimensioning.IsHorizontal = true;
            dimensioning.FabricPieceKey = Key16.Parse("56");
            dimensioning.ShapeTypeControlId = Guid.Parse("7259ee9b-c2db-46cb-a1e2-906e010c60f6");
            dimensioning.Key = Key16.Parse("19156");
            dimensioning.FormulaKey = Key16.Parse("19100");
            sizeSpecificDimensioningData = dimensioning.CreateSizeSpecificDimensioningData();
            sizeSpecificDimensioningData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            dimensioning.AddSizeSpecificDimensioningData(sizeSpecificDimensioningData);
            concreteDimensioningData = dimensioning.CreateConcreteDimensioningData();
            concreteDimensioningData.StartGradingPointKey = Key16.Parse("6362");
            concreteDimensioningData.EndGradingPointKey = Key16.Parse("6342");
            concreteDimensioningData.Factor = 1;
            concreteDimensioningData.Offset = 0.5;
            dimensioning.AddConcreteDimensioningData(concreteDimensioningData);
            tableDimensioning.AddOrSet(dimensioning);

            // TableRefGradingPoint
            ITableRefGradingPoint tableGradingPoint = shapeData.Grading.TableGradingPoint;

            // Grading points are registered per piece: eleven keys in the 33xx range for piece 53,
            // then eleven in the 63xx range for piece 56. Each key sits 3000 above or below its
            // counterpart, for example 3321 and 6321. Some points get a Mirror dependency on the
            // vertical axis that names their partner point.
            ITableItemRefGradingPoint gradingPoint = tableGradingPoint.CreateItem();
            gradingPoint.FabricPieceKey = Key16.Parse("53");
            // The dependency comes from this grading point's own CreateDependency. It is
            // configured, then attached with AddDependency. It is not added to the table on its
            // own.
            IGradingPointDependencyRef gradingPointDependency = gradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
            gradingPointDependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradingPointDependency.KindMirrorGradingPointMirrored = Key16.Parse("3322");
            gradingPoint.AddDependency(gradingPointDependency);
            gradingPoint.ShapeTypeControlId = Guid.Parse("7259ee9b-c2db-46cb-a1e2-906e010c60f6");
            gradingPoint.Key = Key16.Parse("3321");
            tableGradingPoint.AddOrSet(gradingPoint);

            // Reciprocal entry: 3322 mirrors 3321, just as 3321 mirrors 3322 above. Each mirrored
            // point in this table is declared from both sides. Removing one side leaves the pair
            // one-way.
            gradingPoint = tableGradingPoint.CreateItem();
            gradingPoint.FabricPieceKey = Key16.Parse("53");
            gradingPointDependency = gradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
            gradingPointDependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradingPointDependency.KindMirrorGradingPointMirrored = Key16.Parse("3321");
            gradingPoint.AddDependency(gradingPointDependency);
            gradingPoint.ShapeTypeControlId = Guid.Parse("7259ee9b-c2db-46cb-a1e2-906e010c60f6");
            gradingPoint.Key = Key16.Parse("3322");
            tableGradingPoint.AddOrSet(gradingPoint);

            gradingPoint = tableGradingPoint.CreateItem();
            gradingPoint.FabricPieceKey = Key16.Parse("53");
            gradingPointDependency = gradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
            gradingPointDependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradingPointDependency.KindMirrorGradingPointMirrored = Key16.Parse("3324");
            gradingPoint.AddDependency(gradingPointDependency);
            gradingPoint.ShapeTypeControlId = Guid.Parse("7259ee9b-c2db-46cb-a1e2-906e010c60f6");
            gradingPoint.Key = Key16.Parse("3323");
            tableGradingPoint.AddOrSet(gradingPoint);

            gradingPoint = tableGradingPoint.CreateItem();
            gradingPoint.FabricPieceKey = Key16.Parse("53");
            gradingPointDependency = gradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
            gradingPointDependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradingPointDependency.KindMirrorGradingPointMirrored = Key16.Parse("3323");
            gradingPoint.AddDependency(gradingPointDependency);
            gradingPoint.ShapeTypeControlId = Guid.Parse("7259ee9b-c2db-46cb-a1e2-906e010c60f6");
            gradingPoint.Key = Key16.Parse("3324");
            tableGradingPoint.AddOrSet(gradingPoint);

            // 3339 has no dependency. On this piece 3340, 3344, 3361 and 3362 have none either, so
            // only the pairs 3321/3322, 3323/3324 and 3341/3342 are mirrored.
            gradingPoint = tableGradingPoint.CreateItem();
            gradingPoint.FabricPieceKey = Key16.Parse("53");
            gradingPoint.ShapeTypeControlId = Guid.Parse("7259ee9b-c2db-46cb-a1e2-906e010c60f6");
            gradingPoint.Key = Key16.Parse("3339");
            tableGradingPoint.AddOrSet(gradingPoint);

            // 3340 is the partner of 3339 in the shape lines (33900 and 34000), yet it gets no
            // dependency here.
            gradingPoint = tableGradingPoint.CreateItem();
            gradingPoint.FabricPieceKey = Key16.Parse("53");
            gradingPoint.ShapeTypeControlId = Guid.Parse("7259ee9b-c2db-46cb-a1e2-906e010c60f6");
            gradingPoint.Key = Key16.Parse("3340");
            tableGradingPoint.AddOrSet(gradingPoint);

            // Third mirrored pair, 3341 and 3342. These are also the two points tied by
            // dimensioning 17253.
            gradingPoint = tableGradingPoint.CreateItem();
            gradingPoint.FabricPieceKey = Key16.Parse("53");
            gradingPointDependency = gradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
            gradingPointDependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradingPointDependency.KindMirrorGradingPointMirrored = Key16.Parse("3342");
            gradingPoint.AddDependency(gradingPointDependency);
            gradingPoint.ShapeTypeControlId = Guid.Parse("7259ee9b-c2db-46cb-a1e2-906e010c60f6");
            gradingPoint.Key = Key16.Parse("3341");
            tableGradingPoint.AddOrSet(gradingPoint);

            gradingPoint = tableGradingPoint.CreateItem();
            gradingPoint.FabricPieceKey = Key16.Parse("53");
            gradingPointDependency = gradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
            gradingPointDependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradingPointDependency.KindMirrorGradingPointMirrored = Key16.Parse("3341");
            gradingPoint.AddDependency(gradingPointDependency);
            gradingPoint.ShapeTypeControlId = Guid.Parse("7259ee9b-c2db-46cb-a1e2-906e010c60f6");
            gradingPoint.Key = Key16.Parse("3342");
            tableGradingPoint.AddOrSet(gradingPoint);

            // 3344 exists only on piece 53. Piece 56 has 6343 in its place, matching the extra
            // 34400 line here versus 34300 there.
            gradingPoint = tableGradingPoint.CreateItem();
            gradingPoint.FabricPieceKey = Key16.Parse("53");
            gradingPoint.ShapeTypeControlId = Guid.Parse("7259ee9b-c2db-46cb-a1e2-906e010c60f6");
            gradingPoint.Key = Key16.Parse("3344");
            tableGradingPoint.AddOrSet(gradingPoint);

            // 3361 and 3362 are the grading points for the last shape line on each half of piece
            // 53.
            gradingPoint = tableGradingPoint.CreateItem();
            gradingPoint.FabricPieceKey = Key16.Parse("53");
            gradingPoint.ShapeTypeControlId = Guid.Parse("7259ee9b-c2db-46cb-a1e2-906e010c60f6");
            gradingPoint.Key = Key16.Parse("3361");
            tableGradingPoint.AddOrSet(gradingPoint);

            gradingPoint = tableGradingPoint.CreateItem();
            gradingPoint.FabricPieceKey = Key16.Parse("53");
            gradingPoint.ShapeTypeControlId = Guid.Parse("7259ee9b-c2db-46cb-a1e2-906e010c60f6");
            gradingPoint.Key = Key16.Parse("3362");
            tableGradingPoint.AddOrSet(gradingPoint);

            // Piece 56 block. It has the same mirrored pairs as piece 53, with every key 3000
            // higher: 6321/6322, 6323/6324 and 6341/6342.
            gradingPoint = tableGradingPoint.CreateItem();
            gradingPoint.FabricPieceKey = Key16.Parse("56");
            gradingPointDependency = gradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
            gradingPointDependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradingPointDependency.KindMirrorGradingPointMirrored = Key16.Parse("6322");
            gradingPoint.AddDependency(gradingPointDependency);
            gradingPoint.ShapeTypeControlId = Guid.Parse("7259ee9b-c2db-46cb-a1e2-906e010c60f6");
            gradingPoint.Key = Key16.Parse("6321");
            tableGradingPoint.AddOrSet(gradingPoint);

            gradingPoint = tableGradingPoint.CreateItem();
            gradingPoint.FabricPieceKey = Key16.Parse("56");
            gradingPointDependency = gradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
            gradingPointDependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradingPointDependency.KindMirrorGradingPointMirrored = Key16.Parse("6321");
            gradingPoint.AddDependency(gradingPointDependency);
            gradingPoint.ShapeTypeControlId = Guid.Parse("7259ee9b-c2db-46cb-a1e2-906e010c60f6");
            gradingPoint.Key = Key16.Parse("6322");
            tableGradingPoint.AddOrSet(gradingPoint);

            gradingPoint = tableGradingPoint.CreateItem();
            gradingPoint.FabricPieceKey = Key16.Parse("56");
            gradingPointDependency = gradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
            gradingPointDependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradingPointDependency.KindMirrorGradingPointMirrored = Key16.Parse("6324");
            gradingPoint.AddDependency(gradingPointDependency);
            gradingPoint.ShapeTypeControlId = Guid.Parse("7259ee9b-c2db-46cb-a1e2-906e010c60f6");
            gradingPoint.Key = Key16.Parse("6323");
            tableGradingPoint.AddOrSet(gradingPoint);

            gradingPoint = tableGradingPoint.CreateItem();
            gradingPoint.FabricPieceKey = Key16.Parse("56");
            gradingPointDependency = gradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
            gradingPointDependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradingPointDependency.KindMirrorGradingPointMirrored = Key16.Parse("6323");
            gradingPoint.AddDependency(gradingPointDependency);
            gradingPoint.ShapeTypeControlId = Guid.Parse("7259ee9b-c2db-46cb-a1e2-906e010c60f6");
            gradingPoint.Key = Key16.Parse("6324");
            tableGradingPoint.AddOrSet(gradingPoint);

            // 6339 and 6340 are added without dependencies, like their piece 53 counterparts.
            gradingPoint = tableGradingPoint.CreateItem();
            gradingPoint.FabricPieceKey = Key16.Parse("56");
            gradingPoint.ShapeTypeControlId = Guid.Parse("7259ee9b-c2db-46cb-a1e2-906e010c60f6");
            gradingPoint.Key = Key16.Parse("6339");
            tableGradingPoint.AddOrSet(gradingPoint);

            gradingPoint = tableGradingPoint.CreateItem();
            gradingPoint.FabricPieceKey = Key16.Parse("56");
            gradingPoint.ShapeTypeControlId = Guid.Parse("7259ee9b-c2db-46cb-a1e2-906e010c60f6");
            gradingPoint.Key = Key16.Parse("6340");
            tableGradingPoint.AddOrSet(gradingPoint);

            // Mirrored pair 6341/6342, declared from both sides like 3341/3342.
            gradingPoint = tableGradingPoint.CreateItem();
            gradingPoint.FabricPieceKey = Key16.Parse("56");
            gradingPointDependency = gradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
            gradingPointDependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradingPointDependency.KindMirrorGradingPointMirrored = Key16.Parse("6342");
            gradingPoint.AddDependency(gradingPointDependency);
            gradingPoint.ShapeTypeControlId = Guid.Parse("7259ee9b-c2db-46cb-a1e2-906e010c60f6");
            gradingPoint.Key = Key16.Parse("6341");
            tableGradingPoint.AddOrSet(gradingPoint);

            gradingPoint = tableGradingPoint.CreateItem();
            gradingPoint.FabricPieceKey = Key16.Parse("56");
            gradingPointDependency = gradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
            gradingPointDependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradingPointDependency.KindMirrorGradingPointMirrored = Key16.Parse("6341");
            gradingPoint.AddDependency(gradingPointDependency);
            gradingPoint.ShapeTypeControlId = Guid.Parse("7259ee9b-c2db-46cb-a1e2-906e010c60f6");
            gradingPoint.Key = Key16.Parse("6342");
            tableGradingPoint.AddOrSet(gradingPoint);

            // 6343 replaces 3344 in the piece 56 set. Dimensionings 7256 and 15856 refer to it.
            gradingPoint = tableGradingPoint.CreateItem();
            gradingPoint.FabricPieceKey = Key16.Parse("56");
            gradingPoint.ShapeTypeControlId = Guid.Parse("7259ee9b-c2db-46cb-a1e2-906e010c60f6");
            gradingPoint.Key = Key16.Parse("6343");
            tableGradingPoint.AddOrSet(gradingPoint);

            gradingPoint = tableGradingPoint.CreateItem();
            gradingPoint.FabricPieceKey = Key16.Parse("56");
            gradingPoint.ShapeTypeControlId = Guid.Parse("7259ee9b-c2db-46cb-a1e2-906e010c60f6");
            gradingPoint.Key = Key16.Parse("6361");
            tableGradingPoint.AddOrSet(gradingPoint);

            // Last of the 22 grading points. Every key named by a concrete dimensioning record in
            // this method is registered here except 65482 and 65479.
            gradingPoint = tableGradingPoint.CreateItem();
            gradingPoint.FabricPieceKey = Key16.Parse("56");
            gradingPoint.ShapeTypeControlId = Guid.Parse("7259ee9b-c2db-46cb-a1e2-906e010c60f6");
            gradingPoint.Key = Key16.Parse("6362");
            tableGradingPoint.AddOrSet(gradingPoint);

            // Shape size
            IShapeSizeData shapeSize = shapeData.ShapeSizes.FirstOrDefault(size => size.Id == Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"));
            // The size is looked up by the same Guid used throughout the grading data. It is
            // created only when missing, so an existing size with that Id keeps its name and
            // IsBase value.
            if (shapeSize == null)
            {
                // CreateShapeSize takes the name; IsBase and Id are set afterwards. Without the Id
                // assignment, the new size would not carry the Guid that the dimensioning records
                // point to.
                shapeSize = shapeData.CreateShapeSize("M");
                shapeSize.IsBase = true;
                shapeSize.Id = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            }
            // shape size for front piece
            ISingleShapeData shape = shapeSize.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 53);
            // FirstOrDefault returns null when this size has no single shape with fabric piece key
            // 53, and the next line reads from the result. So the method expects the size to
            // already hold that shape.
            IShapeElementData ele = shape.BaseShapeElement;
            // tr0 is the first existing shape line key that is a multiple of 200. None of the keys
            // inserted next can be picked, because each has odd hundreds: 32300 % 200 = 100 and
            // 33901 % 200 = 101. The lookup also runs only once, before any insert.
            Key16 tr0 = ele.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0);
            // All six inserts use the same anchor, tr0, so their final order depends on the order
            // of these calls. These are the lines without a LineLocation, which belong to the half
            // not marked RightHalf.
            ele.InsertShapeLineKey(new Key16(32300), tr0);
            ele.InsertShapeLineKey(new Key16(32100), tr0);
            ele.InsertShapeLineKey(new Key16(33900), tr0);
            ele.InsertShapeLineKey(new Key16(33901), tr0);
            ele.InsertShapeLineKey(new Key16(34100), tr0);
            ele.InsertShapeLineKey(new Key16(36100), tr0);
            // Appended keys are the seven RightHalf lines. Together with the six inserts they give
            // 13 keys, one for each table item added below.
            ele.AddShapeLineKey(new Key16(32400));
            ele.AddShapeLineKey(new Key16(32200));
            ele.AddShapeLineKey(new Key16(34000));
            ele.AddShapeLineKey(new Key16(34001));
            ele.AddShapeLineKey(new Key16(34200));
            ele.AddShapeLineKey(new Key16(34400));
            ele.AddShapeLineKey(new Key16(36200));
            ITableRefShapeLine table = shape.TableShapeLine;
            ITableItemRefShapeLine tableItem = table.CreateItem();
            tableItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularOutsideForm;
            tableItem.LineSteppingXInStitches = 0;
            tableItem.LineSteppingYInStitches = 0;
            tableItem.SteppingFactor = 0;
            tableItem.LineSizeXInStitches = 16;
            tableItem.LineSizeYInStitches = 124;
            tableItem.LineSizeXInCm = 5.35;
            tableItem.LineSizeYInCm = 41.33;
            tableItem.SteppingFactorHandKnitting = 0;
            tableItem.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
            tableItem.IsDynamicLineFunction = true;
            // This is the grading point whose mirror partner, 3324, is the grading point of 32400.
            tableItem.GradingPointKey = Key16.Parse("3323");
            tableItem.Key = Key16.Parse("32300");
            tableItem.ItemColor = new Data.DataColor("#ff4040e0");
            table.AddOrSet(tableItem);
            // 32100 sets neither ShapeLineFunctionType nor SteppingFactor, so both keep what
            // CreateItem gives. Its line is purely vertical: 0 stitches across and 10 high, with a
            // Y stepping of 10 and a height of 3.2 cm.
            tableItem = table.CreateItem();
            tableItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            tableItem.LineSteppingXInStitches = 0;
            tableItem.LineSteppingYInStitches = 10;
            tableItem.LineSizeXInStitches = 0;
            tableItem.LineSizeYInStitches = 10;
            tableItem.LineSizeXInCm = 0;
            tableItem.LineSizeYInCm = 3.2;
            tableItem.SteppingFactorHandKnitting = 0;
            tableItem.IsDynamicLineFunction = true;
            tableItem.GradingPointKey = Key16.Parse("3321");
            tableItem.Key = Key16.Parse("32100");
            tableItem.ItemColor = new Data.DataColor("#ff80ff00");
            table.AddOrSet(tableItem);
            tableItem = table.CreateItem();
            tableItem.ShapeCurveTypeForMainLine = ShapeCurveType.JCurveMirrored;
            tableItem.LineSteppingXInStitches = 0;
            tableItem.LineSteppingYInStitches = 0;
            tableItem.SteppingFactor = 0;
            tableItem.LineSizeXInStitches = -20;
            tableItem.LineSizeYInStitches = 22;
            tableItem.LineSizeXInCm = -6.6;
            tableItem.LineSizeYInCm = 7.25;
            tableItem.SteppingFactorHandKnitting = 0;
            tableItem.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
            tableItem.IsDynamicLineFunction = true;
            tableItem.GradingPointKey = Key16.Parse("3339");
            tableItem.CurveParameterForMainLine.StepWidthNarrowing = 2;
            tableItem.CurveParameterForMainLine.IsCurveBindOffAllowed = true;
            tableItem.CurveParameterForMainLine.MinStepHeightAtEnd = 0;
            tableItem.CurveParameterForMainLine.IsFixedBindOffWidthInStitches = true;
            tableItem.Key = Key16.Parse("33900");
            tableItem.ItemColor = new Data.DataColor("#ff80c0c0");
            table.AddOrSet(tableItem);
            // 33901 is a bind-off line with no curve type and no grading point. Its width is given
            // only in cm (-1.5), with zero stitches in both directions. It also uses stitch
            // density key 1, and the sub line flags for an inserted bind-off and a fixed stepping
            // factor.
            tableItem = table.CreateItem();
            tableItem.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
            tableItem.IsDynamicLineFunction = true;
            tableItem.LineSteppingXInStitches = 0;
            tableItem.LineSteppingYInStitches = 0;
            tableItem.LineSizeXInStitches = 0;
            tableItem.LineSizeYInStitches = 0;
            tableItem.LineSizeXInCm = -1.5;
            tableItem.LineSizeYInCm = 0;
            tableItem.StitchDensityKey = Key16.Parse("1");
            tableItem.IsInsertedByBindOffForSubLine = true;
            tableItem.IsSteppingFactorFixedForSubLine = true;
            tableItem.Key = Key16.Parse("33901");
            tableItem.ItemColor = new Data.DataColor("#ffa4ffa4");
            table.AddOrSet(tableItem);
            // 34100 narrows 19 stitches over 21 rows with a minimum step height of 2 at the end.
            // It uses the same color as 33900 and 36100, which are the other left-half narrowing
            // and gore lines.
            tableItem = table.CreateItem();
            tableItem.ShapeCurveTypeForMainLine = ShapeCurveType.JCurveMirrored;
            tableItem.LineSteppingXInStitches = 0;
            tableItem.LineSteppingYInStitches = 0;
            tableItem.SteppingFactor = 0;
            tableItem.LineSizeXInStitches = -19;
            tableItem.LineSizeYInStitches = 21;
            tableItem.LineSizeXInCm = -6.5;
            tableItem.LineSizeYInCm = 7.24;
            tableItem.SteppingFactorHandKnitting = 0;
            tableItem.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
            tableItem.IsDynamicLineFunction = true;
            tableItem.GradingPointKey = Key16.Parse("3341");
            tableItem.CurveParameterForMainLine.StepWidthNarrowing = 2;
            tableItem.CurveParameterForMainLine.MinStepHeightAtEnd = 2;
            tableItem.Key = Key16.Parse("34100");
            tableItem.ItemColor = new Data.DataColor("#ff80c0c0");
            table.AddOrSet(tableItem);
            // On piece 53 the left half ends in a single gore line, 36100, 23 stitches across and
            // 10 rows. The right half instead uses two lines, 34400 and 36200. Piece 56 does the
            // reverse.
            tableItem = table.CreateItem();
            tableItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            tableItem.LineSteppingXInStitches = 0;
            tableItem.LineSteppingYInStitches = 0;
            tableItem.SteppingFactor = 0;
            tableItem.LineSizeXInStitches = -23;
            tableItem.LineSizeYInStitches = 10;
            tableItem.LineSizeXInCm = -7;
            tableItem.LineSizeYInCm = 2.6;
            tableItem.SteppingFactorHandKnitting = 0;
            tableItem.ShapeLineFunctionType = ShapeLineFunctionType.Gore;
            tableItem.GradingPointKey = Key16.Parse("3361");
            tableItem.IsGoreKnitting = true;
            tableItem.CurveParameterForMainLine.MinStepHeightAtEnd = 2;
            // On this piece, stepping happens on even-numbered rows with 0 rows in the gore. The
            // piece 56 gore line uses odd rows and 1 row in the gore, and both add 2 extra rows.
            tableItem.CurveParameterForMainLine.SteppingHeightOption = SteppingHeight.OnEvenNumberedRows;
            tableItem.GoreDataForMainLine.IsBindOff = false;
            tableItem.GoreDataForMainLine.IsAlignNumberOfRows = false;
            tableItem.GoreDataForMainLine.NumberOfRowsInGore = 0;
            tableItem.GoreDataForMainLine.NumberOfRowsAdditional = 2;
            tableItem.Key = Key16.Parse("36100");
            tableItem.ItemColor = new Data.DataColor("#ff80c0c0");
            table.AddOrSet(tableItem);
            // Right-half twin of 32300, with the same stitch and cm sizes but marked
            // LineLocation.RightHalf. Its grading point, 3324, is the mirror of 3323.
            tableItem = table.CreateItem();
            tableItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularOutsideForm;
            tableItem.LineLocationForMainLine = LineLocation.RightHalf;
            tableItem.LineSteppingXInStitches = 0;
            tableItem.LineSteppingYInStitches = 0;
            tableItem.SteppingFactor = 0;
            tableItem.LineSizeXInStitches = 16;
            tableItem.LineSizeYInStitches = 124;
            tableItem.LineSizeXInCm = 5.35;
            tableItem.LineSizeYInCm = 41.33;
            tableItem.SteppingFactorHandKnitting = 0;
            tableItem.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
            tableItem.IsDynamicLineFunction = true;
            tableItem.GradingPointKey = Key16.Parse("3324");
            tableItem.Key = Key16.Parse("32400");
            tableItem.ItemColor = new Data.DataColor("#ff408080");
            table.AddOrSet(tableItem);
            // Right-half twin of 32100, again with no function type or stepping factor set.
            tableItem = table.CreateItem();
            tableItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            tableItem.LineLocationForMainLine = LineLocation.RightHalf;
            tableItem.LineSteppingXInStitches = 0;
            tableItem.LineSteppingYInStitches = 10;
            tableItem.LineSizeXInStitches = 0;
            tableItem.LineSizeYInStitches = 10;
            tableItem.LineSizeXInCm = 0;
            tableItem.LineSizeYInCm = 3.2;
            tableItem.SteppingFactorHandKnitting = 0;
            tableItem.IsDynamicLineFunction = true;
            tableItem.GradingPointKey = Key16.Parse("3322");
            tableItem.Key = Key16.Parse("32200");
            tableItem.ItemColor = new Data.DataColor("#ffa0a0e0");
            table.AddOrSet(tableItem);
            // The right-half counterpart of 33900 uses JCurve, while the left half uses
            // JCurveMirrored. Both narrow 20 stitches over 22 rows with curve bind-off allowed.
            tableItem = table.CreateItem();
            tableItem.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
            tableItem.LineLocationForMainLine = LineLocation.RightHalf;
            tableItem.LineSteppingXInStitches = 0;
            tableItem.LineSteppingYInStitches = 0;
            tableItem.SteppingFactor = 0;
            tableItem.LineSizeXInStitches = -20;
            tableItem.LineSizeYInStitches = 22;
            tableItem.LineSizeXInCm = -6.6;
            tableItem.LineSizeYInCm = 7.25;
            tableItem.SteppingFactorHandKnitting = 0;
            tableItem.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
            tableItem.IsDynamicLineFunction = true;
            tableItem.GradingPointKey = Key16.Parse("3340");
            tableItem.CurveParameterForMainLine.StepWidthNarrowing = 2;
            tableItem.CurveParameterForMainLine.IsCurveBindOffAllowed = true;
            tableItem.CurveParameterForMainLine.MinStepHeightAtEnd = 0;
            tableItem.CurveParameterForMainLine.IsFixedBindOffWidthInStitches = true;
            tableItem.Key = Key16.Parse("34000");
            tableItem.ItemColor = new Data.DataColor("#ffff40c0");
            table.AddOrSet(tableItem);
            // 34001 is the right-half bind-off sub line for 34000. It matches 33901 except for the
            // LineLocation and the color.
            tableItem = table.CreateItem();
            tableItem.LineLocationForMainLine = LineLocation.RightHalf;
            tableItem.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
            tableItem.IsDynamicLineFunction = true;
            tableItem.LineSteppingXInStitches = 0;
            tableItem.LineSteppingYInStitches = 0;
            tableItem.LineSizeXInStitches = 0;
            tableItem.LineSizeYInStitches = 0;
            tableItem.LineSizeXInCm = -1.5;
            tableItem.LineSizeYInCm = 0;
            tableItem.StitchDensityKey = Key16.Parse("1");
            tableItem.IsInsertedByBindOffForSubLine = true;
            tableItem.IsSteppingFactorFixedForSubLine = true;
            tableItem.Key = Key16.Parse("34001");
            tableItem.ItemColor = new Data.DataColor("#ffc0c0ff");
            table.AddOrSet(tableItem);
            // 34200 uses JCurveMirrored, the same curve type as its left-half twin 34100, with the
            // same 19 by 21 stitch size.
            tableItem = table.CreateItem();
            tableItem.ShapeCurveTypeForMainLine = ShapeCurveType.JCurveMirrored;
            tableItem.LineLocationForMainLine = LineLocation.RightHalf;
            tableItem.LineSteppingXInStitches = 0;
            tableItem.LineSteppingYInStitches = 0;
            tableItem.SteppingFactor = 0;
            tableItem.LineSizeXInStitches = -19;
            tableItem.LineSizeYInStitches = 21;
            tableItem.LineSizeXInCm = -6.5;
            tableItem.LineSizeYInCm = 7.24;
            tableItem.SteppingFactorHandKnitting = 0;
            tableItem.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
            tableItem.IsDynamicLineFunction = true;
            tableItem.GradingPointKey = Key16.Parse("3342");
            tableItem.CurveParameterForMainLine.StepWidthNarrowing = 2;
            tableItem.CurveParameterForMainLine.MinStepHeightAtEnd = 2;
            tableItem.Key = Key16.Parse("34200");
            tableItem.ItemColor = new Data.DataColor("#ffff40c0");
            table.AddOrSet(tableItem);
            // 34400 is the extra right-half narrowing line on this piece: 3 stitches over 10 rows,
            // with a minimum end step height of 4. It is tied to grading point 3344.
            tableItem = table.CreateItem();
            tableItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            tableItem.LineLocationForMainLine = LineLocation.RightHalf;
            tableItem.LineSteppingXInStitches = 0;
            tableItem.LineSteppingYInStitches = 0;
            tableItem.SteppingFactor = 0;
            tableItem.LineSizeXInStitches = -3;
            tableItem.LineSizeYInStitches = 10;
            tableItem.LineSizeXInCm = -1;
            tableItem.LineSizeYInCm = 2.6;
            tableItem.SteppingFactorHandKnitting = 0;
            tableItem.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
            tableItem.IsDynamicLineFunction = true;
            tableItem.GradingPointKey = Key16.Parse("3344");
            tableItem.CurveParameterForMainLine.StepWidthNarrowing = 2;
            tableItem.CurveParameterForMainLine.MinStepHeightAtEnd = 4;
            tableItem.Key = Key16.Parse("34400");
            tableItem.ItemColor = new Data.DataColor("#ffff40c0");
            table.AddOrSet(tableItem);
            // 36200 has WithoutFunction and a flat size of 2 stitches across and 0 rows. It closes
            // the right half after 34400; 34400 and 36200 together cover 5 stitches, where the
            // left-half gore covers 23.
            tableItem = table.CreateItem();
            tableItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            tableItem.LineLocationForMainLine = LineLocation.RightHalf;
            tableItem.LineSteppingXInStitches = 0;
            tableItem.LineSteppingYInStitches = 0;
            tableItem.SteppingFactor = 0;
            tableItem.LineSizeXInStitches = -2;
            tableItem.LineSizeYInStitches = 0;
            tableItem.LineSizeXInCm = -0.5;
            tableItem.LineSizeYInCm = 0;
            tableItem.SteppingFactorHandKnitting = 0;
            tableItem.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
            tableItem.GradingPointKey = Key16.Parse("3362");
            tableItem.Key = Key16.Parse("36200");
            tableItem.ItemColor = new Data.DataColor("#ffaadf09");
            table.AddOrSet(tableItem);

            // shape size for back piece
            shape = shapeSize.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 56);
            // Same lookup for fabric piece key 56, and the same requirement: the size must already
            // hold a single shape with that key before its BaseShapeElement is read.
            ele = shape.BaseShapeElement;
            // tr3 is found the same way as tr0, as the first existing key that is a multiple of
            // 200. It is read once before any inserts.
            Key16 tr3 = ele.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0);
            ele.InsertShapeLineKey(new Key16(32300), tr3);
            ele.InsertShapeLineKey(new Key16(32100), tr3);
            ele.InsertShapeLineKey(new Key16(33900), tr3);
            ele.InsertShapeLineKey(new Key16(33901), tr3);
            ele.InsertShapeLineKey(new Key16(34100), tr3);
            // 34300 is inserted on this piece in place of the right-half 34400 used on piece 53.
            // This puts the short narrowing line on the non-RightHalf side here.
            ele.InsertShapeLineKey(new Key16(34300), tr3);
            ele.InsertShapeLineKey(new Key16(36100), tr3);
            // The six appended keys lack 34400, so the totals are again seven inserted plus six
            // appended, 13 in all, matching the 13 table items below.
            ele.AddShapeLineKey(new Key16(32400));
            ele.AddShapeLineKey(new Key16(32200));
            ele.AddShapeLineKey(new Key16(34000));
            ele.AddShapeLineKey(new Key16(34001));
            ele.AddShapeLineKey(new Key16(34200));
            ele.AddShapeLineKey(new Key16(36200));
            // table and tableItem are reassigned to piece 56's own shape line table. Items added
            // from here on do not touch piece 53's table.
            table = shape.TableShapeLine;
            // Same 16 by 124 stitch widening as piece 53, but 5.2 by 37.6 cm instead of 5.35 by
            // 41.33. So the cm sizes are not copied between pieces even where the stitch counts
            // match.
            tableItem = table.CreateItem();
            tableItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularOutsideForm;
            tableItem.LineSteppingXInStitches = 0;
            tableItem.LineSteppingYInStitches = 0;
            tableItem.SteppingFactor = 0;
            tableItem.LineSizeXInStitches = 16;
            tableItem.LineSizeYInStitches = 124;
            tableItem.LineSizeXInCm = 5.2;
            tableItem.LineSizeYInCm = 37.6;
            tableItem.SteppingFactorHandKnitting = 0;
            tableItem.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
            tableItem.IsDynamicLineFunction = true;
            tableItem.GradingPointKey = Key16.Parse("6323");
            tableItem.Key = Key16.Parse("32300");
            tableItem.ItemColor = new Data.DataColor("#ff4040e0");
            table.AddOrSet(tableItem);
            // The vertical line is 3.4 cm high here, against 3.2 on piece 53, for the same 10
            // rows.
            tableItem = table.CreateItem();
            tableItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            tableItem.LineSteppingXInStitches = 0;
            tableItem.LineSteppingYInStitches = 10;
            tableItem.LineSizeXInStitches = 0;
            tableItem.LineSizeYInStitches = 10;
            tableItem.LineSizeXInCm = 0;
            tableItem.LineSizeYInCm = 3.4;
            tableItem.SteppingFactorHandKnitting = 0;
            tableItem.IsDynamicLineFunction = true;
            tableItem.GradingPointKey = Key16.Parse("6321");
            tableItem.Key = Key16.Parse("32100");
            tableItem.ItemColor = new Data.DataColor("#ff80ff00");
            table.AddOrSet(tableItem);
            // On this piece the left 33900 uses JCurve and the right 34000 uses JCurveMirrored.
            // This is the opposite pairing to piece 53.
            tableItem = table.CreateItem();
            tableItem.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
            tableItem.LineSteppingXInStitches = 0;
            tableItem.LineSteppingYInStitches = 0;
            tableItem.SteppingFactor = 0;
            tableItem.LineSizeXInStitches = -20;
            tableItem.LineSizeYInStitches = 22;
            tableItem.LineSizeXInCm = -6.6;
            tableItem.LineSizeYInCm = 7.25;
            tableItem.SteppingFactorHandKnitting = 0;
            tableItem.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
            tableItem.IsDynamicLineFunction = true;
            tableItem.GradingPointKey = Key16.Parse("6339");
            tableItem.CurveParameterForMainLine.StepWidthNarrowing = 2;
            tableItem.CurveParameterForMainLine.IsCurveBindOffAllowed = true;
            tableItem.CurveParameterForMainLine.MinStepHeightAtEnd = 0;
            tableItem.CurveParameterForMainLine.IsFixedBindOffWidthInStitches = true;
            tableItem.Key = Key16.Parse("33900");
            tableItem.ItemColor = new Data.DataColor("#ff80c0c0");
            table.AddOrSet(tableItem);
            // The bind-off sub line is identical to piece 53's 33901, including stitch density key
            // 1 and the -1.5 cm width.
            tableItem = table.CreateItem();
            tableItem.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
            tableItem.IsDynamicLineFunction = true;
            tableItem.LineSteppingXInStitches = 0;
            tableItem.LineSteppingYInStitches = 0;
            tableItem.LineSizeXInStitches = 0;
            tableItem.LineSizeYInStitches = 0;
            tableItem.LineSizeXInCm = -1.5;
            tableItem.LineSizeYInCm = 0;
            tableItem.StitchDensityKey = Key16.Parse("1");
            tableItem.IsInsertedByBindOffForSubLine = true;
            tableItem.IsSteppingFactorFixedForSubLine = true;
            tableItem.Key = Key16.Parse("33901");
            tableItem.ItemColor = new Data.DataColor("#ffa4ffa4");
            table.AddOrSet(tableItem);
            // 34100 keeps piece 53's values: 19 by 21 stitches, 6.5 by 7.24 cm, and a minimum end
            // step height of 2.
            tableItem = table.CreateItem();
            tableItem.ShapeCurveTypeForMainLine = ShapeCurveType.JCurveMirrored;
            tableItem.LineSteppingXInStitches = 0;
            tableItem.LineSteppingYInStitches = 0;
            tableItem.SteppingFactor = 0;
            tableItem.LineSizeXInStitches = -19;
            tableItem.LineSizeYInStitches = 21;
            tableItem.LineSizeXInCm = -6.5;
            tableItem.LineSizeYInCm = 7.24;
            tableItem.SteppingFactorHandKnitting = 0;
            tableItem.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
            tableItem.IsDynamicLineFunction = true;
            tableItem.GradingPointKey = Key16.Parse("6341");
            tableItem.CurveParameterForMainLine.StepWidthNarrowing = 2;
            tableItem.CurveParameterForMainLine.MinStepHeightAtEnd = 2;
            tableItem.Key = Key16.Parse("34100");
            tableItem.ItemColor = new Data.DataColor("#ff80c0c0");
            table.AddOrSet(tableItem);
            // 34300 narrows 3 stitches over 10 rows, like piece 53's 34400. Its cm size differs
            // (-1.4 by 2.4 against -1 by 2.6), and it sits on the non-RightHalf side.
            tableItem = table.CreateItem();
            tableItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            tableItem.LineSteppingXInStitches = 0;
            tableItem.LineSteppingYInStitches = 0;
            tableItem.SteppingFactor = 0;
            tableItem.LineSizeXInStitches = -3;
            tableItem.LineSizeYInStitches = 10;
            tableItem.LineSizeXInCm = -1.4;
            tableItem.LineSizeYInCm = 2.4;
            tableItem.SteppingFactorHandKnitting = 0;
            tableItem.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
            tableItem.IsDynamicLineFunction = true;
            tableItem.GradingPointKey = Key16.Parse("6343");
            tableItem.CurveParameterForMainLine.StepWidthNarrowing = 2;
            tableItem.CurveParameterForMainLine.MinStepHeightAtEnd = 4;
            tableItem.Key = Key16.Parse("34300");
            tableItem.ItemColor = new Data.DataColor("#ff80c0c0");
            table.AddOrSet(tableItem);
            // 36100 has WithoutFunction and a flat size of 2 stitches across and 0 rows on this
            // piece. Piece 53's 36100 is the gore line, so the same key carries a different
            // function on each piece.
            tableItem = table.CreateItem();
            tableItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            tableItem.LineSteppingXInStitches = 0;
            tableItem.LineSteppingYInStitches = 0;
            tableItem.SteppingFactor = 0;
            tableItem.LineSizeXInStitches = -2;
            tableItem.LineSizeYInStitches = 0;
            tableItem.LineSizeXInCm = -0.6;
            tableItem.LineSizeYInCm = 0;
            tableItem.SteppingFactorHandKnitting = 0;
            tableItem.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
            tableItem.GradingPointKey = Key16.Parse("6361");
            tableItem.Key = Key16.Parse("36100");
            tableItem.ItemColor = new Data.DataColor("#ff7a7a3c");
            table.AddOrSet(tableItem);
            // Right-half widening twin of piece 56's 32300, with the same 5.2 by 37.6 cm.
            tableItem = table.CreateItem();
            tableItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularOutsideForm;
            tableItem.LineLocationForMainLine = LineLocation.RightHalf;
            tableItem.LineSteppingXInStitches = 0;
            tableItem.LineSteppingYInStitches = 0;
            tableItem.SteppingFactor = 0;
            tableItem.LineSizeXInStitches = 16;
            tableItem.LineSizeYInStitches = 124;
            tableItem.LineSizeXInCm = 5.2;
            tableItem.LineSizeYInCm = 37.6;
            tableItem.SteppingFactorHandKnitting = 0;
            tableItem.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
            tableItem.IsDynamicLineFunction = true;
            tableItem.GradingPointKey = Key16.Parse("6324");
            tableItem.Key = Key16.Parse("32400");
            tableItem.ItemColor = new Data.DataColor("#ff408080");
            table.AddOrSet(tableItem);
            // Right-half vertical line, 3.4 cm high like its left twin on this piece.
            tableItem = table.CreateItem();
            tableItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            tableItem.LineLocationForMainLine = LineLocation.RightHalf;
            tableItem.LineSteppingXInStitches = 0;
            tableItem.LineSteppingYInStitches = 10;
            tableItem.LineSizeXInStitches = 0;
            tableItem.LineSizeYInStitches = 10;
            tableItem.LineSizeXInCm = 0;
            tableItem.LineSizeYInCm = 3.4;
            tableItem.SteppingFactorHandKnitting = 0;
            tableItem.IsDynamicLineFunction = true;
            tableItem.GradingPointKey = Key16.Parse("6322");
            tableItem.Key = Key16.Parse("32200");
            tableItem.ItemColor = new Data.DataColor("#ffa0a0e0");
            table.AddOrSet(tableItem);
            // The right-half JCurveMirrored narrowing is tied to 6340. Its sizes match piece 53's
            // 34000.
            tableItem = table.CreateItem();
            tableItem.ShapeCurveTypeForMainLine = ShapeCurveType.JCurveMirrored;
            tableItem.LineLocationForMainLine = LineLocation.RightHalf;
            tableItem.LineSteppingXInStitches = 0;
            tableItem.LineSteppingYInStitches = 0;
            tableItem.SteppingFactor = 0;
            tableItem.LineSizeXInStitches = -20;
            tableItem.LineSizeYInStitches = 22;
            tableItem.LineSizeXInCm = -6.6;
            tableItem.LineSizeYInCm = 7.25;
            tableItem.SteppingFactorHandKnitting = 0;
            tableItem.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
            tableItem.IsDynamicLineFunction = true;
            tableItem.GradingPointKey = Key16.Parse("6340");
            tableItem.CurveParameterForMainLine.StepWidthNarrowing = 2;
            tableItem.CurveParameterForMainLine.IsCurveBindOffAllowed = true;
            tableItem.CurveParameterForMainLine.MinStepHeightAtEnd = 0;
            tableItem.CurveParameterForMainLine.IsFixedBindOffWidthInStitches = true;
            tableItem.Key = Key16.Parse("34000");
            tableItem.ItemColor = new Data.DataColor("#ffff40c0");
            table.AddOrSet(tableItem);
            // Right-half bind-off sub line following 34000. Its fields are the same as on piece
            // 53.
            tableItem = table.CreateItem();
            tableItem.LineLocationForMainLine = LineLocation.RightHalf;
            tableItem.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
            tableItem.IsDynamicLineFunction = true;
            tableItem.LineSteppingXInStitches = 0;
            tableItem.LineSteppingYInStitches = 0;
            tableItem.LineSizeXInStitches = 0;
            tableItem.LineSizeYInStitches = 0;
            tableItem.LineSizeXInCm = -1.5;
            tableItem.LineSizeYInCm = 0;
            tableItem.StitchDensityKey = Key16.Parse("1");
            tableItem.IsInsertedByBindOffForSubLine = true;
            tableItem.IsSteppingFactorFixedForSubLine = true;
            tableItem.Key = Key16.Parse("34001");
            tableItem.ItemColor = new Data.DataColor("#ffc0c0ff");
            table.AddOrSet(tableItem);
            // 34200 matches piece 53's 34200 in every size and curve setting. Only the grading
            // point, 6342, differs.
            tableItem = table.CreateItem();
            tableItem.ShapeCurveTypeForMainLine = ShapeCurveType.JCurveMirrored;
            tableItem.LineLocationForMainLine = LineLocation.RightHalf;
            tableItem.LineSteppingXInStitches = 0;
            tableItem.LineSteppingYInStitches = 0;
            tableItem.SteppingFactor = 0;
            tableItem.LineSizeXInStitches = -19;
            tableItem.LineSizeYInStitches = 21;
            tableItem.LineSizeXInCm = -6.5;
            tableItem.LineSizeYInCm = 7.24;
            tableItem.SteppingFactorHandKnitting = 0;
            tableItem.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
            tableItem.IsDynamicLineFunction = true;
            tableItem.GradingPointKey = Key16.Parse("6342");
            tableItem.CurveParameterForMainLine.StepWidthNarrowing = 2;
            tableItem.CurveParameterForMainLine.MinStepHeightAtEnd = 2;
            tableItem.Key = Key16.Parse("34200");
            tableItem.ItemColor = new Data.DataColor("#ffff40c0");
            table.AddOrSet(tableItem);
            // Piece 56 ends the right half in a gore line, 18 stitches across and 10 rows (-6.8 by
            // 2.4 cm). On piece 53 this is a flat WithoutFunction line, so 36200 is the piece 56
            // counterpart of piece 53's 36100 gore.
            tableItem = table.CreateItem();
            tableItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            tableItem.LineLocationForMainLine = LineLocation.RightHalf;
            tableItem.LineSteppingXInStitches = 0;
            tableItem.LineSteppingYInStitches = 0;
            tableItem.SteppingFactor = 0;
            tableItem.LineSizeXInStitches = -18;
            tableItem.LineSizeYInStitches = 10;
            tableItem.LineSizeXInCm = -6.8;
            tableItem.LineSizeYInCm = 2.4;
            tableItem.SteppingFactorHandKnitting = 0;
            tableItem.ShapeLineFunctionType = ShapeLineFunctionType.Gore;
            tableItem.GradingPointKey = Key16.Parse("6362");
            tableItem.IsGoreKnitting = true;
            tableItem.CurveParameterForMainLine.MinStepHeightAtEnd = 2;
            // Odd-numbered rows and 1 row in the gore, where piece 53 has even rows and 0. The 2
            // additional rows and the disabled bind-off and row alignment are the same on both
            // pieces.
            tableItem.CurveParameterForMainLine.SteppingHeightOption = SteppingHeight.OnOddNumberedRows;
            tableItem.GoreDataForMainLine.IsBindOff = false;
            tableItem.GoreDataForMainLine.IsAlignNumberOfRows = false;
            tableItem.GoreDataForMainLine.NumberOfRowsInGore = 1;
            tableItem.GoreDataForMainLine.NumberOfRowsAdditional = 2;
            tableItem.Key = Key16.Parse("36200");
            tableItem.ItemColor = new Data.DataColor("#ffaadf09");
            // Last write of the method. Nothing is returned, so callers see the template only
            // through the shape collection they passed in.
            table.AddOrSet(tableItem);
        }
        #endregion
    }
}
