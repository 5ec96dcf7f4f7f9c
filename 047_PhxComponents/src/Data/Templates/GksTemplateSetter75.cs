/*
 * Loads one fixed grading setup into a shape collection and shapes two fabric pieces from it. The
 * method selects a shape size and fills the grading tables in order: one measurement, four
 * formulas, five dimensionings, the grading points and one fabric piece. It then edits the
 * existing single shape of fabric piece 52 and builds a new single shape for fabric piece 61 with
 * its shape lines and marks. Every row is made with CreateItem, filled in, and handed to its table
 * with AddOrSet. Rows refer to each other only through shared numeric keys, and one shape size
 * GUID is repeated throughout and must stay identical everywhere.
 */
using System;
using System.Linq;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Data.Templates
{
    /// <summary>
    /// GuidAttribute fixes the GUID that reflection reports for this type through Type.GUID, so it
    /// stays the same across builds instead of being generated.
    /// </summary>
    [System.Runtime.InteropServices.GuidAttribute("df4e421f-e6cf-4002-9ffd-46ff4eb84682")]
    public sealed class GksTemplateSetter75 : IGksTemplateSetter
    {
        /// <summary>
        /// Works in a fixed order. It fills the grading tables first, then finds or creates the
        /// shape size, then changes the piece-52 single shape, then creates the piece-61 single
        /// shape. Nothing is returned. The method needs shapeData.Grading and its tables to exist,
        /// and it needs a single shape for fabric piece 52 already present in the chosen size. Key
        /// values used across sections, such as grading points and formula keys, must match
        /// exactly, or rows end up pointing at keys no row defines.
        /// </summary>
        public void SetTemplateData(IShapeCollection shapeData)
        {
            // This is the same GUID that every size-specific row below uses and that the shape
            // size lookup searches for. It is selected here even before that size is known to
            // exist, because the size is only created further down if it is missing. If the GUID
            // changes, change it in every place at once.
            shapeData.Grading.SelectedShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

            // TableMeasurement        
            ITableRefMeasurement tableRefMeasurement = shapeData.Grading.TableMeasurement;
            // The measurement table gets one row. Its key 5700 is read as [M5700] by formula 18200
            // and as MeasurementKey by dimensioning 5752, so those rows depend on this key staying
            // 5700.
            ITableItemRefMeasurement tableItemRefMeasurementRef;
            // The item is filled in completely before AddOrSet hands it to the table.
            tableItemRefMeasurementRef = tableRefMeasurement.CreateItem();
            tableItemRefMeasurementRef.IsPrintOut = true;
            tableItemRefMeasurementRef.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            // Key16.Parse turns the decimal text into a key. The same number is written elsewhere
            // as new Key16((ushort)5700), so both forms must name the same value.
            tableItemRefMeasurementRef.Key = Key16.Parse("5700");
            tableItemRefMeasurementRef.Description = "gid:{27c87e65-03f1-45f2-a909-0c2ca49123a0}";
            // Per-size data is created from the item and then attached with
            // AddSizeSpecificMeasurementOrFormulaData. Only one size, the GUID selected above,
            // gets a value here.
            ISizeSpecificMeasurementOrFormulaData sizeSpecificMeasurementOrFormulaData = tableItemRefMeasurementRef.CreateSizeSpecificMeasurementOrFormulaData();
            sizeSpecificMeasurementOrFormulaData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            // The base size gets a length of 7 cm. In the formula 18200 example below, this 7 is
            // the value of [M5700].
            sizeSpecificMeasurementOrFormulaData.LengthInCm = 7;
            tableItemRefMeasurementRef.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificMeasurementOrFormulaData);
            // The row enters the table only here, after its key and its size data are set.
            tableRefMeasurement.AddOrSet(tableItemRefMeasurementRef);

            // TableFormula        
            ITableRefFormula tableRefFormula = shapeData.Grading.TableFormula;
            // Four formula rows follow: 16500, 18200, 18300 and 19000. Formula 16500 reads the
            // other three, so all four belong together.
            ITableItemRefFormula tableItemRefFormulaRef;
            tableItemRefFormulaRef = tableRefFormula.CreateItem();
            // Adds formulas 18200, 18300 and 19000, each doubled. For example, with 10, 5 and 7
            // the result is 20 + 10 + 14 = 44. This is the formula that dimensioning 16561 uses
            // through FormulaKey 16500.
            tableItemRefFormulaRef.FormulaExpression = "[F18200]*2+[F18300]*2+[F19000]*2";
            // Every [F...] term in the expression has a matching entry here. The first constructor
            // argument is false for these formula references and true for the [M...] measurement
            // references further down.
            tableItemRefFormulaRef.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[] { new UsedMeasurementOrFormulaReference(false, new Key16((ushort)18200)), new UsedMeasurementOrFormulaReference(false, new Key16((ushort)18300)), new UsedMeasurementOrFormulaReference(false, new Key16((ushort)19000))
             };
            tableItemRefFormulaRef.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            // Key 16500 is the value that dimensioning 16561 gives as its FormulaKey.
            tableItemRefFormulaRef.Key = Key16.Parse("16500");
            tableItemRefFormulaRef.Description = "gid:{23b25722-92bb-448f-9078-2a7b43669c98}";
            ISizeSpecificMeasurementOrFormulaData sizeSpecificMeasurementOrFormulaData1 = tableItemRefFormulaRef.CreateSizeSpecificMeasurementOrFormulaData();
            sizeSpecificMeasurementOrFormulaData1.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            // Every formula row gets -1 for the base size, while the measurement row above gets 7.
            sizeSpecificMeasurementOrFormulaData1.LengthInCm = -1;
            tableItemRefFormulaRef.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificMeasurementOrFormulaData1);
            tableRefFormula.AddOrSet(tableItemRefFormulaRef);
            // The variable is pointed at a fresh item. The previous item was already passed to the
            // table, so it is not edited again.
            tableItemRefFormulaRef = tableRefFormula.CreateItem();
            // The Sqrt of two squared terms is a Euclidean length with legs [M5700]-[F16300] and
            // ([F16100]-[F16400])/2, and [F16400]/2 plus the [P0.1] term are added to it. Example:
            // M5700=7, F16300=3, F16100=14, F16400=8 gives legs 4 and 3, a length of 5, then 5 + 4
            // = 9 before the P term.
            tableItemRefFormulaRef.FormulaExpression = "Sqrt(Pow([M5700]-[F16300],2)+Pow(([F16100]-[F16400])/2,2))+[F16400]/2+[P0.1]";
            // [F16400] appears twice in the expression, and the list also has it twice. The
            // [M5700] entry is the only one with true.
            tableItemRefFormulaRef.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[] { new UsedMeasurementOrFormulaReference(true, new Key16((ushort)5700)), new UsedMeasurementOrFormulaReference(false, new Key16((ushort)16300)), new UsedMeasurementOrFormulaReference(false, new Key16((ushort)16100)), new UsedMeasurementOrFormulaReference(false, new Key16((ushort)16400)), new UsedMeasurementOrFormulaReference(false, new Key16((ushort)16400))
             };
            tableItemRefFormulaRef.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            tableItemRefFormulaRef.Key = Key16.Parse("18200");
            tableItemRefFormulaRef.Description = "gid:{b319a93d-f588-4c7e-932c-182abff9b6cf}";
            ISizeSpecificMeasurementOrFormulaData sizeSpecificMeasurementOrFormulaData2 = tableItemRefFormulaRef.CreateSizeSpecificMeasurementOrFormulaData();
            sizeSpecificMeasurementOrFormulaData2.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeSpecificMeasurementOrFormulaData2.LengthInCm = -1;
            tableItemRefFormulaRef.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificMeasurementOrFormulaData2);
            tableRefFormula.AddOrSet(tableItemRefFormulaRef);
            tableItemRefFormulaRef = tableRefFormula.CreateItem();
            // Half of [F16200] plus the [P0.1] term. For example, F16200=12 gives 6 before the P
            // term is added.
            tableItemRefFormulaRef.FormulaExpression = "[F16200]/2+[P0.1]";
            // Only the F reference is listed. The [P0.1] term has no entry, here or in formula
            // 18200.
            tableItemRefFormulaRef.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[] { new UsedMeasurementOrFormulaReference(false, new Key16((ushort)16200)) };
            tableItemRefFormulaRef.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            tableItemRefFormulaRef.Key = Key16.Parse("18300");
            tableItemRefFormulaRef.Description = "gid:{0c75f80a-b397-4da8-998d-f74b41b9a9c0}";
            ISizeSpecificMeasurementOrFormulaData sizeSpecificMeasurementOrFormulaData3 = tableItemRefFormulaRef.CreateSizeSpecificMeasurementOrFormulaData();
            sizeSpecificMeasurementOrFormulaData3.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeSpecificMeasurementOrFormulaData3.LengthInCm = -1;
            tableItemRefFormulaRef.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificMeasurementOrFormulaData3);
            tableRefFormula.AddOrSet(tableItemRefFormulaRef);
            tableItemRefFormulaRef = tableRefFormula.CreateItem();
            // The length of a right triangle with legs [M7200] and [F15800]-[F15700]. Example:
            // M7200=6 and a difference of 8 gives Sqrt(36 + 64) = 10. The difference is squared,
            // so its sign does not matter.
            tableItemRefFormulaRef.FormulaExpression = "Sqrt(Pow([M7200],2)+Pow([F15800]-[F15700],2))";
            // [M7200] is flagged true like the other measurement reference, but the measurement
            // table filled above has only key 5700.
            tableItemRefFormulaRef.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[] { new UsedMeasurementOrFormulaReference(true, new Key16((ushort)7200)), new UsedMeasurementOrFormulaReference(false, new Key16((ushort)15800)), new UsedMeasurementOrFormulaReference(false, new Key16((ushort)15700))
             };
            tableItemRefFormulaRef.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            tableItemRefFormulaRef.Key = Key16.Parse("19000");
            tableItemRefFormulaRef.Description = "gid:{a42a7ee6-53e4-43c7-b448-909090552b11}";
            ISizeSpecificMeasurementOrFormulaData sizeSpecificMeasurementOrFormulaData4 = tableItemRefFormulaRef.CreateSizeSpecificMeasurementOrFormulaData();
            sizeSpecificMeasurementOrFormulaData4.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeSpecificMeasurementOrFormulaData4.LengthInCm = -1;
            tableItemRefFormulaRef.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificMeasurementOrFormulaData4);
            tableRefFormula.AddOrSet(tableItemRefFormulaRef);

            // TableDimensioning        
            ITableRefDimensioning tableRefDimensioning = shapeData.Grading.TableDimensioning;
            // Five dimensioning rows link a formula or measurement key to one or more grading
            // point segments on a fabric piece. In this setup each row key is the source key plus
            // the fabric piece key, for example 5700 + 52 = 5752 and 16500 + 61 = 16561. Keep that
            // sum if you add rows, so the keys stay unique per piece.
            ITableItemRefDimensioning tableItemRefDimensioningRef;
            tableItemRefDimensioningRef = tableRefDimensioning.CreateItem();
            // IsHorizontal is set only on the two rows driven by a FormulaKey (16452 and 16561).
            // The rows driven by a MeasurementKey leave it at the value CreateItem gives.
            tableItemRefDimensioningRef.IsHorizontal = true;
            tableItemRefDimensioningRef.FabricPieceKey = Key16.Parse("52");
            tableItemRefDimensioningRef.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            // 16400 + 52 = 16452. FormulaKey 16400 is read here, but no row for it is added in
            // this method.
            tableItemRefDimensioningRef.Key = Key16.Parse("16452");
            tableItemRefDimensioningRef.FormulaKey = Key16.Parse("16400");
            ISizeSpecificDimensioningData sizeSpecificDimensioningData = tableItemRefDimensioningRef.CreateSizeSpecificDimensioningData();
            sizeSpecificDimensioningData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            tableItemRefDimensioningRef.AddSizeSpecificDimensioningData(sizeSpecificDimensioningData);
            IConcreteDimensioningData concreteDimensioningData = tableItemRefDimensioningRef.CreateConcreteDimensioningData();
            // The segment runs from grading point 2363 to 2364, which mirror each other about the
            // vertical axis in the grading point table below.
            concreteDimensioningData.StartGradingPointKey = Key16.Parse("2363");
            concreteDimensioningData.EndGradingPointKey = Key16.Parse("2364");
            concreteDimensioningData.Factor = 1;
            // Every concrete segment in this method uses Factor 1. Only the Offset changes: here
            // -4, elsewhere 5, 6 or 10.
            concreteDimensioningData.Offset = -4;
            tableItemRefDimensioningRef.AddConcreteDimensioningData(concreteDimensioningData);
            tableRefDimensioning.AddOrSet(tableItemRefDimensioningRef);
            // This row gives MeasurementKey instead of FormulaKey, so it is tied to measurement
            // 5700 defined at the top.
            tableItemRefDimensioningRef = tableRefDimensioning.CreateItem();
            tableItemRefDimensioningRef.FabricPieceKey = Key16.Parse("52");
            tableItemRefDimensioningRef.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            tableItemRefDimensioningRef.Key = Key16.Parse("5752");
            tableItemRefDimensioningRef.MeasurementKey = Key16.Parse("5700");
            ISizeSpecificDimensioningData sizeSpecificDimensioningData1 = tableItemRefDimensioningRef.CreateSizeSpecificDimensioningData();
            sizeSpecificDimensioningData1.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            tableItemRefDimensioningRef.AddSizeSpecificDimensioningData(sizeSpecificDimensioningData1);
            // One dimensioning can hold several concrete segments. Here both start at 2002 and end
            // at the two right-hand points 2364 and 2362, each with offset 6.
            IConcreteDimensioningData concreteDimensioningData1 = tableItemRefDimensioningRef.CreateConcreteDimensioningData();
            concreteDimensioningData1.StartGradingPointKey = Key16.Parse("2002");
            concreteDimensioningData1.EndGradingPointKey = Key16.Parse("2364");
            concreteDimensioningData1.Factor = 1;
            concreteDimensioningData1.Offset = 6;
            tableItemRefDimensioningRef.AddConcreteDimensioningData(concreteDimensioningData1);
            IConcreteDimensioningData concreteDimensioningData2 = tableItemRefDimensioningRef.CreateConcreteDimensioningData();
            concreteDimensioningData2.StartGradingPointKey = Key16.Parse("2002");
            concreteDimensioningData2.EndGradingPointKey = Key16.Parse("2362");
            concreteDimensioningData2.Factor = 1;
            concreteDimensioningData2.Offset = 6;
            tableItemRefDimensioningRef.AddConcreteDimensioningData(concreteDimensioningData2);
            tableRefDimensioning.AddOrSet(tableItemRefDimensioningRef);
            // Piece 61 rows start here. 7600 + 61 = 7661, and its single segment joins grading
            // points 11304 and 11306.
            tableItemRefDimensioningRef = tableRefDimensioning.CreateItem();
            tableItemRefDimensioningRef.FabricPieceKey = Key16.Parse("61");
            tableItemRefDimensioningRef.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            tableItemRefDimensioningRef.Key = Key16.Parse("7661");
            tableItemRefDimensioningRef.MeasurementKey = Key16.Parse("7600");
            ISizeSpecificDimensioningData sizeSpecificDimensioningData2 = tableItemRefDimensioningRef.CreateSizeSpecificDimensioningData();
            sizeSpecificDimensioningData2.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            tableItemRefDimensioningRef.AddSizeSpecificDimensioningData(sizeSpecificDimensioningData2);
            IConcreteDimensioningData concreteDimensioningData3 = tableItemRefDimensioningRef.CreateConcreteDimensioningData();
            concreteDimensioningData3.StartGradingPointKey = Key16.Parse("11304");
            concreteDimensioningData3.EndGradingPointKey = Key16.Parse("11306");
            concreteDimensioningData3.Factor = 1;
            concreteDimensioningData3.Offset = 5;
            tableItemRefDimensioningRef.AddConcreteDimensioningData(concreteDimensioningData3);
            tableRefDimensioning.AddOrSet(tableItemRefDimensioningRef);
            // Formula 16500 drives three segments on piece 61. Each segment joins one mirror pair
            // from the grading point table (11301/11302, 11303/11304, 11305/11306), with offsets
            // -4, 6 and 10.
            tableItemRefDimensioningRef = tableRefDimensioning.CreateItem();
            tableItemRefDimensioningRef.IsHorizontal = true;
            tableItemRefDimensioningRef.FabricPieceKey = Key16.Parse("61");
            tableItemRefDimensioningRef.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            tableItemRefDimensioningRef.Key = Key16.Parse("16561");
            tableItemRefDimensioningRef.FormulaKey = Key16.Parse("16500");
            ISizeSpecificDimensioningData sizeSpecificDimensioningData3 = tableItemRefDimensioningRef.CreateSizeSpecificDimensioningData();
            sizeSpecificDimensioningData3.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            tableItemRefDimensioningRef.AddSizeSpecificDimensioningData(sizeSpecificDimensioningData3);
            IConcreteDimensioningData concreteDimensioningData4 = tableItemRefDimensioningRef.CreateConcreteDimensioningData();
            concreteDimensioningData4.StartGradingPointKey = Key16.Parse("11301");
            concreteDimensioningData4.EndGradingPointKey = Key16.Parse("11302");
            concreteDimensioningData4.Factor = 1;
            concreteDimensioningData4.Offset = -4;
            tableItemRefDimensioningRef.AddConcreteDimensioningData(concreteDimensioningData4);
            IConcreteDimensioningData concreteDimensioningData5 = tableItemRefDimensioningRef.CreateConcreteDimensioningData();
            concreteDimensioningData5.StartGradingPointKey = Key16.Parse("11303");
            concreteDimensioningData5.EndGradingPointKey = Key16.Parse("11304");
            concreteDimensioningData5.Factor = 1;
            concreteDimensioningData5.Offset = 6;
            tableItemRefDimensioningRef.AddConcreteDimensioningData(concreteDimensioningData5);
            IConcreteDimensioningData concreteDimensioningData6 = tableItemRefDimensioningRef.CreateConcreteDimensioningData();
            concreteDimensioningData6.StartGradingPointKey = Key16.Parse("11305");
            concreteDimensioningData6.EndGradingPointKey = Key16.Parse("11306");
            concreteDimensioningData6.Factor = 1;
            concreteDimensioningData6.Offset = 10;
            tableItemRefDimensioningRef.AddConcreteDimensioningData(concreteDimensioningData6);
            tableRefDimensioning.AddOrSet(tableItemRefDimensioningRef);
            tableItemRefDimensioningRef = tableRefDimensioning.CreateItem();
            tableItemRefDimensioningRef.FabricPieceKey = Key16.Parse("61");
            tableItemRefDimensioningRef.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            tableItemRefDimensioningRef.Key = Key16.Parse("6261");
            tableItemRefDimensioningRef.MeasurementKey = Key16.Parse("6200");
            ISizeSpecificDimensioningData sizeSpecificDimensioningData4 = tableItemRefDimensioningRef.CreateSizeSpecificDimensioningData();
            sizeSpecificDimensioningData4.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            tableItemRefDimensioningRef.AddSizeSpecificDimensioningData(sizeSpecificDimensioningData4);
            IConcreteDimensioningData concreteDimensioningData7 = tableItemRefDimensioningRef.CreateConcreteDimensioningData();
            concreteDimensioningData7.StartGradingPointKey = Key16.Parse("11301");
            concreteDimensioningData7.EndGradingPointKey = Key16.Parse("11305");
            concreteDimensioningData7.Factor = 1;
            concreteDimensioningData7.Offset = -4;
            tableItemRefDimensioningRef.AddConcreteDimensioningData(concreteDimensioningData7);
            IConcreteDimensioningData concreteDimensioningData8 = tableItemRefDimensioningRef.CreateConcreteDimensioningData();
            concreteDimensioningData8.StartGradingPointKey = Key16.Parse("11301");
            concreteDimensioningData8.EndGradingPointKey = Key16.Parse("11307");
            concreteDimensioningData8.Factor = 1;
            concreteDimensioningData8.Offset = -4;
            tableItemRefDimensioningRef.AddConcreteDimensioningData(concreteDimensioningData8);
            IConcreteDimensioningData concreteDimensioningData9 = tableItemRefDimensioningRef.CreateConcreteDimensioningData();
            concreteDimensioningData9.StartGradingPointKey = Key16.Parse("11301");
            concreteDimensioningData9.EndGradingPointKey = Key16.Parse("11308");
            concreteDimensioningData9.Factor = 1;
            concreteDimensioningData9.Offset = -4;
            tableItemRefDimensioningRef.AddConcreteDimensioningData(concreteDimensioningData9);
            IConcreteDimensioningData concreteDimensioningData10 = tableItemRefDimensioningRef.CreateConcreteDimensioningData();
            concreteDimensioningData10.StartGradingPointKey = Key16.Parse("11301");
            concreteDimensioningData10.EndGradingPointKey = Key16.Parse("11309");
            concreteDimensioningData10.Factor = 1;
            concreteDimensioningData10.Offset = -4;
            tableItemRefDimensioningRef.AddConcreteDimensioningData(concreteDimensioningData10);
            IConcreteDimensioningData concreteDimensioningData11 = tableItemRefDimensioningRef.CreateConcreteDimensioningData();
            concreteDimensioningData11.StartGradingPointKey = Key16.Parse("11301");
            concreteDimensioningData11.EndGradingPointKey = Key16.Parse("11310");
            concreteDimensioningData11.Factor = 1;
            concreteDimensioningData11.Offset = -4;
            tableItemRefDimensioningRef.AddConcreteDimensioningData(concreteDimensioningData11);
            tableRefDimensioning.AddOrSet(tableItemRefDimensioningRef);

            // TableGradingPoint        
            ITableRefGradingPoint tableRefGradingPoint = shapeData.Grading.TableGradingPoint;
            // The grading points come in mirror pairs about the vertical axis: 2361/2362 and
            // 2363/2364 on piece 52, and 11301/11302, 11303/11304 and 11305/11306 on piece 61.
            // Each point of a pair names the other as KindMirrorGradingPointMirrored, so if one
            // key changes, its partner's row must change too.
            ITableItemRefGradingPoint tableItemRefGradingPointRef;
            tableItemRefGradingPointRef = tableRefGradingPoint.CreateItem();
            tableItemRefGradingPointRef.FabricPieceKey = Key16.Parse("52");
            // A dependency is created from the item, configured, and then attached with
            // AddDependency. Creating it alone does not attach it.
            IGradingPointDependencyRef gradingPointDependencyRefMirror = tableItemRefGradingPointRef.CreateDependency(GradingPointDependendyKind.Mirror);
            gradingPointDependencyRefMirror.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradingPointDependencyRefMirror.KindMirrorGradingPointMirrored = Key16.Parse("2362");
            tableItemRefGradingPointRef.AddDependency(gradingPointDependencyRefMirror);
            tableItemRefGradingPointRef.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            tableItemRefGradingPointRef.Key = Key16.Parse("2361");
            tableRefGradingPoint.AddOrSet(tableItemRefGradingPointRef);
            tableItemRefGradingPointRef = tableRefGradingPoint.CreateItem();
            tableItemRefGradingPointRef.FabricPieceKey = Key16.Parse("52");
            IGradingPointDependencyRef gradingPointDependencyRefMirror1 = tableItemRefGradingPointRef.CreateDependency(GradingPointDependendyKind.Mirror);
            gradingPointDependencyRefMirror1.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradingPointDependencyRefMirror1.KindMirrorGradingPointMirrored = Key16.Parse("2364");
            tableItemRefGradingPointRef.AddDependency(gradingPointDependencyRefMirror1);
            tableItemRefGradingPointRef.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            tableItemRefGradingPointRef.Key = Key16.Parse("2363");
            tableRefGradingPoint.AddOrSet(tableItemRefGradingPointRef);
            tableItemRefGradingPointRef = tableRefGradingPoint.CreateItem();
            tableItemRefGradingPointRef.FabricPieceKey = Key16.Parse("52");
            IGradingPointDependencyRef gradingPointDependencyRefMirror2 = tableItemRefGradingPointRef.CreateDependency(GradingPointDependendyKind.Mirror);
            gradingPointDependencyRefMirror2.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradingPointDependencyRefMirror2.KindMirrorGradingPointMirrored = Key16.Parse("2361");
            tableItemRefGradingPointRef.AddDependency(gradingPointDependencyRefMirror2);
            tableItemRefGradingPointRef.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            tableItemRefGradingPointRef.Key = Key16.Parse("2362");
            tableRefGradingPoint.AddOrSet(tableItemRefGradingPointRef);
            tableItemRefGradingPointRef = tableRefGradingPoint.CreateItem();
            tableItemRefGradingPointRef.FabricPieceKey = Key16.Parse("52");
            IGradingPointDependencyRef gradingPointDependencyRefMirror3 = tableItemRefGradingPointRef.CreateDependency(GradingPointDependendyKind.Mirror);
            gradingPointDependencyRefMirror3.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradingPointDependencyRefMirror3.KindMirrorGradingPointMirrored = Key16.Parse("2363");
            tableItemRefGradingPointRef.AddDependency(gradingPointDependencyRefMirror3);
            tableItemRefGradingPointRef.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            tableItemRefGradingPointRef.Key = Key16.Parse("2364");
            tableRefGradingPoint.AddOrSet(tableItemRefGradingPointRef);
            // Point 65474 on piece 61 uses OriginKind.ReferenceGradingPointInAllSizes and a
            // Position dependency on 11301. Shape mark 1 below names this point and the same
            // origin kind.
            tableItemRefGradingPointRef = tableRefGradingPoint.CreateItem();
            tableItemRefGradingPointRef.FabricPieceKey = Key16.Parse("61");
            tableItemRefGradingPointRef.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            tableItemRefGradingPointRef.OriginKind = OriginKind.ReferenceGradingPointInAllSizes;
            IGradingPointDependencyRef gradingPointDependencyRefPositionGradingPoint = tableItemRefGradingPointRef.CreateDependency(GradingPointDependendyKind.Position);
            gradingPointDependencyRefPositionGradingPoint.KindPositionGradingPoint = Key16.Parse("11301");
            tableItemRefGradingPointRef.AddDependency(gradingPointDependencyRefPositionGradingPoint);
            tableItemRefGradingPointRef.Key = Key16.Parse("65474");
            tableRefGradingPoint.AddOrSet(tableItemRefGradingPointRef);
            tableItemRefGradingPointRef = tableRefGradingPoint.CreateItem();
            tableItemRefGradingPointRef.FabricPieceKey = Key16.Parse("61");
            IGradingPointDependencyRef gradingPointDependencyRefMirror4 = tableItemRefGradingPointRef.CreateDependency(GradingPointDependendyKind.Mirror);
            gradingPointDependencyRefMirror4.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradingPointDependencyRefMirror4.KindMirrorGradingPointMirrored = Key16.Parse("11302");
            tableItemRefGradingPointRef.AddDependency(gradingPointDependencyRefMirror4);
            tableItemRefGradingPointRef.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            // 11301 has two dependencies: a mirror link to 11302 and a Position dependency on
            // 65474. Together with the row above, 11301 and 65474 each name the other.
            IGradingPointDependencyRef gradingPointDependencyRefPositionGradingPoint1 = tableItemRefGradingPointRef.CreateDependency(GradingPointDependendyKind.Position);
            gradingPointDependencyRefPositionGradingPoint1.KindPositionGradingPoint = Key16.Parse("65474");
            tableItemRefGradingPointRef.AddDependency(gradingPointDependencyRefPositionGradingPoint1);
            tableItemRefGradingPointRef.Key = Key16.Parse("11301");
            tableRefGradingPoint.AddOrSet(tableItemRefGradingPointRef);
            tableItemRefGradingPointRef = tableRefGradingPoint.CreateItem();
            tableItemRefGradingPointRef.FabricPieceKey = Key16.Parse("61");
            IGradingPointDependencyRef gradingPointDependencyRefMirror5 = tableItemRefGradingPointRef.CreateDependency(GradingPointDependendyKind.Mirror);
            gradingPointDependencyRefMirror5.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradingPointDependencyRefMirror5.KindMirrorGradingPointMirrored = Key16.Parse("11304");
            tableItemRefGradingPointRef.AddDependency(gradingPointDependencyRefMirror5);
            tableItemRefGradingPointRef.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            tableItemRefGradingPointRef.Key = Key16.Parse("11303");
            tableRefGradingPoint.AddOrSet(tableItemRefGradingPointRef);
            tableItemRefGradingPointRef = tableRefGradingPoint.CreateItem();
            tableItemRefGradingPointRef.FabricPieceKey = Key16.Parse("61");
            IGradingPointDependencyRef gradingPointDependencyRefMirror6 = tableItemRefGradingPointRef.CreateDependency(GradingPointDependendyKind.Mirror);
            gradingPointDependencyRefMirror6.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradingPointDependencyRefMirror6.KindMirrorGradingPointMirrored = Key16.Parse("11301");
            tableItemRefGradingPointRef.AddDependency(gradingPointDependencyRefMirror6);
            tableItemRefGradingPointRef.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            tableItemRefGradingPointRef.Key = Key16.Parse("11302");
            tableRefGradingPoint.AddOrSet(tableItemRefGradingPointRef);
            tableItemRefGradingPointRef = tableRefGradingPoint.CreateItem();
            tableItemRefGradingPointRef.FabricPieceKey = Key16.Parse("61");
            IGradingPointDependencyRef gradingPointDependencyRefMirror7 = tableItemRefGradingPointRef.CreateDependency(GradingPointDependendyKind.Mirror);
            gradingPointDependencyRefMirror7.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradingPointDependencyRefMirror7.KindMirrorGradingPointMirrored = Key16.Parse("11303");
            tableItemRefGradingPointRef.AddDependency(gradingPointDependencyRefMirror7);
            tableItemRefGradingPointRef.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            tableItemRefGradingPointRef.Key = Key16.Parse("11304");
            tableRefGradingPoint.AddOrSet(tableItemRefGradingPointRef);
            tableItemRefGradingPointRef = tableRefGradingPoint.CreateItem();
            tableItemRefGradingPointRef.FabricPieceKey = Key16.Parse("61");
            IGradingPointDependencyRef gradingPointDependencyRefMirror8 = tableItemRefGradingPointRef.CreateDependency(GradingPointDependendyKind.Mirror);
            gradingPointDependencyRefMirror8.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradingPointDependencyRefMirror8.KindMirrorGradingPointMirrored = Key16.Parse("11306");
            tableItemRefGradingPointRef.AddDependency(gradingPointDependencyRefMirror8);
            tableItemRefGradingPointRef.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            tableItemRefGradingPointRef.Key = Key16.Parse("11305");
            tableRefGradingPoint.AddOrSet(tableItemRefGradingPointRef);
            tableItemRefGradingPointRef = tableRefGradingPoint.CreateItem();
            tableItemRefGradingPointRef.FabricPieceKey = Key16.Parse("61");
            IGradingPointDependencyRef gradingPointDependencyRefMirror9 = tableItemRefGradingPointRef.CreateDependency(GradingPointDependendyKind.Mirror);
            gradingPointDependencyRefMirror9.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradingPointDependencyRefMirror9.KindMirrorGradingPointMirrored = Key16.Parse("11305");
            tableItemRefGradingPointRef.AddDependency(gradingPointDependencyRefMirror9);
            tableItemRefGradingPointRef.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            tableItemRefGradingPointRef.Key = Key16.Parse("11306");
            tableRefGradingPoint.AddOrSet(tableItemRefGradingPointRef);
            tableItemRefGradingPointRef = tableRefGradingPoint.CreateItem();
            tableItemRefGradingPointRef.FabricPieceKey = Key16.Parse("61");
            tableItemRefGradingPointRef.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            tableItemRefGradingPointRef.Key = Key16.Parse("11307");
            tableRefGradingPoint.AddOrSet(tableItemRefGradingPointRef);
            tableItemRefGradingPointRef = tableRefGradingPoint.CreateItem();
            tableItemRefGradingPointRef.FabricPieceKey = Key16.Parse("61");
            tableItemRefGradingPointRef.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            tableItemRefGradingPointRef.Key = Key16.Parse("11308");
            tableRefGradingPoint.AddOrSet(tableItemRefGradingPointRef);
            tableItemRefGradingPointRef = tableRefGradingPoint.CreateItem();
            tableItemRefGradingPointRef.FabricPieceKey = Key16.Parse("61");
            tableItemRefGradingPointRef.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            tableItemRefGradingPointRef.Key = Key16.Parse("11309");
            tableRefGradingPoint.AddOrSet(tableItemRefGradingPointRef);
            tableItemRefGradingPointRef = tableRefGradingPoint.CreateItem();
            tableItemRefGradingPointRef.FabricPieceKey = Key16.Parse("61");
            tableItemRefGradingPointRef.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            tableItemRefGradingPointRef.Key = Key16.Parse("11310");
            tableRefGradingPoint.AddOrSet(tableItemRefGradingPointRef);
            tableItemRefGradingPointRef = tableRefGradingPoint.CreateItem();
            tableItemRefGradingPointRef.FabricPieceKey = Key16.Parse("61");
            tableItemRefGradingPointRef.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            tableItemRefGradingPointRef.Key = Key16.Parse("11312");
            tableRefGradingPoint.AddOrSet(tableItemRefGradingPointRef);

            // TableFabricPiece        
            ITableRefFabricPiece tableRefFabricPiece = shapeData.Grading.TableFabricPiece;
            // Only fabric piece 61 is added here. Piece 52 is not added but is used below, where
            // its single shape is looked up by FabricPieceKey 52.
            ITableItemRefFabricPiece tableItemRefFabricPieceRef;
            tableItemRefFabricPieceRef = tableRefFabricPiece.CreateItem();
            tableItemRefFabricPieceRef.ShapeKind = SingleShapeKind.PieceOfBodyOrNotGeneratingPrecedingSingleShape;
            tableItemRefFabricPieceRef.PositionAtBody = SingleShapePositionAtBody.Sleeve;
            tableItemRefFabricPieceRef.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            tableItemRefFabricPieceRef.VerticalReferenceGradingPointKey = Key16.Parse("11303");
            tableItemRefFabricPieceRef.LinkingRowStitchLengthKey = Key16.Parse("4200");
            tableItemRefFabricPieceRef.LinkingRowPosition = LinkingRowPositionKind.BetaPositionStitchLengthOriginFront;
            // The protection row and fill settings take UnionKeKeyOrId values parsed from GUID
            // text, the same way the shape line bind-off elements are set below.
            tableItemRefFabricPieceRef.ProtectionRowsRef.WithCombKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("89daf70e-31a5-471b-acd0-0c801bcc22b1");
            tableItemRefFabricPieceRef.ProtectionRowsRef.WithoutCombKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("bc9b7399-2988-4d39-b70c-bdb283586409");
            tableItemRefFabricPieceRef.FillKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("2d8cf4ba-6604-4f39-aeac-216c032b581c");
            tableItemRefFabricPieceRef.Key = Key16.Parse("61");
            tableItemRefFabricPieceRef.Name = "gid:{933953e6-e20e-4230-9eb8-803adc0381a0}";
            tableRefFabricPiece.AddOrSet(tableItemRefFabricPieceRef);

            // Looks up the shape size by the GUID selected at the start. The lambda compares each
            // size's Id with that GUID, and FirstOrDefault returns null when no size matches.
            IShapeSizeData shapeSizeDataRef = shapeData.ShapeSizes.FirstOrDefault((IShapeSizeData size) => { return size.Id == Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"); });
            if (shapeSizeDataRef == null)
            {
                // A missing size is created as "M", marked as the base size, and given the
                // expected GUID, so the size-specific rows above refer to an existing size
                // afterwards.
                shapeSizeDataRef = shapeData.CreateShapeSize("M");
                shapeSizeDataRef.IsBase = true;
                shapeSizeDataRef.Id = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            }
            ISingleShapeData singleShapeDataRef;
            // Finds the first single shape of this size whose raw FabricPieceKey is 52. The next
            // line reads BaseShapeElement straight away, so a piece-52 single shape must already
            // be in the size. When none matches, FirstOrDefault gives null and the member access
            // throws.
            singleShapeDataRef = shapeSizeDataRef.SingleShapes.FirstOrDefault((ISingleShapeData siSh) => { return siSh.FabricPieceKey.Key == 52; });
            IShapeElementData shapeElementData = singleShapeDataRef.BaseShapeElement;
            // Chooses the anchor for the inserts as the first existing line key that divides
            // evenly by 200. 36400 % 200 == 0 matches, but 36300 % 200 == 100 does not. Here the
            // RightHalf lines use even hundreds and the other lines odd hundreds, so this finds
            // the first right-half key already in the element. The search runs before the new keys
            // are added. If nothing matches, default(Key16) is passed on as the anchor.
            Key16 checksSTE = shapeElementData.ShapeLineKeys.FirstOrDefault((Key16 k) => { return k.Key % 200 == 0; });
            // Both inserts use the same anchor found above and both pass false as the third
            // argument. The two odd-hundred keys 36300 and 36100 are placed relative to that
            // existing key rather than appended.
            shapeElementData.InsertShapeLineKey(new Key16((ushort)36300), checksSTE, false);
            shapeElementData.InsertShapeLineKey(new Key16((ushort)36100), checksSTE, false);
            // The even-hundred keys 36400 and 36200 are appended instead. They are the RightHalf
            // rows in the table below.
            shapeElementData.AddShapeLineKey(new Key16((ushort)36400));
            shapeElementData.AddShapeLineKey(new Key16((ushort)36200));
            ITableRefShapeLine tableRefShapeLine = singleShapeDataRef.TableShapeLine;
            ITableItemRefShapeLine tableItemRefShapeLineRef;
            // Four shape line rows follow, one for each key just added to the element. Each row's
            // Key must equal one of those keys, and its GradingPointKey names one of the piece-52
            // mirror points.
            tableItemRefShapeLineRef = tableRefShapeLine.CreateItem();
            tableItemRefShapeLineRef.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
            tableItemRefShapeLineRef.LineSteppingXInStitches = 0;
            tableItemRefShapeLineRef.LineSteppingYInStitches = 0;
            tableItemRefShapeLineRef.SteppingFactor = 0;
            // Both sizes are given in stitches and in cm. X is -10 stitches to -2.5 cm, which is 4
            // per cm, and Y is -10 stitches to -2 cm, which is 5 per cm. The negative signs match
            // the Narrowing function set below.
            tableItemRefShapeLineRef.LineSizeXInStitches = -10;
            tableItemRefShapeLineRef.LineSizeYInStitches = -10;
            tableItemRefShapeLineRef.LineSizeXInCm = -2.5;
            tableItemRefShapeLineRef.LineSizeYInCm = -2;
            tableItemRefShapeLineRef.SteppingFactorHandKnitting = 0;
            tableItemRefShapeLineRef.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
            tableItemRefShapeLineRef.IsDynamicLineFunction = true;
            // 2363 and 2364, used by the partner row 36400, form a mirror pair, so the two
            // narrowing lines run on mirrored points.
            tableItemRefShapeLineRef.GradingPointKey = Key16.Parse("2363");
            tableItemRefShapeLineRef.CurveParameterForMainLine.StepWidthNarrowing = 2;
            tableItemRefShapeLineRef.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
            tableItemRefShapeLineRef.CurveParameterForMainLine.MinStepHeightAtEnd = 2;
            tableItemRefShapeLineRef.Key = Key16.Parse("36300");
            tableItemRefShapeLineRef.ItemColor = new DataColor?(new DataColor("#ff80c0c0"));
            tableRefShapeLine.AddOrSet(tableItemRefShapeLineRef);
            // Same as 36300 except for LineLocation.RightHalf, grading point 2364, key 36400 and
            // colour.
            tableItemRefShapeLineRef = tableRefShapeLine.CreateItem();
            tableItemRefShapeLineRef.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
            tableItemRefShapeLineRef.LineLocationForMainLine = LineLocation.RightHalf;
            tableItemRefShapeLineRef.LineSteppingXInStitches = 0;
            tableItemRefShapeLineRef.LineSteppingYInStitches = 0;
            tableItemRefShapeLineRef.SteppingFactor = 0;
            tableItemRefShapeLineRef.LineSizeXInStitches = -10;
            tableItemRefShapeLineRef.LineSizeYInStitches = -10;
            tableItemRefShapeLineRef.LineSizeXInCm = -2.5;
            tableItemRefShapeLineRef.LineSizeYInCm = -2;
            tableItemRefShapeLineRef.SteppingFactorHandKnitting = 0;
            tableItemRefShapeLineRef.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
            tableItemRefShapeLineRef.IsDynamicLineFunction = true;
            tableItemRefShapeLineRef.GradingPointKey = Key16.Parse("2364");
            tableItemRefShapeLineRef.CurveParameterForMainLine.StepWidthNarrowing = 2;
            tableItemRefShapeLineRef.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
            tableItemRefShapeLineRef.CurveParameterForMainLine.MinStepHeightAtEnd = 2;
            tableItemRefShapeLineRef.Key = Key16.Parse("36400");
            tableItemRefShapeLineRef.ItemColor = new DataColor?(new DataColor("#ffff40c0"));
            tableRefShapeLine.AddOrSet(tableItemRefShapeLineRef);
            tableItemRefShapeLineRef = tableRefShapeLine.CreateItem();
            // The second pair of piece-52 lines is BindOff with an AngularInsideForm curve. They
            // step 38 stitches in Y, and their size of 5 stitches against 2 cm in X is 2.5
            // stitches per cm.
            tableItemRefShapeLineRef.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            tableItemRefShapeLineRef.LineSteppingXInStitches = 0;
            tableItemRefShapeLineRef.LineSteppingYInStitches = 38;
            tableItemRefShapeLineRef.LineSizeXInStitches = 5;
            tableItemRefShapeLineRef.LineSizeYInStitches = 0;
            tableItemRefShapeLineRef.LineSizeXInCm = 2;
            tableItemRefShapeLineRef.LineSizeYInCm = 0;
            tableItemRefShapeLineRef.SteppingFactorHandKnitting = 0;
            tableItemRefShapeLineRef.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
            tableItemRefShapeLineRef.IsDynamicLineFunction = true;
            // The bind-off element is the same on 36100 and 36200, given as a nullable
            // UnionKeKeyOrId.
            tableItemRefShapeLineRef.BindOffKnittingElement = new UnionKeKeyOrId?(UnionKeKeyOrId.Parse("ae9bad31-0736-454a-b00b-976460f0585b"));
            tableItemRefShapeLineRef.GradingPointKey = Key16.Parse("2361");
            tableItemRefShapeLineRef.Key = Key16.Parse("36100");
            tableItemRefShapeLineRef.ItemColor = new DataColor?(new DataColor("#ffc04000"));
            tableRefShapeLine.AddOrSet(tableItemRefShapeLineRef);
            tableItemRefShapeLineRef = tableRefShapeLine.CreateItem();
            tableItemRefShapeLineRef.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            tableItemRefShapeLineRef.LineLocationForMainLine = LineLocation.RightHalf;
            tableItemRefShapeLineRef.LineSteppingXInStitches = 0;
            tableItemRefShapeLineRef.LineSteppingYInStitches = 38;
            tableItemRefShapeLineRef.LineSizeXInStitches = 5;
            tableItemRefShapeLineRef.LineSizeYInStitches = 0;
            tableItemRefShapeLineRef.LineSizeXInCm = 2;
            tableItemRefShapeLineRef.LineSizeYInCm = 0;
            tableItemRefShapeLineRef.SteppingFactorHandKnitting = 0;
            tableItemRefShapeLineRef.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
            tableItemRefShapeLineRef.IsDynamicLineFunction = true;
            tableItemRefShapeLineRef.BindOffKnittingElement = new UnionKeKeyOrId?(UnionKeKeyOrId.Parse("ae9bad31-0736-454a-b00b-976460f0585b"));
            tableItemRefShapeLineRef.GradingPointKey = Key16.Parse("2362");
            tableItemRefShapeLineRef.Key = Key16.Parse("36200");
            tableItemRefShapeLineRef.ItemColor = new DataColor?(new DataColor("#ff8c632b"));
            tableRefShapeLine.AddOrSet(tableItemRefShapeLineRef);

            ISingleShapeData singleShapeDataRef1;
            // The new single shape is created for the size found or created above.
            // CreateBaseShapeElement is called before BaseShapeElement is read below, and the
            // fabric piece key 61 set next links this shape to the piece-61 grading points and
            // fabric piece row.
            singleShapeDataRef1 = shapeData.CreateNewSingleShape(shapeSizeDataRef);
            singleShapeDataRef1.CreateBaseShapeElement();
            // Fixed dimension values for the new shape. Nothing else in the method is computed
            // from them.
            singleShapeDataRef1.SetDimension(150, 190);
            singleShapeDataRef1.ShapeInputType = ShapeInputType.Grading;
            // The shape input type is Grading, and the shape is tied to fabric piece 61, whose row
            // is in the fabric piece table filled above.
            singleShapeDataRef1.FabricPieceKey = Key16.Parse("61");
            IShapeElementData shapeElementData1 = singleShapeDataRef1.BaseShapeElement;
            shapeElementData1.GeometryMirrorType = MirrorKind.NoMirror;
            // Eleven keys are appended, first the odd hundreds 30100 to 30900 and then the even
            // hundreds 30200 to 31200. LineLocation.RightHalf is set on exactly the even-hundred
            // rows below, so the element lists left lines before right ones. Each key has one
            // table row below.
            shapeElementData1.AddShapeLineKey(new Key16((ushort)30100));
            shapeElementData1.AddShapeLineKey(new Key16((ushort)30300));
            shapeElementData1.AddShapeLineKey(new Key16((ushort)30500));
            shapeElementData1.AddShapeLineKey(new Key16((ushort)30700));
            shapeElementData1.AddShapeLineKey(new Key16((ushort)30900));
            shapeElementData1.AddShapeLineKey(new Key16((ushort)30200));
            shapeElementData1.AddShapeLineKey(new Key16((ushort)30400));
            shapeElementData1.AddShapeLineKey(new Key16((ushort)30600));
            shapeElementData1.AddShapeLineKey(new Key16((ushort)30800));
            shapeElementData1.AddShapeLineKey(new Key16((ushort)31000));
            shapeElementData1.AddShapeLineKey(new Key16((ushort)31200));
            ITableRefShapeLine tableRefShapeLine1 = singleShapeDataRef1.TableShapeLine;
            ITableItemRefShapeLine tableItemRefShapeLineRef1;
            // Eleven piece-61 shape line rows follow, built the same way as the piece-52 ones. In
            // addition, every row sets fade-out and stitch-length border fields explicitly.
            tableItemRefShapeLineRef1 = tableRefShapeLine1.CreateItem();
            tableItemRefShapeLineRef1.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            // Stepping and size in X are both 72 stitches, set against 24 cm, which is 3 stitches
            // per cm. The other piece-61 rows keep the same ratio: 6 to 2, 3 to 1 and -30 to -10.
            tableItemRefShapeLineRef1.LineSteppingXInStitches = 72;
            tableItemRefShapeLineRef1.LineSteppingYInStitches = 0;
            tableItemRefShapeLineRef1.LineSizeXInStitches = 72;
            tableItemRefShapeLineRef1.LineSizeYInStitches = 0;
            tableItemRefShapeLineRef1.LineSizeXInCm = 24;
            tableItemRefShapeLineRef1.LineSizeYInCm = 0;
            tableItemRefShapeLineRef1.SteppingFactorHandKnitting = 0;
            tableItemRefShapeLineRef1.IsDynamicLineFunction = true;
            tableItemRefShapeLineRef1.GradingPointKey = Key16.Parse("11301");
            tableItemRefShapeLineRef1.Key = Key16.Parse("30100");
            // Each piece-61 row sets the fade-out width and both border widths to 0, the filling
            // element to a parsed GUID, and both border keys to Key16.Empty. The piece-52 rows
            // leave these at whatever CreateItem gives.
            tableItemRefShapeLineRef1.FadeOut.Width = new ushort?(0);
            tableItemRefShapeLineRef1.FadeOut.FillingKnittingElementKeyOrId = new UnionKeKeyOrId?(UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000"));
            tableItemRefShapeLineRef1.StitchLengthBorderWidthFront = new ushort?(0);
            tableItemRefShapeLineRef1.StitchLengthBorderWidthRear = new ushort?(0);
            tableItemRefShapeLineRef1.StitchLengthBorderKeyFront = new Key16?(Key16.Empty);
            tableItemRefShapeLineRef1.StitchLengthBorderKeyRear = new Key16?(Key16.Empty);
            tableRefShapeLine1.AddOrSet(tableItemRefShapeLineRef1);
            tableItemRefShapeLineRef1 = tableRefShapeLine1.CreateItem();
            tableItemRefShapeLineRef1.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            tableItemRefShapeLineRef1.LineSteppingXInStitches = 0;
            tableItemRefShapeLineRef1.LineSteppingYInStitches = 6;
            tableItemRefShapeLineRef1.LineSizeXInStitches = 0;
            tableItemRefShapeLineRef1.LineSizeYInStitches = 6;
            tableItemRefShapeLineRef1.LineSizeXInCm = 0;
            tableItemRefShapeLineRef1.LineSizeYInCm = 2;
            tableItemRefShapeLineRef1.SteppingFactorHandKnitting = 0;
            tableItemRefShapeLineRef1.IsDynamicLineFunction = true;
            tableItemRefShapeLineRef1.GradingPointKey = Key16.Parse("11303");
            // IsStartForMainLine is set only on 30300 and its right-hand partner 30400.
            tableItemRefShapeLineRef1.IsStartForMainLine = true;
            tableItemRefShapeLineRef1.Key = Key16.Parse("30300");
            tableItemRefShapeLineRef1.FadeOut.Width = new ushort?(0);
            tableItemRefShapeLineRef1.FadeOut.FillingKnittingElementKeyOrId = new UnionKeKeyOrId?(UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000"));
            tableItemRefShapeLineRef1.StitchLengthBorderWidthFront = new ushort?(0);
            tableItemRefShapeLineRef1.StitchLengthBorderWidthRear = new ushort?(0);
            tableItemRefShapeLineRef1.StitchLengthBorderKeyFront = new Key16?(Key16.Empty);
            tableItemRefShapeLineRef1.StitchLengthBorderKeyRear = new Key16?(Key16.Empty);
            tableRefShapeLine1.AddOrSet(tableItemRefShapeLineRef1);
            tableItemRefShapeLineRef1 = tableRefShapeLine1.CreateItem();
            tableItemRefShapeLineRef1.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            // The right-hand partner of 30100: same sizes, RightHalf location, grading point 11302
            // (the mirror of 11301) and a colour.
            tableItemRefShapeLineRef1.LineLocationForMainLine = LineLocation.RightHalf;
            tableItemRefShapeLineRef1.LineSteppingXInStitches = 72;
            tableItemRefShapeLineRef1.LineSteppingYInStitches = 0;
            tableItemRefShapeLineRef1.LineSizeXInStitches = 72;
            tableItemRefShapeLineRef1.LineSizeYInStitches = 0;
            tableItemRefShapeLineRef1.LineSizeXInCm = 24;
            tableItemRefShapeLineRef1.LineSizeYInCm = 0;
            tableItemRefShapeLineRef1.SteppingFactorHandKnitting = 0;
            tableItemRefShapeLineRef1.IsDynamicLineFunction = true;
            tableItemRefShapeLineRef1.GradingPointKey = Key16.Parse("11302");
            tableItemRefShapeLineRef1.Key = Key16.Parse("30200");
            tableItemRefShapeLineRef1.ItemColor = new DataColor?(new DataColor("#ffffffa4"));
            tableItemRefShapeLineRef1.FadeOut.Width = new ushort?(0);
            tableItemRefShapeLineRef1.FadeOut.FillingKnittingElementKeyOrId = new UnionKeKeyOrId?(UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000"));
            tableItemRefShapeLineRef1.StitchLengthBorderWidthFront = new ushort?(0);
            tableItemRefShapeLineRef1.StitchLengthBorderWidthRear = new ushort?(0);
            tableItemRefShapeLineRef1.StitchLengthBorderKeyFront = new Key16?(Key16.Empty);
            tableItemRefShapeLineRef1.StitchLengthBorderKeyRear = new Key16?(Key16.Empty);
            tableRefShapeLine1.AddOrSet(tableItemRefShapeLineRef1);
            tableItemRefShapeLineRef1 = tableRefShapeLine1.CreateItem();
            tableItemRefShapeLineRef1.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            tableItemRefShapeLineRef1.LineLocationForMainLine = LineLocation.RightHalf;
            tableItemRefShapeLineRef1.LineSteppingXInStitches = 0;
            tableItemRefShapeLineRef1.LineSteppingYInStitches = 6;
            tableItemRefShapeLineRef1.LineSizeXInStitches = 0;
            tableItemRefShapeLineRef1.LineSizeYInStitches = 6;
            tableItemRefShapeLineRef1.LineSizeXInCm = 0;
            tableItemRefShapeLineRef1.LineSizeYInCm = 2;
            tableItemRefShapeLineRef1.SteppingFactorHandKnitting = 0;
            tableItemRefShapeLineRef1.IsDynamicLineFunction = true;
            tableItemRefShapeLineRef1.GradingPointKey = Key16.Parse("11304");
            tableItemRefShapeLineRef1.IsStartForMainLine = true;
            tableItemRefShapeLineRef1.Key = Key16.Parse("30400");
            tableItemRefShapeLineRef1.ItemColor = new DataColor?(new DataColor("#ffffffa4"));
            tableItemRefShapeLineRef1.FadeOut.Width = new ushort?(0);
            tableItemRefShapeLineRef1.FadeOut.FillingKnittingElementKeyOrId = new UnionKeKeyOrId?(UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000"));
            tableItemRefShapeLineRef1.StitchLengthBorderWidthFront = new ushort?(0);
            tableItemRefShapeLineRef1.StitchLengthBorderWidthRear = new ushort?(0);
            tableItemRefShapeLineRef1.StitchLengthBorderKeyFront = new Key16?(Key16.Empty);
            tableItemRefShapeLineRef1.StitchLengthBorderKeyRear = new Key16?(Key16.Empty);
            tableRefShapeLine1.AddOrSet(tableItemRefShapeLineRef1);
            tableItemRefShapeLineRef1 = tableRefShapeLine1.CreateItem();
            // 30500 and 30600 are the smallest piece-61 lines: 3 stitches or 1 cm in Y, on mirror
            // points 11305 and 11306.
            tableItemRefShapeLineRef1.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            tableItemRefShapeLineRef1.LineSteppingXInStitches = 0;
            tableItemRefShapeLineRef1.LineSteppingYInStitches = 3;
            tableItemRefShapeLineRef1.LineSizeXInStitches = 0;
            tableItemRefShapeLineRef1.LineSizeYInStitches = 3;
            tableItemRefShapeLineRef1.LineSizeXInCm = 0;
            tableItemRefShapeLineRef1.LineSizeYInCm = 1;
            tableItemRefShapeLineRef1.SteppingFactorHandKnitting = 0;
            tableItemRefShapeLineRef1.IsDynamicLineFunction = true;
            tableItemRefShapeLineRef1.GradingPointKey = Key16.Parse("11305");
            tableItemRefShapeLineRef1.Key = Key16.Parse("30500");
            tableItemRefShapeLineRef1.ItemColor = new DataColor?(new DataColor("#ff4040e0"));
            tableItemRefShapeLineRef1.FadeOut.Width = new ushort?(0);
            tableItemRefShapeLineRef1.FadeOut.FillingKnittingElementKeyOrId = new UnionKeKeyOrId?(UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000"));
            tableItemRefShapeLineRef1.StitchLengthBorderWidthFront = new ushort?(0);
            tableItemRefShapeLineRef1.StitchLengthBorderWidthRear = new ushort?(0);
            tableItemRefShapeLineRef1.StitchLengthBorderKeyFront = new Key16?(Key16.Empty);
            tableItemRefShapeLineRef1.StitchLengthBorderKeyRear = new Key16?(Key16.Empty);
            tableRefShapeLine1.AddOrSet(tableItemRefShapeLineRef1);
            tableItemRefShapeLineRef1 = tableRefShapeLine1.CreateItem();
            tableItemRefShapeLineRef1.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            tableItemRefShapeLineRef1.LineLocationForMainLine = LineLocation.RightHalf;
            tableItemRefShapeLineRef1.LineSteppingXInStitches = 0;
            tableItemRefShapeLineRef1.LineSteppingYInStitches = 3;
            tableItemRefShapeLineRef1.LineSizeXInStitches = 0;
            tableItemRefShapeLineRef1.LineSizeYInStitches = 3;
            tableItemRefShapeLineRef1.LineSizeXInCm = 0;
            tableItemRefShapeLineRef1.LineSizeYInCm = 1;
            tableItemRefShapeLineRef1.SteppingFactorHandKnitting = 0;
            tableItemRefShapeLineRef1.IsDynamicLineFunction = true;
            tableItemRefShapeLineRef1.GradingPointKey = Key16.Parse("11306");
            tableItemRefShapeLineRef1.Key = Key16.Parse("30600");
            tableItemRefShapeLineRef1.ItemColor = new DataColor?(new DataColor("#ff408080"));
            tableItemRefShapeLineRef1.FadeOut.Width = new ushort?(0);
            tableItemRefShapeLineRef1.FadeOut.FillingKnittingElementKeyOrId = new UnionKeKeyOrId?(UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000"));
            tableItemRefShapeLineRef1.StitchLengthBorderWidthFront = new ushort?(0);
            tableItemRefShapeLineRef1.StitchLengthBorderWidthRear = new ushort?(0);
            tableItemRefShapeLineRef1.StitchLengthBorderKeyFront = new Key16?(Key16.Empty);
            tableItemRefShapeLineRef1.StitchLengthBorderKeyRear = new Key16?(Key16.Empty);
            tableRefShapeLine1.AddOrSet(tableItemRefShapeLineRef1);
            // The last five lines step -48 stitches in X, with a size of -30 stitches or -10 cm.
            // They use ShapeLineFunctionType.WithoutFunction and, unlike the rows above, do not
            // set IsDynamicLineFunction.
            tableItemRefShapeLineRef1 = tableRefShapeLine1.CreateItem();
            tableItemRefShapeLineRef1.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            tableItemRefShapeLineRef1.LineSteppingXInStitches = -48;
            tableItemRefShapeLineRef1.LineSteppingYInStitches = 0;
            tableItemRefShapeLineRef1.LineSizeXInStitches = -30;
            tableItemRefShapeLineRef1.LineSizeYInStitches = 0;
            tableItemRefShapeLineRef1.LineSizeXInCm = -10;
            tableItemRefShapeLineRef1.LineSizeYInCm = 0;
            tableItemRefShapeLineRef1.SteppingFactorHandKnitting = 0;
            tableItemRefShapeLineRef1.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
            tableItemRefShapeLineRef1.GradingPointKey = Key16.Parse("11307");
            tableItemRefShapeLineRef1.AddShapeMarkKey(new Key16((ushort)10001));
            tableItemRefShapeLineRef1.Key = Key16.Parse("30700");
            tableItemRefShapeLineRef1.ItemColor = new DataColor?(new DataColor("#ffc04000"));
            tableItemRefShapeLineRef1.FadeOut.Width = new ushort?(0);
            tableItemRefShapeLineRef1.FadeOut.FillingKnittingElementKeyOrId = new UnionKeKeyOrId?(UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000"));
            tableItemRefShapeLineRef1.StitchLengthBorderWidthFront = new ushort?(0);
            tableItemRefShapeLineRef1.StitchLengthBorderWidthRear = new ushort?(0);
            tableItemRefShapeLineRef1.StitchLengthBorderKeyFront = new Key16?(Key16.Empty);
            tableItemRefShapeLineRef1.StitchLengthBorderKeyRear = new Key16?(Key16.Empty);
            tableRefShapeLine1.AddOrSet(tableItemRefShapeLineRef1);
            tableItemRefShapeLineRef1 = tableRefShapeLine1.CreateItem();
            tableItemRefShapeLineRef1.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            tableItemRefShapeLineRef1.LineLocationForMainLine = LineLocation.RightHalf;
            tableItemRefShapeLineRef1.LineSteppingXInStitches = -48;
            tableItemRefShapeLineRef1.LineSteppingYInStitches = 0;
            tableItemRefShapeLineRef1.LineSizeXInStitches = -30;
            tableItemRefShapeLineRef1.LineSizeYInStitches = 0;
            tableItemRefShapeLineRef1.LineSizeXInCm = -10;
            tableItemRefShapeLineRef1.LineSizeYInCm = 0;
            tableItemRefShapeLineRef1.SteppingFactorHandKnitting = 0;
            tableItemRefShapeLineRef1.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
            tableItemRefShapeLineRef1.GradingPointKey = Key16.Parse("11308");
            tableItemRefShapeLineRef1.Key = Key16.Parse("30800");
            tableItemRefShapeLineRef1.ItemColor = new DataColor?(new DataColor("#ff8c632b"));
            tableItemRefShapeLineRef1.FadeOut.Width = new ushort?(0);
            tableItemRefShapeLineRef1.FadeOut.FillingKnittingElementKeyOrId = new UnionKeKeyOrId?(UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000"));
            tableItemRefShapeLineRef1.StitchLengthBorderWidthFront = new ushort?(0);
            tableItemRefShapeLineRef1.StitchLengthBorderWidthRear = new ushort?(0);
            tableItemRefShapeLineRef1.StitchLengthBorderKeyFront = new Key16?(Key16.Empty);
            tableItemRefShapeLineRef1.StitchLengthBorderKeyRear = new Key16?(Key16.Empty);
            tableRefShapeLine1.AddOrSet(tableItemRefShapeLineRef1);
            tableItemRefShapeLineRef1 = tableRefShapeLine1.CreateItem();
            tableItemRefShapeLineRef1.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            tableItemRefShapeLineRef1.LineSteppingXInStitches = -48;
            tableItemRefShapeLineRef1.LineSteppingYInStitches = 0;
            tableItemRefShapeLineRef1.LineSizeXInStitches = -30;
            tableItemRefShapeLineRef1.LineSizeYInStitches = 0;
            tableItemRefShapeLineRef1.LineSizeXInCm = -10;
            tableItemRefShapeLineRef1.LineSizeYInCm = 0;
            tableItemRefShapeLineRef1.SteppingFactorHandKnitting = 0;
            tableItemRefShapeLineRef1.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
            tableItemRefShapeLineRef1.GradingPointKey = Key16.Parse("11309");
            tableItemRefShapeLineRef1.AddShapeMarkKey(new Key16((ushort)10002));
            tableItemRefShapeLineRef1.Key = Key16.Parse("30900");
            tableItemRefShapeLineRef1.ItemColor = new DataColor?(new DataColor("#ffc04000"));
            tableItemRefShapeLineRef1.FadeOut.Width = new ushort?(0);
            tableItemRefShapeLineRef1.FadeOut.FillingKnittingElementKeyOrId = new UnionKeKeyOrId?(UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000"));
            tableItemRefShapeLineRef1.StitchLengthBorderWidthFront = new ushort?(0);
            tableItemRefShapeLineRef1.StitchLengthBorderWidthRear = new ushort?(0);
            tableItemRefShapeLineRef1.StitchLengthBorderKeyFront = new Key16?(Key16.Empty);
            tableItemRefShapeLineRef1.StitchLengthBorderKeyRear = new Key16?(Key16.Empty);
            tableRefShapeLine1.AddOrSet(tableItemRefShapeLineRef1);
            tableItemRefShapeLineRef1 = tableRefShapeLine1.CreateItem();
            tableItemRefShapeLineRef1.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            tableItemRefShapeLineRef1.LineLocationForMainLine = LineLocation.RightHalf;
            tableItemRefShapeLineRef1.LineSteppingXInStitches = -48;
            tableItemRefShapeLineRef1.LineSteppingYInStitches = 0;
            tableItemRefShapeLineRef1.LineSizeXInStitches = -30;
            tableItemRefShapeLineRef1.LineSizeYInStitches = 0;
            tableItemRefShapeLineRef1.LineSizeXInCm = -10;
            tableItemRefShapeLineRef1.LineSizeYInCm = 0;
            tableItemRefShapeLineRef1.SteppingFactorHandKnitting = 0;
            tableItemRefShapeLineRef1.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
            tableItemRefShapeLineRef1.GradingPointKey = Key16.Parse("11310");
            tableItemRefShapeLineRef1.AddShapeMarkKey(new Key16((ushort)10003));
            tableItemRefShapeLineRef1.Key = Key16.Parse("31000");
            tableItemRefShapeLineRef1.ItemColor = new DataColor?(new DataColor("#ff8c632b"));
            tableItemRefShapeLineRef1.FadeOut.Width = new ushort?(0);
            tableItemRefShapeLineRef1.FadeOut.FillingKnittingElementKeyOrId = new UnionKeKeyOrId?(UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000"));
            tableItemRefShapeLineRef1.StitchLengthBorderWidthFront = new ushort?(0);
            tableItemRefShapeLineRef1.StitchLengthBorderWidthRear = new ushort?(0);
            tableItemRefShapeLineRef1.StitchLengthBorderKeyFront = new Key16?(Key16.Empty);
            tableItemRefShapeLineRef1.StitchLengthBorderKeyRear = new Key16?(Key16.Empty);
            tableRefShapeLine1.AddOrSet(tableItemRefShapeLineRef1);
            tableItemRefShapeLineRef1 = tableRefShapeLine1.CreateItem();
            tableItemRefShapeLineRef1.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            tableItemRefShapeLineRef1.LineLocationForMainLine = LineLocation.RightHalf;
            tableItemRefShapeLineRef1.LineSteppingXInStitches = -48;
            tableItemRefShapeLineRef1.LineSteppingYInStitches = 0;
            tableItemRefShapeLineRef1.LineSizeXInStitches = -30;
            tableItemRefShapeLineRef1.LineSizeYInStitches = 0;
            tableItemRefShapeLineRef1.LineSizeXInCm = -10;
            tableItemRefShapeLineRef1.LineSizeYInCm = 0;
            tableItemRefShapeLineRef1.SteppingFactorHandKnitting = 0;
            tableItemRefShapeLineRef1.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
            tableItemRefShapeLineRef1.GradingPointKey = Key16.Parse("11312");
            tableItemRefShapeLineRef1.AddShapeMarkKey(new Key16((ushort)10004));
            tableItemRefShapeLineRef1.Key = Key16.Parse("31200");
            tableItemRefShapeLineRef1.ItemColor = new DataColor?(new DataColor("#ff8c632b"));
            tableItemRefShapeLineRef1.FadeOut.Width = new ushort?(0);
            tableItemRefShapeLineRef1.FadeOut.FillingKnittingElementKeyOrId = new UnionKeKeyOrId?(UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000"));
            tableItemRefShapeLineRef1.StitchLengthBorderWidthFront = new ushort?(0);
            tableItemRefShapeLineRef1.StitchLengthBorderWidthRear = new ushort?(0);
            tableItemRefShapeLineRef1.StitchLengthBorderKeyFront = new Key16?(Key16.Empty);
            tableItemRefShapeLineRef1.StitchLengthBorderKeyRear = new Key16?(Key16.Empty);
            tableRefShapeLine1.AddOrSet(tableItemRefShapeLineRef1);

            // Five marks follow. Mark 1 is placed by grading point, and marks 10001 to 10004 are
            // line-dependent and reached through the AddShapeMarkKey calls on the shape lines
            // above. Each mark key must match its line's key entry, or the line lists a mark that
            // has no row.
            ITableRefShapeMark tableRefShapeMark = singleShapeDataRef1.TableShapeMark;
            ITableItemRefShapeMark tableItemRefShapeMarkRef;
            tableItemRefShapeMarkRef = tableRefShapeMark.CreateItem();
            // Mark 1 names reference point 65474 and uses the same OriginKind as that point's row.
            // No shape line lists key 1.
            tableItemRefShapeMarkRef.GradingPointKey = Key16.Parse("65474");
            tableItemRefShapeMarkRef.MarkContentKind = MarkContentKind.KnittingElement;
            tableItemRefShapeMarkRef.OriginPointAllSizes = OriginKind.ReferenceGradingPointInAllSizes;
            tableItemRefShapeMarkRef.Key = Key16.Parse("1");
            tableRefShapeMark.AddOrSet(tableItemRefShapeMarkRef);
            tableItemRefShapeMarkRef = tableRefShapeMark.CreateItem();
            // The line-dependent marks all give grading point 0, a knitting element, an offset of
            // 0.3 units or 1 stitch in X, and LeftTop alignment. 10001 and 10002 use the end
            // position of their line.
            tableItemRefShapeMarkRef.ShapeMarkKind = ShapeMarkKind.LineDependend;
            tableItemRefShapeMarkRef.PositionAtShapeLine = ShapeMarkLinePos.AtEndPosition;
            tableItemRefShapeMarkRef.KnittingElement = UnionKeKeyOrId.Parse("7818be39-6538-4128-8113-5dd8aca12807");
            tableItemRefShapeMarkRef.OffsetInUnitAtShapeLine = new Position<double>(0.3, 0);
            tableItemRefShapeMarkRef.GradingPointKey = Key16.Parse("0");
            tableItemRefShapeMarkRef.OffsetInStitchesAtShapeLine = new Position<int>(1, 0);
            tableItemRefShapeMarkRef.Key = Key16.Parse("10001");
            tableItemRefShapeMarkRef.Alignment = ShapeSideAnchor.LeftTop;
            tableRefShapeMark.AddOrSet(tableItemRefShapeMarkRef);
            tableItemRefShapeMarkRef = tableRefShapeMark.CreateItem();
            tableItemRefShapeMarkRef.ShapeMarkKind = ShapeMarkKind.LineDependend;
            tableItemRefShapeMarkRef.PositionAtShapeLine = ShapeMarkLinePos.AtEndPosition;
            tableItemRefShapeMarkRef.KnittingElement = UnionKeKeyOrId.Parse("7818be39-6538-4128-8113-5dd8aca12807");
            tableItemRefShapeMarkRef.OffsetInUnitAtShapeLine = new Position<double>(0.3, 0);
            tableItemRefShapeMarkRef.GradingPointKey = Key16.Parse("0");
            tableItemRefShapeMarkRef.OffsetInStitchesAtShapeLine = new Position<int>(1, 0);
            tableItemRefShapeMarkRef.Key = Key16.Parse("10002");
            tableItemRefShapeMarkRef.Alignment = ShapeSideAnchor.LeftTop;
            tableRefShapeMark.AddOrSet(tableItemRefShapeMarkRef);
            tableItemRefShapeMarkRef = tableRefShapeMark.CreateItem();
            tableItemRefShapeMarkRef.ShapeMarkKind = ShapeMarkKind.LineDependend;
            // 10003 and 10004 use the start position instead. Otherwise they match 10001 and
            // 10002.
            tableItemRefShapeMarkRef.PositionAtShapeLine = ShapeMarkLinePos.AtStartPosition;
            tableItemRefShapeMarkRef.KnittingElement = UnionKeKeyOrId.Parse("7818be39-6538-4128-8113-5dd8aca12807");
            tableItemRefShapeMarkRef.OffsetInUnitAtShapeLine = new Position<double>(0.3, 0);
            tableItemRefShapeMarkRef.GradingPointKey = Key16.Parse("0");
            tableItemRefShapeMarkRef.OffsetInStitchesAtShapeLine = new Position<int>(1, 0);
            tableItemRefShapeMarkRef.Key = Key16.Parse("10003");
            tableItemRefShapeMarkRef.Alignment = ShapeSideAnchor.LeftTop;
            tableRefShapeMark.AddOrSet(tableItemRefShapeMarkRef);
            tableItemRefShapeMarkRef = tableRefShapeMark.CreateItem();
            tableItemRefShapeMarkRef.ShapeMarkKind = ShapeMarkKind.LineDependend;
            tableItemRefShapeMarkRef.PositionAtShapeLine = ShapeMarkLinePos.AtStartPosition;
            tableItemRefShapeMarkRef.KnittingElement = UnionKeKeyOrId.Parse("7818be39-6538-4128-8113-5dd8aca12807");
            tableItemRefShapeMarkRef.OffsetInUnitAtShapeLine = new Position<double>(0.3, 0);
            tableItemRefShapeMarkRef.GradingPointKey = Key16.Parse("0");
            tableItemRefShapeMarkRef.OffsetInStitchesAtShapeLine = new Position<int>(1, 0);
            tableItemRefShapeMarkRef.Key = Key16.Parse("10004");
            tableItemRefShapeMarkRef.Alignment = ShapeSideAnchor.LeftTop;
            tableRefShapeMark.AddOrSet(tableItemRefShapeMarkRef);
        }

        /// <summary>
        /// The constructor takes no arguments and sets nothing; all work happens in
        /// SetTemplateData.
        /// </summary>
        public GksTemplateSetter75()
        {
        }
    }
}
