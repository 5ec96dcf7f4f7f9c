/*
 * Template setters that each write a fixed set of grading rows into the IShapeCollection they are
 * given. Every setter first sets the grading's selected shape size id, then fills tables with the
 * same steps: call CreateItem on a table, set the item's fields, create and attach its
 * size-specific child rows, then hand the item to the table's AddOrSet. The first four setters
 * each add measurement 5300 and formula 16000, and differ in the measured length, the formula
 * expression and its reference list. The last adds seven dimensioning items for fabric pieces 61,
 * 63 and 64. The selected size id is repeated on every size-specific row, so each row here belongs
 * to that selected size.
 */
using System;
using System.Runtime.InteropServices;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Data.Templates;

/// <summary>
/// GuidAttribute from System.Runtime.InteropServices fixes this type's identifier, and each of the
/// five setter classes here carries a different value.
/// </summary>
[Guid("578113d9-f756-493b-b246-6e97a0bd3cc6")]
public sealed class GksTemplateSetter65 : IGksTemplateSetter
{
    /// <summary>
    /// Adds measurement 5300 with 24 cm for the selected size, and formula 16000, whose expression
    /// [M5300] reads only that measurement. Read as plain arithmetic, the formula therefore equals
    /// the 24 set in this same method.
    /// </summary>
    public void SetTemplateData(IShapeCollection shapeData)
    {
        // This id is set before any row is created, and the same id is given to each size-specific
        // row below, so all rows from this method attach to the selected size.
        shapeData.Grading.SelectedShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

        var measmentTable = shapeData.Grading.TableMeasurement;

        // CreateItem only builds the row object. It reaches the table through AddOrSet further
        // down, after its key, description and size row are filled in.
        var measurement = measmentTable.CreateItem();

        measurement.IsPrintOut = true;
        measurement.ShapeTypeControlId = Guid.Parse("bed19400-f0e6-436d-807e-9c9100a12f9d");
        // Key 5300 is what the formula below names as [M5300] and as new(5300) in its reference
        // list, so these three values must stay in step.
        measurement.Key = Key16.Parse("5300");
        measurement.Description = "gid:{0ce66b4d-7b73-4a71-9e0e-f99c1e9df108}";



        ISizeSpecificMeasurementOrFormulaData measurementValue;
        // The size-specific row is created from the measurement and then attached to it explicitly
        // by the Add call below.
        measurementValue = measurement.CreateSizeSpecificMeasurementOrFormulaData();
        measurementValue.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        // This setter uses 24 here, while the next three setters use 21 for the same key and size.
        measurementValue.LengthInCm = 24;
        measurement.AddSizeSpecificMeasurementOrFormulaData(measurementValue);


        measmentTable.AddOrSet(measurement);




        var formulaTable = shapeData.Grading.TableFormula;

        var formula = formulaTable.CreateItem();

        // UsedMeasurementOrFormula holds one reference for each bracketed name in
        // FormulaExpression, in the order the names appear. Here the single [M5300] gives a single
        // entry for key 5300.
        formula.FormulaExpression = "[M5300]";
        formula.UsedMeasurementOrFormula = [new UsedMeasurementOrFormulaReference(true, new(5300))];

        formula.ShapeTypeControlId = Guid.Parse("bed19400-f0e6-436d-807e-9c9100a12f9d");
        formula.Key = Key16.Parse("16000");
        formula.Description = "gid:{52e2441d-97c1-4cd2-9e5c-c11baa1330eb}";

        ISizeSpecificMeasurementOrFormulaData formulaValue;
        formulaValue = formula.CreateSizeSpecificMeasurementOrFormulaData();
        formulaValue.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        // The formula's own size row stores -1 instead of a measured length, while the measured 24
        // lives on the measurement row above. All four formula setters use this value.
        formulaValue.LengthInCm = -1;
        formula.AddSizeSpecificMeasurementOrFormulaData(formulaValue);


        // The formula row is handed over only after its expression, references, key and size row
        // are set.
        formulaTable.AddOrSet(formula);

    }
}


