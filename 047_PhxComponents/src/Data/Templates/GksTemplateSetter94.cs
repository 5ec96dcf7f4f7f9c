/*
 * Writes a complete two-piece grading template into the shape collection it is given. One method
 * fills the collection's Grading tables with formulas, dimensionings, grading points and fabric
 * pieces, appends to a measurement-order metadata list, finds or creates a base size, and then
 * builds one single shape per fabric piece with its outline lines and a mark. Every table is
 * filled the same way: CreateItem, property assignments, then AddOrSet. Items refer to one another
 * only by Key16 values, so an item may name a key that is added further down. Fabric piece keys 71
 * and 72 (written 0x47 and 0x48 where Key16 is built from an integer) split the data. Grading
 * points 213xx, dimensionings ending in 71 and the first shape belong to piece 71. Points 223xx,
 * dimensionings ending in 72 and the second shape belong to piece 72.
 */
namespace Phx.Components.Data.Templates
{
    using Phx.Components.Data.PatternData;
    using Phx.Components.Data.PatternData.Shape;
    using Phx.Components.Data.PatternData.Tables;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.InteropServices;

    /// <summary>
    /// GuidAttribute fixes the value of Type.GUID for this class. It is separate from the Guid
    /// values written into the pattern data inside SetTemplateData. The class has no fields, so
    /// each call works only on the collection passed to it.
    /// </summary>
    [Guid("bf5c992a-ab76-48c0-87c7-228cec613797")]
    public sealed class GksTemplateSetter94 : IGksTemplateSetter
    {
        /// <summary>
        /// Writes the whole template into shapeData in place and returns nothing. A null shapeData
        /// throws NullReferenceException at the first property access. The base size must be found
        /// or created before the two CreateNewSingleShape calls near the end, because both shapes
        /// are built on it. Within a table, order is not relied on: formula 19800 names 19200 and
        /// 19300 before those items are created.
        /// </summary>
        public void SetTemplateData(IShapeCollection shapeData)
        {
            // The size Guid chosen here is repeated on every size-specific record, in the
            // base-size lookup and as the Id of a newly created base size. Changing it in one
            // place only would leave those records naming a different size from the selected one.
            // Guid.Parse here and new Guid(string) further down read the same hyphenated text to
            // equal values.
            shapeData.Grading.SelectedShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            // Formula table. Each item holds an expression over bracketed keys, the list of keys
            // the expression uses, its own Key and one size-specific record. Nine items are added,
            // in this order: 20400, 19800, 19900, 19200, 19300, 19400, 19500, 19600 and 19700.
            ITableRefFormula tableFormula = shapeData.Grading.TableFormula;
            // Every item in this method is built the same way: create it from its table, fill it,
            // attach nested records through the item's own Add methods, then pass it to AddOrSet.
            // The Key is always assigned before AddOrSet, and nested size records, spans and
            // dependencies are always attached before it.
            ITableItemRefFormula item = tableFormula.CreateItem();
            // Worked example: with [M5200] at 50, this item yields 50 * 0.96 = 48. In every
            // formula here, keys written [M...] in the expression appear in the reference list
            // with flag true, and keys written [F...] appear with flag false. An edited expression
            // needs its reference list edited to match.
            item.FormulaExpression = "[M5200] * 0.96";
            item.UsedMeasurementOrFormula = [new UsedMeasurementOrFormulaReference(true, new Key16(5200))];
            // One control Guid is stamped on every formula, dimensioning, grading point and fabric
            // piece item in this method. Shape lines and shape marks do not set it.
            item.ShapeTypeControlId = Guid.Parse("1fb4dbc6-4b1a-4ef5-a13b-940a7931c6ca");
            // Key 20400 is parsed from text here, while the reference list above builds Key16 from
            // an int. Dimensionings 20471 and 20472 reach this item through FormulaKey. It is also
            // the first entry appended to MeasurementSequence further down.
            item.Key = Key16.Parse("20400");
            // Description holds a gid-prefixed braced identifier rather than readable text. Each
            // formula item carries a different one.
            item.Description = "gid:{70b07006-90b5-460a-9f63-44049db1be86}";
            // Each formula item gets exactly one size-specific record, tied to the same size Guid
            // as SelectedShapeSizeId. The record reaches the item through
            // AddSizeSpecificMeasurementOrFormulaData.
            ISizeSpecificMeasurementOrFormulaData sizeData = item.CreateSizeSpecificMeasurementOrFormulaData();
            sizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            // LengthInCm is -1.0 on all nine formula records. No expression is evaluated anywhere
            // in this method, so no computed length is stored here.
            sizeData.LengthInCm = -1.0;
            item.AddSizeSpecificMeasurementOrFormulaData(sizeData);
            // After this call, item is reassigned to a fresh CreateItem result. Each following
            // block therefore starts from a new object and does not edit the one just stored.
            tableFormula.AddOrSet(item);
            item = tableFormula.CreateItem();
            // Computes the length of the hypotenuse for two offsets, dx = M5200 - M9200 and dy =
            // F19200 / 2 - F19300. Example: M5200 = 33, M9200 = 30, F19200 = 20 and F19300 = 6
            // give dx = 3 and dy = 10 - 6 = 4, so Sqrt(9 + 16) = 5. Both F keys are items added
            // later in this table.
            item.FormulaExpression = "Sqrt(Pow([M5200]-[M9200],2)+Pow([F19200] /2-[F19300] ,2))";
            // Four references, in the order they first appear in the expression: the two M keys
            // with flag true, then the two F keys with flag false.
            item.UsedMeasurementOrFormula = [new UsedMeasurementOrFormulaReference(true, new Key16(5200)), new UsedMeasurementOrFormulaReference(true, new Key16(9200)), new UsedMeasurementOrFormulaReference(false, new Key16(19200)), new UsedMeasurementOrFormulaReference(false, new Key16(19300))];
            item.ShapeTypeControlId = Guid.Parse("1fb4dbc6-4b1a-4ef5-a13b-940a7931c6ca");
            // No dimensioning names 19800 through FormulaKey. It is read only as F19800 inside
            // formula 19900.
            item.Key = Key16.Parse("19800");
            item.Description = "gid:{9e33e499-a19a-4e0a-802e-00ee369d1c64}";
            sizeData = item.CreateSizeSpecificMeasurementOrFormulaData();
            sizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeData.LengthInCm = -1.0;
            item.AddSizeSpecificMeasurementOrFormulaData(sizeData);
            tableFormula.AddOrSet(item);
            item = tableFormula.CreateItem();
            // Reverses the step above: given the hypotenuse F19800 and one leg F19400 - F19200 /
            // 2, it yields the other leg. Example: F19800 = 5, F19400 = 13 and F19200 = 20 give 13
            // - 10 = 3, so Sqrt(25 - 9) = 4. The value under Sqrt turns negative whenever the
            // absolute value of F19400 - F19200 / 2 exceeds F19800.
            item.FormulaExpression = "Sqrt(Pow([F19800] ,2)-Pow([F19400]-[F19200]/2,2))";
            // Three F references, all flagged false. This is the only formula built purely from
            // other formulas.
            item.UsedMeasurementOrFormula = [new UsedMeasurementOrFormulaReference(false, new Key16(19800)), new UsedMeasurementOrFormulaReference(false, new Key16(19400)), new UsedMeasurementOrFormulaReference(false, new Key16(19200))];
            item.ShapeTypeControlId = Guid.Parse("1fb4dbc6-4b1a-4ef5-a13b-940a7931c6ca");
            item.Key = Key16.Parse("19900");
            item.Description = "gid:{461573f3-1999-40a5-aab6-57d97665d591}";
            sizeData = item.CreateSizeSpecificMeasurementOrFormulaData();
            sizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeData.LengthInCm = -1.0;
            item.AddSizeSpecificMeasurementOrFormulaData(sizeData);
            tableFormula.AddOrSet(item);
            item = tableFormula.CreateItem();
            // Doubles M9700 and adds a quarter: M9700 = 20 gives 20 * 2 * 1.25 = 50. Formulas
            // 19800 and 19900 read this value as F19200 and halve it (25 in this example).
            // Dimensionings 19271 and 19272 also name it through FormulaKey.
            item.FormulaExpression = "[M9700] * 2 * 1.25";
            item.UsedMeasurementOrFormula = [new UsedMeasurementOrFormulaReference(true, new Key16(9700))];
            item.ShapeTypeControlId = Guid.Parse("1fb4dbc6-4b1a-4ef5-a13b-940a7931c6ca");
            item.Key = Key16.Parse("19200");
            item.Description = "gid:{f9de870f-8a38-42bc-8178-89ce890ddc3d}";
            sizeData = item.CreateSizeSpecificMeasurementOrFormulaData();
            sizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeData.LengthInCm = -1.0;
            item.AddSizeSpecificMeasurementOrFormulaData(sizeData);
            tableFormula.AddOrSet(item);
            item = tableFormula.CreateItem();
            // 19300 and 19400 scale the same measurement M9500 down and up by five percent. M9500
            // = 40 gives 38 here and 42 in the next item, so 19400 minus 19300 is always one tenth
            // of M9500 (4 in this example). Formula 19800 reads this item as F19300.
            item.FormulaExpression = "[M9500] * 0.95";
            item.UsedMeasurementOrFormula = [new UsedMeasurementOrFormulaReference(true, new Key16(9500))];
            item.ShapeTypeControlId = Guid.Parse("1fb4dbc6-4b1a-4ef5-a13b-940a7931c6ca");
            item.Key = Key16.Parse("19300");
            item.Description = "gid:{a85dc0d6-69ee-4b4a-861a-12a776d86a40}";
            sizeData = item.CreateSizeSpecificMeasurementOrFormulaData();
            sizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeData.LengthInCm = -1.0;
            item.AddSizeSpecificMeasurementOrFormulaData(sizeData);
            tableFormula.AddOrSet(item);
            item = tableFormula.CreateItem();
            // Upper half of the M9500 pair started above. Formula 19900 reads it as F19400, and
            // dimensionings 19471 and 19472 name it through FormulaKey.
            item.FormulaExpression = "[M9500] * 1.05";
            item.UsedMeasurementOrFormula = [new UsedMeasurementOrFormulaReference(true, new Key16(9500))];
            item.ShapeTypeControlId = Guid.Parse("1fb4dbc6-4b1a-4ef5-a13b-940a7931c6ca");
            item.Key = Key16.Parse("19400");
            item.Description = "gid:{202424ab-0c27-4aeb-9ac0-7a4a21ca17ff}";
            sizeData = item.CreateSizeSpecificMeasurementOrFormulaData();
            sizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeData.LengthInCm = -1.0;
            item.AddSizeSpecificMeasurementOrFormulaData(sizeData);
            tableFormula.AddOrSet(item);
            item = tableFormula.CreateItem();
            // 19500 and 19600 repeat the plus and minus five percent pair for M9600: M9600 = 60
            // gives 57 here and 63 in the next item. Dimensionings 19571 and 19572 use 19500;
            // 19671 and 19672 use 19600.
            item.FormulaExpression = "[M9600] * 0.95";
            item.UsedMeasurementOrFormula = [new UsedMeasurementOrFormulaReference(true, new Key16(9600))];
            item.ShapeTypeControlId = Guid.Parse("1fb4dbc6-4b1a-4ef5-a13b-940a7931c6ca");
            item.Key = Key16.Parse("19500");
            item.Description = "gid:{807c0b15-18e8-49d0-aea7-cb627d5c9cbe}";
            sizeData = item.CreateSizeSpecificMeasurementOrFormulaData();
            sizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeData.LengthInCm = -1.0;
            item.AddSizeSpecificMeasurementOrFormulaData(sizeData);
            tableFormula.AddOrSet(item);
            item = tableFormula.CreateItem();
            // No other formula reads 19600. It is used only by its two dimensionings.
            item.FormulaExpression = "[M9600] * 1.05";
            item.UsedMeasurementOrFormula = [new UsedMeasurementOrFormulaReference(true, new Key16(9600))];
            item.ShapeTypeControlId = Guid.Parse("1fb4dbc6-4b1a-4ef5-a13b-940a7931c6ca");
            item.Key = Key16.Parse("19600");
            item.Description = "gid:{b6932d31-02b3-479a-b6d3-92fa68863a4a}";
            sizeData = item.CreateSizeSpecificMeasurementOrFormulaData();
            sizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeData.LengthInCm = -1.0;
            item.AddSizeSpecificMeasurementOrFormulaData(sizeData);
            tableFormula.AddOrSet(item);
            item = tableFormula.CreateItem();
            // Subtracts a [P2] value from M5900. [P2] is the one bracket token in this table that
            // is neither an M nor an F key. With M5900 = 45 and P2 = 2 the result is 43.
            // Dimensionings 19771 and 19772 use this formula, while 5971 and 5972 use M5900
            // directly through MeasurementKey.
            item.FormulaExpression = "[M5900] - [P2]";
            item.UsedMeasurementOrFormula = [new UsedMeasurementOrFormulaReference(true, new Key16(5900))];
            item.ShapeTypeControlId = Guid.Parse("1fb4dbc6-4b1a-4ef5-a13b-940a7931c6ca");
            item.Key = Key16.Parse("19700");
            item.Description = "gid:{fe7e81f2-b731-4f0e-b4c6-6c72ac7637b8}";
            sizeData = item.CreateSizeSpecificMeasurementOrFormulaData();
            sizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeData.LengthInCm = -1.0;
            item.AddSizeSpecificMeasurementOrFormulaData(sizeData);
            // Last formula item. The nine keys now in the table are appended, unchanged but in a
            // different order, to MeasurementSequence further down.
            tableFormula.AddOrSet(item);
            // Dimensioning table. Each item ties a formula (FormulaKey) or a raw measurement
            // (MeasurementKey) to one fabric piece and lists one or two spans. A span runs from a
            // start to an end grading point and carries Factor and Offset. Item keys are the
            // source key plus 71 for piece 0x47 or plus 72 for piece 0x48; formula 19200, for
            // example, gives 19271 and 19272. Twenty-eight items are added.
            ITableRefDimensioning tableDimensioning = shapeData.Grading.TableDimensioning;
            ITableItemRefDimensioning dimensioning = tableDimensioning.CreateItem();
            // IsHorizontal is set to true on the first fourteen dimensionings only, 19271 through
            // 19772 in the order written. From 20471 onward it is not assigned, so those items
            // keep whatever value CreateItem gives them.
            dimensioning.IsHorizontal = new bool?(true);
            // 0x47 is 71, the key of the front fabric piece added after the grading points. Every
            // grading point named in this item's spans is also registered on piece 0x47.
            dimensioning.FabricPieceKey = new Key16(0x47);
            dimensioning.ShapeTypeControlId = Guid.Parse("1fb4dbc6-4b1a-4ef5-a13b-940a7931c6ca");
            dimensioning.Key = Key16.Parse("19271");
            // Across all 28 dimensionings, an item sets either FormulaKey or MeasurementKey, never
            // both. Sixteen items use formulas and twelve use measurements.
            dimensioning.FormulaKey = new Key16?(Key16.Parse("19200"));
            // Unlike the formula records, dimensioning size records carry only the size Guid and
            // no length.
            ISizeSpecificDimensioningData dimensioningSize = dimensioning.CreateSizeSpecificDimensioningData();
            dimensioningSize.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            dimensioning.AddSizeSpecificDimensioningData(dimensioningSize);
            // The first span of 19271 runs from 21301 to 21302 with Offset -4.0. The second runs
            // from 21303 to 21304 with Offset 0.0. Both spans join points that the grading point
            // table declares as vertical-axis mirrors of each other. Factor is 1.0 on every span
            // in this method, so only Offset varies, taking the values -8, -4, 0, 4 or 8.
            IConcreteDimensioningData concrete = dimensioning.CreateConcreteDimensioningData();
            concrete.StartGradingPointKey = Key16.Parse("21301");
            concrete.EndGradingPointKey = Key16.Parse("21302");
            concrete.Factor = new double?(1.0);
            concrete.Offset = new double?(-4.0);
            dimensioning.AddConcreteDimensioningData(concrete);
            concrete = dimensioning.CreateConcreteDimensioningData();
            concrete.StartGradingPointKey = Key16.Parse("21303");
            concrete.EndGradingPointKey = Key16.Parse("21304");
            concrete.Factor = new double?(1.0);
            concrete.Offset = new double?(0.0);
            dimensioning.AddConcreteDimensioningData(concrete);
            tableDimensioning.AddOrSet(dimensioning);
            dimensioning = tableDimensioning.CreateItem();
            dimensioning.IsHorizontal = new bool?(true);
            // Piece-72 counterpart of 19271. It uses the same formula and offsets, with 22301 to
            // 22302 and 22303 to 22304 in place of the 213xx points.
            dimensioning.FabricPieceKey = new Key16(0x48);
            dimensioning.ShapeTypeControlId = Guid.Parse("1fb4dbc6-4b1a-4ef5-a13b-940a7931c6ca");
            dimensioning.Key = Key16.Parse("19272");
            dimensioning.FormulaKey = new Key16?(Key16.Parse("19200"));
            dimensioningSize = dimensioning.CreateSizeSpecificDimensioningData();
            dimensioningSize.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            dimensioning.AddSizeSpecificDimensioningData(dimensioningSize);
            concrete = dimensioning.CreateConcreteDimensioningData();
            concrete.StartGradingPointKey = Key16.Parse("22301");
            concrete.EndGradingPointKey = Key16.Parse("22302");
            concrete.Factor = new double?(1.0);
            concrete.Offset = new double?(-4.0);
            dimensioning.AddConcreteDimensioningData(concrete);
            concrete = dimensioning.CreateConcreteDimensioningData();
            concrete.StartGradingPointKey = Key16.Parse("22303");
            concrete.EndGradingPointKey = Key16.Parse("22304");
            concrete.Factor = new double?(1.0);
            concrete.Offset = new double?(0.0);
            dimensioning.AddConcreteDimensioningData(concrete);
            tableDimensioning.AddOrSet(dimensioning);
            // A single span runs from 21329 to 65464, the declared origin point of piece 0x47.
            // Every dimensioning whose span ends at 65464 is on piece 0x47. Every one ending at
            // 65463 is on piece 0x48, which matches the pieces those two points are registered on.
            dimensioning = tableDimensioning.CreateItem();
            dimensioning.IsHorizontal = new bool?(true);
            dimensioning.FabricPieceKey = new Key16(0x47);
            dimensioning.ShapeTypeControlId = Guid.Parse("1fb4dbc6-4b1a-4ef5-a13b-940a7931c6ca");
            dimensioning.Key = Key16.Parse("19571");
            dimensioning.FormulaKey = new Key16?(Key16.Parse("19500"));
            dimensioningSize = dimensioning.CreateSizeSpecificDimensioningData();
            dimensioningSize.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            dimensioning.AddSizeSpecificDimensioningData(dimensioningSize);
            concrete = dimensioning.CreateConcreteDimensioningData();
            concrete.StartGradingPointKey = Key16.Parse("21329");
            concrete.EndGradingPointKey = Key16.Parse("65464");
            concrete.Factor = new double?(1.0);
            concrete.Offset = new double?(0.0);
            dimensioning.AddConcreteDimensioningData(concrete);
            tableDimensioning.AddOrSet(dimensioning);
            // This span starts at 22330, not 22329, so 213xx and 223xx points do not correspond by
            // adding 1000. 22330 carries the 25-stitch widening in the second shape, just as 21329
            // carries it in the first.
            dimensioning = tableDimensioning.CreateItem();
            dimensioning.IsHorizontal = new bool?(true);
            dimensioning.FabricPieceKey = new Key16(0x48);
            dimensioning.ShapeTypeControlId = Guid.Parse("1fb4dbc6-4b1a-4ef5-a13b-940a7931c6ca");
            dimensioning.Key = Key16.Parse("19572");
            dimensioning.FormulaKey = new Key16?(Key16.Parse("19500"));
            dimensioningSize = dimensioning.CreateSizeSpecificDimensioningData();
            dimensioningSize.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            dimensioning.AddSizeSpecificDimensioningData(dimensioningSize);
            concrete = dimensioning.CreateConcreteDimensioningData();
            concrete.StartGradingPointKey = Key16.Parse("22330");
            concrete.EndGradingPointKey = Key16.Parse("65463");
            concrete.Factor = new double?(1.0);
            concrete.Offset = new double?(0.0);
            dimensioning.AddConcreteDimensioningData(concrete);
            tableDimensioning.AddOrSet(dimensioning);
            // Starts at 21334, the grading point of the first shape's 30-stitch widening 33400.
            dimensioning = tableDimensioning.CreateItem();
            dimensioning.IsHorizontal = new bool?(true);
            dimensioning.FabricPieceKey = new Key16(0x47);
            dimensioning.ShapeTypeControlId = Guid.Parse("1fb4dbc6-4b1a-4ef5-a13b-940a7931c6ca");
            dimensioning.Key = Key16.Parse("19671");
            dimensioning.FormulaKey = new Key16?(Key16.Parse("19600"));
            dimensioningSize = dimensioning.CreateSizeSpecificDimensioningData();
            dimensioningSize.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            dimensioning.AddSizeSpecificDimensioningData(dimensioningSize);
            concrete = dimensioning.CreateConcreteDimensioningData();
            concrete.StartGradingPointKey = Key16.Parse("21334");
            concrete.EndGradingPointKey = Key16.Parse("65464");
            concrete.Factor = new double?(1.0);
            concrete.Offset = new double?(0.0);
            dimensioning.AddConcreteDimensioningData(concrete);
            tableDimensioning.AddOrSet(dimensioning);
            dimensioning = tableDimensioning.CreateItem();
            dimensioning.IsHorizontal = new bool?(true);
            dimensioning.FabricPieceKey = new Key16(0x48);
            dimensioning.ShapeTypeControlId = Guid.Parse("1fb4dbc6-4b1a-4ef5-a13b-940a7931c6ca");
            dimensioning.Key = Key16.Parse("19672");
            dimensioning.FormulaKey = new Key16?(Key16.Parse("19600"));
            dimensioningSize = dimensioning.CreateSizeSpecificDimensioningData();
            dimensioningSize.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            dimensioning.AddSizeSpecificDimensioningData(dimensioningSize);
            concrete = dimensioning.CreateConcreteDimensioningData();
            concrete.StartGradingPointKey = Key16.Parse("22333");
            concrete.EndGradingPointKey = Key16.Parse("65463");
            concrete.Factor = new double?(1.0);
            concrete.Offset = new double?(0.0);
            dimensioning.AddConcreteDimensioningData(concrete);
            tableDimensioning.AddOrSet(dimensioning);
            // Two spans for formula 19300, from 21325 and from 21327, both ending at 65464 with
            // Offset 0. 21325 is also the vertical reference point of fabric piece 71.
            dimensioning = tableDimensioning.CreateItem();
            dimensioning.IsHorizontal = new bool?(true);
            dimensioning.FabricPieceKey = new Key16(0x47);
            dimensioning.ShapeTypeControlId = Guid.Parse("1fb4dbc6-4b1a-4ef5-a13b-940a7931c6ca");
            dimensioning.Key = Key16.Parse("19371");
            dimensioning.FormulaKey = new Key16?(Key16.Parse("19300"));
            dimensioningSize = dimensioning.CreateSizeSpecificDimensioningData();
            dimensioningSize.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            dimensioning.AddSizeSpecificDimensioningData(dimensioningSize);
            concrete = dimensioning.CreateConcreteDimensioningData();
            concrete.StartGradingPointKey = Key16.Parse("21325");
            concrete.EndGradingPointKey = Key16.Parse("65464");
            concrete.Factor = new double?(1.0);
            concrete.Offset = new double?(0.0);
            dimensioning.AddConcreteDimensioningData(concrete);
            concrete = dimensioning.CreateConcreteDimensioningData();
            concrete.StartGradingPointKey = Key16.Parse("21327");
            concrete.EndGradingPointKey = Key16.Parse("65464");
            concrete.Factor = new double?(1.0);
            concrete.Offset = new double?(0.0);
            dimensioning.AddConcreteDimensioningData(concrete);
            tableDimensioning.AddOrSet(dimensioning);
            // Counterpart of 19371. 22326, the vertical reference point of piece 72, takes the
            // place of 21325.
            dimensioning = tableDimensioning.CreateItem();
            dimensioning.IsHorizontal = new bool?(true);
            dimensioning.FabricPieceKey = new Key16(0x48);
            dimensioning.ShapeTypeControlId = Guid.Parse("1fb4dbc6-4b1a-4ef5-a13b-940a7931c6ca");
            dimensioning.Key = Key16.Parse("19372");
            dimensioning.FormulaKey = new Key16?(Key16.Parse("19300"));
            dimensioningSize = dimensioning.CreateSizeSpecificDimensioningData();
            dimensioningSize.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            dimensioning.AddSizeSpecificDimensioningData(dimensioningSize);
            concrete = dimensioning.CreateConcreteDimensioningData();
            concrete.StartGradingPointKey = Key16.Parse("22326");
            concrete.EndGradingPointKey = Key16.Parse("65463");
            concrete.Factor = new double?(1.0);
            concrete.Offset = new double?(0.0);
            dimensioning.AddConcreteDimensioningData(concrete);
            concrete = dimensioning.CreateConcreteDimensioningData();
            concrete.StartGradingPointKey = Key16.Parse("22328");
            concrete.EndGradingPointKey = Key16.Parse("65463");
            concrete.Factor = new double?(1.0);
            concrete.Offset = new double?(0.0);
            dimensioning.AddConcreteDimensioningData(concrete);
            tableDimensioning.AddOrSet(dimensioning);
            // Formula 19400 spans from 21330 and from 21332 to 65464. Those are the grading points
            // of the first shape's RightHalf widenings 33000 and 33200.
            dimensioning = tableDimensioning.CreateItem();
            dimensioning.IsHorizontal = new bool?(true);
            dimensioning.FabricPieceKey = new Key16(0x47);
            dimensioning.ShapeTypeControlId = Guid.Parse("1fb4dbc6-4b1a-4ef5-a13b-940a7931c6ca");
            dimensioning.Key = Key16.Parse("19471");
            dimensioning.FormulaKey = new Key16?(Key16.Parse("19400"));
            dimensioningSize = dimensioning.CreateSizeSpecificDimensioningData();
            dimensioningSize.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            dimensioning.AddSizeSpecificDimensioningData(dimensioningSize);
            concrete = dimensioning.CreateConcreteDimensioningData();
            concrete.StartGradingPointKey = Key16.Parse("21330");
            concrete.EndGradingPointKey = Key16.Parse("65464");
            concrete.Factor = new double?(1.0);
            concrete.Offset = new double?(0.0);
            dimensioning.AddConcreteDimensioningData(concrete);
            concrete = dimensioning.CreateConcreteDimensioningData();
            concrete.StartGradingPointKey = Key16.Parse("21332");
            concrete.EndGradingPointKey = Key16.Parse("65464");
            concrete.Factor = new double?(1.0);
            concrete.Offset = new double?(0.0);
            dimensioning.AddConcreteDimensioningData(concrete);
            tableDimensioning.AddOrSet(dimensioning);
            dimensioning = tableDimensioning.CreateItem();
            dimensioning.IsHorizontal = new bool?(true);
            dimensioning.FabricPieceKey = new Key16(0x48);
            dimensioning.ShapeTypeControlId = Guid.Parse("1fb4dbc6-4b1a-4ef5-a13b-940a7931c6ca");
            dimensioning.Key = Key16.Parse("19472");
            dimensioning.FormulaKey = new Key16?(Key16.Parse("19400"));
            dimensioningSize = dimensioning.CreateSizeSpecificDimensioningData();
            dimensioningSize.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            dimensioning.AddSizeSpecificDimensioningData(dimensioningSize);
            concrete = dimensioning.CreateConcreteDimensioningData();
            concrete.StartGradingPointKey = Key16.Parse("22329");
            concrete.EndGradingPointKey = Key16.Parse("65463");
            concrete.Factor = new double?(1.0);
            concrete.Offset = new double?(0.0);
            dimensioning.AddConcreteDimensioningData(concrete);
            concrete = dimensioning.CreateConcreteDimensioningData();
            concrete.StartGradingPointKey = Key16.Parse("22331");
            concrete.EndGradingPointKey = Key16.Parse("65463");
            concrete.Factor = new double?(1.0);
            concrete.Offset = new double?(0.0);
            dimensioning.AddConcreteDimensioningData(concrete);
            tableDimensioning.AddOrSet(dimensioning);
            // First item that uses MeasurementKey instead of FormulaKey. It names measurement
            // 5900, the same one formula 19700 subtracts [P2] from. Its two spans start at 21323
            // and 21326 with Offsets 4 and 8.
            dimensioning = tableDimensioning.CreateItem();
            dimensioning.IsHorizontal = new bool?(true);
            dimensioning.FabricPieceKey = new Key16(0x47);
            dimensioning.ShapeTypeControlId = Guid.Parse("1fb4dbc6-4b1a-4ef5-a13b-940a7931c6ca");
            dimensioning.Key = Key16.Parse("5971");
            dimensioning.MeasurementKey = new Key16?(Key16.Parse("5900"));
            dimensioningSize = dimensioning.CreateSizeSpecificDimensioningData();
            dimensioningSize.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            dimensioning.AddSizeSpecificDimensioningData(dimensioningSize);
            concrete = dimensioning.CreateConcreteDimensioningData();
            concrete.StartGradingPointKey = Key16.Parse("21323");
            concrete.EndGradingPointKey = Key16.Parse("65464");
            concrete.Factor = new double?(1.0);
            concrete.Offset = new double?(4.0);
            dimensioning.AddConcreteDimensioningData(concrete);
            concrete = dimensioning.CreateConcreteDimensioningData();
            concrete.StartGradingPointKey = Key16.Parse("21326");
            concrete.EndGradingPointKey = Key16.Parse("65464");
            concrete.Factor = new double?(1.0);
            concrete.Offset = new double?(8.0);
            dimensioning.AddConcreteDimensioningData(concrete);
            tableDimensioning.AddOrSet(dimensioning);
            dimensioning = tableDimensioning.CreateItem();
            dimensioning.IsHorizontal = new bool?(true);
            dimensioning.FabricPieceKey = new Key16(0x48);
            dimensioning.ShapeTypeControlId = Guid.Parse("1fb4dbc6-4b1a-4ef5-a13b-940a7931c6ca");
            dimensioning.Key = Key16.Parse("5972");
            dimensioning.MeasurementKey = new Key16?(Key16.Parse("5900"));
            dimensioningSize = dimensioning.CreateSizeSpecificDimensioningData();
            dimensioningSize.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            dimensioning.AddSizeSpecificDimensioningData(dimensioningSize);
            concrete = dimensioning.CreateConcreteDimensioningData();
            concrete.StartGradingPointKey = Key16.Parse("22324");
            concrete.EndGradingPointKey = Key16.Parse("65463");
            concrete.Factor = new double?(1.0);
            concrete.Offset = new double?(4.0);
            dimensioning.AddConcreteDimensioningData(concrete);
            concrete = dimensioning.CreateConcreteDimensioningData();
            concrete.StartGradingPointKey = Key16.Parse("22325");
            concrete.EndGradingPointKey = Key16.Parse("65463");
            concrete.Factor = new double?(1.0);
            concrete.Offset = new double?(8.0);
            dimensioning.AddConcreteDimensioningData(concrete);
            tableDimensioning.AddOrSet(dimensioning);
            // One span from 21322, the point of the first shape's 9-stitch WithoutFunction line,
            // to 65464 with Offset 4.
            dimensioning = tableDimensioning.CreateItem();
            dimensioning.IsHorizontal = new bool?(true);
            dimensioning.FabricPieceKey = new Key16(0x47);
            dimensioning.ShapeTypeControlId = Guid.Parse("1fb4dbc6-4b1a-4ef5-a13b-940a7931c6ca");
            dimensioning.Key = Key16.Parse("19771");
            dimensioning.FormulaKey = new Key16?(Key16.Parse("19700"));
            dimensioningSize = dimensioning.CreateSizeSpecificDimensioningData();
            dimensioningSize.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            dimensioning.AddSizeSpecificDimensioningData(dimensioningSize);
            concrete = dimensioning.CreateConcreteDimensioningData();
            concrete.StartGradingPointKey = Key16.Parse("21322");
            concrete.EndGradingPointKey = Key16.Parse("65464");
            concrete.Factor = new double?(1.0);
            concrete.Offset = new double?(4.0);
            dimensioning.AddConcreteDimensioningData(concrete);
            tableDimensioning.AddOrSet(dimensioning);
            dimensioning = tableDimensioning.CreateItem();
            dimensioning.IsHorizontal = new bool?(true);
            dimensioning.FabricPieceKey = new Key16(0x48);
            dimensioning.ShapeTypeControlId = Guid.Parse("1fb4dbc6-4b1a-4ef5-a13b-940a7931c6ca");
            dimensioning.Key = Key16.Parse("19772");
            dimensioning.FormulaKey = new Key16?(Key16.Parse("19700"));
            dimensioningSize = dimensioning.CreateSizeSpecificDimensioningData();
            dimensioningSize.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            dimensioning.AddSizeSpecificDimensioningData(dimensioningSize);
            concrete = dimensioning.CreateConcreteDimensioningData();
            concrete.StartGradingPointKey = Key16.Parse("22321");
            concrete.EndGradingPointKey = Key16.Parse("65463");
            concrete.Factor = new double?(1.0);
            concrete.Offset = new double?(4.0);
            dimensioning.AddConcreteDimensioningData(concrete);
            tableDimensioning.AddOrSet(dimensioning);
            // IsHorizontal is left unassigned from here on. 20471 spans from 21301 to 21323, and
            // both of those points carry mirror dependencies in the grading point table (with
            // 21302 and 21328).
            dimensioning = tableDimensioning.CreateItem();
            dimensioning.FabricPieceKey = new Key16(0x47);
            dimensioning.ShapeTypeControlId = Guid.Parse("1fb4dbc6-4b1a-4ef5-a13b-940a7931c6ca");
            dimensioning.Key = Key16.Parse("20471");
            dimensioning.FormulaKey = new Key16?(Key16.Parse("20400"));
            dimensioningSize = dimensioning.CreateSizeSpecificDimensioningData();
            dimensioningSize.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            dimensioning.AddSizeSpecificDimensioningData(dimensioningSize);
            concrete = dimensioning.CreateConcreteDimensioningData();
            concrete.StartGradingPointKey = Key16.Parse("21301");
            concrete.EndGradingPointKey = Key16.Parse("21323");
            concrete.Factor = new double?(1.0);
            concrete.Offset = new double?(0.0);
            dimensioning.AddConcreteDimensioningData(concrete);
            tableDimensioning.AddOrSet(dimensioning);
            // This span starts at 22302, the mirror partner of 22301, while 20471 starts at 21301.
            // The two pieces do not use the same relative point for this formula.
            dimensioning = tableDimensioning.CreateItem();
            dimensioning.FabricPieceKey = new Key16(0x48);
            dimensioning.ShapeTypeControlId = Guid.Parse("1fb4dbc6-4b1a-4ef5-a13b-940a7931c6ca");
            dimensioning.Key = Key16.Parse("20472");
            dimensioning.FormulaKey = new Key16?(Key16.Parse("20400"));
            dimensioningSize = dimensioning.CreateSizeSpecificDimensioningData();
            dimensioningSize.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            dimensioning.AddSizeSpecificDimensioningData(dimensioningSize);
            concrete = dimensioning.CreateConcreteDimensioningData();
            concrete.StartGradingPointKey = Key16.Parse("22302");
            concrete.EndGradingPointKey = Key16.Parse("22324");
            concrete.Factor = new double?(1.0);
            concrete.Offset = new double?(0.0);
            dimensioning.AddConcreteDimensioningData(concrete);
            tableDimensioning.AddOrSet(dimensioning);
            dimensioning = tableDimensioning.CreateItem();
            dimensioning.FabricPieceKey = new Key16(0x47);
            dimensioning.ShapeTypeControlId = Guid.Parse("1fb4dbc6-4b1a-4ef5-a13b-940a7931c6ca");
            dimensioning.Key = Key16.Parse("9871");
            dimensioning.MeasurementKey = new Key16?(Key16.Parse("9800"));
            dimensioningSize = dimensioning.CreateSizeSpecificDimensioningData();
            dimensioningSize.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            dimensioning.AddSizeSpecificDimensioningData(dimensioningSize);
            concrete = dimensioning.CreateConcreteDimensioningData();
            concrete.StartGradingPointKey = Key16.Parse("21301");
            concrete.EndGradingPointKey = Key16.Parse("21303");
            concrete.Factor = new double?(1.0);
            concrete.Offset = new double?(-4.0);
            dimensioning.AddConcreteDimensioningData(concrete);
            tableDimensioning.AddOrSet(dimensioning);
            dimensioning = tableDimensioning.CreateItem();
            dimensioning.FabricPieceKey = new Key16(0x48);
            dimensioning.ShapeTypeControlId = Guid.Parse("1fb4dbc6-4b1a-4ef5-a13b-940a7931c6ca");
            dimensioning.Key = Key16.Parse("9872");
            dimensioning.MeasurementKey = new Key16?(Key16.Parse("9800"));
            dimensioningSize = dimensioning.CreateSizeSpecificDimensioningData();
            dimensioningSize.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            dimensioning.AddSizeSpecificDimensioningData(dimensioningSize);
            concrete = dimensioning.CreateConcreteDimensioningData();
            concrete.StartGradingPointKey = Key16.Parse("22301");
            concrete.EndGradingPointKey = Key16.Parse("22303");
            concrete.Factor = new double?(1.0);
            concrete.Offset = new double?(-4.0);
            dimensioning.AddConcreteDimensioningData(concrete);
            tableDimensioning.AddOrSet(dimensioning);
            // Two spans: 21323 to 21329 and 21328 to 21334. 21323 and 21328 are mirror partners.
            // The end points 21329 and 21334 are the grading points of the first shape's widenings
            // 32900 and 33400.
            dimensioning = tableDimensioning.CreateItem();
            dimensioning.FabricPieceKey = new Key16(0x47);
            dimensioning.ShapeTypeControlId = Guid.Parse("1fb4dbc6-4b1a-4ef5-a13b-940a7931c6ca");
            dimensioning.Key = Key16.Parse("9371");
            dimensioning.MeasurementKey = new Key16?(Key16.Parse("9300"));
            dimensioningSize = dimensioning.CreateSizeSpecificDimensioningData();
            dimensioningSize.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            dimensioning.AddSizeSpecificDimensioningData(dimensioningSize);
            concrete = dimensioning.CreateConcreteDimensioningData();
            concrete.StartGradingPointKey = Key16.Parse("21323");
            concrete.EndGradingPointKey = Key16.Parse("21329");
            concrete.Factor = new double?(1.0);
            concrete.Offset = new double?(0.0);
            dimensioning.AddConcreteDimensioningData(concrete);
            concrete = dimensioning.CreateConcreteDimensioningData();
            concrete.StartGradingPointKey = Key16.Parse("21328");
            concrete.EndGradingPointKey = Key16.Parse("21334");
            concrete.Factor = new double?(1.0);
            concrete.Offset = new double?(0.0);
            dimensioning.AddConcreteDimensioningData(concrete);
            tableDimensioning.AddOrSet(dimensioning);
            dimensioning = tableDimensioning.CreateItem();
            dimensioning.FabricPieceKey = new Key16(0x48);
            dimensioning.ShapeTypeControlId = Guid.Parse("1fb4dbc6-4b1a-4ef5-a13b-940a7931c6ca");
            dimensioning.Key = Key16.Parse("9372");
            dimensioning.MeasurementKey = new Key16?(Key16.Parse("9300"));
            dimensioningSize = dimensioning.CreateSizeSpecificDimensioningData();
            dimensioningSize.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            dimensioning.AddSizeSpecificDimensioningData(dimensioningSize);
            concrete = dimensioning.CreateConcreteDimensioningData();
            concrete.StartGradingPointKey = Key16.Parse("22324");
            concrete.EndGradingPointKey = Key16.Parse("22330");
            concrete.Factor = new double?(1.0);
            concrete.Offset = new double?(0.0);
            dimensioning.AddConcreteDimensioningData(concrete);
            concrete = dimensioning.CreateConcreteDimensioningData();
            concrete.StartGradingPointKey = Key16.Parse("22327");
            concrete.EndGradingPointKey = Key16.Parse("22333");
            concrete.Factor = new double?(1.0);
            concrete.Offset = new double?(0.0);
            dimensioning.AddConcreteDimensioningData(concrete);
            tableDimensioning.AddOrSet(dimensioning);
            // Formula 19800 reads measurement 9200 as [M9200]. This item uses it directly, with a
            // span from 21325 to 21323.
            dimensioning = tableDimensioning.CreateItem();
            dimensioning.FabricPieceKey = new Key16(0x47);
            dimensioning.ShapeTypeControlId = Guid.Parse("1fb4dbc6-4b1a-4ef5-a13b-940a7931c6ca");
            dimensioning.Key = Key16.Parse("9271");
            dimensioning.MeasurementKey = new Key16?(Key16.Parse("9200"));
            dimensioningSize = dimensioning.CreateSizeSpecificDimensioningData();
            dimensioningSize.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            dimensioning.AddSizeSpecificDimensioningData(dimensioningSize);
            concrete = dimensioning.CreateConcreteDimensioningData();
            concrete.StartGradingPointKey = Key16.Parse("21325");
            concrete.EndGradingPointKey = Key16.Parse("21323");
            concrete.Factor = new double?(1.0);
            concrete.Offset = new double?(0.0);
            dimensioning.AddConcreteDimensioningData(concrete);
            tableDimensioning.AddOrSet(dimensioning);
            dimensioning = tableDimensioning.CreateItem();
            dimensioning.FabricPieceKey = new Key16(0x48);
            dimensioning.ShapeTypeControlId = Guid.Parse("1fb4dbc6-4b1a-4ef5-a13b-940a7931c6ca");
            dimensioning.Key = Key16.Parse("9272");
            dimensioning.MeasurementKey = new Key16?(Key16.Parse("9200"));
            dimensioningSize = dimensioning.CreateSizeSpecificDimensioningData();
            dimensioningSize.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            dimensioning.AddSizeSpecificDimensioningData(dimensioningSize);
            concrete = dimensioning.CreateConcreteDimensioningData();
            concrete.StartGradingPointKey = Key16.Parse("22326");
            concrete.EndGradingPointKey = Key16.Parse("22324");
            concrete.Factor = new double?(1.0);
            concrete.Offset = new double?(0.0);
            dimensioning.AddConcreteDimensioningData(concrete);
            tableDimensioning.AddOrSet(dimensioning);
            // Both spans start at 21328 and end at 21326 and 21322, each with Offset +4. The
            // matching item 9472 uses Offset -4 on both of its spans, so offsets are not copied
            // unchanged between the two pieces.
            dimensioning = tableDimensioning.CreateItem();
            dimensioning.FabricPieceKey = new Key16(0x47);
            dimensioning.ShapeTypeControlId = Guid.Parse("1fb4dbc6-4b1a-4ef5-a13b-940a7931c6ca");
            dimensioning.Key = Key16.Parse("9471");
            dimensioning.MeasurementKey = new Key16?(Key16.Parse("9400"));
            dimensioningSize = dimensioning.CreateSizeSpecificDimensioningData();
            dimensioningSize.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            dimensioning.AddSizeSpecificDimensioningData(dimensioningSize);
            concrete = dimensioning.CreateConcreteDimensioningData();
            concrete.StartGradingPointKey = Key16.Parse("21328");
            concrete.EndGradingPointKey = Key16.Parse("21326");
            concrete.Factor = new double?(1.0);
            concrete.Offset = new double?(4.0);
            dimensioning.AddConcreteDimensioningData(concrete);
            concrete = dimensioning.CreateConcreteDimensioningData();
            concrete.StartGradingPointKey = Key16.Parse("21328");
            concrete.EndGradingPointKey = Key16.Parse("21322");
            concrete.Factor = new double?(1.0);
            concrete.Offset = new double?(4.0);
            dimensioning.AddConcreteDimensioningData(concrete);
            tableDimensioning.AddOrSet(dimensioning);
            dimensioning = tableDimensioning.CreateItem();
            dimensioning.FabricPieceKey = new Key16(0x48);
            dimensioning.ShapeTypeControlId = Guid.Parse("1fb4dbc6-4b1a-4ef5-a13b-940a7931c6ca");
            dimensioning.Key = Key16.Parse("9472");
            dimensioning.MeasurementKey = new Key16?(Key16.Parse("9400"));
            dimensioningSize = dimensioning.CreateSizeSpecificDimensioningData();
            dimensioningSize.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            dimensioning.AddSizeSpecificDimensioningData(dimensioningSize);
            concrete = dimensioning.CreateConcreteDimensioningData();
            concrete.StartGradingPointKey = Key16.Parse("22327");
            concrete.EndGradingPointKey = Key16.Parse("22325");
            concrete.Factor = new double?(1.0);
            concrete.Offset = new double?(-4.0);
            dimensioning.AddConcreteDimensioningData(concrete);
            concrete = dimensioning.CreateConcreteDimensioningData();
            concrete.StartGradingPointKey = Key16.Parse("22327");
            concrete.EndGradingPointKey = Key16.Parse("22321");
            concrete.Factor = new double?(1.0);
            concrete.Offset = new double?(-4.0);
            dimensioning.AddConcreteDimensioningData(concrete);
            tableDimensioning.AddOrSet(dimensioning);
            // Formula 19900 drives this pair. Offset is +8 here on piece 0x47 and -8 on 19972 for
            // piece 0x48.
            dimensioning = tableDimensioning.CreateItem();
            dimensioning.FabricPieceKey = new Key16(0x47);
            dimensioning.ShapeTypeControlId = Guid.Parse("1fb4dbc6-4b1a-4ef5-a13b-940a7931c6ca");
            dimensioning.Key = Key16.Parse("19971");
            dimensioning.FormulaKey = new Key16?(Key16.Parse("19900"));
            dimensioningSize = dimensioning.CreateSizeSpecificDimensioningData();
            dimensioningSize.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            dimensioning.AddSizeSpecificDimensioningData(dimensioningSize);
            concrete = dimensioning.CreateConcreteDimensioningData();
            concrete.StartGradingPointKey = Key16.Parse("21330");
            concrete.EndGradingPointKey = Key16.Parse("21302");
            concrete.Factor = new double?(1.0);
            concrete.Offset = new double?(8.0);
            dimensioning.AddConcreteDimensioningData(concrete);
            tableDimensioning.AddOrSet(dimensioning);
            dimensioning = tableDimensioning.CreateItem();
            dimensioning.FabricPieceKey = new Key16(0x48);
            dimensioning.ShapeTypeControlId = Guid.Parse("1fb4dbc6-4b1a-4ef5-a13b-940a7931c6ca");
            dimensioning.Key = Key16.Parse("19972");
            dimensioning.FormulaKey = new Key16?(Key16.Parse("19900"));
            dimensioningSize = dimensioning.CreateSizeSpecificDimensioningData();
            dimensioningSize.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            dimensioning.AddSizeSpecificDimensioningData(dimensioningSize);
            concrete = dimensioning.CreateConcreteDimensioningData();
            concrete.StartGradingPointKey = Key16.Parse("22329");
            concrete.EndGradingPointKey = Key16.Parse("22301");
            concrete.Factor = new double?(1.0);
            concrete.Offset = new double?(-8.0);
            dimensioning.AddConcreteDimensioningData(concrete);
            tableDimensioning.AddOrSet(dimensioning);
            // Offsets are -4 and +4 on the two spans. Item 9972 also uses -4 then +4, on spans
            // from 22331 to 22329 and from 22328 to 22326.
            dimensioning = tableDimensioning.CreateItem();
            dimensioning.FabricPieceKey = new Key16(0x47);
            dimensioning.ShapeTypeControlId = Guid.Parse("1fb4dbc6-4b1a-4ef5-a13b-940a7931c6ca");
            dimensioning.Key = Key16.Parse("9971");
            dimensioning.MeasurementKey = new Key16?(Key16.Parse("9900"));
            dimensioningSize = dimensioning.CreateSizeSpecificDimensioningData();
            dimensioningSize.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            dimensioning.AddSizeSpecificDimensioningData(dimensioningSize);
            concrete = dimensioning.CreateConcreteDimensioningData();
            concrete.StartGradingPointKey = Key16.Parse("21327");
            concrete.EndGradingPointKey = Key16.Parse("21325");
            concrete.Factor = new double?(1.0);
            concrete.Offset = new double?(-4.0);
            dimensioning.AddConcreteDimensioningData(concrete);
            concrete = dimensioning.CreateConcreteDimensioningData();
            concrete.StartGradingPointKey = Key16.Parse("21332");
            concrete.EndGradingPointKey = Key16.Parse("21330");
            concrete.Factor = new double?(1.0);
            concrete.Offset = new double?(4.0);
            dimensioning.AddConcreteDimensioningData(concrete);
            tableDimensioning.AddOrSet(dimensioning);
            dimensioning = tableDimensioning.CreateItem();
            dimensioning.FabricPieceKey = new Key16(0x48);
            dimensioning.ShapeTypeControlId = Guid.Parse("1fb4dbc6-4b1a-4ef5-a13b-940a7931c6ca");
            dimensioning.Key = Key16.Parse("9972");
            dimensioning.MeasurementKey = new Key16?(Key16.Parse("9900"));
            dimensioningSize = dimensioning.CreateSizeSpecificDimensioningData();
            dimensioningSize.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            dimensioning.AddSizeSpecificDimensioningData(dimensioningSize);
            concrete = dimensioning.CreateConcreteDimensioningData();
            concrete.StartGradingPointKey = Key16.Parse("22331");
            concrete.EndGradingPointKey = Key16.Parse("22329");
            concrete.Factor = new double?(1.0);
            concrete.Offset = new double?(-4.0);
            dimensioning.AddConcreteDimensioningData(concrete);
            concrete = dimensioning.CreateConcreteDimensioningData();
            concrete.StartGradingPointKey = Key16.Parse("22328");
            concrete.EndGradingPointKey = Key16.Parse("22326");
            concrete.Factor = new double?(1.0);
            concrete.Offset = new double?(4.0);
            dimensioning.AddConcreteDimensioningData(concrete);
            // The last of the 28 dimensionings is stored here. Grading points named in the spans
            // are registered in the table that follows.
            tableDimensioning.AddOrSet(dimensioning);
            // Grading point table. Each point belongs to one fabric piece and may carry
            // dependencies. A Position dependency names another point. A Mirror dependency names a
            // partner point plus an orientation, always OnVerticalAxis here. Sixteen points are
            // added per piece: 65464 and fifteen 213xx points for 0x47, then 65463 and fifteen
            // 223xx points for 0x48.
            ITableRefGradingPoint tableGradingPoint = shapeData.Grading.TableGradingPoint;
            ITableItemRefGradingPoint point = tableGradingPoint.CreateItem();
            point.FabricPieceKey = new Key16(0x47);
            point.ShapeTypeControlId = Guid.Parse("1fb4dbc6-4b1a-4ef5-a13b-940a7931c6ca");
            // 65464 and 65463 are the only points given an OriginKind, both HereNewDeclared. 65464
            // takes its position from 21301, and 21301 has a Position dependency back on 65464, so
            // the two are linked in both directions. Shape mark 1 of the first shape is placed on
            // this point.
            point.OriginKind = OriginKind.HereNewDeclared;
            IGradingPointDependencyRef dependency = point.CreateDependency(GradingPointDependendyKind.Position);
            dependency.KindPositionGradingPoint = new Key16?(Key16.Parse("21301"));
            point.AddDependency(dependency);
            point.Key = Key16.Parse("65464");
            tableGradingPoint.AddOrSet(point);
            point = tableGradingPoint.CreateItem();
            point.FabricPieceKey = new Key16(0x47);
            // 21301 carries two dependencies: a vertical-axis Mirror of 21302 and a Position on
            // 65464. Each is created from the point and attached with AddDependency before the
            // point is stored.
            dependency = point.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependency.KindMirrorGradingPointMirrored = new Key16?(Key16.Parse("21302"));
            point.AddDependency(dependency);
            point.ShapeTypeControlId = Guid.Parse("1fb4dbc6-4b1a-4ef5-a13b-940a7931c6ca");
            dependency = point.CreateDependency(GradingPointDependendyKind.Position);
            dependency.KindPositionGradingPoint = new Key16?(Key16.Parse("65464"));
            point.AddDependency(dependency);
            point.Key = Key16.Parse("21301");
            tableGradingPoint.AddOrSet(point);
            // Mirror pairs on piece 0x47 are declared from both sides: 21301 with 21302, 21303
            // with 21304, and 21323 with 21328. Each partner names the other, so removing one
            // entry leaves the other still pointing at it.
            point = tableGradingPoint.CreateItem();
            point.FabricPieceKey = new Key16(0x47);
            dependency = point.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependency.KindMirrorGradingPointMirrored = new Key16?(Key16.Parse("21304"));
            point.AddDependency(dependency);
            point.ShapeTypeControlId = Guid.Parse("1fb4dbc6-4b1a-4ef5-a13b-940a7931c6ca");
            point.Key = Key16.Parse("21303");
            tableGradingPoint.AddOrSet(point);
            // Points such as 21329 get no dependency; only the piece, the control Guid and the key
            // are set. Shape lines and dimensioning spans refer to them by key.
            point = tableGradingPoint.CreateItem();
            point.FabricPieceKey = new Key16(0x47);
            point.ShapeTypeControlId = Guid.Parse("1fb4dbc6-4b1a-4ef5-a13b-940a7931c6ca");
            point.Key = Key16.Parse("21329");
            tableGradingPoint.AddOrSet(point);
            point = tableGradingPoint.CreateItem();
            point.FabricPieceKey = new Key16(0x47);
            point.ShapeTypeControlId = Guid.Parse("1fb4dbc6-4b1a-4ef5-a13b-940a7931c6ca");
            point.Key = Key16.Parse("21327");
            tableGradingPoint.AddOrSet(point);
            point = tableGradingPoint.CreateItem();
            point.FabricPieceKey = new Key16(0x47);
            point.ShapeTypeControlId = Guid.Parse("1fb4dbc6-4b1a-4ef5-a13b-940a7931c6ca");
            point.Key = Key16.Parse("21325");
            tableGradingPoint.AddOrSet(point);
            point = tableGradingPoint.CreateItem();
            point.FabricPieceKey = new Key16(0x47);
            dependency = point.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependency.KindMirrorGradingPointMirrored = new Key16?(Key16.Parse("21328"));
            point.AddDependency(dependency);
            point.ShapeTypeControlId = Guid.Parse("1fb4dbc6-4b1a-4ef5-a13b-940a7931c6ca");
            point.Key = Key16.Parse("21323");
            tableGradingPoint.AddOrSet(point);
            point = tableGradingPoint.CreateItem();
            point.FabricPieceKey = new Key16(0x47);
            point.ShapeTypeControlId = Guid.Parse("1fb4dbc6-4b1a-4ef5-a13b-940a7931c6ca");
            point.Key = Key16.Parse("21321");
            tableGradingPoint.AddOrSet(point);
            // Other side of the 21301 and 21302 mirror pair, declared here after 21301 already
            // named it.
            point = tableGradingPoint.CreateItem();
            point.FabricPieceKey = new Key16(0x47);
            dependency = point.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependency.KindMirrorGradingPointMirrored = new Key16?(Key16.Parse("21301"));
            point.AddDependency(dependency);
            point.ShapeTypeControlId = Guid.Parse("1fb4dbc6-4b1a-4ef5-a13b-940a7931c6ca");
            point.Key = Key16.Parse("21302");
            tableGradingPoint.AddOrSet(point);
            point = tableGradingPoint.CreateItem();
            point.FabricPieceKey = new Key16(0x47);
            dependency = point.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependency.KindMirrorGradingPointMirrored = new Key16?(Key16.Parse("21303"));
            point.AddDependency(dependency);
            point.ShapeTypeControlId = Guid.Parse("1fb4dbc6-4b1a-4ef5-a13b-940a7931c6ca");
            point.Key = Key16.Parse("21304");
            tableGradingPoint.AddOrSet(point);
            point = tableGradingPoint.CreateItem();
            point.FabricPieceKey = new Key16(0x47);
            point.ShapeTypeControlId = Guid.Parse("1fb4dbc6-4b1a-4ef5-a13b-940a7931c6ca");
            point.Key = Key16.Parse("21334");
            tableGradingPoint.AddOrSet(point);
            point = tableGradingPoint.CreateItem();
            point.FabricPieceKey = new Key16(0x47);
            point.ShapeTypeControlId = Guid.Parse("1fb4dbc6-4b1a-4ef5-a13b-940a7931c6ca");
            point.Key = Key16.Parse("21332");
            tableGradingPoint.AddOrSet(point);
            point = tableGradingPoint.CreateItem();
            point.FabricPieceKey = new Key16(0x47);
            point.ShapeTypeControlId = Guid.Parse("1fb4dbc6-4b1a-4ef5-a13b-940a7931c6ca");
            point.Key = Key16.Parse("21330");
            tableGradingPoint.AddOrSet(point);
            point = tableGradingPoint.CreateItem();
            point.FabricPieceKey = new Key16(0x47);
            dependency = point.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependency.KindMirrorGradingPointMirrored = new Key16?(Key16.Parse("21323"));
            point.AddDependency(dependency);
            point.ShapeTypeControlId = Guid.Parse("1fb4dbc6-4b1a-4ef5-a13b-940a7931c6ca");
            point.Key = Key16.Parse("21328");
            tableGradingPoint.AddOrSet(point);
            point = tableGradingPoint.CreateItem();
            point.FabricPieceKey = new Key16(0x47);
            point.ShapeTypeControlId = Guid.Parse("1fb4dbc6-4b1a-4ef5-a13b-940a7931c6ca");
            point.Key = Key16.Parse("21326");
            tableGradingPoint.AddOrSet(point);
            point = tableGradingPoint.CreateItem();
            point.FabricPieceKey = new Key16(0x47);
            point.ShapeTypeControlId = Guid.Parse("1fb4dbc6-4b1a-4ef5-a13b-940a7931c6ca");
            point.Key = Key16.Parse("21322");
            tableGradingPoint.AddOrSet(point);
            // Points for piece 0x48 follow the same structure. 65463 is its HereNewDeclared point
            // with a Position on 22301, and 22301 refers back to it.
            point = tableGradingPoint.CreateItem();
            point.FabricPieceKey = new Key16(0x48);
            point.ShapeTypeControlId = Guid.Parse("1fb4dbc6-4b1a-4ef5-a13b-940a7931c6ca");
            point.OriginKind = OriginKind.HereNewDeclared;
            dependency = point.CreateDependency(GradingPointDependendyKind.Position);
            dependency.KindPositionGradingPoint = new Key16?(Key16.Parse("22301"));
            point.AddDependency(dependency);
            point.Key = Key16.Parse("65463");
            tableGradingPoint.AddOrSet(point);
            point = tableGradingPoint.CreateItem();
            point.FabricPieceKey = new Key16(0x48);
            dependency = point.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependency.KindMirrorGradingPointMirrored = new Key16?(Key16.Parse("22302"));
            point.AddDependency(dependency);
            point.ShapeTypeControlId = Guid.Parse("1fb4dbc6-4b1a-4ef5-a13b-940a7931c6ca");
            dependency = point.CreateDependency(GradingPointDependendyKind.Position);
            dependency.KindPositionGradingPoint = new Key16?(Key16.Parse("65463"));
            point.AddDependency(dependency);
            point.Key = Key16.Parse("22301");
            tableGradingPoint.AddOrSet(point);
            point = tableGradingPoint.CreateItem();
            point.FabricPieceKey = new Key16(0x48);
            // 22303 and 22304 form a mirror pair, declared from both sides like 21303 and 21304.
            dependency = point.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependency.KindMirrorGradingPointMirrored = new Key16?(Key16.Parse("22304"));
            point.AddDependency(dependency);
            point.ShapeTypeControlId = Guid.Parse("1fb4dbc6-4b1a-4ef5-a13b-940a7931c6ca");
            point.Key = Key16.Parse("22303");
            tableGradingPoint.AddOrSet(point);
            point = tableGradingPoint.CreateItem();
            point.FabricPieceKey = new Key16(0x48);
            point.ShapeTypeControlId = Guid.Parse("1fb4dbc6-4b1a-4ef5-a13b-940a7931c6ca");
            point.Key = Key16.Parse("22333");
            tableGradingPoint.AddOrSet(point);
            point = tableGradingPoint.CreateItem();
            point.FabricPieceKey = new Key16(0x48);
            point.ShapeTypeControlId = Guid.Parse("1fb4dbc6-4b1a-4ef5-a13b-940a7931c6ca");
            point.Key = Key16.Parse("22331");
            tableGradingPoint.AddOrSet(point);
            point = tableGradingPoint.CreateItem();
            point.FabricPieceKey = new Key16(0x48);
            point.ShapeTypeControlId = Guid.Parse("1fb4dbc6-4b1a-4ef5-a13b-940a7931c6ca");
            point.Key = Key16.Parse("22329");
            tableGradingPoint.AddOrSet(point);
            point = tableGradingPoint.CreateItem();
            point.FabricPieceKey = new Key16(0x48);
            dependency = point.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependency.KindMirrorGradingPointMirrored = new Key16?(Key16.Parse("22324"));
            point.AddDependency(dependency);
            point.ShapeTypeControlId = Guid.Parse("1fb4dbc6-4b1a-4ef5-a13b-940a7931c6ca");
            point.Key = Key16.Parse("22327");
            tableGradingPoint.AddOrSet(point);
            point = tableGradingPoint.CreateItem();
            point.FabricPieceKey = new Key16(0x48);
            point.ShapeTypeControlId = Guid.Parse("1fb4dbc6-4b1a-4ef5-a13b-940a7931c6ca");
            point.Key = Key16.Parse("22325");
            tableGradingPoint.AddOrSet(point);
            point = tableGradingPoint.CreateItem();
            point.FabricPieceKey = new Key16(0x48);
            point.ShapeTypeControlId = Guid.Parse("1fb4dbc6-4b1a-4ef5-a13b-940a7931c6ca");
            point.Key = Key16.Parse("22321");
            tableGradingPoint.AddOrSet(point);
            point = tableGradingPoint.CreateItem();
            point.FabricPieceKey = new Key16(0x48);
            dependency = point.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependency.KindMirrorGradingPointMirrored = new Key16?(Key16.Parse("22301"));
            point.AddDependency(dependency);
            point.ShapeTypeControlId = Guid.Parse("1fb4dbc6-4b1a-4ef5-a13b-940a7931c6ca");
            point.Key = Key16.Parse("22302");
            tableGradingPoint.AddOrSet(point);
            point = tableGradingPoint.CreateItem();
            point.FabricPieceKey = new Key16(0x48);
            dependency = point.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependency.KindMirrorGradingPointMirrored = new Key16?(Key16.Parse("22303"));
            point.AddDependency(dependency);
            point.ShapeTypeControlId = Guid.Parse("1fb4dbc6-4b1a-4ef5-a13b-940a7931c6ca");
            point.Key = Key16.Parse("22304");
            tableGradingPoint.AddOrSet(point);
            point = tableGradingPoint.CreateItem();
            point.FabricPieceKey = new Key16(0x48);
            point.ShapeTypeControlId = Guid.Parse("1fb4dbc6-4b1a-4ef5-a13b-940a7931c6ca");
            point.Key = Key16.Parse("22330");
            tableGradingPoint.AddOrSet(point);
            point = tableGradingPoint.CreateItem();
            point.FabricPieceKey = new Key16(0x48);
            point.ShapeTypeControlId = Guid.Parse("1fb4dbc6-4b1a-4ef5-a13b-940a7931c6ca");
            point.Key = Key16.Parse("22328");
            tableGradingPoint.AddOrSet(point);
            point = tableGradingPoint.CreateItem();
            point.FabricPieceKey = new Key16(0x48);
            point.ShapeTypeControlId = Guid.Parse("1fb4dbc6-4b1a-4ef5-a13b-940a7931c6ca");
            point.Key = Key16.Parse("22326");
            tableGradingPoint.AddOrSet(point);
            point = tableGradingPoint.CreateItem();
            point.FabricPieceKey = new Key16(0x48);
            dependency = point.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependency.KindMirrorGradingPointMirrored = new Key16?(Key16.Parse("22327"));
            point.AddDependency(dependency);
            point.ShapeTypeControlId = Guid.Parse("1fb4dbc6-4b1a-4ef5-a13b-940a7931c6ca");
            point.Key = Key16.Parse("22324");
            tableGradingPoint.AddOrSet(point);
            point = tableGradingPoint.CreateItem();
            point.FabricPieceKey = new Key16(0x48);
            point.ShapeTypeControlId = Guid.Parse("1fb4dbc6-4b1a-4ef5-a13b-940a7931c6ca");
            point.Key = Key16.Parse("22322");
            tableGradingPoint.AddOrSet(point);
            // Fabric piece table: piece 71 with ShapeKind Front and piece 72 with ShapeKind Back,
            // both with PositionAtBody Left. Their keys are the integers 0x47 and 0x48 used as
            // FabricPieceKey throughout, written here as text.
            ITableRefFabricPiece tableFabricPiece = shapeData.Grading.TableFabricPiece;
            ITableItemRefFabricPiece piece = tableFabricPiece.CreateItem();
            piece.ShapeKind = SingleShapeKind.Front;
            piece.PositionAtBody = SingleShapePositionAtBody.Left;
            piece.ShapeTypeControlId = Guid.Parse("1fb4dbc6-4b1a-4ef5-a13b-940a7931c6ca");
            // The vertical reference of piece 71 is 21325, a point without dependencies; for piece
            // 72 it is 22326. These two points are also the span starts of 19371 and 19372 and of
            // 9271 and 9272.
            piece.VerticalReferenceGradingPointKey = Key16.Parse("21325");
            piece.Key = Key16.Parse("71");
            // Name holds a gid-prefixed braced identifier rather than display text. The two pieces
            // have different ones.
            piece.Name = "gid:{dacf830d-8d1f-4333-baf9-ed5af1ec930a}";
            tableFabricPiece.AddOrSet(piece);
            piece = tableFabricPiece.CreateItem();
            piece.ShapeKind = SingleShapeKind.Back;
            piece.PositionAtBody = SingleShapePositionAtBody.Left;
            piece.ShapeTypeControlId = Guid.Parse("1fb4dbc6-4b1a-4ef5-a13b-940a7931c6ca");
            piece.VerticalReferenceGradingPointKey = Key16.Parse("22326");
            piece.Key = Key16.Parse("72");
            piece.Name = "gid:{d3d4e265-2fdd-420a-a879-3e8961fa99c1}";
            tableFabricPiece.AddOrSet(piece);
            // MeasurementSequence is read, extended and written back. When the entry is absent, a
            // fresh item with an empty List<Key16> is made. When it is present, its Value must be
            // a List<Key16>, because the as cast below yields null for any other type and AddRange
            // would then throw NullReferenceException.
            CustomMetaDataItem customMetaData = shapeData.MetaData.GetCustomMetaData("MeasurementSequence");
            if (customMetaData == null)
            {
                customMetaData = new CustomMetaDataItem {
                    Value = new List<Key16>()
                };
            }
            List<Key16> value = customMetaData.Value as List<Key16>;
            // Appends the nine formula keys without checking for ones already present, so a second
            // run on the same collection lists each key twice. The order differs from the formula
            // table: 19500 and 19600 come before 19300 and 19400 here.
            value.AddRange(new Key16[] { new Key16(20400), new Key16(19800), new Key16(19900), new Key16(19200), new Key16(19500), new Key16(19600), new Key16(19300), new Key16(19400), new Key16(19700) });
            // A new CustomMetaDataItem wraps the same list instance. The stored entry therefore
            // holds the list just extended, whether it came from an existing entry or from the
            // fresh one.
            shapeData.MetaData.SetCustomMetaData("MeasurementSequence", new CustomMetaDataItem { Value = value });
            // Looks up the base size by Id among the existing sizes. The lambda parses the Guid
            // text again for every size it tests, and FirstOrDefault returns null when none
            // matches.
            IShapeSizeData baseSize = shapeData.ShapeSizes.FirstOrDefault<IShapeSizeData>(delegate (IShapeSizeData size) {
                return size.Id == Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            });
            if (baseSize == null)
            {
                // Runs only when no size with that Id exists. It creates a size named M, marks it
                // as base and gives it the Id that SelectedShapeSizeId and every size record in
                // this method use.
                baseSize = shapeData.CreateShapeSize("M");
                baseSize.Description = "";
                baseSize.IsBase = true;
                baseSize.Id = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            }
            // First single shape, built on the base size and bound to piece 0x47 a few lines down.
            // SetDimension receives 150 and 187; the second shape receives 150 and 190.
            ISingleShapeData shape = shapeData.CreateNewSingleShape(baseSize);
            // Called before BaseShapeElement is read and filled with line keys below.
            shape.CreateBaseShapeElement();
            shape.SetDimension(150, 187);
            shape.ShapeInputType = ShapeInputType.Grading;
            shape.FabricPieceKey = new Key16(0x47);
            // The element lists fifteen line keys, and each has a line with the same key in this
            // shape's TableShapeLine, added in the same order. The first seven keys, 30100 to
            // 32100, belong to lines with no LineLocation; the remaining eight, from 30200, belong
            // to RightHalf lines.
            IShapeElementData baseShapeElement = shape.BaseShapeElement;
            // With MirrorKind.None, both halves are written out as separate lines: seven without a
            // location and eight marked RightHalf.
            baseShapeElement.GeometryMirrorType = MirrorKind.None;
            baseShapeElement.AddShapeLineKey(new Key16(30100));
            baseShapeElement.AddShapeLineKey(new Key16(30300));
            baseShapeElement.AddShapeLineKey(new Key16(32900));
            baseShapeElement.AddShapeLineKey(new Key16(32700));
            baseShapeElement.AddShapeLineKey(new Key16(32500));
            baseShapeElement.AddShapeLineKey(new Key16(32300));
            baseShapeElement.AddShapeLineKey(new Key16(32100));
            baseShapeElement.AddShapeLineKey(new Key16(30200));
            baseShapeElement.AddShapeLineKey(new Key16(30400));
            baseShapeElement.AddShapeLineKey(new Key16(33400));
            baseShapeElement.AddShapeLineKey(new Key16(33200));
            baseShapeElement.AddShapeLineKey(new Key16(33000));
            baseShapeElement.AddShapeLineKey(new Key16(32800));
            baseShapeElement.AddShapeLineKey(new Key16(32600));
            baseShapeElement.AddShapeLineKey(new Key16(32200));
            // Shape line table for the first shape. Each line has a curve type, a function
            // (widening, narrowing, gore or none), a size in stitches and rows with the same size
            // in cm, a grading point and a color. Line keys belong to this shape's table; the
            // second shape reuses the same numbers with different contents.
            ITableRefShapeLine tableShapeLine = shape.TableShapeLine;
            ITableItemRefShapeLine line = tableShapeLine.CreateItem();
            line.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            // Every line in this method sets either LineStepping X and Y, always equal to LineSize
            // X and Y, or SteppingFactor 0, never both. This line steps 72 stitches across and 0
            // rows.
            line.LineSteppingXInStitches = new int?(72);
            line.LineSteppingYInStitches = new int?(0);
            line.LineSizeXInStitches = new int?(72);
            line.LineSizeYInStitches = new int?(0);
            // The cm sizes are literals stored next to the stitch and row counts; nothing here
            // derives one from the other, so editing a count means changing its cm value by hand.
            // This line pairs 72 stitches with 12.1 cm, a different ratio from most lines. On most
            // lines, rows divide by 5.4, for example 108 rows to 20.0 cm.
            line.LineSizeXInCm = new double?(12.1);
            line.LineSizeYInCm = new double?(0.0);
            line.SteppingFactorHandKnitting = 0;
            line.IsDynamicLineFunction = new bool?(true);
            line.GradingPointKey = Key16.Parse("21301");
            line.Key = Key16.Parse("30100");
            line.ItemColor = new DataColor("#ffe9ae5f");
            tableShapeLine.AddOrSet(line);
            line = tableShapeLine.CreateItem();
            line.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            line.LineSteppingXInStitches = new int?(0);
            line.LineSteppingYInStitches = new int?(15);
            line.LineSizeXInStitches = new int?(0);
            line.LineSizeYInStitches = new int?(15);
            line.LineSizeXInCm = new double?(0.0);
            line.LineSizeYInCm = new double?(5.0);
            line.SteppingFactorHandKnitting = 0;
            line.IsDynamicLineFunction = new bool?(true);
            line.GradingPointKey = Key16.Parse("21303");
            // IsStartForMainLine is true only on 30300 and 30400 in each shape: one line without a
            // location and its RightHalf counterpart.
            line.IsStartForMainLine = new bool?(true);
            line.Key = Key16.Parse("30300");
            line.ItemColor = new DataColor("#ffe9ae5f");
            tableShapeLine.AddOrSet(line);
            line = tableShapeLine.CreateItem();
            line.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            line.SteppingFactorHandKnitting = 0;
            // Sloped widening on 21329: 25 stitches over 172 rows. Its cm pair, 5.4933 by 28.35,
            // does not follow the 5.4 rows per cm of most lines, since 172 / 28.35 is about 6.07.
            line.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
            line.IsDynamicLineFunction = new bool?(true);
            line.SteppingFactor = new int?(0);
            line.LineSizeXInStitches = new int?(25);
            line.LineSizeYInStitches = new int?(172);
            line.LineSizeXInCm = new double?(5.4933110367893);
            line.LineSizeYInCm = new double?(28.35);
            line.GradingPointKey = Key16.Parse("21329");
            line.Key = Key16.Parse("32900");
            line.ItemColor = new DataColor("#ff4040e0");
            tableShapeLine.AddOrSet(line);
            line = tableShapeLine.CreateItem();
            line.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            line.SteppingFactorHandKnitting = 0;
            line.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
            // Second sloped widening on 21327: 25 stitches over 182 rows. Here the cm values do
            // follow the common ratios, 182 / 5.4 = 33.7037.
            line.IsDynamicLineFunction = new bool?(true);
            line.SteppingFactor = new int?(0);
            line.LineSizeXInStitches = new int?(25);
            line.LineSizeYInStitches = new int?(182);
            line.LineSizeXInCm = new double?(5.43478260869565);
            line.LineSizeYInCm = new double?(33.7037037037037);
            line.GradingPointKey = Key16.Parse("21327");
            line.Key = Key16.Parse("32700");
            line.ItemColor = new DataColor("#ff4040e0");
            tableShapeLine.AddOrSet(line);
            line = tableShapeLine.CreateItem();
            line.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            line.SteppingFactorHandKnitting = 0;
            line.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
            line.IsDynamicLineFunction = new bool?(true);
            line.LineSteppingXInStitches = new int?(0);
            line.LineSteppingYInStitches = new int?(18);
            line.LineSizeXInStitches = new int?(0);
            line.LineSizeYInStitches = new int?(18);
            line.LineSizeXInCm = new double?(0.0);
            line.LineSizeYInCm = new double?(3.33333333333333);
            line.GradingPointKey = Key16.Parse("21325");
            // StitchDensityKey 1 is set on this vertical widening but not on the two sloped
            // widenings above. Lines without it keep whatever CreateItem gives them.
            line.StitchDensityKey = new Key16?(Key16.Parse("1"));
            line.Key = Key16.Parse("32500");
            line.ItemColor = new DataColor("#ff4040e0");
            tableShapeLine.AddOrSet(line);
            line = tableShapeLine.CreateItem();
            // JCurve narrowing on 21323, 28 stitches inward over 108 rows. The
            // CurveParameterForMainLine block is filled in full only on JCurve lines. The gore
            // line sets only MinStepHeightAtEnd and SteppingHeightOption there, and the
            // WithoutFunction line sets none of it.
            line.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
            line.SteppingFactorHandKnitting = 0;
            line.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
            line.IsDynamicLineFunction = new bool?(true);
            line.SteppingFactor = new int?(0);
            line.LineSizeXInStitches = new int?(-28);
            line.LineSizeYInStitches = new int?(108);
            line.LineSizeXInCm = new double?(-6.08695652173913);
            line.LineSizeYInCm = new double?(20.0);
            line.GradingPointKey = Key16.Parse("21323");
            // These curve parameters equal those of the other JCurve line, 32800, except
            // MinStepHeightAtEnd (4 here, 0 there) and PercentualBindOffWidth (29.63 here, 25.0
            // there).
            line.CurveParameterForMainLine.StepWidthNarrowing = 2;
            line.CurveParameterForMainLine.StepWidthNarrowingUpperLimit = new int?(0);
            line.CurveParameterForMainLine.StepWidthNarrowingMax = 3;
            line.CurveParameterForMainLine.StepWidthWidening = new int?(0);
            line.CurveParameterForMainLine.StepWidthWideningUpperLimit = 0;
            line.CurveParameterForMainLine.StepWidthWideningMax = 3;
            line.CurveParameterForMainLine.IsCurveBindOffAllowed = new bool?(true);
            line.CurveParameterForMainLine.MinStepHeightNarrowing = new int?(0);
            line.CurveParameterForMainLine.MinStepHeightWidening = new int?(0);
            line.CurveParameterForMainLine.MinStepHeightAtEnd = new int?(4);
            // The percentage is stored next to BindOffWidthInStitches 8, which
            // IsFixedBindOffWidthInStitches marks as fixed. Across the two JCurve lines the stitch
            // width stays 8 while the percentage differs.
            line.CurveParameterForMainLine.PercentualBindOffWidth = 29.6296296296296;
            line.CurveParameterForMainLine.BindOffWidthInStitches = 8;
            line.CurveParameterForMainLine.CountStepsFairIsle = 2;
            line.CurveParameterForMainLine.CountStepMarksFairIsle = 2;
            line.CurveParameterForMainLine.CountTypeFairIsle = ShapeMultiStepCountType.CountSteps;
            line.CurveParameterForMainLine.SteppingHeightOption = SteppingHeight.OnEvenNumberedRows;
            line.CurveParameterForMainLine.IsFixedBindOffWidthInStitches = new bool?(true);
            line.Key = Key16.Parse("32300");
            line.ItemColor = new DataColor("#ffc04000");
            tableShapeLine.AddOrSet(line);
            line = tableShapeLine.CreateItem();
            line.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            line.SteppingFactorHandKnitting = 0;
            line.ShapeLineFunctionType = ShapeLineFunctionType.Gore;
            line.LineSteppingXInStitches = new int?(-78);
            line.LineSteppingYInStitches = new int?(0);
            line.LineSizeXInStitches = new int?(-78);
            line.LineSizeYInStitches = new int?(0);
            line.LineSizeXInCm = new double?(-16.9565217391304);
            line.LineSizeYInCm = new double?(0.0);
            line.GradingPointKey = Key16.Parse("21321");
            line.StitchDensityKey = new Key16?(Key16.Parse("1"));
            line.IsGoreKnitting = new bool?(true);
            line.CurveParameterForMainLine.MinStepHeightAtEnd = new int?(2);
            line.CurveParameterForMainLine.SteppingHeightOption = SteppingHeight.OnEvenNumberedRows;
            // Gore settings: no bind-off, no row alignment, 0 rows in the gore and 2 additional
            // rows. The second shape's gore line uses 1 row in the gore and odd-numbered stepping
            // rows instead.
            line.GoreDataForMainLine.IsBindOff = new bool?(false);
            line.GoreDataForMainLine.IsAlignNumberOfRows = new bool?(false);
            line.GoreDataForMainLine.NumberOfRowsInGore = 0;
            line.GoreDataForMainLine.NumberOfRowsAdditional = 2;
            line.Key = Key16.Parse("32100");
            line.ItemColor = new DataColor("#ffc04000");
            tableShapeLine.AddOrSet(line);
            line = tableShapeLine.CreateItem();
            line.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            // The remaining eight lines are RightHalf. 30200 and 30400 repeat the sizes of 30100
            // and 30300 on the mirror partners 21302 and 21304, with a different ItemColor.
            line.LineLocationForMainLine = LineLocation.RightHalf;
            line.LineSteppingXInStitches = new int?(72);
            line.LineSteppingYInStitches = new int?(0);
            line.LineSizeXInStitches = new int?(72);
            line.LineSizeYInStitches = new int?(0);
            line.LineSizeXInCm = new double?(12.1);
            line.LineSizeYInCm = new double?(0.0);
            line.SteppingFactorHandKnitting = 0;
            line.IsDynamicLineFunction = new bool?(true);
            line.GradingPointKey = Key16.Parse("21302");
            line.Key = Key16.Parse("30200");
            line.ItemColor = new DataColor("#ffffffa4");
            tableShapeLine.AddOrSet(line);
            line = tableShapeLine.CreateItem();
            line.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            line.LineLocationForMainLine = LineLocation.RightHalf;
            line.LineSteppingXInStitches = new int?(0);
            line.LineSteppingYInStitches = new int?(15);
            line.LineSizeXInStitches = new int?(0);
            line.LineSizeYInStitches = new int?(15);
            line.LineSizeXInCm = new double?(0.0);
            line.LineSizeYInCm = new double?(5.0);
            line.SteppingFactorHandKnitting = 0;
            line.IsDynamicLineFunction = new bool?(true);
            line.GradingPointKey = Key16.Parse("21304");
            line.IsStartForMainLine = new bool?(true);
            line.Key = Key16.Parse("30400");
            line.ItemColor = new DataColor("#ffffffa4");
            tableShapeLine.AddOrSet(line);
            line = tableShapeLine.CreateItem();
            line.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            line.LineLocationForMainLine = LineLocation.RightHalf;
            line.SteppingFactorHandKnitting = 0;
            line.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
            line.IsDynamicLineFunction = new bool?(true);
            line.SteppingFactor = new int?(0);
            // 33400 and 33200 are wider than their counterparts without a location, 32900 and
            // 32700: 30 and 38 stitches against 25 and 25. The two halves of this shape are
            // therefore not symmetric.
            line.LineSizeXInStitches = new int?(30);
            line.LineSizeYInStitches = new int?(172);
            line.LineSizeXInCm = new double?(6.58026755852843);
            line.LineSizeYInCm = new double?(28.35);
            line.GradingPointKey = Key16.Parse("21334");
            line.Key = Key16.Parse("33400");
            line.ItemColor = new DataColor("#ff408080");
            tableShapeLine.AddOrSet(line);
            line = tableShapeLine.CreateItem();
            line.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            line.LineLocationForMainLine = LineLocation.RightHalf;
            line.SteppingFactorHandKnitting = 0;
            line.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
            line.IsDynamicLineFunction = new bool?(true);
            line.SteppingFactor = new int?(0);
            line.LineSizeXInStitches = new int?(38);
            line.LineSizeYInStitches = new int?(178);
            line.LineSizeXInCm = new double?(8.26086956521739);
            line.LineSizeYInCm = new double?(32.962962962963);
            line.GradingPointKey = Key16.Parse("21332");
            line.Key = Key16.Parse("33200");
            line.ItemColor = new DataColor("#ff408080");
            tableShapeLine.AddOrSet(line);
            line = tableShapeLine.CreateItem();
            line.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            line.LineLocationForMainLine = LineLocation.RightHalf;
            line.SteppingFactorHandKnitting = 0;
            line.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
            line.IsDynamicLineFunction = new bool?(true);
            line.LineSteppingXInStitches = new int?(0);
            line.LineSteppingYInStitches = new int?(18);
            line.LineSizeXInStitches = new int?(0);
            line.LineSizeYInStitches = new int?(18);
            line.LineSizeXInCm = new double?(0.0);
            line.LineSizeYInCm = new double?(3.33333333333333);
            line.GradingPointKey = Key16.Parse("21330");
            line.StitchDensityKey = new Key16?(Key16.Parse("1"));
            line.Key = Key16.Parse("33000");
            line.ItemColor = new DataColor("#ff408080");
            tableShapeLine.AddOrSet(line);
            line = tableShapeLine.CreateItem();
            line.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
            line.LineLocationForMainLine = LineLocation.RightHalf;
            line.SteppingFactorHandKnitting = 0;
            line.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
            line.IsDynamicLineFunction = new bool?(true);
            line.SteppingFactor = new int?(0);
            // JCurve 32800 on 21328, the mirror partner of 21323: 46 stitches inward over 112
            // rows, against 28 over 108 for 32300. 46 / 4.6 gives the -10.0 cm below.
            line.LineSizeXInStitches = new int?(-46);
            line.LineSizeYInStitches = new int?(112);
            line.LineSizeXInCm = new double?(-10.0);
            line.LineSizeYInCm = new double?(20.7407407407407);
            line.GradingPointKey = Key16.Parse("21328");
            line.CurveParameterForMainLine.StepWidthNarrowing = 2;
            line.CurveParameterForMainLine.StepWidthNarrowingUpperLimit = new int?(0);
            line.CurveParameterForMainLine.StepWidthNarrowingMax = 3;
            line.CurveParameterForMainLine.StepWidthWidening = new int?(0);
            line.CurveParameterForMainLine.StepWidthWideningUpperLimit = 0;
            line.CurveParameterForMainLine.StepWidthWideningMax = 3;
            line.CurveParameterForMainLine.IsCurveBindOffAllowed = new bool?(true);
            line.CurveParameterForMainLine.MinStepHeightNarrowing = new int?(0);
            line.CurveParameterForMainLine.MinStepHeightWidening = new int?(0);
            line.CurveParameterForMainLine.MinStepHeightAtEnd = new int?(0);
            line.CurveParameterForMainLine.PercentualBindOffWidth = 25.0;
            line.CurveParameterForMainLine.BindOffWidthInStitches = 8;
            line.CurveParameterForMainLine.CountStepsFairIsle = 2;
            line.CurveParameterForMainLine.CountStepMarksFairIsle = 2;
            line.CurveParameterForMainLine.CountTypeFairIsle = ShapeMultiStepCountType.CountSteps;
            line.CurveParameterForMainLine.SteppingHeightOption = SteppingHeight.OnEvenNumberedRows;
            line.CurveParameterForMainLine.IsFixedBindOffWidthInStitches = new bool?(true);
            line.Key = Key16.Parse("32800");
            line.ItemColor = new DataColor("#ffc04000");
            tableShapeLine.AddOrSet(line);
            line = tableShapeLine.CreateItem();
            line.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            line.LineLocationForMainLine = LineLocation.RightHalf;
            line.SteppingFactorHandKnitting = 0;
            // Vertical narrowing over 16 rows with no stitch change. The half without a location
            // has no line of this kind, which is why this half holds eight lines and the other
            // seven.
            line.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
            line.IsDynamicLineFunction = new bool?(true);
            line.LineSteppingXInStitches = new int?(0);
            line.LineSteppingYInStitches = new int?(16);
            line.LineSizeXInStitches = new int?(0);
            line.LineSizeYInStitches = new int?(16);
            line.LineSizeXInCm = new double?(0.0);
            line.LineSizeYInCm = new double?(2.96296296296296);
            line.GradingPointKey = Key16.Parse("21326");
            line.StitchDensityKey = new Key16?(Key16.Parse("1"));
            line.Key = Key16.Parse("32600");
            line.ItemColor = new DataColor("#ffffffa4");
            tableShapeLine.AddOrSet(line);
            line = tableShapeLine.CreateItem();
            line.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            line.LineLocationForMainLine = LineLocation.RightHalf;
            line.SteppingFactorHandKnitting = 0;
            // WithoutFunction line with IsGoreKnitting true: a 9-stitch step back with no rows, on
            // 21322. It uses the same gore settings as 32100 but no curve parameters.
            line.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
            line.LineSteppingXInStitches = new int?(-9);
            line.LineSteppingYInStitches = new int?(0);
            line.LineSizeXInStitches = new int?(-9);
            line.LineSizeYInStitches = new int?(0);
            line.LineSizeXInCm = new double?(-1.95652173913043);
            line.LineSizeYInCm = new double?(0.0);
            line.GradingPointKey = Key16.Parse("21322");
            line.StitchDensityKey = new Key16?(Key16.Parse("1"));
            line.IsGoreKnitting = new bool?(true);
            line.GoreDataForMainLine.IsBindOff = new bool?(false);
            line.GoreDataForMainLine.IsAlignNumberOfRows = new bool?(false);
            line.GoreDataForMainLine.NumberOfRowsInGore = 0;
            line.GoreDataForMainLine.NumberOfRowsAdditional = 2;
            line.Key = Key16.Parse("32200");
            line.ItemColor = new DataColor("#ff8c632b");
            tableShapeLine.AddOrSet(line);
            // One mark, key 1, on 65464, the declared origin point of piece 0x47. Its
            // OriginPointAllSizes is HereNewDeclared, the same as that point's own OriginKind.
            ITableRefShapeMark tableShapeMark = shape.TableShapeMark;
            ITableItemRefShapeMark refShapeMark = tableShapeMark.CreateItem();
            refShapeMark.GradingPointKey = Key16.Parse("65464");
            refShapeMark.MarkContentKind = MarkContentKind.KnittingElement;
            refShapeMark.OriginPointAllSizes = OriginKind.HereNewDeclared;
            refShapeMark.Key = Key16.Parse("1");
            tableShapeMark.AddOrSet(refShapeMark);
            // Second shape, built on the same base size for piece 0x48. Its halves are swapped
            // relative to the first shape. The half without a location carries the 30- and
            // 38-stitch widenings, the 46-stitch JCurve and the 9-stitch step. The RightHalf
            // carries the 25-stitch widenings, the 28-stitch JCurve and the gore.
            ISingleShapeData secondShape = shapeData.CreateNewSingleShape(baseSize);
            secondShape.CreateBaseShapeElement();
            secondShape.SetDimension(150, 190);
            secondShape.ShapeInputType = ShapeInputType.Grading;
            secondShape.FabricPieceKey = new Key16(0x48);
            baseShapeElement = secondShape.BaseShapeElement;
            baseShapeElement.GeometryMirrorType = MirrorKind.None;
            // The fifteen keys again match the lines added below, one for one and in the same
            // order. Keys 33300, 33100 and 32400 occur only in this shape; 33400, 33200 and 32300
            // occur only in the first.
            baseShapeElement.AddShapeLineKey(new Key16(30100));
            baseShapeElement.AddShapeLineKey(new Key16(30300));
            baseShapeElement.AddShapeLineKey(new Key16(33300));
            baseShapeElement.AddShapeLineKey(new Key16(33100));
            baseShapeElement.AddShapeLineKey(new Key16(32900));
            baseShapeElement.AddShapeLineKey(new Key16(32700));
            baseShapeElement.AddShapeLineKey(new Key16(32500));
            baseShapeElement.AddShapeLineKey(new Key16(32100));
            baseShapeElement.AddShapeLineKey(new Key16(30200));
            baseShapeElement.AddShapeLineKey(new Key16(30400));
            baseShapeElement.AddShapeLineKey(new Key16(33000));
            baseShapeElement.AddShapeLineKey(new Key16(32800));
            baseShapeElement.AddShapeLineKey(new Key16(32600));
            baseShapeElement.AddShapeLineKey(new Key16(32400));
            baseShapeElement.AddShapeLineKey(new Key16(32200));
            ITableRefShapeLine secondTableShapeLine = secondShape.TableShapeLine;
            // Key 30100 again, but this line goes into secondShape's table and sits on 22301. Its
            // values repeat the first shape's 30100.
            line = secondTableShapeLine.CreateItem();
            line.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            line.LineSteppingXInStitches = new int?(72);
            line.LineSteppingYInStitches = new int?(0);
            line.LineSizeXInStitches = new int?(72);
            line.LineSizeYInStitches = new int?(0);
            line.LineSizeXInCm = new double?(12.1);
            line.LineSizeYInCm = new double?(0.0);
            line.SteppingFactorHandKnitting = 0;
            line.IsDynamicLineFunction = new bool?(true);
            line.GradingPointKey = Key16.Parse("22301");
            line.Key = Key16.Parse("30100");
            line.ItemColor = new DataColor("#ffe9ae5f");
            secondTableShapeLine.AddOrSet(line);
            line = secondTableShapeLine.CreateItem();
            line.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            line.LineSteppingXInStitches = new int?(0);
            line.LineSteppingYInStitches = new int?(15);
            line.LineSizeXInStitches = new int?(0);
            line.LineSizeYInStitches = new int?(15);
            line.LineSizeXInCm = new double?(0.0);
            line.LineSizeYInCm = new double?(5.0);
            line.SteppingFactorHandKnitting = 0;
            line.IsDynamicLineFunction = new bool?(true);
            line.GradingPointKey = Key16.Parse("22303");
            line.IsStartForMainLine = new bool?(true);
            line.Key = Key16.Parse("30300");
            line.ItemColor = new DataColor("#ffe9ae5f");
            secondTableShapeLine.AddOrSet(line);
            line = secondTableShapeLine.CreateItem();
            line.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            line.SteppingFactorHandKnitting = 0;
            line.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
            line.IsDynamicLineFunction = new bool?(true);
            line.SteppingFactor = new int?(0);
            line.LineSizeXInStitches = new int?(30);
            line.LineSizeYInStitches = new int?(172);
            line.LineSizeXInCm = new double?(6.58026755852843);
            line.LineSizeYInCm = new double?(28.35);
            line.GradingPointKey = Key16.Parse("22333");
            line.Key = Key16.Parse("33300");
            line.ItemColor = new DataColor("#ff408080");
            secondTableShapeLine.AddOrSet(line);
            line = secondTableShapeLine.CreateItem();
            line.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            line.SteppingFactorHandKnitting = 0;
            line.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
            line.IsDynamicLineFunction = new bool?(true);
            line.SteppingFactor = new int?(0);
            line.LineSizeXInStitches = new int?(38);
            line.LineSizeYInStitches = new int?(178);
            line.LineSizeXInCm = new double?(8.26086956521739);
            line.LineSizeYInCm = new double?(32.962962962963);
            // 33100 on 22331 carries the first shape's 33200 values: 38 stitches over 178 rows.
            line.GradingPointKey = Key16.Parse("22331");
            line.Key = Key16.Parse("33100");
            line.ItemColor = new DataColor("#ff408080");
            secondTableShapeLine.AddOrSet(line);
            line = secondTableShapeLine.CreateItem();
            line.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            line.SteppingFactorHandKnitting = 0;
            line.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
            line.IsDynamicLineFunction = new bool?(true);
            line.LineSteppingXInStitches = new int?(0);
            line.LineSteppingYInStitches = new int?(18);
            line.LineSizeXInStitches = new int?(0);
            line.LineSizeYInStitches = new int?(18);
            line.LineSizeXInCm = new double?(0.0);
            line.LineSizeYInCm = new double?(3.33333333333333);
            // In this shape, key 32900 is the 18-row vertical widening on 22329, while in the
            // first shape 32900 is the 25-stitch sloped widening. Lines must be looked up by shape
            // and key together.
            line.GradingPointKey = Key16.Parse("22329");
            line.StitchDensityKey = new Key16?(Key16.Parse("1"));
            line.Key = Key16.Parse("32900");
            line.ItemColor = new DataColor("#ff408080");
            secondTableShapeLine.AddOrSet(line);
            line = secondTableShapeLine.CreateItem();
            line.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
            line.SteppingFactorHandKnitting = 0;
            line.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
            line.IsDynamicLineFunction = new bool?(true);
            line.SteppingFactor = new int?(0);
            line.LineSizeXInStitches = new int?(-46);
            line.LineSizeYInStitches = new int?(112);
            line.LineSizeXInCm = new double?(-10.0);
            line.LineSizeYInCm = new double?(20.7407407407407);
            // JCurve 32700 on 22327 repeats the first shape's 32800, including MinStepHeightAtEnd
            // 0 and PercentualBindOffWidth 25.0.
            line.GradingPointKey = Key16.Parse("22327");
            line.CurveParameterForMainLine.StepWidthNarrowing = 2;
            line.CurveParameterForMainLine.StepWidthNarrowingUpperLimit = new int?(0);
            line.CurveParameterForMainLine.StepWidthNarrowingMax = 3;
            line.CurveParameterForMainLine.StepWidthWidening = new int?(0);
            line.CurveParameterForMainLine.StepWidthWideningUpperLimit = 0;
            line.CurveParameterForMainLine.StepWidthWideningMax = 3;
            line.CurveParameterForMainLine.IsCurveBindOffAllowed = new bool?(true);
            line.CurveParameterForMainLine.MinStepHeightNarrowing = new int?(0);
            line.CurveParameterForMainLine.MinStepHeightWidening = new int?(0);
            line.CurveParameterForMainLine.MinStepHeightAtEnd = new int?(0);
            line.CurveParameterForMainLine.PercentualBindOffWidth = 25.0;
            line.CurveParameterForMainLine.BindOffWidthInStitches = 8;
            line.CurveParameterForMainLine.CountStepsFairIsle = 2;
            line.CurveParameterForMainLine.CountStepMarksFairIsle = 2;
            line.CurveParameterForMainLine.CountTypeFairIsle = ShapeMultiStepCountType.CountSteps;
            line.CurveParameterForMainLine.SteppingHeightOption = SteppingHeight.OnEvenNumberedRows;
            line.CurveParameterForMainLine.IsFixedBindOffWidthInStitches = new bool?(true);
            line.Key = Key16.Parse("32700");
            line.ItemColor = new DataColor("#ffc04000");
            secondTableShapeLine.AddOrSet(line);
            line = secondTableShapeLine.CreateItem();
            line.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            line.SteppingFactorHandKnitting = 0;
            line.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
            line.IsDynamicLineFunction = new bool?(true);
            line.LineSteppingXInStitches = new int?(0);
            line.LineSteppingYInStitches = new int?(16);
            line.LineSizeXInStitches = new int?(0);
            line.LineSizeYInStitches = new int?(16);
            line.LineSizeXInCm = new double?(0.0);
            line.LineSizeYInCm = new double?(2.96296296296296);
            // Key 32500 is a 16-row narrowing here, while the first shape's 32500 is an 18-row
            // widening. The values match the first shape's 32600.
            line.GradingPointKey = Key16.Parse("22325");
            line.StitchDensityKey = new Key16?(Key16.Parse("1"));
            line.Key = Key16.Parse("32500");
            line.ItemColor = new DataColor("#ffffffa4");
            secondTableShapeLine.AddOrSet(line);
            line = secondTableShapeLine.CreateItem();
            line.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            line.SteppingFactorHandKnitting = 0;
            line.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
            line.LineSteppingXInStitches = new int?(-9);
            line.LineSteppingYInStitches = new int?(0);
            line.LineSizeXInStitches = new int?(-9);
            line.LineSizeYInStitches = new int?(0);
            line.LineSizeXInCm = new double?(-1.95652173913043);
            line.LineSizeYInCm = new double?(0.0);
            // Key 32100 here is the WithoutFunction 9-stitch line on 22321, while in the first
            // shape 32100 is the gore line.
            line.GradingPointKey = Key16.Parse("22321");
            line.StitchDensityKey = new Key16?(Key16.Parse("1"));
            line.IsGoreKnitting = new bool?(true);
            line.GoreDataForMainLine.IsBindOff = new bool?(false);
            line.GoreDataForMainLine.IsAlignNumberOfRows = new bool?(false);
            line.GoreDataForMainLine.NumberOfRowsInGore = 0;
            line.GoreDataForMainLine.NumberOfRowsAdditional = 2;
            line.Key = Key16.Parse("32100");
            line.ItemColor = new DataColor("#ff8c632b");
            secondTableShapeLine.AddOrSet(line);
            line = secondTableShapeLine.CreateItem();
            line.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            line.LineLocationForMainLine = LineLocation.RightHalf;
            line.LineSteppingXInStitches = new int?(72);
            line.LineSteppingYInStitches = new int?(0);
            line.LineSizeXInStitches = new int?(72);
            line.LineSizeYInStitches = new int?(0);
            line.LineSizeXInCm = new double?(12.1);
            line.LineSizeYInCm = new double?(0.0);
            line.SteppingFactorHandKnitting = 0;
            line.IsDynamicLineFunction = new bool?(true);
            // RightHalf begins here. 30200 and 30400 sit on 22302 and 22304, the mirror partners
            // of 22301 and 22303.
            line.GradingPointKey = Key16.Parse("22302");
            line.Key = Key16.Parse("30200");
            line.ItemColor = new DataColor("#ffffffa4");
            secondTableShapeLine.AddOrSet(line);
            line = secondTableShapeLine.CreateItem();
            line.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            line.LineLocationForMainLine = LineLocation.RightHalf;
            line.LineSteppingXInStitches = new int?(0);
            line.LineSteppingYInStitches = new int?(15);
            line.LineSizeXInStitches = new int?(0);
            line.LineSizeYInStitches = new int?(15);
            line.LineSizeXInCm = new double?(0.0);
            line.LineSizeYInCm = new double?(5.0);
            line.SteppingFactorHandKnitting = 0;
            line.IsDynamicLineFunction = new bool?(true);
            line.GradingPointKey = Key16.Parse("22304");
            line.IsStartForMainLine = new bool?(true);
            line.Key = Key16.Parse("30400");
            line.ItemColor = new DataColor("#ffffffa4");
            secondTableShapeLine.AddOrSet(line);
            line = secondTableShapeLine.CreateItem();
            line.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            line.LineLocationForMainLine = LineLocation.RightHalf;
            line.SteppingFactorHandKnitting = 0;
            line.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
            line.IsDynamicLineFunction = new bool?(true);
            line.SteppingFactor = new int?(0);
            line.LineSizeXInStitches = new int?(25);
            line.LineSizeYInStitches = new int?(172);
            line.LineSizeXInCm = new double?(5.4933110367893);
            line.LineSizeYInCm = new double?(28.35);
            // 33000 on 22330 takes the first shape's 32900 values, including its 5.4933 by 28.35
            // cm pair, now under RightHalf.
            line.GradingPointKey = Key16.Parse("22330");
            line.Key = Key16.Parse("33000");
            line.ItemColor = new DataColor("#ff4040e0");
            secondTableShapeLine.AddOrSet(line);
            line = secondTableShapeLine.CreateItem();
            line.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            line.LineLocationForMainLine = LineLocation.RightHalf;
            line.SteppingFactorHandKnitting = 0;
            line.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
            line.IsDynamicLineFunction = new bool?(true);
            line.SteppingFactor = new int?(0);
            line.LineSizeXInStitches = new int?(25);
            line.LineSizeYInStitches = new int?(182);
            line.LineSizeXInCm = new double?(5.43478260869565);
            line.LineSizeYInCm = new double?(33.7037037037037);
            // 32800 on 22328 takes the first shape's 32700 values: 25 stitches over 182 rows.
            line.GradingPointKey = Key16.Parse("22328");
            line.Key = Key16.Parse("32800");
            line.ItemColor = new DataColor("#ff4040e0");
            secondTableShapeLine.AddOrSet(line);
            line = secondTableShapeLine.CreateItem();
            line.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            line.LineLocationForMainLine = LineLocation.RightHalf;
            line.SteppingFactorHandKnitting = 0;
            line.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
            line.IsDynamicLineFunction = new bool?(true);
            line.LineSteppingXInStitches = new int?(0);
            line.LineSteppingYInStitches = new int?(18);
            line.LineSizeXInStitches = new int?(0);
            line.LineSizeYInStitches = new int?(18);
            line.LineSizeXInCm = new double?(0.0);
            line.LineSizeYInCm = new double?(3.33333333333333);
            // 32600 on 22326 is the 18-row vertical widening with StitchDensityKey 1. 22326 is
            // also the vertical reference point of piece 72.
            line.GradingPointKey = Key16.Parse("22326");
            line.StitchDensityKey = new Key16?(Key16.Parse("1"));
            line.Key = Key16.Parse("32600");
            line.ItemColor = new DataColor("#ff4040e0");
            secondTableShapeLine.AddOrSet(line);
            line = secondTableShapeLine.CreateItem();
            line.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
            line.LineLocationForMainLine = LineLocation.RightHalf;
            line.SteppingFactorHandKnitting = 0;
            line.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
            line.IsDynamicLineFunction = new bool?(true);
            line.SteppingFactor = new int?(0);
            // 32400 repeats the first shape's 32300 values under RightHalf, including
            // MinStepHeightAtEnd 4 and PercentualBindOffWidth 29.63.
            line.LineSizeXInStitches = new int?(-28);
            line.LineSizeYInStitches = new int?(108);
            line.LineSizeXInCm = new double?(-6.08695652173913);
            line.LineSizeYInCm = new double?(20.0);
            line.GradingPointKey = Key16.Parse("22324");
            line.CurveParameterForMainLine.StepWidthNarrowing = 2;
            line.CurveParameterForMainLine.StepWidthNarrowingUpperLimit = new int?(0);
            line.CurveParameterForMainLine.StepWidthNarrowingMax = 3;
            line.CurveParameterForMainLine.StepWidthWidening = new int?(0);
            line.CurveParameterForMainLine.StepWidthWideningUpperLimit = 0;
            line.CurveParameterForMainLine.StepWidthWideningMax = 3;
            line.CurveParameterForMainLine.IsCurveBindOffAllowed = new bool?(true);
            line.CurveParameterForMainLine.MinStepHeightNarrowing = new int?(0);
            line.CurveParameterForMainLine.MinStepHeightWidening = new int?(0);
            line.CurveParameterForMainLine.MinStepHeightAtEnd = new int?(4);
            line.CurveParameterForMainLine.PercentualBindOffWidth = 29.6296296296296;
            line.CurveParameterForMainLine.BindOffWidthInStitches = 8;
            line.CurveParameterForMainLine.CountStepsFairIsle = 2;
            line.CurveParameterForMainLine.CountStepMarksFairIsle = 2;
            line.CurveParameterForMainLine.CountTypeFairIsle = ShapeMultiStepCountType.CountSteps;
            line.CurveParameterForMainLine.SteppingHeightOption = SteppingHeight.OnEvenNumberedRows;
            line.CurveParameterForMainLine.IsFixedBindOffWidthInStitches = new bool?(true);
            line.Key = Key16.Parse("32400");
            line.ItemColor = new DataColor("#ffc04000");
            secondTableShapeLine.AddOrSet(line);
            line = secondTableShapeLine.CreateItem();
            line.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            line.LineLocationForMainLine = LineLocation.RightHalf;
            line.SteppingFactorHandKnitting = 0;
            // Gore 32200 on 22322 matches the first shape's gore 32100 in size and color. It
            // differs in using SteppingHeight OnOddNumberedRows and NumberOfRowsInGore 1, where
            // the first shape uses even-numbered rows and 0.
            line.ShapeLineFunctionType = ShapeLineFunctionType.Gore;
            line.LineSteppingXInStitches = new int?(-78);
            line.LineSteppingYInStitches = new int?(0);
            line.LineSizeXInStitches = new int?(-78);
            line.LineSizeYInStitches = new int?(0);
            // -78 stitches at 4.6 stitches per cm is -16.9565 cm, and 0 rows is 0.0 cm.
            line.LineSizeXInCm = new double?(-16.9565217391304);
            line.LineSizeYInCm = new double?(0.0);
            line.GradingPointKey = Key16.Parse("22322");
            line.StitchDensityKey = new Key16?(Key16.Parse("1"));
            line.IsGoreKnitting = new bool?(true);
            line.CurveParameterForMainLine.MinStepHeightAtEnd = new int?(2);
            // The only line in this method whose SteppingHeightOption is OnOddNumberedRows; all
            // other lines that set it use OnEvenNumberedRows.
            line.CurveParameterForMainLine.SteppingHeightOption = SteppingHeight.OnOddNumberedRows;
            line.GoreDataForMainLine.IsBindOff = new bool?(false);
            line.GoreDataForMainLine.IsAlignNumberOfRows = new bool?(false);
            line.GoreDataForMainLine.NumberOfRowsInGore = 1;
            line.GoreDataForMainLine.NumberOfRowsAdditional = 2;
            line.Key = Key16.Parse("32200");
            line.ItemColor = new DataColor("#ffc04000");
            secondTableShapeLine.AddOrSet(line);
            // Mark 1 of the second shape sits on 65463, the declared point of piece 0x48. Each
            // shape's mark table receives its own key 1.
            ITableRefShapeMark secondTableShapeMark = secondShape.TableShapeMark;
            refShapeMark = secondTableShapeMark.CreateItem();
            refShapeMark.GradingPointKey = Key16.Parse("65463");
            refShapeMark.MarkContentKind = MarkContentKind.KnittingElement;
            refShapeMark.OriginPointAllSizes = OriginKind.HereNewDeclared;
            refShapeMark.Key = Key16.Parse("1");
            secondTableShapeMark.AddOrSet(refShapeMark);
        }
    }
}
