/*
 * Fills an IShapeCollection with one fixed template. It sets the default size and adds the grading
 * tables: one measurement, six formulas, five dimensioning entries, grading points and two fabric
 * pieces. It then appends to the MeasurementSequence metadata, adds shape lines to the base size's
 * pieces 51 and 52, and creates new single shapes for pieces 63 and 64. Everything runs top to
 * bottom in one method: each entry comes from its table's CreateItem, is filled, then is passed to
 * AddOrSet. Entries refer to one another only through Key16 values and the shared size GUID, so a
 * key named in one place must match the key given to the item it points at.
 */
using System;
using System.Linq;
using Phx.Components.Data.Templates;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.Shape;
using System.Runtime.InteropServices;

namespace Phx.Components.Data.Templates {
    /// <summary>
    /// GuidAttribute from System.Runtime.InteropServices fixes the GUID of this type, so Type.GUID
    /// returns this value instead of one derived from the type name; keep it unchanged if anything
    /// finds the setter by it.
    /// </summary>
    [Guid("f2f19b2b-d95d-481f-855f-39f89406355c")]
    public sealed class GksTemplateSetter52 : IGksTemplateSetter {

        /// <summary>
        /// Writes the whole template into shapeData in one pass and returns nothing. shapeData and
        /// its Grading, MetaData and ShapeSizes members are dereferenced without null checks, so a
        /// null there ends in a NullReferenceException. Every value comes from literals in this
        /// method. A second call passes the same keys to AddOrSet again, but it also runs AddRange
        /// on the measurement sequence again and calls CreateNewSingleShape twice more.
        /// </summary>
        public void SetTemplateData(Phx.Components.Data.PatternData.Shape.IShapeCollection shapeData) {

            // Default size
            shapeData.Grading.SelectedShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

            // Measurements: BEGIN 

            ITableRefMeasurement tableMeasurements = shapeData.Grading.TableMeasurement;

            // Creates measurement 5700, the only measurement this method creates. Formulas 18200
            // and 18800 read it as [M5700], and dimensioning 5752 names it through MeasurementKey.
            ITableItemRefMeasurement measurement = tableMeasurements.CreateItem();
            measurement.IsPrintOut = true;
            // Every grading item in this method gets this same ShapeTypeControlId: the
            // measurement, the formulas, the dimensionings, the fabric pieces and the grading
            // points. The only exceptions are points 65483 and 2302, which take a second GUID.
            measurement.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            // Key16.Parse turns the decimal text into the key. Formula expressions name the same
            // number as [M5700] and reference lists as "5700", so all three must change together.
            measurement.Key = Key16.Parse("5700");
            // The description is a gid:{...} string stored as given. Each measurement and formula
            // here has its own.
            measurement.Description = "gid:{27c87e65-03f1-45f2-a909-0c2ca49123a0}";
            {
                // The size-specific record is made from the item, filled, then handed back through
                // AddSizeSpecificMeasurementOrFormulaData. The surrounding braces only limit the
                // variable's scope, which lets the same name be declared again in each block
                // below.
                var sizeSpecificMeasurement = measurement.CreateSizeSpecificMeasurementOrFormulaData();
                // Ties the value to the default size set at the top. The same GUID literal is
                // repeated for every size-specific record and for the base shape size lookup, so a
                // change of default size means changing every occurrence together.
                sizeSpecificMeasurement.ShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                // Base-size length for measurement 5700 is 12 cm. This is the value that formula
                // 18200 squares as Pow([M5700],2), giving 144.
                sizeSpecificMeasurement.LengthInCm = 12d;
                measurement.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificMeasurement);
            }
            // All fields of the measurement are filled before AddOrSet, and the variable is not
            // used again afterwards.
            tableMeasurements.AddOrSet(measurement);


            // Formulas: BEGIN 

            ITableRefFormula tableFormulas = shapeData.Grading.TableFormula;

            // Six formulas follow, all built the same way. Each expression names its inputs in
            // brackets: [M....] for measurements and [F....] for other formulas.
            // UsedMeasurementOrFormula lists one reference per bracketed M or F occurrence. In
            // this file isUsedAsHoleSizeInTemplate is true for every M input and false for every F
            // input. Keep the expression and its list in step when editing either one.
            ITableItemRefFormula formula = tableFormulas.CreateItem();
            // Formula 16500 doubles formulas 18200 and 18300 and adds the results. For example,
            // with F18200 = 13 and F18300 = 11.5 it gives 13*2 + 11.5*2 = 49. It is stored before
            // the two formulas it reads, since it refers to them by key rather than by table
            // position.
            formula.FormulaExpression = "[F18200]*2+[F18300]*2";
            // Two references, one per bracketed input. Both leave the hole-size flag false because
            // both inputs are formulas.
            formula.UsedMeasurementOrFormula = new[] {
                new Phx.Components.Data.PatternData.Tables.UsedMeasurementOrFormulaReference(isUsedAsHoleSizeInTemplate: false, Phx.Components.Data.PatternData.Key16.Parse("18200")),
                new Phx.Components.Data.PatternData.Tables.UsedMeasurementOrFormulaReference(isUsedAsHoleSizeInTemplate: false, Phx.Components.Data.PatternData.Key16.Parse("18300"))
            };

            formula.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            // 16500 is not among the keys appended to the MeasurementSequence metadata later,
            // which are 18600, 18700 and 18800.
            formula.Key = Key16.Parse("16500");
            formula.Description = "gid:{23b25722-92bb-448f-9078-2a7b43669c98}";
            {
                // Same create, fill and add pattern as for the measurement, again bound to the
                // default size GUID.
                var sizeSpecificFormula = formula.CreateSizeSpecificMeasurementOrFormulaData();
                sizeSpecificFormula.ShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                // Each formula sets -1 for the default size, where the measurement set 12 cm. All
                // six formulas use the same -1.
                sizeSpecificFormula.LengthInCm = -1d;
                formula.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificFormula);
            }
            tableFormulas.AddOrSet(formula);

            // The formula local is reassigned to the next CreateItem result instead of being
            // declared again. The previous formula has already been passed to AddOrSet.
            formula = tableFormulas.CreateItem();
            // Formula 18200 takes the square root of M5700 squared plus half of M5600 squared,
            // then subtracts the bracketed [P0.4] term. With the base-size M5700 = 12 and, say,
            // M5600 = 10: Pow(12,2) + Pow(10/2,2) = 144 + 25 = 169, and Sqrt gives 13, from which
            // [P0.4] is then subtracted. [P0.4] has no entry in the reference list below.
            formula.FormulaExpression = "Sqrt(Pow([M5700],2)+Pow([M5600]/2,2))-[P0.4]";
            // Both inputs are measurements, so both references set isUsedAsHoleSizeInTemplate to
            // true.
            formula.UsedMeasurementOrFormula = new[] {
                new Phx.Components.Data.PatternData.Tables.UsedMeasurementOrFormulaReference(isUsedAsHoleSizeInTemplate: true, Phx.Components.Data.PatternData.Key16.Parse("5700")),
                new Phx.Components.Data.PatternData.Tables.UsedMeasurementOrFormulaReference(isUsedAsHoleSizeInTemplate: true, Phx.Components.Data.PatternData.Key16.Parse("5600"))
            };