/// <summary>
/// Identifier for the second setter, distinct from the other four classes' values.
/// </summary>
[Guid("59e31d3d-cbb5-4df7-9a8e-69bd1b383cf7")]
public sealed class GksTemplateSetter66 : IGksTemplateSetter
{
    /// <summary>
    /// Builds the same two rows as the previous setter with a 21 cm measurement. The formula adds
    /// [M5500], a key that none of the setters in this file create.
    /// </summary>
    public void SetTemplateData(IShapeCollection shapeData)
    {
        shapeData.Grading.SelectedShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

        var measmentTable = shapeData.Grading.TableMeasurement;

        var measurement = measmentTable.CreateItem();

        measurement.IsPrintOut = true;
        measurement.ShapeTypeControlId = Guid.Parse("bed19400-f0e6-436d-807e-9c9100a12f9d");
        measurement.Key = Key16.Parse("5300");
        measurement.Description = "gid:{0ce66b4d-7b73-4a71-9e0e-f99c1e9df108}";



        ISizeSpecificMeasurementOrFormulaData measurementValue;
        measurementValue = measurement.CreateSizeSpecificMeasurementOrFormulaData();
        measurementValue.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        measurementValue.LengthInCm = 21;
        measurement.AddSizeSpecificMeasurementOrFormulaData(measurementValue);


        measmentTable.AddOrSet(measurement);




        var formulaTable = shapeData.Grading.TableFormula;

        var formula = formulaTable.CreateItem();

        formula.FormulaExpression = "[M5300]+[M5500]";
        // There are two names in the expression and two references in expression order: 5300, then
        // 5500.
        formula.UsedMeasurementOrFormula = [new UsedMeasurementOrFormulaReference(true, new(5300)),new UsedMeasurementOrFormulaReference(true, new(5500))];

        formula.ShapeTypeControlId = Guid.Parse("bed19400-f0e6-436d-807e-9c9100a12f9d");
        formula.Key = Key16.Parse("16000");
        formula.Description = "gid:{52e2441d-97c1-4cd2-9e5c-c11baa1330eb}";

        ISizeSpecificMeasurementOrFormulaData formulaValue;
        formulaValue = formula.CreateSizeSpecificMeasurementOrFormulaData();
        formulaValue.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        formulaValue.LengthInCm = -1;
        formula.AddSizeSpecificMeasurementOrFormulaData(formulaValue);


        formulaTable.AddOrSet(formula);

    }
}





/// <summary>
/// Identifier for the third setter.
/// </summary>
[Guid("b0211b6e-4fb1-4927-aa18-ad7e6c9c7093")]
public sealed class GksTemplateSetter67 : IGksTemplateSetter
{
    /// <summary>
    /// Builds the same measurement as the previous setter, but the formula subtracts a squared
    /// difference from the squared M5300 under a square root, then adds M5500.
    /// </summary>
    public void SetTemplateData(IShapeCollection shapeData)
    {
        shapeData.Grading.SelectedShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

        var measmentTable = shapeData.Grading.TableMeasurement;

        var measurement = measmentTable.CreateItem();

        measurement.IsPrintOut = true;
        measurement.ShapeTypeControlId = Guid.Parse("bed19400-f0e6-436d-807e-9c9100a12f9d");
        measurement.Key = Key16.Parse("5300");
        measurement.Description = "gid:{0ce66b4d-7b73-4a71-9e0e-f99c1e9df108}";



        ISizeSpecificMeasurementOrFormulaData measurementValue;
        measurementValue = measurement.CreateSizeSpecificMeasurementOrFormulaData();
        measurementValue.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        measurementValue.LengthInCm = 21;
        measurement.AddSizeSpecificMeasurementOrFormulaData(measurementValue);


        measmentTable.AddOrSet(measurement);




        var formulaTable = shapeData.Grading.TableFormula;

        var formula = formulaTable.CreateItem();

        // As arithmetic, take M5300 = 21, M5000 = 50, M5100 = 26 and M5500 = 3. Then
        // (50-26)*(50-26)/4 = 144, Sqrt(441-144) = Sqrt(297) ≈ 17.23, and adding 3 gives about
        // 20.23. The value under Sqrt stays non-negative only while the difference M5000-M5100 is
        // at most 42, which is twice M5300.
        formula.FormulaExpression = "Sqrt([M5300]*[M5300]-([M5000]-[M5100])*([M5000]-[M5100])/4)+[M5500]";
        // Seven entries match the seven bracketed names in order, so 5300, 5000 and 5100 each
        // appear twice. The list follows occurrences, not distinct keys.
        formula.UsedMeasurementOrFormula = [new UsedMeasurementOrFormulaReference(true, new(5300)),
            new UsedMeasurementOrFormulaReference(true, new(5300)),
            new UsedMeasurementOrFormulaReference(true, new(5000)),
            new UsedMeasurementOrFormulaReference(true, new(5100)),
            new UsedMeasurementOrFormulaReference(true, new(5000)),
            new UsedMeasurementOrFormulaReference(true, new(5100)),
            new UsedMeasurementOrFormulaReference(true, new(5500))];

        formula.ShapeTypeControlId = Guid.Parse("bed19400-f0e6-436d-807e-9c9100a12f9d");
        formula.Key = Key16.Parse("16000");
        formula.Description = "gid:{52e2441d-97c1-4cd2-9e5c-c11baa1330eb}";

        ISizeSpecificMeasurementOrFormulaData formulaValue;
        formulaValue = formula.CreateSizeSpecificMeasurementOrFormulaData();
        formulaValue.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        formulaValue.LengthInCm = -1;
        formula.AddSizeSpecificMeasurementOrFormulaData(formulaValue);


        formulaTable.AddOrSet(formula);

    }
}



