/*
 * Fills a shape collection with one fixed set of data for a single size. It writes measurement,
 * formula, dimensioning, grading-point and fabric-piece records into the grading tables. It then
 * finds or creates the base size and adds shape lines and marks to the single shapes of fabric
 * pieces 51, 52 and 61. Records refer to each other only by key: dimensionings name a measurement
 * or formula key plus grading-point keys, shape lines name a grading point, and lines list the
 * keys of their marks. The shape-line regions must run after the size lookup, because they all
 * work through the size it yields.
 */
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;

namespace Phx.Components.Data.Templates
{
    /// <summary>
    /// GuidAttribute gives the class a fixed type GUID, readable through Type.GUID, that does not
    /// change between builds. The class has no fields, so a call leaves nothing behind in the
    /// instance and the same object can fill any number of collections.
    /// </summary>
    [Guid("82032a1c-ab9b-49ce-ade3-73a4b1ea1235")]
    public sealed class GksTemplateSetter49 : IGksTemplateSetter
    {
        /// <summary>
        /// Writes the whole data set into shapeData in one pass. Each record is obtained from its
        /// table through CreateItem, filled field by field, and only then passed to AddOrSet, so
        /// the table receives it with its Key already set. Guid.Parse throws FormatException on a
        /// malformed literal; because the tables are filled one after another, a throw part-way
        /// through would leave the earlier tables already written.
        /// </summary>
        public void SetTemplateData(IShapeCollection shapeData)
        {
            {
                // The same size GUID literal is parsed again at every use: in each size-specific
                // record below and in the size lookup of the ShapeSize region. It is not held in
                // one field, so a change here has to be copied to all of them, or the records and
                // the size would stop matching.
                shapeData.Grading.SelectedShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            }

            #region Measurements
            {
                // The measurement table receives a single entry, key 5700, whose only
                // size-specific value is 12.0 cm for the template size. Formula 18200 reads this
                // value as [M5700]. The other measurement keys named by the formulas and
                // dimensionings (5600, 5800, 6200, 7600) are given no length by this method.
                var table = shapeData.Grading.TableMeasurement;
                var item = table.CreateItem();
                // No other record in this method sets IsPrintOut.
                item.IsPrintOut = true;
                // Every grading-table record written here carries this same ShapeTypeControlId
                // GUID: the measurement, all three formulas, all four dimensionings, all sixteen
                // grading points and the fabric piece. The shape lines and marks added later do
                // not set it.
                item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                item.Key = Key16.Parse("5700");
                // The description is a gid-prefixed GUID string rather than plain text; the
                // formula descriptions and the fabric-piece Name use the same form.
                item.Description = "gid:{27c87e65-03f1-45f2-a909-0c2ca49123a0}";
                {
                    // The size-specific record is created from the item, given the size id, and
                    // then attached through AddSizeSpecificMeasurementOrFormulaData. This is how
                    // the 12.0 cm length is tied to the template size rather than to the
                    // measurement as a whole.
                    var sizeData = item.CreateSizeSpecificMeasurementOrFormulaData();
                    sizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                    sizeData.LengthInCm = 12.0;
                    item.AddSizeSpecificMeasurementOrFormulaData(sizeData);
                }

                // AddOrSet is called once, after the size data has been attached, so the table
                // receives the finished item.
                table.AddOrSet(item);
            }
            #endregion

            #region Formulas
            {
                // The three formulas form a small dependency chain. 16500 adds twice 18200 and
                // twice 18300; 18200 uses measurements 5700 and 5600; 18300 uses measurements 5800
                // and 5600 plus formula 16100. 16500 is stored before the two formulas it reads.
                var table = shapeData.Grading.TableFormula;
                // f10
                {
                    var item = table.CreateItem();
                    // In each reference below, the flag matches the bracket prefix in the
                    // expression: true for an [M…] measurement, false for an [F…] formula.
                    // Example: if 18200 came to 13 and 18300 to 10, this formula would yield 13*2
                    // + 10*2 = 46.
                    item.FormulaExpression = "[F18200]*2+[F18300]*2";
                    // The inputs are listed separately from the expression text, and the two keys
                    // here are the same two named in the expression. Editing one without the other
                    // leaves them out of step.
                    item.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[] {
                        new UsedMeasurementOrFormulaReference (false, new Key16(18200)),
                        new UsedMeasurementOrFormulaReference (false, new Key16(18300)) };
                    item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                    item.Key = Key16.Parse("16500");
                    item.Description = "gid:{23b25722-92bb-448f-9078-2a7b43669c98}";
                    {
                        var sizeData = item.CreateSizeSpecificMeasurementOrFormulaData();
                        sizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                        // All three formulas store -1.0 as their length for the template size,
                        // unlike the 12.0 given to measurement 5700.
                        sizeData.LengthInCm = -1.0;
                        item.AddSizeSpecificMeasurementOrFormulaData(sizeData);
                    }

                    table.AddOrSet(item);
                }
                // f11
                {
                    var item = table.CreateItem();
                    // Takes the square root of the sum of [M5700] squared and half of [M5600]
                    // squared, then subtracts the [P0.4] term. With M5700 = 12, as set above, and
                    // for example M5600 = 10, the root is Sqrt(144 + 25) = 13, so the formula
                    // yields 13 minus [P0.4].
                    item.FormulaExpression = "Sqrt(Pow([M5700],2)+Pow([M5600]/2,2))-[P0.4]";
                    item.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[] {
                        new UsedMeasurementOrFormulaReference (true, new Key16(5700)),
                        new UsedMeasurementOrFormulaReference (true, new Key16(5600)) };
                    item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                    item.Key = Key16.Parse("18200");
                    item.Description = "gid:{b319a93d-f588-4c7e-932c-182abff9b6cf}";
                    {
                        var sizeData = item.CreateSizeSpecificMeasurementOrFormulaData();
                        sizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                        sizeData.LengthInCm = -1.0;
                        item.AddSizeSpecificMeasurementOrFormulaData(sizeData);
                    }

                    table.AddOrSet(item);
                }
                // f12
                {
                    var item = table.CreateItem();
                    // Uses the same root-of-squares form as 18200, but the second side is ([M5600]
                    // − [F16100]) / 2, and [F16100] / 2 is added after the root before [P0.3] is
                    // subtracted. Example with M5800 = 12, M5600 = 20 and F16100 = 10: Sqrt(144 +
                    // 25) = 13, plus 10 / 2 = 5 gives 18, then minus [P0.3].
                    item.FormulaExpression = "Sqrt(Pow([M5800],2)+Pow(([M5600]-[F16100])/2,2))+[F16100]/2-[P0.3]";
                    item.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[] {
                        new UsedMeasurementOrFormulaReference (true, new Key16(5800)),
                        new UsedMeasurementOrFormulaReference (true, new Key16(5600)),
                        new UsedMeasurementOrFormulaReference (false, new Key16(16100)),
                        new UsedMeasurementOrFormulaReference (false, new Key16(16100)) };
                    item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                    item.Key = Key16.Parse("18300");
                    item.Description = "gid:{0c75f80a-b397-4da8-998d-f74b41b9a9c0}";
                    {
                        var sizeData = item.CreateSizeSpecificMeasurementOrFormulaData();
                        sizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                        sizeData.LengthInCm = -1.0;
                        item.AddSizeSpecificMeasurementOrFormulaData(sizeData);
                    }

                    table.AddOrSet(item);
                }
            }
            #endregion

            #region Dimensionings
            {
                // Each dimensioning ties a measurement (MeasurementKey) or a formula (FormulaKey)
                // to one or more spans between grading points on a fabric piece. Each item key is
                // the measurement or formula key plus the fabric-piece key: 5700 + 52 = 5752, 7600
                // + 61 = 7661, 16500 + 61 = 16561 and 6200 + 61 = 6261.
                var table = shapeData.Grading.TableDimensioning;
                // d0
                {
                    var item = table.CreateItem();
                    // d0 is the only dimensioning on piece 52; the other three all belong to piece
                    // 61.
                    item.FabricPieceKey = Key16.Parse("52");
                    item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                    item.Key = Key16.Parse("5752");
                    item.MeasurementKey = Key16.Parse("5700");
                    {
                        // The size-specific dimensioning record carries only the size id; unlike
                        // the measurement and formula records, it sets no length.
                        var sizeData = item.CreateSizeSpecificDimensioningData();
                        sizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                        item.AddSizeSpecificDimensioningData(sizeData);
                    }
                    {
                        var concreteData = item.CreateConcreteDimensioningData();
                        concreteData.StartGradingPointKey = Key16.Parse("2352");
                        concreteData.EndGradingPointKey = Key16.Parse("2362");
                        concreteData.Factor = 1;
                        concreteData.Offset = 0;
                        item.AddConcreteDimensioningData(concreteData);
                    }

                    table.AddOrSet(item);
                }
                // d1
                {
                    var item = table.CreateItem();
                    item.FabricPieceKey = Key16.Parse("61");
                    item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                    item.Key = Key16.Parse("7661");
                    item.MeasurementKey = Key16.Parse("7600");
                    {
                        var sizeData = item.CreateSizeSpecificDimensioningData();
                        sizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                        item.AddSizeSpecificDimensioningData(sizeData);
                    }
                    {
                        var concreteData = item.CreateConcreteDimensioningData();
                        concreteData.StartGradingPointKey = Key16.Parse("11304");
                        concreteData.EndGradingPointKey = Key16.Parse("11306");
                        concreteData.Factor = 1;
                        concreteData.Offset = 5;
                        item.AddConcreteDimensioningData(concreteData);
                    }

                    table.AddOrSet(item);
                }
                // d2
                {
                    var item = table.CreateItem();
                    // This is the only horizontal dimensioning and the only one driven by a
                    // formula (16500) rather than a measurement. Each of its three spans joins a
                    // pair of grading points that mirror each other on the vertical axis
                    // (11301–11302, 11303–11304, 11305–11306), so every span crosses that axis.
                    // Each span has its own offset: −4, 6 and 10.
                    item.IsHorizontal = true;
                    item.FabricPieceKey = Key16.Parse("61");
                    item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                    item.Key = Key16.Parse("16561");
                    item.FormulaKey = Key16.Parse("16500");
                    {
                        var sizeData = item.CreateSizeSpecificDimensioningData();
                        sizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                        item.AddSizeSpecificDimensioningData(sizeData);
                    }
                    {
                        var concreteData = item.CreateConcreteDimensioningData();
                        // Every span in this method uses Factor 1; only the Offset varies.
                        concreteData.StartGradingPointKey = Key16.Parse("11301");
                        concreteData.EndGradingPointKey = Key16.Parse("11302");
                        concreteData.Factor = 1;
                        concreteData.Offset = -4;
                        item.AddConcreteDimensioningData(concreteData);
                    }
                    {
                        var concreteData = item.CreateConcreteDimensioningData();
                        concreteData.StartGradingPointKey = Key16.Parse("11303");
                        concreteData.EndGradingPointKey = Key16.Parse("11304");
                        concreteData.Factor = 1;
                        concreteData.Offset = 6;
                        item.AddConcreteDimensioningData(concreteData);
                    }
                    {
                        var concreteData = item.CreateConcreteDimensioningData();
                        concreteData.StartGradingPointKey = Key16.Parse("11305");
                        concreteData.EndGradingPointKey = Key16.Parse("11306");
                        concreteData.Factor = 1;
                        concreteData.Offset = 10;
                        item.AddConcreteDimensioningData(concreteData);
                    }

                    table.AddOrSet(item);
                }
                // d3
                {
                    var item = table.CreateItem();
                    item.FabricPieceKey = Key16.Parse("61");
                    item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                    item.Key = Key16.Parse("6261");
                    // Measurement 6200 gets three spans. All start at 11301 and end at 11305,
                    // 11307 and 11308 respectively, each with offset −4.
                    item.MeasurementKey = Key16.Parse("6200");
                    {
                        var sizeData = item.CreateSizeSpecificDimensioningData();
                        sizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                        item.AddSizeSpecificDimensioningData(sizeData);
                    }
                    {
                        var concreteData = item.CreateConcreteDimensioningData();
                        concreteData.StartGradingPointKey = Key16.Parse("11301");
                        concreteData.EndGradingPointKey = Key16.Parse("11305");
                        concreteData.Factor = 1;
                        concreteData.Offset = -4;
                        item.AddConcreteDimensioningData(concreteData);
                    }
                    {
                        var concreteData = item.CreateConcreteDimensioningData();
                        concreteData.StartGradingPointKey = Key16.Parse("11301");
                        concreteData.EndGradingPointKey = Key16.Parse("11307");
                        concreteData.Factor = 1;
                        concreteData.Offset = -4;
                        item.AddConcreteDimensioningData(concreteData);
                    }
                    {
                        var concreteData = item.CreateConcreteDimensioningData();
                        concreteData.StartGradingPointKey = Key16.Parse("11301");
                        concreteData.EndGradingPointKey = Key16.Parse("11308");
                        concreteData.Factor = 1;
                        concreteData.Offset = -4;
                        item.AddConcreteDimensioningData(concreteData);
                    }

                    table.AddOrSet(item);
                }
            }
            #endregion

            #region GradingPoints
            {
                // Grading points are declared per fabric piece. Most come in pairs that name each
                // other through a Mirror dependency on the vertical axis, so each pair is written
                // twice, once from each side: 1363/1364 and 1365/1366 on piece 51, 2361/2362 on
                // piece 52, and 11301/11302, 11303/11304, 11305/11306 on piece 61. 65474, 11307,
                // 11308 and 11310 belong to no mirror pair.
                var table = shapeData.Grading.TableGradingPoint;
                // GradingPointItemReference0
                {
                    var item = table.CreateItem();
                    item.FabricPieceKey = Key16.Parse("51");
                    {
                        // The dependency kind is fixed when the dependency is created; the
                        // dependency becomes part of the item only through AddDependency. The
                        // partner 1364 is declared in the next block, with its own dependency
                        // pointing back at 1363.
                        var dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
                        dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                        dependency.KindMirrorGradingPointMirrored = Key16.Parse("1364");
                        item.AddDependency(dependency);
                    }
                    item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                    item.Key = Key16.Parse("1363");
                    table.AddOrSet(item);
                }
                // GradingPointItemReference1
                {
                    var item = table.CreateItem();
                    item.FabricPieceKey = Key16.Parse("51");
                    {
                        var dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
                        dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                        dependency.KindMirrorGradingPointMirrored = Key16.Parse("1363");
                        item.AddDependency(dependency);
                    }
                    item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                    item.Key = Key16.Parse("1364");
                    table.AddOrSet(item);
                }
                // GradingPointItemReference2
                {
                    var item = table.CreateItem();
                    item.FabricPieceKey = Key16.Parse("51");
                    {
                        var dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
                        dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                        dependency.KindMirrorGradingPointMirrored = Key16.Parse("1366");
                        item.AddDependency(dependency);
                    }
                    item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                    item.Key = Key16.Parse("1365");
                    table.AddOrSet(item);
                }
                // GradingPointItemReference3
                {
                    var item = table.CreateItem();
                    item.FabricPieceKey = Key16.Parse("51");
                    {
                        var dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
                        dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                        dependency.KindMirrorGradingPointMirrored = Key16.Parse("1365");
                        item.AddDependency(dependency);
                    }
                    item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                    item.Key = Key16.Parse("1366");
                    table.AddOrSet(item);
                }
                // GradingPointItemReference4
                {
                    var item = table.CreateItem();
                    item.FabricPieceKey = Key16.Parse("52");
                    {
                        var dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
                        dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                        dependency.KindMirrorGradingPointMirrored = Key16.Parse("2362");
                        item.AddDependency(dependency);
                    }
                    item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                    item.Key = Key16.Parse("2361");
                    table.AddOrSet(item);
                }
                // GradingPointItemReference5
                {
                    var item = table.CreateItem();
                    item.FabricPieceKey = Key16.Parse("52");
                    {
                        var dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
                        dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                        dependency.KindMirrorGradingPointMirrored = Key16.Parse("2361");
                        item.AddDependency(dependency);
                    }
                    item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                    item.Key = Key16.Parse("2362");
                    table.AddOrSet(item);
                }
                // GradingPointItemReference6
                {
                    var item = table.CreateItem();
                    item.FabricPieceKey = Key16.Parse("61");
                    item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                    // 65474 is the only point given OriginKind.GradingAllSizes. Its Position
                    // dependency names 11301, and 11301 in turn carries a Position dependency on
                    // 65474. Mark key 1 on the back shape is placed at 65474 with the matching
                    // OriginPointAllSizes value.
                    item.OriginKind = OriginKind.GradingAllSizes;
                    {
                        var dependency = item.CreateDependency(GradingPointDependendyKind.Position);
                        dependency.KindPositionGradingPoint = Key16.Parse("11301");
                        item.AddDependency(dependency);
                    }
                    item.Key = Key16.Parse("65474");
                    table.AddOrSet(item);
                }
                // GradingPointItemReference7
                {
                    var item = table.CreateItem();
                    item.FabricPieceKey = Key16.Parse("61");
                    {
                        var dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
                        dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                        dependency.KindMirrorGradingPointMirrored = Key16.Parse("11302");
                        item.AddDependency(dependency);
                    }
                    item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                    {
                        var dependency = item.CreateDependency(GradingPointDependendyKind.Position);
                        dependency.KindPositionGradingPoint = Key16.Parse("65474");
                        item.AddDependency(dependency);
                    }
                    item.Key = Key16.Parse("11301");
                    table.AddOrSet(item);
                }
                // GradingPointItemReference8
                {
                    var item = table.CreateItem();
                    item.FabricPieceKey = Key16.Parse("61");
                    {
                        var dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
                        dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                        dependency.KindMirrorGradingPointMirrored = Key16.Parse("11304");
                        item.AddDependency(dependency);
                    }
                    item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                    item.Key = Key16.Parse("11303");
                    table.AddOrSet(item);
                }
                // GradingPointItemReference9
                {
                    var item = table.CreateItem();
                    item.FabricPieceKey = Key16.Parse("61");
                    {
                        var dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
                        dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                        dependency.KindMirrorGradingPointMirrored = Key16.Parse("11301");
                        item.AddDependency(dependency);
                    }
                    item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                    item.Key = Key16.Parse("11302");
                    table.AddOrSet(item);
                }
                // GradingPointItemReference10
                {
                    var item = table.CreateItem();
                    item.FabricPieceKey = Key16.Parse("61");
                    {
                        var dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
                        dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                        dependency.KindMirrorGradingPointMirrored = Key16.Parse("11303");
                        item.AddDependency(dependency);
                    }
                    item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                    item.Key = Key16.Parse("11304");
                    table.AddOrSet(item);
                }
                // GradingPointItemReference11
                {
                    var item = table.CreateItem();
                    item.FabricPieceKey = Key16.Parse("61");
                    {
                        var dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
                        dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                        dependency.KindMirrorGradingPointMirrored = Key16.Parse("11306");
                        item.AddDependency(dependency);
                    }
                    item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                    item.Key = Key16.Parse("11305");
                    table.AddOrSet(item);
                }
                // GradingPointItemReference12
                {
                    var item = table.CreateItem();
                    item.FabricPieceKey = Key16.Parse("61");
                    {
                        var dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
                        dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                        dependency.KindMirrorGradingPointMirrored = Key16.Parse("11305");
                        item.AddDependency(dependency);
                    }
                    item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                    item.Key = Key16.Parse("11306");
                    table.AddOrSet(item);
                }
                // GradingPointItemReference13
                {
                    var item = table.CreateItem();
                    item.FabricPieceKey = Key16.Parse("61");
                    item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                    item.Key = Key16.Parse("11307");
                    table.AddOrSet(item);
                }
                // GradingPointItemReference14
                {
                    var item = table.CreateItem();
                    item.FabricPieceKey = Key16.Parse("61");
                    item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                    item.Key = Key16.Parse("11308");
                    table.AddOrSet(item);
                }
                // GradingPointItemReference15
                {
                    var item = table.CreateItem();
                    item.FabricPieceKey = Key16.Parse("61");
                    item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                    item.Key = Key16.Parse("11310");
                    table.AddOrSet(item);
                }
            }
            #endregion

            // Lineblattzuordnung
            {
                // Only one fabric-piece record is written, for key 61, the piece the back single
                // shape below is created for. Pieces 51 and 52 get no record here; they are
                // reached through single shapes the size must already contain.
                var table = shapeData.Grading.TableFabricPiece;
                // FabricPieceItemReference0
                {
                    var item = table.CreateItem();
                    item.ShapeKind = SingleShapeKind.HollowShape;
                    item.PositionAtBody = SingleShapePositionAtBody.NotClearlyAssigned;
                    item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                    item.VerticalReferenceGradingPointKey = Key16.Parse("11303");
                    // The linking-row stitch length is referred to by key 4200. The position value
                    // is applied as one fixed enum choice.
                    item.LinkingRowStitchLengthKey = Key16.Parse("4200");
                    item.LinkingRowPosition = LinkingRowPositionKind.Row14ApplyToAllContainingComponents;
                    // The two protection-row references and the fill action are each parsed from a
                    // GUID-form string into a UnionKeKeyOrId at this point.
                    item.ProtectionRowsRef.WithCombKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("89daf70e-31a5-471b-acd0-0c801bcc22b1");
                    item.ProtectionRowsRef.WithoutCombKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("bc9b7399-2988-4d39-b70c-bdb283586409");
                    item.FillKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("2d8cf4ba-6604-4f39-aeac-216c032b581c");
                    item.Key = Key16.Parse("61");
                    item.Name = "gid:{933953e6-e20e-4230-9eb8-803adc0381a0}";
                    table.AddOrSet(item);
                }
            }

            #region ShapeSize
            // The size is looked up by id first, so an existing size is reused. A new size named
            // "M" is created, marked as base and given the id only when none matches. Either way,
            // shapeSize holds the size that every later region works on.
            IShapeSizeData shapeSize = shapeData.ShapeSizes.FirstOrDefault(size => size.Id == Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"));
            if (shapeSize == null)
            {
                shapeSize = shapeData.CreateShapeSize("M");
                // IsBase and Id are set only on a freshly created size; an existing size keeps
                // whatever IsBase value it already has.
                shapeSize.IsBase = true;
                shapeSize.Id = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            }
            #endregion

            #region ShapeLine:
            {
                // Expects the size to contain a single shape for piece 51. FirstOrDefault returns
                // null when none matches, and reading BaseShapeElement on the next line would then
                // throw a NullReferenceException.
                var singleShape = shapeSize.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 51);
                // The height search takes the first existing line key that is divisible by 200;
                // for keys 100, 200 and 300 that is 200, and 36300 and 36500 are inserted relative
                // to it. The search runs before any new key is added, which matters because 36400,
                // 36600 and 36200 are themselves multiples of 200 (182, 183 and 181 times 200),
                // while 36300 and 36500 are not.
                var shapeElement = singleShape.BaseShapeElement;
                // base from original  Key16.Parse("200");
                var height = shapeElement.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0);

                // InsertShapeLine after original Key16.Parse("200")
                shapeElement.InsertShapeLineKey(new Key16(36300), height, false);
                // 36500 is inserted against the same height key, with the same false flag, as
                // 36300.
                shapeElement.InsertShapeLineKey(new Key16(36500), height, false);

                // append shapeline for missing height
                shapeElement.AddShapeLineKey(new Key16(36400));
                // The element receives keys only. The shape-line items with matching Key values
                // (36300, 36400, 36500, 36600) are created next in this shape's TableShapeLine, so
                // each key here needs an item below with the same number.
                shapeElement.AddShapeLineKey(new Key16(36600));

                //Left
                var shapeLine = singleShape.TableShapeLine.CreateItem();

                // This left line is a J-curve narrowing at grading point 1363. Its right
                // counterpart, 36400, repeats every value but sets LineLocation.RightHalf and uses
                // 1364, the mirror partner of 1363. The left line leaves LineLocationForMainLine
                // at its default.
                shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
                // Stepping on both axes and the stepping factors are zero for these lines; only
                // the size fields give the line an extent.
                shapeLine.LineSteppingXInStitches = 0;
                shapeLine.LineSteppingYInStitches = 0;
                shapeLine.SteppingFactor = 0;
                // Stitch and cm sizes are given separately: −8 and −9 stitches against −2.169 cm
                // on both axes. That is about 3.69 and 4.15 stitches per cm, not the even 3 per cm
                // that every back-piece line uses.
                shapeLine.LineSizeXInStitches = -8;
                shapeLine.LineSizeYInStitches = -9;
                shapeLine.LineSizeXInCm = -2.169;
                shapeLine.LineSizeYInCm = -2.169;
                shapeLine.SteppingFactorHandKnitting = 0;
                shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                shapeLine.IsDynamicLineFunction = true;
                shapeLine.GradingPointKey = Key16.Parse("1363");
                // The narrowing curve uses step width 2, a minimum step height of 2, and a minimum
                // end step height of 2. The piece-52 lines below raise the end value to 4.
                shapeLine.CurveParameterForMainLine.StepWidthNarrowing = 2;
                shapeLine.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
                shapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 2;

                shapeLine.Key = Key16.Parse("36300");
                shapeLine.ItemColor = new DataColor("#ffc04000");

                // Shape lines are stored in the single shape's own TableShapeLine, not in
                // shapeData.Grading.
                singleShape.TableShapeLine.AddOrSet(shapeLine);

                //Right
                shapeLine = singleShape.TableShapeLine.CreateItem();

                shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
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
                shapeLine.GradingPointKey = Key16.Parse("1364");
                shapeLine.CurveParameterForMainLine.StepWidthNarrowing = 2;
                shapeLine.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
                shapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 2;

                shapeLine.Key = Key16.Parse("36400");
                shapeLine.ItemColor = new DataColor("#ff8c632b");

                singleShape.TableShapeLine.AddOrSet(shapeLine);


                //Left
                shapeLine = singleShape.TableShapeLine.CreateItem();
                // The second pair on piece 51 binds off instead of narrowing. It runs −18 stitches
                // along X only, against −6 cm, which is 3 stitches per cm, and has no vertical
                // extent.
                shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                shapeLine.LineSteppingXInStitches = 0;
                shapeLine.LineSteppingYInStitches = 0;
                shapeLine.SteppingFactor = 0;
                shapeLine.LineSizeXInStitches = -18;
                shapeLine.LineSizeYInStitches = 0;
                shapeLine.LineSizeXInCm = -6;
                shapeLine.LineSizeYInCm = 0;
                shapeLine.SteppingFactorHandKnitting = 0;
                shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
                shapeLine.IsDynamicLineFunction = true;
                // Both halves name the same bind-off knitting element, parsed from a GUID-form
                // string.
                shapeLine.BindOffKnittingElement = UnionKeKeyOrId.Parse("ae9bad31-0736-454a-b00b-976460f0585b");
                shapeLine.GradingPointKey = Key16.Parse("1365");
                shapeLine.Key = Key16.Parse("36500");
                shapeLine.ItemColor = new DataColor("#ffc04000");

                singleShape.TableShapeLine.AddOrSet(shapeLine);

                //Right
                shapeLine = singleShape.TableShapeLine.CreateItem();
                shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                shapeLine.LineLocationForMainLine = LineLocation.RightHalf;
                shapeLine.LineSteppingXInStitches = 0;
                shapeLine.LineSteppingYInStitches = 0;
                shapeLine.SteppingFactor = 0;
                shapeLine.LineSizeXInStitches = -18;
                shapeLine.LineSizeYInStitches = 0;
                shapeLine.LineSizeXInCm = -6;
                shapeLine.LineSizeYInCm = 0;
                shapeLine.SteppingFactorHandKnitting = 0;
                shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
                shapeLine.IsDynamicLineFunction = true;
                shapeLine.BindOffKnittingElement = UnionKeKeyOrId.Parse("ae9bad31-0736-454a-b00b-976460f0585b");
                shapeLine.GradingPointKey = Key16.Parse("1366");
                shapeLine.Key = Key16.Parse("36600");
                shapeLine.ItemColor = new DataColor("#ff8c632b");

                singleShape.TableShapeLine.AddOrSet(shapeLine);

                // Piece 52 follows the same pattern and has the same expectation that
                // FirstOrDefault finds a shape. One line key is inserted against the first
                // multiple-of-200 key and one is appended. A left/right narrowing pair is then
                // built at the mirrored points 2361 and 2362.
                var shapeSingle = shapeSize.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 52);
                var shapeElementSingle = shapeSingle.BaseShapeElement;
                // base from original Key16.Parse("200");
                height = shapeElementSingle.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0);
                // InsertShapeLine after original Key16.Parse("200")
                shapeElementSingle.InsertShapeLineKey(new Key16(36100), height, false);
                // append shapeline for missing height
                shapeElementSingle.AddShapeLineKey(new Key16(36200));