            formula.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            // Formulas 16500 and 18800 both read 18200. Changing this key means updating both
            // expressions and both reference lists.
            formula.Key = Key16.Parse("18200");
            formula.Description = "gid:{b319a93d-f588-4c7e-932c-182abff9b6cf}";
            {
                var sizeSpecificFormula = formula.CreateSizeSpecificMeasurementOrFormulaData();
                sizeSpecificFormula.ShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                sizeSpecificFormula.LengthInCm = -1d;
                formula.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificFormula);
            }
            tableFormulas.AddOrSet(formula);

            formula = tableFormulas.CreateItem();
            // Formula 18300, traced with M5800 = 9, M5600 = 10 and F16100 = 4: (10 - 4)/2 = 3, and
            // Sqrt(81 + 9) is about 9.487. Adding 4/2 = 2 gives about 11.487, and the [P0.3] term
            // is then subtracted. F16100 appears twice in the expression.
            formula.FormulaExpression = "Sqrt(Pow([M5800],2)+Pow(([M5600]-[F16100])/2,2))+[F16100]/2-[P0.3]";
            // Four references for four bracketed occurrences. 16100 is listed twice, once for each
            // place it appears in the expression. Only the two measurement inputs carry the
            // hole-size flag.
            formula.UsedMeasurementOrFormula = new[] {
                new Phx.Components.Data.PatternData.Tables.UsedMeasurementOrFormulaReference(isUsedAsHoleSizeInTemplate: true, Phx.Components.Data.PatternData.Key16.Parse("5800")),
                new Phx.Components.Data.PatternData.Tables.UsedMeasurementOrFormulaReference(isUsedAsHoleSizeInTemplate: true, Phx.Components.Data.PatternData.Key16.Parse("5600")),
                new Phx.Components.Data.PatternData.Tables.UsedMeasurementOrFormulaReference(isUsedAsHoleSizeInTemplate: false, Phx.Components.Data.PatternData.Key16.Parse("16100")),
                new Phx.Components.Data.PatternData.Tables.UsedMeasurementOrFormulaReference(isUsedAsHoleSizeInTemplate: false, Phx.Components.Data.PatternData.Key16.Parse("16100"))
            };

            formula.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            // Formulas 16500, 18600 and 18700 all read 18300, more readers than any other formula
            // key here. A change to it reaches all three.
            formula.Key = Key16.Parse("18300");
            formula.Description = "gid:{0c75f80a-b397-4da8-998d-f74b41b9a9c0}";
            {
                var sizeSpecificFormula = formula.CreateSizeSpecificMeasurementOrFormulaData();
                sizeSpecificFormula.ShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                sizeSpecificFormula.LengthInCm = -1d;
                formula.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificFormula);
            }
            tableFormulas.AddOrSet(formula);

            formula = tableFormulas.CreateItem();
            // Formula 18600 adds formulas 18800 and 18300. With F18800 = 31 and F18300 = 11.5 it
            // gives 42.5.
            formula.FormulaExpression = "[F18800]+[F18300]";
            formula.UsedMeasurementOrFormula = new[] {
                new Phx.Components.Data.PatternData.Tables.UsedMeasurementOrFormulaReference(isUsedAsHoleSizeInTemplate: false, Phx.Components.Data.PatternData.Key16.Parse("18800")),
                new Phx.Components.Data.PatternData.Tables.UsedMeasurementOrFormulaReference(isUsedAsHoleSizeInTemplate: false, Phx.Components.Data.PatternData.Key16.Parse("18300"))
            };

            // Same control id as every other formula, so all six formulas share one
            // ShapeTypeControlId.
            formula.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            formula.Key = Key16.Parse("18600");
            formula.Description = "gid:{610c5608-eff7-4efc-83b1-b8cb3d9cb1f3}";
            {
                var sizeSpecificFormula = formula.CreateSizeSpecificMeasurementOrFormulaData();
                sizeSpecificFormula.ShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                sizeSpecificFormula.LengthInCm = -1d;
                formula.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificFormula);
            }
            tableFormulas.AddOrSet(formula);

            formula = tableFormulas.CreateItem();
            // Formula 18700 differs from 18600 only in doubling F18300, so the two results always
            // differ by exactly F18300. With the same inputs it gives 31 + 23 = 54, against 42.5
            // for 18600.
            formula.FormulaExpression = "[F18800]+[F18300]*2";
            formula.UsedMeasurementOrFormula = new[] {
                new Phx.Components.Data.PatternData.Tables.UsedMeasurementOrFormulaReference(isUsedAsHoleSizeInTemplate: false, Phx.Components.Data.PatternData.Key16.Parse("18800")),
                new Phx.Components.Data.PatternData.Tables.UsedMeasurementOrFormulaReference(isUsedAsHoleSizeInTemplate: false, Phx.Components.Data.PatternData.Key16.Parse("18300"))
            };

            // 18700 is the second of the three keys later appended to the MeasurementSequence
            // metadata.
            formula.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            formula.Key = Key16.Parse("18700");
            formula.Description = "gid:{bfaec7ef-d592-43c2-a35d-c898c6d83ae6}";
            {
                var sizeSpecificFormula = formula.CreateSizeSpecificMeasurementOrFormulaData();
                sizeSpecificFormula.ShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                sizeSpecificFormula.LengthInCm = -1d;
                formula.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificFormula);
            }
            tableFormulas.AddOrSet(formula);

            formula = tableFormulas.CreateItem();
            // Formula 18800 combines two measurements and a formula. With M5200 = 30, the
            // base-size M5700 = 12 and F18200 = 13, it gives 30 - 12 + 13 = 31, the F18800 value
            // used in the 18600 and 18700 examples.
            formula.FormulaExpression = "[M5200]-[M5700]+[F18200]";
            // M5200 and M5700 are measurements and set the hole-size flag; F18200 is a formula and
            // does not.
            formula.UsedMeasurementOrFormula = new[] {
                new Phx.Components.Data.PatternData.Tables.UsedMeasurementOrFormulaReference(isUsedAsHoleSizeInTemplate: true, Phx.Components.Data.PatternData.Key16.Parse("5200")),
                new Phx.Components.Data.PatternData.Tables.UsedMeasurementOrFormulaReference(isUsedAsHoleSizeInTemplate: true, Phx.Components.Data.PatternData.Key16.Parse("5700")),
                new Phx.Components.Data.PatternData.Tables.UsedMeasurementOrFormulaReference(isUsedAsHoleSizeInTemplate: false, Phx.Components.Data.PatternData.Key16.Parse("18200"))
            };

            formula.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            // 18800, like 18600 and 18700, is appended to the MeasurementSequence metadata later
            // in this method. It reads 18200, so both links must change together if 18200 is
            // renamed.
            formula.Key = Key16.Parse("18800");
            formula.Description = "gid:{900336e0-3a77-4f89-b55e-85b2c2e9f3ac}";
            {
                var sizeSpecificFormula = formula.CreateSizeSpecificMeasurementOrFormulaData();
                sizeSpecificFormula.ShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                sizeSpecificFormula.LengthInCm = -1d;
                formula.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificFormula);
            }
            tableFormulas.AddOrSet(formula);

            // Formulas: END 


            // Sizing

            ITableRefDimensioning tableDimensioning = shapeData.Grading.TableDimensioning;

            // Five dimensioning entries follow. Each ties a MeasurementKey to a fabric piece and
            // to one or more spans between two grading points, each span with a Factor and an
            // Offset. In every entry here the key is the measurement key plus the fabric piece
            // key, for example 5700 + 52 = 5752, 7600 + 63 = 7663 and 6200 + 64 = 6264.
            ITableItemRefDimensioning dimensioning = tableDimensioning.CreateItem();
            dimensioning.FabricPieceKey = Key16.Parse("52");
            dimensioning.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            dimensioning.Key = Key16.Parse("5752");
            // 5700 is the measurement created at the top of this method, with 12 cm for the
            // default size.
            dimensioning.MeasurementKey = Key16.Parse("5700");
            {
                // The size-specific dimensioning record sets only the size GUID. No length is
                // given, unlike the measurement and formula records.
                var sizeSpecificDimensioning = dimensioning.CreateSizeSpecificDimensioningData();
                sizeSpecificDimensioning.ShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                dimensioning.AddSizeSpecificDimensioningData(sizeSpecificDimensioning);
            }
            {
                // One span on piece 52, from grading point 2352 to 2364, with Factor 1 and Offset
                // 0. 2364 is the piece-52 point defined further down, mirrored to 2363 and
                // positioned from reference point 65483.
                var concreteDimensioning = dimensioning.CreateConcreteDimensioningData();
                concreteDimensioning.StartGradingPointKey = Key16.Parse("2352");
                concreteDimensioning.EndGradingPointKey = Key16.Parse("2364");
                concreteDimensioning.Factor = 1d;
                concreteDimensioning.Offset = 0d;
                dimensioning.AddConcreteDimensioningData(concreteDimensioning);
            }
            tableDimensioning.AddOrSet(dimensioning);

            dimensioning = tableDimensioning.CreateItem();
            // Pieces 63 and 64 are the two fabric pieces created in the fabric piece section. Each
            // also gets its own single shape at the end of the method.
            dimensioning.FabricPieceKey = Key16.Parse("63");
            dimensioning.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            dimensioning.Key = Key16.Parse("7663");
            dimensioning.MeasurementKey = Key16.Parse("7600");
            {
                var sizeSpecificDimensioning = dimensioning.CreateSizeSpecificDimensioningData();
                sizeSpecificDimensioning.ShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                dimensioning.AddSizeSpecificDimensioningData(sizeSpecificDimensioning);
            }
            {
                var concreteDimensioning = dimensioning.CreateConcreteDimensioningData();
                // Span on piece 63 from 13306 to 13304 with Offset 5. The piece-64 entry below
                // repeats it with 14306 to 14304, each key 1000 higher.
                concreteDimensioning.StartGradingPointKey = Key16.Parse("13306");
                concreteDimensioning.EndGradingPointKey = Key16.Parse("13304");
                concreteDimensioning.Factor = 1d;
                concreteDimensioning.Offset = 5d;
                dimensioning.AddConcreteDimensioningData(concreteDimensioning);
            }
            tableDimensioning.AddOrSet(dimensioning);

            dimensioning = tableDimensioning.CreateItem();
            // Piece-64 copy of the previous entry, with the same measurement 7600, Factor and
            // Offset.
            dimensioning.FabricPieceKey = Key16.Parse("64");
            dimensioning.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            dimensioning.Key = Key16.Parse("7664");
            dimensioning.MeasurementKey = Key16.Parse("7600");
            {
                var sizeSpecificDimensioning = dimensioning.CreateSizeSpecificDimensioningData();
                sizeSpecificDimensioning.ShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                dimensioning.AddSizeSpecificDimensioningData(sizeSpecificDimensioning);
            }
            {
                var concreteDimensioning = dimensioning.CreateConcreteDimensioningData();
                concreteDimensioning.StartGradingPointKey = Key16.Parse("14306");
                concreteDimensioning.EndGradingPointKey = Key16.Parse("14304");
                concreteDimensioning.Factor = 1d;
                concreteDimensioning.Offset = 5d;
                dimensioning.AddConcreteDimensioningData(concreteDimensioning);
            }
            tableDimensioning.AddOrSet(dimensioning);

            dimensioning = tableDimensioning.CreateItem();
            // Measurement 6200 on piece 63 gets two spans, both added to the same item before
            // AddOrSet.
            dimensioning.FabricPieceKey = Key16.Parse("63");
            dimensioning.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            dimensioning.Key = Key16.Parse("6263");
            dimensioning.MeasurementKey = Key16.Parse("6200");
            {
                var sizeSpecificDimensioning = dimensioning.CreateSizeSpecificDimensioningData();
                sizeSpecificDimensioning.ShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                dimensioning.AddSizeSpecificDimensioningData(sizeSpecificDimensioning);
            }
            {
                // First span: 13301 to 13305 with Offset -4. 13301 is the piece-63 point that is
                // positioned on reference point 65472.
                var concreteDimensioning = dimensioning.CreateConcreteDimensioningData();
                concreteDimensioning.StartGradingPointKey = Key16.Parse("13301");
                concreteDimensioning.EndGradingPointKey = Key16.Parse("13305");
                concreteDimensioning.Factor = 1d;
                concreteDimensioning.Offset = -4d;
                dimensioning.AddConcreteDimensioningData(concreteDimensioning);
            }
            {
                var concreteDimensioning = dimensioning.CreateConcreteDimensioningData();
                concreteDimensioning.StartGradingPointKey = Key16.Parse("13301");
                concreteDimensioning.EndGradingPointKey = Key16.Parse("13307");
                concreteDimensioning.Factor = 1d;
                concreteDimensioning.Offset = -4d;
                dimensioning.AddConcreteDimensioningData(concreteDimensioning);
            }
            tableDimensioning.AddOrSet(dimensioning);

            dimensioning = tableDimensioning.CreateItem();
            // Piece-64 copy of the 6263 entry, with every grading point 1000 higher, for example
            // 13301 becomes 14301.
            dimensioning.FabricPieceKey = Key16.Parse("64");
            dimensioning.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            dimensioning.Key = Key16.Parse("6264");
            dimensioning.MeasurementKey = Key16.Parse("6200");
            {
                var sizeSpecificDimensioning = dimensioning.CreateSizeSpecificDimensioningData();
                sizeSpecificDimensioning.ShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                dimensioning.AddSizeSpecificDimensioningData(sizeSpecificDimensioning);
            }
            {
                var concreteDimensioning = dimensioning.CreateConcreteDimensioningData();
                concreteDimensioning.StartGradingPointKey = Key16.Parse("14301");
                concreteDimensioning.EndGradingPointKey = Key16.Parse("14305");
                concreteDimensioning.Factor = 1d;
                concreteDimensioning.Offset = -4d;
                dimensioning.AddConcreteDimensioningData(concreteDimensioning);
            }
            {
                var concreteDimensioning = dimensioning.CreateConcreteDimensioningData();
                concreteDimensioning.StartGradingPointKey = Key16.Parse("14301");
                concreteDimensioning.EndGradingPointKey = Key16.Parse("14307");
                concreteDimensioning.Factor = 1d;
                concreteDimensioning.Offset = -4d;
                dimensioning.AddConcreteDimensioningData(concreteDimensioning);
            }
            tableDimensioning.AddOrSet(dimensioning);

            // Grading Points: BEGIN 


            ITableRefGradingPoint tableGradingPoints = shapeData.Grading.TableGradingPoint;

            // Grading points follow. Each belongs to a fabric piece and may hold dependencies. A
            // Mirror dependency names a partner point; most mirrors here come in pairs that name
            // each other, such as 1363 and 1364, so editing one side means editing its partner as
            // well.
            ITableItemRefGradingPoint gradingPoint = tableGradingPoints.CreateItem();
            gradingPoint.FabricPieceKey = Key16.Parse("51");
            {
                // The kind is fixed when the dependency is created. In this file it decides which
                // property is filled: KindMirrorGradingPointMirrored for Mirror,
                // KindPositionGradingPoint for Position.
                IGradingPointDependencyRef dependency = gradingPoint.CreateDependency(Phx.Components.Data.PatternData.Tables.GradingPointDependendyKind.Mirror);
                // Every Mirror dependency here uses OnVerticalAxis. Position dependencies set an
                // orientation only between 2364 and 65483.
                dependency.Orientation = Phx.Components.Data.PatternData.Tables.GradingPointDependencyOrientation.OnVerticalAxis;
                dependency.KindMirrorGradingPointMirrored = Key16.Parse("1364");

                gradingPoint.AddDependency(dependency);
            }
            gradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gradingPoint.Key = Key16.Parse("1363");
            tableGradingPoints.AddOrSet(gradingPoint);

            gradingPoint = tableGradingPoints.CreateItem();
            gradingPoint.FabricPieceKey = Key16.Parse("51");
            {
                IGradingPointDependencyRef dependency = gradingPoint.CreateDependency(Phx.Components.Data.PatternData.Tables.GradingPointDependendyKind.Mirror);
                dependency.Orientation = Phx.Components.Data.PatternData.Tables.GradingPointDependencyOrientation.OnVerticalAxis;
                // 1364 mirrors back to 1363, completing the first pair. 1365 and 1366 follow as
                // the second pair.
                dependency.KindMirrorGradingPointMirrored = Key16.Parse("1363");

                gradingPoint.AddDependency(dependency);
            }
            gradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gradingPoint.Key = Key16.Parse("1364");
            tableGradingPoints.AddOrSet(gradingPoint);

            gradingPoint = tableGradingPoints.CreateItem();
            gradingPoint.FabricPieceKey = Key16.Parse("51");
            {
                IGradingPointDependencyRef dependency = gradingPoint.CreateDependency(Phx.Components.Data.PatternData.Tables.GradingPointDependendyKind.Mirror);
                dependency.Orientation = Phx.Components.Data.PatternData.Tables.GradingPointDependencyOrientation.OnVerticalAxis;
                dependency.KindMirrorGradingPointMirrored = Key16.Parse("1366");

                gradingPoint.AddDependency(dependency);
            }
            gradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gradingPoint.Key = Key16.Parse("1365");
            tableGradingPoints.AddOrSet(gradingPoint);

            gradingPoint = tableGradingPoints.CreateItem();
            gradingPoint.FabricPieceKey = Key16.Parse("51");
            {
                IGradingPointDependencyRef dependency = gradingPoint.CreateDependency(Phx.Components.Data.PatternData.Tables.GradingPointDependendyKind.Mirror);
                dependency.Orientation = Phx.Components.Data.PatternData.Tables.GradingPointDependencyOrientation.OnVerticalAxis;
                dependency.KindMirrorGradingPointMirrored = Key16.Parse("1365");

                gradingPoint.AddDependency(dependency);
            }
            gradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gradingPoint.Key = Key16.Parse("1366");
            tableGradingPoints.AddOrSet(gradingPoint);

            gradingPoint = tableGradingPoints.CreateItem();
            gradingPoint.FabricPieceKey = Key16.Parse("52");
            {
                IGradingPointDependencyRef dependency = gradingPoint.CreateDependency(Phx.Components.Data.PatternData.Tables.GradingPointDependendyKind.Mirror);
                dependency.Orientation = Phx.Components.Data.PatternData.Tables.GradingPointDependencyOrientation.OnVerticalAxis;
                dependency.KindMirrorGradingPointMirrored = Key16.Parse("2364");
                gradingPoint.AddDependency(dependency);
            }
            gradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gradingPoint.Key = Key16.Parse("2363");
            tableGradingPoints.AddOrSet(gradingPoint);

            gradingPoint = tableGradingPoints.CreateItem();
            gradingPoint.FabricPieceKey = Key16.Parse("52");
            {
                IGradingPointDependencyRef dependency = gradingPoint.CreateDependency(Phx.Components.Data.PatternData.Tables.GradingPointDependendyKind.Mirror);
                dependency.Orientation = Phx.Components.Data.PatternData.Tables.GradingPointDependencyOrientation.OnVerticalAxis;
                dependency.KindMirrorGradingPointMirrored = Key16.Parse("2363");
                gradingPoint.AddDependency(dependency);
            }
            gradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            {
                // After its mirror to 2363, point 2364 also gets a Position dependency on
                // reference point 65483 along the vertical axis. AddDependency can be called more
                // than once, so one point holds dependencies of both kinds.
                IGradingPointDependencyRef dependency = gradingPoint.CreateDependency(Phx.Components.Data.PatternData.Tables.GradingPointDependendyKind.Position);
                dependency.Orientation = Phx.Components.Data.PatternData.Tables.GradingPointDependencyOrientation.OnVerticalAxis;
                dependency.KindPositionGradingPoint = Key16.Parse("65483");
                gradingPoint.AddDependency(dependency);
            }
            gradingPoint.Key = Key16.Parse("2364");
            tableGradingPoints.AddOrSet(gradingPoint);

            gradingPoint = tableGradingPoints.CreateItem();
            gradingPoint.FabricPieceKey = Key16.Parse("52");
            // 65483 takes the second control id, which only 2302 shares, and OriginAllSizes as its
            // origin kind.
            gradingPoint.ShapeTypeControlId = Guid.Parse("fab3e5c5-d239-47f2-90cf-18e681800a56"); //Reference point
            gradingPoint.OriginKind = OriginKind.OriginAllSizes; //Reference point
            {
                // Two Position dependencies: one on 2301 with no orientation set, and one on 2364
                // on the vertical axis. The dependency variable is reassigned only after the first
                // has been added. Together with the dependency on 2364 above, 65483 and 2364 refer
                // to each other.
                IGradingPointDependencyRef dependency = gradingPoint.CreateDependency(Phx.Components.Data.PatternData.Tables.GradingPointDependendyKind.Position);
                dependency.KindPositionGradingPoint = Key16.Parse("2301");
                gradingPoint.AddDependency(dependency);
                dependency = gradingPoint.CreateDependency(Phx.Components.Data.PatternData.Tables.GradingPointDependendyKind.Position);
                dependency.Orientation = Phx.Components.Data.PatternData.Tables.GradingPointDependencyOrientation.OnVerticalAxis;
                dependency.KindPositionGradingPoint = Key16.Parse("2364");
                gradingPoint.AddDependency(dependency);
            }
            gradingPoint.Key = Key16.Parse("65483");
            tableGradingPoints.AddOrSet(gradingPoint);

            gradingPoint = tableGradingPoints.CreateItem();
            gradingPoint.FabricPieceKey = Key16.Parse("52");
            {
                IGradingPointDependencyRef dependency = gradingPoint.CreateDependency(Phx.Components.Data.PatternData.Tables.GradingPointDependendyKind.Mirror);
                dependency.Orientation = Phx.Components.Data.PatternData.Tables.GradingPointDependencyOrientation.OnVerticalAxis;
                dependency.KindMirrorGradingPointMirrored = Key16.Parse("2362");
                gradingPoint.AddDependency(dependency);
            }
            gradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gradingPoint.Key = Key16.Parse("2361");
            tableGradingPoints.AddOrSet(gradingPoint);

            gradingPoint = tableGradingPoints.CreateItem();
            gradingPoint.FabricPieceKey = Key16.Parse("52");
            {
                IGradingPointDependencyRef dependency = gradingPoint.CreateDependency(Phx.Components.Data.PatternData.Tables.GradingPointDependendyKind.Mirror);
                dependency.Orientation = Phx.Components.Data.PatternData.Tables.GradingPointDependencyOrientation.OnVerticalAxis;
                dependency.KindMirrorGradingPointMirrored = Key16.Parse("2361");
                gradingPoint.AddDependency(dependency);
                // 2362 also gets a Position dependency on 2302, while 2302 below is positioned on
                // 2362, so these two points also refer to each other.
                dependency = gradingPoint.CreateDependency(Phx.Components.Data.PatternData.Tables.GradingPointDependendyKind.Position);
                dependency.KindPositionGradingPoint = Key16.Parse("2302");
                gradingPoint.AddDependency(dependency);
            }
            gradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gradingPoint.Key = Key16.Parse("2362");
            tableGradingPoints.AddOrSet(gradingPoint);

            gradingPoint = tableGradingPoints.CreateItem();
            gradingPoint.FabricPieceKey = Key16.Parse("52");
            {
                IGradingPointDependencyRef dependency = gradingPoint.CreateDependency(Phx.Components.Data.PatternData.Tables.GradingPointDependendyKind.Mirror);
                dependency.Orientation = Phx.Components.Data.PatternData.Tables.GradingPointDependencyOrientation.OnVerticalAxis;
                dependency.KindMirrorGradingPointMirrored = Key16.Parse("2301");
                gradingPoint.AddDependency(dependency);
            }
            // Like 65483, point 2302 uses the second control id. Its mirror dependency names 2301
            // and its Position dependency names 2362.
            gradingPoint.ShapeTypeControlId = Guid.Parse("fab3e5c5-d239-47f2-90cf-18e681800a56");
            {
                IGradingPointDependencyRef dependency = gradingPoint.CreateDependency(Phx.Components.Data.PatternData.Tables.GradingPointDependendyKind.Position);
                dependency.KindPositionGradingPoint = Key16.Parse("2362");
                gradingPoint.AddDependency(dependency);
            }
            gradingPoint.Key = Key16.Parse("2302");
            tableGradingPoints.AddOrSet(gradingPoint);

            gradingPoint = tableGradingPoints.CreateItem();
            // Reference point 65472 for piece 63 uses OriginAllSizes and is positioned on 13301,
            // while 13301 below is positioned on 65472. Shape mark 1 on piece 63's single shape
            // anchors to this point.
            gradingPoint.FabricPieceKey = Key16.Parse("63");
            gradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109"); //Reference point
            gradingPoint.OriginKind = OriginKind.OriginAllSizes; //Reference point
            {
                IGradingPointDependencyRef dependency = gradingPoint.CreateDependency(Phx.Components.Data.PatternData.Tables.GradingPointDependendyKind.Position);
                dependency.KindPositionGradingPoint = Key16.Parse("13301");
                gradingPoint.AddDependency(dependency);
            }
            gradingPoint.Key = Key16.Parse("65472");
            tableGradingPoints.AddOrSet(gradingPoint);

            // Piece 63's points 13301 to 13306 form three mirror pairs: 13301 with 13302, 13303
            // with 13304, and 13305 with 13306. 13301 also takes the Position dependency on 65472.
            gradingPoint = tableGradingPoints.CreateItem();
            gradingPoint.FabricPieceKey = Key16.Parse("63");
            {
                IGradingPointDependencyRef dependency = gradingPoint.CreateDependency(Phx.Components.Data.PatternData.Tables.GradingPointDependendyKind.Mirror);
                dependency.Orientation = Phx.Components.Data.PatternData.Tables.GradingPointDependencyOrientation.OnVerticalAxis;
                dependency.KindMirrorGradingPointMirrored = Key16.Parse("13302");
                gradingPoint.AddDependency(dependency);
                dependency = gradingPoint.CreateDependency(Phx.Components.Data.PatternData.Tables.GradingPointDependendyKind.Position);
                dependency.KindPositionGradingPoint = Key16.Parse("65472");
                gradingPoint.AddDependency(dependency);
            }
            gradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gradingPoint.Key = Key16.Parse("13301");
            tableGradingPoints.AddOrSet(gradingPoint);

            gradingPoint = tableGradingPoints.CreateItem();
            gradingPoint.FabricPieceKey = Key16.Parse("63");
            {
                IGradingPointDependencyRef dependency = gradingPoint.CreateDependency(Phx.Components.Data.PatternData.Tables.GradingPointDependendyKind.Mirror);
                dependency.Orientation = Phx.Components.Data.PatternData.Tables.GradingPointDependencyOrientation.OnVerticalAxis;
                dependency.KindMirrorGradingPointMirrored = Key16.Parse("13304");
                gradingPoint.AddDependency(dependency);
            }
            gradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gradingPoint.Key = Key16.Parse("13303");
            tableGradingPoints.AddOrSet(gradingPoint);

            gradingPoint = tableGradingPoints.CreateItem();
            gradingPoint.FabricPieceKey = Key16.Parse("63");
            {
                IGradingPointDependencyRef dependency = gradingPoint.CreateDependency(Phx.Components.Data.PatternData.Tables.GradingPointDependendyKind.Mirror);
                dependency.Orientation = Phx.Components.Data.PatternData.Tables.GradingPointDependencyOrientation.OnVerticalAxis;
                dependency.KindMirrorGradingPointMirrored = Key16.Parse("13301");
                gradingPoint.AddDependency(dependency);
            }
            gradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gradingPoint.Key = Key16.Parse("13302");
            tableGradingPoints.AddOrSet(gradingPoint);

            gradingPoint = tableGradingPoints.CreateItem();
            gradingPoint.FabricPieceKey = Key16.Parse("63");
            {
                IGradingPointDependencyRef dependency = gradingPoint.CreateDependency(Phx.Components.Data.PatternData.Tables.GradingPointDependendyKind.Mirror);
                dependency.Orientation = Phx.Components.Data.PatternData.Tables.GradingPointDependencyOrientation.OnVerticalAxis;
                dependency.KindMirrorGradingPointMirrored = Key16.Parse("13303");
                gradingPoint.AddDependency(dependency);
            }
            gradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gradingPoint.Key = Key16.Parse("13304");
            tableGradingPoints.AddOrSet(gradingPoint);

            gradingPoint = tableGradingPoints.CreateItem();
            gradingPoint.FabricPieceKey = Key16.Parse("63");
            {
                IGradingPointDependencyRef dependency = gradingPoint.CreateDependency(Phx.Components.Data.PatternData.Tables.GradingPointDependendyKind.Mirror);
                dependency.Orientation = Phx.Components.Data.PatternData.Tables.GradingPointDependencyOrientation.OnVerticalAxis;
                dependency.KindMirrorGradingPointMirrored = Key16.Parse("13306");
                gradingPoint.AddDependency(dependency);
            }
            gradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gradingPoint.Key = Key16.Parse("13305");
            tableGradingPoints.AddOrSet(gradingPoint);

            gradingPoint = tableGradingPoints.CreateItem();
            gradingPoint.FabricPieceKey = Key16.Parse("63");
            {
                IGradingPointDependencyRef dependency = gradingPoint.CreateDependency(Phx.Components.Data.PatternData.Tables.GradingPointDependendyKind.Mirror);
                dependency.Orientation = Phx.Components.Data.PatternData.Tables.GradingPointDependencyOrientation.OnVerticalAxis;
                dependency.KindMirrorGradingPointMirrored = Key16.Parse("13305");
                gradingPoint.AddDependency(dependency);
            }
            gradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gradingPoint.Key = Key16.Parse("13306");
            tableGradingPoints.AddOrSet(gradingPoint);

            gradingPoint = tableGradingPoints.CreateItem();
            gradingPoint.FabricPieceKey = Key16.Parse("63");
            gradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gradingPoint.Key = Key16.Parse("13307");
            tableGradingPoints.AddOrSet(gradingPoint);

            gradingPoint = tableGradingPoints.CreateItem();
            gradingPoint.FabricPieceKey = Key16.Parse("63");
            gradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gradingPoint.Key = Key16.Parse("13308");
            tableGradingPoints.AddOrSet(gradingPoint);

            // Piece 64 repeats piece 63's points with 1000 added to each key, plus its own
            // reference point 65471. An edit to one set has its counterpart in the other at key
            // plus 1000.
            gradingPoint = tableGradingPoints.CreateItem();
            gradingPoint.FabricPieceKey = Key16.Parse("64");
            gradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109"); //Reference point
            gradingPoint.OriginKind = OriginKind.OriginAllSizes; //Reference point
            {
                IGradingPointDependencyRef dependency = gradingPoint.CreateDependency(Phx.Components.Data.PatternData.Tables.GradingPointDependendyKind.Position);
                dependency.KindPositionGradingPoint = Key16.Parse("14301");
                gradingPoint.AddDependency(dependency);
            }
            gradingPoint.Key = Key16.Parse("65471");
            tableGradingPoints.AddOrSet(gradingPoint);

            gradingPoint = tableGradingPoints.CreateItem();
            gradingPoint.FabricPieceKey = Key16.Parse("64");
            {
                IGradingPointDependencyRef dependency = gradingPoint.CreateDependency(Phx.Components.Data.PatternData.Tables.GradingPointDependendyKind.Mirror);
                dependency.Orientation = Phx.Components.Data.PatternData.Tables.GradingPointDependencyOrientation.OnVerticalAxis;
                dependency.KindMirrorGradingPointMirrored = Key16.Parse("14302");
                gradingPoint.AddDependency(dependency);
                dependency = gradingPoint.CreateDependency(Phx.Components.Data.PatternData.Tables.GradingPointDependendyKind.Position);
                // 14301 is positioned on 65471 the same way that 13301 is positioned on 65472.
                dependency.KindPositionGradingPoint = Key16.Parse("65471");
                gradingPoint.AddDependency(dependency);
            }
            gradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gradingPoint.Key = Key16.Parse("14301");
            tableGradingPoints.AddOrSet(gradingPoint);

            gradingPoint = tableGradingPoints.CreateItem();
            gradingPoint.FabricPieceKey = Key16.Parse("64");
            {
                IGradingPointDependencyRef dependency = gradingPoint.CreateDependency(Phx.Components.Data.PatternData.Tables.GradingPointDependendyKind.Mirror);
                dependency.Orientation = Phx.Components.Data.PatternData.Tables.GradingPointDependencyOrientation.OnVerticalAxis;
                dependency.KindMirrorGradingPointMirrored = Key16.Parse("14304");
                gradingPoint.AddDependency(dependency);
            }
            gradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gradingPoint.Key = Key16.Parse("14303");
            tableGradingPoints.AddOrSet(gradingPoint);

            gradingPoint = tableGradingPoints.CreateItem();
            gradingPoint.FabricPieceKey = Key16.Parse("64");
            {
                IGradingPointDependencyRef dependency = gradingPoint.CreateDependency(Phx.Components.Data.PatternData.Tables.GradingPointDependendyKind.Mirror);
                dependency.Orientation = Phx.Components.Data.PatternData.Tables.GradingPointDependencyOrientation.OnVerticalAxis;
                dependency.KindMirrorGradingPointMirrored = Key16.Parse("14301");
                gradingPoint.AddDependency(dependency);
            }
            gradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gradingPoint.Key = Key16.Parse("14302");
            tableGradingPoints.AddOrSet(gradingPoint);

            gradingPoint = tableGradingPoints.CreateItem();
            gradingPoint.FabricPieceKey = Key16.Parse("64");
            {
                IGradingPointDependencyRef dependency = gradingPoint.CreateDependency(Phx.Components.Data.PatternData.Tables.GradingPointDependendyKind.Mirror);
                dependency.Orientation = Phx.Components.Data.PatternData.Tables.GradingPointDependencyOrientation.OnVerticalAxis;
                dependency.KindMirrorGradingPointMirrored = Key16.Parse("14303");
                gradingPoint.AddDependency(dependency);
            }
            gradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gradingPoint.Key = Key16.Parse("14304");
            tableGradingPoints.AddOrSet(gradingPoint);

            gradingPoint = tableGradingPoints.CreateItem();
            gradingPoint.FabricPieceKey = Key16.Parse("64");
            {
                IGradingPointDependencyRef dependency = gradingPoint.CreateDependency(Phx.Components.Data.PatternData.Tables.GradingPointDependendyKind.Mirror);
                dependency.Orientation = Phx.Components.Data.PatternData.Tables.GradingPointDependencyOrientation.OnVerticalAxis;
                dependency.KindMirrorGradingPointMirrored = Key16.Parse("14306");
                gradingPoint.AddDependency(dependency);
            }
            gradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gradingPoint.Key = Key16.Parse("14305");
            tableGradingPoints.AddOrSet(gradingPoint);

            gradingPoint = tableGradingPoints.CreateItem();
            gradingPoint.FabricPieceKey = Key16.Parse("64");
            {
                IGradingPointDependencyRef dependency = gradingPoint.CreateDependency(Phx.Components.Data.PatternData.Tables.GradingPointDependendyKind.Mirror);
                dependency.Orientation = Phx.Components.Data.PatternData.Tables.GradingPointDependencyOrientation.OnVerticalAxis;
                dependency.KindMirrorGradingPointMirrored = Key16.Parse("14305");
                gradingPoint.AddDependency(dependency);
            }
            gradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gradingPoint.Key = Key16.Parse("14306");
            tableGradingPoints.AddOrSet(gradingPoint);

            gradingPoint = tableGradingPoints.CreateItem();
            gradingPoint.FabricPieceKey = Key16.Parse("64");
            gradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gradingPoint.Key = Key16.Parse("14307");
            tableGradingPoints.AddOrSet(gradingPoint);

            gradingPoint = tableGradingPoints.CreateItem();
            gradingPoint.FabricPieceKey = Key16.Parse("64");
            gradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gradingPoint.Key = Key16.Parse("14308");
            tableGradingPoints.AddOrSet(gradingPoint);


            // Fabric Pieces: BEGIN 

            ITableRefFabricPiece tableFabricPieces = shapeData.Grading.TableFabricPiece;

            // Fabric pieces 63 and 64 are set up the same way except for key, name and vertical
            // reference point. Both share ShapeKind, PositionAtBody, the linking row stitch length
            // key 4200, RangeOfShape and the three UnionKeKeyOrId values.
            ITableItemRefFabricPiece fabricPiece = tableFabricPieces.CreateItem();
            fabricPiece.ShapeKind = SingleShapeKind.Neck;
            fabricPiece.PositionAtBody = SingleShapePositionAtBody.Front;
            fabricPiece.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            fabricPiece.VerticalReferenceGradingPointKey = Key16.Parse("13303");
            fabricPiece.LinkingRowStitchLengthKey = Key16.Parse("4200");
            fabricPiece.LinkingRowPosition = Phx.Components.Data.PatternData.Tables.LinkingRowPositionKind.RangeOfShape;
            // UnionKeKeyOrId.Parse is given GUID text for both protection-row entries and for the
            // fill. Piece 64 below uses the same three values.
            fabricPiece.ProtectionRowsRef.WithCombKnittingElementOrNeedleAction = Phx.Components.Data.PatternData.UnionKeKeyOrId.Parse("89daf70e-31a5-471b-acd0-0c801bcc22b1");
            fabricPiece.ProtectionRowsRef.WithoutCombKnittingElementOrNeedleAction = Phx.Components.Data.PatternData.UnionKeKeyOrId.Parse("bc9b7399-2988-4d39-b70c-bdb283586409");
            fabricPiece.FillKnittingElementOrNeedleAction = Phx.Components.Data.PatternData.UnionKeKeyOrId.Parse("2d8cf4ba-6604-4f39-aeac-216c032b581c");
            fabricPiece.Key = Key16.Parse("63");
            fabricPiece.Name = @"gid:{94078ef9-2e5d-4a81-817f-3dc1b229b8b5}";
            tableFabricPieces.AddOrSet(fabricPiece);

            fabricPiece = tableFabricPieces.CreateItem();
            fabricPiece.ShapeKind = SingleShapeKind.Neck;
            fabricPiece.PositionAtBody = SingleShapePositionAtBody.Front;
            fabricPiece.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            // 14303 plays the same role for piece 64 as 13303 does for piece 63.
            fabricPiece.VerticalReferenceGradingPointKey = Key16.Parse("14303");
            fabricPiece.LinkingRowStitchLengthKey = Key16.Parse("4200");
            fabricPiece.LinkingRowPosition = Phx.Components.Data.PatternData.Tables.LinkingRowPositionKind.RangeOfShape;
            fabricPiece.ProtectionRowsRef.WithCombKnittingElementOrNeedleAction = Phx.Components.Data.PatternData.UnionKeKeyOrId.Parse("89daf70e-31a5-471b-acd0-0c801bcc22b1");
            fabricPiece.ProtectionRowsRef.WithoutCombKnittingElementOrNeedleAction = Phx.Components.Data.PatternData.UnionKeKeyOrId.Parse("bc9b7399-2988-4d39-b70c-bdb283586409");
            fabricPiece.FillKnittingElementOrNeedleAction = Phx.Components.Data.PatternData.UnionKeKeyOrId.Parse("2d8cf4ba-6604-4f39-aeac-216c032b581c");
            fabricPiece.Key = Key16.Parse("64");
            fabricPiece.Name = @"gid:{011e5c86-0a1a-4356-8032-f416a388424a}";
            tableFabricPieces.AddOrSet(fabricPiece);


            // Measurement Sequence
            Phx.Components.Data.PatternData.CustomMetaDataItem metaData = (Phx.Components.Data.PatternData.CustomMetaDataItem)shapeData.MetaData.GetCustomMetaData("MeasurementSequence");
            // The result of GetCustomMetaData was cast directly, so an entry of another type under
            // this name throws InvalidCastException. When no entry exists it comes back null, and
            // a new item with an empty List<Key16> is built instead.
            if (metaData == null) {
                // metadata not found - create a new one
                metaData = new Phx.Components.Data.PatternData.CustomMetaDataItem {
                    Value = new System.Collections.Generic.List<Key16>()
                };
            }
            // The as-cast yields null if Value is not a List<Key16>, and AddRange would then
            // throw. For a newly built item it is the empty list created above.
            var sequence = metaData.Value as System.Collections.Generic.List<Key16>;
            // AddRange appends after any keys already in the list and keeps duplicates. For an
            // empty list the result is [18600, 18700, 18800]; a list that already held those three
            // would end up with six entries.
            sequence.AddRange(new Key16[]{
                Key16.Parse("18600"),
                Key16.Parse("18700"),
                Key16.Parse("18800")
            });
            // Stores a new CustomMetaDataItem wrapping the same list under the same name. This
            // covers both a freshly built item and one read back from MetaData.
            shapeData.MetaData.SetCustomMetaData("MeasurementSequence", new Phx.Components.Data.PatternData.CustomMetaDataItem { Value = sequence });






            // Shape Sizes: BEGIN 
            IShapeSizeData baseShapeSize;
            {
                // Base shape size 
                baseShapeSize = shapeData.ShapeSizes.FirstOrDefault(size => size.Id == Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"));
                // A base size carrying the default GUID is reused if one exists. Otherwise a size
                // named M is created, marked IsBase and given that GUID, so later lookups by the
                // GUID find it.
                if (baseShapeSize == null) {
                    baseShapeSize = shapeData.CreateShapeSize("M");
                    baseShapeSize.IsBase = true;
                    baseShapeSize.Id = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                }
                {
                    // Finds the single shape of fabric piece 51 on the base size. FirstOrDefault
                    // returns null when there is none, and the next line would then throw
                    // NullReferenceException, so piece 51 has to be on the base size already. The
                    // same applies to piece 52 below.
                    ISingleShapeData singleShapeData = baseShapeSize.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 51);

                    IShapeElementData shapeElementData = singleShapeData.BaseShapeElement;

                    // Takes the first shape line key that is a multiple of 200. For example, 36400
                    // % 200 = 0 qualifies, while 36300 % 200 = 100 does not. If no key matches,
                    // FirstOrDefault gives default(Key16).
                    Key16 bodyHemKey = shapeElementData.ShapeLineKeys.FirstOrDefault(k => (k.Key % 200) == 0);
                    // The two new left-side keys 36300 and 36500 are inserted relative to that
                    // key, while the right-side keys 36400 and 36600 are appended to the end. All
                    // four must match the keys of the shape line entries created below.
                    shapeElementData.InsertShapeLineKey(Key16.Parse("36300"), bodyHemKey);
                    shapeElementData.InsertShapeLineKey(Key16.Parse("36500"), bodyHemKey);
                    shapeElementData.AddShapeLineKey(Key16.Parse("36400"));
                    shapeElementData.AddShapeLineKey(Key16.Parse("36600"));

                    ITableRefShapeLine tableShapeLines = singleShapeData.TableShapeLine;

                    // Four shape lines follow for piece 51: 36300 and 36400 as narrowing JCurve
                    // lines, and 36500 and 36600 as bind-offs. Each line with an odd hundreds
                    // digit has a RightHalf twin with the same sizes, the mirrored grading point
                    // (1363 with 1364, 1365 with 1366) and a different colour.
                    ITableItemRefShapeLine shapeLine = tableShapeLines.CreateItem();
                    shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
                    shapeLine.LineSteppingXInStitches = 0;
                    shapeLine.LineSteppingYInStitches = 0;
                    shapeLine.SteppingFactor = 0;
                    // Each size is given both in stitches and in cm. Here -8 and -9 stitches sit
                    // beside -2.169 cm in both directions, so stitches and cm do not share one
                    // fixed ratio and each pair must be edited on its own.
                    shapeLine.LineSizeXInStitches = -8;
                    shapeLine.LineSizeYInStitches = -9;
                    shapeLine.LineSizeXInCm = -2.169d;
                    shapeLine.LineSizeYInCm = -2.169d;
                    shapeLine.SteppingFactorHandKnitting = 0;
                    shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                    shapeLine.IsDynamicLineFunction = true;
                    shapeLine.GradingPointKey = Key16.Parse("1363");
                    // Curve parameters are set only on the narrowing lines. The bind-off lines
                    // below set BindOffKnittingElement instead.
                    shapeLine.CurveParameterForMainLine.StepWidthNarrowing = 2;
                    shapeLine.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
                    shapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 2;
                    shapeLine.Key = Key16.Parse("36300");
                    shapeLine.ItemColor = new DataColor("#ffc04000");
                    tableShapeLines.AddOrSet(shapeLine);

                    shapeLine = tableShapeLines.CreateItem();
                    shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
                    // Apart from LineLocationForMainLine set to RightHalf, this entry matches
                    // 36300 except for grading point, key and colour.
                    shapeLine.LineLocationForMainLine = LineLocation.RightHalf;
                    shapeLine.LineSteppingXInStitches = 0;
                    shapeLine.LineSteppingYInStitches = 0;
                    shapeLine.SteppingFactor = 0;
                    shapeLine.LineSizeXInStitches = -8;
                    shapeLine.LineSizeYInStitches = -9;
                    shapeLine.LineSizeXInCm = -2.169d;
                    shapeLine.LineSizeYInCm = -2.169d;
                    shapeLine.SteppingFactorHandKnitting = 0;
                    shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                    shapeLine.IsDynamicLineFunction = true;
                    shapeLine.GradingPointKey = Key16.Parse("1364");
                    shapeLine.CurveParameterForMainLine.StepWidthNarrowing = 2;
                    shapeLine.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
                    shapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 2;
                    shapeLine.Key = Key16.Parse("36400");
                    shapeLine.ItemColor = new DataColor("#ff8c632b");
                    tableShapeLines.AddOrSet(shapeLine);

                    shapeLine = tableShapeLines.CreateItem();
                    shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                    shapeLine.LineSteppingXInStitches = 0;
                    shapeLine.LineSteppingYInStitches = 0;
                    shapeLine.SteppingFactor = 0;
                    // The bind-off lines run -18 stitches, or -6 cm, in X with no change in Y.
                    shapeLine.LineSizeXInStitches = -18;
                    shapeLine.LineSizeYInStitches = 0;
                    shapeLine.LineSizeXInCm = -6.0d;
                    shapeLine.LineSizeYInCm = 0.0d;
                    shapeLine.SteppingFactorHandKnitting = 0;
                    shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
                    shapeLine.IsDynamicLineFunction = true;
                    shapeLine.BindOffKnittingElement = Phx.Components.Data.PatternData.UnionKeKeyOrId.Parse("ae9bad31-0736-454a-b00b-976460f0585b");
                    shapeLine.GradingPointKey = Key16.Parse("1365");
                    shapeLine.Key = Key16.Parse("36500");
                    shapeLine.ItemColor = new DataColor("#ffc04000");
                    tableShapeLines.AddOrSet(shapeLine);

                    shapeLine = tableShapeLines.CreateItem();
                    shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                    shapeLine.LineLocationForMainLine = LineLocation.RightHalf;
                    shapeLine.LineSteppingXInStitches = 0;
                    shapeLine.LineSteppingYInStitches = 0;
                    shapeLine.SteppingFactor = 0;
                    shapeLine.LineSizeXInStitches = -18;
                    shapeLine.LineSizeYInStitches = 0;
                    shapeLine.LineSizeXInCm = -6.0d;
                    shapeLine.LineSizeYInCm = 0.0d;
                    shapeLine.SteppingFactorHandKnitting = 0;
                    shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
                    shapeLine.IsDynamicLineFunction = true;
                    shapeLine.BindOffKnittingElement = Phx.Components.Data.PatternData.UnionKeKeyOrId.Parse("ae9bad31-0736-454a-b00b-976460f0585b");
                    shapeLine.GradingPointKey = Key16.Parse("1366");
                    shapeLine.Key = Key16.Parse("36600");
                    shapeLine.ItemColor = new DataColor("#ff8c632b");
                    tableShapeLines.AddOrSet(shapeLine);
                }
                {
                    // Same steps for piece 52 with its own keys: 36300 and 36100 are inserted
                    // relative to the multiple-of-200 key, and 36400 and 36200 are appended.
                    ISingleShapeData singleShapeData = baseShapeSize.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 52);

                    IShapeElementData shapeElementData = singleShapeData.BaseShapeElement;

                    Key16 bodyHemKey = shapeElementData.ShapeLineKeys.FirstOrDefault(k => (k.Key % 200) == 0);
                    shapeElementData.InsertShapeLineKey(Key16.Parse("36300"), bodyHemKey);
                    shapeElementData.InsertShapeLineKey(Key16.Parse("36100"), bodyHemKey);
                    shapeElementData.AddShapeLineKey(Key16.Parse("36400"));
                    shapeElementData.AddShapeLineKey(Key16.Parse("36200"));

                    ITableRefShapeLine tableShapeLines = singleShapeData.TableShapeLine;

                    // Piece 52's narrowing lines are larger than piece 51's: -20 by -30 stitches
                    // (-8 by -7.5 cm), with MinStepHeightAtEnd 4 instead of 2. These entries do
                    // not assign SteppingFactor, which piece 51's lines set to 0.
                    ITableItemRefShapeLine shapeLine = tableShapeLines.CreateItem();
                    shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                    shapeLine.LineSteppingXInStitches = 0;
                    shapeLine.LineSteppingYInStitches = 0;
                    shapeLine.LineSizeXInStitches = -20;
                    shapeLine.LineSizeYInStitches = -30;
                    shapeLine.LineSizeXInCm = -8.0d;
                    shapeLine.LineSizeYInCm = -7.5d;
                    shapeLine.SteppingFactorHandKnitting = 0;
                    shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                    shapeLine.IsDynamicLineFunction = true;
                    shapeLine.GradingPointKey = Key16.Parse("2363");
                    shapeLine.CurveParameterForMainLine.StepWidthNarrowing = 2;
                    shapeLine.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
                    shapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 4;
                    shapeLine.Key = Key16.Parse("36300");
                    shapeLine.ItemColor = new DataColor("#ffc04000");
                    tableShapeLines.AddOrSet(shapeLine);

                    shapeLine = tableShapeLines.CreateItem();
                    shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                    shapeLine.LineLocationForMainLine = LineLocation.RightHalf;
                    shapeLine.LineSteppingXInStitches = 0;
                    shapeLine.LineSteppingYInStitches = 0;
                    shapeLine.LineSizeXInStitches = -20;
                    shapeLine.LineSizeYInStitches = -30;
                    shapeLine.LineSizeXInCm = -8.0d;
                    shapeLine.LineSizeYInCm = -7.5d;
                    shapeLine.SteppingFactorHandKnitting = 0;
                    shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                    shapeLine.IsDynamicLineFunction = true;
                    shapeLine.GradingPointKey = Key16.Parse("2364");
                    shapeLine.CurveParameterForMainLine.StepWidthNarrowing = 2;
                    shapeLine.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
                    shapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 4;
                    shapeLine.Key = Key16.Parse("36400");
                    shapeLine.ItemColor = new DataColor("#ff8c632b");
                    tableShapeLines.AddOrSet(shapeLine);

                    // 36100 and its twin 36200 set no ShapeLineFunctionType. They change only Y,
                    // by -36 stitches or -12 cm, with a Y stepping of 38. Their grading points are
                    // the mirror pair 2361 and 2362.
                    shapeLine = tableShapeLines.CreateItem();
                    shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                    shapeLine.LineSteppingXInStitches = 0;
                    shapeLine.LineSteppingYInStitches = 38;
                    shapeLine.LineSizeXInStitches = 0;
                    shapeLine.LineSizeYInStitches = -36;
                    shapeLine.LineSizeXInCm = 0.0d;
                    shapeLine.LineSizeYInCm = -12.0d;
                    shapeLine.SteppingFactorHandKnitting = 0;
                    shapeLine.IsDynamicLineFunction = true;
                    shapeLine.GradingPointKey = Key16.Parse("2361");
                    shapeLine.Key = Key16.Parse("36100");
                    shapeLine.ItemColor = new DataColor("#ffc04000");
                    tableShapeLines.AddOrSet(shapeLine);

                    shapeLine = tableShapeLines.CreateItem();
                    shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                    shapeLine.LineLocationForMainLine = LineLocation.RightHalf;
                    shapeLine.LineSteppingXInStitches = 0;
                    shapeLine.LineSteppingYInStitches = 38;
                    shapeLine.LineSizeXInStitches = 0;
                    shapeLine.LineSizeYInStitches = -36;
                    shapeLine.LineSizeXInCm = 0.0d;
                    shapeLine.LineSizeYInCm = -12.0d;
                    shapeLine.SteppingFactorHandKnitting = 0;
                    shapeLine.IsDynamicLineFunction = true;
                    shapeLine.GradingPointKey = Key16.Parse("2362");
                    shapeLine.Key = Key16.Parse("36200");
                    shapeLine.ItemColor = new DataColor("#ff8c632b");
                    tableShapeLines.AddOrSet(shapeLine);
                }
            }

            // Single Shape: BEGIN 
            ISingleShapeData singleShapeData2 = shapeData.CreateNewSingleShape(baseShapeSize);
            // A new single shape for piece 63 on the base size. CreateBaseShapeElement is called
            // before the block below reads BaseShapeElement; shape lines and marks then go into
            // this shape's own tables.
            singleShapeData2.CreateBaseShapeElement();
            // Piece 64's shape below is given the same dimension values.
            singleShapeData2.SetDimension(150, 190);
            singleShapeData2.ShapeInputType = ShapeInputType.Grading;
            // FabricPieceKey 63 ties this shape to the fabric piece, to grading points 13301 to
            // 13308 and to reference point 65472.
            singleShapeData2.FabricPieceKey = Key16.Parse("63");
            {
                IShapeElementData shapeElementData = singleShapeData2.BaseShapeElement;
                shapeElementData.GeometryMirrorType = MirrorKind.None;
                shapeElementData.AddShapeLineKey(Key16.Parse("30100"));
                shapeElementData.AddShapeLineKey(Key16.Parse("30300"));
                shapeElementData.AddShapeLineKey(Key16.Parse("30500"));
                shapeElementData.AddShapeLineKey(Key16.Parse("30700"));
                shapeElementData.AddShapeLineKey(Key16.Parse("30200"));
                shapeElementData.AddShapeLineKey(Key16.Parse("30400"));
                shapeElementData.AddShapeLineKey(Key16.Parse("30600"));
                shapeElementData.AddShapeLineKey(Key16.Parse("30800"));

                ITableRefShapeLine tableShapeLines = singleShapeData2.TableShapeLine;

                ITableItemRefShapeLine shapeLine = tableShapeLines.CreateItem();
                shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                // In this shape, stitches and cm keep a 3 to 1 ratio throughout: 72 stitches = 24
                // cm, 15 = 5 cm and 171 = 57 cm. The stepping values equal the sizes in stitches.
                shapeLine.LineSteppingXInStitches = 72;
                shapeLine.LineSteppingYInStitches = 0;
                shapeLine.LineSizeXInStitches = 72;
                shapeLine.LineSizeYInStitches = 0;
                shapeLine.LineSizeXInCm = 24.0d;
                shapeLine.LineSizeYInCm = 0.0d;
                shapeLine.SteppingFactorHandKnitting = 0;
                shapeLine.IsDynamicLineFunction = true;
                shapeLine.GradingPointKey = Key16.Parse("13301");
                shapeLine.Key = Key16.Parse("30100");
                // The fade-out width, filling id and both stitch-length border widths and keys are
                // assigned explicitly on every line of pieces 63 and 64.
                shapeLine.FadeOut.Width = 0;
                shapeLine.FadeOut.FillingKnittingElementKeyOrId = Phx.Components.Data.PatternData.UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                shapeLine.StitchLengthBorderWidthFront = 0;
                shapeLine.StitchLengthBorderWidthRear = 0;
                shapeLine.StitchLengthBorderKeyFront = Key16.Empty;
                shapeLine.StitchLengthBorderKeyRear = Key16.Empty;
                tableShapeLines.AddOrSet(shapeLine);

                shapeLine = tableShapeLines.CreateItem();
                shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                shapeLine.LineSteppingXInStitches = 0;
                shapeLine.LineSteppingYInStitches = 15;
                shapeLine.LineSizeXInStitches = 0;
                shapeLine.LineSizeYInStitches = 15;
                shapeLine.LineSizeXInCm = 0.0d;
                shapeLine.LineSizeYInCm = 5.0d;
                shapeLine.SteppingFactorHandKnitting = 0;
                shapeLine.IsDynamicLineFunction = true;
                shapeLine.GradingPointKey = Key16.Parse("13303");
                // 30300 and its twin 30400 are the only lines in this shape flagged
                // IsStartForMainLine. Their grading points, 13303 and 13304, are a mirror pair,
                // and 13303 is also the fabric piece's vertical reference.
                shapeLine.IsStartForMainLine = true;
                shapeLine.Key = Key16.Parse("30300");
                shapeLine.FadeOut.Width = 0;
                shapeLine.FadeOut.FillingKnittingElementKeyOrId = Phx.Components.Data.PatternData.UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                shapeLine.StitchLengthBorderWidthFront = 0;
                shapeLine.StitchLengthBorderWidthRear = 0;
                shapeLine.StitchLengthBorderKeyFront = Key16.Empty;
                shapeLine.StitchLengthBorderKeyRear = Key16.Empty;
                tableShapeLines.AddOrSet(shapeLine);

                shapeLine = tableShapeLines.CreateItem();
                shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                shapeLine.LineLocationForMainLine = LineLocation.RightHalf;
                shapeLine.LineSteppingXInStitches = 72;
                shapeLine.LineSteppingYInStitches = 0;
                shapeLine.LineSizeXInStitches = 72;
                shapeLine.LineSizeYInStitches = 0;
                shapeLine.LineSizeXInCm = 24.0d;
                shapeLine.LineSizeYInCm = 0.0d;
                shapeLine.SteppingFactorHandKnitting = 0;
                shapeLine.IsDynamicLineFunction = true;
                // The RightHalf twin of 30100 uses 13302, which mirrors 13301. Only the RightHalf
                // twins and the last four lines set an ItemColor.
                shapeLine.GradingPointKey = Key16.Parse("13302");
                shapeLine.Key = Key16.Parse("30200");
                shapeLine.ItemColor = new DataColor("#ffffffa4");
                shapeLine.FadeOut.Width = 0;
                shapeLine.FadeOut.FillingKnittingElementKeyOrId = Phx.Components.Data.PatternData.UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                shapeLine.StitchLengthBorderWidthFront = 0;
                shapeLine.StitchLengthBorderWidthRear = 0;
                shapeLine.StitchLengthBorderKeyFront = Key16.Empty;
                shapeLine.StitchLengthBorderKeyRear = Key16.Empty;
                tableShapeLines.AddOrSet(shapeLine);

                shapeLine = tableShapeLines.CreateItem();
                shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                shapeLine.LineLocationForMainLine = LineLocation.RightHalf;
                shapeLine.LineSteppingXInStitches = 0;
                shapeLine.LineSteppingYInStitches = 15;
                shapeLine.LineSizeXInStitches = 0;
                shapeLine.LineSizeYInStitches = 15;
                shapeLine.LineSizeXInCm = 0.0d;
                shapeLine.LineSizeYInCm = 5.0d;
                shapeLine.SteppingFactorHandKnitting = 0;
                shapeLine.IsDynamicLineFunction = true;
                shapeLine.GradingPointKey = Key16.Parse("13304");
                shapeLine.IsStartForMainLine = true;
                shapeLine.Key = Key16.Parse("30400");
                shapeLine.ItemColor = new DataColor("#ffffffa4");
                shapeLine.FadeOut.Width = 0;
                shapeLine.FadeOut.FillingKnittingElementKeyOrId = Phx.Components.Data.PatternData.UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                shapeLine.StitchLengthBorderWidthFront = 0;
                shapeLine.StitchLengthBorderWidthRear = 0;
                shapeLine.StitchLengthBorderKeyFront = Key16.Empty;
                shapeLine.StitchLengthBorderKeyRear = Key16.Empty;
                tableShapeLines.AddOrSet(shapeLine);

                shapeLine = tableShapeLines.CreateItem();
                shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                shapeLine.LineSteppingXInStitches = 0;
                // The longest lines here, 171 stitches or 57 cm in Y, run through 13305 and 13306.
                // 13306 is also the start of the 7663 dimensioning span.
                shapeLine.LineSteppingYInStitches = 171;
                shapeLine.LineSizeXInStitches = 0;
                shapeLine.LineSizeYInStitches = 171;
                shapeLine.LineSizeXInCm = 0.0d;
                shapeLine.LineSizeYInCm = 57.0d;
                shapeLine.SteppingFactorHandKnitting = 0;
                shapeLine.IsDynamicLineFunction = true;
                shapeLine.GradingPointKey = Key16.Parse("13305");
                shapeLine.Key = Key16.Parse("30500");
                shapeLine.ItemColor = new DataColor("#ff4040e0");
                shapeLine.FadeOut.Width = 0;
                shapeLine.FadeOut.FillingKnittingElementKeyOrId = Phx.Components.Data.PatternData.UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                shapeLine.StitchLengthBorderWidthFront = 0;
                shapeLine.StitchLengthBorderWidthRear = 0;
                shapeLine.StitchLengthBorderKeyFront = Key16.Empty;
                shapeLine.StitchLengthBorderKeyRear = Key16.Empty;
                tableShapeLines.AddOrSet(shapeLine);

                shapeLine = tableShapeLines.CreateItem();
                shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                shapeLine.LineLocationForMainLine = LineLocation.RightHalf;
                shapeLine.LineSteppingXInStitches = 0;
                shapeLine.LineSteppingYInStitches = 171;
                shapeLine.LineSizeXInStitches = 0;
                shapeLine.LineSizeYInStitches = 171;
                shapeLine.LineSizeXInCm = 0.0d;
                shapeLine.LineSizeYInCm = 57.0d;
                shapeLine.SteppingFactorHandKnitting = 0;
                shapeLine.IsDynamicLineFunction = true;
                shapeLine.GradingPointKey = Key16.Parse("13306");
                shapeLine.Key = Key16.Parse("30600");
                shapeLine.ItemColor = new DataColor("#ff408080");
                shapeLine.FadeOut.Width = 0;
                shapeLine.FadeOut.FillingKnittingElementKeyOrId = Phx.Components.Data.PatternData.UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                shapeLine.StitchLengthBorderWidthFront = 0;
                shapeLine.StitchLengthBorderWidthRear = 0;
                shapeLine.StitchLengthBorderKeyFront = Key16.Empty;
                shapeLine.StitchLengthBorderKeyRear = Key16.Empty;
                tableShapeLines.AddOrSet(shapeLine);

                shapeLine = tableShapeLines.CreateItem();
                shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                // 30700 and 30800 run back -72 stitches in X and set ShapeLineFunctionType to
                // WithoutFunction instead of setting IsDynamicLineFunction.
                shapeLine.LineSteppingXInStitches = -72;
                shapeLine.LineSteppingYInStitches = 0;
                shapeLine.LineSizeXInStitches = -72;
                shapeLine.LineSizeYInStitches = 0;
                shapeLine.LineSizeXInCm = -24.0d;
                shapeLine.LineSizeYInCm = 0.0d;
                shapeLine.SteppingFactorHandKnitting = 0;
                shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                shapeLine.GradingPointKey = Key16.Parse("13307");
                // Links shape mark 10001 to this line by key. The mark is created later in
                // TableShapeMark under the same key, so the two must change together.
                shapeLine.AddShapeMarkKey(Key16.Parse("10001"));
                shapeLine.Key = Key16.Parse("30700");
                shapeLine.ItemColor = new DataColor("#ffc04000");
                shapeLine.FadeOut.Width = 0;
                shapeLine.FadeOut.FillingKnittingElementKeyOrId = Phx.Components.Data.PatternData.UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                shapeLine.StitchLengthBorderWidthFront = 0;
                shapeLine.StitchLengthBorderWidthRear = 0;
                shapeLine.StitchLengthBorderKeyFront = Key16.Empty;
                shapeLine.StitchLengthBorderKeyRear = Key16.Empty;
                tableShapeLines.AddOrSet(shapeLine);

                shapeLine = tableShapeLines.CreateItem();
                shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                shapeLine.LineLocationForMainLine = LineLocation.RightHalf;
                shapeLine.LineSteppingXInStitches = -72;
                shapeLine.LineSteppingYInStitches = 0;
                shapeLine.LineSizeXInStitches = -72;
                shapeLine.LineSizeYInStitches = 0;
                shapeLine.LineSizeXInCm = -24.0d;
                shapeLine.LineSizeYInCm = 0.0d;
                shapeLine.SteppingFactorHandKnitting = 0;
                shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                shapeLine.GradingPointKey = Key16.Parse("13308");
                shapeLine.Key = Key16.Parse("30800");
                shapeLine.ItemColor = new DataColor("#ff8c632b");
                shapeLine.FadeOut.Width = 0;
                shapeLine.FadeOut.FillingKnittingElementKeyOrId = Phx.Components.Data.PatternData.UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                shapeLine.StitchLengthBorderWidthFront = 0;
                shapeLine.StitchLengthBorderWidthRear = 0;
                shapeLine.StitchLengthBorderKeyFront = Key16.Empty;
                shapeLine.StitchLengthBorderKeyRear = Key16.Empty;
                tableShapeLines.AddOrSet(shapeLine);

                ITableRefShapeMark tableShapeMarks = singleShapeData2.TableShapeMark;

                ITableItemRefShapeMark shapeMark = tableShapeMarks.CreateItem();
                shapeMark.GradingPointKey = Key16.Parse("65472");
                shapeMark.MarkContentKind = MarkContentKind.KnittingElement;
                // OriginAllSizes matches the origin kind given to 65472 in the grading point
                // table.
                shapeMark.OriginPointAllSizes = OriginKind.OriginAllSizes;
                shapeMark.Key = Key16.Parse("1");
                tableShapeMarks.AddOrSet(shapeMark);

                shapeMark = tableShapeMarks.CreateItem();
                // A line-dependent mark placed at the end of its line, offset 0.3 in units and 1
                // stitch in X, aligned RightTop. 30700 is the only line in this shape that lists
                // it.
                shapeMark.ShapeMarkKind = ShapeMarkKind.LineDependend;
                shapeMark.PositionAtShapeLine = ShapeMarkLinePos.AtEndPosition;
                shapeMark.KnittingElement = Phx.Components.Data.PatternData.UnionKeKeyOrId.Parse("7818be39-6538-4128-8113-5dd8aca12807");
                shapeMark.OffsetInUnitAtShapeLine = new Position<double>(0.3, 0.0d);
                shapeMark.GradingPointKey = Key16.Parse("0");
                shapeMark.OffsetInStitchesAtShapeLine = new Position<int>(1, 0);
                shapeMark.Key = Key16.Parse("10001");
                shapeMark.Alignment = ShapeSideAnchor.RightTop;
                tableShapeMarks.AddOrSet(shapeMark);
            }


            // Piece 64's shape repeats piece 63's shape step for step. Only the fabric piece key,
            // the grading points (each 1000 higher) and the reference point 65471 for mark 1
            // differ.
            ISingleShapeData singleShapeData3 = shapeData.CreateNewSingleShape(baseShapeSize);
            singleShapeData3.CreateBaseShapeElement();
            singleShapeData3.SetDimension(150, 190);
            singleShapeData3.ShapeInputType = ShapeInputType.Grading;
            singleShapeData3.FabricPieceKey = Key16.Parse("64");
            {
                IShapeElementData shapeElementData = singleShapeData3.BaseShapeElement;
                shapeElementData.GeometryMirrorType = MirrorKind.None;
                // Same eight keys as piece 63. Each shape writes to its own TableShapeLine, so the
                // keys repeat without sharing entries.
                shapeElementData.AddShapeLineKey(Key16.Parse("30100"));
                shapeElementData.AddShapeLineKey(Key16.Parse("30300"));
                shapeElementData.AddShapeLineKey(Key16.Parse("30500"));
                shapeElementData.AddShapeLineKey(Key16.Parse("30700"));
                shapeElementData.AddShapeLineKey(Key16.Parse("30200"));
                shapeElementData.AddShapeLineKey(Key16.Parse("30400"));
                shapeElementData.AddShapeLineKey(Key16.Parse("30600"));
                shapeElementData.AddShapeLineKey(Key16.Parse("30800"));

                ITableRefShapeLine tableShapeLines = singleShapeData3.TableShapeLine;

                ITableItemRefShapeLine shapeLine = tableShapeLines.CreateItem();
                shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                shapeLine.LineSteppingXInStitches = 72;
                shapeLine.LineSteppingYInStitches = 0;
                shapeLine.LineSizeXInStitches = 72;
                shapeLine.LineSizeYInStitches = 0;
                shapeLine.LineSizeXInCm = 24.0d;
                shapeLine.LineSizeYInCm = 0.0d;
                shapeLine.SteppingFactorHandKnitting = 0;
                shapeLine.IsDynamicLineFunction = true;
                // 14301 here, where piece 63 used 13301; each line below follows the same shift.
                shapeLine.GradingPointKey = Key16.Parse("14301");
                shapeLine.Key = Key16.Parse("30100");
                shapeLine.FadeOut.Width = 0;
                shapeLine.FadeOut.FillingKnittingElementKeyOrId = Phx.Components.Data.PatternData.UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                shapeLine.StitchLengthBorderWidthFront = 0;
                shapeLine.StitchLengthBorderWidthRear = 0;
                shapeLine.StitchLengthBorderKeyFront = Key16.Empty;
                shapeLine.StitchLengthBorderKeyRear = Key16.Empty;
                tableShapeLines.AddOrSet(shapeLine);

                shapeLine = tableShapeLines.CreateItem();
                shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                shapeLine.LineSteppingXInStitches = 0;
                shapeLine.LineSteppingYInStitches = 15;
                shapeLine.LineSizeXInStitches = 0;
                shapeLine.LineSizeYInStitches = 15;
                shapeLine.LineSizeXInCm = 0.0d;
                shapeLine.LineSizeYInCm = 5.0d;
                shapeLine.SteppingFactorHandKnitting = 0;
                shapeLine.IsDynamicLineFunction = true;
                shapeLine.GradingPointKey = Key16.Parse("14303");
                // 14303, the grading point of this line, is the vertical reference of fabric piece
                // 64.
                shapeLine.IsStartForMainLine = true;
                shapeLine.Key = Key16.Parse("30300");
                shapeLine.FadeOut.Width = 0;
                shapeLine.FadeOut.FillingKnittingElementKeyOrId = Phx.Components.Data.PatternData.UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                shapeLine.StitchLengthBorderWidthFront = 0;
                shapeLine.StitchLengthBorderWidthRear = 0;
                shapeLine.StitchLengthBorderKeyFront = Key16.Empty;
                shapeLine.StitchLengthBorderKeyRear = Key16.Empty;
                tableShapeLines.AddOrSet(shapeLine);

                shapeLine = tableShapeLines.CreateItem();
                shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                shapeLine.LineLocationForMainLine = LineLocation.RightHalf;
                shapeLine.LineSteppingXInStitches = 72;
                shapeLine.LineSteppingYInStitches = 0;
                shapeLine.LineSizeXInStitches = 72;
                shapeLine.LineSizeYInStitches = 0;
                shapeLine.LineSizeXInCm = 24.0d;
                shapeLine.LineSizeYInCm = 0.0d;
                shapeLine.SteppingFactorHandKnitting = 0;
                shapeLine.IsDynamicLineFunction = true;
                shapeLine.GradingPointKey = Key16.Parse("14302");
                shapeLine.Key = Key16.Parse("30200");
                shapeLine.ItemColor = new DataColor("#ffffffa4");
                shapeLine.FadeOut.Width = 0;
                shapeLine.FadeOut.FillingKnittingElementKeyOrId = Phx.Components.Data.PatternData.UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                shapeLine.StitchLengthBorderWidthFront = 0;
                shapeLine.StitchLengthBorderWidthRear = 0;
                shapeLine.StitchLengthBorderKeyFront = Key16.Empty;
                shapeLine.StitchLengthBorderKeyRear = Key16.Empty;
                tableShapeLines.AddOrSet(shapeLine);

                shapeLine = tableShapeLines.CreateItem();
                shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                shapeLine.LineLocationForMainLine = LineLocation.RightHalf;
                shapeLine.LineSteppingXInStitches = 0;
                shapeLine.LineSteppingYInStitches = 15;
                shapeLine.LineSizeXInStitches = 0;
                shapeLine.LineSizeYInStitches = 15;
                shapeLine.LineSizeXInCm = 0.0d;
                shapeLine.LineSizeYInCm = 5.0d;
                shapeLine.SteppingFactorHandKnitting = 0;
                shapeLine.IsDynamicLineFunction = true;
                shapeLine.GradingPointKey = Key16.Parse("14304");
                shapeLine.IsStartForMainLine = true;
                shapeLine.Key = Key16.Parse("30400");
                shapeLine.ItemColor = new DataColor("#ffffffa4");
                shapeLine.FadeOut.Width = 0;
                shapeLine.FadeOut.FillingKnittingElementKeyOrId = Phx.Components.Data.PatternData.UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                shapeLine.StitchLengthBorderWidthFront = 0;
                shapeLine.StitchLengthBorderWidthRear = 0;
                shapeLine.StitchLengthBorderKeyFront = Key16.Empty;
                shapeLine.StitchLengthBorderKeyRear = Key16.Empty;
                tableShapeLines.AddOrSet(shapeLine);

                shapeLine = tableShapeLines.CreateItem();
                shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                shapeLine.LineSteppingXInStitches = 0;
                shapeLine.LineSteppingYInStitches = 171;
                shapeLine.LineSizeXInStitches = 0;
                shapeLine.LineSizeYInStitches = 171;
                shapeLine.LineSizeXInCm = 0.0d;
                shapeLine.LineSizeYInCm = 57.0d;
                shapeLine.SteppingFactorHandKnitting = 0;
                shapeLine.IsDynamicLineFunction = true;
                shapeLine.GradingPointKey = Key16.Parse("14305");
                shapeLine.Key = Key16.Parse("30500");
                shapeLine.ItemColor = new DataColor("#ff4040e0");
                shapeLine.FadeOut.Width = 0;
                shapeLine.FadeOut.FillingKnittingElementKeyOrId = Phx.Components.Data.PatternData.UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                shapeLine.StitchLengthBorderWidthFront = 0;
                shapeLine.StitchLengthBorderWidthRear = 0;
                shapeLine.StitchLengthBorderKeyFront = Key16.Empty;
                shapeLine.StitchLengthBorderKeyRear = Key16.Empty;
                tableShapeLines.AddOrSet(shapeLine);

                shapeLine = tableShapeLines.CreateItem();
                shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                shapeLine.LineLocationForMainLine = LineLocation.RightHalf;
                shapeLine.LineSteppingXInStitches = 0;
                shapeLine.LineSteppingYInStitches = 171;
                shapeLine.LineSizeXInStitches = 0;
                shapeLine.LineSizeYInStitches = 171;
                shapeLine.LineSizeXInCm = 0.0d;
                shapeLine.LineSizeYInCm = 57.0d;
                shapeLine.SteppingFactorHandKnitting = 0;
                shapeLine.IsDynamicLineFunction = true;
                shapeLine.GradingPointKey = Key16.Parse("14306");
                shapeLine.Key = Key16.Parse("30600");
                shapeLine.ItemColor = new DataColor("#ff408080");
                shapeLine.FadeOut.Width = 0;
                shapeLine.FadeOut.FillingKnittingElementKeyOrId = Phx.Components.Data.PatternData.UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                shapeLine.StitchLengthBorderWidthFront = 0;
                shapeLine.StitchLengthBorderWidthRear = 0;
                shapeLine.StitchLengthBorderKeyFront = Key16.Empty;
                shapeLine.StitchLengthBorderKeyRear = Key16.Empty;
                tableShapeLines.AddOrSet(shapeLine);

                shapeLine = tableShapeLines.CreateItem();
                shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                shapeLine.LineSteppingXInStitches = -72;
                shapeLine.LineSteppingYInStitches = 0;
                shapeLine.LineSizeXInStitches = -72;
                shapeLine.LineSizeYInStitches = 0;
                shapeLine.LineSizeXInCm = -24.0d;
                shapeLine.LineSizeYInCm = 0.0d;
                shapeLine.SteppingFactorHandKnitting = 0;
                shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                shapeLine.GradingPointKey = Key16.Parse("14307");
                // Links mark 10001 again, this time within piece 64's shape mark table.
                shapeLine.AddShapeMarkKey(Key16.Parse("10001"));
                shapeLine.Key = Key16.Parse("30700");
                shapeLine.ItemColor = new DataColor("#ffc04000");
                shapeLine.FadeOut.Width = 0;
                shapeLine.FadeOut.FillingKnittingElementKeyOrId = Phx.Components.Data.PatternData.UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                shapeLine.StitchLengthBorderWidthFront = 0;
                shapeLine.StitchLengthBorderWidthRear = 0;
                shapeLine.StitchLengthBorderKeyFront = Key16.Empty;
                shapeLine.StitchLengthBorderKeyRear = Key16.Empty;
                tableShapeLines.AddOrSet(shapeLine);

                shapeLine = tableShapeLines.CreateItem();
                shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                shapeLine.LineLocationForMainLine = LineLocation.RightHalf;
                shapeLine.LineSteppingXInStitches = -72;
                shapeLine.LineSteppingYInStitches = 0;
                shapeLine.LineSizeXInStitches = -72;
                shapeLine.LineSizeYInStitches = 0;
                shapeLine.LineSizeXInCm = -24.0d;
                shapeLine.LineSizeYInCm = 0.0d;
                shapeLine.SteppingFactorHandKnitting = 0;
                shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                shapeLine.GradingPointKey = Key16.Parse("14308");
                shapeLine.Key = Key16.Parse("30800");
                shapeLine.ItemColor = new DataColor("#ff8c632b");
                shapeLine.FadeOut.Width = 0;
                shapeLine.FadeOut.FillingKnittingElementKeyOrId = Phx.Components.Data.PatternData.UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                shapeLine.StitchLengthBorderWidthFront = 0;
                shapeLine.StitchLengthBorderWidthRear = 0;
                shapeLine.StitchLengthBorderKeyFront = Key16.Empty;
                shapeLine.StitchLengthBorderKeyRear = Key16.Empty;
                tableShapeLines.AddOrSet(shapeLine);

                ITableRefShapeMark tableShapeMarks = singleShapeData3.TableShapeMark;

                ITableItemRefShapeMark shapeMark = tableShapeMarks.CreateItem();
                // Mark 1 of piece 64 anchors to 65471, the reference point positioned on 14301.
                shapeMark.GradingPointKey = Key16.Parse("65471");
                shapeMark.MarkContentKind = MarkContentKind.KnittingElement;
                shapeMark.OriginPointAllSizes = OriginKind.OriginAllSizes;
                shapeMark.Key = Key16.Parse("1");
                tableShapeMarks.AddOrSet(shapeMark);

                shapeMark = tableShapeMarks.CreateItem();
                shapeMark.ShapeMarkKind = ShapeMarkKind.LineDependend;
                shapeMark.PositionAtShapeLine = ShapeMarkLinePos.AtEndPosition;
                shapeMark.KnittingElement = Phx.Components.Data.PatternData.UnionKeKeyOrId.Parse("7818be39-6538-4128-8113-5dd8aca12807");
                shapeMark.OffsetInUnitAtShapeLine = new Position<double>(0.3, 0.0d);
                shapeMark.GradingPointKey = Key16.Parse("0");
                shapeMark.OffsetInStitchesAtShapeLine = new Position<int>(1, 0);
                shapeMark.Key = Key16.Parse("10001");
                shapeMark.Alignment = ShapeSideAnchor.RightTop;
                tableShapeMarks.AddOrSet(shapeMark);
            }
        }
    }
}