/// <summary>
/// Identifier for the fourth setter.
/// </summary>
[Guid("e41ebfe6-b72b-40dd-90d8-366def4919cc")]
public sealed class GksTemplateSetter68 : IGksTemplateSetter
{
    /// <summary>
    /// Adds the same 21 cm measurement 5300, but the formula here reads M5400 and M5000 and does
    /// not read M5300.
    /// </summary>
    public void SetTemplateData(IShapeCollection shapeData)
    {
        shapeData.Grading.SelectedShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

        var measmentTable = shapeData.Grading.TableMeasurement;

        var measurement = measmentTable.CreateItem();

        measurement.IsPrintOut = true;
        measurement.ShapeTypeControlId = Guid.Parse("bed19400-f0e6-436d-807e-9c9100a12f9d");
        measurement.Key = Key16.Parse("5300");
        measurement.Description = "gid:{0ce66b4d-7b73-4a71-9e0e-f99c1e9df108}";



        ISizeSpecificMeasurementOrFormulaData measurementValue;
        measurementValue = measurement.CreateSizeSpecificMeasurementOrFormulaData();
        measurementValue.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        measurementValue.LengthInCm = 21;
        measurement.AddSizeSpecificMeasurementOrFormulaData(measurementValue);


        measmentTable.AddOrSet(measurement);




        var formulaTable = shapeData.Grading.TableFormula;

        var formula = formulaTable.CreateItem();

        // As arithmetic, take M5400 = 10 and M5000 = 12. Then 10*10 - 12*12/4 = 100 - 36 = 64, and
        // Sqrt gives 8. The value under Sqrt is non-negative only while M5000 is at most twice
        // M5400.
        formula.FormulaExpression = "Sqrt([M5400]*[M5400]-[M5000]*[M5000]/4)";
        // Four entries match the four bracketed names: 5400 twice and 5000 twice, in expression
        // order.
        formula.UsedMeasurementOrFormula = [new UsedMeasurementOrFormulaReference(true, new(5400)),
            new UsedMeasurementOrFormulaReference(true, new(5400)),
            new UsedMeasurementOrFormulaReference(true, new(5000)),
            new UsedMeasurementOrFormulaReference(true, new(5000))];

        formula.ShapeTypeControlId = Guid.Parse("bed19400-f0e6-436d-807e-9c9100a12f9d");
        formula.Key = Key16.Parse("16000");
        formula.Description = "gid:{52e2441d-97c1-4cd2-9e5c-c11baa1330eb}";

        ISizeSpecificMeasurementOrFormulaData formulaValue;
        formulaValue = formula.CreateSizeSpecificMeasurementOrFormulaData();
        formulaValue.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        formulaValue.LengthInCm = -1;
        formula.AddSizeSpecificMeasurementOrFormulaData(formulaValue);


        formulaTable.AddOrSet(formula);

    }
}