                //Left
                shapeLine = shapeSingle.TableShapeLine.CreateItem();
                // Piece 52 narrows with the angular inside form: −20 stitches over −8 cm (2.5 per
                // cm) and −30 stitches over −7.5 cm (4 per cm). These lines do not set
                // SteppingFactor, which the piece-51 lines set to 0.
                shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                shapeLine.LineSteppingXInStitches = 0;
                shapeLine.LineSteppingYInStitches = 0;
                shapeLine.LineSizeXInStitches = -20;
                shapeLine.LineSizeYInStitches = -30;
                shapeLine.LineSizeXInCm = -8;
                shapeLine.LineSizeYInCm = -7.5;
                shapeLine.SteppingFactorHandKnitting = 0;
                shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                shapeLine.IsDynamicLineFunction = true;
                shapeLine.GradingPointKey = Key16.Parse("2361");
                // Only the left line lists mark 10003. The mark is created below under the same
                // key, so the two literals have to agree.
                shapeLine.AddShapeMarkKey(new Key16(10003));
                shapeLine.CurveParameterForMainLine.StepWidthNarrowing = 2;
                shapeLine.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
                // The end step height is 4 here, against 2 on piece 51.
                shapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 4;
                shapeLine.Key = Key16.Parse("36100");
                shapeLine.ItemColor = new DataColor("#ffc04000");

