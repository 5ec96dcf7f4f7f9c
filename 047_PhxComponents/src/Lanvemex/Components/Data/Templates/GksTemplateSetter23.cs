/*
 * Writes a fixed knitting-pattern template for the base size M into a shape collection. Its single
 * method, SetTemplateData, runs straight through; the only branches are two null checks. It first
 * fills the grading tables: one measurement, three formulas, fourteen dimensionings, the grading
 * points of fabric pieces 51, 52, 65 and 66, and fabric-piece records for 65 and 66. It then
 * appends three formula keys to the MeasurementSequence metadata list, finds or creates size M,
 * and inserts new shape lines into the existing pieces 51 and 52. Last, it builds the new pieces
 * 65 and 66 with their lines and marks. Rows refer to each other only through Key16 values and the
 * shared size Guid, so a key renamed in one place must be renamed wherever it is named.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Data.Templates
{
    /// <summary>
    /// Dieser Setter ergänzt die Musterdaten um Messungen, Formeln, Dimensionierungen und Graduierungspunkte,
    /// erweitert die Teile 51 und 52 um neue Linien und legt die Bündchenteile 65 und 66 an.
    /// </summary>
    [System.Runtime.InteropServices.GuidAttribute("723a4394-f28a-4ad5-a4c0-b7a7cbfa57ea")]
    public sealed class GksTemplateSetter23 : IGksTemplateSetter
    {
        

        /// <summary>
        /// Fills the collection in one pass and returns nothing. It starts by making the size M
        /// Guid the grading table's selected size. That same Guid goes on every size-specific row
        /// and is used later to find or create the size object. The grading rows name size M only
        /// by that Guid, so they are written before the size itself is looked up. The shape-line
        /// edits need size M to already hold single shapes for fabric pieces 51 and 52. Pieces 65
        /// and 66 are created here.
        /// </summary>
        public void SetTemplateData(IShapeCollection shapeData)
        {
            //
            // Größentabelle
            //

            // M mit BaseSize
            shapeData.Grading.SelectedShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");


            //
            // Messungen
            //

            // M5700
            ITableRefMeasurement tableMeasurement = shapeData.Grading.TableMeasurement;
            // Measurement 5700 is the only measurement this setter adds. It is read as [M5700] by
            // formula 18200 and used as MeasurementKey by dimensioning 5752 on piece 52.
            // IsPrintOut is set on it, and the shape-type-control Guid used on every grading row
            // below is set here too.
            var allMeasurement = tableMeasurement.CreateItem();
            allMeasurement.IsPrintOut = true;
            allMeasurement.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            allMeasurement.Key = Key16.Parse("5700");
            allMeasurement.Description = "gid:{27c87e65-03f1-45f2-a909-0c2ca49123a0}";
            var allMeasurementM = allMeasurement.CreateSizeSpecificMeasurementOrFormulaData();
            allMeasurementM.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"); // M
            // Only size M gets a value, 7 cm. No other size receives a size-specific row anywhere
            // in this setter. Formula 18200 squares this value first, so with size M its first
            // term inside the root is Pow(7,2) = 49.
            allMeasurementM.LengthInCm = 7;
            allMeasurement.AddSizeSpecificMeasurementOrFormulaData(allMeasurementM);
            // Each row here is made by its table's CreateItem, filled in, and only then passed to
            // that table's AddOrSet. Size-specific data follows the same pattern: it is created
            // from the row and attached with AddSizeSpecificMeasurementOrFormulaData before the
            // row is stored.
            tableMeasurement.AddOrSet(allMeasurement);


            //
            // Formeln
            //

            // F16500
            ITableRefFormula tableFormula = shapeData.Grading.TableFormula;
            // Formula 16500 adds twice 18200 to twice 18300. Both are defined right after it, so
            // the three rows belong together. Dimensioning 16565 on piece 65 reads this formula
            // through FormulaKey 16500. The metadata list further down records 16500 first, then
            // 18200 and 18300.
            var frontLengthForm = tableFormula.CreateItem();
            // Worked example: if F18200 evaluates to 25.5 and F18300 to 20, the result is 25.5*2 +
            // 20*2 = 51 + 40 = 91.
            frontLengthForm.FormulaExpression = "[F18200]*2+[F18300]*2";
            // There is one reference per bracketed operand, in the order it appears in the
            // expression. The first constructor argument is false for every F-key and true for
            // every M-key in this method, so both entries here are false.
            frontLengthForm.UsedMeasurementOrFormula = new[] { new UsedMeasurementOrFormulaReference(false, new Key16((ushort)18200)), new UsedMeasurementOrFormulaReference(false, new Key16((ushort)18300)) };
            frontLengthForm.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            frontLengthForm.Key = Key16.Parse("16500");
            frontLengthForm.Description = "gid:{23b25722-92bb-448f-9078-2a7b43669c98}";
            var frontLengthFormResponseM = frontLengthForm.CreateSizeSpecificMeasurementOrFormulaData();
            frontLengthFormResponseM.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"); // M
            // Size M gets LengthInCm -1 on all three formulas. Measurement 5700 above gets a
            // concrete 7.
            frontLengthFormResponseM.LengthInCm = -1;
            frontLengthForm.AddSizeSpecificMeasurementOrFormulaData(frontLengthFormResponseM);
            tableFormula.AddOrSet(frontLengthForm);
            // F18200
            var waistbandStitchesToSewAndArmholeStitchesPlusArmholeLengthSquared = tableFormula.CreateItem();
            // The root takes M5700 and half of (M5600 − F16400) as its two legs, like a
            // hypotenuse. Half of F16400 is then added, and half of M7800 and [P0.2] are
            // subtracted. Example with M5700 = 7, M5600 = 60 and F16400 = 12: the second leg is
            // (60 − 12)/2 = 24 and Sqrt(49 + 576) = 25. The result is 25 + 6 − M7800/2 − [P0.2].
            waistbandStitchesToSewAndArmholeStitchesPlusArmholeLengthSquared.FormulaExpression = "Sqrt(Pow([M5700],2)+Pow(([M5600]-[F16400])/2,2))+[F16400]/2-[M7800]/2-[P0.2]";
            // The entries follow the order in which bracketed keys appear in the expression.
            // F16400 occurs twice, so it is listed twice, and [P0.2] has no entry. Nothing here
            // derives this array from the string, so adding or removing a bracketed key in
            // FormulaExpression means editing the array by hand.
            waistbandStitchesToSewAndArmholeStitchesPlusArmholeLengthSquared.UsedMeasurementOrFormula = new[] { new UsedMeasurementOrFormulaReference(true, new Key16((ushort)5700)), new UsedMeasurementOrFormulaReference(true, new Key16((ushort)5600)), new UsedMeasurementOrFormulaReference(false, new Key16((ushort)16400)), new UsedMeasurementOrFormulaReference(false, new Key16((ushort)16400)), new UsedMeasurementOrFormulaReference(true, new Key16((ushort)7800)) };
            waistbandStitchesToSewAndArmholeStitchesPlusArmholeLengthSquared.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            waistbandStitchesToSewAndArmholeStitchesPlusArmholeLengthSquared.Key = Key16.Parse("18200");
            waistbandStitchesToSewAndArmholeStitchesPlusArmholeLengthSquared.Description = "gid:{b319a93d-f588-4c7e-932c-182abff9b6cf}";
            var waistbandStitchesToSewAndArmholeStitchesPlusArmholeLengthSquaredResponseM = waistbandStitchesToSewAndArmholeStitchesPlusArmholeLengthSquared.CreateSizeSpecificMeasurementOrFormulaData();
            waistbandStitchesToSewAndArmholeStitchesPlusArmholeLengthSquaredResponseM.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"); // M
            waistbandStitchesToSewAndArmholeStitchesPlusArmholeLengthSquaredResponseM.LengthInCm = -1;
            waistbandStitchesToSewAndArmholeStitchesPlusArmholeLengthSquared.AddSizeSpecificMeasurementOrFormulaData(waistbandStitchesToSewAndArmholeStitchesPlusArmholeLengthSquaredResponseM);
            tableFormula.AddOrSet(waistbandStitchesToSewAndArmholeStitchesPlusArmholeLengthSquared);
            // F18300
            var waistLengthSquared = tableFormula.CreateItem();
            // This follows the pattern of 18200, with three differences: M5800 is the first leg,
            // F16100 takes the place of F16400, and there is no M7800 term. Example with M5800 =
            // 5, M5600 = 40 and F16100 = 16: (40 − 16)/2 = 12, Sqrt(25 + 144) = 13, and the result
            // is 13 + 8 − [P0.2].
            waistLengthSquared.FormulaExpression = "Sqrt(Pow([M5800],2)+Pow(([M5600]-[F16100])/2,2))+[F16100]/2-[P0.2]";
            // The listing is per occurrence again: F16100 appears twice in the expression and
            // twice here, and the two measurements are flagged true.
            waistLengthSquared.UsedMeasurementOrFormula = new[] { new UsedMeasurementOrFormulaReference(true, new Key16((ushort)5800)), new UsedMeasurementOrFormulaReference(true, new Key16((ushort)5600)), new UsedMeasurementOrFormulaReference(false, new Key16((ushort)16100)), new UsedMeasurementOrFormulaReference(false, new Key16((ushort)16100)) };
            waistLengthSquared.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            waistLengthSquared.Key = Key16.Parse("18300");
            waistLengthSquared.Description = "gid:{0c75f80a-b397-4da8-998d-f74b41b9a9c0}";
            var waistLengthSquaredResponseM = waistLengthSquared.CreateSizeSpecificMeasurementOrFormulaData();
            waistLengthSquaredResponseM.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"); // M
            waistLengthSquaredResponseM.LengthInCm = -1;
            waistLengthSquared.AddSizeSpecificMeasurementOrFormulaData(waistLengthSquaredResponseM);
            tableFormula.AddOrSet(waistLengthSquared);


            // 
            // Dimensionierungen
            // 

            ITableRefDimensioning tableDimensioning = shapeData.Grading.TableDimensioning;
            // One variable serves all fourteen dimensioning rows, so each block must begin with
            // its own CreateItem call. Each row key is the driving measurement or formula key
            // divided by 100, followed by the fabric-piece key. Example: measurement 5600 on piece
            // 51 gives 56 and 51, so the key is 5651; formula 18200 on piece 65 gives 18265.
            ITableItemRefDimensioning refDimensioning;

            // 5651
            refDimensioning = tableDimensioning.CreateItem();
            // Dimensioning 5651 on piece 51 is marked horizontal and is driven by measurement 5600
            // through MeasurementKey. Rows driven by a formula set FormulaKey instead, as 16151
            // does below.
            refDimensioning.IsHorizontal=true;
            refDimensioning.FabricPieceKey=Key16.Parse("51");
            refDimensioning.ShapeTypeControlId=Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            refDimensioning.Key=Key16.Parse("5651");
            refDimensioning.MeasurementKey=Key16.Parse("5600");
            var refDimensioningResponseM = refDimensioning.CreateSizeSpecificDimensioningData();
            refDimensioningResponseM.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"); // M
            // The size M correction is given twice, as -1 cm and as -5 stitches. Both are literals
            // set side by side rather than one converted from the other, so changing one does not
            // change the other.
            refDimensioningResponseM.CorrectionInCm=-1;
            refDimensioningResponseM.CorrectionInStitches=-5;
            refDimensioning.AddSizeSpecificDimensioningData(refDimensioningResponseM);
            // Each concrete-data entry ties the dimensioning to one pair of grading points, with
            // its own Factor and Offset. This row has a single pair, from 1352 to 1351, and this
            // setter creates neither point. Every entry in this method uses Factor 1.
            var refDimensioningCon = refDimensioning.CreateConcreteDimensioningData();
            refDimensioningCon.StartGradingPointKey=Key16.Parse("1352");
            refDimensioningCon.EndGradingPointKey=Key16.Parse("1351");
            refDimensioningCon.Factor=1;
            refDimensioningCon.Offset=12;
            refDimensioning.AddConcreteDimensioningData(refDimensioningCon);
            tableDimensioning.AddOrSet(refDimensioning);

            // 7551
            refDimensioning = tableDimensioning.CreateItem();
            // Dimensioning 7551 uses measurement 7500 and reaches from the existing point 1351 to
            // the new point 1361. It has one entry with offset 4.
            refDimensioning.IsHorizontal=true;
            refDimensioning.FabricPieceKey=Key16.Parse("51");
            refDimensioning.ShapeTypeControlId=Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            refDimensioning.Key=Key16.Parse("7551");
            refDimensioning.MeasurementKey=Key16.Parse("7500");
            var refDimensioningResponse2M = refDimensioning.CreateSizeSpecificDimensioningData();
            refDimensioningResponse2M.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"); // M
            // The size M row for 7551 sets no correction values. It is still created and attached,
            // as every dimensioning row in this method gets exactly one size M row.
            refDimensioning.AddSizeSpecificDimensioningData(refDimensioningResponse2M);
            var refDimensioning2Con = refDimensioning.CreateConcreteDimensioningData();
            refDimensioning2Con.StartGradingPointKey=Key16.Parse("1351");
            refDimensioning2Con.EndGradingPointKey=Key16.Parse("1361");
            refDimensioning2Con.Factor=1;
            refDimensioning2Con.Offset=4;
            refDimensioning.AddConcreteDimensioningData(refDimensioning2Con);
            tableDimensioning.AddOrSet(refDimensioning);

            // 16151
            refDimensioning = tableDimensioning.CreateItem();
            // Dimensioning 16151 is driven by formula 16100, which this setter does not define. It
            // spans the new points 1363 and 1364, a pair whose mirror dependencies are declared in
            // the grading-point section.
            refDimensioning.IsHorizontal=true;
            refDimensioning.FabricPieceKey=Key16.Parse("51");
            refDimensioning.ShapeTypeControlId=Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            refDimensioning.Key=Key16.Parse("16151");
            refDimensioning.FormulaKey=Key16.Parse("16100");
            var refDimensioning16151ResponseM = refDimensioning.CreateSizeSpecificDimensioningData();
            refDimensioning16151ResponseM.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"); // M
            // The corrections are -2 cm and -11 stitches, again two separate literals. Here that
            // is 5.5 stitches per cm, against 5 in row 5651.
            refDimensioning16151ResponseM.CorrectionInCm=-2;
            refDimensioning16151ResponseM.CorrectionInStitches=-11;
            refDimensioning.AddSizeSpecificDimensioningData(refDimensioning16151ResponseM);
            var refDimensioning16151Con = refDimensioning.CreateConcreteDimensioningData();
            refDimensioning16151Con.StartGradingPointKey=Key16.Parse("1363");
            refDimensioning16151Con.EndGradingPointKey=Key16.Parse("1364");
            refDimensioning16151Con.Factor=1;
            refDimensioning16151Con.Offset=10;
            refDimensioning.AddConcreteDimensioningData(refDimensioning16151Con);
            tableDimensioning.AddOrSet(refDimensioning);

            // 5851
            refDimensioning = tableDimensioning.CreateItem();
            // IsHorizontal is left unset here, unlike the horizontal rows before it. The two
            // concrete entries share start point 1352 and offset 8, and end at 1364 and 1366. One
            // measurement, 5800, therefore drives both point pairs.
            refDimensioning.FabricPieceKey=Key16.Parse("51");
            refDimensioning.ShapeTypeControlId=Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            refDimensioning.Key=Key16.Parse("5851");
            refDimensioning.MeasurementKey=Key16.Parse("5800");
            var refDimensioning5851ResponseM = refDimensioning.CreateSizeSpecificDimensioningData();
            refDimensioning5851ResponseM.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"); // M
            refDimensioning5851ResponseM.CorrectionInCm=-.5;
            refDimensioning5851ResponseM.CorrectionInStitches=-2;
            refDimensioning.AddSizeSpecificDimensioningData(refDimensioning5851ResponseM);
            var refDimensioning5851Con = refDimensioning.CreateConcreteDimensioningData();
            refDimensioning5851Con.StartGradingPointKey=Key16.Parse("1352");
            refDimensioning5851Con.EndGradingPointKey=Key16.Parse("1364");
            refDimensioning5851Con.Factor=1;
            refDimensioning5851Con.Offset=8;
            refDimensioning.AddConcreteDimensioningData(refDimensioning5851Con);
            // The second entry differs from the first only in its end point, 1366 instead of 1364.
            var refDimensioning5851Con2 = refDimensioning.CreateConcreteDimensioningData();
            refDimensioning5851Con2.StartGradingPointKey = Key16.Parse("1352");
            refDimensioning5851Con2.EndGradingPointKey = Key16.Parse("1366");
            refDimensioning5851Con2.Factor = 1;
            refDimensioning5851Con2.Offset = 8;
            refDimensioning.AddConcreteDimensioningData(refDimensioning5851Con2);
            tableDimensioning.AddOrSet(refDimensioning);

            // 16452
            refDimensioning = tableDimensioning.CreateItem();
            // Dimensioning 16452 is driven by formula 16400, which F18200 also reads. It spans
            // 2367 and 2368, a mirror pair on piece 52, with offset 6.
            refDimensioning.IsHorizontal=true;
            refDimensioning.FabricPieceKey=Key16.Parse("52");
            refDimensioning.ShapeTypeControlId=Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            refDimensioning.Key=Key16.Parse("16452");
            refDimensioning.FormulaKey=Key16.Parse("16400");
            var refDimensioning16452ResponseM = refDimensioning.CreateSizeSpecificDimensioningData();
            refDimensioning16452ResponseM.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"); // M
            refDimensioning.AddSizeSpecificDimensioningData(refDimensioning16452ResponseM);
            var refDimensioning16452C = refDimensioning.CreateConcreteDimensioningData();
            refDimensioning16452C.StartGradingPointKey=Key16.Parse("2367");
            refDimensioning16452C.EndGradingPointKey=Key16.Parse("2368");
            refDimensioning16452C.Factor=1;
            refDimensioning16452C.Offset=6;
            refDimensioning.AddConcreteDimensioningData(refDimensioning16452C);
            tableDimensioning.AddOrSet(refDimensioning);

            // 5752
            refDimensioning = tableDimensioning.CreateItem();
            // Dimensioning 5752 ties measurement 5700, created at the top, to piece 52. Both
            // entries start at 2354, which this setter does not create, and end at 2368 and 2366
            // with offset 8. IsHorizontal is not set.
            refDimensioning.FabricPieceKey=Key16.Parse("52");
            refDimensioning.ShapeTypeControlId=Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            refDimensioning.Key=Key16.Parse("5752");
            refDimensioning.MeasurementKey=Key16.Parse("5700");
            var refDimensioning5752M = refDimensioning.CreateSizeSpecificDimensioningData();
            refDimensioning5752M.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"); // M
            refDimensioning.AddSizeSpecificDimensioningData(refDimensioning5752M);
            var refDimensioning5752C = refDimensioning.CreateConcreteDimensioningData();
            refDimensioning5752C.StartGradingPointKey=Key16.Parse("2354");
            refDimensioning5752C.EndGradingPointKey=Key16.Parse("2368");
            refDimensioning5752C.Factor=1;
            refDimensioning5752C.Offset=8;
            refDimensioning.AddConcreteDimensioningData(refDimensioning5752C);
            var refDimensioning5752C2 = refDimensioning.CreateConcreteDimensioningData();
            refDimensioning5752C2.StartGradingPointKey = Key16.Parse("2354");
            refDimensioning5752C2.EndGradingPointKey = Key16.Parse("2366");
            refDimensioning5752C2.Factor = 1;
            refDimensioning5752C2.Offset = 8;
            refDimensioning.AddConcreteDimensioningData(refDimensioning5752C2);
            tableDimensioning.AddOrSet(refDimensioning);

            // 7852
            refDimensioning = tableDimensioning.CreateItem();
            // Dimensioning 7852 uses measurement 7800, the same one F18200 subtracts half of. It
            // spans the mirror pairs 2365/2366 and 2363/2364, each with offset 2.5.
            refDimensioning.IsHorizontal=true;
            refDimensioning.FabricPieceKey=Key16.Parse("52");
            refDimensioning.ShapeTypeControlId=Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            refDimensioning.Key=Key16.Parse("7852");
            refDimensioning.MeasurementKey=Key16.Parse("7800");
            var refDimensioning7852ResponseM = refDimensioning.CreateSizeSpecificDimensioningData();
            refDimensioning7852ResponseM.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"); // M
            // The corrections are written -0.5 here and -.5 in row 5851. Both literals are the
            // same double, giving -0.5 cm and -2 stitches in each row.
            refDimensioning7852ResponseM.CorrectionInCm=-0.5;
            refDimensioning7852ResponseM.CorrectionInStitches=-2;
            refDimensioning.AddSizeSpecificDimensioningData(refDimensioning7852ResponseM);
            var refDimensioning7852Con = refDimensioning.CreateConcreteDimensioningData();
            refDimensioning7852Con.StartGradingPointKey=Key16.Parse("2365");
            refDimensioning7852Con.EndGradingPointKey=Key16.Parse("2366");
            refDimensioning7852Con.Factor=1;
            refDimensioning7852Con.Offset=2.5; 
            refDimensioning.AddConcreteDimensioningData(refDimensioning7852Con);
            var refDimensioning7852Con2 = refDimensioning.CreateConcreteDimensioningData();
            refDimensioning7852Con2.StartGradingPointKey = Key16.Parse("2363");
            refDimensioning7852Con2.EndGradingPointKey = Key16.Parse("2364");
            refDimensioning7852Con2.Factor = 1;
            refDimensioning7852Con2.Offset = 2.5; 
            refDimensioning.AddConcreteDimensioningData(refDimensioning7852Con2);
            tableDimensioning.AddOrSet(refDimensioning);

            // 7752
            refDimensioning = tableDimensioning.CreateItem();
            // Dimensioning 7752 fans out from 2366 to both 2364 and 2362, with offset 8 on each
            // entry. It is driven by measurement 7700, which also drives 7766 on piece 66.
            // IsHorizontal is not set.
            refDimensioning.FabricPieceKey=Key16.Parse("52");
            refDimensioning.ShapeTypeControlId=Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            refDimensioning.Key=Key16.Parse("7752");
            refDimensioning.MeasurementKey=Key16.Parse("7700");
            var refDimensioning7752M = refDimensioning.CreateSizeSpecificDimensioningData();
            refDimensioning7752M.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"); // M
            refDimensioning.AddSizeSpecificDimensioningData(refDimensioning7752M);
            var refDimensioning7752C = refDimensioning.CreateConcreteDimensioningData();
            refDimensioning7752C.StartGradingPointKey=Key16.Parse("2366");
            refDimensioning7752C.EndGradingPointKey=Key16.Parse("2364");
            refDimensioning7752C.Factor=1;
            refDimensioning7752C.Offset=8;
            refDimensioning.AddConcreteDimensioningData(refDimensioning7752C);
            var refDimensioning7752C2 = refDimensioning.CreateConcreteDimensioningData();
            refDimensioning7752C2.StartGradingPointKey = Key16.Parse("2366");
            refDimensioning7752C2.EndGradingPointKey = Key16.Parse("2362");
            refDimensioning7752C2.Factor = 1;
            refDimensioning7752C2.Offset = 8;
            refDimensioning.AddConcreteDimensioningData(refDimensioning7752C2);
            tableDimensioning.AddOrSet(refDimensioning);

            // 18265
            refDimensioning = tableDimensioning.CreateItem();
            // Dimensioning 18265 applies formula 18200 to the new piece 65. It spans 15305/15306
            // and 15307/15308 with offset 1.5 each. 15305 and 15306 are declared mirror partners;
            // 15307 and 15308 have no dependency between them.
            refDimensioning.IsHorizontal=true;
            refDimensioning.FabricPieceKey=Key16.Parse("65");
            refDimensioning.ShapeTypeControlId=Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            refDimensioning.Key=Key16.Parse("18265");
            refDimensioning.FormulaKey=Key16.Parse("18200");
            var refDimensioning18265M = refDimensioning.CreateSizeSpecificDimensioningData();
            refDimensioning18265M.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"); // M
            refDimensioning.AddSizeSpecificDimensioningData(refDimensioning18265M);
            var refDimensioning18265Con = refDimensioning.CreateConcreteDimensioningData();
            refDimensioning18265Con.StartGradingPointKey=Key16.Parse("15305");
            refDimensioning18265Con.EndGradingPointKey=Key16.Parse("15306");
            refDimensioning18265Con.Factor=1;
            refDimensioning18265Con.Offset=1.5;
            refDimensioning.AddConcreteDimensioningData(refDimensioning18265Con);
            var refDimensioning18265Con2 = refDimensioning.CreateConcreteDimensioningData();
            refDimensioning18265Con2.StartGradingPointKey = Key16.Parse("15307");
            refDimensioning18265Con2.EndGradingPointKey = Key16.Parse("15308");
            refDimensioning18265Con2.Factor = 1;
            refDimensioning18265Con2.Offset = 1.5;
            refDimensioning.AddConcreteDimensioningData(refDimensioning18265Con2);
            tableDimensioning.AddOrSet(refDimensioning);

            // 7665
            refDimensioning = tableDimensioning.CreateItem();
            // Dimensioning 7665 uses measurement 7600 on piece 65, from 15306 to 15304, in one
            // entry with offset 5.
            refDimensioning.FabricPieceKey=Key16.Parse("65");
            refDimensioning.ShapeTypeControlId=Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            refDimensioning.Key=Key16.Parse("7665");
            refDimensioning.MeasurementKey=Key16.Parse("7600");
            var refDimensioning7665M = refDimensioning.CreateSizeSpecificDimensioningData();
            refDimensioning7665M.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"); // M
            refDimensioning.AddSizeSpecificDimensioningData(refDimensioning7665M);
            var refDimensioning7665Con = refDimensioning.CreateConcreteDimensioningData();
            refDimensioning7665Con.StartGradingPointKey=Key16.Parse("15306");
            refDimensioning7665Con.EndGradingPointKey=Key16.Parse("15304");
            refDimensioning7665Con.Factor=1;
            refDimensioning7665Con.Offset=5;
            refDimensioning.AddConcreteDimensioningData(refDimensioning7665Con);
            tableDimensioning.AddOrSet(refDimensioning);

            // 16565
            refDimensioning = tableDimensioning.CreateItem();
            // Dimensioning 16565 applies formula 16500 to three horizontal point pairs on piece
            // 65: 15301/15302, 15303/15304 and 15305/15306. Their offsets are -4, 6 and 10.
            refDimensioning.IsHorizontal=true;
            refDimensioning.FabricPieceKey=Key16.Parse("65");
            refDimensioning.ShapeTypeControlId=Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            refDimensioning.Key=Key16.Parse("16565");
            refDimensioning.FormulaKey=Key16.Parse("16500");
            var refDimensioning16565ResponseM = refDimensioning.CreateSizeSpecificDimensioningData();
            refDimensioning16565ResponseM.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"); // M
            refDimensioning.AddSizeSpecificDimensioningData(refDimensioning16565ResponseM);
            var refDimensioning16565Con = refDimensioning.CreateConcreteDimensioningData();
            refDimensioning16565Con.StartGradingPointKey=Key16.Parse("15301");
            refDimensioning16565Con.EndGradingPointKey=Key16.Parse("15302");
            refDimensioning16565Con.Factor=1;
            refDimensioning16565Con.Offset=-4;
            refDimensioning.AddConcreteDimensioningData(refDimensioning16565Con);
            var refDimensioning16565Con2 = refDimensioning.CreateConcreteDimensioningData();
            refDimensioning16565Con2.StartGradingPointKey = Key16.Parse("15303");
            refDimensioning16565Con2.EndGradingPointKey = Key16.Parse("15304");
            refDimensioning16565Con2.Factor = 1;
            refDimensioning16565Con2.Offset = 6;
            refDimensioning.AddConcreteDimensioningData(refDimensioning16565Con2);
            var refDimensioning16565Con3 = refDimensioning.CreateConcreteDimensioningData();
            refDimensioning16565Con3.StartGradingPointKey = Key16.Parse("15305");
            refDimensioning16565Con3.EndGradingPointKey = Key16.Parse("15306");
            refDimensioning16565Con3.Factor = 1;
            refDimensioning16565Con3.Offset = 10;
            refDimensioning.AddConcreteDimensioningData(refDimensioning16565Con3);
            tableDimensioning.AddOrSet(refDimensioning);

            // 6265
            refDimensioning = tableDimensioning.CreateItem();
            // Dimensioning 6265 fans out from 15301 to 15305, 15307 and 15308, with offset -4 on
            // all three entries, and is driven by measurement 6200. IsHorizontal is left unset, as
            // on every fan-out row in this method.
            refDimensioning.FabricPieceKey=Key16.Parse("65");
            refDimensioning.ShapeTypeControlId=Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            refDimensioning.Key=Key16.Parse("6265");
            refDimensioning.MeasurementKey=Key16.Parse("6200");
            var refDimensioning6265M = refDimensioning.CreateSizeSpecificDimensioningData();
            refDimensioning6265M.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"); // M
            refDimensioning.AddSizeSpecificDimensioningData(refDimensioning6265M);
            var refDimensioning6265Con = refDimensioning.CreateConcreteDimensioningData();
            refDimensioning6265Con.StartGradingPointKey=Key16.Parse("15301");
            refDimensioning6265Con.EndGradingPointKey=Key16.Parse("15305");
            refDimensioning6265Con.Factor=1;
            refDimensioning6265Con.Offset=-4;
            refDimensioning.AddConcreteDimensioningData(refDimensioning6265Con);
            var refDimensioning6265Con2 = refDimensioning.CreateConcreteDimensioningData();
            refDimensioning6265Con2.StartGradingPointKey = Key16.Parse("15301");
            refDimensioning6265Con2.EndGradingPointKey = Key16.Parse("15307");
            refDimensioning6265Con2.Factor = 1;
            refDimensioning6265Con2.Offset = -4;
            refDimensioning.AddConcreteDimensioningData(refDimensioning6265Con2);
            var refDimensioning6265Con3 = refDimensioning.CreateConcreteDimensioningData();
            refDimensioning6265Con3.StartGradingPointKey = Key16.Parse("15301");
            refDimensioning6265Con3.EndGradingPointKey = Key16.Parse("15308");
            refDimensioning6265Con3.Factor = 1;
            refDimensioning6265Con3.Offset = -4;
            refDimensioning.AddConcreteDimensioningData(refDimensioning6265Con3);
            tableDimensioning.AddOrSet(refDimensioning);

            // 7866
            refDimensioning = tableDimensioning.CreateItem();
            // Dimensioning 7866 reuses measurement 7800, which already drives 7852 on piece 52,
            // for piece 66. It fans out from 16301 to 16303 and 16305, with offset -4 on each
            // entry.
            refDimensioning.FabricPieceKey=Key16.Parse("66");
            refDimensioning.ShapeTypeControlId=Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            refDimensioning.Key=Key16.Parse("7866");
            refDimensioning.MeasurementKey=Key16.Parse("7800");
            var refDimensioning7866ResponseM = refDimensioning.CreateSizeSpecificDimensioningData();
            refDimensioning7866ResponseM.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"); // M
            refDimensioning.AddSizeSpecificDimensioningData(refDimensioning7866ResponseM);
            var refDimensioning7866Con = refDimensioning.CreateConcreteDimensioningData();
            refDimensioning7866Con.StartGradingPointKey=Key16.Parse("16301");
            refDimensioning7866Con.EndGradingPointKey=Key16.Parse("16303");
            refDimensioning7866Con.Factor=1;
            refDimensioning7866Con.Offset=-4;
            refDimensioning.AddConcreteDimensioningData(refDimensioning7866Con);
            var refDimensioning7866Con2 = refDimensioning.CreateConcreteDimensioningData();
            refDimensioning7866Con2.StartGradingPointKey = Key16.Parse("16301");
            refDimensioning7866Con2.EndGradingPointKey = Key16.Parse("16305");
            refDimensioning7866Con2.Factor = 1;
            refDimensioning7866Con2.Offset = -4;
            refDimensioning.AddConcreteDimensioningData(refDimensioning7866Con2);
            tableDimensioning.AddOrSet(refDimensioning);

            // 7766
            refDimensioning = tableDimensioning.CreateItem();
            // Dimensioning 7766 uses measurement 7700 on piece 66 across the mirror pairs
            // 16301/16302 and 16303/16304. The offsets are -4 and 4.
            refDimensioning.IsHorizontal=true;
            refDimensioning.FabricPieceKey=Key16.Parse("66");
            refDimensioning.ShapeTypeControlId=Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            refDimensioning.Key=Key16.Parse("7766");
            refDimensioning.MeasurementKey=Key16.Parse("7700");
            var refDimensioning7766ResponseM = refDimensioning.CreateSizeSpecificDimensioningData();
            refDimensioning7766ResponseM.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"); // M
            refDimensioning.AddSizeSpecificDimensioningData(refDimensioning7766ResponseM);
            var refDimensioning7766Con = refDimensioning.CreateConcreteDimensioningData();
            refDimensioning7766Con.StartGradingPointKey=Key16.Parse("16301");
            refDimensioning7766Con.EndGradingPointKey=Key16.Parse("16302");
            refDimensioning7766Con.Factor=1;
            refDimensioning7766Con.Offset=-4;
            refDimensioning.AddConcreteDimensioningData(refDimensioning7766Con);
            var refDimensioning7766Con2 = refDimensioning.CreateConcreteDimensioningData();
            refDimensioning7766Con2.StartGradingPointKey = Key16.Parse("16303");
            refDimensioning7766Con2.EndGradingPointKey = Key16.Parse("16304");
            refDimensioning7766Con2.Factor = 1;
            refDimensioning7766Con2.Offset = 4;
            refDimensioning.AddConcreteDimensioningData(refDimensioning7766Con2);
            tableDimensioning.AddOrSet(refDimensioning);


            //
            // Graduierungspunkte
            //

            ITableRefGradingPoint tableGradingPoint = shapeData.Grading.TableGradingPoint;

            //
            // Teil 51
            //

            // 1361
            var gradingPoint1361 = tableGradingPoint.CreateItem();
            gradingPoint1361.FabricPieceKey=Key16.Parse("51");
            // Each piece-51 point gets exactly one Mirror dependency on the vertical axis, naming
            // its partner. 1361 names 1362 here, and 1362 names 1361 further down. Because the
            // pairing is written from both sides, a changed partner key must be changed in both
            // blocks.
            Phx.Components.Data.PatternData.Tables.IGradingPointDependencyRef gradingPoint1361Mirr = gradingPoint1361.CreateDependency(GradingPointDependendyKind.Mirror);
            gradingPoint1361Mirr.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradingPoint1361Mirr.KindMirrorGradingPointMirrored=Key16.Parse("1362");
            gradingPoint1361.AddDependency(gradingPoint1361Mirr);
            gradingPoint1361.ShapeTypeControlId=Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gradingPoint1361.Key=Key16.Parse("1361");
            // On every grading point, the dependency is attached and ShapeTypeControlId and Key
            // are set before AddOrSet stores the row.
            tableGradingPoint.AddOrSet(gradingPoint1361);

            // 1363
            var gradingPoint1363 = tableGradingPoint.CreateItem();
            gradingPoint1363.FabricPieceKey=Key16.Parse("51");
            Phx.Components.Data.PatternData.Tables.IGradingPointDependencyRef gradingPoint1363Mirr = gradingPoint1363.CreateDependency(GradingPointDependendyKind.Mirror);
            gradingPoint1363Mirr.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradingPoint1363Mirr.KindMirrorGradingPointMirrored=Key16.Parse("1364");
            gradingPoint1363.AddDependency(gradingPoint1363Mirr);
            gradingPoint1363.ShapeTypeControlId=Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gradingPoint1363.Key=Key16.Parse("1363");
            tableGradingPoint.AddOrSet(gradingPoint1363);

            // 1365
            var gradingPoint1365 = tableGradingPoint.CreateItem();
            gradingPoint1365.FabricPieceKey=Key16.Parse("51");
            Phx.Components.Data.PatternData.Tables.IGradingPointDependencyRef gradingPoint1365Mirr = gradingPoint1365.CreateDependency(GradingPointDependendyKind.Mirror);
            gradingPoint1365Mirr.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradingPoint1365Mirr.KindMirrorGradingPointMirrored=Key16.Parse("1366");
            gradingPoint1365.AddDependency(gradingPoint1365Mirr);
            gradingPoint1365.ShapeTypeControlId=Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gradingPoint1365.Key=Key16.Parse("1365");
            tableGradingPoint.AddOrSet(gradingPoint1365);

            // 1362
            var gradingPoint1362 = tableGradingPoint.CreateItem();
            // The back-references start here: 1362, 1364 and 1366 each name the odd partner that
            // named them.
            gradingPoint1362.FabricPieceKey=Key16.Parse("51");
            Phx.Components.Data.PatternData.Tables.IGradingPointDependencyRef gradingPoint1362Mirr = gradingPoint1362.CreateDependency(GradingPointDependendyKind.Mirror);
            gradingPoint1362Mirr.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradingPoint1362Mirr.KindMirrorGradingPointMirrored=Key16.Parse("1361");
            gradingPoint1362.AddDependency(gradingPoint1362Mirr);
            gradingPoint1362.ShapeTypeControlId=Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gradingPoint1362.Key=Key16.Parse("1362");
            tableGradingPoint.AddOrSet(gradingPoint1362);

            // 1364
            var gradingPoint1364 = tableGradingPoint.CreateItem();
            gradingPoint1364.FabricPieceKey=Key16.Parse("51");
            Phx.Components.Data.PatternData.Tables.IGradingPointDependencyRef gradingPoint1364Mirr = gradingPoint1364.CreateDependency(GradingPointDependendyKind.Mirror);
            gradingPoint1364Mirr.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradingPoint1364Mirr.KindMirrorGradingPointMirrored=Key16.Parse("1363");
            gradingPoint1364.AddDependency(gradingPoint1364Mirr);
            gradingPoint1364.ShapeTypeControlId=Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gradingPoint1364.Key=Key16.Parse("1364");
            tableGradingPoint.AddOrSet(gradingPoint1364);

            // 1366
            var gradingPoint1366 = tableGradingPoint.CreateItem();
            gradingPoint1366.FabricPieceKey=Key16.Parse("51");
            Phx.Components.Data.PatternData.Tables.IGradingPointDependencyRef gradingPoint1366Mirr = gradingPoint1366.CreateDependency(GradingPointDependendyKind.Mirror);
            gradingPoint1366Mirr.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradingPoint1366Mirr.KindMirrorGradingPointMirrored=Key16.Parse("1365");
            gradingPoint1366.AddDependency(gradingPoint1366Mirr);
            gradingPoint1366.ShapeTypeControlId=Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gradingPoint1366.Key=Key16.Parse("1366");
            tableGradingPoint.AddOrSet(gradingPoint1366);

            //
            // Teil 52
            //

            // 2367
            var gradingPoint2367 = tableGradingPoint.CreateItem();
            // Piece 52 has four mirror pairs built the same way: 2361/2362, 2363/2364, 2365/2366
            // and 2367/2368. Each pair carries a line with an odd-hundred key on its odd point and
            // a RightHalf twin on its even point. For example, 36700 sits on 2367 and 36800 on
            // 2368.
            gradingPoint2367.FabricPieceKey=Key16.Parse("52");
            Phx.Components.Data.PatternData.Tables.IGradingPointDependencyRef gradingPoint2367Mirr = gradingPoint2367.CreateDependency(GradingPointDependendyKind.Mirror);
            gradingPoint2367Mirr.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradingPoint2367Mirr.KindMirrorGradingPointMirrored=Key16.Parse("2368");
            gradingPoint2367.AddDependency(gradingPoint2367Mirr);
            gradingPoint2367.ShapeTypeControlId=Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gradingPoint2367.Key=Key16.Parse("2367");
            tableGradingPoint.AddOrSet(gradingPoint2367);

            // 2365
            var gradingPoint2365 = tableGradingPoint.CreateItem();
            gradingPoint2365.FabricPieceKey=Key16.Parse("52");
            Phx.Components.Data.PatternData.Tables.IGradingPointDependencyRef gradingPoint2365Mirr = gradingPoint2365.CreateDependency(GradingPointDependendyKind.Mirror);
            gradingPoint2365Mirr.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradingPoint2365Mirr.KindMirrorGradingPointMirrored=Key16.Parse("2366");
            gradingPoint2365.AddDependency(gradingPoint2365Mirr);
            gradingPoint2365.ShapeTypeControlId=Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gradingPoint2365.Key=Key16.Parse("2365");
            tableGradingPoint.AddOrSet(gradingPoint2365);

            // 2363
            var gradingPoint2363 = tableGradingPoint.CreateItem();
            gradingPoint2363.FabricPieceKey=Key16.Parse("52");
            Phx.Components.Data.PatternData.Tables.IGradingPointDependencyRef gradingPoint2363Mirr = gradingPoint2363.CreateDependency(GradingPointDependendyKind.Mirror);
            gradingPoint2363Mirr.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradingPoint2363Mirr.KindMirrorGradingPointMirrored=Key16.Parse("2364");
            gradingPoint2363.AddDependency(gradingPoint2363Mirr);
            gradingPoint2363.ShapeTypeControlId=Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gradingPoint2363.Key=Key16.Parse("2363");
            tableGradingPoint.AddOrSet(gradingPoint2363);

            // 2361
            var gradingPoint2361 = tableGradingPoint.CreateItem();
            gradingPoint2361.FabricPieceKey=Key16.Parse("52");
            Phx.Components.Data.PatternData.Tables.IGradingPointDependencyRef gradingPoint2361Mirr = gradingPoint2361.CreateDependency(GradingPointDependendyKind.Mirror);
            gradingPoint2361Mirr.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradingPoint2361Mirr.KindMirrorGradingPointMirrored=Key16.Parse("2362");
            gradingPoint2361.AddDependency(gradingPoint2361Mirr);
            gradingPoint2361.ShapeTypeControlId=Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gradingPoint2361.Key=Key16.Parse("2361");
            tableGradingPoint.AddOrSet(gradingPoint2361);

            // 2368
            var gradingPoint2368 = tableGradingPoint.CreateItem();
            gradingPoint2368.FabricPieceKey=Key16.Parse("52");
            Phx.Components.Data.PatternData.Tables.IGradingPointDependencyRef gradingPoint2368Mirr = gradingPoint2368.CreateDependency(GradingPointDependendyKind.Mirror);
            gradingPoint2368Mirr.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradingPoint2368Mirr.KindMirrorGradingPointMirrored=Key16.Parse("2367");
            gradingPoint2368.AddDependency(gradingPoint2368Mirr);
            gradingPoint2368.ShapeTypeControlId=Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gradingPoint2368.Key=Key16.Parse("2368");
            tableGradingPoint.AddOrSet(gradingPoint2368);

            // 2366
            var gradingPoint2366 = tableGradingPoint.CreateItem();
            gradingPoint2366.FabricPieceKey=Key16.Parse("52");
            Phx.Components.Data.PatternData.Tables.IGradingPointDependencyRef gradingPoint2366Mirr = gradingPoint2366.CreateDependency(GradingPointDependendyKind.Mirror);
            gradingPoint2366Mirr.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradingPoint2366Mirr.KindMirrorGradingPointMirrored=Key16.Parse("2365");
            gradingPoint2366.AddDependency(gradingPoint2366Mirr);
            gradingPoint2366.ShapeTypeControlId=Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gradingPoint2366.Key=Key16.Parse("2366");
            tableGradingPoint.AddOrSet(gradingPoint2366);

            // 2364
            var gradingPoint2364 = tableGradingPoint.CreateItem();
            gradingPoint2364.FabricPieceKey=Key16.Parse("52");
            Phx.Components.Data.PatternData.Tables.IGradingPointDependencyRef gradingPoint2364Mirr = gradingPoint2364.CreateDependency(GradingPointDependendyKind.Mirror);
            gradingPoint2364Mirr.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradingPoint2364Mirr.KindMirrorGradingPointMirrored=Key16.Parse("2363");
            gradingPoint2364.AddDependency(gradingPoint2364Mirr);
            gradingPoint2364.ShapeTypeControlId=Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gradingPoint2364.Key=Key16.Parse("2364");
            tableGradingPoint.AddOrSet(gradingPoint2364);

            // 2362
            var gradingPoint2362 = tableGradingPoint.CreateItem();
            gradingPoint2362.FabricPieceKey=Key16.Parse("52");
            Phx.Components.Data.PatternData.Tables.IGradingPointDependencyRef gradingPoint2362Mirr = gradingPoint2362.CreateDependency(GradingPointDependendyKind.Mirror);
            gradingPoint2362Mirr.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradingPoint2362Mirr.KindMirrorGradingPointMirrored=Key16.Parse("2361");
            gradingPoint2362.AddDependency(gradingPoint2362Mirr);
            gradingPoint2362.ShapeTypeControlId=Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gradingPoint2362.Key=Key16.Parse("2362");
            tableGradingPoint.AddOrSet(gradingPoint2362);

            //
            // Teil 65
            //

            // 65470
            var gradingPoint65470 = tableGradingPoint.CreateItem();
            // 65470 is given OriginKind.Independent and only a Position dependency on 15301. The
            // block for 15301 holds a Position dependency back on 65470, so the two points name
            // each other. Mark 1 of piece 65 is placed on 65470.
            gradingPoint65470.FabricPieceKey=Key16.Parse("65");
            gradingPoint65470.ShapeTypeControlId=Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gradingPoint65470.OriginKind = OriginKind.Independent;
            Phx.Components.Data.PatternData.Tables.IGradingPointDependencyRef gradingPoint65470Posi = gradingPoint65470.CreateDependency(GradingPointDependendyKind.Position);
            gradingPoint65470Posi.KindPositionGradingPoint=Key16.Parse("15301");
            gradingPoint65470.AddDependency(gradingPoint65470Posi);
            gradingPoint65470.Key=Key16.Parse("65470");
            tableGradingPoint.AddOrSet(gradingPoint65470);
            // 15301
            var gradingPoint15301 = tableGradingPoint.CreateItem();
            gradingPoint15301.FabricPieceKey=Key16.Parse("65");
            Phx.Components.Data.PatternData.Tables.IGradingPointDependencyRef gradingPoint15301Mirr = gradingPoint15301.CreateDependency(GradingPointDependendyKind.Mirror);
            gradingPoint15301Mirr.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradingPoint15301Mirr.KindMirrorGradingPointMirrored=Key16.Parse("15302");
            gradingPoint15301.AddDependency(gradingPoint15301Mirr);
            gradingPoint15301.ShapeTypeControlId=Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            Phx.Components.Data.PatternData.Tables.IGradingPointDependencyRef gradingPoint15301Posi = gradingPoint15301.CreateDependency(GradingPointDependendyKind.Position);
            gradingPoint15301Posi.KindPositionGradingPoint=Key16.Parse("65470");
            gradingPoint15301.AddDependency(gradingPoint15301Posi);
            gradingPoint15301.Key=Key16.Parse("15301");
            tableGradingPoint.AddOrSet(gradingPoint15301);

            // 15303
            var gradingPoint15303 = tableGradingPoint.CreateItem();
            gradingPoint15303.FabricPieceKey=Key16.Parse("65");
            Phx.Components.Data.PatternData.Tables.IGradingPointDependencyRef gradingPoint15303Mirr = gradingPoint15303.CreateDependency(GradingPointDependendyKind.Mirror);
            gradingPoint15303Mirr.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradingPoint15303Mirr.KindMirrorGradingPointMirrored=Key16.Parse("15304");
            gradingPoint15303.AddDependency(gradingPoint15303Mirr);
            gradingPoint15303.ShapeTypeControlId=Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gradingPoint15303.Key=Key16.Parse("15303");
            tableGradingPoint.AddOrSet(gradingPoint15303);
            // 15302
            var gradingPoint15302 = tableGradingPoint.CreateItem();
            // 15302 and 15304 name their odd partners back, completing the pairs 15301/15302 and
            // 15303/15304.
            gradingPoint15302.FabricPieceKey=Key16.Parse("65");
            Phx.Components.Data.PatternData.Tables.IGradingPointDependencyRef gradingPoint15302Mirr = gradingPoint15302.CreateDependency(GradingPointDependendyKind.Mirror);
            gradingPoint15302Mirr.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradingPoint15302Mirr.KindMirrorGradingPointMirrored=Key16.Parse("15301");
            gradingPoint15302.AddDependency(gradingPoint15302Mirr);
            gradingPoint15302.ShapeTypeControlId=Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gradingPoint15302.Key=Key16.Parse("15302");
            tableGradingPoint.AddOrSet(gradingPoint15302);
            // 15304
            var gradingPoint15304 = tableGradingPoint.CreateItem();
            gradingPoint15304.FabricPieceKey=Key16.Parse("65");
            Phx.Components.Data.PatternData.Tables.IGradingPointDependencyRef gradingPoint15304Mirr = gradingPoint15304.CreateDependency(GradingPointDependendyKind.Mirror);
            gradingPoint15304Mirr.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradingPoint15304Mirr.KindMirrorGradingPointMirrored=Key16.Parse("15303");
            gradingPoint15304.AddDependency(gradingPoint15304Mirr);
            gradingPoint15304.ShapeTypeControlId=Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gradingPoint15304.Key=Key16.Parse("15304");
            tableGradingPoint.AddOrSet(gradingPoint15304);
            // 15305
            var gradingPoint15305 = tableGradingPoint.CreateItem();
            gradingPoint15305.FabricPieceKey=Key16.Parse("65");
            Phx.Components.Data.PatternData.Tables.IGradingPointDependencyRef gradingPoint15305Mirr = gradingPoint15305.CreateDependency(GradingPointDependendyKind.Mirror);
            gradingPoint15305Mirr.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradingPoint15305Mirr.KindMirrorGradingPointMirrored=Key16.Parse("15306");
            gradingPoint15305.AddDependency(gradingPoint15305Mirr);
            gradingPoint15305.ShapeTypeControlId=Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gradingPoint15305.Key=Key16.Parse("15305");
            tableGradingPoint.AddOrSet(gradingPoint15305);
            // 15306
            var gradingPoint15306 = tableGradingPoint.CreateItem();
            gradingPoint15306.FabricPieceKey=Key16.Parse("65");
            Phx.Components.Data.PatternData.Tables.IGradingPointDependencyRef gradingPoint15306Mirr = gradingPoint15306.CreateDependency(GradingPointDependendyKind.Mirror);
            gradingPoint15306Mirr.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradingPoint15306Mirr.KindMirrorGradingPointMirrored=Key16.Parse("15305");
            gradingPoint15306.AddDependency(gradingPoint15306Mirr);
            gradingPoint15306.ShapeTypeControlId=Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gradingPoint15306.Key=Key16.Parse("15306");
            tableGradingPoint.AddOrSet(gradingPoint15306);
            // 15307
            var gradingPoint15307 = tableGradingPoint.CreateItem();
            gradingPoint15307.FabricPieceKey=Key16.Parse("65");
            gradingPoint15307.ShapeTypeControlId=Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gradingPoint15307.Key=Key16.Parse("15307");
            tableGradingPoint.AddOrSet(gradingPoint15307);
            // 15308
            var gradingPoint15308 = tableGradingPoint.CreateItem();
            gradingPoint15308.FabricPieceKey=Key16.Parse("65");
            gradingPoint15308.ShapeTypeControlId=Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gradingPoint15308.Key=Key16.Parse("15308");
            tableGradingPoint.AddOrSet(gradingPoint15308);
            // 15310
            var gradingPoint15310 = tableGradingPoint.CreateItem();
            // 15310 has no partner. Of the lines on points without dependencies, 31000 is the only
            // one whose key ends in an even hundred without a matching odd-hundred line, because
            // no key 30900 is added to piece 65.
            gradingPoint15310.FabricPieceKey=Key16.Parse("65");
            gradingPoint15310.ShapeTypeControlId=Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gradingPoint15310.Key=Key16.Parse("15310");
            tableGradingPoint.AddOrSet(gradingPoint15310);

            //
            // Teil 66
            //

            // 65469
            var gradingPoint65469 = tableGradingPoint.CreateItem();
            // Piece 66 repeats piece 65's origin setup. 65469 is Independent with a Position link
            // to 16301, 16301 links back, and mark 1 of piece 66 sits on 65469.
            gradingPoint65469.FabricPieceKey=Key16.Parse("66");
            gradingPoint65469.ShapeTypeControlId=Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gradingPoint65469.OriginKind = OriginKind.Independent;
            Phx.Components.Data.PatternData.Tables.IGradingPointDependencyRef gradingPoint65469Posi = gradingPoint65469.CreateDependency(GradingPointDependendyKind.Position);
            gradingPoint65469Posi.KindPositionGradingPoint=Key16.Parse("16301");
            gradingPoint65469.AddDependency(gradingPoint65469Posi);
            gradingPoint65469.Key=Key16.Parse("65469");
            tableGradingPoint.AddOrSet(gradingPoint65469);
            // 16301
            var gradingPoint16301 = tableGradingPoint.CreateItem();
            // 16301 pairs with 16302. It is also piece 66's vertical reference point, the start of
            // both 7866 entries, and the start of the first 7766 entry.
            gradingPoint16301.FabricPieceKey=Key16.Parse("66");
            Phx.Components.Data.PatternData.Tables.IGradingPointDependencyRef gradingPoint16301Mirr = gradingPoint16301.CreateDependency(GradingPointDependendyKind.Mirror);
            gradingPoint16301Mirr.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradingPoint16301Mirr.KindMirrorGradingPointMirrored=Key16.Parse("16302");
            gradingPoint16301.AddDependency(gradingPoint16301Mirr);
            gradingPoint16301.ShapeTypeControlId=Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            Phx.Components.Data.PatternData.Tables.IGradingPointDependencyRef gradingPoint16301Posi = gradingPoint16301.CreateDependency(GradingPointDependendyKind.Position);
            gradingPoint16301Posi.KindPositionGradingPoint=Key16.Parse("65469");
            gradingPoint16301.AddDependency(gradingPoint16301Posi);
            gradingPoint16301.Key=Key16.Parse("16301");
            tableGradingPoint.AddOrSet(gradingPoint16301);
            // 16302
            var gradingPoint16302 = tableGradingPoint.CreateItem();
            gradingPoint16302.FabricPieceKey=Key16.Parse("66");
            Phx.Components.Data.PatternData.Tables.IGradingPointDependencyRef gradingPoint16302Mirr = gradingPoint16302.CreateDependency(GradingPointDependendyKind.Mirror);
            gradingPoint16302Mirr.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradingPoint16302Mirr.KindMirrorGradingPointMirrored=Key16.Parse("16301");
            gradingPoint16302.AddDependency(gradingPoint16302Mirr);
            gradingPoint16302.ShapeTypeControlId=Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gradingPoint16302.Key=Key16.Parse("16302");
            tableGradingPoint.AddOrSet(gradingPoint16302);
            // 16303
            var gradingPoint16303 = tableGradingPoint.CreateItem();
            gradingPoint16303.FabricPieceKey=Key16.Parse("66");
            Phx.Components.Data.PatternData.Tables.IGradingPointDependencyRef gradingPoint16303Mirr = gradingPoint16303.CreateDependency(GradingPointDependendyKind.Mirror);
            gradingPoint16303Mirr.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradingPoint16303Mirr.KindMirrorGradingPointMirrored=Key16.Parse("16304");
            gradingPoint16303.AddDependency(gradingPoint16303Mirr);
            gradingPoint16303.ShapeTypeControlId=Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gradingPoint16303.Key=Key16.Parse("16303");
            tableGradingPoint.AddOrSet(gradingPoint16303);
            // 16304
            var gradingPoint16304 = tableGradingPoint.CreateItem();
            gradingPoint16304.FabricPieceKey=Key16.Parse("66");
            Phx.Components.Data.PatternData.Tables.IGradingPointDependencyRef gradingPoint16304Mirr = gradingPoint16304.CreateDependency(GradingPointDependendyKind.Mirror);
            gradingPoint16304Mirr.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradingPoint16304Mirr.KindMirrorGradingPointMirrored=Key16.Parse("16303");
            gradingPoint16304.AddDependency(gradingPoint16304Mirr);
            gradingPoint16304.ShapeTypeControlId=Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gradingPoint16304.Key=Key16.Parse("16304");
            tableGradingPoint.AddOrSet(gradingPoint16304);
            // 16305
            var gradingPoint16305 = tableGradingPoint.CreateItem();
            gradingPoint16305.FabricPieceKey=Key16.Parse("66");
            Phx.Components.Data.PatternData.Tables.IGradingPointDependencyRef gradingPoint16305Mirr = gradingPoint16305.CreateDependency(GradingPointDependendyKind.Mirror);
            gradingPoint16305Mirr.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradingPoint16305Mirr.KindMirrorGradingPointMirrored=Key16.Parse("16306");
            gradingPoint16305.AddDependency(gradingPoint16305Mirr);
            gradingPoint16305.ShapeTypeControlId=Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gradingPoint16305.Key=Key16.Parse("16305");
            tableGradingPoint.AddOrSet(gradingPoint16305);
            // 16306
            var gradingPoint16306 = tableGradingPoint.CreateItem();
            gradingPoint16306.FabricPieceKey=Key16.Parse("66");
            Phx.Components.Data.PatternData.Tables.IGradingPointDependencyRef gradingPoint16306Mirr = gradingPoint16306.CreateDependency(GradingPointDependendyKind.Mirror);
            gradingPoint16306Mirr.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradingPoint16306Mirr.KindMirrorGradingPointMirrored=Key16.Parse("16305");
            gradingPoint16306.AddDependency(gradingPoint16306Mirr);
            gradingPoint16306.ShapeTypeControlId=Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gradingPoint16306.Key=Key16.Parse("16306");
            tableGradingPoint.AddOrSet(gradingPoint16306);


            // 
            // Stuecke
            //

            ITableRefFabricPiece tableFabricPiece = shapeData.Grading.TableFabricPiece;
            // Fabric-piece records are written only for the two new pieces 65 and 66. Pieces 51
            // and 52 get none here.
            ITableItemRefFabricPiece refFabricPiece;

            // 65
            refFabricPiece = tableFabricPiece.CreateItem();
            // Piece 65 is a plain single shape with PositionAtBody set to Rear, and grading point
            // 15303 as its vertical reference.
            refFabricPiece.ShapeKind = SingleShapeKind.SingleShape;
            refFabricPiece.PositionAtBody = SingleShapePositionAtBody.Rear;
            refFabricPiece.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            refFabricPiece.VerticalReferenceGradingPointKey=Key16.Parse("15303");
            // Both new pieces use linking-row stitch-length key 4200. Their linking-row positions
            // differ: BelowRightBelow here and BelowLeftBelow on piece 66.
            refFabricPiece.LinkingRowStitchLengthKey=Key16.Parse("4200");
            refFabricPiece.LinkingRowPosition=LinkingRowPositionKind.BelowRightBelow;
            // The two protection-row elements and the fill element are given as Guid ids through
            // UnionKeKeyOrId.Parse. Piece 66 uses a different id for each of the three.
            refFabricPiece.ProtectionRowsRef.WithCombKnittingElementOrNeedleAction=UnionKeKeyOrId.Parse("89daf70e-31a5-471b-acd0-0c801bcc22b1");
            refFabricPiece.ProtectionRowsRef.WithoutCombKnittingElementOrNeedleAction=UnionKeKeyOrId.Parse("bc9b7399-2988-4d39-b70c-bdb283586409");
            refFabricPiece.FillKnittingElementOrNeedleAction=UnionKeKeyOrId.Parse("2d8cf4ba-6604-4f39-aeac-216c032b581c");
            refFabricPiece.Key=Key16.Parse("65");
            refFabricPiece.Name = "gid:{933953e6-e20e-4230-9eb8-803adc0381a0}";
            tableFabricPiece.AddOrSet(refFabricPiece);

            // 66
            refFabricPiece = tableFabricPiece.CreateItem();
            // Piece 66 is a ConnectedSingleShape with CountOfPiecesToKnit set to 2 and 16301 as
            // vertical reference. Unlike piece 65, it sets no PositionAtBody.
            refFabricPiece.ShapeKind=SingleShapeKind.ConnectedSingleShape;
            refFabricPiece.ShapeTypeControlId=Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            refFabricPiece.VerticalReferenceGradingPointKey=Key16.Parse("16301");
            refFabricPiece.CountOfPiecesToKnit=2;
            refFabricPiece.LinkingRowStitchLengthKey=Key16.Parse("4200");
            refFabricPiece.LinkingRowPosition=LinkingRowPositionKind.BelowLeftBelow;
            refFabricPiece.ProtectionRowsRef.WithCombKnittingElementOrNeedleAction=UnionKeKeyOrId.Parse("8d6a2bf2-dece-45a3-8493-64196981b103");
            refFabricPiece.ProtectionRowsRef.WithoutCombKnittingElementOrNeedleAction=UnionKeKeyOrId.Parse("9d8c9677-002d-48fc-a113-29798caf5d16");
            refFabricPiece.FillKnittingElementOrNeedleAction=UnionKeKeyOrId.Parse("a1159eba-629b-4cc7-93e3-203586fd1bf1");
            refFabricPiece.Key=Key16.Parse("66");
            refFabricPiece.Name = "gid:{b478ba13-0f59-47a9-a520-1c8dc04975ab}";
            tableFabricPiece.AddOrSet(refFabricPiece);


            //
            // METADATEN
            //

            CustomMetaDataItem customMeasurementSequence = shapeData.MetaData.GetCustomMetaData("MeasurementSequence");
            // When the collection has no MeasurementSequence item yet, the lookup yields null. A
            // fresh item holding an empty List<Key16> is then made so the append below has a list
            // to extend.
            if (  customMeasurementSequence == null)
            {
                customMeasurementSequence = new CustomMetaDataItem()
                {
                    Value =  new List<Key16>()
                };  
            }
            // The as-cast yields null if Value holds anything other than a List<Key16>, and the
            // AddRange on the next line would then throw a NullReferenceException. An existing
            // item must therefore store exactly that type.
            List<Key16> measurementSequence = customMeasurementSequence.Value as List<Key16>;
            // This appends 16500, 18200 and 18300, in that order, after any keys already present.
            // List.AddRange keeps duplicates, so running the setter twice on the same data lists
            // each key twice. Measurement 5700 is not appended.
            measurementSequence.AddRange(new Key16[] { new Key16((ushort)16500), new Key16((ushort)18200), new Key16((ushort)18300) });

            // A new CustomMetaDataItem wraps the same list and is written back under the same
            // name. This way the list is stored whether it came from an existing item or from the
            // fresh one made above.
            shapeData.MetaData.SetCustomMetaData(
                "MeasurementSequence",
                new CustomMetaDataItem() { Value = measurementSequence });


            // Finds size M by the same Guid used as SelectedShapeSizeId and on every size-specific
            // row. If no size has that Id, a new one is made below, so the grading rows and the
            // shapes built later meet on one id either way.
            var shapeSize = shapeData.ShapeSizes.FirstOrDefault(size => size.Id == Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"));

            // The null branch is the only path that creates a size. An existing size M is used
            // exactly as found.
            if (null == shapeSize)
            {
                shapeSize = shapeData.CreateShapeSize("M");
                // IsBase and Id are set only on a newly created size, which is named "M" through
                // CreateShapeSize.
                shapeSize.IsBase = true;
                shapeSize.Id = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            }

            // Piece 51 must already exist under size M. FirstOrDefault returns null when no single
            // shape has FabricPieceKey.Key 51, and reading BaseShapeElement on null then throws a
            // NullReferenceException.
            ISingleShapeData refSingleShape = shapeSize.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 51);
            IShapeElementData refShapeElement = refSingleShape.BaseShapeElement;
            // The anchor is the first existing line key that is a multiple of 200. Example: 36100
            // % 200 = 100 is skipped, while 36200 % 200 = 0 would be chosen. In this setter those
            // even-hundred keys are exactly the RightHalf lines. The anchor is computed once,
            // before any insert, so the keys added below cannot move it. With no matching key,
            // FirstOrDefault yields default(Key16).
            Key16 precondition = refShapeElement.ShapeLineKeys.FirstOrDefault(k => (k.Key % 200 == 0));

            // neue Stueck
            refShapeElement.InsertShapeLineKey(new Key16((ushort)36100), precondition, false);
            // All three odd-hundred keys are inserted against the one anchor with the flag false.
            // Their final order depends on where InsertShapeLineKey puts a key relative to that
            // anchor. The table rows for these keys are created further down.
            refShapeElement.InsertShapeLineKey(new Key16((ushort)36300), precondition, false);
            refShapeElement.InsertShapeLineKey(new Key16((ushort)36500), precondition, false);
            // The even-hundred keys, whose rows are the RightHalf lines, are added with
            // AddShapeLineKey rather than inserted at the anchor.
            refShapeElement.AddShapeLineKey(new Key16((ushort)36200));
            refShapeElement.AddShapeLineKey(new Key16((ushort)36400));
            refShapeElement.AddShapeLineKey(new Key16((ushort)36600));


            //
            // Linien
            //
            ITableRefShapeLine refTableShapeLine = refSingleShape.TableShapeLine;
            // One item variable serves every line row of all four pieces. The table reference is
            // switched per piece, and each block starts with CreateItem on the current piece's
            // table.
            ITableItemRefShapeLine refShapeLine; // Linieneintrag für Tabelle

            // 36100
            refShapeLine = refTableShapeLine.CreateItem();
            refShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            refShapeLine.LineSteppingXInStitches = -1;
            refShapeLine.LineSteppingYInStitches = 0;
            refShapeLine.LineSizeXInStitches = -9;
            refShapeLine.LineSizeYInStitches = 0;
            refShapeLine.LineSizeXInCm = -3;
            refShapeLine.LineSizeYInCm = 0;
            refShapeLine.SteppingFactorHandKnitting = 0;
            refShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
            refShapeLine.GradingPointKey=Key16.Parse("1361");
            refShapeLine.Key=Key16.Parse("36100");
            refShapeLine.ItemColor = new DataColor("#ffc04000");
            refTableShapeLine.AddOrSet(refShapeLine);

            // 36200
            refShapeLine = refTableShapeLine.CreateItem();
            refShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            refShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
            refShapeLine.LineSteppingXInStitches = -1;
            refShapeLine.LineSteppingYInStitches = 0;
            refShapeLine.LineSizeXInStitches = -9;
            refShapeLine.LineSizeYInStitches = 0;
            refShapeLine.LineSizeXInCm = -3;
            refShapeLine.LineSizeYInCm = 0;
            refShapeLine.SteppingFactorHandKnitting = 0;
            refShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
            refShapeLine.GradingPointKey=Key16.Parse("1362");
            refShapeLine.Key=Key16.Parse("36200");
            refShapeLine.ItemColor = new DataColor("#ff8c632b");
            refTableShapeLine.AddOrSet(refShapeLine);

            // 36300
            refShapeLine = refTableShapeLine.CreateItem();
            refShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
            refShapeLine.LineSteppingXInStitches = 0;
            refShapeLine.LineSteppingYInStitches = 0;
            refShapeLine.SteppingFactor = 0;
            refShapeLine.LineSizeXInStitches = -8;
            refShapeLine.LineSizeYInStitches = -9;
            refShapeLine.LineSizeXInCm = -2.169;
            refShapeLine.LineSizeYInCm = -2.169;
            refShapeLine.SteppingFactorHandKnitting = 0;
            refShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
            refShapeLine.IsDynamicLineFunction = true;
            refShapeLine.GradingPointKey=Key16.Parse("1363");
            // The narrowing uses step width 2, minimum step height 2 and minimum height 2 at the
            // end. The piece-52 J-curves use 4 for the end value.
            refShapeLine.CurveParameterForMainLine.StepWidthNarrowing = 2;
            refShapeLine.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
            refShapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 2;
            refShapeLine.Key=Key16.Parse("36300");
            refShapeLine.ItemColor = new DataColor("#ffc04000");
            refTableShapeLine.AddOrSet(refShapeLine);

            // 36400
            refShapeLine = refTableShapeLine.CreateItem();
            refShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
            refShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
            refShapeLine.LineSteppingXInStitches = 0;
            refShapeLine.LineSteppingYInStitches = 0;
            refShapeLine.SteppingFactor = 0;
            refShapeLine.LineSizeXInStitches = -8;
            refShapeLine.LineSizeYInStitches = -9;
            refShapeLine.LineSizeXInCm = -2.169;
            refShapeLine.LineSizeYInCm = -2.169;
            refShapeLine.SteppingFactorHandKnitting = 0;
            refShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
            refShapeLine.IsDynamicLineFunction = true;
            refShapeLine.GradingPointKey=Key16.Parse("1364");
            refShapeLine.CurveParameterForMainLine.StepWidthNarrowing = 2;
            refShapeLine.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
            refShapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 2;
            refShapeLine.Key=Key16.Parse("36400");
            refShapeLine.ItemColor = new DataColor("#ff8c632b");
            refTableShapeLine.AddOrSet(refShapeLine);

            // 36500
            refShapeLine = refTableShapeLine.CreateItem();
            refShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            refShapeLine.LineSteppingXInStitches = 0;
            refShapeLine.LineSteppingYInStitches = 0;
            refShapeLine.SteppingFactor = 0;
            refShapeLine.LineSizeXInStitches = -12;
            refShapeLine.LineSizeYInStitches = 0;
            refShapeLine.LineSizeXInCm = -4;
            refShapeLine.LineSizeYInCm = 0;
            refShapeLine.SteppingFactorHandKnitting = 0;
            refShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
            refShapeLine.IsDynamicLineFunction = true;
            refShapeLine.BindOffKnittingElement = UnionKeKeyOrId.Parse("ae9bad31-0736-454a-b00b-976460f0585b");
            refShapeLine.GradingPointKey=Key16.Parse("1365");
            refShapeLine.Key=Key16.Parse("36500");
            refShapeLine.ItemColor = new DataColor("#ffc04000");
            refTableShapeLine.AddOrSet(refShapeLine);

            // 36600
            refShapeLine = refTableShapeLine.CreateItem();
            refShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            refShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
            refShapeLine.LineSteppingXInStitches = 0;
            refShapeLine.LineSteppingYInStitches = 0;
            refShapeLine.SteppingFactor = 0;
            refShapeLine.LineSizeXInStitches = -12;
            refShapeLine.LineSizeYInStitches = 0;
            refShapeLine.LineSizeXInCm = -4;
            refShapeLine.LineSizeYInCm = 0;
            refShapeLine.SteppingFactorHandKnitting = 0;
            refShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
            refShapeLine.IsDynamicLineFunction = true;
            refShapeLine.BindOffKnittingElement = UnionKeKeyOrId.Parse("ae9bad31-0736-454a-b00b-976460f0585b");
            refShapeLine.GradingPointKey=Key16.Parse("1366");
            refShapeLine.Key=Key16.Parse("36600");
            refShapeLine.ItemColor = new DataColor("#ff8c632b");
            refTableShapeLine.AddOrSet(refShapeLine);

            // neues Teil
            refSingleShape = shapeSize.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 52);
            // Piece 52 is looked up the same way and must exist under size M for the same reason
            // as piece 51.
            refShapeElement = refSingleShape.BaseShapeElement;
            // The anchor is recomputed from piece 52's own line keys, using the same
            // multiple-of-200 test.
            precondition = refShapeElement.ShapeLineKeys.FirstOrDefault(k => (k.Key % 200 == 0));

            // neue Stueck 
            refShapeElement.InsertShapeLineKey(new Key16((ushort)36700), precondition, false);
            // Here the odd-hundred keys are inserted in descending order, from 36700 down to
            // 36100, all against the single anchor. As with piece 51, the resulting order follows
            // from InsertShapeLineKey.
            refShapeElement.InsertShapeLineKey(new Key16((ushort)36500), precondition, false);
            refShapeElement.InsertShapeLineKey(new Key16((ushort)36300), precondition, false);
            refShapeElement.InsertShapeLineKey(new Key16((ushort)36100), precondition, false);
            // The even-hundred keys, whose rows are the RightHalf lines below, are also added in
            // descending order, from 36800 down to 36200.
            refShapeElement.AddShapeLineKey(new Key16((ushort)36800));
            refShapeElement.AddShapeLineKey(new Key16((ushort)36600));
            refShapeElement.AddShapeLineKey(new Key16((ushort)36400));
            refShapeElement.AddShapeLineKey(new Key16((ushort)36200));

            //
            // Linien
            //
            refTableShapeLine = refSingleShape.TableShapeLine;

            // 36700
            refShapeLine = refTableShapeLine.CreateItem();
            refShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
            refShapeLine.LineSteppingXInStitches = 0;
            refShapeLine.LineSteppingYInStitches = 0;
            refShapeLine.SteppingFactor = 0;
            refShapeLine.LineSizeXInStitches = -10;
            refShapeLine.LineSizeYInStitches = -10;
            refShapeLine.LineSizeXInCm = -2.5;
            refShapeLine.LineSizeYInCm = -2;
            refShapeLine.SteppingFactorHandKnitting = 0;
            refShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
            refShapeLine.IsDynamicLineFunction = true;
            refShapeLine.GradingPointKey=Key16.Parse("2367");
            refShapeLine.CurveParameterForMainLine.StepWidthNarrowing = 2;
            refShapeLine.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
            refShapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 4;
            refShapeLine.Key=Key16.Parse("36700");
            refShapeLine.ItemColor = new DataColor("#ff80c0c0");
            refTableShapeLine.AddOrSet(refShapeLine);

            // 36500
            refShapeLine = refTableShapeLine.CreateItem();
            refShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            refShapeLine.LineSteppingXInStitches = 0;
            refShapeLine.LineSteppingYInStitches = 38;
            refShapeLine.LineSizeXInStitches = 5;
            refShapeLine.LineSizeYInStitches = 0;
            refShapeLine.LineSizeXInCm = 2;
            refShapeLine.LineSizeYInCm = 0;
            refShapeLine.SteppingFactorHandKnitting = 0;
            refShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
            refShapeLine.IsDynamicLineFunction = true;
            // This bind-off element id differs from the one used by 36100 and 36200 on this piece
            // and by 36500 and 36600 on piece 51.
            refShapeLine.BindOffKnittingElement = UnionKeKeyOrId.Parse("a25a32c6-7a75-421e-9728-eeb5aa642bc3");
            refShapeLine.GradingPointKey=Key16.Parse("2365");
            refShapeLine.Key=Key16.Parse("36500");
            refShapeLine.ItemColor = new DataColor("#ffc04000");
            refTableShapeLine.AddOrSet(refShapeLine);

            // 36300
            refShapeLine = refTableShapeLine.CreateItem();
            refShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            refShapeLine.LineSteppingXInStitches = 0;
            refShapeLine.LineSteppingYInStitches = 38;
            refShapeLine.LineSizeXInStitches = 0;
            refShapeLine.LineSizeYInStitches = -40;
            refShapeLine.LineSizeXInCm = 0;
            refShapeLine.LineSizeYInCm = -12;
            refShapeLine.SteppingFactorHandKnitting = 0;
            refShapeLine.IsDynamicLineFunction = true;
            refShapeLine.GradingPointKey=Key16.Parse("2363");
            refShapeLine.Key=Key16.Parse("36300");
            refShapeLine.ItemColor = new DataColor("#ffc04000");
            refTableShapeLine.AddOrSet(refShapeLine);

            // 36100
            refShapeLine = refTableShapeLine.CreateItem();
            refShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            refShapeLine.LineSteppingXInStitches = 0;
            refShapeLine.LineSteppingYInStitches = 0;
            refShapeLine.LineSizeXInStitches = 5;
            refShapeLine.LineSizeYInStitches = 0;
            refShapeLine.LineSizeXInCm = 2;
            refShapeLine.LineSizeYInCm = 0;
            refShapeLine.SteppingFactorHandKnitting = 0;
            refShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
            refShapeLine.IsDynamicLineFunction = true;
            refShapeLine.BindOffKnittingElement = UnionKeKeyOrId.Parse("ae9bad31-0736-454a-b00b-976460f0585b");
            refShapeLine.GradingPointKey=Key16.Parse("2361");
            refShapeLine.Key=Key16.Parse("36100");
            refShapeLine.ItemColor = new DataColor("#ffc04000");
            refTableShapeLine.AddOrSet(refShapeLine);

            // 36800
            refShapeLine = refTableShapeLine.CreateItem();
            refShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
            refShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
            refShapeLine.LineSteppingXInStitches = 0;
            refShapeLine.LineSteppingYInStitches = 0;
            refShapeLine.SteppingFactor = 0;
            refShapeLine.LineSizeXInStitches = -10;
            refShapeLine.LineSizeYInStitches = -10;
            refShapeLine.LineSizeXInCm = -2.5;
            refShapeLine.LineSizeYInCm = -2;
            refShapeLine.SteppingFactorHandKnitting = 0;
            refShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
            refShapeLine.IsDynamicLineFunction = true;
            refShapeLine.GradingPointKey=Key16.Parse("2368");
            refShapeLine.CurveParameterForMainLine.StepWidthNarrowing = 2;
            refShapeLine.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
            refShapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 4;
            refShapeLine.Key=Key16.Parse("36800");
            refShapeLine.ItemColor = new DataColor("#ffff40c0");
            refTableShapeLine.AddOrSet(refShapeLine);

            // 36600
            refShapeLine = refTableShapeLine.CreateItem();
            // 36600, 36400 and 36200 repeat 36500, 36300 and 36100 on the even partner points with
            // RightHalf, including the same bind-off element ids. A change to one side of a pair
            // has to be copied to the other.
            refShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            refShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
            refShapeLine.LineSteppingXInStitches = 0;
            refShapeLine.LineSteppingYInStitches = 38;
            refShapeLine.LineSizeXInStitches = 5;
            refShapeLine.LineSizeYInStitches = 0;
            refShapeLine.LineSizeXInCm = 2;
            refShapeLine.LineSizeYInCm = 0;
            refShapeLine.SteppingFactorHandKnitting = 0;
            refShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
            refShapeLine.IsDynamicLineFunction = true;
            refShapeLine.BindOffKnittingElement = UnionKeKeyOrId.Parse("a25a32c6-7a75-421e-9728-eeb5aa642bc3");
            refShapeLine.GradingPointKey=Key16.Parse("2366");
            refShapeLine.Key=Key16.Parse("36600");
            refShapeLine.ItemColor = new DataColor("#ff8c632b");
            refTableShapeLine.AddOrSet(refShapeLine);

            // 36400
            refShapeLine = refTableShapeLine.CreateItem();
            refShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            refShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
            refShapeLine.LineSteppingXInStitches = 0;
            refShapeLine.LineSteppingYInStitches = 38;
            refShapeLine.LineSizeXInStitches = 0;
            refShapeLine.LineSizeYInStitches = -40;
            refShapeLine.LineSizeXInCm = 0;
            refShapeLine.LineSizeYInCm = -12;
            refShapeLine.SteppingFactorHandKnitting = 0;
            refShapeLine.IsDynamicLineFunction = true;
            refShapeLine.GradingPointKey=Key16.Parse("2364");
            refShapeLine.Key=Key16.Parse("36400");
            refShapeLine.ItemColor = new DataColor("#ff8c632b");
            refTableShapeLine.AddOrSet(refShapeLine);

            // 36200
            refShapeLine = refTableShapeLine.CreateItem();
            refShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            refShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
            refShapeLine.LineSteppingXInStitches = 0;
            refShapeLine.LineSteppingYInStitches = 0;
            refShapeLine.LineSizeXInStitches = 5;
            refShapeLine.LineSizeYInStitches = 0;
            refShapeLine.LineSizeXInCm = 2;
            refShapeLine.LineSizeYInCm = 0;
            refShapeLine.SteppingFactorHandKnitting = 0;
            refShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
            refShapeLine.IsDynamicLineFunction = true;
            refShapeLine.BindOffKnittingElement = UnionKeKeyOrId.Parse("ae9bad31-0736-454a-b00b-976460f0585b");
            refShapeLine.GradingPointKey=Key16.Parse("2362");
            refShapeLine.Key=Key16.Parse("36200");
            refShapeLine.ItemColor = new DataColor("#ff8c632b");
            refTableShapeLine.AddOrSet(refShapeLine);


            //
            // Teil 65
            //

            ISingleShapeData refSingleShape65 = shapeData.CreateNewSingleShape(shapeSize);
            // A new single shape for size M gets its base shape element created here, before
            // BaseShapeElement is read a few statements later.
            refSingleShape65.CreateBaseShapeElement();
            // The dimension is passed as the literal pair 150, 190. Nothing in this method
            // computes it from the line sizes below.
            refSingleShape65.SetDimension(150, 190);
            refSingleShape65.ShapeInputType = ShapeInputType.Grading;
            // FabricPieceKey 65 is the key under which the grading points, dimensionings and
            // fabric-piece record above were written for this piece.
            refSingleShape65.FabricPieceKey=Key16.Parse("65");
            refShapeElement = refSingleShape65.BaseShapeElement;
            // Both new pieces set GeometryMirrorType to MirrorKind.Original on their base shape
            // element.
            refShapeElement.GeometryMirrorType = MirrorKind.Original;

            // neue Linien
            //
            refShapeElement.AddShapeLineKey(new Key16((ushort)30100));
            // The four odd-hundred lines are listed first, then the five even-hundred RightHalf
            // lines from 30200 to 31000. 31000 % 200 = 0, so it falls in the right-hand group like
            // the others.
            refShapeElement.AddShapeLineKey(new Key16((ushort)30300));
            refShapeElement.AddShapeLineKey(new Key16((ushort)30500));
            refShapeElement.AddShapeLineKey(new Key16((ushort)30700));
            refShapeElement.AddShapeLineKey(new Key16((ushort)30200));
            refShapeElement.AddShapeLineKey(new Key16((ushort)30400));
            refShapeElement.AddShapeLineKey(new Key16((ushort)30600));
            refShapeElement.AddShapeLineKey(new Key16((ushort)30800));
            refShapeElement.AddShapeLineKey(new Key16((ushort)31000));


            //
            // Tabelle ShapeLine
            //
            refTableShapeLine = refSingleShape65.TableShapeLine;

            // 30100
            refShapeLine = refTableShapeLine.CreateItem(); // Querlinie obere Bündchenseite
            refShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            refShapeLine.LineSteppingXInStitches = 72; // der halbe Umfang
            refShapeLine.LineSteppingYInStitches = 0;
            refShapeLine.LineSizeXInStitches = 72; // der halbe Umfang
            refShapeLine.LineSizeYInStitches = 0;
            refShapeLine.LineSizeXInCm = 24; // der halbe Umfang
            refShapeLine.LineSizeYInCm = 0;
            refShapeLine.SteppingFactorHandKnitting = 0;
            refShapeLine.IsDynamicLineFunction = true;
            refShapeLine.GradingPointKey=Key16.Parse("15301");
            refShapeLine.Key=Key16.Parse("30100");
            // Every line of pieces 65 and 66 sets the same six fields to 0 or empty: the FadeOut
            // width and filling element, and the front and rear stitch-length border widths and
            // keys.
            refShapeLine.FadeOut.Width = 0; // FadeOut
            refShapeLine.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000"); // FadeOut
            refShapeLine.StitchLengthBorderWidthFront = 0; // FadeOut
            refShapeLine.StitchLengthBorderWidthRear = 0; // FadeOut
            refShapeLine.StitchLengthBorderKeyFront = Key16.Empty; // FadeOut
            refShapeLine.StitchLengthBorderKeyRear = Key16.Empty; // FadeOut
            refTableShapeLine.AddOrSet(refShapeLine);

            // 30300
            refShapeLine = refTableShapeLine.CreateItem();
            refShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            refShapeLine.LineSteppingXInStitches = 0;
            refShapeLine.LineSteppingYInStitches = 15; // Bündchenbreite
            refShapeLine.LineSizeXInStitches = 0; // senkrechte Bündchenseite
            refShapeLine.LineSizeYInStitches = 15; // Bündchenbreite
            refShapeLine.LineSizeXInCm = 0; // senkrechte Bündchenseite
            refShapeLine.LineSizeYInCm = 5; // Bündchenbreite
            refShapeLine.SteppingFactorHandKnitting = 0;
            refShapeLine.IsDynamicLineFunction = true;
            refShapeLine.GradingPointKey=Key16.Parse("15303");
            // IsStartForMainLine is set only on 30300 and its twin 30400 in this setter.
            refShapeLine.IsStartForMainLine = true;
            refShapeLine.Key=Key16.Parse("30300");
            refShapeLine.FadeOut.Width = 0; // FadeOut
            refShapeLine.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000"); // FadeOut
            refShapeLine.StitchLengthBorderWidthFront = 0; // FadeOut
            refShapeLine.StitchLengthBorderWidthRear = 0; // FadeOut
            refShapeLine.StitchLengthBorderKeyFront = Key16.Empty; // FadeOut
            refShapeLine.StitchLengthBorderKeyRear = Key16.Empty; // FadeOut
            refTableShapeLine.AddOrSet(refShapeLine);

            // 30200
            refShapeLine = refTableShapeLine.CreateItem();
            refShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            refShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
            refShapeLine.LineSteppingXInStitches = 72; // die Hälfte des Umfangs
            refShapeLine.LineSteppingYInStitches = 0;
            refShapeLine.LineSizeXInStitches = 72; // die Hälfte des Umfangs
            refShapeLine.LineSizeYInStitches = 0;
            refShapeLine.LineSizeXInCm = 24; // die Hälfte des Umfangs
            refShapeLine.LineSizeYInCm = 0;
            refShapeLine.SteppingFactorHandKnitting = 0;
            refShapeLine.IsDynamicLineFunction = true;
            refShapeLine.GradingPointKey=Key16.Parse("15302");
            refShapeLine.Key=Key16.Parse("30200");
            refShapeLine.ItemColor = new DataColor("#ffffffa4");
            refShapeLine.FadeOut.Width = 0; // FadeOut
            refShapeLine.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000"); // FadeOut
            refShapeLine.StitchLengthBorderWidthFront = 0; // FadeOut
            refShapeLine.StitchLengthBorderWidthRear = 0; // FadeOut
            refShapeLine.StitchLengthBorderKeyFront = Key16.Empty; // FadeOut
            refShapeLine.StitchLengthBorderKeyRear = Key16.Empty; // FadeOut          
            refTableShapeLine.AddOrSet(refShapeLine);

            // 30400
            refShapeLine = refTableShapeLine.CreateItem();
            refShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            refShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
            refShapeLine.LineSteppingXInStitches = 0; // senkrechte Bündchenseite
            refShapeLine.LineSteppingYInStitches = 15; // Bündchenbreite
            refShapeLine.LineSizeXInStitches = 0; // senkrechte Bündchenseite
            refShapeLine.LineSizeYInStitches = 15; // Bündchenbreite
            refShapeLine.LineSizeXInCm = 0; // senkrechte Bündchenseite
            refShapeLine.LineSizeYInCm = 5; // Bündchenbreite
            refShapeLine.SteppingFactorHandKnitting = 0;
            refShapeLine.IsDynamicLineFunction = true;
            refShapeLine.GradingPointKey=Key16.Parse("15304");
            refShapeLine.IsStartForMainLine = true;
            refShapeLine.Key=Key16.Parse("30400");
            refShapeLine.ItemColor = new DataColor("#ffffffa4");
            refShapeLine.FadeOut.Width = 0; // FadeOut
            refShapeLine.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000"); // FadeOut
            refShapeLine.StitchLengthBorderWidthFront = 0; // FadeOut
            refShapeLine.StitchLengthBorderWidthRear = 0; // FadeOut
            refShapeLine.StitchLengthBorderKeyFront = Key16.Empty; // FadeOut
            refShapeLine.StitchLengthBorderKeyRear = Key16.Empty; // FadeOut
            refTableShapeLine.AddOrSet(refShapeLine);

            // 30500
            refShapeLine = refTableShapeLine.CreateItem();
            refShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            refShapeLine.LineSteppingXInStitches = 0;
            refShapeLine.LineSteppingYInStitches = 171;
            refShapeLine.LineSizeXInStitches = 0;
            refShapeLine.LineSizeYInStitches = 171;
            refShapeLine.LineSizeXInCm = 0;
            refShapeLine.LineSizeYInCm = 57;
            refShapeLine.SteppingFactorHandKnitting = 0;
            refShapeLine.IsDynamicLineFunction = true;
            refShapeLine.GradingPointKey=Key16.Parse("15305");
            refShapeLine.Key=Key16.Parse("30500");
            refShapeLine.ItemColor = new DataColor("#ff4040e0");
            refShapeLine.FadeOut.Width = 0; // FadeOut
            refShapeLine.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000"); // FadeOut
            refShapeLine.StitchLengthBorderWidthFront = 0; // FadeOut
            refShapeLine.StitchLengthBorderWidthRear = 0; // FadeOut
            refShapeLine.StitchLengthBorderKeyFront = Key16.Empty; // FadeOut
            refShapeLine.StitchLengthBorderKeyRear = Key16.Empty; // FadeOut
            refTableShapeLine.AddOrSet(refShapeLine);

            // 30600
            refShapeLine = refTableShapeLine.CreateItem();
            refShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            refShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
            refShapeLine.LineSteppingXInStitches = 0; // senkrechte Bündchenseite rechts
            refShapeLine.LineSteppingYInStitches = 171;
            refShapeLine.LineSizeXInStitches = 0; // senkrechte Bündchenseite rechts
            refShapeLine.LineSizeYInStitches = 171;
            refShapeLine.LineSizeXInCm = 0; // senkrechte Bündchenseite rechts
            refShapeLine.LineSizeYInCm = 57;
            refShapeLine.SteppingFactorHandKnitting = 0;
            refShapeLine.IsDynamicLineFunction = true;
            refShapeLine.GradingPointKey=Key16.Parse("15306");
            refShapeLine.Key=Key16.Parse("30600");
            refShapeLine.ItemColor = new DataColor("#ff408080");
            refShapeLine.FadeOut.Width = 0; // FadeOut
            refShapeLine.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000"); // FadeOut
            refShapeLine.StitchLengthBorderWidthFront = 0; // FadeOut
            refShapeLine.StitchLengthBorderWidthRear = 0; // FadeOut
            refShapeLine.StitchLengthBorderKeyFront = Key16.Empty; // FadeOut
            refShapeLine.StitchLengthBorderKeyRear = Key16.Empty; // FadeOut
            refTableShapeLine.AddOrSet(refShapeLine);

            // 30700
            refShapeLine = refTableShapeLine.CreateItem();
            refShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            refShapeLine.LineSteppingXInStitches = -48; // Bundaussenbreite
            refShapeLine.LineSteppingYInStitches = 0;
            refShapeLine.LineSizeXInStitches = -48; // Bundaussenbreite
            refShapeLine.LineSizeYInStitches = 0;
            refShapeLine.LineSizeXInCm = -16;
            refShapeLine.LineSizeYInCm = 0;
            refShapeLine.SteppingFactorHandKnitting = 0;
            refShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
            refShapeLine.GradingPointKey=Key16.Parse("15307");
            refShapeLine.AddShapeMarkKey(new Key16((ushort)10001)); // Beschriftung "abgekettet"
            refShapeLine.Key=Key16.Parse("30700");
            refShapeLine.ItemColor = new DataColor("#ffc04000");
            refShapeLine.FadeOut.Width = 0; // FadeOut
            refShapeLine.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000"); // FadeOut
            refShapeLine.StitchLengthBorderWidthFront = 0; // FadeOut
            refShapeLine.StitchLengthBorderWidthRear = 0; // FadeOut
            refShapeLine.StitchLengthBorderKeyFront = Key16.Empty; // FadeOut
            refShapeLine.StitchLengthBorderKeyRear = Key16.Empty; // FadeOut
            refTableShapeLine.AddOrSet(refShapeLine);

            // 30800
            refShapeLine = refTableShapeLine.CreateItem();
            refShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            refShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
            refShapeLine.LineSteppingXInStitches = -48; // Bundaussenbreite
            refShapeLine.LineSteppingYInStitches = 0;
            refShapeLine.LineSizeXInStitches = -48; // Bundaussenbreite
            refShapeLine.LineSizeYInStitches = 0;
            refShapeLine.LineSizeXInCm = -16;
            refShapeLine.LineSizeYInCm = 0;
            refShapeLine.SteppingFactorHandKnitting = 0;
            refShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
            refShapeLine.GradingPointKey=Key16.Parse("15308");
            refShapeLine.Key=Key16.Parse("30800");
            refShapeLine.ItemColor = new DataColor("#ff8c632b");
            refShapeLine.FadeOut.Width = 0; // FadeOut
            refShapeLine.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000"); // FadeOut
            refShapeLine.StitchLengthBorderWidthFront = 0; // FadeOut
            refShapeLine.StitchLengthBorderWidthRear = 0; // FadeOut
            refShapeLine.StitchLengthBorderKeyFront = Key16.Empty; // FadeOut
            refShapeLine.StitchLengthBorderKeyRear = Key16.Empty; // FadeOut
            refTableShapeLine.AddOrSet(refShapeLine);

            // 31000
            refShapeLine = refTableShapeLine.CreateItem();
            refShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            refShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
            refShapeLine.LineSteppingXInStitches = -48; // Bundaussenbreite
            refShapeLine.LineSteppingYInStitches = 0;
            refShapeLine.LineSizeXInStitches = -48; // Bundaussenbreite
            refShapeLine.LineSizeYInStitches = 0;
            refShapeLine.LineSizeXInCm = -16;
            refShapeLine.LineSizeYInCm = 0;
            refShapeLine.SteppingFactorHandKnitting = 0;
            refShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
            refShapeLine.GradingPointKey=Key16.Parse("15310");
            refShapeLine.AddShapeMarkKey(new Key16((ushort)10002)); // Beschriftung "abgekettet"
            refShapeLine.Key=Key16.Parse("31000");
            refShapeLine.ItemColor = new DataColor("#ff8c632b");
            refShapeLine.FadeOut.Width = 0; // FadeOut
            refShapeLine.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000"); // FadeOut
            refShapeLine.StitchLengthBorderWidthFront = 0; // FadeOut
            refShapeLine.StitchLengthBorderWidthRear = 0; // FadeOut
            refShapeLine.StitchLengthBorderKeyFront = Key16.Empty; // FadeOut
            refShapeLine.StitchLengthBorderKeyRear = Key16.Empty; // FadeOut
            refTableShapeLine.AddOrSet(refShapeLine);


            //
            // Markierungen
            //  

            //
            // Teil 65
            //

            ITableRefShapeMark refTableShapeMark = refSingleShape65.TableShapeMark;

            // 1
            var refShapeMark = refTableShapeMark.CreateItem(); // immer erster Eintrag!
            // Mark 1 sits on the Independent origin point 65470. It has KnittingElement content,
            // and OriginPointAllSizes is set to Independent, the same OriginKind that grading
            // point 65470 has.
            refShapeMark.GradingPointKey=Key16.Parse("65470");
            refShapeMark.MarkContentKind = MarkContentKind.KnittingElement;
            refShapeMark.OriginPointAllSizes=OriginKind.Independent;
            refShapeMark.Key=Key16.Parse("1");
            refTableShapeMark.AddOrSet(refShapeMark);

            // 10001
            refShapeMark = refTableShapeMark.CreateItem();
            // Mark 10001 is line dependent and uses AtEndPosition, so it is tied to the end of the
            // line that names it, 30700, rather than to a grading point of its own. Its
            // GradingPointKey is set to 0.
            refShapeMark.ShapeMarkKind = ShapeMarkKind.LineDependend;
            refShapeMark.PositionAtShapeLine = ShapeMarkLinePos.AtEndPosition;
            refShapeMark.KnittingElement = UnionKeKeyOrId.Parse("7818be39-6538-4128-8113-5dd8aca12807"); // Beschriftung "abgekettet"
            refShapeMark.OffsetInUnitAtShapeLine = new Position<double>(0.3, 0); // für Abstand Letter zur Linie
            refShapeMark.GradingPointKey=Key16.Parse("0");
            refShapeMark.OffsetInStitchesAtShapeLine = new Position<int>(1, 0); // 1 Masche Linienendpunkt-Verschiebung
            refShapeMark.Key=Key16.Parse("10001");
            // Mark 10002 below uses the same two offsets, the same knitting element id and the
            // same RightTop alignment.
            refShapeMark.Alignment = ShapeSideAnchor.RightTop;
            refTableShapeMark.AddOrSet(refShapeMark);

            // 10002
            refShapeMark = refTableShapeMark.CreateItem();
            refShapeMark.ShapeMarkKind = ShapeMarkKind.LineDependend;
            refShapeMark.PositionAtShapeLine = ShapeMarkLinePos.AtStartPosition;
            refShapeMark.KnittingElement = UnionKeKeyOrId.Parse("7818be39-6538-4128-8113-5dd8aca12807"); // Beschriftung "abgekettet"
            refShapeMark.OffsetInUnitAtShapeLine = new Position<double>(0.3, 0); // für Abstand Letter zur Linie
            refShapeMark.GradingPointKey=Key16.Parse("0");
            refShapeMark.OffsetInStitchesAtShapeLine = new Position<int>(1, 0); // 1 Masche Linienendpunkt-Verschiebung
            refShapeMark.Key=Key16.Parse("10002");
            refShapeMark.Alignment = ShapeSideAnchor.RightTop;
            refTableShapeMark.AddOrSet(refShapeMark);


            //
            // Teil 66
            //

            ISingleShapeData refSingleShape66 = shapeData.CreateNewSingleShape(shapeSize);
            refSingleShape66.CreateBaseShapeElement();
            // Piece 66 is built the same way with dimension 160, 190. Those values match the two
            // 80-stitch top lines (2 × 80 = 160) and the 190-stitch side lines below.
            refSingleShape66.SetDimension(160, 190);
            refSingleShape66.ShapeInputType = ShapeInputType.Grading;
            refSingleShape66.FabricPieceKey=Key16.Parse("66");
            refShapeElement = refSingleShape66.BaseShapeElement;
            refShapeElement.GeometryMirrorType = MirrorKind.Original;

            // neue Linien
            //
            refShapeElement.AddShapeLineKey(new Key16((ushort)30100));
            refShapeElement.AddShapeLineKey(new Key16((ushort)30300));
            refShapeElement.AddShapeLineKey(new Key16((ushort)30500));
            refShapeElement.AddShapeLineKey(new Key16((ushort)30200));
            refShapeElement.AddShapeLineKey(new Key16((ushort)30400));
            refShapeElement.AddShapeLineKey(new Key16((ushort)30600));


            //
            // Tabelle ShapeLine
            //
            refTableShapeLine = refSingleShape66.TableShapeLine;

            // 30100
            refShapeLine = refTableShapeLine.CreateItem(); // Querlinie obere rechte Bündchenseite
            refShapeLine.LineSteppingXInStitches = 80; // der Umfang 
            refShapeLine.LineSteppingYInStitches = 0;
            refShapeLine.LineSizeXInStitches = 80; // der Umfang 
            refShapeLine.LineSizeYInStitches = 0;
            refShapeLine.LineSizeXInCm = 25; // der Umfang
            refShapeLine.LineSizeYInCm = 0;
            refShapeLine.SteppingFactorHandKnitting = 0;
            refShapeLine.IsDynamicLineFunction = true;
            refShapeLine.GradingPointKey=Key16.Parse("16301");
            refShapeLine.Key=Key16.Parse("30100");
            refShapeLine.FadeOut.Width = 0; // FadeOut
            refShapeLine.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000"); // FadeOut
            refShapeLine.StitchLengthBorderWidthFront = 0; // FadeOut
            refShapeLine.StitchLengthBorderWidthRear = 0; // FadeOut
            refShapeLine.StitchLengthBorderKeyFront = Key16.Empty; // FadeOut
            refShapeLine.StitchLengthBorderKeyRear = Key16.Empty; // FadeOut
            refTableShapeLine.AddOrSet(refShapeLine);

            // 30200
            refShapeLine = refTableShapeLine.CreateItem(); // Querlinie obere linke Bündchenseite
            refShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
            refShapeLine.LineSteppingXInStitches = 80; // der Umfang 
            refShapeLine.LineSteppingYInStitches = 0;
            refShapeLine.LineSizeXInStitches = 80; // der Umfang 
            refShapeLine.LineSizeYInStitches = 0;
            refShapeLine.LineSizeXInCm = 25; // der Umfang
            refShapeLine.LineSizeYInCm = 0;
            refShapeLine.SteppingFactorHandKnitting = 0;
            refShapeLine.IsDynamicLineFunction = true;
            refShapeLine.GradingPointKey=Key16.Parse("16302");
            refShapeLine.Key=Key16.Parse("30200");
            refShapeLine.ItemColor = new DataColor("#ffffffa4");
            refShapeLine.FadeOut.Width = 0; // FadeOut
            refShapeLine.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000"); // FadeOut
            refShapeLine.StitchLengthBorderWidthFront = 0; // FadeOut
            refShapeLine.StitchLengthBorderWidthRear = 0; // FadeOut
            refShapeLine.StitchLengthBorderKeyFront = Key16.Empty; // FadeOut
            refShapeLine.StitchLengthBorderKeyRear = Key16.Empty; // FadeOut
            refTableShapeLine.AddOrSet(refShapeLine);

            // 30300
            refShapeLine = refTableShapeLine.CreateItem(); // senkrechte rechte Bündchenseite
            refShapeLine.LineSteppingXInStitches = 0;
            refShapeLine.LineSteppingYInStitches = 190;
            refShapeLine.LineSizeXInStitches = 0;
            refShapeLine.LineSizeYInStitches = 190;
            refShapeLine.LineSizeXInCm = 0;
            refShapeLine.LineSizeYInCm = 50;
            refShapeLine.SteppingFactorHandKnitting = 0;
            refShapeLine.IsDynamicLineFunction = true;
            refShapeLine.GradingPointKey=Key16.Parse("16303");
            refShapeLine.Key=Key16.Parse("30300");
            refShapeLine.ItemColor = new DataColor("#ffb88238");
            refShapeLine.FadeOut.Width = 0; // FadeOut
            refShapeLine.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000"); // FadeOut
            refShapeLine.StitchLengthBorderWidthFront = 0; // FadeOut
            refShapeLine.StitchLengthBorderWidthRear = 0; // FadeOut
            refShapeLine.StitchLengthBorderKeyFront = Key16.Empty; // FadeOut
            refShapeLine.StitchLengthBorderKeyRear = Key16.Empty; // FadeOut
            refTableShapeLine.AddOrSet(refShapeLine);

            // 30400
            refShapeLine = refTableShapeLine.CreateItem(); // senkrechte linke Bündchenseite
            refShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
            refShapeLine.LineSteppingXInStitches = 0;
            refShapeLine.LineSteppingYInStitches = 190;
            refShapeLine.LineSizeXInStitches = 0;
            refShapeLine.LineSizeYInStitches = 190;
            refShapeLine.LineSizeXInCm = 0;
            refShapeLine.LineSizeYInCm = 50;
            refShapeLine.SteppingFactorHandKnitting = 0;
            refShapeLine.IsDynamicLineFunction = true;
            refShapeLine.GradingPointKey=Key16.Parse("16304");
            refShapeLine.Key=Key16.Parse("30400");
            refShapeLine.ItemColor = new DataColor("#ff98984b");
            refShapeLine.FadeOut.Width = 0; // FadeOut
            refShapeLine.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000"); // FadeOut
            refShapeLine.StitchLengthBorderWidthFront = 0; // FadeOut
            refShapeLine.StitchLengthBorderWidthRear = 0; // FadeOut
            refShapeLine.StitchLengthBorderKeyFront = Key16.Empty; // FadeOut
            refShapeLine.StitchLengthBorderKeyRear = Key16.Empty; // FadeOut
            refTableShapeLine.AddOrSet(refShapeLine);

            // 30500
            refShapeLine = refTableShapeLine.CreateItem();
            refShapeLine.LineSteppingXInStitches = -80; // Bundaussenbreite
            refShapeLine.LineSteppingYInStitches = 0;
            refShapeLine.LineSizeXInStitches = -80; // Bundaussenbreite
            refShapeLine.LineSizeYInStitches = 0;
            refShapeLine.LineSizeXInCm = -25;
            refShapeLine.LineSizeYInCm = 0;
            refShapeLine.SteppingFactorHandKnitting = 0;
            refShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
            refShapeLine.GradingPointKey=Key16.Parse("16305");
            refShapeLine.Key=Key16.Parse("30500");
            refShapeLine.ItemColor = new DataColor("#ff8c8c46");
            refShapeLine.FadeOut.Width = 0; // FadeOut
            refShapeLine.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000"); // FadeOut
            refShapeLine.StitchLengthBorderWidthFront = 0; // FadeOut
            refShapeLine.StitchLengthBorderWidthRear = 0; // FadeOut
            refShapeLine.StitchLengthBorderKeyFront = Key16.Empty; // FadeOut
            refShapeLine.StitchLengthBorderKeyRear = Key16.Empty; // FadeOut
            refTableShapeLine.AddOrSet(refShapeLine);

            // 30600
            refShapeLine = refTableShapeLine.CreateItem(); // die untere Querlinie
            refShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
            refShapeLine.LineSteppingXInStitches = -80; // Bundaussenbreite
            refShapeLine.LineSteppingYInStitches = 0;
            refShapeLine.LineSizeXInStitches = -80; // Bundaussenbreite
            refShapeLine.LineSizeYInStitches = 0;
            refShapeLine.LineSizeXInCm = -25;
            refShapeLine.LineSizeYInCm = 0;
            refShapeLine.SteppingFactorHandKnitting = 0;
            refShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
            refShapeLine.GradingPointKey=Key16.Parse("16306");
            refShapeLine.Key=Key16.Parse("30600");
            refShapeLine.ItemColor = new DataColor("#ffc0dcc0");
            refShapeLine.FadeOut.Width = 0; // FadeOut
            refShapeLine.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000"); // FadeOut
            refShapeLine.StitchLengthBorderWidthFront = 0; // FadeOut
            refShapeLine.StitchLengthBorderWidthRear = 0; // FadeOut
            refShapeLine.StitchLengthBorderKeyFront = Key16.Empty; // FadeOut
            refShapeLine.StitchLengthBorderKeyRear = Key16.Empty; // FadeOut
            refTableShapeLine.AddOrSet(refShapeLine);


            //
            // Markierungen Teil 66
            //

            refTableShapeMark = refSingleShape66.TableShapeMark;

            // 1
            refShapeMark = refTableShapeMark.CreateItem(); // immer erster Eintrag!
            // Mark 1 of piece 66 sits on 65469, the counterpart of 65470 on piece 65. It is the
            // only mark written to piece 66's mark table.
            refShapeMark.GradingPointKey=Key16.Parse("65469");
            refShapeMark.MarkContentKind = MarkContentKind.KnittingElement;
            refShapeMark.OriginPointAllSizes=OriginKind.Independent;
            refShapeMark.Key=Key16.Parse("1");
            refTableShapeMark.AddOrSet(refShapeMark);

        }
    }
}