/// <summary>
/// Identifier for the fifth setter, the only one in this file that fills the dimensioning table.
/// </summary>
[Guid("8f733c3f-8d67-42e2-864b-cce25e912cbc")]
public sealed class GksTemplateSetter69 : IGksTemplateSetter
{
    /// <summary>
    /// Fills only the dimensioning table with seven items: three for piece 61, two for piece 63 and
    /// two for piece 64. Each item points at a FormulaKey and holds one or more concrete segments
    /// between two grading points, each with a Factor and an Offset. No measurement or formula rows
    /// are added here.
    /// </summary>
    public void SetTemplateData(IShapeCollection shapeData)
    {
        shapeData.Grading.SelectedShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

        // The table reference is taken once and shared by every block below.
        var dimensioningTable = shapeData.Grading.TableDimensioning;
        {
            // Each braced block declares its own locals, so the same variable names can be used
            // again for every item without clashing.
            var dimensioning = dimensioningTable.CreateItem();

            dimensioning.IsHorizontal = true;
            dimensioning.FabricPieceKey = Key16.Parse("61");
            dimensioning.ShapeTypeControlId = Guid.Parse("c55d49dd-62f5-4963-80cb-562d9f50f73d");
            // Key equals FormulaKey plus FabricPieceKey: 18200 + 61 = 18261. The same rule gives
            // 19061, 18361, 18763, 18863, 18764 and 18864 below.
            dimensioning.Key = Key16.Parse("18261");
            dimensioning.FormulaKey = Key16.Parse("18200");

            ISizeSpecificDimensioningData dimensioningValue;
            dimensioningValue = dimensioning.CreateSizeSpecificDimensioningData();
            dimensioningValue.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            // The dimensioning size row gets only a ShapeSizeId. No length is set on it, unlike
            // the measurement and formula size rows in the other setters.
            dimensioning.AddSizeSpecificDimensioningData(dimensioningValue);

            IConcreteDimensioningData concreteDimensioningData;
            concreteDimensioningData = dimensioning.CreateConcreteDimensioningData();

            // Grading point keys for piece 61 fall in the 113xx range, piece 63 uses 133xx and
            // piece 64 uses 143xx. The second digit matches the last digit of the piece key.
            concreteDimensioningData.StartGradingPointKey = Key16.Parse("11312");
            concreteDimensioningData.EndGradingPointKey = Key16.Parse("11310");
            // Factor is 2 on this single-segment item and on 18361, while every other segment in
            // this method uses 1.
            concreteDimensioningData.Factor = 2;
            concreteDimensioningData.Offset = 1.5;
            dimensioning.AddConcreteDimensioningData(concreteDimensioningData);


            dimensioningTable.AddOrSet(dimensioning);
        }

        {
            var dimensioning = dimensioningTable.CreateItem();

            dimensioning.IsHorizontal = true;
            dimensioning.FabricPieceKey = Key16.Parse("61");
            dimensioning.ShapeTypeControlId = Guid.Parse("c55d49dd-62f5-4963-80cb-562d9f50f73d");
            dimensioning.Key = Key16.Parse("19061");
            dimensioning.FormulaKey = Key16.Parse("19000");

            ISizeSpecificDimensioningData dimensioningValue;
            dimensioningValue = dimensioning.CreateSizeSpecificDimensioningData();
            dimensioningValue.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            dimensioning.AddSizeSpecificDimensioningData(dimensioningValue);

            IConcreteDimensioningData concreteDimensioningData;
            concreteDimensioningData = dimensioning.CreateConcreteDimensioningData();

            // Item 19061 carries two segments, 11307 to 11309 and 11310 to 11308, each written
            // with the start and end keys in the order shown.
            concreteDimensioningData.StartGradingPointKey = Key16.Parse("11307");
            concreteDimensioningData.EndGradingPointKey = Key16.Parse("11309");
            concreteDimensioningData.Factor = 1;
            concreteDimensioningData.Offset = 1.5;
            dimensioning.AddConcreteDimensioningData(concreteDimensioningData);

            // The local is reassigned to a second row from CreateConcreteDimensioningData. The
            // first row was already passed to AddConcreteDimensioningData.
            concreteDimensioningData = dimensioning.CreateConcreteDimensioningData();

            concreteDimensioningData.StartGradingPointKey = Key16.Parse("11310");
            concreteDimensioningData.EndGradingPointKey = Key16.Parse("11308");
            concreteDimensioningData.Factor = 1;
            concreteDimensioningData.Offset = 1.5;
            dimensioning.AddConcreteDimensioningData(concreteDimensioningData);


            dimensioningTable.AddOrSet(dimensioning);
        }

        {
            var dimensioning = dimensioningTable.CreateItem();

            dimensioning.IsHorizontal = true;
            dimensioning.FabricPieceKey = Key16.Parse("61");
            dimensioning.ShapeTypeControlId = Guid.Parse("c55d49dd-62f5-4963-80cb-562d9f50f73d");
            dimensioning.Key = Key16.Parse("18361");
            dimensioning.FormulaKey = Key16.Parse("18300");

            ISizeSpecificDimensioningData dimensioningValue;
            dimensioningValue = dimensioning.CreateSizeSpecificDimensioningData();
            dimensioningValue.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            dimensioning.AddSizeSpecificDimensioningData(dimensioningValue);

            IConcreteDimensioningData concreteDimensioningData;
            concreteDimensioningData = dimensioning.CreateConcreteDimensioningData();

            // Point 11307 ends this segment and also starts the first segment of item 19061.
            concreteDimensioningData.StartGradingPointKey = Key16.Parse("11305");
            concreteDimensioningData.EndGradingPointKey = Key16.Parse("11307");
            concreteDimensioningData.Factor = 2;
            concreteDimensioningData.Offset = 1.5;
            dimensioning.AddConcreteDimensioningData(concreteDimensioningData);
            dimensioningTable.AddOrSet(dimensioning);
        }


        {
            var dimensioning = dimensioningTable.CreateItem();

            dimensioning.IsHorizontal = true;
            dimensioning.FabricPieceKey = Key16.Parse("63");
            dimensioning.ShapeTypeControlId = Guid.Parse("c55d49dd-62f5-4963-80cb-562d9f50f73d");
            dimensioning.Key = Key16.Parse("18763");
            dimensioning.FormulaKey = Key16.Parse("18700");

            ISizeSpecificDimensioningData dimensioningValue;
            dimensioningValue = dimensioning.CreateSizeSpecificDimensioningData();
            dimensioningValue.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            dimensioning.AddSizeSpecificDimensioningData(dimensioningValue);

            IConcreteDimensioningData concreteDimensioningData;


            // Three point pairs (13301-13302, 13303-13304, 13305-13306) get offsets -4, 6 and 10
            // with factor 1. Item 18764 below repeats this on points 14301 to 14306 with the same
            // factors, offsets and formula key.
            concreteDimensioningData = dimensioning.CreateConcreteDimensioningData();
            concreteDimensioningData.StartGradingPointKey = Key16.Parse("13301");
            concreteDimensioningData.EndGradingPointKey = Key16.Parse("13302");
            concreteDimensioningData.Factor = 1;
            concreteDimensioningData.Offset = -4;
            dimensioning.AddConcreteDimensioningData(concreteDimensioningData);
            
            
            concreteDimensioningData = dimensioning.CreateConcreteDimensioningData();
            concreteDimensioningData.StartGradingPointKey = Key16.Parse("13303");
            concreteDimensioningData.EndGradingPointKey = Key16.Parse("13304");
            concreteDimensioningData.Factor = 1;
            concreteDimensioningData.Offset = 6;
            dimensioning.AddConcreteDimensioningData(concreteDimensioningData);


            concreteDimensioningData = dimensioning.CreateConcreteDimensioningData();
            concreteDimensioningData.StartGradingPointKey = Key16.Parse("13305");
            concreteDimensioningData.EndGradingPointKey = Key16.Parse("13306");
            concreteDimensioningData.Factor = 1;
            concreteDimensioningData.Offset = 10;
            dimensioning.AddConcreteDimensioningData(concreteDimensioningData);

            dimensioningTable.AddOrSet(dimensioning);
        }

        {
            var dimensioning = dimensioningTable.CreateItem();

            dimensioning.IsHorizontal = true;
            dimensioning.FabricPieceKey = Key16.Parse("63");
            dimensioning.ShapeTypeControlId = Guid.Parse("c55d49dd-62f5-4963-80cb-562d9f50f73d");
            dimensioning.Key = Key16.Parse("18863");
            dimensioning.FormulaKey = Key16.Parse("18800");

            ISizeSpecificDimensioningData dimensioningValue;
            dimensioningValue = dimensioning.CreateSizeSpecificDimensioningData();
            dimensioningValue.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            dimensioning.AddSizeSpecificDimensioningData(dimensioningValue);

            IConcreteDimensioningData concreteDimensioningData;


            concreteDimensioningData = dimensioning.CreateConcreteDimensioningData();
            concreteDimensioningData.StartGradingPointKey = Key16.Parse("13305");
            concreteDimensioningData.EndGradingPointKey = Key16.Parse("13307");
            concreteDimensioningData.Factor = 1;
            // Offset 1.5 matches the segments on piece 61, not the -4, 6 and 10 used on item
            // 18763.
            concreteDimensioningData.Offset = 1.5;
            dimensioning.AddConcreteDimensioningData(concreteDimensioningData);

            dimensioningTable.AddOrSet(dimensioning);
        }

        {
            var dimensioning = dimensioningTable.CreateItem();

            dimensioning.IsHorizontal = true;
            dimensioning.FabricPieceKey = Key16.Parse("64");
            dimensioning.ShapeTypeControlId = Guid.Parse("c55d49dd-62f5-4963-80cb-562d9f50f73d");
            dimensioning.Key = Key16.Parse("18764");
            // This uses the same formula key 18700 as the piece 63 line 18763. The item keys still
            // differ (18763 and 18764) because the piece digits differ.
            dimensioning.FormulaKey = Key16.Parse("18700");

            ISizeSpecificDimensioningData dimensioningValue;
            dimensioningValue = dimensioning.CreateSizeSpecificDimensioningData();
            dimensioningValue.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            dimensioning.AddSizeSpecificDimensioningData(dimensioningValue);

            IConcreteDimensioningData concreteDimensioningData;


            // Mirrors item 18763 point for point, with 143xx keys in place of 133xx.
            concreteDimensioningData = dimensioning.CreateConcreteDimensioningData();
            concreteDimensioningData.StartGradingPointKey = Key16.Parse("14301");
            concreteDimensioningData.EndGradingPointKey = Key16.Parse("14302");
            concreteDimensioningData.Factor = 1;
            concreteDimensioningData.Offset = -4;
            dimensioning.AddConcreteDimensioningData(concreteDimensioningData);


            concreteDimensioningData = dimensioning.CreateConcreteDimensioningData();
            concreteDimensioningData.StartGradingPointKey = Key16.Parse("14303");
            concreteDimensioningData.EndGradingPointKey = Key16.Parse("14304");
            concreteDimensioningData.Factor = 1;
            concreteDimensioningData.Offset = 6;
            dimensioning.AddConcreteDimensioningData(concreteDimensioningData);


            concreteDimensioningData = dimensioning.CreateConcreteDimensioningData();
            concreteDimensioningData.StartGradingPointKey = Key16.Parse("14305");
            concreteDimensioningData.EndGradingPointKey = Key16.Parse("14306");
            concreteDimensioningData.Factor = 1;
            concreteDimensioningData.Offset = 10;
            dimensioning.AddConcreteDimensioningData(concreteDimensioningData);

            // The item goes to the table before the next line reassigns dimensioning. Reassigning
            // a local changes only which object the variable refers to, not the item already
            // handed over.
            dimensioningTable.AddOrSet(dimensioning);

            // Unlike the other items, 18864 shares a block with 18764 and reuses its
            // dimensioningValue and concreteDimensioningData variables instead of declaring new
            // ones.
            dimensioning = dimensioningTable.CreateItem();
            dimensioning.IsHorizontal = true;
            dimensioning.FabricPieceKey = Key16.Parse("64");
            dimensioning.ShapeTypeControlId = Guid.Parse("c55d49dd-62f5-4963-80cb-562d9f50f73d");
            dimensioning.Key = Key16.Parse("18864");
            dimensioning.FormulaKey = Key16.Parse("18800");

            dimensioningValue = dimensioning.CreateSizeSpecificDimensioningData();
            dimensioningValue.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            dimensioning.AddSizeSpecificDimensioningData(dimensioningValue);

            // Point 14305 starts two segments: 14305 to 14306 on line 18764 and 14305 to 14307 on
            // line 18864, just as piece 63 keeps 13305 to 13307 as its own line, 18863.
            concreteDimensioningData = dimensioning.CreateConcreteDimensioningData();
            concreteDimensioningData.StartGradingPointKey = Key16.Parse("14305");
            concreteDimensioningData.EndGradingPointKey = Key16.Parse("14307");
            concreteDimensioningData.Factor = 1;
            concreteDimensioningData.Offset = 1.5;
            dimensioning.AddConcreteDimensioningData(concreteDimensioningData);

            // After this call the method ends, having handed seven dimensioning items to the
            // table.
            dimensioningTable.AddOrSet(dimensioning);
        }
    }
}