                shapeSingle.TableShapeLine.AddOrSet(shapeLine);

                //Right
                shapeLine = shapeSingle.TableShapeLine.CreateItem();
                shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                // The right half repeats the left line's curve, sizes and step parameters; it
                // differs in location, grading point, key and color, and it lists no mark.
                shapeLine.LineLocationForMainLine = LineLocation.RightHalf;
                shapeLine.LineSteppingXInStitches = 0;
                shapeLine.LineSteppingYInStitches = 0;
                shapeLine.LineSizeXInStitches = -20;
                shapeLine.LineSizeYInStitches = -30;
                shapeLine.LineSizeXInCm = -8;
                shapeLine.LineSizeYInCm = -7.5;
                shapeLine.SteppingFactorHandKnitting = 0;
                shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                shapeLine.IsDynamicLineFunction = true;
                // 2362 is both this line's grading point and the end point of the d0 span on piece
                // 52.
                shapeLine.GradingPointKey = Key16.Parse("2362");
                shapeLine.CurveParameterForMainLine.StepWidthNarrowing = 2;
                shapeLine.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
                shapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 4;

                shapeLine.Key = Key16.Parse("36200");
                shapeLine.ItemColor = new DataColor("#ff8c632b");

                shapeSingle.TableShapeLine.AddOrSet(shapeLine);

