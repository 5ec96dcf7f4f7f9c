/*
 * Fills a newly created, empty shape collection with all the data for one template in a single
 * SetTemplateData call. Grading data is written first: one measurement, four formulas, thirteen
 * dimensionings, thirty-three grading points for fabric pieces 51, 52, 65 and 67, and fabric-piece
 * rows for 65 and 67. Each table row is made with the table's CreateItem, filled in, given any
 * size-specific rows, and stored with AddOrSet. After that, the four formula keys are appended to
 * the MeasurementSequence metadata list, and the base size is found or created under the same size
 * Guid that every size-specific row uses. Shape lines are then added to the existing single shapes
 * for pieces 51 and 52, and two new single shapes are built for pieces 65 and 67. Rows refer to
 * each other only by Key16 numbers, so a key changed in one table has to be changed everywhere it
 * is cited.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData;
using Key16 = Phx.Components.Data.Key16;
using DataColor = Phx.Components.Data.DataColor;
using System.Runtime.InteropServices;

namespace Phx.Components.Data.Templates
{
    /// <summary>
    /// Класс, реализующий интерфейс IGksTemplateSetter.<para>Данные для шаблона "АБСТРАКТНАЯ ЗАДАЧА 3"</para>
    /// </summary>
    [Guid("e909c1cd-1a7f-4b62-93ee-854f2799d2dc")]
    public sealed class GksTemplateSetter26 : IGksTemplateSetter
    {
        #region Implementation of IGksTemplateSetter
        /// <summary>
        /// Задает данные для созданного пустого шаблона.
        /// </summary>
        /// <param name="shapeData">Целевой шаблон.</param>
        public void SetTemplateData(IShapeCollection shapeData)
        {
            //0. Выбор размерного ряда для отображения в окне "Новый шаблон"
            shapeData.Grading.SelectedShapeSizeId =new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            //
            //1. TableMeasurements
            //
            #region TableMeasurements
            //1
            ITableRefMeasurement tableMeasurement = shapeData.Grading.TableMeasurement;
            // Every table row in this method follows the same sequence: CreateItem on the table,
            // set the properties, create and attach the size-specific rows, then AddOrSet. The
            // size rows are always attached to an item before that item is passed to AddOrSet.
            ITableItemRefMeasurement measurement = tableMeasurement.CreateItem();
            //
            //  Необходимые общие свойства для всех типов мерок = "M"
            //
            // IsPrintOut
            measurement.IsPrintOut = true;
            // ShapeTypeControlId = Id управляющей контрольной ФЭ (для ОБРАЗМ )
            measurement.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            //      Key = значение ремки задаётся, для определенного размера
            // Key = unique (only in this table)
            measurement.Key = Key16.Parse("5700");
            //      Описание мерки
            // GID (описание) = GID
            measurement.Description = "gid:{27c87e65-03f1-45f2-a909-0c2ca49123a0}";
            //Для каждого размера: задаём размещение мерки на базовом размере, длинну
            //
            //LengthForSizeIndependentOnBase  = true
            //  Для каждого типа мерки = "M"
            //
            //      Добавить длинну мерки для определенного размера:
            //          - размер
            //          - длинна
            ISizeSpecificMeasurementOrFormulaData sizeSpecLine = measurement.CreateSizeSpecificMeasurementOrFormulaData();
            // - размер = Размер свяханной таблицы размеров
	        sizeSpecLine.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            // - длинна = [Измерение в единицах вязания]
            //incm
	        sizeSpecLine.LengthInCm = 7;
            // Attaches the only size row for measurement 5700: a length of 7 cm for the base size
            // Guid. The same Guid is selected for the new-template window at the top of the method
            // and is used near the end to look up the base size.
            measurement.AddSizeSpecificMeasurementOrFormulaData(sizeSpecLine);
            // Key 5700 is cited as [M5700] in formulas 18200 and 18900, and dimensioning 5752
            // points to it through MeasurementKey. It is the only measurement row this method
            // creates itself.
            tableMeasurement.AddOrSet(measurement);
            #endregion TableMeasurements

            //
            //2. TableFormula
            //
            #region TableFormula
            //
            ITableRefFormula tableFormula = shapeData.Grading.TableFormula;
            // First formula, key 16500. It doubles two other formulas and adds the results, so
            // with [F18200] = 10 and [F18300] = 12 it gives 10*2 + 12*2 = 44. It is stored before
            // rows 18200 and 18300 are created further down, so a formula row can be added ahead
            // of the rows it cites.
            ITableItemRefFormula formula = tableFormula.CreateItem();
            //  Описание формулы
            //      Строка формулы валидна(метод проверки Validate)

            // measurement not static
            //Формула выражения = string
            formula.FormulaExpression = "[F18200]*2+[F18300]*2";
            //Используемые мерки = Lis<MeasureRefForFormula>
            formula.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[] { new UsedMeasurementOrFormulaReference(isMeasurement: false, key: new Key16(18200)), new UsedMeasurementOrFormulaReference(isMeasurement: false, key: new Key16(18300)) };

            //  Общие свойства
            // ShapeTypeControlId = Id управляющей контрольной ФЭ (для ОБРАЗМ )
            formula.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            // Besides being a formula, 16500 is the FormulaKey of dimensioning 16565 on piece 65.
            // It is also the first of the four keys appended to the MeasurementSequence metadata
            // list later in the method.
            formula.Key = Key16.Parse("16500");
            // Descriptions, like the fabric-piece names further down, are written as gid:{...}
            // strings rather than literal text, and each row here has its own.
            formula.Description = "gid:{23b25722-92bb-448f-9078-2a7b43669c98}";
            // The formula creates its size-specific row itself, and
            // AddSizeSpecificMeasurementOrFormulaData attaches it three lines later. Until then
            // the formula holds no row for the base size.
            ISizeSpecificMeasurementOrFormulaData formulaSizeSpecLine = formula.CreateSizeSpecificMeasurementOrFormulaData();
            //          - размер = Размер свяханной таблицы размеров
            formulaSizeSpecLine.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            // Every formula size row in this method is given -1, while the measurement row 5700
            // was given 7. The value is left as it stands.
            formulaSizeSpecLine.LengthInCm = -1;
            // Adds the one size row this formula gets, for the base size Guid. There are no other
            // sizes here.
            formula.AddSizeSpecificMeasurementOrFormulaData(formulaSizeSpecLine);
            // Stores 16500. The local variable formula is reassigned to a new item on the next
            // lines, so each formula has to be stored before that happens, or it is lost.
            tableFormula.AddOrSet(formula);

            #region measurement formula setup
            //2
            //      Формула выражения = string
            formula = tableFormula.CreateItem();
            // Bracketed tokens name other rows: an M prefix means a measurement and an F prefix a
            // formula. Each M and F token has a matching entry in the list below, which is why
            // 16400 is listed twice. For example, with [M5700] = 7, [M5600] = 20 and [F16400] =
            // 14: (20 - 14)/2 = 3, Sqrt(49 + 9) ≈ 7.616, and adding 14/2 = 7 gives about 14.616
            // before the [P0.4] term is subtracted.
            formula.FormulaExpression = "Sqrt(Pow([M5700],2)+Pow(([M5600]-[F16400])/2,2))+[F16400]/2-[P0.4]";
            //      Используемые мерки = Lis<MeasureRefForFormula>
            formula.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[] {
                new UsedMeasurementOrFormulaReference(true, new Key16((ushort)5700)),
                new UsedMeasurementOrFormulaReference(true, new Key16((ushort)5600)),
                new UsedMeasurementOrFormulaReference(isMeasurement: false,  key: new Key16(16400)),
                new UsedMeasurementOrFormulaReference(isMeasurement: false, key: new Key16(16400))};

            //  Общие свойства
            // ShapeTypeControlId = Id управляющей контрольной ФЭ (для ОБРАЗМ )
            formula.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            // Key 18200 is cited as [F18200] by formula 16500, and dimensioning 18265 on piece 65
            // uses it as FormulaKey. It is the second key appended to MeasurementSequence.
            formula.Key = Key16.Parse("18200");
            // Has its own gid string. Descriptions are never shared between the formula rows.
            formula.Description = "gid:{b319a93d-f588-4c7e-932c-182abff9b6cf}";
            //      Для каждого размера: задаем шаблон
            // - размер
            formulaSizeSpecLine = formula.CreateSizeSpecificMeasurementOrFormulaData();
            // Must stay equal to the Guid in the base-size lookup near the end of the method. That
            // lookup is where the shape geometry for this size is attached.
            formulaSizeSpecLine.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            // Same -1 as the other formula size rows.
            formulaSizeSpecLine.LengthInCm = -1;
            // The only size row for 18200, attached before the formula is stored.
            formula.AddSizeSpecificMeasurementOrFormulaData(formulaSizeSpecLine);
            // Stores 18200 before formula is reused for 18300.
            tableFormula.AddOrSet(formula);
            // доб размер
            
                //Формула выражения = string
                formula = tableFormula.CreateItem();
                // Built the same way as 18200, with measurement 5800 and formula 16100 in place of
                // 5700 and 16400, and [P0.3] in place of [P0.4]. For example, with [M5800] = 8,
                // [M5600] = 20 and [F16100] = 12: (20 - 12)/2 = 4, Sqrt(64 + 16) ≈ 8.944, and
                // adding 12/2 = 6 gives about 14.944 before [P0.3] is subtracted.
                formula.FormulaExpression = "Sqrt(Pow([M5800],2)+Pow(([M5600]-[F16100])/2,2))+[F16100]/2-[P0.3]";
                //Используемые мерки = Lis<MeasureRefForFormula>
                formula.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[] {
                new UsedMeasurementOrFormulaReference(true, new Key16((ushort)5800)),
                new UsedMeasurementOrFormulaReference(true, new Key16((ushort)5600)),
                new UsedMeasurementOrFormulaReference(isMeasurement: false,  key: new Key16(16100)),
                new UsedMeasurementOrFormulaReference(isMeasurement: false, key: new Key16(16100))};
                // ShapeTypeControlId = Id управляющей контрольной ФЭ (для ОБРАЗМ )
                formula.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                // Description = GID
                formula.Key = Key16.Parse("18300");
                // 18300 is cited as [F18300] by formula 16500. Unlike 18200, no dimensioning in
                // this method uses it as FormulaKey.
                formula.Description = "gid:{0c75f80a-b397-4da8-998d-f74b41b9a9c0}";
                //Lis<SizeSpecificMeasurementOrFormulaData>
                //- размер = Размер свяханной таблицы размеров
                formulaSizeSpecLine = formula.CreateSizeSpecificMeasurementOrFormulaData();
                // Same base size Guid as every other size-specific row.
                formulaSizeSpecLine.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            // -1, as for all formula size rows.
            formulaSizeSpecLine.LengthInCm = -1;
            formula.AddSizeSpecificMeasurementOrFormulaData(formulaSizeSpecLine);
                // Stores 18300 before formula is reused for 18900.
                tableFormula.AddOrSet(formula);
           
            //      Формула выражения = string
            formula = tableFormula.CreateItem();
            // The simplest formula here: one measurement minus another. For example, [M5200] = 60
            // and [M5700] = 7 give 53. Both operands are measurements, so both entries in the
            // reference list below pass true for isMeasurement.
            formula.FormulaExpression = "[M5200]-[M5700]";
            //      Используемые мерки = Lis<MeasureRefForFormula>
            formula.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[] {
                new UsedMeasurementOrFormulaReference(true, new Key16((ushort)5200)),
                new UsedMeasurementOrFormulaReference(true, new Key16((ushort)5700))};

            //  Общие свойства
            // ShapeTypeControlId = Id управляющей контрольной ФЭ (для ОБРАЗМ )
            formula.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            // 18900 is the FormulaKey of dimensioning 18967 on piece 67 and the last key appended
            // to MeasurementSequence.
            formula.Key = Key16.Parse("18900");
            // Its own gid description string, like the other formula rows.
            formula.Description = "gid:{e300289e-f08c-40ba-8acd-85fac4edfe00}";
            //      Для каждого размера: задаем шаблон
            // - размер 
            formulaSizeSpecLine = formula.CreateSizeSpecificMeasurementOrFormulaData();
            // Same base size Guid once more, so all five measurement and formula rows hold data
            // for exactly one size.
            formulaSizeSpecLine.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            // -1 again.
            formulaSizeSpecLine.LengthInCm = -1;
            // Attaches the single size row.
            formula.AddSizeSpecificMeasurementOrFormulaData(formulaSizeSpecLine);
            // Last formula stored. The four formula keys 16500, 18200, 18300 and 18900 are exactly
            // the ones appended to the MeasurementSequence list later in the method.
            tableFormula.AddOrSet(formula);

            #endregion measurement formula setup
            #endregion TableFormula

            //
            //3. TableDimensioning
            //
            #region TableDimensioning

            {
                // Each dimensioning sits in its own brace block, so the local names
                // tableDimensions, dimension, dimensionSize and spacing can be declared again in
                // every block. The table reference is fetched anew from shapeData.Grading each
                // time.
                ITableRefDimensioning tableDimensions = shapeData.Grading.TableDimensioning;
                // Dimensioning keys are the key of the measurement or formula being dimensioned
                // plus the fabric-piece number. Here 16400 + 52 = 16452. Later blocks give 5700 +
                // 52 = 5752, 5600 + 51 = 5651 and 18200 + 65 = 18265.
                ITableItemRefDimensioning dimension = tableDimensions.CreateItem();
                // Set to true only in some blocks. The blocks for 5752, 5851, 7665, 6265, 7667 and
                // 6267 leave IsHorizontal as CreateItem provides it.
                dimension.IsHorizontal = true;
                // Ties this dimensioning to fabric piece 52. The spans below use two of that
                // piece's grading points, which are created in the grading-point section.
                dimension.FabricPieceKey = Key16.Parse("52");
                // The same control Guid is used on the measurement, every formula, every
                // dimensioning, both fabric pieces, and every grading point except 65483 and 2302.
                dimension.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                // 16400 + 52.
                dimension.Key = Key16.Parse("16452");
                // Set through FormulaKey, not MeasurementKey, because 16400 is cited as a formula
                // ([F16400]) in formula 18200. Each block sets exactly one of the two keys,
                // whichever matches the kind of row it refers to.
                dimension.FormulaKey = Key16.Parse("16400");
                
                // The size row in this block has no corrections. Compare 5651, 16151 and 5851,
                // which set both CorrectionInCm and CorrectionInStitches.
                ISizeSpecificDimensioningData dimensionSize = dimension.CreateSizeSpecificDimensioningData();
                // Same base size Guid as the measurement and formula size rows.
                dimensionSize.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

                // A concrete dimensioning names a start and an end grading point plus a Factor and
                // an Offset. This one runs between the mirror pair 2365 and 2366 on piece 52.
                IConcreteDimensioningData spacing = dimension.CreateConcreteDimensioningData();
                spacing.StartGradingPointKey = Key16.Parse("2365");
                // 2366 is created in the grading-point section with a Mirror dependency pointing
                // back at 2365.
                spacing.EndGradingPointKey = Key16.Parse("2366");
                // Factor is 1 on every span in this method. Only Offset varies, from -4 to 12.
                spacing.Factor = 1;
                // Offset 4, the most common value among the spans.
                spacing.Offset = 4;
                
                // In every block the spans are attached to the dimension before its size row.
                dimension.AddConcreteDimensioningData(spacing);
                
                
                // One size row per dimensioning, always for the base size Guid.
                dimension.AddSizeSpecificDimensioningData(dimensionSize);
                // Stores 16452. The next block fetches the same table again to build 5752.
                tableDimensions.AddOrSet(dimension);
                
            }
            {
                // Second dimensioning on piece 52, this time for a measurement.
                ITableRefDimensioning tableDimensions = shapeData.Grading.TableDimensioning;
                ITableItemRefDimensioning dimension = tableDimensions.CreateItem();
                dimension.FabricPieceKey = Key16.Parse("52");
                dimension.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                // 5700 + 52 = 5752. This dimensions the measurement row created at the top of the
                // method.
                dimension.Key = Key16.Parse("5752");
                // MeasurementKey is used because 5700 is a measurement, cited as [M5700] in the
                // formulas.
                dimension.MeasurementKey = Key16.Parse("5700");
                
                // The size row again carries no corrections.
                ISizeSpecificDimensioningData dimensionSize = dimension.CreateSizeSpecificDimensioningData();
                // Base size Guid.
                dimensionSize.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

                // Two spans share start point 2354 and end at 2366 and 2364 respectively, each
                // with Factor 1 and Offset 4.
                IConcreteDimensioningData spacing = dimension.CreateConcreteDimensioningData();
                spacing.StartGradingPointKey = Key16.Parse("2354");
                spacing.EndGradingPointKey = Key16.Parse("2366");
                spacing.Factor = 1;
                spacing.Offset = 4;
                // The second span differs from the first only in its end point, 2364.
                IConcreteDimensioningData spacing2 = dimension.CreateConcreteDimensioningData();
                spacing2.StartGradingPointKey = Key16.Parse("2354");
                spacing2.EndGradingPointKey = Key16.Parse("2364");
                spacing2.Factor = 1;
                spacing2.Offset = 4;
                
                // The spans are added in the order they were created: first to 2366, then to 2364.
                dimension.AddConcreteDimensioningData(spacing);
                
                // Both spans are attached before the single size row, as in every block.
                dimension.AddConcreteDimensioningData(spacing2);
                dimension.AddSizeSpecificDimensioningData(dimensionSize);
                // Stores 5752.
                tableDimensions.AddOrSet(dimension);
                
            }
            {
                ITableRefDimensioning tableDimensions = shapeData.Grading.TableDimensioning;
                ITableItemRefDimensioning dimension = tableDimensions.CreateItem();
                dimension.IsHorizontal = true;
                // Piece 51. The four blocks 5651, 7551, 16151 and 5851 all use 13xx grading points
                // of that piece.
                dimension.FabricPieceKey = Key16.Parse("51");
                dimension.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                // 5600 + 51 = 5651. Measurement 5600 is cited as [M5600] in formulas 18200 and
                // 18300.
                dimension.Key = Key16.Parse("5651");
                // MeasurementKey, because 5600 appears with an M prefix in the formulas.
                dimension.MeasurementKey = Key16.Parse("5600");
                
                ISizeSpecificDimensioningData dimensionSize = dimension.CreateSizeSpecificDimensioningData();
                // Base size Guid.
                dimensionSize.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                // Corrections of -1 cm and -5 stitches for the base size. They are two separate
                // fields, and the code sets both explicitly instead of deriving one from the
                // other.
                dimensionSize.CorrectionInCm = -1;
                dimensionSize.CorrectionInStitches = -5;
                IConcreteDimensioningData spacing = dimension.CreateConcreteDimensioningData();
                // This span runs from 1352 to 1351, so the start key is higher than the end key.
                spacing.StartGradingPointKey = Key16.Parse("1352");
                spacing.EndGradingPointKey = Key16.Parse("1351");
                spacing.Factor = 1;
                // Offset 12, the largest offset in this method.
                spacing.Offset = 12;
                
                // A single span for this dimensioning.
                dimension.AddConcreteDimensioningData(spacing);
                
                
                // Size row with the corrections above.
                dimension.AddSizeSpecificDimensioningData(dimensionSize);
                // Stores 5651.
                tableDimensions.AddOrSet(dimension);
                
            }
            {
                ITableRefDimensioning tableDimensions = shapeData.Grading.TableDimensioning;
                ITableItemRefDimensioning dimension = tableDimensions.CreateItem();
                dimension.IsHorizontal = true;
                dimension.FabricPieceKey = Key16.Parse("51");
                dimension.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                // 7500 + 51 = 7551. Measurement 7500 is referenced only by this dimensioning.
                dimension.Key = Key16.Parse("7551");
                // MeasurementKey for 7500.
                dimension.MeasurementKey = Key16.Parse("7500");
                
                ISizeSpecificDimensioningData dimensionSize = dimension.CreateSizeSpecificDimensioningData();
                // Base size Guid, with no corrections.
                dimensionSize.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                
                IConcreteDimensioningData spacing = dimension.CreateConcreteDimensioningData();
                // Starts at 1351, the end point of the 5651 span above.
                spacing.StartGradingPointKey = Key16.Parse("1351");
                // Ends at 1361, a piece-51 point created below with a Mirror dependency on 1362.
                spacing.EndGradingPointKey = Key16.Parse("1361");
                spacing.Factor = 1;
                // Offset 4.
                spacing.Offset = 4;
                
                dimension.AddConcreteDimensioningData(spacing);
                
                
                // Attaches the uncorrected size row.
                dimension.AddSizeSpecificDimensioningData(dimensionSize);
                // Stores 7551.
                tableDimensions.AddOrSet(dimension);
                
            }
            {
                ITableRefDimensioning tableDimensions = shapeData.Grading.TableDimensioning;
                ITableItemRefDimensioning dimension = tableDimensions.CreateItem();
                dimension.IsHorizontal = true;
                dimension.FabricPieceKey = Key16.Parse("51");
                dimension.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                // 16100 + 51 = 16151. 16100 is the formula cited as [F16100] in formula 18300, so
                // FormulaKey is used below.
                dimension.Key = Key16.Parse("16151");
                // FormulaKey, matching the F prefix in 18300.
                dimension.FormulaKey = Key16.Parse("16100");
                
                ISizeSpecificDimensioningData dimensionSize = dimension.CreateSizeSpecificDimensioningData();
                // Base size Guid.
                dimensionSize.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                // Corrections of -2 cm and -11 stitches, the largest of the three corrected
                // dimensionings.
                dimensionSize.CorrectionInCm = -2;
                // The stitch correction is set separately from the cm correction.
                dimensionSize.CorrectionInStitches = -11;
                IConcreteDimensioningData spacing = dimension.CreateConcreteDimensioningData();
                // Runs across the mirror pair 1363 and 1364, both created in the grading-point
                // section.
                spacing.StartGradingPointKey = Key16.Parse("1363");
                spacing.EndGradingPointKey = Key16.Parse("1364");
                spacing.Factor = 1;
                // Offset 10.
                spacing.Offset = 10;
                
                dimension.AddConcreteDimensioningData(spacing);
                
                // Size row with the corrections.
                dimension.AddSizeSpecificDimensioningData(dimensionSize);
                // Stores 16151.
                tableDimensions.AddOrSet(dimension);
                
            }
            {
                ITableRefDimensioning tableDimensions = shapeData.Grading.TableDimensioning;
                ITableItemRefDimensioning dimension = tableDimensions.CreateItem();
                dimension.FabricPieceKey = Key16.Parse("51");
                dimension.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                // 5800 + 51 = 5851. 5800 is the [M5800] operand of formula 18300.
                dimension.Key = Key16.Parse("5851");
                // MeasurementKey for 5800.
                dimension.MeasurementKey = Key16.Parse("5800");
                
                ISizeSpecificDimensioningData dimensionSize = dimension.CreateSizeSpecificDimensioningData();
                // Base size Guid.
                dimensionSize.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                // A fractional correction. CorrectionInCm takes -0.5 while CorrectionInStitches
                // stays whole at -2.
                dimensionSize.CorrectionInCm = -0.5;
                dimensionSize.CorrectionInStitches = -2;

                // Both spans start at 1352 and end at 1364 and 1366 respectively, each with Offset
                // 8.
                IConcreteDimensioningData spacing1 = dimension.CreateConcreteDimensioningData();
                spacing1.StartGradingPointKey = Key16.Parse("1352");
                spacing1.EndGradingPointKey = Key16.Parse("1364");
                spacing1.Factor = 1;
                spacing1.Offset = 8;
                // Differs from spacing1 only in its end point, 1366.
                IConcreteDimensioningData spacing2 = dimension.CreateConcreteDimensioningData();
                spacing2.StartGradingPointKey = Key16.Parse("1352");
                spacing2.EndGradingPointKey = Key16.Parse("1366");
                spacing2.Factor = 1;
                spacing2.Offset = 8;

                // Added in creation order.
                dimension.AddConcreteDimensioningData(spacing1);
                dimension.AddConcreteDimensioningData(spacing2);

                // The corrected size row is attached last, as in every block.
                dimension.AddSizeSpecificDimensioningData(dimensionSize);
                // Stores 5851, the last piece-51 dimensioning.
                tableDimensions.AddOrSet(dimension);
                
            }

            {
                ITableRefDimensioning tableDimensions = shapeData.Grading.TableDimensioning;
                ITableItemRefDimensioning dimension = tableDimensions.CreateItem();
                // First of four dimensionings on piece 65, whose 153xx grading points are created
                // in the grading-point section.
                dimension.IsHorizontal = true;
                dimension.FabricPieceKey = Key16.Parse("65");
                dimension.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                // 18200 + 65 = 18265.
                dimension.Key = Key16.Parse("18265");
                // FormulaKey, because 18200 is a formula row from the section above.
                dimension.FormulaKey = Key16.Parse("18200");
                
                ISizeSpecificDimensioningData dimensionSize = dimension.CreateSizeSpecificDimensioningData();
                // Base size Guid.
                dimensionSize.ShapeSizeId =new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                
                // Two parallel spans, 15305 to 15307 and 15306 to 15308.
                IConcreteDimensioningData spacing1 = dimension.CreateConcreteDimensioningData();
                spacing1.StartGradingPointKey = Key16.Parse("15305");
                spacing1.EndGradingPointKey = Key16.Parse("15307");
                spacing1.Factor = 1;
                // A fractional offset of 1.5. The other spans use whole numbers.
                spacing1.Offset = 1.5;
                IConcreteDimensioningData spacing2 = dimension.CreateConcreteDimensioningData();
                spacing2.StartGradingPointKey = Key16.Parse("15306");
                spacing2.EndGradingPointKey = Key16.Parse("15308");
                spacing2.Factor = 1;
                // Same 1.5 offset as spacing1.
                spacing2.Offset = 1.5;

                // Both spans are added in creation order.
                dimension.AddConcreteDimensioningData(spacing1);
                dimension.AddConcreteDimensioningData(spacing2);
                dimension.AddSizeSpecificDimensioningData(dimensionSize);
                // Stores 18265.
                tableDimensions.AddOrSet(dimension);
                
            }
            {
                ITableRefDimensioning tableDimensions = shapeData.Grading.TableDimensioning;
                ITableItemRefDimensioning dimension = tableDimensions.CreateItem();
                // Piece 65, with IsHorizontal left unset.
                dimension.FabricPieceKey = Key16.Parse("65");
                dimension.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                // 7600 + 65 = 7665. Measurement 7600 is also dimensioned on piece 67 as 7667, and
                // adding the piece number keeps the two keys apart.
                dimension.Key = Key16.Parse("7665");
                // MeasurementKey for 7600.
                dimension.MeasurementKey = Key16.Parse("7600");
                
                ISizeSpecificDimensioningData dimensionSize = dimension.CreateSizeSpecificDimensioningData();
                // Base size Guid.
                dimensionSize.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                
                IConcreteDimensioningData spacing = dimension.CreateConcreteDimensioningData();
                // Runs from 15306 back to 15304. Dimensioning 7667 on piece 67 uses the matching
                // points 17306 and 17304 with the same Offset 5.
                spacing.StartGradingPointKey = Key16.Parse("15306");
                spacing.EndGradingPointKey = Key16.Parse("15304");
                spacing.Factor = 1;
                // Offset 5.
                spacing.Offset = 5;
                
                dimension.AddConcreteDimensioningData(spacing);
                
                
                // Size row without corrections.
                dimension.AddSizeSpecificDimensioningData(dimensionSize);
                // Stores 7665.
                tableDimensions.AddOrSet(dimension);
                
            }
            {
                ITableRefDimensioning tableDimensions = shapeData.Grading.TableDimensioning;
                ITableItemRefDimensioning dimension = tableDimensions.CreateItem();
                dimension.IsHorizontal = true;
                dimension.FabricPieceKey = Key16.Parse("65");
                dimension.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                // 16500 + 65 = 16565. Formula 16500 is twice 18200 plus twice 18300.
                dimension.Key = Key16.Parse("16565");
                // FormulaKey for 16500.
                dimension.FormulaKey = Key16.Parse("16500");
                
                ISizeSpecificDimensioningData dimensionSize = dimension.CreateSizeSpecificDimensioningData();
                // Base size Guid.
                dimensionSize.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                
                // Three spans over the mirror pairs 15301/15302, 15303/15304 and 15305/15306, with
                // Offsets -4, 6 and 10. Dimensioning 18967 on piece 67 follows the same layout
                // with -4, 4 and 8.
                IConcreteDimensioningData spacing1 = dimension.CreateConcreteDimensioningData();
                spacing1.StartGradingPointKey = Key16.Parse("15301");
                spacing1.EndGradingPointKey = Key16.Parse("15302");
                spacing1.Factor = 1;
                // A negative offset, -4.
                spacing1.Offset = -4;
                IConcreteDimensioningData spacing2 = dimension.CreateConcreteDimensioningData();
                spacing2.StartGradingPointKey = Key16.Parse("15303");
                spacing2.EndGradingPointKey = Key16.Parse("15304");
                spacing2.Factor = 1;
                // Offset 6.
                spacing2.Offset = 6;
                IConcreteDimensioningData spacing3 = dimension.CreateConcreteDimensioningData();
                spacing3.StartGradingPointKey = Key16.Parse("15305");
                spacing3.EndGradingPointKey = Key16.Parse("15306");
                spacing3.Factor = 1;
                // Offset 10.
                spacing3.Offset = 10;

                // The three spans are added in the order they were created.
                dimension.AddConcreteDimensioningData(spacing1);
                dimension.AddConcreteDimensioningData(spacing2);
                dimension.AddConcreteDimensioningData(spacing3);

                // One size row, without corrections.
                dimension.AddSizeSpecificDimensioningData(dimensionSize);
                // Stores 16565.
                tableDimensions.AddOrSet(dimension);
                
            }
            {
                ITableRefDimensioning tableDimensions = shapeData.Grading.TableDimensioning;
                ITableItemRefDimensioning dimension = tableDimensions.CreateItem();
                dimension.FabricPieceKey = Key16.Parse("65");
                dimension.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                // 6200 + 65 = 6265. Measurement 6200 is dimensioned on pieces 65 and 67 only.
                dimension.Key = Key16.Parse("6265");
                // MeasurementKey for 6200.
                dimension.MeasurementKey = Key16.Parse("6200");
                
                ISizeSpecificDimensioningData dimensionSize = dimension.CreateSizeSpecificDimensioningData();
                // Base size Guid.
                dimensionSize.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                
                // All three spans start at 15301 and end at 15305, 15307 and 15308, each with
                // Offset -4. Dimensioning 6267 on piece 67 repeats this with 17301 as start and
                // 17305, 17307 and 17308 as ends.
                IConcreteDimensioningData spacing1 = dimension.CreateConcreteDimensioningData();
                spacing1.StartGradingPointKey = Key16.Parse("15301");
                spacing1.EndGradingPointKey = Key16.Parse("15305");
                spacing1.Factor = 1;
                spacing1.Offset = -4;
                // Only the end point differs from spacing1.
                IConcreteDimensioningData spacing2 = dimension.CreateConcreteDimensioningData();
                spacing2.StartGradingPointKey = Key16.Parse("15301");
                spacing2.EndGradingPointKey = Key16.Parse("15307");
                spacing2.Factor = 1;
                spacing2.Offset = -4;
                // Only the end point differs from spacing1.
                IConcreteDimensioningData spacing3 = dimension.CreateConcreteDimensioningData();
                spacing3.StartGradingPointKey = Key16.Parse("15301");
                spacing3.EndGradingPointKey = Key16.Parse("15308");
                spacing3.Factor = 1;
                spacing3.Offset = -4;

                // Added in creation order.
                dimension.AddConcreteDimensioningData(spacing1);
                dimension.AddConcreteDimensioningData(spacing2);
                dimension.AddConcreteDimensioningData(spacing3);

                dimension.AddSizeSpecificDimensioningData(dimensionSize);
                // Stores 6265, the last piece-65 dimensioning.
                tableDimensions.AddOrSet(dimension);
                
            }
            {
                ITableRefDimensioning tableDimensions = shapeData.Grading.TableDimensioning;
                ITableItemRefDimensioning dimension = tableDimensions.CreateItem();
                // Piece 67 begins here. Its dimensionings 7667, 18967 and 6267 lay out their spans
                // like 7665, 16565 and 6265, using 173xx points in place of 153xx. 18967 uses
                // formula 18900 rather than 16500.
                dimension.FabricPieceKey = Key16.Parse("67");
                dimension.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                // 7600 + 67 = 7667.
                dimension.Key = Key16.Parse("7667");
                // The same measurement 7600 that 7665 dimensions on piece 65.
                dimension.MeasurementKey = Key16.Parse("7600");
                
                ISizeSpecificDimensioningData dimensionSize = dimension.CreateSizeSpecificDimensioningData();
                // Base size Guid.
                dimensionSize.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                
                IConcreteDimensioningData spacing = dimension.CreateConcreteDimensioningData();
                // 17306 to 17304, matching the piece-65 span from 15306 to 15304.
                spacing.StartGradingPointKey = Key16.Parse("17306");
                spacing.EndGradingPointKey = Key16.Parse("17304");
                spacing.Factor = 1;
                // Offset 5, as in 7665.
                spacing.Offset = 5;
                
                dimension.AddConcreteDimensioningData(spacing);
                
                
                dimension.AddSizeSpecificDimensioningData(dimensionSize);
                // Stores 7667.
                tableDimensions.AddOrSet(dimension);
                
            }
            {
                ITableRefDimensioning tableDimensions = shapeData.Grading.TableDimensioning;
                ITableItemRefDimensioning dimension = tableDimensions.CreateItem();
                dimension.IsHorizontal = true;
                dimension.FabricPieceKey = Key16.Parse("67");
                dimension.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                // 18900 + 67 = 18967.
                dimension.Key = Key16.Parse("18967");
                // FormulaKey for 18900, the difference [M5200] - [M5700].
                dimension.FormulaKey = Key16.Parse("18900");
                
                ISizeSpecificDimensioningData dimensionSize = dimension.CreateSizeSpecificDimensioningData();
                // Base size Guid.
                dimensionSize.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                
                // Spans over the pairs 17301/17302, 17303/17304 and 17305/17306.
                IConcreteDimensioningData spacing1 = dimension.CreateConcreteDimensioningData();
                spacing1.StartGradingPointKey = Key16.Parse("17301");
                spacing1.EndGradingPointKey = Key16.Parse("17302");
                spacing1.Factor = 1;
                spacing1.Offset = -4;
                IConcreteDimensioningData spacing2 = dimension.CreateConcreteDimensioningData();
                spacing2.StartGradingPointKey = Key16.Parse("17303");
                spacing2.EndGradingPointKey = Key16.Parse("17304");
                spacing2.Factor = 1;
                // Offset 4, where the matching piece-65 span used 6.
                spacing2.Offset = 4;
                IConcreteDimensioningData spacing3 = dimension.CreateConcreteDimensioningData();
                spacing3.StartGradingPointKey = Key16.Parse("17305");
                spacing3.EndGradingPointKey = Key16.Parse("17306");
                spacing3.Factor = 1;
                // Offset 8, where the matching piece-65 span used 10.
                spacing3.Offset = 8;

                // Added in creation order.
                dimension.AddConcreteDimensioningData(spacing1);
                dimension.AddConcreteDimensioningData(spacing2);
                dimension.AddConcreteDimensioningData(spacing3);

                dimension.AddSizeSpecificDimensioningData(dimensionSize);
                // Stores 18967.
                tableDimensions.AddOrSet(dimension);
                
            }
            {
                ITableRefDimensioning tableDimensions = shapeData.Grading.TableDimensioning;
                ITableItemRefDimensioning dimension = tableDimensions.CreateItem();
                dimension.FabricPieceKey = Key16.Parse("67");
                dimension.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                // 6200 + 67 = 6267.
                dimension.Key = Key16.Parse("6267");
                // MeasurementKey for 6200, as in 6265.
                dimension.MeasurementKey = Key16.Parse("6200");
                
                ISizeSpecificDimensioningData dimensionSize = dimension.CreateSizeSpecificDimensioningData();
                // Base size Guid.
                dimensionSize.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                
                // All three spans start at 17301, each with Offset -4.
                IConcreteDimensioningData spacing1 = dimension.CreateConcreteDimensioningData();
                spacing1.StartGradingPointKey = Key16.Parse("17301");
                spacing1.EndGradingPointKey = Key16.Parse("17305");
                spacing1.Factor = 1;
                spacing1.Offset = -4;
                IConcreteDimensioningData spacing2 = dimension.CreateConcreteDimensioningData();
                spacing2.StartGradingPointKey = Key16.Parse("17301");
                spacing2.EndGradingPointKey = Key16.Parse("17307");
                spacing2.Factor = 1;
                spacing2.Offset = -4;
                IConcreteDimensioningData spacing3 = dimension.CreateConcreteDimensioningData();
                spacing3.StartGradingPointKey = Key16.Parse("17301");
                spacing3.EndGradingPointKey = Key16.Parse("17308");
                spacing3.Factor = 1;
                spacing3.Offset = -4;

                // Added in creation order.
                dimension.AddConcreteDimensioningData(spacing1);
                dimension.AddConcreteDimensioningData(spacing2);
                dimension.AddConcreteDimensioningData(spacing3);

                dimension.AddSizeSpecificDimensioningData(dimensionSize);
                // Last dimensioning. The method stores thirteen rows in this table in all.
                tableDimensions.AddOrSet(dimension);
                
            }
            #endregion TableDimensioning

            //
            //4.TableGradingPoint
            //
            #region TableGradingPoint
            {
                // Grading points for piece 51 come first. Each one gets a single Mirror dependency
                // on the vertical axis naming its partner. The pairs are 1361/1362, 1363/1364 and
                // 1365/1366, and each point names the other.
                ITableRefGradingPoint tableGradingPoint = shapeData.Grading.TableGradingPoint;
                ITableItemRefGradingPoint gradePoint = tableGradingPoint.CreateItem();
                // The shape lines of single shape 1, which is found by fabric piece key 51, later
                // use 1361 to 1366 as their GradingPointKey values.
                gradePoint.FabricPieceKey = Key16.Parse("51");
                //  Зав
                //  Creating declaration KindMirror (ЗАВ) then write to it
                IGradingPointDependencyRef dependencyMirorKindMirrorer = gradePoint.CreateDependency(GradingPointDependendyKind.Mirror);
                //  Ориентация оси = Ось ордината (Y)
                dependencyMirorKindMirrorer.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                //  Ссылка на базовую точку = ссылка на точку
                dependencyMirorKindMirrorer.KindMirrorGradingPointMirrored = new Key16(1362);
               
                //   Сохранить ссылку
                gradePoint.AddDependency(dependencyMirorKindMirrorer);
                //     Для каждой точки шаблона: настройка зависимостей
                //      Свойства
                // ShapeTypeControlId = Id управляющей контрольной ФЭ (для ОБРАЗМ )
                gradePoint.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                //      Key = уникальный ключ
                gradePoint.Key = Key16.Parse("1361");
                // 1361 is stored while its partner 1362 is not yet in the table. The mirror link
                // is only a key, and 1362 is added three blocks further down.
                tableGradingPoint.AddOrSet(gradePoint);
            }
            {
                ITableRefGradingPoint tableGradingPoint = shapeData.Grading.TableGradingPoint;
                // Each block creates a fresh item from the same table, which is fetched again.
                ITableItemRefGradingPoint gradePoint = tableGradingPoint.CreateItem();
                gradePoint.FabricPieceKey = Key16.Parse("51");
                //  Зав
                //  Creating declaration KindMirror (ЗАВ) then write to it
                IGradingPointDependencyRef dependencyMirorKindMirrorer = gradePoint.CreateDependency(GradingPointDependendyKind.Mirror);
                //  Ориентация оси = Ось ордината (Y)
                dependencyMirorKindMirrorer.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                //  Ссылка на базовую точку = ссылка на точку
                dependencyMirorKindMirrorer.KindMirrorGradingPointMirrored = new Key16(1364);
                //   Сохранить ссылку
                gradePoint.AddDependency(dependencyMirorKindMirrorer);
                //     Для каждой точки шаблона: настройка зависимостей
                //      Свойства
                // ShapeTypeControlId = Id управляющей контрольной ФЭ (для ОБРАЗМ )
                gradePoint.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                //      Key = уникальный ключ
                gradePoint.Key = Key16.Parse("1363");
                tableGradingPoint.AddOrSet(gradePoint);
            }

            {
                ITableRefGradingPoint tableGradingPoint = shapeData.Grading.TableGradingPoint;
                ITableItemRefGradingPoint gradePoint = tableGradingPoint.CreateItem();
                gradePoint.FabricPieceKey = Key16.Parse("51");
                //  Зав
                //  Creating declaration KindMirror (ЗАВ) then write to it
                IGradingPointDependencyRef dependencyMirorKindMirrorer = gradePoint.CreateDependency(GradingPointDependendyKind.Mirror);
                //  Ориентация оси = Ось ордината (Y)
                dependencyMirorKindMirrorer.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                //  Ссылка на базовую точку = ссылка на точку
                dependencyMirorKindMirrorer.KindMirrorGradingPointMirrored = new Key16(1366);
                //   Сохранить ссылку
                gradePoint.AddDependency(dependencyMirorKindMirrorer);
                //     Для каждой точки шаблона: настройка зависимостей
                //      Свойства
                // ShapeTypeControlId = Id управляющей контрольной ФЭ (для ОБРАЗМ )
                gradePoint.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                //      Key = уникальный ключ
                gradePoint.Key = Key16.Parse("1365");
                tableGradingPoint.AddOrSet(gradePoint);
            }
            {
                ITableRefGradingPoint tableGradingPoint = shapeData.Grading.TableGradingPoint;
                ITableItemRefGradingPoint gradePoint = tableGradingPoint.CreateItem();
                gradePoint.FabricPieceKey = Key16.Parse("51");
                //  Зав
                //  Creating declaration KindMirror (ЗАВ) then write to it
                IGradingPointDependencyRef dependencyMirorKindMirrorer = gradePoint.CreateDependency(GradingPointDependendyKind.Mirror);
                //  Ориентация оси = Ось ордината (Y)
                dependencyMirorKindMirrorer.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                //  Ссылка на базовую точку = ссылка на точку
                dependencyMirorKindMirrorer.KindMirrorGradingPointMirrored = new Key16(1361);
                //   Сохранить ссылку
                gradePoint.AddDependency(dependencyMirorKindMirrorer);
                //     Для каждой точки шаблона: настройка зависимостей
                //      Свойства
                // ShapeTypeControlId = Id управляющей контрольной ФЭ (для ОБРАЗМ )
                gradePoint.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                //      Key = уникальный ключ
                gradePoint.Key = Key16.Parse("1362");
                // 1362 points back at 1361, closing the first pair.
                tableGradingPoint.AddOrSet(gradePoint);

            }
            {
                ITableRefGradingPoint tableGradingPoint = shapeData.Grading.TableGradingPoint;
                ITableItemRefGradingPoint gradePoint = tableGradingPoint.CreateItem();
                gradePoint.FabricPieceKey = Key16.Parse("51");
                //  Зав
                //  Creating declaration KindMirror (ЗАВ) then write to it
                IGradingPointDependencyRef dependencyMirorKindMirrorer = gradePoint.CreateDependency(GradingPointDependendyKind.Mirror);
                //  Ориентация оси = Ось ордината (Y)
                dependencyMirorKindMirrorer.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                //  Ссылка на базовую точку = ссылка на точку
                dependencyMirorKindMirrorer.KindMirrorGradingPointMirrored = new Key16(1363);
                //   Сохранить ссылку
                gradePoint.AddDependency(dependencyMirorKindMirrorer);
                //     Для каждой точки шаблона: настройка зависимостей
                //      Свойства
                // ShapeTypeControlId = Id управляющей контрольной ФЭ (для ОБРАЗМ )
                gradePoint.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                //      Key = уникальный ключ
                gradePoint.Key = Key16.Parse("1364");
                // 1364 points back at 1363.
                tableGradingPoint.AddOrSet(gradePoint);

            }
            {
                ITableRefGradingPoint tableGradingPoint = shapeData.Grading.TableGradingPoint;
                ITableItemRefGradingPoint gradePoint = tableGradingPoint.CreateItem();
                gradePoint.FabricPieceKey = Key16.Parse("51");
                //  Зав
                //  Creating declaration KindMirror (ЗАВ) then write to it
                IGradingPointDependencyRef dependencyMirorKindMirrorer = gradePoint.CreateDependency(GradingPointDependendyKind.Mirror);
                //  Ориентация оси = Ось ордината (Y)
                dependencyMirorKindMirrorer.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                //  Ссылка на базовую точку = ссылка на точку
                dependencyMirorKindMirrorer.KindMirrorGradingPointMirrored = new Key16(1365);
                //   Сохранить ссылку
                gradePoint.AddDependency(dependencyMirorKindMirrorer);
                //     Для каждой точки шаблона: настройка зависимостей
                //      Свойства
                // ShapeTypeControlId = Id управляющей контрольной ФЭ (для ОБРАЗМ )
                gradePoint.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                //      Key = уникальный ключ
                gradePoint.Key = Key16.Parse("1366");
                // 1366 points back at 1365, completing the three piece-51 pairs.
                tableGradingPoint.AddOrSet(gradePoint);

            }
            {
                // Piece 52 points follow. Most use the same Mirror pattern. 2364, 2362 and 2302
                // also get a Position dependency, and 65483 gets only Position dependencies.
                ITableRefGradingPoint tableGradingPoint = shapeData.Grading.TableGradingPoint;
                ITableItemRefGradingPoint gradePoint = tableGradingPoint.CreateItem();
                gradePoint.FabricPieceKey = Key16.Parse("52");
                //  Зав
                //  Creating declaration KindMirror (ЗАВ) then write to it
                IGradingPointDependencyRef dependencyMirorKindMirrorer = gradePoint.CreateDependency(GradingPointDependendyKind.Mirror);
                //  Ориентация оси = Ось ордината (Y)
                dependencyMirorKindMirrorer.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                //  Ссылка на базовую точку = ссылка на точку
                dependencyMirorKindMirrorer.KindMirrorGradingPointMirrored = new Key16(2366);
                //   Сохранить ссылку
                gradePoint.AddDependency(dependencyMirorKindMirrorer);
                //     Для каждой точки шаблона: настройка зависимостей
                //      Свойства
                // ShapeTypeControlId = Id управляющей контрольной ФЭ (для ОБРАЗМ )
                gradePoint.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                //      Key = уникальный ключ
                gradePoint.Key = Key16.Parse("2365");
                // 2365 mirrors 2366. Dimensioning 16452 spans exactly this pair.
                tableGradingPoint.AddOrSet(gradePoint);
            }
            {
                ITableRefGradingPoint tableGradingPoint = shapeData.Grading.TableGradingPoint;
                ITableItemRefGradingPoint gradePoint = tableGradingPoint.CreateItem();
                gradePoint.FabricPieceKey = Key16.Parse("52");
                //  Зав
                //  Creating declaration KindMirror (ЗАВ) then write to it
                IGradingPointDependencyRef dependencyKindMirrorDefault = gradePoint.CreateDependency(GradingPointDependendyKind.Mirror);
                //  Ориентация оси = Ось ордината (Y)
                dependencyKindMirrorDefault.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                //  Ссылка на базовую точку = ссылка на точку
                dependencyKindMirrorDefault.KindMirrorGradingPointMirrored = new Key16(2364);
                //   Сохранить ссылку
                gradePoint.AddDependency(dependencyKindMirrorDefault);
                //     Для каждой точки шаблона: настройка зависимостей
                //      Свойства
                // ShapeTypeControlId = Id управляющей контрольной ФЭ (для ОБРАЗМ )
                gradePoint.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                //      Key = уникальный ключ
                gradePoint.Key = Key16.Parse("2363");
                tableGradingPoint.AddOrSet(gradePoint);

            }
            {
                ITableRefGradingPoint tableGradingPoint = shapeData.Grading.TableGradingPoint;
                ITableItemRefGradingPoint gradePoint = tableGradingPoint.CreateItem();
                gradePoint.FabricPieceKey = Key16.Parse("52");
                //  Зав
                //  Creating declaration KindMirror (ЗАВ) then write to it
                IGradingPointDependencyRef dependencyKindMirrorDefault = gradePoint.CreateDependency(GradingPointDependendyKind.Mirror);
                //  Ориентация оси = Ось ордината (Y)
                dependencyKindMirrorDefault.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                //  Ссылка на базовую точку = ссылка на точку
                dependencyKindMirrorDefault.KindMirrorGradingPointMirrored = new Key16(2365);
                //   Сохранить ссылку
                gradePoint.AddDependency(dependencyKindMirrorDefault);
                //     Для каждой точки шаблона: настройка зависимостей
                //      Свойства
                // ShapeTypeControlId = Id управляющей контрольной ФЭ (для ОБРАЗМ )
                gradePoint.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                //      Key = уникальный ключ
                gradePoint.Key = Key16.Parse("2366");
                // 2366 points back at 2365.
                tableGradingPoint.AddOrSet(gradePoint);

            }
            {
                ITableRefGradingPoint tableGradingPoint = shapeData.Grading.TableGradingPoint;
                ITableItemRefGradingPoint gradePoint = tableGradingPoint.CreateItem();
                gradePoint.FabricPieceKey = Key16.Parse("52");
                //  Зав
                //  Creating declaration KindMirror (ЗАВ) then write to it
                IGradingPointDependencyRef dependencyKindMirrorDefault = gradePoint.CreateDependency(GradingPointDependendyKind.Mirror);
                //  Ориентация оси = Ось ордината (Y)
                dependencyKindMirrorDefault.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                //  Ссылка на базовую точку = ссылка на точку
                dependencyKindMirrorDefault.KindMirrorGradingPointMirrored = new Key16(2363);
                //   Сохранить ссылку
                gradePoint.AddDependency(dependencyKindMirrorDefault);
                //     Для каждой точки шаблона: настройка зависимостей
                //      Свойства
                // ShapeTypeControlId = Id управляющей контрольной ФЭ (для ОБРАЗМ )
                gradePoint.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                //      Key = уникальный ключ
                IGradingPointDependencyRef dependencyKindPositionDefault = gradePoint.CreateDependency(GradingPointDependendyKind.Position);
                // The second dependency on this point is a Position dependency on the vertical
                // axis, pointing at 65483, which is stored in the next block. A single point can
                // carry both a Mirror and a Position dependency.
                dependencyKindPositionDefault.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                //#2. Определение ссылки на вторую базовую точку:
                dependencyKindPositionDefault.KindPositionGradingPoint = new Key16(65483);

                //  Сохранить ссылку
                gradePoint.AddDependency(dependencyKindPositionDefault);
                // 2364 mirrors 2363 and also takes its position from 65483. Its key is set only
                // after both dependencies are added.
                gradePoint.Key = new Key16(2364);
                // Stores 2364.
                tableGradingPoint.AddOrSet(gradePoint);
            }
            {
                // 65483 has no Mirror dependency. It takes its position from 2301, and on the
                // vertical axis from 2364, which in turn takes its position from 65483.
                ITableRefGradingPoint tableGradingPoint = shapeData.Grading.TableGradingPoint;
                ITableItemRefGradingPoint gradePoint = tableGradingPoint.CreateItem();
                // Piece 52, even though its key is outside the 23xx range.
                gradePoint.FabricPieceKey = Key16.Parse("52");
                //  Копия=далеко
                //  ФЭ = Общий вырез
                gradePoint.ShapeTypeControlId = new Guid("fab3e5c5-d239-47f2-90cf-18e681800a56");
                //  Проецирование = снизу
                gradePoint.OriginKind = OriginKind.Top;
                //  Creating declaration KindPosition (НУК) then write to it
                IGradingPointDependencyRef dependencyKindPositionDefault = gradePoint.CreateDependency(GradingPointDependendyKind.Position);
                //#1. Определение ссылки на первую базовую точку:
                dependencyKindPositionDefault.KindPositionGradingPoint = new Key16(2301);
                //  Сохранить ссылку
                gradePoint.AddDependency(dependencyKindPositionDefault);

                //  Creating declaration KindPosition (НУК) then write to it
                IGradingPointDependencyRef dependencyKindPositionDefault2 = gradePoint.CreateDependency(GradingPointDependendyKind.Position);
                // Only this second Position dependency sets Orientation. The first one, on 2301,
                // keeps whatever orientation CreateDependency gives it.
                dependencyKindPositionDefault2.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                //#2. Определение ссылки на вторую базовую точку:
                dependencyKindPositionDefault2.KindPositionGradingPoint = new Key16(2364);

                //  Сохранить ссылку
                gradePoint.AddDependency(dependencyKindPositionDefault2);
                //      Key = уникальный ключ
                gradePoint.Key = Key16.Parse("65483");
                // Stores 65483. Like 2302, it uses a control Guid that differs from the one on the
                // other grading points.
                tableGradingPoint.AddOrSet(gradePoint);
            }
            {
                ITableRefGradingPoint tableGradingPoint = shapeData.Grading.TableGradingPoint;
                ITableItemRefGradingPoint gradePoint = tableGradingPoint.CreateItem();
                gradePoint.FabricPieceKey = Key16.Parse("52");
                //  Зав
                //  Creating declaration KindMirror (ЗАВ) then write to it
                IGradingPointDependencyRef dependencyDefault = gradePoint.CreateDependency(GradingPointDependendyKind.Mirror);
                //  Ориентация оси = Ось ордината (Y)
                dependencyDefault.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                //  Ссылка на базовую точку = ссылка на точку
                dependencyDefault.KindMirrorGradingPointMirrored = new Key16(2362);
                //   Сохранить ссылку
                gradePoint.AddDependency(dependencyDefault);
                //     Для каждой точки шаблона: настройка зависимостей
                //      Свойства
                // ShapeTypeControlId = Id управляющей контрольной ФЭ (для ОБРАЗМ )
                gradePoint.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                //      Key = уникальный ключ
                gradePoint.Key = Key16.Parse("2361");
                tableGradingPoint.AddOrSet(gradePoint);
            }
            {
                // 2362 mirrors back to 2361 and also takes its position from 2302, the next point
                // stored. 2302 in turn takes its position from 2362.
                ITableRefGradingPoint tableGradingPoint = shapeData.Grading.TableGradingPoint;
                ITableItemRefGradingPoint gradePoint = tableGradingPoint.CreateItem();
                gradePoint.FabricPieceKey = Key16.Parse("52");
                //  Зав
                //  Creating declaration KindMirror (ЗАВ) then write to it
                IGradingPointDependencyRef dependencyKindMirrorer = gradePoint.CreateDependency(GradingPointDependendyKind.Mirror);
                //  Ориентация оси = Ось ордината (Y)
                dependencyKindMirrorer.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                //  Ссылка на базовую точку = ссылка на точку
                dependencyKindMirrorer.KindMirrorGradingPointMirrored = new Key16(2361);
                //   Сохранить ссылку
                gradePoint.AddDependency(dependencyKindMirrorer);

                //  Creating declaration KindPosition (НУК) then write to it
                IGradingPointDependencyRef dependencyKindPositionDefault2 = gradePoint.CreateDependency(GradingPointDependendyKind.Position);
                //#2. Определение ссылки на первую базовую точку:
                dependencyKindPositionDefault2.KindPositionGradingPoint = new Key16(2302);
                //  Сохранить ссылку
                gradePoint.AddDependency(dependencyKindPositionDefault2);

                //     Для каждой точки шаблона: настройка зависимостей
                //      Свойства
                // ShapeTypeControlId = Id управляющей контрольной ФЭ (для ОБРАЗМ )
                gradePoint.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                //      Key = уникальный ключ
                gradePoint.Key = Key16.Parse("2362");
                // Stores 2362.
                tableGradingPoint.AddOrSet(gradePoint);
            }
            {
                ITableRefGradingPoint tableGradingPoint = shapeData.Grading.TableGradingPoint;
                ITableItemRefGradingPoint gradePoint = tableGradingPoint.CreateItem();
                // Piece 52 again.
                gradePoint.FabricPieceKey = Key16.Parse("52");
                //  Зав
                //  Creating declaration KindMirror (ЗАВ) then write to it
                IGradingPointDependencyRef dependencyKindMirrorDefault = gradePoint.CreateDependency(GradingPointDependendyKind.Mirror);
                //  Ориентация оси = Ось ордината (Y)
                dependencyKindMirrorDefault.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                //  Ссылка на базовую точку = ссылка на точку
                dependencyKindMirrorDefault.KindMirrorGradingPointMirrored = new Key16(2301);
                //   Сохранить ссылку
                gradePoint.AddDependency(dependencyKindMirrorDefault);
                //     Для каждой точки шаблона: настройка зависимостей
                //      Свойства
                // ShapeTypeControlId = Id управляющей контрольной ФЭ (для ОБРАЗМ )
                gradePoint.ShapeTypeControlId = new Guid("fab3e5c5-d239-47f2-90cf-18e681800a56");
                //      Key = уникальный ключ

                //  Creating declaration KindPosition (НУК) then write to it
                IGradingPointDependencyRef dependencyKindPositionDefault = gradePoint.CreateDependency(GradingPointDependendyKind.Position);
                //#2. Определение ссылки на первую базовую точку:
                dependencyKindPositionDefault.KindPositionGradingPoint = new Key16(2362);
                //  Сохранить ссылку
                gradePoint.AddDependency(dependencyKindPositionDefault);
                
                // 2302 carries the same alternate control Guid as 65483. It mirrors 2301 and takes
                // its position from 2362.
                gradePoint.Key = new Key16(2302);
                // Stores 2302, the last piece-52 point.
                tableGradingPoint.AddOrSet(gradePoint);
            }
            {
                // Piece 65 starts with 65470, which takes its position from 15301 and has
                // OriginKind.Top. 15301 takes its position back from 65470, and mark 1 of single
                // shape 3 is placed on 65470.
                ITableRefGradingPoint tableGradingPoint = shapeData.Grading.TableGradingPoint;
                ITableItemRefGradingPoint gradePoint = tableGradingPoint.CreateItem();
                gradePoint.FabricPieceKey = Key16.Parse("65");
                // The common control Guid.
                gradePoint.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                //  Проецирование = снизу
                gradePoint.OriginKind = OriginKind.Top;
                //  Creating declaration KindPosition (НУК) then write to it
                IGradingPointDependencyRef dependencyKindPositionDefault = gradePoint.CreateDependency(GradingPointDependendyKind.Position);
                //#2. Определение ссылки на первую базовую точку:
                dependencyKindPositionDefault.KindPositionGradingPoint = new Key16(15301);
                //  Сохранить ссылку
                gradePoint.AddDependency(dependencyKindPositionDefault);

                //  Свойства
                //  Ключ = уникальный ключ
                gradePoint.Key = new Key16(65470);
                // Stores 65470.
                tableGradingPoint.AddOrSet(gradePoint);
            }
            {
                // 15301 combines a Mirror dependency on 15302 with a Position dependency on 65470,
                // the point stored just before.
                ITableRefGradingPoint tableGradingPoint = shapeData.Grading.TableGradingPoint;
                ITableItemRefGradingPoint gradePoint = tableGradingPoint.CreateItem();
                gradePoint.FabricPieceKey = Key16.Parse("65");
                //  Зав
                //  Creating declaration KindMirror (ЗАВ) then write to it
                IGradingPointDependencyRef dependencyMirorKindMirrorer = gradePoint.CreateDependency(GradingPointDependendyKind.Mirror);
                //  Ориентация оси = Ось ордината (Y)
                dependencyMirorKindMirrorer.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                //  Ссылка на базовую точку = ссылка на точку
                dependencyMirorKindMirrorer.KindMirrorGradingPointMirrored = new Key16(15302);
                //   Сохранить ссылку
                gradePoint.AddDependency(dependencyMirorKindMirrorer);
                //     Для каждой точки шаблона: настройка зависимостей
                //      Свойства
                // ShapeTypeControlId = Id управляющей контрольной ФЭ (для ОБРАЗМ )
                gradePoint.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                //  Creating declaration KindPosition (НУК) then write to it
                IGradingPointDependencyRef dependencyKindPositionDefault = gradePoint.CreateDependency(GradingPointDependendyKind.Position);
                //#2. Определение ссылки на первую базовую точку:
                dependencyKindPositionDefault.KindPositionGradingPoint = new Key16(65470);
                //  Сохранить ссылку
                gradePoint.AddDependency(dependencyKindPositionDefault);
                //      Key = уникальный ключ
                gradePoint.Key = new Key16(15301);
                tableGradingPoint.AddOrSet(gradePoint);
            }
            {
                ITableRefGradingPoint tableGradingPoint = shapeData.Grading.TableGradingPoint;
                ITableItemRefGradingPoint gradePoint = tableGradingPoint.CreateItem();
                gradePoint.FabricPieceKey = Key16.Parse("65");
                //  Зав
                //  Creating declaration KindMirror (ЗАВ) then write to it
                IGradingPointDependencyRef dependencyMirorKindMirrorer = gradePoint.CreateDependency(GradingPointDependendyKind.Mirror);
                //  Ориентация оси = Ось ордината (Y)
                dependencyMirorKindMirrorer.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                //  Ссылка на базовую точку = ссылка на точку
                dependencyMirorKindMirrorer.KindMirrorGradingPointMirrored = new Key16(15304);
                //   Сохранить ссылку
                gradePoint.AddDependency(dependencyMirorKindMirrorer);

                //     Для каждой точки шаблона: настройка зависимостей
                //      Свойства
                // ShapeTypeControlId = Id управляющей контрольной ФЭ (для ОБРАЗМ )
                gradePoint.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                //      Key = уникальный ключ
                gradePoint.Key = Key16.Parse("15303");
                // 15303 mirrors 15304. It is also the VerticalReferenceGradingPointKey of fabric
                // piece 65.
                tableGradingPoint.AddOrSet(gradePoint);
            }
            {
                ITableRefGradingPoint tableGradingPoint = shapeData.Grading.TableGradingPoint;
                ITableItemRefGradingPoint gradePoint = tableGradingPoint.CreateItem();
                gradePoint.FabricPieceKey = Key16.Parse("65");
                //  Зав
                //  Creating declaration KindMirror (ЗАВ) then write to it
                IGradingPointDependencyRef dependencyMirorKindMirrorer = gradePoint.CreateDependency(GradingPointDependendyKind.Mirror);
                //  Ориентация оси = Ось ордината (Y)
                dependencyMirorKindMirrorer.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                //  Ссылка на базовую точку = ссылка на точку
                dependencyMirorKindMirrorer.KindMirrorGradingPointMirrored = new Key16(15301);
                //   Сохранить ссылку
                gradePoint.AddDependency(dependencyMirorKindMirrorer);
                //     Для каждой точки шаблона: настройка зависимостей
                //      Свойства
                // ShapeTypeControlId = Id управляющей контрольной ФЭ (для ОБРАЗМ )
                gradePoint.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                //      Key = уникальный ключ
                gradePoint.Key = Key16.Parse("15302");
                // 15302 points back at 15301.
                tableGradingPoint.AddOrSet(gradePoint);
            }
            {
                ITableRefGradingPoint tableGradingPoint = shapeData.Grading.TableGradingPoint;
                ITableItemRefGradingPoint gradePoint = tableGradingPoint.CreateItem();
                gradePoint.FabricPieceKey = Key16.Parse("65");
                //  Зав
                //  Creating declaration KindMirror (ЗАВ) then write to it
                IGradingPointDependencyRef dependencyMirorKindMirrorer = gradePoint.CreateDependency(GradingPointDependendyKind.Mirror);
                //  Ориентация оси = Ось ордината (Y)
                dependencyMirorKindMirrorer.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                //  Ссылка на базовую точку = ссылка на точку
                dependencyMirorKindMirrorer.KindMirrorGradingPointMirrored = new Key16(15303);
                //   Сохранить ссылку
                gradePoint.AddDependency(dependencyMirorKindMirrorer);

                //     Для каждой точки шаблона: настройка зависимостей
                //      Свойства
                // ShapeTypeControlId = Id управляющей контрольной ФЭ (для ОБРАЗМ )
                gradePoint.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                //      Key = уникальный ключ
                gradePoint.Key = Key16.Parse("15304");

                // 15304 points back at 15303.
                tableGradingPoint.AddOrSet(gradePoint);
            }
            {
                ITableRefGradingPoint tableGradingPoint = shapeData.Grading.TableGradingPoint;
                ITableItemRefGradingPoint gradePoint = tableGradingPoint.CreateItem();
                gradePoint.FabricPieceKey = Key16.Parse("65");
                //  Зав
                //  Creating declaration KindMirror (ЗАВ) then write to it
                IGradingPointDependencyRef dependencyMirorKindMirrorer = gradePoint.CreateDependency(GradingPointDependendyKind.Mirror);
                //  Ориентация оси = Ось ордината (Y)
                dependencyMirorKindMirrorer.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                //  Ссылка на базовую точку = ссылка на точку
                dependencyMirorKindMirrorer.KindMirrorGradingPointMirrored = new Key16(15306);
                //   Сохранить ссылку
                gradePoint.AddDependency(dependencyMirorKindMirrorer);
                //     Для каждой точки шаблона: настройка зависимостей
                //      Свойства
                // ShapeTypeControlId = Id управляющей контрольной ФЭ (для ОБРАЗМ )
                gradePoint.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                //      Key = уникальный ключ
                gradePoint.Key = Key16.Parse("15305");
                // 15305 mirrors 15306.
                tableGradingPoint.AddOrSet(gradePoint);
            }
            {
                ITableRefGradingPoint tableGradingPoint = shapeData.Grading.TableGradingPoint;
                ITableItemRefGradingPoint gradePoint = tableGradingPoint.CreateItem();
                gradePoint.FabricPieceKey = Key16.Parse("65");
                //  Зав
                //  Creating declaration KindMirror (ЗАВ) then write to it
                IGradingPointDependencyRef dependencyMirorKindMirrorer = gradePoint.CreateDependency(GradingPointDependendyKind.Mirror);
                //  Ориентация оси = Ось ордината (Y)
                dependencyMirorKindMirrorer.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                //  Ссылка на базовую точку = ссылка на точку
                dependencyMirorKindMirrorer.KindMirrorGradingPointMirrored = new Key16(15305);
                //   Сохранить ссылку
                gradePoint.AddDependency(dependencyMirorKindMirrorer);
                //     Для каждой точки шаблона: настройка зависимостей
                //      Свойства
                // ShapeTypeControlId = Id управляющей контрольной ФЭ (для ОБРАЗМ )
                gradePoint.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                //      Key = уникальный ключ
                gradePoint.Key = Key16.Parse("15306");
                // 15306 points back at 15305.
                tableGradingPoint.AddOrSet(gradePoint);
            }
            {
                ITableRefGradingPoint tableGradingPoint = shapeData.Grading.TableGradingPoint;
                ITableItemRefGradingPoint gradePoint = tableGradingPoint.CreateItem();
                gradePoint.FabricPieceKey = Key16.Parse("65");
                gradePoint.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");

                //     Для каждой точки шаблона: настройка зависимостей
                //      Свойства
                // ShapeTypeControlId = Id управляющей контрольной ФЭ (для ОБРАЗМ )
                //      Key = уникальный ключ
                gradePoint.Key = Key16.Parse("15307");
                tableGradingPoint.AddOrSet(gradePoint);
            }
            {
                ITableRefGradingPoint tableGradingPoint = shapeData.Grading.TableGradingPoint;
                ITableItemRefGradingPoint gradePoint = tableGradingPoint.CreateItem();
                gradePoint.FabricPieceKey = Key16.Parse("65");
                //     Для каждой точки шаблона: настройка зависимостей
                //      Свойства
                // ShapeTypeControlId = Id управляющей контрольной ФЭ (для ОБРАЗМ )
                gradePoint.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                //      Key = уникальный ключ
                gradePoint.Key = Key16.Parse("15308");
                tableGradingPoint.AddOrSet(gradePoint);
            }
            {
                ITableRefGradingPoint tableGradingPoint = shapeData.Grading.TableGradingPoint;
                ITableItemRefGradingPoint gradePoint = tableGradingPoint.CreateItem();
                gradePoint.FabricPieceKey = Key16.Parse("65");
                gradePoint.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");

                //     Для каждой точки шаблона: настройка зависимостей
                //      Свойства
                // ShapeTypeControlId = Id управляющей контрольной ФЭ (для ОБРАЗМ )
                //      Key = уникальный ключ
                gradePoint.Key = Key16.Parse("15310");
                tableGradingPoint.AddOrSet(gradePoint);
            }
            
            {
                // Piece 67 follows the piece-65 layout. 65468 takes the role of 65470, getting its
                // position from 17301, and 17301 takes its position back from 65468.
                ITableRefGradingPoint tableGradingPoint = shapeData.Grading.TableGradingPoint;
                ITableItemRefGradingPoint gradePoint = tableGradingPoint.CreateItem();
                gradePoint.FabricPieceKey = Key16.Parse("67");
                //  ФЭ = Общий вырез
                gradePoint.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                //  Проецирование = снизу
                gradePoint.OriginKind = OriginKind.Top;
                //  Creating declaration KindPosition (НУК) then write to it
                IGradingPointDependencyRef dependencyKindPositionDefault = gradePoint.CreateDependency(GradingPointDependendyKind.Position);
                //#1. Определение ссылки на первую базовую точку:
                dependencyKindPositionDefault.KindPositionGradingPoint = new Key16(17301);
                //  Сохранить ссылку
                gradePoint.AddDependency(dependencyKindPositionDefault);
                // Mark 1 of single shape 4 is placed on 65468.
                gradePoint.Key = Key16.Parse("65468");
                // Stores 65468.
                tableGradingPoint.AddOrSet(gradePoint);
            }
            {
                ITableRefGradingPoint tableGradingPoint = shapeData.Grading.TableGradingPoint;
                ITableItemRefGradingPoint gradePoint = tableGradingPoint.CreateItem();
                gradePoint.FabricPieceKey = Key16.Parse("67");
                //  Зав
                //  Creating declaration KindMirror (ЗАВ) then write to it
                IGradingPointDependencyRef dependencyMirorKindMirrorer = gradePoint.CreateDependency(GradingPointDependendyKind.Mirror);
                //  Ориентация оси = Ось ордината (Y)
                dependencyMirorKindMirrorer.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                //  Ссылка на базовую точку = ссылка на точку
                dependencyMirorKindMirrorer.KindMirrorGradingPointMirrored = new Key16(17302);
                //   Сохранить ссылку
                gradePoint.AddDependency(dependencyMirorKindMirrorer);
                //     Для каждой точки шаблона: настройка зависимостей
                //      Свойства
                // ShapeTypeControlId = Id управляющей контрольной ФЭ (для ОБРАЗМ )
                gradePoint.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                //      Key = уникальный ключ

                //  Creating declaration KindPosition (НУК) then write to it
                IGradingPointDependencyRef dependencyKindPositionDefault = gradePoint.CreateDependency(GradingPointDependendyKind.Position);
                //#2. Определение ссылки на первую базовую точку:
                dependencyKindPositionDefault.KindPositionGradingPoint = new Key16(65468);
                //  Сохранить ссылку
                gradePoint.AddDependency(dependencyKindPositionDefault);
                // 17301 mirrors 17302 and takes its position from 65468.
                gradePoint.Key = Key16.Parse("17301");

                // Stores 17301.
                tableGradingPoint.AddOrSet(gradePoint);
            }
            {
                ITableRefGradingPoint tableGradingPoint = shapeData.Grading.TableGradingPoint;
                ITableItemRefGradingPoint gradePoint = tableGradingPoint.CreateItem();
                gradePoint.FabricPieceKey = Key16.Parse("67");
                //  Зав
                //  Creating declaration KindMirror (ЗАВ) then write to it
                IGradingPointDependencyRef dependencyMirorKindMirrorer = gradePoint.CreateDependency(GradingPointDependendyKind.Mirror);
                //  Ориентация оси = Ось ордината (Y)
                dependencyMirorKindMirrorer.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                //  Ссылка на базовую точку = ссылка на точку
                dependencyMirorKindMirrorer.KindMirrorGradingPointMirrored = new Key16(17304);
                //   Сохранить ссылку
                gradePoint.AddDependency(dependencyMirorKindMirrorer);
                //     Для каждой точки шаблона: настройка зависимостей
                //      Свойства
                // ShapeTypeControlId = Id управляющей контрольной ФЭ (для ОБРАЗМ )
                gradePoint.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                //      Key = уникальный ключ
                gradePoint.Key = Key16.Parse("17303");
                // 17303 mirrors 17304 and is the vertical reference of fabric piece 67.
                tableGradingPoint.AddOrSet(gradePoint);
            }
            {
                ITableRefGradingPoint tableGradingPoint = shapeData.Grading.TableGradingPoint;
                ITableItemRefGradingPoint gradePoint = tableGradingPoint.CreateItem();
                gradePoint.FabricPieceKey = Key16.Parse("67");
                //  Зав
                //  Creating declaration KindMirror (ЗАВ) then write to it
                IGradingPointDependencyRef dependencyMirorKindMirrorer = gradePoint.CreateDependency(GradingPointDependendyKind.Mirror);
                //  Ориентация оси = Ось ордината (Y)
                dependencyMirorKindMirrorer.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                //  Ссылка на базовую точку = ссылка на точку
                dependencyMirorKindMirrorer.KindMirrorGradingPointMirrored = new Key16(17301);
                //   Сохранить ссылку
                gradePoint.AddDependency(dependencyMirorKindMirrorer);

                //     Для каждой точки шаблона: настройка зависимостей
                //      Свойства
                // ShapeTypeControlId = Id управляющей контрольной ФЭ (для ОБРАЗМ )
                gradePoint.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                //      Key = уникальный ключ
                gradePoint.Key = Key16.Parse("17302");
                // 17302 points back at 17301.
                tableGradingPoint.AddOrSet(gradePoint);

            }
            {
                ITableRefGradingPoint tableGradingPoint = shapeData.Grading.TableGradingPoint;
                ITableItemRefGradingPoint gradePoint = tableGradingPoint.CreateItem();
                gradePoint.FabricPieceKey = Key16.Parse("67");
                //  Зав
                //  Creating declaration KindMirror (ЗАВ) then write to it
                IGradingPointDependencyRef dependencyMirorKindMirrorer = gradePoint.CreateDependency(GradingPointDependendyKind.Mirror);
                //  Ориентация оси = Ось ордината (Y)
                dependencyMirorKindMirrorer.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                //  Ссылка на базовую точку = ссылка на точку
                dependencyMirorKindMirrorer.KindMirrorGradingPointMirrored = new Key16(17303);
                //   Сохранить ссылку
                gradePoint.AddDependency(dependencyMirorKindMirrorer);

                //     Для каждой точки шаблона: настройка зависимостей
                //      Свойства
                // ShapeTypeControlId = Id управляющей контрольной ФЭ (для ОБРАЗМ )
                gradePoint.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                //      Key = уникальный ключ
                gradePoint.Key = Key16.Parse("17304");
                // 17304 points back at 17303.
                tableGradingPoint.AddOrSet(gradePoint);
            }
            {
                ITableRefGradingPoint tableGradingPoint = shapeData.Grading.TableGradingPoint;
                ITableItemRefGradingPoint gradePoint = tableGradingPoint.CreateItem();
                gradePoint.FabricPieceKey = Key16.Parse("67");
                //  Зав
                //  Creating declaration KindMirror (ЗАВ) then write to it
                IGradingPointDependencyRef dependencyMirorKindMirrorer = gradePoint.CreateDependency(GradingPointDependendyKind.Mirror);
                //  Ориентация оси = Ось ордината (Y)
                dependencyMirorKindMirrorer.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                //  Ссылка на базовую точку = ссылка на точку
                dependencyMirorKindMirrorer.KindMirrorGradingPointMirrored = new Key16(17306);
                //   Сохранить ссылку
                gradePoint.AddDependency(dependencyMirorKindMirrorer);

                //     Для каждой точки шаблона: настройка зависимостей
                //      Свойства
                // ShapeTypeControlId = Id управляющей контрольной ФЭ (для ОБРАЗМ )
                gradePoint.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                //      Key = уникальный ключ
                gradePoint.Key = Key16.Parse("17305");
                // 17305 mirrors 17306.
                tableGradingPoint.AddOrSet(gradePoint);
            }
            {
                ITableRefGradingPoint tableGradingPoint = shapeData.Grading.TableGradingPoint;
                ITableItemRefGradingPoint gradePoint = tableGradingPoint.CreateItem();
                gradePoint.FabricPieceKey = Key16.Parse("67");
                //  Зав
                //  Creating declaration KindMirror (ЗАВ) then write to it
                IGradingPointDependencyRef dependencyMirorKindMirrorer = gradePoint.CreateDependency(GradingPointDependendyKind.Mirror);
                //  Ориентация оси = Ось ордината (Y)
                dependencyMirorKindMirrorer.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                //  Ссылка на базовую точку = ссылка на точку
                dependencyMirorKindMirrorer.KindMirrorGradingPointMirrored = new Key16(17305);
                //   Сохранить ссылку
                gradePoint.AddDependency(dependencyMirorKindMirrorer);

                //     Для каждой точки шаблона: настройка зависимостей
                //      Свойства
                // ShapeTypeControlId = Id управляющей контрольной ФЭ (для ОБРАЗМ )
                gradePoint.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                //      Key = уникальный ключ
                gradePoint.Key = Key16.Parse("17306");
                // 17306 points back at 17305.
                tableGradingPoint.AddOrSet(gradePoint);
            }
            {
                // On piece 65, 15307 and 15308 have no dependencies, but here 17307 and 17308 are
                // a mirrored pair.
                ITableRefGradingPoint tableGradingPoint = shapeData.Grading.TableGradingPoint;
                ITableItemRefGradingPoint gradePoint = tableGradingPoint.CreateItem();
                gradePoint.FabricPieceKey = Key16.Parse("67");
                //  Зав
                //  Creating declaration KindMirror (ЗАВ) then write to it
                IGradingPointDependencyRef dependencyMirorKindMirrorer = gradePoint.CreateDependency(GradingPointDependendyKind.Mirror);
                //  Ориентация оси = Ось ордината (Y)
                dependencyMirorKindMirrorer.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                //  Ссылка на базовую точку = ссылка на точку
                dependencyMirorKindMirrorer.KindMirrorGradingPointMirrored = new Key16(17308);
                //   Сохранить ссылку
                gradePoint.AddDependency(dependencyMirorKindMirrorer);

                //     Для каждой точки шаблона: настройка зависимостей
                //      Свойства
                // ShapeTypeControlId = Id управляющей контрольной ФЭ (для ОБРАЗМ )
                gradePoint.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                //      Key = уникальный ключ
                gradePoint.Key = Key16.Parse("17307");
                // 17307 mirrors 17308.
                tableGradingPoint.AddOrSet(gradePoint);

            }
            {
                ITableRefGradingPoint tableGradingPoint = shapeData.Grading.TableGradingPoint;
                ITableItemRefGradingPoint gradePoint = tableGradingPoint.CreateItem();
                gradePoint.FabricPieceKey = Key16.Parse("67");
                //  Зав
                //  Creating declaration KindMirror (ЗАВ) then write to it
                IGradingPointDependencyRef dependencyMirorKindMirrorer = gradePoint.CreateDependency(GradingPointDependendyKind.Mirror);
                //  Ориентация оси = Ось ордината (Y)
                dependencyMirorKindMirrorer.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                //  Ссылка на базовую точку = ссылка на точку
                dependencyMirorKindMirrorer.KindMirrorGradingPointMirrored = new Key16(17307);
                //   Сохранить ссылку
                gradePoint.AddDependency(dependencyMirorKindMirrorer);

                //     Для каждой точки шаблона: настройка зависимостей
                //      Свойства
                // ShapeTypeControlId = Id управляющей контрольной ФЭ (для ОБРАЗМ )
                gradePoint.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                //      Key = уникальный ключ
                gradePoint.Key = Key16.Parse("17308");

                // 17308 points back at 17307. This completes all nine piece-67 points: 65468 and
                // 17301 to 17308.
                tableGradingPoint.AddOrSet(gradePoint);
            }

            #endregion TableGradingPoint

            //
            //5.TableFabricPiece
            //
            #region TableFabricPiece
            {
                // The fabric-piece rows are stored after the dimensionings and grading points that
                // already carry their keys 65 and 67.
                ITableRefFabricPiece tableFabricPieces = shapeData.Grading.TableFabricPiece;
                ITableItemRefFabricPiece fabricPiece = tableFabricPieces.CreateItem();
                //  ФЭ = Хвостик
                fabricPiece.ShapeKind = SingleShapeKind.TailPiece;
                //  вырез => а ИЛИ б ИЛИ в
                fabricPiece.PositionAtBody = SingleShapePositionAtBody.Upper;
                //  Управляющая ФЭ 
                fabricPiece.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                //  Ограничительная отметка = Пройма спин
                fabricPiece.VerticalReferenceGradingPointKey = Key16.Parse("15303");
                
                //  ВЯ соединительного ряда = [Длина соединительной нити]
                fabricPiece.LinkingRowStitchLengthKey = new Key16(4200);
                
                //  Положение соединительной нити = Сверху спины (А)
                fabricPiece.LinkingRowPosition = LinkingRowPositionKind.UpAtBack;
                //  Ряды защитные = Общий вырез
                fabricPiece.ProtectionRowsRef.WithCombKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("89daf70e-31a5-471b-acd0-0c801bcc22b1");
                //  Ряды защитные = б/Обший вр
                fabricPiece.ProtectionRowsRef.WithoutCombKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("bc9b7399-2988-4d39-b70c-bdb283586409");
                
                //  ФЭ для заполнения хвостика = ~Заполнение кулирования
                fabricPiece.FillKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("2d8cf4ba-6604-4f39-aeac-216c032b581c");
                
                // Key 65 is the FabricPieceKey of dimensionings 18265, 7665, 16565 and 6265, of
                // the 153xx grading points, and of single shape 3 created later.
                fabricPiece.Key = Key16.Parse("65");
                // Name is given as a gid:{...} string, like Description on the measurement and
                // formulas.
                fabricPiece.Name = "gid:{933953e6-e20e-4230-9eb8-803adc0381a0}";
                tableFabricPieces.AddOrSet(fabricPiece);
            }
            {
                // The piece-67 row copies the piece-65 row with three differences: it leaves
                // PositionAtBody unset, sets CountOfPiecesToKnit to 2, and uses 17303 as its
                // vertical reference.
                ITableRefFabricPiece tableFabricPieces = shapeData.Grading.TableFabricPiece;
                ITableItemRefFabricPiece fabricPiece = tableFabricPieces.CreateItem();
                //  ФЭ = Хвостик
                fabricPiece.ShapeKind = SingleShapeKind.TailPiece;
                //  Управляющая ФЭ
                fabricPiece.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                //  Ограничительная отметка = Пройма спин
                fabricPiece.VerticalReferenceGradingPointKey = Key16.Parse("17303");
                
                //  Кол-во заготовок = 2
                fabricPiece.CountOfPiecesToKnit = 2;

                //  ВЯ соединительного ряда = [Длина соединительной нити]
                fabricPiece.LinkingRowStitchLengthKey = Key16.Parse("4200");
                
                //  Положение соединительной нити = Сверху спины (А)
                fabricPiece.LinkingRowPosition = LinkingRowPositionKind.UpAtBack;
                // Ряды защитные = Общий вырез
                fabricPiece.ProtectionRowsRef.WithCombKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("89daf70e-31a5-471b-acd0-0c801bcc22b1");
                //  Ряды защитные = б/Обший вр
                fabricPiece.ProtectionRowsRef.WithoutCombKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("bc9b7399-2988-4d39-b70c-bdb283586409");
                //  ФЭ для заполнения хвостика = ~Заполнение кулирования
                fabricPiece.FillKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("2d8cf4ba-6604-4f39-aeac-216c032b581c");
                // Key 67 ties this row to dimensionings 7667, 18967 and 6267, the 173xx grading
                // points and single shape 4.
                fabricPiece.Key = Key16.Parse("67");
                // Its own gid name string.
                fabricPiece.Name = "gid:{a02681f2-7730-44b7-a90d-eacadef83e1b}";
                tableFabricPieces.AddOrSet(fabricPiece);
            }
            #endregion TableFabricPiece

            #region meta
            // Reads any existing MeasurementSequence entry so that the four formula keys are
            // appended to it rather than replacing it.
            CustomMetaDataItem metaData = shapeData.MetaData.GetCustomMetaData("MeasurementSequence");
            // If there is no entry yet, a new item with an empty List<Key16> is built here. It is
            // not stored yet; only its list is used below.
            if (metaData == null)
            {
                metaData = new CustomMetaDataItem { Value = new List<Key16>() };
            }

            // An existing entry's Value has to be a List<Key16>. The as cast turns any other type
            // into null, and the AddRange call below would then throw a NullReferenceException.
            var listKeys = metaData.Value as List<Key16>;
            // The four formula keys, in the order the formulas were created. For example, an
            // existing list of two keys grows to six. Keys already present are not skipped, so a
            // second run on the same collection would list them twice.
            var listToAdd = new List<Key16>
            {
                new Key16(16500),
                new Key16(18200),
                new Key16(18300),
                new Key16(18900),
            };
            listKeys.AddRange(listToAdd);
            // Stores the list under the same name, wrapped in a new CustomMetaDataItem. This
            // covers both the case where the entry was missing and the case where it already
            // existed.
            shapeData.MetaData.SetCustomMetaData("MeasurementSequence", new CustomMetaDataItem { Value = listKeys });
            #endregion

            //
            //  ShapeSizes
            //  
            //
            //     Или добавляем необходимые нам размер или работаем с базовым
            //
            IShapeSizeData basicSize = shapeData.ShapeSizes.FirstOrDefault(size => size.Id == new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"));
            // The lookup just above uses the same Guid written into SelectedShapeSizeId and into
            // every size-specific row. A new size named M is created only when no size has that
            // Id.
            if (basicSize == null)
            {
                // CreateShapeSize is given the name M. IsBase and the Id are set right after, and
                // the Id has to equal the literal Guid above so that the grading size rows and the
                // geometry refer to the same size.
                basicSize = shapeData.CreateShapeSize("M");
                basicSize.IsBase = true;
                basicSize.Id = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            }
            //      -Id( Guid) должен быть одинаковым во всех таблицах
            
            #region SignleShape1
            //
            //  *SignleShape 1.1
            //  !Работаем с каждым SingleShape отдельно вначале(блок info->SignleShape1)
            //   Base Element
            ISingleShapeData singleShape1 = basicSize.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 51);
            // The base size must already contain a single shape for fabric piece 51. If it does
            // not, FirstOrDefault returns null and this line throws a NullReferenceException.
            IShapeElementData singleShapeElement1 = singleShape1.BaseShapeElement;

            // Picks as anchor the first existing line key that is a multiple of 200, such as 30200
            // or 36400, but not 30100 or 36300. In this template the right-half lines use keys of
            // that kind. If no key matches, FirstOrDefault returns the default Key16 value.
            Key16 firstShapeLKey = singleShapeElement1.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0);
            // The left-hand keys 36100, 36300 and 36500 are inserted relative to that anchor, each
            // call passing false as the last argument. Their final order depends on how
            // InsertShapeLineKey places a key beside the anchor.
            singleShapeElement1.InsertShapeLineKey(new Key16(36100), firstShapeLKey, false);
            singleShapeElement1.InsertShapeLineKey(new Key16(36300), firstShapeLKey, false);
            singleShapeElement1.InsertShapeLineKey(new Key16(36500), firstShapeLKey, false);

            // The right-hand keys 36200, 36400 and 36600 are appended at the end rather than
            // inserted.
            singleShapeElement1.AddShapeLineKey(new Key16(36200));
            singleShapeElement1.AddShapeLineKey(new Key16(36400));
            singleShapeElement1.AddShapeLineKey(new Key16(36600));


            //
            //  TableShapeLine
            //
            #region ShapeLine
            ITableRefShapeLine shapeLinesTable1 = singleShape1.TableShapeLine;
            // Each key added to the element above gets exactly one row in this shape's own line
            // table. The six rows use keys 36100 to 36600, the same numbers single shape 2 uses in
            // its separate table.
            ITableItemRefShapeLine shapeLine = shapeLinesTable1.CreateItem();
            shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLine.LineSteppingXInStitches = 0;
            shapeLine.LineSteppingYInStitches = 0;
            shapeLine.SteppingFactor = 0;
            // -9 stitches against -3 cm is 3 stitches per cm, the same ratio as the bind-off rows'
            // -12 and -4 below.
            shapeLine.LineSizeXInStitches = -9;
            shapeLine.LineSizeYInStitches = 0;
            shapeLine.LineSizeXInCm = -3;
            shapeLine.LineSizeYInCm = 0;
            shapeLine.SteppingFactorHandKnitting = 0;
            // WithoutFunction here. The 36300/36400 rows use Narrowing, and the 36500/36600 rows
            // use BindOff.
            shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
            // 1361 is the piece-51 point that mirrors 1362, which the matching right-hand row
            // 36200 uses.
            shapeLine.GradingPointKey = Key16.Parse("1361");
            shapeLine.Key = new Key16(36100);
            // In this shape the left-hand rows share one color string and the right-hand rows
            // share another.
            shapeLine.ItemColor = new DataColor("#ffc04000");

            shapeLinesTable1.AddOrSet(shapeLine);

            shapeLine = shapeLinesTable1.CreateItem();
            shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            // RightHalf marks 36200 as the right-hand twin of 36100. Apart from this setting, the
            // grading point, the key and the color, the two rows are the same.
            shapeLine.LineLocationForMainLine = LineLocation.RightHalf;
            shapeLine.LineSteppingXInStitches = 0;
            shapeLine.LineSteppingYInStitches = 0;
            shapeLine.SteppingFactor = 0;
            shapeLine.LineSizeXInStitches = -9;
            shapeLine.LineSizeYInStitches = 0;
            shapeLine.LineSizeXInCm = -3;
            shapeLine.LineSizeYInCm = 0;
            shapeLine.SteppingFactorHandKnitting = 0;
            shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
            shapeLine.GradingPointKey = Key16.Parse("1362");
            shapeLine.Key = new Key16(36200);
            shapeLine.ItemColor = new DataColor("#ff8c632b");
            shapeLinesTable1.AddOrSet(shapeLine);
            shapeLine = shapeLinesTable1.CreateItem();
            // JCurve with Narrowing, unlike the angular rows around it. The X and Y stitch sizes
            // differ (-8 and -9), while both cm sizes are -2.169.
            shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
            shapeLine.LineSteppingXInStitches = 0;
            shapeLine.LineSteppingYInStitches = 0;
            shapeLine.SteppingFactor = 0;
            shapeLine.LineSizeXInStitches = -8;
            shapeLine.LineSizeYInStitches = -9;
            shapeLine.LineSizeXInCm = -2.169;
            shapeLine.LineSizeYInCm = -2.169;
            shapeLine.SteppingFactorHandKnitting = 0;
            shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
            // IsDynamicLineFunction is set on every Narrowing and BindOff row of this shape, but
            // not on the two WithoutFunction rows.
            shapeLine.IsDynamicLineFunction = true;
            shapeLine.GradingPointKey = Key16.Parse("1363");
            // Narrowing parameters: step width 2, minimum step height 2, and minimum step height
            // at the end 2. Single shape 2 uses 4 for the last one.
            shapeLine.CurveParameterForMainLine.StepWidthNarrowing = 2;
            shapeLine.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
            shapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 2;
            shapeLine.Key = new Key16(36300);
            shapeLine.ItemColor = new DataColor("#ffc04000");

            shapeLinesTable1.AddOrSet(shapeLine);

            shapeLine = shapeLinesTable1.CreateItem();
            shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
            // Right-hand twin of 36300, on point 1364.
            shapeLine.LineLocationForMainLine = LineLocation.RightHalf;
            shapeLine.LineSteppingXInStitches = 0;
            shapeLine.LineSteppingYInStitches = 0;
            shapeLine.SteppingFactor = 0;
            shapeLine.LineSizeXInStitches = -8;
            shapeLine.LineSizeYInStitches = -9;
            shapeLine.LineSizeXInCm = -2.169;
            shapeLine.LineSizeYInCm = -2.169;
            shapeLine.SteppingFactorHandKnitting = 0;
            shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
            shapeLine.IsDynamicLineFunction = true;
            // 1364 mirrors 1363, the point of the left-hand row.
            shapeLine.GradingPointKey = Key16.Parse("1364");
            shapeLine.CurveParameterForMainLine.StepWidthNarrowing = 2;
            shapeLine.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
            shapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 2;
            shapeLine.Key = new Key16(36400);
            shapeLine.ItemColor = new DataColor("#ff8c632b");
            shapeLinesTable1.AddOrSet(shapeLine);


            shapeLine = shapeLinesTable1.CreateItem();
            shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLine.LineSteppingXInStitches = 0;
            shapeLine.LineSteppingYInStitches = 0;
            shapeLine.SteppingFactor = 0;
            // -12 stitches against -4 cm, again 3 stitches per cm.
            shapeLine.LineSizeXInStitches = -12;
            shapeLine.LineSizeYInStitches = 0;
            shapeLine.LineSizeXInCm = -4;
            shapeLine.LineSizeYInCm = 0;
            shapeLine.SteppingFactorHandKnitting = 0;
            // BindOff rows name the knitting element used for the bind-off. Both rows of this
            // shape share one Guid, and single shape 2 uses a different one.
            shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
            shapeLine.IsDynamicLineFunction = true;
            shapeLine.BindOffKnittingElement = UnionKeKeyOrId.Parse("ae9bad31-0736-454a-b00b-976460f0585b");
            // 1365 mirrors 1366.
            shapeLine.GradingPointKey = Key16.Parse("1365");
            shapeLine.Key = new Key16(36500);
            shapeLine.ItemColor = new DataColor("#ffc04000");
            shapeLinesTable1.AddOrSet(shapeLine);

            shapeLine = shapeLinesTable1.CreateItem();
            shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            // Right-hand twin of 36500, on point 1366. This is the last of the six rows.
            shapeLine.LineLocationForMainLine = LineLocation.RightHalf;
            shapeLine.LineSteppingXInStitches = 0;
            shapeLine.LineSteppingYInStitches = 0;
            shapeLine.SteppingFactor = 0;
            shapeLine.LineSizeXInStitches = -12;
            shapeLine.LineSizeYInStitches = 0;
            shapeLine.LineSizeXInCm = -4;
            shapeLine.LineSizeYInCm = 0;
            shapeLine.SteppingFactorHandKnitting = 0;
            shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
            shapeLine.IsDynamicLineFunction = true;
            shapeLine.BindOffKnittingElement = UnionKeKeyOrId.Parse("ae9bad31-0736-454a-b00b-976460f0585b");
            shapeLine.GradingPointKey = Key16.Parse("1366");
            shapeLine.Key = new Key16(36600);
            shapeLine.ItemColor = new DataColor("#ff8c632b");
            shapeLinesTable1.AddOrSet(shapeLine);
            #endregion ShapeLine
            #endregion SignleShape1
            
            #region SingleShape 2
            //
            //  SingleShape 1.2
            //  !Работаем с каждым SingleShape отдельно вначале(блок info->SignleShape1)
            //   Base Element
            ISingleShapeData singleShape2 = basicSize.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 52);
            // Same requirement as for piece 51: a single shape for piece 52 must already exist in
            // the base size, or the next line throws.
            IShapeElementData singleShapeElement2 = singleShape2.BaseShapeElement;
            // The anchor is chosen by the same multiple-of-200 rule as for piece 51.
            Key16 firstShapeLKey2 = singleShapeElement2.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0);
            // The same three left-hand keys are inserted, but in the opposite call order to the
            // piece-51 shape: 36500, 36300, 36100.
            singleShapeElement2.InsertShapeLineKey(new Key16(36500), firstShapeLKey2, false);
            singleShapeElement2.InsertShapeLineKey(new Key16(36300), firstShapeLKey2, false);
            singleShapeElement2.InsertShapeLineKey(new Key16(36100), firstShapeLKey2, false);

            // The right-hand keys are appended as 36600, 36400, 36200, again reversed compared
            // with piece 51.
            singleShapeElement2.AddShapeLineKey(new Key16(36600));
            singleShapeElement2.AddShapeLineKey(new Key16(36400));
            singleShapeElement2.AddShapeLineKey(new Key16(36200));

            //
            //  TableShapeLine
            //
            #region ShapeLine
            ITableRefShapeLine shapeLinesTable2 = singleShape2.TableShapeLine;
            // The rows on piece 52 reuse the numbers 36100 to 36600 with different geometry. Here
            // 36500/36600 narrow, 36300/36400 bind off, and 36100/36200 are straight vertical
            // lines.
            shapeLine = shapeLinesTable2.CreateItem();
            shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
            shapeLine.LineSteppingXInStitches = 0;
            shapeLine.LineSteppingYInStitches = 0;
            shapeLine.SteppingFactor = 0;
            // -10 stitches in X against -2.5 cm, and -10 in Y against -2 cm. So X and Y use
            // different stitch-per-cm ratios here: 4 and 5.
            shapeLine.LineSizeXInStitches = -10;
            shapeLine.LineSizeYInStitches = -10;
            shapeLine.LineSizeXInCm = -2.5;
            shapeLine.LineSizeYInCm = -2;
            shapeLine.SteppingFactorHandKnitting = 0;
            shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
            shapeLine.IsDynamicLineFunction = true;
            shapeLine.GradingPointKey = Key16.Parse("2365");
            shapeLine.CurveParameterForMainLine.StepWidthNarrowing = 2;
            shapeLine.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
            // MinStepHeightAtEnd is 4 here, against 2 on piece 51.
            shapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 4;
            shapeLine.Key = new Key16(36500);
            shapeLine.ItemColor = new DataColor("#ff80c0c0");
            shapeLinesTable2.AddOrSet(shapeLine);

            shapeLine = shapeLinesTable2.CreateItem();
            shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
            // Right-hand twin of 36500, on 2366.
            shapeLine.LineLocationForMainLine = LineLocation.RightHalf;
            shapeLine.LineSteppingXInStitches = 0;
            shapeLine.LineSteppingYInStitches = 0;
            shapeLine.SteppingFactor = 0;
            shapeLine.LineSizeXInStitches = -10;
            shapeLine.LineSizeYInStitches = -10;
            shapeLine.LineSizeXInCm = -2.5;
            shapeLine.LineSizeYInCm = -2;
            shapeLine.SteppingFactorHandKnitting = 0;
            shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
            shapeLine.IsDynamicLineFunction = true;
            shapeLine.GradingPointKey = Key16.Parse("2366");
            shapeLine.CurveParameterForMainLine.StepWidthNarrowing = 2;
            shapeLine.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
            shapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 4;
            shapeLine.Key = new Key16(36600);
            // The narrowing pair 36500/36600 uses two color strings that no other row of this
            // shape uses.
            shapeLine.ItemColor = new DataColor("#ffff40c0");
            shapeLinesTable2.AddOrSet(shapeLine);

            shapeLine = shapeLinesTable2.CreateItem();
            shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLine.LineSteppingXInStitches = 0;
            // LineSteppingYInStitches is 38 on the four bind-off and vertical rows. SteppingFactor
            // is left unset on these rows, while the narrowing rows above set it to 0.
            shapeLine.LineSteppingYInStitches = 38;
            shapeLine.LineSizeXInStitches = -8;
            shapeLine.LineSizeYInStitches = 0;
            // -8 stitches against -2.8 cm.
            shapeLine.LineSizeXInCm = -2.8;
            shapeLine.LineSizeYInCm = 0;
            shapeLine.SteppingFactorHandKnitting = 0;
            shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
            shapeLine.IsDynamicLineFunction = true;
            // A different bind-off knitting element from the one used on piece 51.
            shapeLine.BindOffKnittingElement = UnionKeKeyOrId.Parse("a25a32c6-7a75-421e-9728-eeb5aa642bc3");
            // 2363 mirrors 2364, the point of the right-hand twin 36400.
            shapeLine.GradingPointKey = Key16.Parse("2363");
            shapeLine.Key = new Key16(36300);
            shapeLine.ItemColor = new DataColor("#ffc04000");
            shapeLinesTable2.AddOrSet(shapeLine);

            shapeLine = shapeLinesTable2.CreateItem();
            shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLine.LineLocationForMainLine = LineLocation.RightHalf;
            shapeLine.LineSteppingXInStitches = 0;
            shapeLine.LineSteppingYInStitches = 38;
            shapeLine.LineSizeXInStitches = -8;
            shapeLine.LineSizeYInStitches = 0;
            shapeLine.LineSizeXInCm = -2.8;
            shapeLine.LineSizeYInCm = 0;
            shapeLine.SteppingFactorHandKnitting = 0;
            shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
            shapeLine.IsDynamicLineFunction = true;
            shapeLine.BindOffKnittingElement = UnionKeKeyOrId.Parse("a25a32c6-7a75-421e-9728-eeb5aa642bc3");
            // 2364 also takes its position from 65483 through its Position dependency.
            shapeLine.GradingPointKey = Key16.Parse("2364");
            shapeLine.Key = new Key16(36400);
            shapeLine.ItemColor = new DataColor("#ff8c632b");
            shapeLinesTable2.AddOrSet(shapeLine);

            // A vertical line: X size 0 and Y size -36 stitches, or -12 cm, which is 3 stitches
            // per cm. No ShapeLineFunctionType is set on this row or on its twin.
            shapeLine = shapeLinesTable2.CreateItem();
            shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLine.LineSteppingXInStitches = 0;
            shapeLine.LineSteppingYInStitches = 38;
            shapeLine.LineSizeXInStitches = 0;
            shapeLine.LineSizeYInStitches = -36;
            shapeLine.LineSizeXInCm = 0;
            shapeLine.LineSizeYInCm = -12;
            shapeLine.SteppingFactorHandKnitting = 0;
            shapeLine.IsDynamicLineFunction = true;
            // 2361 mirrors 2362, the point of the twin row 36200.
            shapeLine.GradingPointKey = Key16.Parse("2361");
            shapeLine.Key = new Key16(36100);
            shapeLine.ItemColor = new DataColor("#ffc04000");

            shapeLinesTable2.AddOrSet(shapeLine);
            shapeLine = shapeLinesTable2.CreateItem();
            shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLine.LineLocationForMainLine = LineLocation.RightHalf;
            shapeLine.LineSteppingXInStitches = 0;
            shapeLine.LineSteppingYInStitches = 38;
            shapeLine.LineSizeXInStitches = 0;
            shapeLine.LineSizeYInStitches = -36;
            shapeLine.LineSizeXInCm = 0;
            shapeLine.LineSizeYInCm = -12;
            shapeLine.SteppingFactorHandKnitting = 0;
            shapeLine.IsDynamicLineFunction = true;
            // 2362 mirrors 2361 and takes its position from 2302.
            shapeLine.GradingPointKey = Key16.Parse("2362");
            shapeLine.Key = new Key16(36200);
            shapeLine.ItemColor = new DataColor("#ff8c632b");

            // Last row for piece 52. Its six rows match the six keys added to the element.
            shapeLinesTable2.AddOrSet(shapeLine);
            #endregion ShapeLine
            #endregion SingleShape 2

            #region SingleShape 3
            //
            
            //  Работаем с каждым SingleShape отдельно вначале(блок info->SignleShape1)
            //  SingleShape 3
            //  

            //
            //  Сначала Формируется сам ShapeElement (BaseElement)
            //
            ISingleShapeData singleShape3 = shapeData.CreateNewSingleShape(basicSize);
            // Creates the base element of the new single shape. The code reads it through
            // BaseShapeElement a few lines further down.
            singleShape3.CreateBaseShapeElement();

            //
            //  Параметры SingleShape 3
            //
            singleShape3.SetDimension(150.00, 190.00);
            // The shape is marked as grading input.
            singleShape3.ShapeInputType = ShapeInputType.Grading;
            // Piece 65 links this shape to fabric-piece row 65, to its four dimensionings, and to
            // the 153xx grading points.
            singleShape3.FabricPieceKey = Key16.Parse("65");
            
            //  Формируется базовая часть ShapeElement (BaseElement)

            IShapeElementData singleShape3Element = singleShape3.BaseShapeElement;
            // No geometric mirroring. Both halves are described by explicit rows, and the
            // RightHalf rows carry the even-hundred keys.
            singleShape3Element.GeometryMirrorType = MirrorKind.None;

            //
            //  Формируются ShapeLine
            //
            singleShape3Element.AddShapeLineKey(new Key16 (30100));
            // Keys are only appended here, with no anchor. The left-hand keys 30100 to 30700 come
            // first, then the right-hand ones.
            singleShape3Element.AddShapeLineKey(new Key16(30300));
            singleShape3Element.AddShapeLineKey(new Key16(30500));
            singleShape3Element.AddShapeLineKey(new Key16(30700));

            // Right-hand keys 30200 to 30800, plus 31000, an extra right-hand line with no
            // left-hand twin.
            singleShape3Element.AddShapeLineKey(new Key16(30200));
            singleShape3Element.AddShapeLineKey(new Key16(30400));
            singleShape3Element.AddShapeLineKey(new Key16(30600));
            singleShape3Element.AddShapeLineKey(new Key16(30800));
            singleShape3Element.AddShapeLineKey(new Key16(31000));

            #region ShapeLine
            //
            //  TableShapeLine
            //
            ITableRefShapeLine shapeLinesTable = singleShape3.TableShapeLine;
            // Nine rows follow, one for each key added to the element. The FadeOut and
            // StitchLengthBorder assignments at the end of each row are the same on every row of
            // shapes 3 and 4.
            shapeLine = shapeLinesTable.CreateItem();
            shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            // Stepping and size are both 72 stitches in X (24 cm, 3 per cm) with nothing in Y, so
            // the row is a horizontal line from 15301.
            shapeLine.LineSteppingXInStitches = 72;
            shapeLine.LineSteppingYInStitches = 0;
            shapeLine.LineSizeXInStitches = 72;
            shapeLine.LineSizeYInStitches = 0;
            shapeLine.LineSizeXInCm = 24;
            shapeLine.LineSizeYInCm = 0;
            shapeLine.SteppingFactorHandKnitting = 0;
            shapeLine.IsDynamicLineFunction = true;
            // 15301 mirrors 15302, the point of the right-hand twin 30200.
            shapeLine.GradingPointKey = Key16.Parse("15301");
            shapeLine.Key = new Key16(30100);
            shapeLine.FadeOut.Width = 0;
            shapeLine.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
            shapeLine.StitchLengthBorderWidthFront = 0;
            shapeLine.StitchLengthBorderWidthRear = 0;
            shapeLine.StitchLengthBorderKeyFront = Key16.Empty;
            shapeLine.StitchLengthBorderKeyRear = Key16.Empty;
            shapeLinesTable.AddOrSet(shapeLine);


            shapeLine = shapeLinesTable.CreateItem();
            shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLine.LineSteppingXInStitches = 0;
            // A vertical row of 15 stitches (5 cm) on 15303, flagged as the start of the main
            // line. Its right-hand twin 30400 is flagged the same way.
            shapeLine.LineSteppingYInStitches = 15;
            shapeLine.LineSizeXInStitches = 0;
            shapeLine.LineSizeYInStitches = 15;
            shapeLine.LineSizeXInCm = 0;
            shapeLine.LineSizeYInCm = 5;
            shapeLine.SteppingFactorHandKnitting = 0;
            shapeLine.IsDynamicLineFunction = true;
            shapeLine.GradingPointKey = Key16.Parse("15303");
            shapeLine.IsStartForMainLine = true;
            shapeLine.Key = new Key16(30300);
            shapeLine.FadeOut.Width = 0;
            shapeLine.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
            shapeLine.StitchLengthBorderWidthFront = 0;
            shapeLine.StitchLengthBorderWidthRear = 0;
            shapeLine.StitchLengthBorderKeyFront = Key16.Empty;
            shapeLine.StitchLengthBorderKeyRear = Key16.Empty;
            shapeLinesTable.AddOrSet(shapeLine);

            shapeLine = shapeLinesTable.CreateItem();
            shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            // Right-hand twin of 30100, on 15302. Unlike 30100, it sets ItemColor.
            shapeLine.LineLocationForMainLine = LineLocation.RightHalf;
            shapeLine.LineSteppingXInStitches = 72;
            shapeLine.LineSteppingYInStitches = 0;
            shapeLine.LineSizeXInStitches = 72;
            shapeLine.LineSizeYInStitches = 0;
            shapeLine.LineSizeXInCm = 24;
            shapeLine.LineSizeYInCm = 0;
            shapeLine.SteppingFactorHandKnitting = 0;
            shapeLine.IsDynamicLineFunction = true;
            shapeLine.GradingPointKey = Key16.Parse("15302");
            shapeLine.Key = new Key16(30200);
            shapeLine.ItemColor = new DataColor("#ffffffa4");
            shapeLine.FadeOut.Width = 0;
            shapeLine.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
            shapeLine.StitchLengthBorderWidthFront = 0;
            shapeLine.StitchLengthBorderWidthRear = 0;
            shapeLine.StitchLengthBorderKeyFront = Key16.Empty;
            shapeLine.StitchLengthBorderKeyRear = Key16.Empty;
            shapeLinesTable.AddOrSet(shapeLine);

            shapeLine = shapeLinesTable.CreateItem();
            shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            // Right-hand twin of 30300, on 15304.
            shapeLine.LineLocationForMainLine = LineLocation.RightHalf;
            shapeLine.LineSteppingXInStitches = 0;
            shapeLine.LineSteppingYInStitches = 15;
            shapeLine.LineSizeXInStitches = 0;
            shapeLine.LineSizeYInStitches = 15;
            shapeLine.LineSizeXInCm = 0;
            shapeLine.LineSizeYInCm = 5;
            shapeLine.SteppingFactorHandKnitting = 0;
            shapeLine.IsDynamicLineFunction = true;
            shapeLine.GradingPointKey = Key16.Parse("15304");
            shapeLine.IsStartForMainLine = true;
            shapeLine.Key = new Key16(30400);
            shapeLine.ItemColor = new DataColor("#ffffffa4");
            shapeLine.FadeOut.Width = 0;
            shapeLine.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
            shapeLine.StitchLengthBorderWidthFront = 0;
            shapeLine.StitchLengthBorderWidthRear = 0;
            shapeLine.StitchLengthBorderKeyFront = Key16.Empty;
            shapeLine.StitchLengthBorderKeyRear = Key16.Empty;
            shapeLinesTable.AddOrSet(shapeLine);

            shapeLine = shapeLinesTable.CreateItem();
            shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLine.LineSteppingXInStitches = 0;
            // 171 stitches (57 cm) in Y on 15305. With the 15-stitch row above, the two vertical
            // rows of each half add up to 15 + 171 = 186 stitches, or 5 + 57 = 62 cm.
            shapeLine.LineSteppingYInStitches = 171;
            shapeLine.LineSizeXInStitches = 0;
            shapeLine.LineSizeYInStitches = 171;
            shapeLine.LineSizeXInCm = 0;
            shapeLine.LineSizeYInCm = 57;
            shapeLine.SteppingFactorHandKnitting = 0;
            shapeLine.IsDynamicLineFunction = true;
            shapeLine.GradingPointKey = Key16.Parse("15305");
            shapeLine.Key = new Key16(30500);
            shapeLine.ItemColor = new DataColor("#ff4040e0");
            shapeLine.FadeOut.Width = 0;
            shapeLine.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
            shapeLine.StitchLengthBorderWidthFront = 0;
            shapeLine.StitchLengthBorderWidthRear = 0;
            shapeLine.StitchLengthBorderKeyFront = Key16.Empty;
            shapeLine.StitchLengthBorderKeyRear = Key16.Empty;

            shapeLinesTable.AddOrSet(shapeLine);

            shapeLine = shapeLinesTable.CreateItem();
            shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            // Right-hand twin of 30500, on 15306.
            shapeLine.LineLocationForMainLine = LineLocation.RightHalf;
            shapeLine.LineSteppingXInStitches = 0;
            shapeLine.LineSteppingYInStitches = 171;
            shapeLine.LineSizeXInStitches = 0;
            shapeLine.LineSizeYInStitches = 171;
            shapeLine.LineSizeXInCm = 0;
            shapeLine.LineSizeYInCm = 57;
            shapeLine.SteppingFactorHandKnitting = 0;
            shapeLine.IsDynamicLineFunction = true;
            shapeLine.GradingPointKey = Key16.Parse("15306");
            shapeLine.Key = new Key16 (30600);
            shapeLine.ItemColor = new DataColor("#ff408080");
            shapeLine.FadeOut.Width = 0;
            shapeLine.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
            shapeLine.StitchLengthBorderWidthFront = 0;
            shapeLine.StitchLengthBorderWidthRear = 0;
            shapeLine.StitchLengthBorderKeyFront = Key16.Empty;
            shapeLine.StitchLengthBorderKeyRear = Key16.Empty;
            shapeLinesTable.AddOrSet(shapeLine);

            shapeLine = shapeLinesTable.CreateItem();
            shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            // -48 stitches (-16 cm) in X. Combined with the +72 of 30100, the left half ends at 72
            // - 48 = 24 stitches net in X.
            shapeLine.LineSteppingXInStitches = -48;
            shapeLine.LineSteppingYInStitches = 0;
            shapeLine.LineSizeXInStitches = -48;
            shapeLine.LineSizeYInStitches = 0;
            shapeLine.LineSizeXInCm = -16;
            shapeLine.LineSizeYInCm = 0;
            shapeLine.SteppingFactorHandKnitting = 0;
            shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
            shapeLine.GradingPointKey = Key16.Parse("15307");
            // Attaches the line-dependent mark 10001 to this line. The mark row with that key is
            // created in this shape's mark table below.
            shapeLine.AddShapeMarkKey(new Key16 (10001));
            shapeLine.Key = new Key16(30700);
            shapeLine.ItemColor = new DataColor("#ffc04000");
            shapeLine.FadeOut.Width = 0;
            shapeLine.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
            shapeLine.StitchLengthBorderWidthFront = 0;
            shapeLine.StitchLengthBorderWidthRear = 0;
            shapeLine.StitchLengthBorderKeyFront = Key16.Empty;
            shapeLine.StitchLengthBorderKeyRear = Key16.Empty;
            shapeLinesTable.AddOrSet(shapeLine);

          

            // Right-hand twin of 30700, on 15308. It carries no mark.
            shapeLine = shapeLinesTable.CreateItem();
            shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLine.LineLocationForMainLine = LineLocation.RightHalf;
            shapeLine.LineSteppingXInStitches = -48;
            shapeLine.LineSteppingYInStitches = 0;
            shapeLine.LineSizeXInStitches = -48;
            shapeLine.LineSizeYInStitches = 0;
            shapeLine.LineSizeXInCm = -16;
            shapeLine.LineSizeYInCm = 0;
            shapeLine.SteppingFactorHandKnitting = 0;
            shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
            shapeLine.GradingPointKey = Key16.Parse("15308");
            shapeLine.Key = new Key16(30800);
            shapeLine.ItemColor = new DataColor("#ff8c632b");
            shapeLine.FadeOut.Width = 0;
            shapeLine.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
            shapeLine.StitchLengthBorderWidthFront = 0;
            shapeLine.StitchLengthBorderWidthRear = 0;
            shapeLine.StitchLengthBorderKeyFront = Key16.Empty;
            shapeLine.StitchLengthBorderKeyRear = Key16.Empty;
            shapeLinesTable.AddOrSet(shapeLine);

            // An extra right-hand row, 31000, on 15310: another -48 stitches in X, carrying mark
            // 10002. The right half therefore sums to 72 - 48 - 48 = -24 stitches in X, against
            // +24 on the left.
            shapeLine = shapeLinesTable.CreateItem();
            shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLine.LineLocationForMainLine = LineLocation.RightHalf;
            shapeLine.LineSteppingXInStitches = -48;
            shapeLine.LineSteppingYInStitches = 0;
            shapeLine.LineSizeXInStitches = -48;
            shapeLine.LineSizeYInStitches = 0;
            shapeLine.LineSizeXInCm = -16;
            shapeLine.LineSizeYInCm = 0;
            shapeLine.SteppingFactorHandKnitting = 0;
            shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
            shapeLine.GradingPointKey = Key16.Parse("15310");
            // The only row in this method that attaches mark 10002.
            shapeLine.AddShapeMarkKey(new Key16(10002));
            shapeLine.Key = new Key16(31000);
            shapeLine.ItemColor = new DataColor("#ff8c632b");
            shapeLine.FadeOut.Width = 0;
            shapeLine.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
            shapeLine.StitchLengthBorderWidthFront = 0;
            shapeLine.StitchLengthBorderWidthRear = 0;
            shapeLine.StitchLengthBorderKeyFront = Key16.Empty;
            shapeLine.StitchLengthBorderKeyRear = Key16.Empty;
            shapeLinesTable.AddOrSet(shapeLine);
            #endregion ShapeLine

            // Each single shape has its own mark table. Shapes 3 and 4 both use key 1 in theirs.
            ITableRefShapeMark shapeMarksTable = singleShape3.TableShapeMark;
            ITableItemRefShapeMark shapeMark = shapeMarksTable.CreateItem();

            // Mark 1 is placed on grading point 65470, the piece-65 point positioned from 15301.
            shapeMark.GradingPointKey = Key16.Parse("65470");
            // Content kind KnittingElement, with origin Top for all sizes.
            shapeMark.MarkContentKind = MarkContentKind.KnittingElement;
            shapeMark.OriginPointAllSizes = OriginKind.Top;
            shapeMark.Key = Key16.Parse("1");
            shapeMarksTable.AddOrSet(shapeMark);

            shapeMark = shapeMarksTable.CreateItem();
            shapeMark.ShapeMarkKind = ShapeMarkKind.LineDependend;
            shapeMark.PositionAtShapeLine = ShapeMarkLinePos.AtEndPosition;
            shapeMark.KnittingElement = UnionKeKeyOrId.Parse("7818be39-6538-4128-8113-5dd8aca12807");
            // Offset of 0.3 units and 1 stitch in X and none in Y. Both forms are set.
            shapeMark.OffsetInUnitAtShapeLine = new Position<double>(0.3, 0.0);
            // Both line-dependent marks use grading point key 0, unlike mark 1.
            shapeMark.GradingPointKey = Key16.Parse("0"); 
            shapeMark.OffsetInStitchesAtShapeLine = new Position<int>(1, 0);
            shapeMark.Key = new Key16(10001);
            // Anchored at the right-top side.
            shapeMark.Alignment = ShapeSideAnchor.RightTop; 
            shapeMarksTable.AddOrSet(shapeMark);

            shapeMark = shapeMarksTable.CreateItem();

            shapeMark.ShapeMarkKind = ShapeMarkKind.LineDependend;
            // Mark 10002 sits at the start of its line, 31000, rather than the end. Otherwise it
            // matches 10001.
            shapeMark.PositionAtShapeLine = ShapeMarkLinePos.AtStartPosition;
            shapeMark.KnittingElement = UnionKeKeyOrId.Parse("7818be39-6538-4128-8113-5dd8aca12807");
            shapeMark.OffsetInUnitAtShapeLine = new Position<double>(0.3, 0.0);
            shapeMark.GradingPointKey = Key16.Parse("0");
            shapeMark.OffsetInStitchesAtShapeLine = new Position<int>(1, 0);
            shapeMark.Key = new Key16(10002);
            shapeMark.Alignment = ShapeSideAnchor.RightTop;
            shapeMarksTable.AddOrSet(shapeMark);
            #endregion SingleShape 3

            #region SingleShape 4
            //
            //  Работаем с каждым SingleShape отдельно вначале(блок info->SignleShape1)
            //  SingleShape 4
            //  

            //
            //  Сначала Формируется сам ShapeElement (BaseElement)
            //
            ISingleShapeData singleShape4 = shapeData.CreateNewSingleShape(basicSize);
            // Built the same way as shape 3, for piece 67, with eight lines and a single mark.
            singleShape4.CreateBaseShapeElement();
            //
            //  Параметры SingleShape 4
            //
            singleShape4.SetDimension(150.00, 190.00);
            singleShape4.ShapeInputType = ShapeInputType.Grading;
            // Piece 67 ties the shape to fabric-piece row 67 and to the 173xx grading points.
            singleShape4.FabricPieceKey = Key16.Parse("67");

            IShapeElementData singleShape4Element = singleShape4.BaseShapeElement;
            // No geometric mirroring, as in shape 3.
            singleShape4Element.GeometryMirrorType = MirrorKind.None;

            //
            //  Формируются ShapeLine
            //
            singleShape4Element.AddShapeLineKey(new Key16 (30100));
            // There is no 31000 key here: shape 4 has four left-hand and four right-hand lines.
            singleShape4Element.AddShapeLineKey(new Key16 (30300));
            singleShape4Element.AddShapeLineKey(new Key16 (30500));
            singleShape4Element.AddShapeLineKey(new Key16 (30700));
            singleShape4Element.AddShapeLineKey(new Key16 (30200));
            singleShape4Element.AddShapeLineKey(new Key16 (30400));
            singleShape4Element.AddShapeLineKey(new Key16 (30600));
            singleShape4Element.AddShapeLineKey(new Key16 (30800));

            #region ShapeLine
            //
            //  TableShapeLine
            //
            ITableRefShapeLine shapeLinesTable4 = singleShape4.TableShapeLine;
            // The rows follow shape 3 with 173xx points, except that 30700 and 30800 step -72
            // stitches (-24 cm) rather than -48.
            shapeLine = shapeLinesTable4.CreateItem();
            shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLine.LineSteppingXInStitches = 72;
            shapeLine.LineSteppingYInStitches = 0;
            shapeLine.LineSizeXInStitches = 72;
            shapeLine.LineSizeYInStitches = 0;
            shapeLine.LineSizeXInCm = 24;
            shapeLine.LineSizeYInCm = 0;
            shapeLine.SteppingFactorHandKnitting = 0;
            shapeLine.IsDynamicLineFunction = true;
            // 17301 mirrors 17302 and takes its position from 65468.
            shapeLine.GradingPointKey = Key16.Parse("17301");
            shapeLine.Key = new Key16(30100);
            shapeLine.FadeOut.Width = 0;
            shapeLine.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
            shapeLine.StitchLengthBorderWidthFront = 0;
            shapeLine.StitchLengthBorderWidthRear = 0;
            shapeLine.StitchLengthBorderKeyFront = Key16.Empty;
            shapeLine.StitchLengthBorderKeyRear = Key16.Empty;

            shapeLinesTable4.AddOrSet(shapeLine);


            shapeLine = shapeLinesTable4.CreateItem();
            shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLine.LineSteppingXInStitches = 0;
            shapeLine.LineSteppingYInStitches = 15;
            shapeLine.LineSizeXInStitches = 0;
            shapeLine.LineSizeYInStitches = 15;
            shapeLine.LineSizeXInCm = 0;
            shapeLine.LineSizeYInCm = 5;
            shapeLine.SteppingFactorHandKnitting = 0;
            shapeLine.IsDynamicLineFunction = true;
            shapeLine.GradingPointKey = Key16.Parse("17303");
            // Flagged as the start of the main line, as in shape 3.
            shapeLine.IsStartForMainLine = true;
            shapeLine.Key = new Key16 (30300);
            shapeLine.FadeOut.Width = 0;
            shapeLine.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
            shapeLine.StitchLengthBorderWidthFront = 0;
            shapeLine.StitchLengthBorderWidthRear = 0;
            shapeLine.StitchLengthBorderKeyFront = Key16.Empty;
            shapeLine.StitchLengthBorderKeyRear = Key16.Empty;
            shapeLinesTable4.AddOrSet(shapeLine);
            shapeLine = shapeLinesTable4.CreateItem();
            shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            // Right-hand twin of 30100, on 17302.
            shapeLine.LineLocationForMainLine = LineLocation.RightHalf;
            shapeLine.LineSteppingXInStitches = 72;
            shapeLine.LineSteppingYInStitches = 0;
            shapeLine.LineSizeXInStitches = 72;
            shapeLine.LineSizeYInStitches = 0;
            shapeLine.LineSizeXInCm = 24;
            shapeLine.LineSizeYInCm = 0;
            shapeLine.SteppingFactorHandKnitting = 0;
            shapeLine.IsDynamicLineFunction = true;
            shapeLine.GradingPointKey = Key16.Parse("17302");
            shapeLine.Key = new Key16 (30200);
            shapeLine.ItemColor = new DataColor("#ffffffa4");
            shapeLine.FadeOut.Width = 0;
            shapeLine.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
            shapeLine.StitchLengthBorderWidthFront = 0;
            shapeLine.StitchLengthBorderWidthRear = 0;
            shapeLine.StitchLengthBorderKeyFront = Key16.Empty;
            shapeLine.StitchLengthBorderKeyRear = Key16.Empty;
            shapeLinesTable4.AddOrSet(shapeLine);

            shapeLine = shapeLinesTable4.CreateItem();
            shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLine.LineLocationForMainLine = LineLocation.RightHalf;
            shapeLine.LineSteppingXInStitches = 0;
            shapeLine.LineSteppingYInStitches = 15;
            shapeLine.LineSizeXInStitches = 0;
            shapeLine.LineSizeYInStitches = 15;
            shapeLine.LineSizeXInCm = 0;
            shapeLine.LineSizeYInCm = 5;
            shapeLine.SteppingFactorHandKnitting = 0;
            shapeLine.IsDynamicLineFunction = true;
            shapeLine.GradingPointKey = Key16.Parse("17304");
            // The right-hand twin 30400 is also flagged as a start.
            shapeLine.IsStartForMainLine = true;
            shapeLine.Key = new Key16(30400);
            shapeLine.ItemColor = new DataColor("#ffffffa4");
            shapeLine.FadeOut.Width = 0;
            shapeLine.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
            shapeLine.StitchLengthBorderWidthFront = 0;
            shapeLine.StitchLengthBorderWidthRear = 0;
            shapeLine.StitchLengthBorderKeyFront = Key16.Empty;
            shapeLine.StitchLengthBorderKeyRear = Key16.Empty;
            shapeLinesTable4.AddOrSet(shapeLine);

            shapeLine = shapeLinesTable4.CreateItem();
            shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLine.LineSteppingXInStitches = 0;
            shapeLine.LineSteppingYInStitches = 171;
            shapeLine.LineSizeXInStitches = 0;
            // 171 stitches against 57 cm, 3 per cm.
            shapeLine.LineSizeYInStitches = 171;
            shapeLine.LineSizeXInCm = 0;
            shapeLine.LineSizeYInCm = 57;
            shapeLine.SteppingFactorHandKnitting = 0;
            shapeLine.IsDynamicLineFunction = true;
            shapeLine.GradingPointKey = Key16.Parse("17305");
            shapeLine.Key = new Key16 (30500);
            shapeLine.ItemColor = new DataColor("#ff4040e0");
            shapeLine.FadeOut.Width = 0;
            shapeLine.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
            shapeLine.StitchLengthBorderWidthFront = 0;
            shapeLine.StitchLengthBorderWidthRear = 0;
            shapeLine.StitchLengthBorderKeyFront = Key16.Empty;
            shapeLine.StitchLengthBorderKeyRear = Key16.Empty;

            shapeLinesTable4.AddOrSet(shapeLine);

            shapeLine = shapeLinesTable4.CreateItem();
            shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLine.LineLocationForMainLine = LineLocation.RightHalf;
            shapeLine.LineSteppingXInStitches = 0;
            shapeLine.LineSteppingYInStitches = 171;
            shapeLine.LineSizeXInStitches = 0;
            shapeLine.LineSizeYInStitches = 171;
            shapeLine.LineSizeXInCm = 0;
            shapeLine.LineSizeYInCm = 57;
            shapeLine.SteppingFactorHandKnitting = 0;
            shapeLine.IsDynamicLineFunction = true;
            shapeLine.GradingPointKey = Key16.Parse("17306");
            shapeLine.Key = new Key16 (30600);
            shapeLine.ItemColor = new DataColor("#ff408080");
            shapeLine.FadeOut.Width = 0;
            shapeLine.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
            shapeLine.StitchLengthBorderWidthFront = 0;
            shapeLine.StitchLengthBorderWidthRear = 0;
            shapeLine.StitchLengthBorderKeyFront = Key16.Empty;
            shapeLine.StitchLengthBorderKeyRear = Key16.Empty;
            shapeLinesTable4.AddOrSet(shapeLine);

            shapeLine = shapeLinesTable4.CreateItem();
            shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            // -72 stitches against the +72 of 30100 leaves 0 net in X for each half, where shape 3
            // left 24.
            shapeLine.LineSteppingXInStitches = -72;
            shapeLine.LineSteppingYInStitches = 0;
            shapeLine.LineSizeXInStitches = -72;
            shapeLine.LineSizeYInStitches = 0;
            shapeLine.LineSizeXInCm = -24;
            shapeLine.LineSizeYInCm = 0;
            shapeLine.SteppingFactorHandKnitting = 0;
            shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
            // 17307 mirrors 17308, unlike the unlinked 15307 of shape 3.
            shapeLine.GradingPointKey = Key16.Parse("17307");
            shapeLine.Key = new Key16 (30700);
            shapeLine.ItemColor = new DataColor("#ffc04000");
            shapeLine.FadeOut.Width = 0;
            shapeLine.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
            shapeLine.StitchLengthBorderWidthFront = 0;
            shapeLine.StitchLengthBorderWidthRear = 0;
            shapeLine.StitchLengthBorderKeyFront = Key16.Empty;
            shapeLine.StitchLengthBorderKeyRear = Key16.Empty;
            shapeLinesTable4.AddOrSet(shapeLine);

            shapeLine = shapeLinesTable4.CreateItem();
            shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            // Right-hand twin of 30700, on 17308. No mark key is attached.
            shapeLine.LineLocationForMainLine = LineLocation.RightHalf;
            shapeLine.LineSteppingXInStitches = -72;
            shapeLine.LineSteppingYInStitches = 0;
            shapeLine.LineSizeXInStitches = -72;
            shapeLine.LineSizeYInStitches = 0;
            shapeLine.LineSizeXInCm = -24;
            shapeLine.LineSizeYInCm = 0;
            shapeLine.SteppingFactorHandKnitting = 0;
            shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
            shapeLine.GradingPointKey = Key16.Parse("17308");
            shapeLine.Key = new Key16 (30800);
            shapeLine.ItemColor = new DataColor("#ff8c632b");
            shapeLine.FadeOut.Width = 0;
            shapeLine.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
            shapeLine.StitchLengthBorderWidthFront = 0;
            shapeLine.StitchLengthBorderWidthRear = 0;
            shapeLine.StitchLengthBorderKeyFront = Key16.Empty;
            shapeLine.StitchLengthBorderKeyRear = Key16.Empty;
            // Last line row. The eight rows match the eight keys added to the element.
            shapeLinesTable4.AddOrSet(shapeLine);
            #endregion ShapeLine

            // Shape 4 gets only mark 1, on 65468. No line-dependent marks are created, and none of
            // its rows calls AddShapeMarkKey.
            var shapeMarksTable4 = singleShape4.TableShapeMark;
            shapeMark = shapeMarksTable4.CreateItem();
            // 65468 takes its position from 17301, just as 65470 does from 15301 for shape 3's
            // mark.
            shapeMark.GradingPointKey = Key16.Parse("65468");
            shapeMark.MarkContentKind = MarkContentKind.KnittingElement;
            shapeMark.OriginPointAllSizes = OriginKind.Top;
            shapeMark.Key = Key16.Parse("1");
            // Last store in the method. All grading tables, the metadata list and both new single
            // shapes are now filled.
            shapeMarksTable4.AddOrSet(shapeMark);

            
            #endregion SingleShape 4

        }
        #endregion Implementation of IGksTemplateSetter

    }
}
