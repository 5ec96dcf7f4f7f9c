/*
 * Fills a shape collection with one fixed template, first in the grading tables and then in the
 * shapes of the base size. The grading tables get one measurement, one formula that doubles
 * another measurement, six dimensionings, fifteen grading points and one fabric piece. Every item
 * is made with its table's CreateItem, given its fields and committed with AddOrSet only after all
 * fields are set. The method then appends two keys to the "MeasurementSequence" metadata list. It
 * adds four shape lines each to the existing single shapes of fabric pieces 51 and 52, and builds
 * a new single shape for piece 68 with six shape lines and two shape marks. All of these parts
 * refer to each other only through Key16 values, plus one shape-size GUID and one
 * shape-type-control GUID that repeat throughout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Data.Templates
{
    /// <summary>
    /// Has no fields, so an instance keeps nothing between calls and its whole effect is what
    /// SetTemplateData writes into the collection it is given.
    /// </summary>
    [System.Runtime.InteropServices.Guid("021fa0a2-34b0-4735-a01f-0255ead87d86")]
    public sealed class GksTemplateSetter22 : IGksTemplateSetter
    {
        /// <summary>
        /// Writes into shapeData.Grading, shapeData.MetaData and the shape sizes of shapeData, and
        /// returns nothing. shapeData is used without a null check. Running it twice on one
        /// collection re-adds every table item through AddOrSet, and appends the metadata keys a
        /// second time.
        /// </summary>
        public void SetTemplateData(IShapeCollection shapeData)
        {
            // This GUID literal recurs in every size-specific record below and in the shape-size
            // lookup and creation near the end. Changing the base size means changing every copy,
            // or the records will point at a size that is not the selected one.
            shapeData.Grading.SelectedShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

            #region Determine Grading Information (Measurements, Dimensioning, etc.)
            {
                // Each braced block is its own scope, which is why the same local names (table,
                // item, sizeSpecific) are declared again in every block. A new entry can be added
                // by copying a block and changing only its keys and values.
                var tableForMeasurements = shapeData.Grading.TableMeasurement;
                var measurement = tableForMeasurements.CreateItem();
                // Only this measurement sets IsPrintOut. The formula, the dimensionings and the
                // other items leave it as CreateItem returns it.
                measurement.IsPrintOut = true;
                // Every grading-table item in this method (measurement, formula, dimensionings,
                // grading points, fabric piece) gets this same control GUID. The shape lines and
                // shape marks further down do not set it.
                measurement.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                // Key 8800 is used twice more below: as the MeasurementKey of dimensioning 8868,
                // and as the second key appended to the MeasurementSequence metadata.
                measurement.Key = Key16.Parse("8800");
                // The description holds a gid-prefixed string, not readable text. It is stored as
                // given.
                measurement.Description = @"gid:{28da503a-35cc-40ec-9fbf-0878a53e9645}";

            // Main Measurements
            var sizeSpecific = measurement.CreateSizeSpecificMeasurementOrFormulaData();
            // Binds this length to the base size whose id was selected above, so the value applies
            // to that size only.
            sizeSpecific.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            // 2 cm for the base size. Dimensioning 8868 connects this measurement to the piece 68
            // grading points 18301 to 18303 and 18301 to 18305.
            sizeSpecific.LengthInCm = 2;
            // The size-specific record goes into the measurement first, and the measurement into
            // the table after that. This way the table receives the item with its size data
            // already attached.
            measurement.AddSizeSpecificMeasurementOrFormulaData(sizeSpecific);
            // ------
            tableForMeasurements.AddOrSet(measurement);
            }

            {
                // The formula is built the same way as the measurement, through a size-specific
                // record, but it also carries an expression and the list of the keys that the
                // expression reads.
                var tableForFormulas = shapeData.Grading.TableFormula;
                var formula = tableForFormulas.CreateItem();
                // Doubles the entry with key 5600. For example, a value of 10 for key 5600 gives
                // 20. Horizontal dimensioning 16568 uses this result through its FormulaKey.
                formula.FormulaExpression = "[M5600]*2";
                // This one-element array names key 5600, the same key written as [M5600] in the
                // expression. If the expression changes to read other keys, this list has to
                // change with it.
                formula.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[1] { new UsedMeasurementOrFormulaReference(true, new Key16(5600)) };
                formula.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                // Key 16500 is read back later by dimensioning 16568 as its FormulaKey, and it is
                // appended to MeasurementSequence ahead of 8800.
                formula.Key = Key16.Parse("16500");
                formula.Description = @"gid:{23b25722-92bb-448f-9078-2a7b43669c98}";

            // Main Measurements
            var sizeSpecific = formula.CreateSizeSpecificMeasurementOrFormulaData();
            sizeSpecific.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            // The formula's size-specific length for the base size is -1, where the measurement
            // above used 2.
            sizeSpecific.LengthInCm = -1;
            formula.AddSizeSpecificMeasurementOrFormulaData(sizeSpecific);
            // ------
            tableForFormulas.AddOrSet(formula);
            }

            {
            // First of six dimensionings. Each one ties a measurement or formula key to one fabric
            // piece and lists pairs of grading points, each pair with a factor and an offset.
            var tableForDimensions = shapeData.Grading.TableDimensioning;
            var dimensioning = tableForDimensions.CreateItem();
            // Ties this dimensioning to fabric piece 52, whose grading points are numbered 23xx in
            // this method.
            dimensioning.FabricPieceKey = Key16.Parse("52");
            dimensioning.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            // Each dimensioning key here is its measurement or formula key plus its fabric piece
            // key: 6200 + 52 = 6252. The same holds for 5651, 6251, 5652, 16568 (16500 + 68) and
            // 8868.
            dimensioning.Key = Key16.Parse("6252");
            // Binds the dimensioning to measurement 6200. Dimensioning 16568 below uses FormulaKey
            // instead of MeasurementKey.
            dimensioning.MeasurementKey = Key16.Parse("6200");
            // Declared without a value and then reassigned. Each Create call below returns a fresh
            // record, which is added before the variable is reused.
            ISizeSpecificDimensioningData sizeSpecific;
            IConcreteDimensioningData concrete;
            // Main Measurements
            sizeSpecific = dimensioning.CreateSizeSpecificDimensioningData();
            sizeSpecific.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            // The size-specific record for the base size sets only the size id here. Corrections
            // appear only on the two horizontal dimensionings bound to 5600.
            dimensioning.AddSizeSpecificDimensioningData(sizeSpecific);
            // Two point pairs share start point 2354, factor 1 and offset 16. They differ only in
            // the end point, 2364 and then 2362.
            concrete = dimensioning.CreateConcreteDimensioningData();
            concrete.StartGradingPointKey = Key16.Parse("2354");
            concrete.EndGradingPointKey = Key16.Parse("2364");
            concrete.Factor = 1;
            concrete.Offset = 16;
            dimensioning.AddConcreteDimensioningData(concrete);
            // The variable is reassigned to a second new record. The first record has already been
            // handed to AddConcreteDimensioningData, so the value changes below apply only to the
            // second record.
            concrete = dimensioning.CreateConcreteDimensioningData();
            concrete.StartGradingPointKey = Key16.Parse("2354");
            concrete.EndGradingPointKey = Key16.Parse("2362");
            concrete.Factor = 1;
            concrete.Offset = 16;
            dimensioning.AddConcreteDimensioningData(concrete);
            // ------
            tableForDimensions.AddOrSet(dimensioning);
            }

            {
            var tableForDimensions = shapeData.Grading.TableDimensioning;
            var dimensioning = tableForDimensions.CreateItem();
            // Marks this dimensioning as horizontal. Of the six dimensionings, three set this
            // (5651, 5652 and 16568), and the other three leave it unset.
            dimensioning.IsHorizontal = true;
            dimensioning.FabricPieceKey = Key16.Parse("51");
            dimensioning.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            dimensioning.Key = Key16.Parse("5651");
            dimensioning.MeasurementKey = Key16.Parse("5600");
            ISizeSpecificDimensioningData sizeSpecific;
            IConcreteDimensioningData concrete;
            // Main Measurements
            sizeSpecific = dimensioning.CreateSizeSpecificDimensioningData();
            sizeSpecific.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            // A -1 cm and -5 stitch correction for the base size. Only 5651 and 5652, the two
            // dimensionings bound to measurement 5600, set corrections.
            sizeSpecific.CorrectionInCm = -1;
            sizeSpecific.CorrectionInStitches = -5;
            dimensioning.AddSizeSpecificDimensioningData(sizeSpecific);
            concrete = dimensioning.CreateConcreteDimensioningData();
            // The two pairs run from 1352 to 1351 with offset 7, and from 1364 to 1363 with offset
            // 8. Points 1363 and 1364 are mirror partners in the grading point table below.
            concrete.StartGradingPointKey = Key16.Parse("1352");
            concrete.EndGradingPointKey = Key16.Parse("1351");
            concrete.Factor = 1;
            concrete.Offset = 7;
            dimensioning.AddConcreteDimensioningData(concrete);
            concrete = dimensioning.CreateConcreteDimensioningData();
            concrete.StartGradingPointKey = Key16.Parse("1364");
            concrete.EndGradingPointKey = Key16.Parse("1363");
            concrete.Factor = 1;
            concrete.Offset = 8;
            dimensioning.AddConcreteDimensioningData(concrete);
            // ------
            tableForDimensions.AddOrSet(dimensioning);
            }

            {
            // Piece 51 counterpart of 6252. It is bound to the same measurement 6200, and its
            // pairs start at 1351 and end at 1363 and 1365, each with offset -8.
            var tableForDimensions = shapeData.Grading.TableDimensioning;
            var dimensioning = tableForDimensions.CreateItem();
            dimensioning.FabricPieceKey = Key16.Parse("51");
            dimensioning.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            dimensioning.Key = Key16.Parse("6251");
            dimensioning.MeasurementKey = Key16.Parse("6200");
            ISizeSpecificDimensioningData sizeSpecific;
            IConcreteDimensioningData concrete;
            // Main Measurements
            sizeSpecific = dimensioning.CreateSizeSpecificDimensioningData();
            sizeSpecific.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            dimensioning.AddSizeSpecificDimensioningData(sizeSpecific);
            concrete = dimensioning.CreateConcreteDimensioningData();
            concrete.StartGradingPointKey = Key16.Parse("1351");
            concrete.EndGradingPointKey = Key16.Parse("1363");
            concrete.Factor = 1;
            concrete.Offset = -8;
            dimensioning.AddConcreteDimensioningData(concrete);
            concrete = dimensioning.CreateConcreteDimensioningData();
            concrete.StartGradingPointKey = Key16.Parse("1351");
            concrete.EndGradingPointKey = Key16.Parse("1365");
            concrete.Factor = 1;
            concrete.Offset = -8;
            dimensioning.AddConcreteDimensioningData(concrete);
            // ------
            tableForDimensions.AddOrSet(dimensioning);
            }

            {
            // Piece 52 counterpart of 5651. It has the same -1 cm and -5 stitch corrections, and
            // pairs 2353 to 2354 and 2363 to 2364, both with offset 8.
            var tableForDimensions = shapeData.Grading.TableDimensioning;
            var dimensioning = tableForDimensions.CreateItem();
            dimensioning.IsHorizontal = true;
            dimensioning.FabricPieceKey = Key16.Parse("52");
            dimensioning.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            dimensioning.Key = Key16.Parse("5652");
            dimensioning.MeasurementKey = Key16.Parse("5600");
            ISizeSpecificDimensioningData sizeSpecific;
            IConcreteDimensioningData concrete;
            // Main Measurements
            sizeSpecific = dimensioning.CreateSizeSpecificDimensioningData();
            sizeSpecific.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeSpecific.CorrectionInCm = -1;
            sizeSpecific.CorrectionInStitches = -5;
            dimensioning.AddSizeSpecificDimensioningData(sizeSpecific);
            concrete = dimensioning.CreateConcreteDimensioningData();
            concrete.StartGradingPointKey = Key16.Parse("2353");
            concrete.EndGradingPointKey = Key16.Parse("2354");
            concrete.Factor = 1;
            concrete.Offset = 8;
            dimensioning.AddConcreteDimensioningData(concrete);
            concrete = dimensioning.CreateConcreteDimensioningData();
            concrete.StartGradingPointKey = Key16.Parse("2363");
            concrete.EndGradingPointKey = Key16.Parse("2364");
            concrete.Factor = 1;
            concrete.Offset = 8;
            dimensioning.AddConcreteDimensioningData(concrete);
            // ------
            tableForDimensions.AddOrSet(dimensioning);
            }

            {
            // The only dimensioning bound to a formula. It takes its value from 16500, which is
            // twice measurement 5600.
            var tableForDimensions = shapeData.Grading.TableDimensioning;
            var dimensioning = tableForDimensions.CreateItem();
            dimensioning.IsHorizontal = true;
            dimensioning.FabricPieceKey = Key16.Parse("68");
            dimensioning.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            dimensioning.Key = Key16.Parse("16568");
            // FormulaKey is set here in place of MeasurementKey.
            dimensioning.FormulaKey = Key16.Parse("16500");
            ISizeSpecificDimensioningData sizeSpecific;
            IConcreteDimensioningData concrete;
            // Main Measurements
            sizeSpecific = dimensioning.CreateSizeSpecificDimensioningData();
            sizeSpecific.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            dimensioning.AddSizeSpecificDimensioningData(sizeSpecific);
            concrete = dimensioning.CreateConcreteDimensioningData();
            // The pairs 18301 to 18302 (offset -4) and 18303 to 18304 (offset 4) each join two
            // points that mirror each other on the vertical axis in the table below.
            concrete.StartGradingPointKey = Key16.Parse("18301");
            concrete.EndGradingPointKey = Key16.Parse("18302");
            concrete.Factor = 1;
            concrete.Offset = -4;
            dimensioning.AddConcreteDimensioningData(concrete);
            concrete = dimensioning.CreateConcreteDimensioningData();
            concrete.StartGradingPointKey = Key16.Parse("18303");
            concrete.EndGradingPointKey = Key16.Parse("18304");
            concrete.Factor = 1;
            concrete.Offset = 4;
            dimensioning.AddConcreteDimensioningData(concrete);
            // ------      
            tableForDimensions.AddOrSet(dimensioning);
            }
                
            {
                // Binds measurement 8800 to piece 68. Both of its pairs start at 18301 and end at
                // 18303 and 18305, with offset -4.
                var tableForDimensions = shapeData.Grading.TableDimensioning;
                var dimensioning = tableForDimensions.CreateItem();
                dimensioning.FabricPieceKey = Key16.Parse("68");
                dimensioning.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                dimensioning.Key = Key16.Parse("8868");
                dimensioning.MeasurementKey = Key16.Parse("8800");
                ISizeSpecificDimensioningData sizeSpecific;
                IConcreteDimensioningData concrete;
                // Main Measurements
                sizeSpecific = dimensioning.CreateSizeSpecificDimensioningData();
                sizeSpecific.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                dimensioning.AddSizeSpecificDimensioningData(sizeSpecific);
                concrete = dimensioning.CreateConcreteDimensioningData();
                concrete.StartGradingPointKey = Key16.Parse("18301");
                concrete.EndGradingPointKey = Key16.Parse("18303");
                concrete.Factor = 1;
                concrete.Offset = -4;
                dimensioning.AddConcreteDimensioningData(concrete);
                concrete = dimensioning.CreateConcreteDimensioningData();
                concrete.StartGradingPointKey = Key16.Parse("18301");
                concrete.EndGradingPointKey = Key16.Parse("18305");
                concrete.Factor = 1;
                concrete.Offset = -4;
                dimensioning.AddConcreteDimensioningData(concrete);
                // ------      
                tableForDimensions.AddOrSet(dimensioning);
            }

            {
                // Grading points come in mirror pairs on each piece. Each point names its partner
                // through a Mirror dependency on the vertical axis: 1363 with 1364, and 1365 with
                // 1366.
                var tableForGradingPoints = shapeData.Grading.TableGradingPoint;
                var gradingPoint = tableForGradingPoints.CreateItem();

                gradingPoint.FabricPieceKey = Key16.Parse("51");

                // The dependency is created from the grading point, set up, and then attached with
                // AddDependency. Creating it alone does not attach it.
                var dependency = gradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
                dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                // 1363 names 1364 here, and block 1364 below names 1363, so each point of a pair
                // refers to the other.
                dependency.KindMirrorGradingPointMirrored = Key16.Parse("1364");
                gradingPoint.AddDependency(dependency);

                gradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                gradingPoint.Key = Key16.Parse("1363");

                tableForGradingPoints.AddOrSet(gradingPoint);
            }           

            {
                var tableForGradingPoints = shapeData.Grading.TableGradingPoint;
                var gradingPoint = tableForGradingPoints.CreateItem();

                gradingPoint.FabricPieceKey = Key16.Parse("51");

                var dependency = gradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
                dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                dependency.KindMirrorGradingPointMirrored = Key16.Parse("1366");
                gradingPoint.AddDependency(dependency);

                gradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                gradingPoint.Key = Key16.Parse("1365");

                tableForGradingPoints.AddOrSet(gradingPoint);
            }

            {
                var tableForGradingPoints = shapeData.Grading.TableGradingPoint;
                var gradingPoint = tableForGradingPoints.CreateItem();

                gradingPoint.FabricPieceKey = Key16.Parse("51");

                var dependency = gradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
                dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                dependency.KindMirrorGradingPointMirrored = Key16.Parse("1363");
                gradingPoint.AddDependency(dependency);

                gradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                gradingPoint.Key = Key16.Parse("1364");

                tableForGradingPoints.AddOrSet(gradingPoint);
            }

            {
                var tableForGradingPoints = shapeData.Grading.TableGradingPoint;
                var gradingPoint = tableForGradingPoints.CreateItem();

                gradingPoint.FabricPieceKey = Key16.Parse("51");

                var dependency = gradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
                dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                dependency.KindMirrorGradingPointMirrored = Key16.Parse("1365");
                gradingPoint.AddDependency(dependency);

                gradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                gradingPoint.Key = Key16.Parse("1366");

                tableForGradingPoints.AddOrSet(gradingPoint);
            }

            {
                // Piece 52 points follow the same scheme with 23xx keys: 2363 with 2364, and 2361
                // with 2362.
                var tableForGradingPoints = shapeData.Grading.TableGradingPoint;
                var gradingPoint = tableForGradingPoints.CreateItem();

                gradingPoint.FabricPieceKey = Key16.Parse("52");

                var dependency = gradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
                dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                dependency.KindMirrorGradingPointMirrored = Key16.Parse("2364");
                gradingPoint.AddDependency(dependency);

                gradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                gradingPoint.Key = Key16.Parse("2363");

                tableForGradingPoints.AddOrSet(gradingPoint);
            }

            {
                var tableForGradingPoints = shapeData.Grading.TableGradingPoint;
                var gradingPoint = tableForGradingPoints.CreateItem();

                gradingPoint.FabricPieceKey = Key16.Parse("52");

                var dependency = gradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
                dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                dependency.KindMirrorGradingPointMirrored = Key16.Parse("2362");
                gradingPoint.AddDependency(dependency);

                gradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                gradingPoint.Key = Key16.Parse("2361");

                tableForGradingPoints.AddOrSet(gradingPoint);
            }

            {
                var tableForGradingPoints = shapeData.Grading.TableGradingPoint;
                var gradingPoint = tableForGradingPoints.CreateItem();

                gradingPoint.FabricPieceKey = Key16.Parse("52");

                var dependency = gradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
                dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                dependency.KindMirrorGradingPointMirrored = Key16.Parse("2363");
                gradingPoint.AddDependency(dependency);

                gradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                gradingPoint.Key = Key16.Parse("2364");

                tableForGradingPoints.AddOrSet(gradingPoint);
            }

            {
                var tableForGradingPoints = shapeData.Grading.TableGradingPoint;
                var gradingPoint = tableForGradingPoints.CreateItem();

                gradingPoint.FabricPieceKey = Key16.Parse("52");

                var dependency = gradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
                dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                dependency.KindMirrorGradingPointMirrored = Key16.Parse("2361");
                gradingPoint.AddDependency(dependency);

                gradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                gradingPoint.Key = Key16.Parse("2362");

                tableForGradingPoints.AddOrSet(gradingPoint);
            }

            {
                // The one point without a mirror partner. It serves as the position anchor for
                // shape mark 1 of the new single shape 68.
                var tableForGradingPoints = shapeData.Grading.TableGradingPoint;
                var gradingPoint = tableForGradingPoints.CreateItem();

                gradingPoint.FabricPieceKey = Key16.Parse("68");
                gradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                // Marks this point as an origin of kind OriginX. Shape mark 1 uses the same kind
                // in OriginPointAllSizes.
                gradingPoint.OriginKind = OriginKind.OriginX;

                IGradingPointDependencyRef dependency;
                // Position dependency on 18301. Block 18301 below in turn holds a Position
                // dependency on 65467, so the two points refer to each other.
                dependency = gradingPoint.CreateDependency(GradingPointDependendyKind.Position);
                dependency.KindPositionGradingPoint = Key16.Parse("18301");
                gradingPoint.AddDependency(dependency);

                // 65467 is used again as the GradingPointKey of shape mark 1 and as the position
                // target of point 18301.
                gradingPoint.Key = Key16.Parse("65467");

                tableForGradingPoints.AddOrSet(gradingPoint);
            }

            {
                // 18301 is the only point with two dependencies: a mirror of 18302 and a position
                // on 65467. It is also the fabric piece's vertical reference point.
                var tableForGradingPoints = shapeData.Grading.TableGradingPoint;
                var gradingPoint = tableForGradingPoints.CreateItem();

                gradingPoint.FabricPieceKey = Key16.Parse("68");

                var dependency = gradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
                dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                dependency.KindMirrorGradingPointMirrored = Key16.Parse("18302");
                gradingPoint.AddDependency(dependency);

                gradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");

                // The same dependency variable receives a new Position dependency. The mirror
                // dependency was already added above, so both stay attached.
                dependency = gradingPoint.CreateDependency(GradingPointDependendyKind.Position);
                dependency.KindPositionGradingPoint = Key16.Parse("65467");
                gradingPoint.AddDependency(dependency);

                gradingPoint.Key = Key16.Parse("18301");

                tableForGradingPoints.AddOrSet(gradingPoint);
            }

            {
                var tableForGradingPoints = shapeData.Grading.TableGradingPoint;
                var gradingPoint = tableForGradingPoints.CreateItem();

                gradingPoint.FabricPieceKey = Key16.Parse("68");

                var dependency = gradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
                dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                dependency.KindMirrorGradingPointMirrored = Key16.Parse("18304");
                gradingPoint.AddDependency(dependency);

                gradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                gradingPoint.Key = Key16.Parse("18303");

                tableForGradingPoints.AddOrSet(gradingPoint);
            }

            {
                var tableForGradingPoints = shapeData.Grading.TableGradingPoint;
                var gradingPoint = tableForGradingPoints.CreateItem();

                gradingPoint.FabricPieceKey = Key16.Parse("68");

                var dependency = gradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
                dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                dependency.KindMirrorGradingPointMirrored = Key16.Parse("18301");
                gradingPoint.AddDependency(dependency);

                gradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                gradingPoint.Key = Key16.Parse("18302");

                tableForGradingPoints.AddOrSet(gradingPoint);
            }

            {
                var tableForGradingPoints = shapeData.Grading.TableGradingPoint;
                var gradingPoint = tableForGradingPoints.CreateItem();

                gradingPoint.FabricPieceKey = Key16.Parse("68");

                var dependency = gradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
                dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                dependency.KindMirrorGradingPointMirrored = Key16.Parse("18303");
                gradingPoint.AddDependency(dependency);

                gradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                gradingPoint.Key = Key16.Parse("18304");

                tableForGradingPoints.AddOrSet(gradingPoint);
            }

            {
                var tableForGradingPoints = shapeData.Grading.TableGradingPoint;
                var gradingPoint = tableForGradingPoints.CreateItem();

                gradingPoint.FabricPieceKey = Key16.Parse("68");

                var dependency = gradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
                dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                dependency.KindMirrorGradingPointMirrored = Key16.Parse("18306");
                gradingPoint.AddDependency(dependency);

                gradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                gradingPoint.Key = Key16.Parse("18305");

                tableForGradingPoints.AddOrSet(gradingPoint);
            }

            {
                var tableForGradingPoints = shapeData.Grading.TableGradingPoint;
                var gradingPoint = tableForGradingPoints.CreateItem();

                gradingPoint.FabricPieceKey = Key16.Parse("68");

                var dependency = gradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
                dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                dependency.KindMirrorGradingPointMirrored = Key16.Parse("18305");
                gradingPoint.AddDependency(dependency);

                gradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                gradingPoint.Key = Key16.Parse("18306");

                tableForGradingPoints.AddOrSet(gradingPoint);
            }

            {
                // The fabric piece record for key 68. The grading points, the dimensionings and
                // the new single shape all point at it through FabricPieceKey 68.
                var tableForFabricPieces = shapeData.Grading.TableFabricPiece;
                var fabricPiece = tableForFabricPieces.CreateItem();

                // Of the four fabric pieces keyed in this method (51, 52 and 68), this is the only
                // fabric piece record created here.
                fabricPiece.ShapeKind = SingleShapeKind.HorizontalGore;
                fabricPiece.PositionAtBody = SingleShapePositionAtBody.Right;
                fabricPiece.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                // 18301 is the grading point that holds both a mirror and a position dependency
                // above.
                fabricPiece.VerticalReferenceGradingPointKey = Key16.Parse("18301");
                // Refers to the key 4200 without defining it in this method.
                fabricPiece.LinkingRowStitchLengthKey = Key16.Parse("4200");
                // Places the linking row ahead of the first shaping row.
                fabricPiece.LinkingRowPosition = LinkingRowPositionKind.BeforeFirstShapingRow;

                // The two protection row references are set from GUID strings parsed into
                // UnionKeKeyOrId, one for the case with comb and one for the case without.
                fabricPiece.ProtectionRowsRef.WithCombKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("8d6a2bf2-dece-45a3-8493-64196981b103");
                fabricPiece.ProtectionRowsRef.WithoutCombKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("9d8c9677-002d-48fc-a113-29798caf5d16");
                
                // Fill element, parsed in the same way from a GUID string.
                fabricPiece.FillKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("a1159eba-629b-4cc7-93e3-203586fd1bf1");

                // The key is assigned last, just before AddOrSet, and it must equal the
                // FabricPieceKey 68 used everywhere else.
                fabricPiece.Key = Key16.Parse("68");

                // Like the descriptions above, the name is a gid-prefixed string.
                fabricPiece.Name = @"gid:{2e32d120-ac3e-4872-b9bf-14afa78f182e}";

                tableForFabricPieces.AddOrSet(fabricPiece);
            }

            // Reads and writes the metadata under the same literal name. A typo in either string
            // would split the sequence into two entries.
            CustomMetaDataItem currentMetaData = shapeData.MetaData.GetCustomMetaData("MeasurementSequence");
            // With no stored entry yet, the method starts from an empty list, so the sequence ends
            // up as exactly [16500, 8800].
            if (currentMetaData == null)
                currentMetaData = new CustomMetaDataItem() { Value = new List<Key16>() };
            // The stored Value is expected to be a List<Key16>. With any other type, "as" yields
            // null, and the AddRange below throws.
            var sequence = currentMetaData.Value as List<Key16>;

            // Appends in order: formula 16500, then measurement 8800. An existing list [A] becomes
            // [A, 16500, 8800], and a second run adds both keys again.
            sequence.AddRange(new Key16[] { new Key16(16500), new Key16(8800) });
            // Writes the list back in a new CustomMetaDataItem rather than reusing
            // currentMetaData.
            shapeData.MetaData.SetCustomMetaData("MeasurementSequence", new CustomMetaDataItem() { Value = sequence });
            #endregion

            #region Determine Shape Information (Shape Sizes, Shape Lines, Shapes, etc.) 

            // Shared by all shape-line and shape-mark blocks below. Each block reassigns them with
            // a fresh CreateItem result.
            ITableItemRefShapeLine shapeLine;
            ITableItemRefShapeMark shapeMark;

            // Looks for the base size by the same GUID as SelectedShapeSizeId. The first size with
            // that id is used.
            IShapeSizeData shape_8 = shapeData.ShapeSizes.FirstOrDefault(size => size.Id == Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"));

            // Only when no size with that id exists is a new one created and given the id.
            if (shape_8 == null)
            {
                shape_8 = shapeData.CreateShapeSize("M"); // Base-Size
                // IsBase is set only on a newly created size. A size found by id keeps its
                // existing IsBase value.
                shape_8.IsBase = true;
                shape_8.Id = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            }
            #region Previous Created Shape
            // The result is used without a null check. The size must therefore already hold a
            // single shape whose fabric piece key is 51, or the next line throws.
            var currentSiSh_51 = shape_8.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 51);
                {
                    var element = currentSiSh_51.BaseShapeElement;
                    // Finds the first existing line key that is a multiple of 200. For example,
                    // 36200 % 200 == 0, but 36300 % 200 == 100. The two inserted keys are placed
                    // relative to that key.
                    var shapeLineKey = element.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0);
                    // Keys ending in odd hundreds (36300, 36500) go in through InsertShapeLineKey,
                    // and those ending in even hundreds (36400, 36600) through AddShapeLineKey. In
                    // the tables, the even-hundred lines are the ones set to RightHalf.
                    element.InsertShapeLineKey(new Key16(36300), shapeLineKey);
                    element.InsertShapeLineKey(new Key16(36500), shapeLineKey);

                    // 36400 and 36600 are both multiples of 200. A later search like the one
                    // above, run after these calls, could land on them.
                    element.AddShapeLineKey(new Key16(36400));
                    element.AddShapeLineKey(new Key16(36600));

                    {
                        var tableForShapeLines = currentSiSh_51.TableShapeLine;
                        shapeLine = tableForShapeLines.CreateItem();

                        // Every shape line of pieces 51 and 52 uses this curve type. The lines of
                        // piece 68 do not set it.
                        shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                        shapeLine.GradingPointKey = Key16.Parse("1363");

                        shapeLine.LineSteppingXInStitches = 0;
                        shapeLine.LineSteppingYInStitches = 0;
                        shapeLine.SteppingFactor = 0;
                        shapeLine.LineSizeXInStitches = 0;
                        // 12 stitches stand for 3.0 cm, which is 4 stitches per cm vertically.
                        shapeLine.LineSizeYInStitches = 12;
                        shapeLine.LineSizeXInCm = 0.0;
                        shapeLine.LineSizeYInCm = 3.0;
                        shapeLine.SteppingFactorHandKnitting = 0;
                        // The vertical lines are dynamic, while the horizontal -26-stitch lines
                        // further down use WithoutFunction.
                        shapeLine.IsDynamicLineFunction = true;
                        // This key must match the key inserted into the base shape element above.
                        // Otherwise the element lists a line that has no table entry.
                        shapeLine.Key = Key16.Parse("36300");
                        shapeLine.ItemColor = new DataColor("#ffc04000");

                        tableForShapeLines.AddOrSet(shapeLine);
                    }
                    {
                        var tableForShapeLines = currentSiSh_51.TableShapeLine;
                        shapeLine = tableForShapeLines.CreateItem();

                        shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                        shapeLine.LineLocationForMainLine = LineLocation.RightHalf;
                        shapeLine.GradingPointKey = Key16.Parse("1364");

                        shapeLine.LineSteppingXInStitches = 0;
                        shapeLine.LineSteppingYInStitches = 0;
                        shapeLine.SteppingFactor = 0;
                        shapeLine.LineSizeXInStitches = 0;
                        shapeLine.LineSizeYInStitches = 12;
                        shapeLine.LineSizeXInCm = 0.0;
                        shapeLine.LineSizeYInCm = 3.0;
                        shapeLine.SteppingFactorHandKnitting = 0;
                        shapeLine.IsDynamicLineFunction = true;
                        shapeLine.Key = Key16.Parse("36400");
                        shapeLine.ItemColor = new DataColor("#ff8c632b");

                        tableForShapeLines.AddOrSet(shapeLine);
                    }
                    {
                        var tableForShapeLines = currentSiSh_51.TableShapeLine;
                        shapeLine = tableForShapeLines.CreateItem();

                        shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                        // 1365 has no line location set, and its partner 1366 is the one marked
                        // RightHalf.
                        shapeLine.GradingPointKey = Key16.Parse("1365");

                        shapeLine.LineSteppingXInStitches = 0;
                        shapeLine.LineSteppingYInStitches = 0;
                        shapeLine.SteppingFactor = 0;
                        // Both stitch and cm sizes are set, -26 stitches for -8.0 cm here, as
                        // on the later piece 52 lines.
                        shapeLine.LineSizeXInStitches = -26;
                        shapeLine.LineSizeYInStitches = 0;
                        shapeLine.LineSizeXInCm = -8.0;
                        shapeLine.LineSizeYInCm = 0.0;
                        shapeLine.SteppingFactorHandKnitting = 0;
                        // Only the horizontal lines with negative X size use WithoutFunction. The
                        // other lines set IsDynamicLineFunction instead.
                        shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                        shapeLine.Key = Key16.Parse("36500");
                        shapeLine.ItemColor = new DataColor("#ffc04000");

                        tableForShapeLines.AddOrSet(shapeLine);
                    }
                    {
                        var tableForShapeLines = currentSiSh_51.TableShapeLine;
                        shapeLine = tableForShapeLines.CreateItem();

                        shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                        shapeLine.LineLocationForMainLine = LineLocation.RightHalf;
                        shapeLine.GradingPointKey = Key16.Parse("1366");

                        shapeLine.LineSteppingXInStitches = 0;
                        shapeLine.LineSteppingYInStitches = 0;
                        shapeLine.SteppingFactor = 0;
                        shapeLine.LineSizeXInStitches = -26;
                        shapeLine.LineSizeYInStitches = 0;
                        shapeLine.LineSizeXInCm = -8.0;
                        shapeLine.LineSizeYInCm = 0.0;
                        shapeLine.SteppingFactorHandKnitting = 0;
                        shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                        shapeLine.Key = Key16.Parse("36600");
                        shapeLine.ItemColor = new DataColor("#ff8c632b");

                        tableForShapeLines.AddOrSet(shapeLine);
                    }
                }

                // Same precondition as piece 51: a single shape with fabric piece key 52 must
                // already exist in this size.
                var currentSiSh_52 = shape_8.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 52);
                {
                    var element = currentSiSh_52.BaseShapeElement;
                    // Same multiple-of-200 search, this time over piece 52's own element keys.
                    var shapeLineKey = element.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0);
                    element.InsertShapeLineKey(new Key16(36300), shapeLineKey);
                    // Piece 52 inserts 36300 and 36100, and adds 36400 and 36200. 36300 and 36400
                    // are reused as key values here, but they sit in piece 52's own table.
                    element.InsertShapeLineKey(new Key16(36100), shapeLineKey);
                    element.AddShapeLineKey(new Key16(36400));
                    element.AddShapeLineKey(new Key16(36200));

                    {
                        var tableForShapeLines = currentSiSh_52.TableShapeLine;
                        shapeLine = tableForShapeLines.CreateItem();

                        shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                        shapeLine.LineSteppingXInStitches = 0;
                        shapeLine.LineSteppingYInStitches = 0;
                        shapeLine.SteppingFactor = 0;
                        shapeLine.LineSizeXInStitches = 0;
                        shapeLine.LineSizeYInStitches = 12;
                        shapeLine.LineSizeXInCm = 0.0;
                        shapeLine.LineSizeYInCm = 3.0;
                        shapeLine.SteppingFactorHandKnitting = 0;
                        shapeLine.IsDynamicLineFunction = true;
                        shapeLine.GradingPointKey = Key16.Parse("2363");
                        shapeLine.Key = Key16.Parse("36300");
                        shapeLine.ItemColor = new DataColor("#ff80c0c0");

                        tableForShapeLines.AddOrSet(shapeLine);
                    }
                    {
                        var tableForShapeLines = currentSiSh_52.TableShapeLine;
                        shapeLine = tableForShapeLines.CreateItem();

                        shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                        shapeLine.LineLocationForMainLine = LineLocation.RightHalf;
                        shapeLine.LineSteppingXInStitches = 0;
                        shapeLine.LineSteppingYInStitches = 0;
                        shapeLine.SteppingFactor = 0;
                        shapeLine.LineSizeXInStitches = 0;
                        shapeLine.LineSizeYInStitches = 12;
                        shapeLine.LineSizeXInCm = 0.0;
                        shapeLine.LineSizeYInCm = 3.0;
                        shapeLine.SteppingFactorHandKnitting = 0;
                        shapeLine.IsDynamicLineFunction = true;
                        shapeLine.GradingPointKey = Key16.Parse("2364");
                        shapeLine.Key = Key16.Parse("36400");
                        shapeLine.ItemColor = new DataColor("#ffff40c0");

                        tableForShapeLines.AddOrSet(shapeLine);
                    }
                    {
                        var tableForShapeLines = currentSiSh_52.TableShapeLine;
                        shapeLine = tableForShapeLines.CreateItem();

                        shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                        shapeLine.LineSteppingXInStitches = 0;
                        // Unlike piece 51's horizontal lines, 36100 and 36200 set a vertical
                        // stepping of 38 stitches and leave SteppingFactor as CreateItem returns
                        // it.
                        shapeLine.LineSteppingYInStitches = 38;
                        shapeLine.LineSizeXInStitches = -26;
                        shapeLine.LineSizeYInStitches = 0;
                        shapeLine.LineSizeXInCm = -8.0;
                        shapeLine.LineSizeYInCm = 0.0;
                        shapeLine.SteppingFactorHandKnitting = 0;
                        shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                        // 2361 and 2362 are the mirror pair of these two lines.
                        shapeLine.GradingPointKey = Key16.Parse("2361");
                        shapeLine.Key = Key16.Parse("36100");
                        shapeLine.ItemColor = new DataColor("#ffc04000");

                        tableForShapeLines.AddOrSet(shapeLine);
                    }
                    {
                        var tableForShapeLines = currentSiSh_52.TableShapeLine;
                        shapeLine = tableForShapeLines.CreateItem();

                        shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                        shapeLine.LineLocationForMainLine = LineLocation.RightHalf;
                        shapeLine.LineSteppingXInStitches = 0;
                        shapeLine.LineSteppingYInStitches = 38;
                        shapeLine.LineSizeXInStitches = -26;
                        shapeLine.LineSizeYInStitches = 0;
                        shapeLine.LineSizeXInCm = -8.0;
                        shapeLine.LineSizeYInCm = 0.0;
                        shapeLine.SteppingFactorHandKnitting = 0;
                        shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                        shapeLine.GradingPointKey = Key16.Parse("2362");
                        shapeLine.Key = Key16.Parse("36200");
                        shapeLine.ItemColor = new DataColor("#ff8c632b");

                        tableForShapeLines.AddOrSet(shapeLine);
                    }
                }
                #endregion

                #region New Created Shape
                // Pieces 51 and 52 are edited in place, while piece 68 is created here as a new
                // single shape of the base size.
                var currentSiSh_68 = shapeData.CreateNewSingleShape(shape_8);
                // Called before BaseShapeElement is read below. Pieces 51 and 52 instead read the
                // element that already exists on their shapes.
                currentSiSh_68.CreateBaseShapeElement();
                currentSiSh_68.SetDimension(160, 190);
                currentSiSh_68.ShapeInputType = ShapeInputType.Grading;
                // 68 is the same key as the fabric piece record, the piece 68 grading points and
                // the dimensionings 16568 and 8868.
                currentSiSh_68.FabricPieceKey = Key16.Parse("68");
                {
                    var element = currentSiSh_68.BaseShapeElement;

                    // The element is set as not mirrored. Its left and right halves come from the
                    // separate RightHalf lines and from the mirrored grading points.
                    element.GeometryMirrorType = MirrorKind.NotMirrored;

                    // The element lists the odd-hundred keys 30100, 30300 and 30500 first, then
                    // the even-hundred keys 30200, 30400 and 30600. The table entries below are
                    // created in a different order, pair by pair.
                    element.AddShapeLineKey(new Key16(30100));
                    element.AddShapeLineKey(new Key16(30300));
                    element.AddShapeLineKey(new Key16(30500));

                    element.AddShapeLineKey(new Key16(30200));
                    element.AddShapeLineKey(new Key16(30400));
                    element.AddShapeLineKey(new Key16(30600));
                    {
                        var tableForShapeLines = currentSiSh_68.TableShapeLine;
                        shapeLine = tableForShapeLines.CreateItem();
                        // 80 stitches for 25 cm is 3.2 stitches per cm. The left and right lines
                        // together give the 160 passed to SetDimension.
                        shapeLine.LineSteppingXInStitches = 80;
                        shapeLine.LineSteppingYInStitches = 0;
                        shapeLine.LineSizeXInStitches = 80;
                        shapeLine.LineSizeYInStitches = 0;
                        shapeLine.LineSizeXInCm = 25;
                        shapeLine.LineSizeYInCm = 0.0;
                        shapeLine.SteppingFactorHandKnitting = 0;
                        shapeLine.IsDynamicLineFunction = true;

                        // Starts at 18301, the fabric piece's vertical reference point. It is also
                        // the start point of the pairs in dimensionings 16568 and 8868.
                        shapeLine.GradingPointKey = Key16.Parse("18301");
                        shapeLine.Key = new Key16(30100);
                        // Every line of piece 68 explicitly zeroes the fade-out width and border
                        // widths and empties the border keys. The lines of pieces 51 and 52 leave
                        // these fields as CreateItem returns them.
                        shapeLine.FadeOut.Width = (ushort)0;
                        shapeLine.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                        shapeLine.StitchLengthBorderWidthFront = (ushort)0;
                        shapeLine.StitchLengthBorderWidthRear = (ushort)0;
                        shapeLine.StitchLengthBorderKeyFront = Key16.Empty;
                        shapeLine.StitchLengthBorderKeyRear = Key16.Empty;
                        tableForShapeLines.AddOrSet(shapeLine);
                    }
                    {
                        var tableForShapeLines = currentSiSh_68.TableShapeLine;
                        shapeLine = tableForShapeLines.CreateItem();
                        shapeLine.LineLocationForMainLine = LineLocation.RightHalf;
                        shapeLine.LineSteppingXInStitches = 80;
                        shapeLine.LineSteppingYInStitches = 0;
                        shapeLine.LineSizeXInStitches = 80;
                        shapeLine.LineSizeYInStitches = 0;
                        shapeLine.LineSizeXInCm = 25;
                        shapeLine.LineSizeYInCm = 0.0;
                        shapeLine.SteppingFactorHandKnitting = 0;
                        shapeLine.IsDynamicLineFunction = true;
                        // Right-half partner of 30100, on the mirror point 18302.
                        shapeLine.GradingPointKey = Key16.Parse("18302");
                        shapeLine.Key = new Key16(30200);
                        shapeLine.ItemColor = new DataColor("#ffffffa4");
                        shapeLine.FadeOut.Width = (ushort)0;
                        shapeLine.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                        shapeLine.StitchLengthBorderWidthFront = (ushort)0;
                        shapeLine.StitchLengthBorderWidthRear = (ushort)0;
                        shapeLine.StitchLengthBorderKeyFront = Key16.Empty;
                        shapeLine.StitchLengthBorderKeyRear = Key16.Empty;
                        tableForShapeLines.AddOrSet(shapeLine);
                    }
                    {
                        var tableForShapeLines = currentSiSh_68.TableShapeLine;
                        shapeLine = tableForShapeLines.CreateItem();
                        shapeLine.LineSteppingXInStitches = 0;
                        // 190 stitches for 50 cm is 3.8 stitches per cm vertically.
                        shapeLine.LineSteppingYInStitches = 190;
                        shapeLine.LineSizeXInStitches = 0;
                        shapeLine.LineSizeYInStitches = 190;
                        shapeLine.LineSizeXInCm = 0.0;
                        shapeLine.LineSizeYInCm = 50;
                        shapeLine.SteppingFactorHandKnitting = 0;
                        shapeLine.IsDynamicLineFunction = true;
                        // 18303 and its partner 18304 are also the endpoints of one of
                        // dimensioning 16568's pairs.
                        shapeLine.GradingPointKey = Key16.Parse("18303");
                        shapeLine.Key = new Key16(30300);
                        shapeLine.ItemColor = new DataColor("#ffb88238");
                        shapeLine.FadeOut.Width = (ushort)0;
                        shapeLine.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                        shapeLine.StitchLengthBorderWidthFront = (ushort)0;
                        shapeLine.StitchLengthBorderWidthRear = (ushort)0;
                        shapeLine.StitchLengthBorderKeyFront = Key16.Empty;
                        shapeLine.StitchLengthBorderKeyRear = Key16.Empty;
                        tableForShapeLines.AddOrSet(shapeLine);
                    }
                    {
                        var tableForShapeLines = currentSiSh_68.TableShapeLine;
                        shapeLine = tableForShapeLines.CreateItem();
                        shapeLine.LineLocationForMainLine = LineLocation.RightHalf;
                        shapeLine.LineSteppingXInStitches = 0;
                        shapeLine.LineSteppingYInStitches = 190;
                        shapeLine.LineSizeXInStitches = 0;
                        shapeLine.LineSizeYInStitches = 190;
                        shapeLine.LineSizeXInCm = 0.0;
                        shapeLine.LineSizeYInCm = 50;
                        shapeLine.SteppingFactorHandKnitting = 0;
                        shapeLine.IsDynamicLineFunction = true;
                        shapeLine.GradingPointKey = Key16.Parse("18304");
                        shapeLine.Key = new Key16(30400);
                        shapeLine.ItemColor = new DataColor("#ff98984b");
                        shapeLine.FadeOut.Width = (ushort)0;
                        shapeLine.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                        shapeLine.StitchLengthBorderWidthFront = (ushort)0;
                        shapeLine.StitchLengthBorderWidthRear = (ushort)0;
                        shapeLine.StitchLengthBorderKeyFront = Key16.Empty;
                        shapeLine.StitchLengthBorderKeyRear = Key16.Empty;
                        tableForShapeLines.AddOrSet(shapeLine);
                    }
                    {
                        var tableForShapeLines = currentSiSh_68.TableShapeLine;
                        shapeLine = tableForShapeLines.CreateItem();
                        shapeLine.LineSteppingXInStitches = -80;
                        shapeLine.LineSteppingYInStitches = 0;
                        shapeLine.LineSizeXInStitches = -80;
                        shapeLine.LineSizeYInStitches = 0;
                        shapeLine.LineSizeXInCm = -25;
                        shapeLine.LineSizeYInCm = 0.0;
                        shapeLine.SteppingFactorHandKnitting = 0;
                        shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                        // 18305 is the end point of one of dimensioning 8868's pairs.
                        shapeLine.GradingPointKey = Key16.Parse("18305");
                        shapeLine.Key = new Key16(30500);
                        shapeLine.ItemColor = new DataColor("#ff8c8c46");
                        shapeLine.FadeOut.Width = (ushort)0;
                        shapeLine.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                        shapeLine.StitchLengthBorderWidthFront = (ushort)0;
                        shapeLine.StitchLengthBorderWidthRear = (ushort)0;
                        shapeLine.StitchLengthBorderKeyFront = Key16.Empty;
                        shapeLine.StitchLengthBorderKeyRear = Key16.Empty;
                        tableForShapeLines.AddOrSet(shapeLine);
                    }
                    {
                        var tableForShapeLines = currentSiSh_68.TableShapeLine;
                        shapeLine = tableForShapeLines.CreateItem();
                        shapeLine.LineLocationForMainLine = LineLocation.RightHalf;
                        shapeLine.LineSteppingXInStitches = -80;
                        shapeLine.LineSteppingYInStitches = 0;
                        shapeLine.LineSizeXInStitches = -80;
                        shapeLine.LineSizeYInStitches = 0;
                        shapeLine.LineSizeXInCm = -25;
                        shapeLine.LineSizeYInCm = 0.0;
                        shapeLine.SteppingFactorHandKnitting = 0;
                        shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                        shapeLine.GradingPointKey = Key16.Parse("18306");
                        // Links this line to shape mark 10001 by key. The mark itself is only
                        // added to TableShapeMark further down, so the two keys must stay equal.
                        shapeLine.AddShapeMarkKey(new Key16(10001));
                        shapeLine.Key = new Key16(30600);
                        shapeLine.ItemColor = new DataColor("#ffc0dcc0");
                        shapeLine.FadeOut.Width = (ushort)0;
                        shapeLine.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                        shapeLine.StitchLengthBorderWidthFront = (ushort)0;
                        shapeLine.StitchLengthBorderWidthRear = (ushort)0;
                        shapeLine.StitchLengthBorderKeyFront = Key16.Empty;
                        shapeLine.StitchLengthBorderKeyRear = Key16.Empty;
                        tableForShapeLines.AddOrSet(shapeLine);
                    }

                    {
                        // Mark 1 is anchored to grading point 65467 instead of to a shape line.
                        var tableForShapeMarks = currentSiSh_68.TableShapeMark;
                        shapeMark = tableForShapeMarks.CreateItem();
                        shapeMark.GradingPointKey = Key16.Parse("65467");
                        shapeMark.MarkContentKind = MarkContentKind.KnittingElement;
                        // Uses the same origin kind that grading point 65467 was given.
                        shapeMark.OriginPointAllSizes = OriginKind.OriginX;
                        shapeMark.Key = Key16.Parse("1");
                        tableForShapeMarks.AddOrSet(shapeMark);
                    }
                    {
                        var tableForShapeMarks = currentSiSh_68.TableShapeMark;
                        shapeMark = tableForShapeMarks.CreateItem();
                        shapeMark.ShapeMarkKind = ShapeMarkKind.LineDependend;
                        // Sits at the end of its shape line, with zero offset both in units and in
                        // stitches.
                        shapeMark.PositionAtShapeLine = ShapeMarkLinePos.AtEndPosition;
                        // Unlike the other UnionKeKeyOrId values in this method, this string has
                        // extra semicolon-separated parts after the GUID.
                        shapeMark.KnittingElement = UnionKeKeyOrId.Parse("33ca440a-b14d-4e6c-bfa8-f76d693e2642;;Mirrored");
                        shapeMark.OffsetInUnitAtShapeLine = new Position<double>(0.0, 0.0);
                        shapeMark.GradingPointKey = Key16.Parse("0");
                        shapeMark.OffsetInStitchesAtShapeLine = new Position<int>(0, 0);
                        shapeMark.Key = new Key16(10001);
                        shapeMark.Alignment = ShapeSideAnchor.LeftTop;
                        tableForShapeMarks.AddOrSet(shapeMark);
                    }
                }
                #endregion
            #endregion
        }
    }
}