                #region ShapeMark for line 36100
                // The mark is line-dependent and sits at the end position of the line that lists
                // it (36100). Its grading point key is 0, and its offset is given both in units,
                // (0.0, −0.3), and in stitches, (−1, 0). Its alignment is LeftTop, while the back
                // marks use RightTop.
                var shapeMark = shapeSingle.TableShapeMark.CreateItem();
                shapeMark.ShapeMarkKind = ShapeMarkKind.LineDependend;
                shapeMark.PositionAtShapeLine = ShapeMarkLinePos.AtEndPosition;
                // The knitting element is parsed from a GUID-form string; the back marks use a
                // different one.
                shapeMark.KnittingElement = UnionKeKeyOrId.Parse("03007117-C6CD-4C57-8834-7D61592CFD78");
                shapeMark.OffsetInUnitAtShapeLine = new Position<double>(0.0, -0.3);
                shapeMark.GradingPointKey = Key16.Parse("0");
                shapeMark.OffsetInStitchesAtShapeLine = new Position<int>(-1, 0);
                shapeMark.Key = Key16.Parse("10003");
                shapeMark.Alignment = ShapeSideAnchor.LeftTop;
                // The mark goes into the TableShapeMark of shapeSingle, the same single shape
                // whose line lists it.
                shapeSingle.TableShapeMark.AddOrSet(shapeMark);
                #endregion
            }
            #endregion

            #region single shape for grading point 65474 = Back
            {
                // Unlike pieces 51 and 52, the back shape is not looked up but created through
                // CreateNewSingleShape in the chosen size. BaseShapeElement is read only after
                // CreateBaseShapeElement has run.
                var singleShape = shapeData.CreateNewSingleShape(shapeSize);
                singleShape.CreateBaseShapeElement();
                // The dimension is passed as the fixed pair 150 and 190. The vertical lines below
                // add up to 15 + 171 = 186 stitches on each side.
                singleShape.SetDimension(150, 190);
                singleShape.ShapeInputType = ShapeInputType.Grading;
                // Key 61 links this shape to the fabric-piece record, to the grading points
                // 11301–11310 and 65474, and to dimensionings d1 to d3.
                singleShape.FabricPieceKey = Key16.Parse("61");
                var shapeElement = singleShape.BaseShapeElement;
                shapeElement.GeometryMirrorType = MirrorKind.NotMirrored;
                // Line keys are added for the left side first (30100, 30300, 30500, 30700), then
                // for the right (30200, 30400, 30600, 30800, 31000). Each key is 30000 plus 100
                // times the last two digits of its grading point: 11301 gives 30100, 11306 gives
                // 30600 and 11310 gives 31000.
                shapeElement.AddShapeLineKey(new Key16(30100));
                shapeElement.AddShapeLineKey(new Key16(30300));
                shapeElement.AddShapeLineKey(new Key16(30500));
                shapeElement.AddShapeLineKey(new Key16(30700));
                shapeElement.AddShapeLineKey(new Key16(30200));
                shapeElement.AddShapeLineKey(new Key16(30400));
                shapeElement.AddShapeLineKey(new Key16(30600));
                shapeElement.AddShapeLineKey(new Key16(30800));
                shapeElement.AddShapeLineKey(new Key16(31000));
                //Back
                var shapeLine = singleShape.TableShapeLine.CreateItem();
                // Back lines keep an even 3 stitches per cm: 72 over 24 here, 15 over 5 and 171
                // over 57 on the vertical lines, and −48 over −16 on the last three. Stepping
                // equals size on the axis the line moves along, unlike the piece-51 and piece-52
                // lines, whose stepping is zero.
                shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                shapeLine.LineSteppingXInStitches = 72;
                shapeLine.LineSteppingYInStitches = 0;
                shapeLine.LineSizeXInStitches = 72;
                shapeLine.LineSizeYInStitches = 0;
                shapeLine.LineSizeXInCm = 24;
                shapeLine.LineSizeYInCm = 0;
                shapeLine.SteppingFactorHandKnitting = 0;
                shapeLine.IsDynamicLineFunction = true;
                shapeLine.GradingPointKey = Key16.Parse("11301");
                shapeLine.Key = Key16.Parse("30100");
                // These six assignments (fade-out width, fill element, and front and rear
                // stitch-length border widths and keys) are repeated with the same values on all
                // nine back lines.
                shapeLine.FadeOut.Width = 0;
                shapeLine.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                shapeLine.StitchLengthBorderWidthFront = 0;
                shapeLine.StitchLengthBorderWidthRear = 0;
                shapeLine.StitchLengthBorderKeyFront = Key16.Empty;
                shapeLine.StitchLengthBorderKeyRear = Key16.Empty;
                singleShape.TableShapeLine.AddOrSet(shapeLine);
                shapeLine = singleShape.TableShapeLine.CreateItem();
                // This left vertical line of 15 stitches (5 cm) at 11303 is flagged as a start for
                // the main line. Its right twin, 30400 at 11304, is the only other line with that
                // flag.
                shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                shapeLine.LineSteppingXInStitches = 0;
                shapeLine.LineSteppingYInStitches = 15;
                shapeLine.LineSizeXInStitches = 0;
                shapeLine.LineSizeYInStitches = 15;
                shapeLine.LineSizeXInCm = 0;
                shapeLine.LineSizeYInCm = 5;
                shapeLine.SteppingFactorHandKnitting = 0;
                shapeLine.IsDynamicLineFunction = true;
                shapeLine.GradingPointKey = Key16.Parse("11303");
                shapeLine.IsStartForMainLine = true;
                shapeLine.Key = Key16.Parse("30300");
                shapeLine.FadeOut.Width = 0;
                shapeLine.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                shapeLine.StitchLengthBorderWidthFront = 0;
                shapeLine.StitchLengthBorderWidthRear = 0;
                shapeLine.StitchLengthBorderKeyFront = Key16.Empty;
                shapeLine.StitchLengthBorderKeyRear = Key16.Empty;
                singleShape.TableShapeLine.AddOrSet(shapeLine);

                shapeLine = singleShape.TableShapeLine.CreateItem();
                shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                shapeLine.LineLocationForMainLine = LineLocation.RightHalf;
                shapeLine.LineSteppingXInStitches = 72;
                shapeLine.LineSteppingYInStitches = 0;
                shapeLine.LineSizeXInStitches = 72;
                shapeLine.LineSizeYInStitches = 0;
                shapeLine.LineSizeXInCm = 24;
                shapeLine.LineSizeYInCm = 0;
                shapeLine.SteppingFactorHandKnitting = 0;
                shapeLine.IsDynamicLineFunction = true;
                shapeLine.GradingPointKey = Key16.Parse("11302");
                shapeLine.Key = Key16.Parse("30200");
                shapeLine.ItemColor = new DataColor("#ffffffa4");
                shapeLine.FadeOut.Width = 0;
                shapeLine.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                shapeLine.StitchLengthBorderWidthFront = 0;
                shapeLine.StitchLengthBorderWidthRear = 0;
                shapeLine.StitchLengthBorderKeyFront = Key16.Empty;
                shapeLine.StitchLengthBorderKeyRear = Key16.Empty;
                singleShape.TableShapeLine.AddOrSet(shapeLine);

                shapeLine = singleShape.TableShapeLine.CreateItem();
                // This is the right-half twin of 30300. Its grading point 11304 is the start of d1
                // and the end of d2's second span.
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
                shapeLine.GradingPointKey = Key16.Parse("11304");
                shapeLine.IsStartForMainLine = true;
                shapeLine.Key = Key16.Parse("30400");
                shapeLine.ItemColor = new DataColor("#ffffffa4");
                shapeLine.FadeOut.Width = 0;
                shapeLine.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                shapeLine.StitchLengthBorderWidthFront = 0;
                shapeLine.StitchLengthBorderWidthRear = 0;
                shapeLine.StitchLengthBorderKeyFront = Key16.Empty;
                shapeLine.StitchLengthBorderKeyRear = Key16.Empty;
                singleShape.TableShapeLine.AddOrSet(shapeLine);

                shapeLine = singleShape.TableShapeLine.CreateItem();
                // The longest side lines are 171 stitches (57 cm), at 11305 on the left and 11306
                // on the right, each with its own color. Together with the 15-stitch lines, each
                // side rises 15 + 171 = 186 stitches, or 62 cm.
                shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                shapeLine.LineSteppingXInStitches = 0;
                shapeLine.LineSteppingYInStitches = 171;
                shapeLine.LineSizeXInStitches = 0;
                shapeLine.LineSizeYInStitches = 171;
                shapeLine.LineSizeXInCm = 0;
                shapeLine.LineSizeYInCm = 57;
                shapeLine.SteppingFactorHandKnitting = 0;
                shapeLine.IsDynamicLineFunction = true;
                shapeLine.GradingPointKey = Key16.Parse("11305");
                shapeLine.Key = Key16.Parse("30500");
                shapeLine.ItemColor = new DataColor("#ff4040e0");
                shapeLine.FadeOut.Width = 0;
                shapeLine.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                shapeLine.StitchLengthBorderWidthFront = 0;
                shapeLine.StitchLengthBorderWidthRear = 0;
                shapeLine.StitchLengthBorderKeyFront = Key16.Empty;
                shapeLine.StitchLengthBorderKeyRear = Key16.Empty;
                singleShape.TableShapeLine.AddOrSet(shapeLine);
                shapeLine = singleShape.TableShapeLine.CreateItem();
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
                shapeLine.GradingPointKey = Key16.Parse("11306");
                shapeLine.Key = Key16.Parse("30600");
                shapeLine.ItemColor = new DataColor("#ff408080");
                shapeLine.FadeOut.Width = 0;
                shapeLine.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                shapeLine.StitchLengthBorderWidthFront = 0;
                shapeLine.StitchLengthBorderWidthRear = 0;
                shapeLine.StitchLengthBorderKeyFront = Key16.Empty;
                shapeLine.StitchLengthBorderKeyRear = Key16.Empty;
                singleShape.TableShapeLine.AddOrSet(shapeLine);
                shapeLine = singleShape.TableShapeLine.CreateItem();
                // The last three lines are the only back lines with an explicit
                // ShapeLineFunctionType, WithoutFunction, and they leave IsDynamicLineFunction
                // unset. 30700, on the left, lists mark 10001.
                shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                shapeLine.LineSteppingXInStitches = -48;
                shapeLine.LineSteppingYInStitches = 0;
                shapeLine.LineSizeXInStitches = -48;
                shapeLine.LineSizeYInStitches = 0;
                shapeLine.LineSizeXInCm = -16;
                shapeLine.LineSizeYInCm = 0;
                shapeLine.SteppingFactorHandKnitting = 0;
                shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                shapeLine.GradingPointKey = Key16.Parse("11307");
                shapeLine.AddShapeMarkKey(new Key16(10001));
                shapeLine.Key = Key16.Parse("30700");
                shapeLine.ItemColor = new DataColor("#ffc04000");
                shapeLine.FadeOut.Width = 0;
                shapeLine.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                shapeLine.StitchLengthBorderWidthFront = 0;
                shapeLine.StitchLengthBorderWidthRear = 0;
                shapeLine.StitchLengthBorderKeyFront = Key16.Empty;
                shapeLine.StitchLengthBorderKeyRear = Key16.Empty;
                singleShape.TableShapeLine.AddOrSet(shapeLine);
                shapeLine = singleShape.TableShapeLine.CreateItem();
                // The right side gets two −48-stitch lines, 30800 at 11308 and 31000 at 11310,
                // against one on the left. In X the right half therefore runs 72 − 48 − 48 = −24
                // stitches, while the left runs 72 − 48 = 24.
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
                shapeLine.GradingPointKey = Key16.Parse("11308");
                shapeLine.Key = Key16.Parse("30800");
                shapeLine.ItemColor = new DataColor("#ff8c632b");
                shapeLine.FadeOut.Width = 0;
                shapeLine.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                shapeLine.StitchLengthBorderWidthFront = 0;
                shapeLine.StitchLengthBorderWidthRear = 0;
                shapeLine.StitchLengthBorderKeyFront = Key16.Empty;
                shapeLine.StitchLengthBorderKeyRear = Key16.Empty;
                singleShape.TableShapeLine.AddOrSet(shapeLine);
                shapeLine = singleShape.TableShapeLine.CreateItem();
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
                shapeLine.GradingPointKey = Key16.Parse("11310");
                // 31000 lists mark 10002, which sits at the start position of its line; mark 10001
                // on 30700 sits at the end position.
                shapeLine.AddShapeMarkKey(new Key16(10002));
                shapeLine.Key = Key16.Parse("31000");
                shapeLine.ItemColor = new DataColor("#ff8c632b");
                shapeLine.FadeOut.Width = 0;
                shapeLine.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                shapeLine.StitchLengthBorderWidthFront = 0;
                shapeLine.StitchLengthBorderWidthRear = 0;
                shapeLine.StitchLengthBorderKeyFront = Key16.Empty;
                shapeLine.StitchLengthBorderKeyRear = Key16.Empty;
                singleShape.TableShapeLine.AddOrSet(shapeLine);

                #region ShapeMark for 65474 = Back
                // Mark key 1 is bound to grading point 65474 rather than to a line, and it uses
                // the same all-sizes origin as that point. Its content kind is a knitting element.
                var shapeMark = singleShape.TableShapeMark.CreateItem();
                shapeMark.GradingPointKey = Key16.Parse("65474");
                shapeMark.MarkContentKind = MarkContentKind.KnittingElement;
                shapeMark.OriginPointAllSizes = OriginKind.GradingAllSizes;
                shapeMark.Key = Key16.Parse("1");
                singleShape.TableShapeMark.AddOrSet(shapeMark);

                // Marks 10001 and 10002 are line-dependent and share the knitting element, the
                // unit offset (0.3, 0.0), the stitch offset (1, 0) and RightTop alignment. They
                // differ only in key and in start versus end position, and each is listed by a
                // different line.
                shapeMark = singleShape.TableShapeMark.CreateItem();
                shapeMark.ShapeMarkKind = ShapeMarkKind.LineDependend;
                shapeMark.PositionAtShapeLine = ShapeMarkLinePos.AtEndPosition;
                shapeMark.KnittingElement = UnionKeKeyOrId.Parse("7818be39-6538-4128-8113-5dd8aca12807");
                shapeMark.OffsetInUnitAtShapeLine = new Position<double>(0.3, 0.0);
                shapeMark.GradingPointKey = Key16.Parse("0");
                shapeMark.OffsetInStitchesAtShapeLine = new Position<int>(1, 0);
                shapeMark.Key = Key16.Parse("10001");
                shapeMark.Alignment = ShapeSideAnchor.RightTop;
                // Each mark is stored in the back shape's TableShapeMark; its key has to equal the
                // key its line passed to AddShapeMarkKey.
                singleShape.TableShapeMark.AddOrSet(shapeMark);

                shapeMark = singleShape.TableShapeMark.CreateItem();
                shapeMark.ShapeMarkKind = ShapeMarkKind.LineDependend;
                shapeMark.PositionAtShapeLine = ShapeMarkLinePos.AtStartPosition;
                shapeMark.KnittingElement = UnionKeKeyOrId.Parse("7818be39-6538-4128-8113-5dd8aca12807");
                shapeMark.OffsetInUnitAtShapeLine = new Position<double>(0.3, 0.0);
                shapeMark.GradingPointKey = Key16.Parse("0");
                shapeMark.OffsetInStitchesAtShapeLine = new Position<int>(1, 0);
                shapeMark.Key = Key16.Parse("10002");
                shapeMark.Alignment = ShapeSideAnchor.RightTop;
                singleShape.TableShapeMark.AddOrSet(shapeMark);
                #endregion

            }
            #endregion
        }
    }
}
