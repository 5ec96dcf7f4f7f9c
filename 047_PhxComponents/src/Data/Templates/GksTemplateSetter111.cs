/*
 * Adds a fixed template to a shape collection that already holds data. It writes one measurement,
 * four formulas, a set of dimensioning items, grading points and two fabric pieces into the
 * grading tables. It then edits the existing shape of fabric piece 52 and creates two new shapes,
 * for fabric pieces 65 and 67, in one shape size. All of it happens in SetTemplateData, in a fixed
 * order: grading tables, then the MeasurementSequence metadata, then the shapes. Shape lines and
 * marks point back by Key16 to grading points defined earlier. The collection must already contain
 * grading point 65483, the size with the repeated GUID, and a piece-52 shape in that size.
 */
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Phx.Components.Data.Templates
{
  /// <summary>
  /// GuidAttribute from System.Runtime.InteropServices fixes the GUID that Type.GUID and COM report
  /// for this class, so the class keeps one identity across builds. It has nothing to do with the
  /// GUID literals inside the method. The class is sealed and has no fields, so each
  /// SetTemplateData call works only on the collection passed to it, and separate calls on one
  /// instance share no state.
  /// </summary>
  [Guid("e909c1cd-1a7f-4b62-93ee-854f2799d2dc")]
  public sealed class GksTemplateSetter111 : IGksTemplateSetter
  {
    /// <summary>
    /// Changes shapeData in place and returns nothing. Nothing here catches or undoes work, so an
    /// exception at a late lookup leaves in place whatever the earlier steps already wrote. Items
    /// refer to each other only by Key16 number, never by object reference. That is why a point,
    /// formula or line can be named before the statement that creates it, and why renumbering
    /// anything means finding every literal that repeats the number.
    /// </summary>
    public void SetTemplateData(IShapeCollection shapeData)
    {
      // The size is chosen by a GUID literal. The same text is repeated for every ShapeSizeId
      // below and for the FirstOrDefault lookup that finds the shape size to edit. All of these
      // must change together. If they drift apart, size-specific grading data lands on one size
      // while the shapes of another size are edited.
      shapeData.Grading.SelectedShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
      // All locals are declared once and reused. Each CreateItem or CreateDependency call
      // overwrites the variable, so after AddOrSet the previous item can only be reached through
      // its table. tableShapeLines, tableShapeMarks, itemShapeLine and itemShapeMark are later
      // rebound from the piece-52 shape to each new shape in turn.
      ITableRefMeasurement tableMeasurement;
      ITableItemRefMeasurement itemMeasurement;
      ITableRefFormula tableFormula;
      ITableItemRefFormula itemFormula;
      ISizeSpecificMeasurementOrFormulaData sizeSpecificMeasurement;
      ITableRefDimensioning tableDimensioning;
      ITableItemRefDimensioning itemDimensioning;
      ISizeSpecificDimensioningData sizeSpecificDimensioning;
      IConcreteDimensioningData concreteDimensioning;
      ITableRefGradingPoint tableGradingPoint;
      ITableItemRefGradingPoint itemGradingPoint;
      IGradingPointDependencyRef dependency;
      ITableRefFabricPiece tableFabricPiece;
      ITableItemRefFabricPiece itemFabricPiece;
      CustomMetaDataItem customMetaData;
      // Bound to the List<Key16> stored under the MeasurementSequence metadata name. It is
      // appended to rather than rebuilt, so entries already in it stay in front of the new one.
      List<Key16> measSequence;
      IShapeSizeData shapeSizeData;
      // Key of an existing line of the piece-52 base element. It is the anchor for the two
      // InsertShapeLineKey calls and is picked by arithmetic on the key value, not by name.
      Key16 markerForShapeLine;
      ITableRefShapeLine tableShapeLines;
      ITableItemRefShapeLine itemShapeLine;
      ITableRefShapeMark tableShapeMarks;
      ITableItemRefShapeMark itemShapeMark;
      // Measurement 5700 is the only measurement item this method creates. Formula 18900 further
      // down subtracts it from measurement 5200, which is not created here and must come from the
      // collection.
      tableMeasurement = shapeData.Grading.TableMeasurement;
      itemMeasurement = tableMeasurement.CreateItem();
      // IsPrintOut is set only on this item. No formula, dimensioning or other table item in the
      // method touches a print flag.
      itemMeasurement.IsPrintOut = true;
      itemMeasurement.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
      // Formula 18900 uses this key twice: as the [M5700] token in its expression and as new
      // Key16(5700) in its reference list. Renumbering the measurement means editing both places.
      itemMeasurement.Key = Key16.Parse("5700");
      itemMeasurement.Description = "gid:{27c87e65-03f1-45f2-a909-0c2ca49123a0}";
      // Size-specific data is created from the item, filled, and then added back with
      // AddSizeSpecificMeasurementOrFormulaData. Every Create…Data call in the method is paired
      // this way before the owning item is passed to AddOrSet.
      sizeSpecificMeasurement = itemMeasurement.CreateSizeSpecificMeasurementOrFormulaData();
      // new Guid(string) and Guid.Parse both parse the same text into equal Guid values, so mixing
      // the two forms, as this method does, still targets the one size chosen above.
      sizeSpecificMeasurement.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
      // 8 cm is the only concrete length in the method. With it, formula 18900 becomes measurement
      // 5200 minus 8; for example, 5200 at 50 gives 42.
      sizeSpecificMeasurement.LengthInCm = 8;
      itemMeasurement.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificMeasurement);
      tableMeasurement.AddOrSet(itemMeasurement);
      // Four formulas follow, keyed 16500, 18200, 18300 and 18900. 16500 is added before 18200 and
      // 18300, even though its expression uses them, because the formulas are linked only by the
      // key numbers written into the expression text.
      tableFormula = shapeData.Grading.TableFormula;
      itemFormula = tableFormula.CreateItem();
      // Doubles the sum of three formulas: 2·(F18200 + F18300 + F17500). For example, 14, 25 and 5
      // give 2·44 = 88. 17500 is not created in this method, so it must already be in the formula
      // table.
      itemFormula.FormulaExpression = "[F18200]*2+[F18300]*2+[F17500]*2";
      // One reference per bracketed F token, in the order the tokens appear in the expression.
      // Every F token in the method is listed with false. The true entries of formula 18900 go
      // with its M tokens.
      itemFormula.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[]
      {
                new UsedMeasurementOrFormulaReference(false, new Key16(18200)),
                new UsedMeasurementOrFormulaReference(false, new Key16(18300)),
                new UsedMeasurementOrFormulaReference(false, new Key16(17500))
      };
      itemFormula.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
      // 16500 is also the FormulaKey of dimensioning item 16565 on fabric piece 65, so this
      // formula is what that dimensioning measures.
      itemFormula.Key = Key16.Parse("16500");
      // Descriptions are stored in the gid:{…} form, like the fabric piece Names further down, not
      // as display text.
      itemFormula.Description = "gid:{23b25722-92bb-448f-9078-2a7b43669c98}";
      sizeSpecificMeasurement = itemFormula.CreateSizeSpecificMeasurementOrFormulaData();
      sizeSpecificMeasurement.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
      // Every formula's size-specific data in this method gets -1 here, while the one measurement
      // above got a concrete 8.
      sizeSpecificMeasurement.LengthInCm = -1;
      itemFormula.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificMeasurement);
      tableFormula.AddOrSet(itemFormula);
      itemFormula = tableFormula.CreateItem();
      // The square-root term is the hypotenuse of a right triangle with legs F16300 and (F16100 −
      // F17900)/2. Half of F17900 is then added and P0.2 subtracted. For example, with 8, 20 and 8
      // the root is sqrt(64 + 36) = 10, plus 4, giving 14 − P0.2.
      itemFormula.FormulaExpression =
          "Sqrt(Pow([F16300],2)+Pow(([F16100]-[F17900])/2,2))+[F17900]/2-[P0.2]";
      // The list mirrors each F token occurrence, so 17900 appears twice because [F17900] appears
      // twice in the expression. The [P0.2] token has no entry. None of 16300, 16100 or 17900 is
      // created in this method.
      itemFormula.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[]
      {
                new UsedMeasurementOrFormulaReference(false, new Key16(16300)),
                new UsedMeasurementOrFormulaReference(false, new Key16(16100)),
                new UsedMeasurementOrFormulaReference(false, new Key16(17900)),
                new UsedMeasurementOrFormulaReference(false, new Key16(17900))
      };
      itemFormula.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
      // 18200 is one of the three addends of formula 16500 and the FormulaKey of dimensioning
      // 18265 on fabric piece 65.
      itemFormula.Key = Key16.Parse("18200");
      itemFormula.Description = "gid:{b319a93d-f588-4c7e-932c-182abff9b6cf}";
      sizeSpecificMeasurement = itemFormula.CreateSizeSpecificMeasurementOrFormulaData();
      sizeSpecificMeasurement.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
      sizeSpecificMeasurement.LengthInCm = -1;
      itemFormula.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificMeasurement);
      tableFormula.AddOrSet(itemFormula);
      itemFormula = tableFormula.CreateItem();
      // Half of formula 16200 plus the P0.1 token. For example, F16200 = 40 gives 20 + P0.1. As in
      // 18200, the P token has no entry in the reference list.
      itemFormula.FormulaExpression = "[F16200]/2+[P0.1]";
      itemFormula.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[]
      {
                new UsedMeasurementOrFormulaReference(false, new Key16(16200))
      };
      itemFormula.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
      // 18300 only feeds formula 16500. No dimensioning item in this method names it as
      // FormulaKey.
      itemFormula.Key = Key16.Parse("18300");
      itemFormula.Description = "gid:{0c75f80a-b397-4da8-998d-f74b41b9a9c0}";
      sizeSpecificMeasurement = itemFormula.CreateSizeSpecificMeasurementOrFormulaData();
      sizeSpecificMeasurement.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
      sizeSpecificMeasurement.LengthInCm = -1;
      itemFormula.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificMeasurement);
      tableFormula.AddOrSet(itemFormula);
      itemFormula = tableFormula.CreateItem();
      // Difference of two measurements. Both reference entries pass true, matching their M prefix,
      // unlike the false entries for F tokens in the other formulas.
      itemFormula.FormulaExpression = "[M5200]-[M5700]";
      itemFormula.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[]
      {
                new UsedMeasurementOrFormulaReference(true, new Key16(5200)),
                new UsedMeasurementOrFormulaReference(true, new Key16(5700))
      };
      itemFormula.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
      // 18900 is appended to the MeasurementSequence metadata further down. It is also the
      // FormulaKey of dimensioning 18967 on fabric piece 67.
      itemFormula.Key = Key16.Parse("18900");
      itemFormula.Description = "gid:{e300289e-f08c-40ba-8acd-85fac4edfe00}";
      sizeSpecificMeasurement = itemFormula.CreateSizeSpecificMeasurementOrFormulaData();
      sizeSpecificMeasurement.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
      sizeSpecificMeasurement.LengthInCm = -1;
      itemFormula.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificMeasurement);
      tableFormula.AddOrSet(itemFormula);
      // Each dimensioning item ties one formula (FormulaKey) or measurement (MeasurementKey) to a
      // fabric piece and to one or more start/end grading-point segments. In every item here, Key
      // equals that formula or measurement key plus the fabric piece key. For example, 16100 + 52
      // = 16152 and 7600 + 65 = 7665.
      tableDimensioning = shapeData.Grading.TableDimensioning;
      itemDimensioning = tableDimensioning.CreateItem();
      // IsHorizontal is set on only some items. Here the segment endpoints 2383 and 2384 are
      // mirror partners that name 2380 as their axis point in the grading-point table below.
      itemDimensioning.IsHorizontal = true;
      itemDimensioning.FabricPieceKey = Key16.Parse("52");
      itemDimensioning.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
      itemDimensioning.Key = Key16.Parse("16152");
      itemDimensioning.FormulaKey = Key16.Parse("16100");
      // For most items, the size-specific dimensioning data carries only the size GUID. Item 16352
      // is the only one that also sets corrections.
      sizeSpecificDimensioning = itemDimensioning.CreateSizeSpecificDimensioningData();
      sizeSpecificDimensioning.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
      itemDimensioning.AddSizeSpecificDimensioningData(sizeSpecificDimensioning);
      // Concrete data gives a segment's two grading-point keys plus Factor and Offset. Factor is 1
      // in every segment of this method, while Offset ranges from -9 to 13.
      concreteDimensioning = itemDimensioning.CreateConcreteDimensioningData();
      concreteDimensioning.StartGradingPointKey = Key16.Parse("2383");
      concreteDimensioning.EndGradingPointKey = Key16.Parse("2384");
      concreteDimensioning.Factor = 1;
      // Several items share one item-level Offset value, but it is set per segment. Items with
      // more than one segment below can carry different offsets on each.
      concreteDimensioning.Offset = 13;
      itemDimensioning.AddConcreteDimensioningData(concreteDimensioning);
      tableDimensioning.AddOrSet(itemDimensioning);
      itemDimensioning = tableDimensioning.CreateItem();
      itemDimensioning.FabricPieceKey = Key16.Parse("52");
      itemDimensioning.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
      itemDimensioning.Key = Key16.Parse("16352");
      itemDimensioning.FormulaKey = Key16.Parse("16300");
      sizeSpecificDimensioning = itemDimensioning.CreateSizeSpecificDimensioningData();
      sizeSpecificDimensioning.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
      // The only correction set in the method, given both in centimetres (0.7) and in stitches (3)
      // for the one size.
      sizeSpecificDimensioning.CorrectionInCm = 0.7;
      sizeSpecificDimensioning.CorrectionInStitches = 3;
      itemDimensioning.AddSizeSpecificDimensioningData(sizeSpecificDimensioning);
      concreteDimensioning = itemDimensioning.CreateConcreteDimensioningData();
      // Runs from 2384 to 2380. 2380 is the axis point named by the mirror pairs 2381/2382,
      // 2383/2384 and 2385/2386.
      concreteDimensioning.StartGradingPointKey = Key16.Parse("2384");
      concreteDimensioning.EndGradingPointKey = Key16.Parse("2380");
      concreteDimensioning.Factor = 1;
      concreteDimensioning.Offset = 0;
      itemDimensioning.AddConcreteDimensioningData(concreteDimensioning);
      tableDimensioning.AddOrSet(itemDimensioning);
      itemDimensioning = tableDimensioning.CreateItem();
      // Fabric piece 51 and grading points 1301, 1345 and 1347 are not created in this method.
      // This item only records their keys.
      itemDimensioning.FabricPieceKey = Key16.Parse("51");
      itemDimensioning.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
      itemDimensioning.Key = Key16.Parse("17351");
      itemDimensioning.FormulaKey = Key16.Parse("17300");
      sizeSpecificDimensioning = itemDimensioning.CreateSizeSpecificDimensioningData();
      sizeSpecificDimensioning.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
      itemDimensioning.AddSizeSpecificDimensioningData(sizeSpecificDimensioning);
      concreteDimensioning = itemDimensioning.CreateConcreteDimensioningData();
      // First of two segments on this item. Each segment gets its own AddConcreteDimensioningData
      // call, and the item goes to its table with AddOrSet only after the last one is added.
      concreteDimensioning.StartGradingPointKey = Key16.Parse("1301");
      concreteDimensioning.EndGradingPointKey = Key16.Parse("1345");
      concreteDimensioning.Factor = 1;
      concreteDimensioning.Offset = -9;
      itemDimensioning.AddConcreteDimensioningData(concreteDimensioning);
      concreteDimensioning = itemDimensioning.CreateConcreteDimensioningData();
      concreteDimensioning.StartGradingPointKey = Key16.Parse("1347");
      // Reverses the direction of the previous segment's shared point: 1301 is the end here and
      // the start above.
      concreteDimensioning.EndGradingPointKey = Key16.Parse("1301");
      concreteDimensioning.Factor = 1;
      concreteDimensioning.Offset = 0;
      itemDimensioning.AddConcreteDimensioningData(concreteDimensioning);
      tableDimensioning.AddOrSet(itemDimensioning);
      itemDimensioning = tableDimensioning.CreateItem();
      itemDimensioning.FabricPieceKey = Key16.Parse("52");
      itemDimensioning.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
      itemDimensioning.Key = Key16.Parse("17252");
      itemDimensioning.FormulaKey = Key16.Parse("17200");
      sizeSpecificDimensioning = itemDimensioning.CreateSizeSpecificDimensioningData();
      sizeSpecificDimensioning.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
      itemDimensioning.AddSizeSpecificDimensioningData(sizeSpecificDimensioning);
      concreteDimensioning = itemDimensioning.CreateConcreteDimensioningData();
      // Four segments, three of them starting at 2301. Of all the endpoints, only 2363, 2383 and
      // 2385 are created in this method; 2301 and 2345 are not.
      concreteDimensioning.StartGradingPointKey = Key16.Parse("2301");
      concreteDimensioning.EndGradingPointKey = Key16.Parse("2345");
      concreteDimensioning.Factor = 1;
      concreteDimensioning.Offset = -9;
      itemDimensioning.AddConcreteDimensioningData(concreteDimensioning);
      concreteDimensioning = itemDimensioning.CreateConcreteDimensioningData();
      // Here 2363 is the start and 2301 the end, the reverse of the other three segments, and the
      // offset is 0 instead of -9.
      concreteDimensioning.StartGradingPointKey = Key16.Parse("2363");
      concreteDimensioning.EndGradingPointKey = Key16.Parse("2301");
      concreteDimensioning.Factor = 1;
      concreteDimensioning.Offset = 0;
      itemDimensioning.AddConcreteDimensioningData(concreteDimensioning);
      concreteDimensioning = itemDimensioning.CreateConcreteDimensioningData();
      concreteDimensioning.StartGradingPointKey = Key16.Parse("2301");
      concreteDimensioning.EndGradingPointKey = Key16.Parse("2383");
      concreteDimensioning.Factor = 1;
      concreteDimensioning.Offset = -9;
      itemDimensioning.AddConcreteDimensioningData(concreteDimensioning);
      concreteDimensioning = itemDimensioning.CreateConcreteDimensioningData();
      concreteDimensioning.StartGradingPointKey = Key16.Parse("2301");
      concreteDimensioning.EndGradingPointKey = Key16.Parse("2385");
      concreteDimensioning.Factor = 1;
      concreteDimensioning.Offset = -9;
      itemDimensioning.AddConcreteDimensioningData(concreteDimensioning);
      tableDimensioning.AddOrSet(itemDimensioning);
      itemDimensioning = tableDimensioning.CreateItem();
      itemDimensioning.IsHorizontal = true;
      itemDimensioning.FabricPieceKey = Key16.Parse("52");
      itemDimensioning.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
      // Formula 17900 measured horizontally between 2381 and 2382, the first of the three mirror
      // pairs about 2380, with offset 10.
      itemDimensioning.Key = Key16.Parse("17952");
      itemDimensioning.FormulaKey = Key16.Parse("17900");
      sizeSpecificDimensioning = itemDimensioning.CreateSizeSpecificDimensioningData();
      sizeSpecificDimensioning.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
      itemDimensioning.AddSizeSpecificDimensioningData(sizeSpecificDimensioning);
      concreteDimensioning = itemDimensioning.CreateConcreteDimensioningData();
      concreteDimensioning.StartGradingPointKey = Key16.Parse("2381");
      concreteDimensioning.EndGradingPointKey = Key16.Parse("2382");
      concreteDimensioning.Factor = 1;
      concreteDimensioning.Offset = 10;
      itemDimensioning.AddConcreteDimensioningData(concreteDimensioning);
      tableDimensioning.AddOrSet(itemDimensioning);
      itemDimensioning = tableDimensioning.CreateItem();
      itemDimensioning.IsHorizontal = true;
      itemDimensioning.FabricPieceKey = Key16.Parse("52");
      itemDimensioning.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
      // First measurement-based item. It sets MeasurementKey 7500 instead of a FormulaKey, and its
      // key follows the same sum, 7500 + 52 = 7552.
      itemDimensioning.Key = Key16.Parse("7552");
      itemDimensioning.MeasurementKey = Key16.Parse("7500");
      sizeSpecificDimensioning = itemDimensioning.CreateSizeSpecificDimensioningData();
      sizeSpecificDimensioning.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
      itemDimensioning.AddSizeSpecificDimensioningData(sizeSpecificDimensioning);
      concreteDimensioning = itemDimensioning.CreateConcreteDimensioningData();
      // Ends at 2346, which is not created here, unlike the start point 2384. This is a horizontal
      // item whose endpoints are not a mirror pair.
      concreteDimensioning.StartGradingPointKey = Key16.Parse("2384");
      concreteDimensioning.EndGradingPointKey = Key16.Parse("2346");
      concreteDimensioning.Factor = 1;
      concreteDimensioning.Offset = 3;
      itemDimensioning.AddConcreteDimensioningData(concreteDimensioning);
      tableDimensioning.AddOrSet(itemDimensioning);
      itemDimensioning = tableDimensioning.CreateItem();
      // First item on fabric piece 65. Its endpoints 15304 and 15306 are among the twelve grading
      // points created for that piece below.
      itemDimensioning.FabricPieceKey = Key16.Parse("65");
      itemDimensioning.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
      itemDimensioning.Key = Key16.Parse("7665");
      itemDimensioning.MeasurementKey = Key16.Parse("7600");
      sizeSpecificDimensioning = itemDimensioning.CreateSizeSpecificDimensioningData();
      sizeSpecificDimensioning.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
      itemDimensioning.AddSizeSpecificDimensioningData(sizeSpecificDimensioning);
      concreteDimensioning = itemDimensioning.CreateConcreteDimensioningData();
      concreteDimensioning.StartGradingPointKey = Key16.Parse("15304");
      concreteDimensioning.EndGradingPointKey = Key16.Parse("15306");
      concreteDimensioning.Factor = 1;
      concreteDimensioning.Offset = 5;
      itemDimensioning.AddConcreteDimensioningData(concreteDimensioning);
      tableDimensioning.AddOrSet(itemDimensioning);
      itemDimensioning = tableDimensioning.CreateItem();
      itemDimensioning.IsHorizontal = true;
      itemDimensioning.FabricPieceKey = Key16.Parse("65");
      itemDimensioning.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
      // Formula 16500 (the doubled sum) on piece 65, measured over the three mirror pairs
      // 15301/15302, 15303/15304 and 15305/15306 with offsets -4, 6 and 10.
      itemDimensioning.Key = Key16.Parse("16565");
      itemDimensioning.FormulaKey = Key16.Parse("16500");
      sizeSpecificDimensioning = itemDimensioning.CreateSizeSpecificDimensioningData();
      sizeSpecificDimensioning.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
      itemDimensioning.AddSizeSpecificDimensioningData(sizeSpecificDimensioning);
      concreteDimensioning = itemDimensioning.CreateConcreteDimensioningData();
      concreteDimensioning.StartGradingPointKey = Key16.Parse("15301");
      concreteDimensioning.EndGradingPointKey = Key16.Parse("15302");
      concreteDimensioning.Factor = 1;
      concreteDimensioning.Offset = -4;
      itemDimensioning.AddConcreteDimensioningData(concreteDimensioning);
      concreteDimensioning = itemDimensioning.CreateConcreteDimensioningData();
      concreteDimensioning.StartGradingPointKey = Key16.Parse("15303");
      concreteDimensioning.EndGradingPointKey = Key16.Parse("15304");
      concreteDimensioning.Factor = 1;
      concreteDimensioning.Offset = 6;
      itemDimensioning.AddConcreteDimensioningData(concreteDimensioning);
      concreteDimensioning = itemDimensioning.CreateConcreteDimensioningData();
      concreteDimensioning.StartGradingPointKey = Key16.Parse("15305");
      concreteDimensioning.EndGradingPointKey = Key16.Parse("15306");
      concreteDimensioning.Factor = 1;
      concreteDimensioning.Offset = 10;
      itemDimensioning.AddConcreteDimensioningData(concreteDimensioning);
      tableDimensioning.AddOrSet(itemDimensioning);
      itemDimensioning = tableDimensioning.CreateItem();
      itemDimensioning.FabricPieceKey = Key16.Parse("65");
      itemDimensioning.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
      // Six segments, each starting at 15301 with offset -4, ending at 15305, 15307, 15308, 15309,
      // 15310 and 15311 in turn. 15312 is not an endpoint of any segment here.
      itemDimensioning.Key = Key16.Parse("6265");
      itemDimensioning.MeasurementKey = Key16.Parse("6200");
      sizeSpecificDimensioning = itemDimensioning.CreateSizeSpecificDimensioningData();
      sizeSpecificDimensioning.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
      itemDimensioning.AddSizeSpecificDimensioningData(sizeSpecificDimensioning);
      concreteDimensioning = itemDimensioning.CreateConcreteDimensioningData();
      concreteDimensioning.StartGradingPointKey = Key16.Parse("15301");
      concreteDimensioning.EndGradingPointKey = Key16.Parse("15305");
      concreteDimensioning.Factor = 1;
      concreteDimensioning.Offset = -4;
      itemDimensioning.AddConcreteDimensioningData(concreteDimensioning);
      concreteDimensioning = itemDimensioning.CreateConcreteDimensioningData();
      concreteDimensioning.StartGradingPointKey = Key16.Parse("15301");
      concreteDimensioning.EndGradingPointKey = Key16.Parse("15307");
      concreteDimensioning.Factor = 1;
      concreteDimensioning.Offset = -4;
      itemDimensioning.AddConcreteDimensioningData(concreteDimensioning);
      concreteDimensioning = itemDimensioning.CreateConcreteDimensioningData();
      concreteDimensioning.StartGradingPointKey = Key16.Parse("15301");
      concreteDimensioning.EndGradingPointKey = Key16.Parse("15308");
      concreteDimensioning.Factor = 1;
      concreteDimensioning.Offset = -4;
      itemDimensioning.AddConcreteDimensioningData(concreteDimensioning);
      concreteDimensioning = itemDimensioning.CreateConcreteDimensioningData();
      concreteDimensioning.StartGradingPointKey = Key16.Parse("15301");
      concreteDimensioning.EndGradingPointKey = Key16.Parse("15309");
      concreteDimensioning.Factor = 1;
      concreteDimensioning.Offset = -4;
      itemDimensioning.AddConcreteDimensioningData(concreteDimensioning);
      concreteDimensioning = itemDimensioning.CreateConcreteDimensioningData();
      concreteDimensioning.StartGradingPointKey = Key16.Parse("15301");
      concreteDimensioning.EndGradingPointKey = Key16.Parse("15310");
      concreteDimensioning.Factor = 1;
      concreteDimensioning.Offset = -4;
      itemDimensioning.AddConcreteDimensioningData(concreteDimensioning);
      concreteDimensioning = itemDimensioning.CreateConcreteDimensioningData();
      concreteDimensioning.StartGradingPointKey = Key16.Parse("15301");
      concreteDimensioning.EndGradingPointKey = Key16.Parse("15311");
      concreteDimensioning.Factor = 1;
      concreteDimensioning.Offset = -4;
      itemDimensioning.AddConcreteDimensioningData(concreteDimensioning);
      tableDimensioning.AddOrSet(itemDimensioning);
      itemDimensioning = tableDimensioning.CreateItem();
      itemDimensioning.IsHorizontal = true;
      itemDimensioning.FabricPieceKey = Key16.Parse("65");
      itemDimensioning.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
      // Formula 18200 measured horizontally from 15305 to 15307 with offset 1.5. The two points
      // are not a mirror pair.
      itemDimensioning.Key = Key16.Parse("18265");
      itemDimensioning.FormulaKey = Key16.Parse("18200");
      sizeSpecificDimensioning = itemDimensioning.CreateSizeSpecificDimensioningData();
      sizeSpecificDimensioning.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
      itemDimensioning.AddSizeSpecificDimensioningData(sizeSpecificDimensioning);
      concreteDimensioning = itemDimensioning.CreateConcreteDimensioningData();
      concreteDimensioning.StartGradingPointKey = Key16.Parse("15305");
      concreteDimensioning.EndGradingPointKey = Key16.Parse("15307");
      concreteDimensioning.Factor = 1;
      concreteDimensioning.Offset = 1.5;
      itemDimensioning.AddConcreteDimensioningData(concreteDimensioning);
      tableDimensioning.AddOrSet(itemDimensioning);
      itemDimensioning = tableDimensioning.CreateItem();
      itemDimensioning.IsHorizontal = true;
      itemDimensioning.FabricPieceKey = Key16.Parse("65");
      itemDimensioning.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
      itemDimensioning.Key = Key16.Parse("17565");
      // Formula 17500, also an addend of 16500, measured horizontally from 15307 to 15309 with the
      // same 1.5 offset.
      itemDimensioning.FormulaKey = Key16.Parse("17500");
      sizeSpecificDimensioning = itemDimensioning.CreateSizeSpecificDimensioningData();
      sizeSpecificDimensioning.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
      itemDimensioning.AddSizeSpecificDimensioningData(sizeSpecificDimensioning);
      concreteDimensioning = itemDimensioning.CreateConcreteDimensioningData();
      concreteDimensioning.StartGradingPointKey = Key16.Parse("15307");
      concreteDimensioning.EndGradingPointKey = Key16.Parse("15309");
      concreteDimensioning.Factor = 1;
      concreteDimensioning.Offset = 1.5;
      itemDimensioning.AddConcreteDimensioningData(concreteDimensioning);
      tableDimensioning.AddOrSet(itemDimensioning);
      itemDimensioning = tableDimensioning.CreateItem();
      // Piece 67 reuses measurement 7600 under its own key, 7600 + 67 = 7667. The segment runs
      // from 17306 to 17304 with offset 5, the same offset as item 7665 on piece 65.
      itemDimensioning.FabricPieceKey = Key16.Parse("67");
      itemDimensioning.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
      itemDimensioning.Key = Key16.Parse("7667");
      itemDimensioning.MeasurementKey = Key16.Parse("7600");
      sizeSpecificDimensioning = itemDimensioning.CreateSizeSpecificDimensioningData();
      sizeSpecificDimensioning.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
      itemDimensioning.AddSizeSpecificDimensioningData(sizeSpecificDimensioning);
      concreteDimensioning = itemDimensioning.CreateConcreteDimensioningData();
      concreteDimensioning.StartGradingPointKey = Key16.Parse("17306");
      concreteDimensioning.EndGradingPointKey = Key16.Parse("17304");
      concreteDimensioning.Factor = 1;
      concreteDimensioning.Offset = 5;
      itemDimensioning.AddConcreteDimensioningData(concreteDimensioning);
      tableDimensioning.AddOrSet(itemDimensioning);
      itemDimensioning = tableDimensioning.CreateItem();
      itemDimensioning.IsHorizontal = true;
      itemDimensioning.FabricPieceKey = Key16.Parse("67");
      itemDimensioning.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
      itemDimensioning.Key = Key16.Parse("18967");
      // Formula 18900 (M5200 − M5700) on piece 67, over its three mirror pairs 17301/17302,
      // 17303/17304 and 17305/17306, with offsets -4, 4 and 8.
      itemDimensioning.FormulaKey = Key16.Parse("18900");
      sizeSpecificDimensioning = itemDimensioning.CreateSizeSpecificDimensioningData();
      sizeSpecificDimensioning.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
      itemDimensioning.AddSizeSpecificDimensioningData(sizeSpecificDimensioning);
      concreteDimensioning = itemDimensioning.CreateConcreteDimensioningData();
      concreteDimensioning.StartGradingPointKey = Key16.Parse("17301");
      concreteDimensioning.EndGradingPointKey = Key16.Parse("17302");
      concreteDimensioning.Factor = 1;
      concreteDimensioning.Offset = -4;
      itemDimensioning.AddConcreteDimensioningData(concreteDimensioning);
      concreteDimensioning = itemDimensioning.CreateConcreteDimensioningData();
      concreteDimensioning.StartGradingPointKey = Key16.Parse("17303");
      concreteDimensioning.EndGradingPointKey = Key16.Parse("17304");
      concreteDimensioning.Factor = 1;
      concreteDimensioning.Offset = 4;
      itemDimensioning.AddConcreteDimensioningData(concreteDimensioning);
      concreteDimensioning = itemDimensioning.CreateConcreteDimensioningData();
      concreteDimensioning.StartGradingPointKey = Key16.Parse("17305");
      concreteDimensioning.EndGradingPointKey = Key16.Parse("17306");
      concreteDimensioning.Factor = 1;
      concreteDimensioning.Offset = 8;
      itemDimensioning.AddConcreteDimensioningData(concreteDimensioning);
      tableDimensioning.AddOrSet(itemDimensioning);
      itemDimensioning = tableDimensioning.CreateItem();
      itemDimensioning.FabricPieceKey = Key16.Parse("67");
      itemDimensioning.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
      // Counterpart of item 6265 for piece 67. It has three segments from 17301 instead of six
      // from 15301, in step with piece 67 having four point pairs against six on piece 65.
      itemDimensioning.Key = Key16.Parse("6267");
      itemDimensioning.MeasurementKey = Key16.Parse("6200");
      sizeSpecificDimensioning = itemDimensioning.CreateSizeSpecificDimensioningData();
      sizeSpecificDimensioning.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
      itemDimensioning.AddSizeSpecificDimensioningData(sizeSpecificDimensioning);
      concreteDimensioning = itemDimensioning.CreateConcreteDimensioningData();
      concreteDimensioning.StartGradingPointKey = Key16.Parse("17301");
      concreteDimensioning.EndGradingPointKey = Key16.Parse("17305");
      concreteDimensioning.Factor = 1;
      concreteDimensioning.Offset = -4;
      itemDimensioning.AddConcreteDimensioningData(concreteDimensioning);
      concreteDimensioning = itemDimensioning.CreateConcreteDimensioningData();
      concreteDimensioning.StartGradingPointKey = Key16.Parse("17301");
      concreteDimensioning.EndGradingPointKey = Key16.Parse("17307");
      concreteDimensioning.Factor = 1;
      concreteDimensioning.Offset = -4;
      itemDimensioning.AddConcreteDimensioningData(concreteDimensioning);
      concreteDimensioning = itemDimensioning.CreateConcreteDimensioningData();
      concreteDimensioning.StartGradingPointKey = Key16.Parse("17301");
      concreteDimensioning.EndGradingPointKey = Key16.Parse("17308");
      concreteDimensioning.Factor = 1;
      concreteDimensioning.Offset = -4;
      itemDimensioning.AddConcreteDimensioningData(concreteDimensioning);
      tableDimensioning.AddOrSet(itemDimensioning);
      // Grading points are tied together by dependencies. A Mirror dependency names a partner
      // point and sometimes an axis point. A Position dependency names another point. An Axis
      // dependency names two points. Points for piece 52 come first, then piece 65, then piece 67.
      tableGradingPoint = shapeData.Grading.TableGradingPoint;
      itemGradingPoint = tableGradingPoint.CreateItem();
      itemGradingPoint.FabricPieceKey = Key16.Parse("52");
      // 2363 and 2364 each name the other in a Mirror dependency, which makes them a pair. No
      // KindMirrorGradingPointAxis is set for them, unlike the 2381–2386 pairs that name 2380.
      dependency = itemGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
      dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
      dependency.KindMirrorGradingPointMirrored = Key16.Parse("2364");
      itemGradingPoint.AddDependency(dependency);
      dependency = itemGradingPoint.CreateDependency(GradingPointDependendyKind.Position);
      dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
      // Vertical-axis Position link to 65483. Further down, 65483 gets a matching vertical link
      // back to 2363.
      dependency.KindPositionGradingPoint = Key16.Parse("65483");
      itemGradingPoint.AddDependency(dependency);
      itemGradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
      itemGradingPoint.Key = Key16.Parse("2363");
      tableGradingPoint.AddOrSet(itemGradingPoint);
      itemGradingPoint = tableGradingPoint.CreateItem();
      itemGradingPoint.FabricPieceKey = Key16.Parse("52");
      dependency = itemGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
      dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
      dependency.KindMirrorGradingPointMirrored = Key16.Parse("2363");
      itemGradingPoint.AddDependency(dependency);
      itemGradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
      // 2364 carries only the Mirror link back to 2363. It has no Position dependency of its own.
      itemGradingPoint.Key = Key16.Parse("2364");
      tableGradingPoint.AddOrSet(itemGradingPoint);
      itemGradingPoint = tableGradingPoint.CreateItem();
      itemGradingPoint.FabricPieceKey = Key16.Parse("52");
      dependency = itemGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
      dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
      dependency.KindMirrorGradingPointMirrored = Key16.Parse("2362");
      itemGradingPoint.AddDependency(dependency);
      dependency = itemGradingPoint.CreateDependency(GradingPointDependendyKind.Position);
      // 2361 links to 65483 on the horizontal axis, where 2363 used the vertical one. 65483 is
      // later given the reverse links: horizontal to 2361 and vertical to 2363.
      dependency.Orientation = GradingPointDependencyOrientation.OnHorizontalAxis;
      dependency.KindPositionGradingPoint = Key16.Parse("65483");
      itemGradingPoint.AddDependency(dependency);
      itemGradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
      itemGradingPoint.Key = Key16.Parse("2361");
      tableGradingPoint.AddOrSet(itemGradingPoint);
      itemGradingPoint = tableGradingPoint.CreateItem();
      itemGradingPoint.FabricPieceKey = Key16.Parse("52");
      dependency = itemGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
      dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
      dependency.KindMirrorGradingPointMirrored = Key16.Parse("2361");
      itemGradingPoint.AddDependency(dependency);
      itemGradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
      itemGradingPoint.Key = Key16.Parse("2362");
      tableGradingPoint.AddOrSet(itemGradingPoint);
      itemGradingPoint = tableGradingPoint.CreateItem();
      itemGradingPoint.FabricPieceKey = Key16.Parse("52");
      itemGradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
      // 2380 is the axis point named by the three mirror pairs below. It has OriginKind.Shipping,
      // the same origin kind as the free shape mark placed on it.
      itemGradingPoint.Key = Key16.Parse("2380");
      itemGradingPoint.OriginKind = OriginKind.Shipping;
      tableGradingPoint.AddOrSet(itemGradingPoint);
      // Three Axis dependencies, one per mirror pair (2381/2382, 2383/2384, 2385/2386), all on the
      // vertical axis. The six points are named by key before their items are created below.
      dependency = itemGradingPoint.CreateDependency(GradingPointDependendyKind.Axis);
      dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
      dependency.KindAxisGradingPoint1 = Key16.Parse("2381");
      dependency.KindAxisGradingPoint2 = Key16.Parse("2382");
      itemGradingPoint.AddDependency(dependency);
      dependency = itemGradingPoint.CreateDependency(GradingPointDependendyKind.Axis);
      dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
      dependency.KindAxisGradingPoint1 = Key16.Parse("2383");
      dependency.KindAxisGradingPoint2 = Key16.Parse("2384");
      itemGradingPoint.AddDependency(dependency);
      dependency = itemGradingPoint.CreateDependency(GradingPointDependendyKind.Axis);
      dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
      dependency.KindAxisGradingPoint1 = Key16.Parse("2385");
      dependency.KindAxisGradingPoint2 = Key16.Parse("2386");
      itemGradingPoint.AddDependency(dependency);
      // Vertical Position link to 65483, which in turn gets a vertical link back to 2380 once it
      // is fetched from the table.
      dependency = itemGradingPoint.CreateDependency(GradingPointDependendyKind.Position);
      dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
      dependency.KindPositionGradingPoint = Key16.Parse("65483");
      itemGradingPoint.AddDependency(dependency);
      // Horizontal Position tied to 2381, which in turn links its horizontal position back to
      // 2380.
      dependency = itemGradingPoint.CreateDependency(GradingPointDependendyKind.Position);
      dependency.Orientation = GradingPointDependencyOrientation.OnHorizontalAxis;
      dependency.KindPositionGradingPoint = Key16.Parse("2381");
      itemGradingPoint.AddDependency(dependency);
      // 65483 is looked up by key instead of created. Nothing in this method adds it, so the table
      // passed in must already hold it. Its three new Position dependencies point back at 2380 and
      // 2363 (vertical) and 2361 (horizontal). The item is not passed to AddOrSet again.
      itemGradingPoint = tableGradingPoint[Key16.Parse("65483")];
      dependency = itemGradingPoint.CreateDependency(GradingPointDependendyKind.Position);
      dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
      dependency.KindPositionGradingPoint = Key16.Parse("2380");
      itemGradingPoint.AddDependency(dependency);
      dependency = itemGradingPoint.CreateDependency(GradingPointDependendyKind.Position);
      dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
      dependency.KindPositionGradingPoint = Key16.Parse("2363");
      itemGradingPoint.AddDependency(dependency);
      dependency = itemGradingPoint.CreateDependency(GradingPointDependendyKind.Position);
      dependency.Orientation = GradingPointDependencyOrientation.OnHorizontalAxis;
      dependency.KindPositionGradingPoint = Key16.Parse("2361");
      itemGradingPoint.AddDependency(dependency);
      itemGradingPoint = tableGradingPoint.CreateItem();
      itemGradingPoint.FabricPieceKey = Key16.Parse("52");
      dependency = itemGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
      dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
      dependency.KindMirrorGradingPointMirrored = Key16.Parse("2382");
      // From here on, each mirror pair names 2380 as its axis point. Every pair is written as two
      // items that name each other, so 2381 points at 2382 and 2382 back at 2381.
      dependency.KindMirrorGradingPointAxis = Key16.Parse("2380");
      itemGradingPoint.AddDependency(dependency);
      dependency = itemGradingPoint.CreateDependency(GradingPointDependendyKind.Position);
      dependency.Orientation = GradingPointDependencyOrientation.OnHorizontalAxis;
      // Only 2381 of this pair also gets a horizontal Position link to 2380. It closes the loop
      // with 2380's horizontal link to 2381.
      dependency.KindPositionGradingPoint = Key16.Parse("2380");
      itemGradingPoint.AddDependency(dependency);
      itemGradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
      itemGradingPoint.Key = Key16.Parse("2381");
      tableGradingPoint.AddOrSet(itemGradingPoint);
      itemGradingPoint = tableGradingPoint.CreateItem();
      itemGradingPoint.FabricPieceKey = Key16.Parse("52");
      dependency = itemGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
      dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
      dependency.KindMirrorGradingPointMirrored = Key16.Parse("2381");
      dependency.KindMirrorGradingPointAxis = Key16.Parse("2380");
      itemGradingPoint.AddDependency(dependency);
      itemGradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
      itemGradingPoint.Key = Key16.Parse("2382");
      tableGradingPoint.AddOrSet(itemGradingPoint);
      itemGradingPoint = tableGradingPoint.CreateItem();
      itemGradingPoint.FabricPieceKey = Key16.Parse("52");
      dependency = itemGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
      dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
      dependency.KindMirrorGradingPointMirrored = Key16.Parse("2384");
      dependency.KindMirrorGradingPointAxis = Key16.Parse("2380");
      itemGradingPoint.AddDependency(dependency);
      itemGradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
      itemGradingPoint.Key = Key16.Parse("2383");
      tableGradingPoint.AddOrSet(itemGradingPoint);
      itemGradingPoint = tableGradingPoint.CreateItem();
      itemGradingPoint.FabricPieceKey = Key16.Parse("52");
      dependency = itemGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
      dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
      dependency.KindMirrorGradingPointMirrored = Key16.Parse("2383");
      dependency.KindMirrorGradingPointAxis = Key16.Parse("2380");
      itemGradingPoint.AddDependency(dependency);
      itemGradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
      itemGradingPoint.Key = Key16.Parse("2384");
      tableGradingPoint.AddOrSet(itemGradingPoint);
      itemGradingPoint = tableGradingPoint.CreateItem();
      itemGradingPoint.FabricPieceKey = Key16.Parse("52");
      dependency = itemGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
      dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
      dependency.KindMirrorGradingPointMirrored = Key16.Parse("2386");
      dependency.KindMirrorGradingPointAxis = Key16.Parse("2380");
      itemGradingPoint.AddDependency(dependency);
      itemGradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
      itemGradingPoint.Key = Key16.Parse("2385");
      tableGradingPoint.AddOrSet(itemGradingPoint);
      itemGradingPoint = tableGradingPoint.CreateItem();
      itemGradingPoint.FabricPieceKey = Key16.Parse("52");
      dependency = itemGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
      dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
      dependency.KindMirrorGradingPointMirrored = Key16.Parse("2385");
      dependency.KindMirrorGradingPointAxis = Key16.Parse("2380");
      itemGradingPoint.AddDependency(dependency);
      itemGradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
      itemGradingPoint.Key = Key16.Parse("2386");
      tableGradingPoint.AddOrSet(itemGradingPoint);
      // Piece 65 starts with origin point 65470 (OriginKind.Face), positioned on 15301. 15301
      // positions back on 65470, and mark 1 of the new piece-65 shape sits on 65470.
      itemGradingPoint = tableGradingPoint.CreateItem();
      itemGradingPoint.FabricPieceKey = Key16.Parse("65");
      itemGradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
      itemGradingPoint.OriginKind = OriginKind.Face;
      dependency = itemGradingPoint.CreateDependency(GradingPointDependendyKind.Position);
      // No Orientation is assigned to this Position dependency or to the one on 15301, unlike
      // every Position dependency of piece 52.
      dependency.KindPositionGradingPoint = Key16.Parse("15301");
      itemGradingPoint.AddDependency(dependency);
      itemGradingPoint.Key = Key16.Parse("65470");
      tableGradingPoint.AddOrSet(itemGradingPoint);
      itemGradingPoint = tableGradingPoint.CreateItem();
      itemGradingPoint.FabricPieceKey = Key16.Parse("65");
      // 15301 and 15302 are a pair. Piece 65 has six such pairs, from 15301/15302 up to
      // 15311/15312, and none names an axis point.
      dependency = itemGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
      dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
      dependency.KindMirrorGradingPointMirrored = Key16.Parse("15302");
      itemGradingPoint.AddDependency(dependency);
      itemGradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
      dependency = itemGradingPoint.CreateDependency(GradingPointDependendyKind.Position);
      dependency.KindPositionGradingPoint = Key16.Parse("65470");
      itemGradingPoint.AddDependency(dependency);
      itemGradingPoint.Key = Key16.Parse("15301");
      tableGradingPoint.AddOrSet(itemGradingPoint);
      itemGradingPoint = tableGradingPoint.CreateItem();
      itemGradingPoint.FabricPieceKey = Key16.Parse("65");
      dependency = itemGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
      dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
      dependency.KindMirrorGradingPointMirrored = Key16.Parse("15304");
      itemGradingPoint.AddDependency(dependency);
      itemGradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
      itemGradingPoint.Key = Key16.Parse("15303");
      tableGradingPoint.AddOrSet(itemGradingPoint);
      itemGradingPoint = tableGradingPoint.CreateItem();
      itemGradingPoint.FabricPieceKey = Key16.Parse("65");
      dependency = itemGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
      dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
      dependency.KindMirrorGradingPointMirrored = Key16.Parse("15301");
      itemGradingPoint.AddDependency(dependency);
      itemGradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
      itemGradingPoint.Key = Key16.Parse("15302");
      tableGradingPoint.AddOrSet(itemGradingPoint);
      itemGradingPoint = tableGradingPoint.CreateItem();
      itemGradingPoint.FabricPieceKey = Key16.Parse("65");
      dependency = itemGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
      dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
      dependency.KindMirrorGradingPointMirrored = Key16.Parse("15303");
      itemGradingPoint.AddDependency(dependency);
      itemGradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
      itemGradingPoint.Key = Key16.Parse("15304");
      tableGradingPoint.AddOrSet(itemGradingPoint);
      itemGradingPoint = tableGradingPoint.CreateItem();
      itemGradingPoint.FabricPieceKey = Key16.Parse("65");
      dependency = itemGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
      dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
      dependency.KindMirrorGradingPointMirrored = Key16.Parse("15306");
      itemGradingPoint.AddDependency(dependency);
      itemGradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
      itemGradingPoint.Key = Key16.Parse("15305");
      tableGradingPoint.AddOrSet(itemGradingPoint);
      itemGradingPoint = tableGradingPoint.CreateItem();
      itemGradingPoint.FabricPieceKey = Key16.Parse("65");
      dependency = itemGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
      dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
      dependency.KindMirrorGradingPointMirrored = Key16.Parse("15305");
      itemGradingPoint.AddDependency(dependency);
      itemGradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
      itemGradingPoint.Key = Key16.Parse("15306");
      tableGradingPoint.AddOrSet(itemGradingPoint);
      itemGradingPoint = tableGradingPoint.CreateItem();
      itemGradingPoint.FabricPieceKey = Key16.Parse("65");
      dependency = itemGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
      dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
      dependency.KindMirrorGradingPointMirrored = Key16.Parse("15308");
      itemGradingPoint.AddDependency(dependency);
      itemGradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
      itemGradingPoint.Key = Key16.Parse("15307");
      tableGradingPoint.AddOrSet(itemGradingPoint);
      itemGradingPoint = tableGradingPoint.CreateItem();
      itemGradingPoint.FabricPieceKey = Key16.Parse("65");
      dependency = itemGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
      dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
      dependency.KindMirrorGradingPointMirrored = Key16.Parse("15307");
      itemGradingPoint.AddDependency(dependency);
      itemGradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
      itemGradingPoint.Key = Key16.Parse("15308");
      tableGradingPoint.AddOrSet(itemGradingPoint);
      itemGradingPoint = tableGradingPoint.CreateItem();
      itemGradingPoint.FabricPieceKey = Key16.Parse("65");
      dependency = itemGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
      dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
      dependency.KindMirrorGradingPointMirrored = Key16.Parse("15310");
      itemGradingPoint.AddDependency(dependency);
      itemGradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
      itemGradingPoint.Key = Key16.Parse("15309");
      tableGradingPoint.AddOrSet(itemGradingPoint);
      itemGradingPoint = tableGradingPoint.CreateItem();
      itemGradingPoint.FabricPieceKey = Key16.Parse("65");
      dependency = itemGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
      dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
      dependency.KindMirrorGradingPointMirrored = Key16.Parse("15309");
      itemGradingPoint.AddDependency(dependency);
      itemGradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
      itemGradingPoint.Key = Key16.Parse("15310");
      tableGradingPoint.AddOrSet(itemGradingPoint);
      // 15311/15312 carry the last pair of lines, 31100/31200, which have no marks attached.
      itemGradingPoint = tableGradingPoint.CreateItem();
      itemGradingPoint.FabricPieceKey = Key16.Parse("65");
      dependency = itemGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
      dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
      dependency.KindMirrorGradingPointMirrored = Key16.Parse("15312");
      itemGradingPoint.AddDependency(dependency);
      itemGradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
      itemGradingPoint.Key = Key16.Parse("15311");
      tableGradingPoint.AddOrSet(itemGradingPoint);
      itemGradingPoint = tableGradingPoint.CreateItem();
      itemGradingPoint.FabricPieceKey = Key16.Parse("65");
      dependency = itemGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
      dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
      dependency.KindMirrorGradingPointMirrored = Key16.Parse("15311");
      itemGradingPoint.AddDependency(dependency);
      itemGradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
      itemGradingPoint.Key = Key16.Parse("15312");
      tableGradingPoint.AddOrSet(itemGradingPoint);
      // Piece 67 repeats the pattern: origin 65468 with Face origin positioned on 17301, 17301
      // positioned back on 65468, then four mirror pairs 17301/17302 to 17307/17308.
      itemGradingPoint = tableGradingPoint.CreateItem();
      itemGradingPoint.FabricPieceKey = Key16.Parse("67");
      itemGradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
      itemGradingPoint.OriginKind = OriginKind.Face;
      dependency = itemGradingPoint.CreateDependency(GradingPointDependendyKind.Position);
      dependency.KindPositionGradingPoint = Key16.Parse("17301");
      itemGradingPoint.AddDependency(dependency);
      itemGradingPoint.Key = Key16.Parse("65468");
      tableGradingPoint.AddOrSet(itemGradingPoint);
      // As with 15301, this point has both a Mirror link to its partner and an unoriented Position
      // link to the piece's origin point.
      itemGradingPoint = tableGradingPoint.CreateItem();
      itemGradingPoint.FabricPieceKey = Key16.Parse("67");
      dependency = itemGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
      dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
      dependency.KindMirrorGradingPointMirrored = Key16.Parse("17302");
      itemGradingPoint.AddDependency(dependency);
      itemGradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
      dependency = itemGradingPoint.CreateDependency(GradingPointDependendyKind.Position);
      dependency.KindPositionGradingPoint = Key16.Parse("65468");
      itemGradingPoint.AddDependency(dependency);
      itemGradingPoint.Key = Key16.Parse("17301");
      tableGradingPoint.AddOrSet(itemGradingPoint);
      itemGradingPoint = tableGradingPoint.CreateItem();
      itemGradingPoint.FabricPieceKey = Key16.Parse("67");
      dependency = itemGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
      dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
      dependency.KindMirrorGradingPointMirrored = Key16.Parse("17304");
      itemGradingPoint.AddDependency(dependency);
      itemGradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
      itemGradingPoint.Key = Key16.Parse("17303");
      tableGradingPoint.AddOrSet(itemGradingPoint);
      itemGradingPoint = tableGradingPoint.CreateItem();
      itemGradingPoint.FabricPieceKey = Key16.Parse("67");
      dependency = itemGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
      dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
      dependency.KindMirrorGradingPointMirrored = Key16.Parse("17301");
      itemGradingPoint.AddDependency(dependency);
      itemGradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
      itemGradingPoint.Key = Key16.Parse("17302");
      tableGradingPoint.AddOrSet(itemGradingPoint);
      itemGradingPoint = tableGradingPoint.CreateItem();
      itemGradingPoint.FabricPieceKey = Key16.Parse("67");
      dependency = itemGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
      dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
      dependency.KindMirrorGradingPointMirrored = Key16.Parse("17303");
      itemGradingPoint.AddDependency(dependency);
      itemGradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
      itemGradingPoint.Key = Key16.Parse("17304");
      tableGradingPoint.AddOrSet(itemGradingPoint);
      itemGradingPoint = tableGradingPoint.CreateItem();
      itemGradingPoint.FabricPieceKey = Key16.Parse("67");
      dependency = itemGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
      dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
      dependency.KindMirrorGradingPointMirrored = Key16.Parse("17306");
      itemGradingPoint.AddDependency(dependency);
      itemGradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
      itemGradingPoint.Key = Key16.Parse("17305");
      tableGradingPoint.AddOrSet(itemGradingPoint);
      itemGradingPoint = tableGradingPoint.CreateItem();
      itemGradingPoint.FabricPieceKey = Key16.Parse("67");
      dependency = itemGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
      dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
      dependency.KindMirrorGradingPointMirrored = Key16.Parse("17305");
      itemGradingPoint.AddDependency(dependency);
      itemGradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
      itemGradingPoint.Key = Key16.Parse("17306");
      tableGradingPoint.AddOrSet(itemGradingPoint);
      itemGradingPoint = tableGradingPoint.CreateItem();
      itemGradingPoint.FabricPieceKey = Key16.Parse("67");
      dependency = itemGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
      dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
      dependency.KindMirrorGradingPointMirrored = Key16.Parse("17308");
      itemGradingPoint.AddDependency(dependency);
      itemGradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
      itemGradingPoint.Key = Key16.Parse("17307");
      tableGradingPoint.AddOrSet(itemGradingPoint);
      itemGradingPoint = tableGradingPoint.CreateItem();
      itemGradingPoint.FabricPieceKey = Key16.Parse("67");
      dependency = itemGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
      dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
      dependency.KindMirrorGradingPointMirrored = Key16.Parse("17307");
      itemGradingPoint.AddDependency(dependency);
      itemGradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
      itemGradingPoint.Key = Key16.Parse("17308");
      tableGradingPoint.AddOrSet(itemGradingPoint);
      // Two fabric pieces are created, 65 and 67, with the same linking-row stitch length key,
      // linking-row position, protection-row references and fill references. Pieces 51 and 52,
      // used elsewhere in the method, are not created here.
      tableFabricPiece = shapeData.Grading.TableFabricPiece;
      itemFabricPiece = tableFabricPiece.CreateItem();
      // Piece 65 is SimpleBack with PositionAtBody Right. Piece 67 below is SimpleFront, sets no
      // position, and asks for two pieces to knit.
      itemFabricPiece.ShapeKind = SingleShapeKind.SimpleBack;
      itemFabricPiece.PositionAtBody = SingleShapePositionAtBody.Right;
      itemFabricPiece.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
      itemFabricPiece.VerticalReferenceGradingPointKey = Key16.Parse("15303");
      itemFabricPiece.LinkingRowStitchLengthKey = Key16.Parse("4200");
      itemFabricPiece.LinkingRowPosition = LinkingRowPositionKind.OnLeftLine;
      // The same three UnionKeKeyOrId GUID texts are used again for piece 67, so a change to one
      // piece's references should usually be made to both.
      itemFabricPiece.ProtectionRowsRef.WithCombKnittingElementOrNeedleAction =
          UnionKeKeyOrId.Parse("89daf70e-31a5-471b-acd0-0c801bcc22b1");
      itemFabricPiece.ProtectionRowsRef.WithoutCombKnittingElementOrNeedleAction =
          UnionKeKeyOrId.Parse("bc9b7399-2988-4d39-b70c-bdb283586409");
      itemFabricPiece.FillKnittingElementOrNeedleAction =
          UnionKeKeyOrId.Parse("2d8cf4ba-6604-4f39-aeac-216c032b581c");
      itemFabricPiece.Key = Key16.Parse("65");
      // Name uses the same gid:{…} form as the formula and measurement descriptions, not literal
      // text.
      itemFabricPiece.Name = "gid:{933953e6-e20e-4230-9eb8-803adc0381a0}";
      tableFabricPiece.AddOrSet(itemFabricPiece);
      itemFabricPiece = tableFabricPiece.CreateItem();
      itemFabricPiece.ShapeKind = SingleShapeKind.SimpleFront;
      itemFabricPiece.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
      itemFabricPiece.VerticalReferenceGradingPointKey = Key16.Parse("17303");
      // Only piece 67 sets CountOfPiecesToKnit. Piece 65 keeps whatever value CreateItem gives it.
      itemFabricPiece.CountOfPiecesToKnit = 2;
      itemFabricPiece.LinkingRowStitchLengthKey = Key16.Parse("4200");
      itemFabricPiece.LinkingRowPosition = LinkingRowPositionKind.OnLeftLine;
      itemFabricPiece.ProtectionRowsRef.WithCombKnittingElementOrNeedleAction =
          UnionKeKeyOrId.Parse("89daf70e-31a5-471b-acd0-0c801bcc22b1");
      itemFabricPiece.ProtectionRowsRef.WithoutCombKnittingElementOrNeedleAction =
          UnionKeKeyOrId.Parse("bc9b7399-2988-4d39-b70c-bdb283586409");
      itemFabricPiece.FillKnittingElementOrNeedleAction =
          UnionKeKeyOrId.Parse("2d8cf4ba-6604-4f39-aeac-216c032b581c");
      itemFabricPiece.Key = Key16.Parse("67");
      itemFabricPiece.Name = "gid:{a02681f2-7730-44b7-a90d-eacadef83e1b}";
      tableFabricPiece.AddOrSet(itemFabricPiece);
      // Reads the MeasurementSequence entry by name.
      customMetaData = shapeData.MetaData.
          GetCustomMetaData("MeasurementSequence");
      // When no entry exists, a fresh item with an empty List<Key16> is made so the append below
      // has a list to work on.
      if (customMetaData == null)
      {
        customMetaData = new CustomMetaDataItem()
        {
          Value = new List<Key16>()
        };
      }
      // as yields null if the stored Value is not a List<Key16>, and AddRange then throws
      // NullReferenceException. When an entry exists, its list object is appended to in place.
      measSequence = customMetaData.Value as List<Key16>;
      // Appends formula key 18900 without checking for it first, so applying the template twice to
      // the same collection lists 18900 twice.
      measSequence.AddRange(new Key16[]
      {
                new Key16(18900)
      });
      // Stores a new CustomMetaDataItem around the list. This write is what persists the item
      // created above when no entry existed, since that item was never stored.
      shapeData.MetaData.SetCustomMetaData("MeasurementSequence",
          new CustomMetaDataItem { Value = measSequence });
      // Finds the one size this method edits. FirstOrDefault gives null if no size has the GUID,
      // and reading SingleShapes on the next line then throws NullReferenceException. Guid.Parse
      // runs once per size compared.
      shapeSizeData = shapeData.ShapeSizes.
          FirstOrDefault(size => size.Id == Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"));
      // Picks the first shape of fabric piece 52 in that size by comparing the numeric Key. If
      // there is none, the BaseShapeElement read below throws NullReferenceException.
      ISingleShapeData backShape = shapeSizeData.SingleShapes.
          FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 52);
      // All piece-52 edits below go through this base element or the extra element created from
      // the same shape.
      IShapeElementData backShapeBaseElement = backShape.BaseShapeElement;
      // The marker is the first existing line key divisible by 200. For example, 36200 qualifies
      // (181 × 200), while 36300 leaves 100. Among lines this method creates, exactly the
      // RightHalf ones have such keys. It is read before 36400 and 36200 are added, so those two
      // cannot be chosen. If none matches, the default Key16 is used.
      markerForShapeLine = backShapeBaseElement.ShapeLineKeys.
          FirstOrDefault(k => k.Key % 200 == 0);
      // 36300 and 26100 are both inserted relative to the same marker with the same false
      // argument, so their final order depends on how InsertShapeLineKey treats that argument.
      backShapeBaseElement.InsertShapeLineKey(new Key16(36300), markerForShapeLine, false);
      backShapeBaseElement.InsertShapeLineKey(new Key16(26100), markerForShapeLine, false);
      // 36400 and 36200 are appended at the end of the element's key list rather than placed at
      // the marker.
      backShapeBaseElement.AddShapeLineKey(new Key16(36400));
      backShapeBaseElement.AddShapeLineKey(new Key16(36200));
      IShapeElementData rightHalfBack = backShape.
          CreateAdditionalShapeElement(ShapeElementType.DisplaType);
      rightHalfBack.GeometryMirrorType = MirrorKind.NotMirrored;
      rightHalfBack.AttributesMirrorType = MirrorKind.NotMirrored;
      rightHalfBack.OriginGradingPointKey = Key16.Parse("2380");
      // ZIndex and ZIndexFadeOut are given the same value.
      rightHalfBack.ZIndex = 2023000000;
      rightHalfBack.ZIndexFadeOut = 2023000000;
      // Lines without a location (38100, 38300, 38500) are added first, then the RightHalf ones
      // (38200, 38400, 38600).
      rightHalfBack.AddShapeLineKey(new Key16(38100));
      rightHalfBack.AddShapeLineKey(new Key16(38300));
      rightHalfBack.AddShapeLineKey(new Key16(38500));
      rightHalfBack.AddShapeLineKey(new Key16(38200));
      rightHalfBack.AddShapeLineKey(new Key16(38400));
      rightHalfBack.AddShapeLineKey(new Key16(38600));
      // Line records for the piece-52 shape. Each Key matches one of the keys placed in the two
      // elements above, and each line names the grading point it is tied to. Nothing here checks
      // that every element key has a line or the reverse.
      tableShapeLines = backShape.TableShapeLine;
      itemShapeLine = tableShapeLines.CreateItem();
      // 36300/36400 are a pair of the same size, -3 stitches and -1 cm in X. The second is on
      // RightHalf and tied to 2364, the mirror partner of 2363.
      itemShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
      itemShapeLine.LineSteppingXInStitches = 0;
      itemShapeLine.LineSteppingYInStitches = 0;
      itemShapeLine.SteppingFactor = 0;
      itemShapeLine.LineSizeXInStitches = -3;
      itemShapeLine.LineSizeYInStitches = 0;
      itemShapeLine.LineSizeXInCm = -1;
      itemShapeLine.LineSizeYInCm = 0;
      itemShapeLine.SteppingFactorHandKnitting = 0;
      itemShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
      itemShapeLine.GradingPointKey = Key16.Parse("2363");
      itemShapeLine.Key = Key16.Parse("36300");
      itemShapeLine.ItemColor = new DataColor("#ffc04000");
      tableShapeLines.AddOrSet(itemShapeLine);
      itemShapeLine = tableShapeLines.CreateItem();
      itemShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
      itemShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
      itemShapeLine.LineSteppingXInStitches = 0;
      itemShapeLine.LineSteppingYInStitches = 0;
      itemShapeLine.SteppingFactor = 0;
      itemShapeLine.LineSizeXInStitches = -3;
      itemShapeLine.LineSizeYInStitches = 0;
      itemShapeLine.LineSizeXInCm = -1;
      itemShapeLine.LineSizeYInCm = 0;
      itemShapeLine.SteppingFactorHandKnitting = 0;
      itemShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
      itemShapeLine.GradingPointKey = Key16.Parse("2364");
      itemShapeLine.Key = Key16.Parse("36400");
      itemShapeLine.ItemColor = new DataColor("#ff8c632b");
      tableShapeLines.AddOrSet(itemShapeLine);
      itemShapeLine = tableShapeLines.CreateItem();
      itemShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
      itemShapeLine.LineSteppingXInStitches = 0;
      itemShapeLine.LineSteppingYInStitches = 0;
      itemShapeLine.SteppingFactor = 0;
      itemShapeLine.LineSizeXInStitches = 0;
      // 26100/36200 are vertical, -150 stitches and -50 cm, tied to mirror pair 2361/2362. 26100
      // is the only one of the four that does not follow the 3x-hundreds key numbering.
      itemShapeLine.LineSizeYInStitches = -150;
      itemShapeLine.LineSizeXInCm = 0;
      itemShapeLine.LineSizeYInCm = -50;
      itemShapeLine.SteppingFactorHandKnitting = 0;
      itemShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
      itemShapeLine.GradingPointKey = Key16.Parse("2361");
      itemShapeLine.Key = Key16.Parse("26100");
      itemShapeLine.ItemColor = new DataColor("#ffc04000");
      tableShapeLines.AddOrSet(itemShapeLine);
      itemShapeLine = tableShapeLines.CreateItem();
      itemShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
      itemShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
      itemShapeLine.LineSteppingXInStitches = 0;
      itemShapeLine.LineSteppingYInStitches = 0;
      itemShapeLine.SteppingFactor = 0;
      itemShapeLine.LineSizeXInStitches = 0;
      itemShapeLine.LineSizeYInStitches = -150;
      itemShapeLine.LineSizeXInCm = 0;
      itemShapeLine.LineSizeYInCm = -50;
      itemShapeLine.SteppingFactorHandKnitting = 0;
      itemShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
      itemShapeLine.GradingPointKey = Key16.Parse("2362");
      itemShapeLine.Key = Key16.Parse("36200");
      itemShapeLine.ItemColor = new DataColor("#ff8c632b");
      tableShapeLines.AddOrSet(itemShapeLine);
      itemShapeLine = tableShapeLines.CreateItem();
      itemShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
      itemShapeLine.LineSteppingXInStitches = 0;
      itemShapeLine.LineSteppingYInStitches = 0;
      itemShapeLine.LineSizeXInStitches = -5;
      itemShapeLine.LineSizeYInStitches = 0;
      itemShapeLine.LineSizeXInCm = -2;
      itemShapeLine.LineSizeYInCm = 0;
      itemShapeLine.SteppingFactorHandKnitting = 0;
      // 38100/38200 narrow with a dynamic line function: X size -5 stitches / -2 cm, narrowing and
      // fade-out width 1, step width 2, minimum step height 2, and 4 at the end.
      itemShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
      itemShapeLine.IsDynamicLineFunction = true;
      itemShapeLine.Narrowing.Width = 1;
      itemShapeLine.Narrowing.FillingUnionKeyOrId =
          new UnionKeKeyOrId(ConstantId.PetinetAsNarrowingModule);
      itemShapeLine.GradingPointKey = Key16.Parse("2381");
      itemShapeLine.FadeOut.Width = 1;
      itemShapeLine.CurveParameterForMainLine.StepWidthNarrowing = 2;
      itemShapeLine.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
      itemShapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 4;
      itemShapeLine.Key = Key16.Parse("38100");
      itemShapeLine.ItemColor = new DataColor("#ffc04000");
      tableShapeLines.AddOrSet(itemShapeLine);
      itemShapeLine = tableShapeLines.CreateItem();
      itemShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
      itemShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
      itemShapeLine.LineSteppingXInStitches = 0;
      itemShapeLine.LineSteppingYInStitches = 0;
      itemShapeLine.LineSizeXInStitches = -5;
      itemShapeLine.LineSizeYInStitches = 0;
      itemShapeLine.LineSizeXInCm = -2;
      itemShapeLine.LineSizeYInCm = 0;
      itemShapeLine.SteppingFactorHandKnitting = 0;
      itemShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
      itemShapeLine.IsDynamicLineFunction = true;
      itemShapeLine.Narrowing.Width = 1;
      itemShapeLine.Narrowing.FillingUnionKeyOrId =
          new UnionKeKeyOrId(ConstantId.PetinetAsNarrowingModule);
      itemShapeLine.GradingPointKey = Key16.Parse("2382");
      itemShapeLine.FadeOut.Width = 1;
      itemShapeLine.CurveParameterForMainLine.StepWidthNarrowing = 2;
      itemShapeLine.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
      itemShapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 4;
      itemShapeLine.Key = Key16.Parse("38200");
      itemShapeLine.ItemColor = new DataColor("#ff8c632b");
      tableShapeLines.AddOrSet(itemShapeLine);
      itemShapeLine = tableShapeLines.CreateItem();
      // 38300/38400 use a JCurve with IsDynamicLineFunction false. Step width and minimum step
      // height are 0 and only MinStepHeightAtEnd is 2. Size is -10 by 10 stitches and -2.5 by 2
      // cm.
      itemShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
      itemShapeLine.LineSteppingXInStitches = 0;
      itemShapeLine.LineSteppingYInStitches = 0;
      itemShapeLine.SteppingFactor = 0;
      itemShapeLine.LineSizeXInStitches = -10;
      itemShapeLine.LineSizeYInStitches = 10;
      itemShapeLine.LineSizeXInCm = -2.5;
      itemShapeLine.LineSizeYInCm = 2;
      itemShapeLine.SteppingFactorHandKnitting = 0;
      itemShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
      itemShapeLine.IsDynamicLineFunction = false;
      itemShapeLine.Narrowing.Width = 1;
      itemShapeLine.Narrowing.FillingUnionKeyOrId =
          new UnionKeKeyOrId(ConstantId.PetinetAsNarrowingModule);
      itemShapeLine.GradingPointKey = Key16.Parse("2383");
      itemShapeLine.FadeOut.Width = 1;
      itemShapeLine.CurveParameterForMainLine.StepWidthNarrowing = 0;
      itemShapeLine.CurveParameterForMainLine.MinStepHeightNarrowing = 0;
      itemShapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 2;
      // 38300 and 38400 share one colour, while the other line pairs of this shape use two
      // different colours per pair.
      itemShapeLine.Key = Key16.Parse("38300");
      itemShapeLine.ItemColor = new DataColor("#ff80c0c0");
      tableShapeLines.AddOrSet(itemShapeLine);
      itemShapeLine = tableShapeLines.CreateItem();
      itemShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
      itemShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
      itemShapeLine.LineSteppingXInStitches = 0;
      itemShapeLine.LineSteppingYInStitches = 0;
      itemShapeLine.SteppingFactor = 0;
      itemShapeLine.LineSizeXInStitches = -10;
      itemShapeLine.LineSizeYInStitches = 10;
      itemShapeLine.LineSizeXInCm = -2.5;
      itemShapeLine.LineSizeYInCm = 2;
      itemShapeLine.SteppingFactorHandKnitting = 0;
      itemShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
      itemShapeLine.IsDynamicLineFunction = false;
      itemShapeLine.Narrowing.Width = 1;
      itemShapeLine.Narrowing.FillingUnionKeyOrId =
          new UnionKeKeyOrId(ConstantId.PetinetAsNarrowingModule);
      itemShapeLine.GradingPointKey = Key16.Parse("2384");
      itemShapeLine.FadeOut.Width = 1;
      itemShapeLine.CurveParameterForMainLine.StepWidthNarrowing = 0;
      itemShapeLine.CurveParameterForMainLine.MinStepHeightNarrowing = 0;
      itemShapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 2;
      itemShapeLine.Key = Key16.Parse("38400");
      itemShapeLine.ItemColor = new DataColor("#ff80c0c0");
      tableShapeLines.AddOrSet(itemShapeLine);
      itemShapeLine = tableShapeLines.CreateItem();
      itemShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
      itemShapeLine.LineSteppingXInStitches = 0;
      itemShapeLine.LineSteppingYInStitches = 0;
      // 38500/38600 go outward, +18 stitches / +6 cm in X, on mirror pair 2385/2386. Their curve
      // parameters are the same as 38100/38200.
      itemShapeLine.LineSizeXInStitches = 18;
      itemShapeLine.LineSizeYInStitches = 0;
      itemShapeLine.LineSizeXInCm = 6;
      itemShapeLine.LineSizeYInCm = 0;
      itemShapeLine.SteppingFactorHandKnitting = 0;
      itemShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
      itemShapeLine.IsDynamicLineFunction = true;
      itemShapeLine.Narrowing.Width = 1;
      itemShapeLine.Narrowing.FillingUnionKeyOrId =
          new UnionKeKeyOrId(ConstantId.PetinetAsNarrowingModule);
      itemShapeLine.GradingPointKey = Key16.Parse("2385");
      itemShapeLine.FadeOut.Width = 1;
      itemShapeLine.CurveParameterForMainLine.StepWidthNarrowing = 2;
      itemShapeLine.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
      itemShapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 4;
      itemShapeLine.Key = Key16.Parse("38500");
      itemShapeLine.ItemColor = new DataColor("#ffc04000");
      tableShapeLines.AddOrSet(itemShapeLine);
      itemShapeLine = tableShapeLines.CreateItem();
      itemShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
      itemShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
      itemShapeLine.LineSteppingXInStitches = 0;
      itemShapeLine.LineSteppingYInStitches = 0;
      itemShapeLine.LineSizeXInStitches = 18;
      itemShapeLine.LineSizeYInStitches = 0;
      itemShapeLine.LineSizeXInCm = 6;
      itemShapeLine.LineSizeYInCm = 0;
      itemShapeLine.SteppingFactorHandKnitting = 0;
      itemShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
      itemShapeLine.IsDynamicLineFunction = true;
      itemShapeLine.Narrowing.Width = 1;
      itemShapeLine.Narrowing.FillingUnionKeyOrId =
          new UnionKeKeyOrId(ConstantId.PetinetAsNarrowingModule);
      itemShapeLine.GradingPointKey = Key16.Parse("2386");
      itemShapeLine.FadeOut.Width = 1;
      itemShapeLine.CurveParameterForMainLine.StepWidthNarrowing = 2;
      itemShapeLine.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
      itemShapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 4;
      itemShapeLine.Key = Key16.Parse("38600");
      itemShapeLine.ItemColor = new DataColor("#ff8c632b");
      tableShapeLines.AddOrSet(itemShapeLine);
      // Free mark on 2380 with Shipping origin. Its key comes from GetNextFreeKey because this
      // shape comes from the collection, whereas the two new shapes use fixed keys starting at 1.
      tableShapeMarks = backShape.TableShapeMark;
      itemShapeMark = tableShapeMarks.CreateItem();
      itemShapeMark.GradingPointKey = Key16.Parse("2380");
      itemShapeMark.MarkContentKind = MarkContentKind.KnittingElement;
      itemShapeMark.OriginPointAllSizes = OriginKind.Shipping;
      itemShapeMark.ShapeMarkKind = ShapeMarkKind.Free;
      itemShapeMark.Key = tableShapeMarks.GetNextFreeKey();
      tableShapeMarks.AddOrSet(itemShapeMark);
      // New shape for fabric piece 65 in the same size. CreateBaseShapeElement is called before
      // BaseShapeElement is read, and SetDimension gets the same 150 and 190 as the piece-67
      // shape.
      ISingleShapeData rightShape = shapeData.CreateNewSingleShape(shapeSizeData);
      rightShape.CreateBaseShapeElement();
      rightShape.SetDimension(150, 190);
      // The ShapeInputType.Grading setting and the FabricPieceKey tie this shape to the grading
      // points and dimensioning created above for piece 65.
      rightShape.ShapeInputType = ShapeInputType.Grading;
      rightShape.FabricPieceKey = Key16.Parse("65");
      IShapeElementData rightShapeBaseElement = rightShape.BaseShapeElement;
      rightShapeBaseElement.GeometryMirrorType = MirrorKind.NotMirrored;
      // Keys go in odd-hundred first (30100 to 31100, no location), then even-hundred (30200 to
      // 31200, RightHalf). Each key gets a line item in this shape's own TableShapeLine below.
      rightShapeBaseElement.AddShapeLineKey(new Key16(30100));
      rightShapeBaseElement.AddShapeLineKey(new Key16(30300));
      rightShapeBaseElement.AddShapeLineKey(new Key16(30500));
      rightShapeBaseElement.AddShapeLineKey(new Key16(30700));
      rightShapeBaseElement.AddShapeLineKey(new Key16(30900));
      rightShapeBaseElement.AddShapeLineKey(new Key16(31100));
      rightShapeBaseElement.AddShapeLineKey(new Key16(30200));
      rightShapeBaseElement.AddShapeLineKey(new Key16(30400));
      rightShapeBaseElement.AddShapeLineKey(new Key16(30600));
      rightShapeBaseElement.AddShapeLineKey(new Key16(30800));
      rightShapeBaseElement.AddShapeLineKey(new Key16(31000));
      rightShapeBaseElement.AddShapeLineKey(new Key16(31200));
      // Rebound to the new shape's table. The same line keys 30100–30800 are used again on the
      // piece-67 shape, which has its own table.
      tableShapeLines = rightShape.TableShapeLine;
      itemShapeLine = tableShapeLines.CreateItem();
      itemShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
      // Pair 30100/30200 steps and sizes 72 stitches in X, shown as 24 cm (3 stitches per cm), on
      // points 15301/15302.
      itemShapeLine.LineSteppingXInStitches = 72;
      itemShapeLine.LineSteppingYInStitches = 0;
      itemShapeLine.LineSizeXInStitches = 72;
      itemShapeLine.LineSizeYInStitches = 0;
      itemShapeLine.LineSizeXInCm = 24;
      itemShapeLine.LineSizeYInCm = 0;
      itemShapeLine.SteppingFactorHandKnitting = 0;
      itemShapeLine.IsDynamicLineFunction = true;
      itemShapeLine.GradingPointKey = Key16.Parse("15301");
      itemShapeLine.Key = Key16.Parse("30100");
      itemShapeLine.FadeOut.Width = 0;
      // These assignments are repeated unchanged on every line of both new shapes: fade-out width
      // 0, the same filling text, border widths 0, and Key16.Empty for both stitch-length border
      // keys.
      itemShapeLine.FadeOut.FillingKnittingElementKeyOrId =
          UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
      itemShapeLine.StitchLengthBorderWidthFront = 0;
      itemShapeLine.StitchLengthBorderWidthRear = 0;
      itemShapeLine.StitchLengthBorderKeyFront = Key16.Empty;
      itemShapeLine.StitchLengthBorderKeyRear = Key16.Empty;
      tableShapeLines.AddOrSet(itemShapeLine);
      itemShapeLine = tableShapeLines.CreateItem();
      itemShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
      itemShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
      itemShapeLine.LineSteppingXInStitches = 72;
      itemShapeLine.LineSteppingYInStitches = 0;
      itemShapeLine.LineSizeXInStitches = 72;
      itemShapeLine.LineSizeYInStitches = 0;
      itemShapeLine.LineSizeXInCm = 24;
      itemShapeLine.LineSizeYInCm = 0;
      itemShapeLine.SteppingFactorHandKnitting = 0;
      itemShapeLine.IsDynamicLineFunction = true;
      itemShapeLine.GradingPointKey = Key16.Parse("15302");
      itemShapeLine.Key = Key16.Parse("30200");
      itemShapeLine.ItemColor = new DataColor("#ffffffa4");
      itemShapeLine.FadeOut.Width = 0;
      itemShapeLine.FadeOut.FillingKnittingElementKeyOrId =
          UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
      itemShapeLine.StitchLengthBorderWidthFront = 0;
      itemShapeLine.StitchLengthBorderWidthRear = 0;
      itemShapeLine.StitchLengthBorderKeyFront = Key16.Empty;
      itemShapeLine.StitchLengthBorderKeyRear = Key16.Empty;
      tableShapeLines.AddOrSet(itemShapeLine);
      itemShapeLine = tableShapeLines.CreateItem();
      itemShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
      itemShapeLine.LineSteppingXInStitches = 0;
      // 30300/30400 rise 6 stitches / 2 cm on 15303/15304. They are the only lines of this shape
      // flagged IsStartForMainLine, and 15303 is also the fabric piece's vertical reference point.
      itemShapeLine.LineSteppingYInStitches = 6;
      itemShapeLine.LineSizeXInStitches = 0;
      itemShapeLine.LineSizeYInStitches = 6;
      itemShapeLine.LineSizeXInCm = 0;
      itemShapeLine.LineSizeYInCm = 2;
      itemShapeLine.SteppingFactorHandKnitting = 0;
      itemShapeLine.IsDynamicLineFunction = true;
      itemShapeLine.GradingPointKey = Key16.Parse("15303");
      itemShapeLine.IsStartForMainLine = true;
      itemShapeLine.Key = Key16.Parse("30300");
      itemShapeLine.FadeOut.Width = 0;
      itemShapeLine.FadeOut.FillingKnittingElementKeyOrId =
          UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
      itemShapeLine.StitchLengthBorderWidthFront = 0;
      itemShapeLine.StitchLengthBorderWidthRear = 0;
      itemShapeLine.StitchLengthBorderKeyFront = Key16.Empty;
      itemShapeLine.StitchLengthBorderKeyRear = Key16.Empty;
      tableShapeLines.AddOrSet(itemShapeLine);
      itemShapeLine = tableShapeLines.CreateItem();
      itemShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
      itemShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
      itemShapeLine.LineSteppingXInStitches = 0;
      itemShapeLine.LineSteppingYInStitches = 6;
      itemShapeLine.LineSizeXInStitches = 0;
      itemShapeLine.LineSizeYInStitches = 6;
      itemShapeLine.LineSizeXInCm = 0;
      itemShapeLine.LineSizeYInCm = 2;
      itemShapeLine.SteppingFactorHandKnitting = 0;
      itemShapeLine.IsDynamicLineFunction = true;
      itemShapeLine.GradingPointKey = Key16.Parse("15304");
      itemShapeLine.IsStartForMainLine = true;
      itemShapeLine.Key = Key16.Parse("30400");
      itemShapeLine.ItemColor = new DataColor("#ffffffa4");
      itemShapeLine.FadeOut.Width = 0;
      itemShapeLine.FadeOut.FillingKnittingElementKeyOrId =
          UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
      itemShapeLine.StitchLengthBorderWidthFront = 0;
      itemShapeLine.StitchLengthBorderWidthRear = 0;
      itemShapeLine.StitchLengthBorderKeyFront = Key16.Empty;
      itemShapeLine.StitchLengthBorderKeyRear = Key16.Empty;
      tableShapeLines.AddOrSet(itemShapeLine);
      itemShapeLine = tableShapeLines.CreateItem();
      itemShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
      itemShapeLine.LineSteppingXInStitches = 0;
      // 30500/30600 rise 3 stitches / 1 cm on 15305/15306, the pair that dimensioning 16565
      // measures with offset 10.
      itemShapeLine.LineSteppingYInStitches = 3;
      itemShapeLine.LineSizeXInStitches = 0;
      itemShapeLine.LineSizeYInStitches = 3;
      itemShapeLine.LineSizeXInCm = 0;
      itemShapeLine.LineSizeYInCm = 1;
      itemShapeLine.SteppingFactorHandKnitting = 0;
      itemShapeLine.IsDynamicLineFunction = true;
      itemShapeLine.GradingPointKey = Key16.Parse("15305");
      itemShapeLine.Key = Key16.Parse("30500");
      itemShapeLine.ItemColor = new DataColor("#ff4040e0");
      itemShapeLine.FadeOut.Width = 0;
      itemShapeLine.FadeOut.FillingKnittingElementKeyOrId =
          UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
      itemShapeLine.StitchLengthBorderWidthFront = 0;
      itemShapeLine.StitchLengthBorderWidthRear = 0;
      itemShapeLine.StitchLengthBorderKeyFront = Key16.Empty;
      itemShapeLine.StitchLengthBorderKeyRear = Key16.Empty;
      tableShapeLines.AddOrSet(itemShapeLine);
      itemShapeLine = tableShapeLines.CreateItem();
      itemShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
      itemShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
      itemShapeLine.LineSteppingXInStitches = 0;
      itemShapeLine.LineSteppingYInStitches = 3;
      itemShapeLine.LineSizeXInStitches = 0;
      itemShapeLine.LineSizeYInStitches = 3;
      itemShapeLine.LineSizeXInCm = 0;
      itemShapeLine.LineSizeYInCm = 1;
      itemShapeLine.SteppingFactorHandKnitting = 0;
      itemShapeLine.IsDynamicLineFunction = true;
      itemShapeLine.GradingPointKey = Key16.Parse("15306");
      itemShapeLine.Key = Key16.Parse("30600");
      itemShapeLine.ItemColor = new DataColor("#ff408080");
      itemShapeLine.FadeOut.Width = 0;
      itemShapeLine.FadeOut.FillingKnittingElementKeyOrId =
          UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
      itemShapeLine.StitchLengthBorderWidthFront = 0;
      itemShapeLine.StitchLengthBorderWidthRear = 0;
      itemShapeLine.StitchLengthBorderKeyFront = Key16.Empty;
      itemShapeLine.StitchLengthBorderKeyRear = Key16.Empty;
      tableShapeLines.AddOrSet(itemShapeLine);
      itemShapeLine = tableShapeLines.CreateItem();
      itemShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
      // 30700 to 31200 step -48 stitches in X but have a size of only -30 stitches. Their cm sizes
      // change per pair: -10.2, then -7.4, then -5.6. Only the first two pairs carry
      // line-dependent marks.
      itemShapeLine.LineSteppingXInStitches = -48;
      itemShapeLine.LineSteppingYInStitches = 0;
      itemShapeLine.LineSizeXInStitches = -30;
      itemShapeLine.LineSizeYInStitches = 0;
      itemShapeLine.LineSizeXInCm = -10.2;
      itemShapeLine.LineSizeYInCm = 0;
      itemShapeLine.SteppingFactorHandKnitting = 0;
      itemShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
      itemShapeLine.GradingPointKey = Key16.Parse("15307");
      // Only the mark key is recorded on the line. Mark 10001 itself is added to this shape's mark
      // table after all lines.
      itemShapeLine.AddShapeMarkKey(new Key16(10001));
      itemShapeLine.Key = Key16.Parse("30700");
      itemShapeLine.ItemColor = new DataColor("#ffc04000");
      itemShapeLine.FadeOut.Width = 0;
      itemShapeLine.FadeOut.FillingKnittingElementKeyOrId =
          UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
      itemShapeLine.StitchLengthBorderWidthFront = 0;
      itemShapeLine.StitchLengthBorderWidthRear = 0;
      itemShapeLine.StitchLengthBorderKeyFront = Key16.Empty;
      itemShapeLine.StitchLengthBorderKeyRear = Key16.Empty;
      tableShapeLines.AddOrSet(itemShapeLine);
      itemShapeLine = tableShapeLines.CreateItem();
      itemShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
      itemShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
      itemShapeLine.LineSteppingXInStitches = -48;
      itemShapeLine.LineSteppingYInStitches = 0;
      itemShapeLine.LineSizeXInStitches = -30;
      itemShapeLine.LineSizeYInStitches = 0;
      itemShapeLine.LineSizeXInCm = -10.2;
      itemShapeLine.LineSizeYInCm = 0;
      itemShapeLine.SteppingFactorHandKnitting = 0;
      itemShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
      itemShapeLine.GradingPointKey = Key16.Parse("15308");
      itemShapeLine.AddShapeMarkKey(new Key16(10002));
      itemShapeLine.Key = Key16.Parse("30800");
      itemShapeLine.ItemColor = new DataColor("#ff8c632b");
      itemShapeLine.FadeOut.Width = 0;
      itemShapeLine.FadeOut.FillingKnittingElementKeyOrId =
          UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
      itemShapeLine.StitchLengthBorderWidthFront = 0;
      itemShapeLine.StitchLengthBorderWidthRear = 0;
      itemShapeLine.StitchLengthBorderKeyFront = Key16.Empty;
      itemShapeLine.StitchLengthBorderKeyRear = Key16.Empty;
      tableShapeLines.AddOrSet(itemShapeLine);
      itemShapeLine = tableShapeLines.CreateItem();
      itemShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
      itemShapeLine.LineSteppingXInStitches = -48;
      itemShapeLine.LineSteppingYInStitches = 0;
      itemShapeLine.LineSizeXInStitches = -30;
      itemShapeLine.LineSizeYInStitches = 0;
      // Second pair: same stitch values as 30700/30800, but -7.4 cm instead of -10.2.
      itemShapeLine.LineSizeXInCm = -7.4;
      itemShapeLine.LineSizeYInCm = 0;
      itemShapeLine.SteppingFactorHandKnitting = 0;
      itemShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
      itemShapeLine.GradingPointKey = Key16.Parse("15309");
      itemShapeLine.AddShapeMarkKey(new Key16(10003));
      itemShapeLine.Key = Key16.Parse("30900");
      itemShapeLine.ItemColor = new DataColor("#ffc04000");
      itemShapeLine.FadeOut.Width = 0;
      itemShapeLine.FadeOut.FillingKnittingElementKeyOrId =
          UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
      itemShapeLine.StitchLengthBorderWidthFront = 0;
      itemShapeLine.StitchLengthBorderWidthRear = 0;
      itemShapeLine.StitchLengthBorderKeyFront = Key16.Empty;
      itemShapeLine.StitchLengthBorderKeyRear = Key16.Empty;
      tableShapeLines.AddOrSet(itemShapeLine);
      itemShapeLine = tableShapeLines.CreateItem();
      itemShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
      itemShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
      itemShapeLine.LineSteppingXInStitches = -48;
      itemShapeLine.LineSteppingYInStitches = 0;
      itemShapeLine.LineSizeXInStitches = -30;
      itemShapeLine.LineSizeYInStitches = 0;
      itemShapeLine.LineSizeXInCm = -7.4;
      itemShapeLine.LineSizeYInCm = 0;
      itemShapeLine.SteppingFactorHandKnitting = 0;
      itemShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
      itemShapeLine.GradingPointKey = Key16.Parse("15310");
      itemShapeLine.AddShapeMarkKey(new Key16(10004));
      itemShapeLine.Key = Key16.Parse("31000");
      itemShapeLine.ItemColor = new DataColor("#ff8c632b");
      itemShapeLine.FadeOut.Width = 0;
      itemShapeLine.FadeOut.FillingKnittingElementKeyOrId =
          UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
      itemShapeLine.StitchLengthBorderWidthFront = 0;
      itemShapeLine.StitchLengthBorderWidthRear = 0;
      itemShapeLine.StitchLengthBorderKeyFront = Key16.Empty;
      itemShapeLine.StitchLengthBorderKeyRear = Key16.Empty;
      tableShapeLines.AddOrSet(itemShapeLine);
      itemShapeLine = tableShapeLines.CreateItem();
      itemShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
      itemShapeLine.LineSteppingXInStitches = -48;
      itemShapeLine.LineSteppingYInStitches = 0;
      itemShapeLine.LineSizeXInStitches = -30;
      itemShapeLine.LineSizeYInStitches = 0;
      // Last pair 31100/31200: -5.6 cm, no AddShapeMarkKey call.
      itemShapeLine.LineSizeXInCm = -5.6;
      itemShapeLine.LineSizeYInCm = 0;
      itemShapeLine.SteppingFactorHandKnitting = 0;
      itemShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
      itemShapeLine.GradingPointKey = Key16.Parse("15311");
      itemShapeLine.Key = Key16.Parse("31100");
      itemShapeLine.ItemColor = new DataColor("#ff8c632b");
      itemShapeLine.FadeOut.Width = 0;
      itemShapeLine.FadeOut.FillingKnittingElementKeyOrId =
          UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
      itemShapeLine.StitchLengthBorderWidthFront = 0;
      itemShapeLine.StitchLengthBorderWidthRear = 0;
      itemShapeLine.StitchLengthBorderKeyFront = Key16.Empty;
      itemShapeLine.StitchLengthBorderKeyRear = Key16.Empty;
      tableShapeLines.AddOrSet(itemShapeLine);
      itemShapeLine = tableShapeLines.CreateItem();
      itemShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
      itemShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
      itemShapeLine.LineSteppingXInStitches = -48;
      itemShapeLine.LineSteppingYInStitches = 0;
      itemShapeLine.LineSizeXInStitches = -30;
      itemShapeLine.LineSizeYInStitches = 0;
      itemShapeLine.LineSizeXInCm = -5.6;
      itemShapeLine.LineSizeYInCm = 0;
      itemShapeLine.SteppingFactorHandKnitting = 0;
      itemShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
      itemShapeLine.GradingPointKey = Key16.Parse("15312");
      itemShapeLine.Key = Key16.Parse("31200");
      itemShapeLine.ItemColor = new DataColor("#ff8c632b");
      itemShapeLine.FadeOut.Width = 0;
      itemShapeLine.FadeOut.FillingKnittingElementKeyOrId =
          UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
      itemShapeLine.StitchLengthBorderWidthFront = 0;
      itemShapeLine.StitchLengthBorderWidthRear = 0;
      itemShapeLine.StitchLengthBorderKeyFront = Key16.Empty;
      itemShapeLine.StitchLengthBorderKeyRear = Key16.Empty;
      tableShapeLines.AddOrSet(itemShapeLine);
      // Mark 1 is a knitting-element mark on origin point 65470 with Face origin, matching that
      // grading point's OriginKind.
      tableShapeMarks = rightShape.TableShapeMark;
      itemShapeMark = tableShapeMarks.CreateItem();
      itemShapeMark.GradingPointKey = Key16.Parse("65470");
      itemShapeMark.MarkContentKind = MarkContentKind.KnittingElement;
      itemShapeMark.OriginPointAllSizes = OriginKind.Face;
      itemShapeMark.Key = Key16.Parse("1");
      tableShapeMarks.AddOrSet(itemShapeMark);
      itemShapeMark = tableShapeMarks.CreateItem();
      // Marks 10001–10004 are tied to the lines that list them: each sits at the line's end
      // position with zero offsets in units and stitches, and grading point key 0. All four share
      // one KnittingElement GUID and LeftTop alignment.
      itemShapeMark.ShapeMarkKind = ShapeMarkKind.LineDependend;
      itemShapeMark.PositionAtShapeLine = ShapeMarkLinePos.AtEndPosition;
      itemShapeMark.KnittingElement = UnionKeKeyOrId.Parse("7818be39-6538-4128-8113-5dd8aca12807");
      itemShapeMark.OffsetInUnitAtShapeLine = new Position<double>(0, 0);
      itemShapeMark.GradingPointKey = Key16.Parse("0");
      itemShapeMark.OffsetInStitchesAtShapeLine = new Position<int>(0, 0);
      itemShapeMark.Key = Key16.Parse("10001");
      itemShapeMark.Alignment = ShapeSideAnchor.LeftTop;
      tableShapeMarks.AddOrSet(itemShapeMark);
      itemShapeMark = tableShapeMarks.CreateItem();
      itemShapeMark.ShapeMarkKind = ShapeMarkKind.LineDependend;
      itemShapeMark.PositionAtShapeLine = ShapeMarkLinePos.AtEndPosition;
      itemShapeMark.KnittingElement = UnionKeKeyOrId.Parse("7818be39-6538-4128-8113-5dd8aca12807");
      itemShapeMark.OffsetInUnitAtShapeLine = new Position<double>(0, 0);
      itemShapeMark.GradingPointKey = Key16.Parse("0");
      itemShapeMark.OffsetInStitchesAtShapeLine = new Position<int>(0, 0);
      itemShapeMark.Key = Key16.Parse("10002");
      itemShapeMark.Alignment = ShapeSideAnchor.LeftTop;
      tableShapeMarks.AddOrSet(itemShapeMark);
      itemShapeMark = tableShapeMarks.CreateItem();
      itemShapeMark.ShapeMarkKind = ShapeMarkKind.LineDependend;
      itemShapeMark.PositionAtShapeLine = ShapeMarkLinePos.AtEndPosition;
      itemShapeMark.KnittingElement = UnionKeKeyOrId.Parse("7818be39-6538-4128-8113-5dd8aca12807");
      itemShapeMark.OffsetInUnitAtShapeLine = new Position<double>(0, 0);
      itemShapeMark.GradingPointKey = Key16.Parse("0");
      itemShapeMark.OffsetInStitchesAtShapeLine = new Position<int>(0, 0);
      itemShapeMark.Key = Key16.Parse("10003");
      itemShapeMark.Alignment = ShapeSideAnchor.LeftTop;
      tableShapeMarks.AddOrSet(itemShapeMark);
      itemShapeMark = tableShapeMarks.CreateItem();
      itemShapeMark.ShapeMarkKind = ShapeMarkKind.LineDependend;
      itemShapeMark.PositionAtShapeLine = ShapeMarkLinePos.AtEndPosition;
      itemShapeMark.KnittingElement = UnionKeKeyOrId.Parse("7818be39-6538-4128-8113-5dd8aca12807");
      itemShapeMark.OffsetInUnitAtShapeLine = new Position<double>(0, 0);
      itemShapeMark.GradingPointKey = Key16.Parse("0");
      itemShapeMark.OffsetInStitchesAtShapeLine = new Position<int>(0, 0);
      itemShapeMark.Key = Key16.Parse("10004");
      itemShapeMark.Alignment = ShapeSideAnchor.LeftTop;
      tableShapeMarks.AddOrSet(itemShapeMark);
      // Second new shape, for fabric piece 67. It is built like the piece-65 shape but has four
      // line pairs instead of six and no line-dependent marks.
      ISingleShapeData backRightShape = shapeData.CreateNewSingleShape(shapeSizeData);
      backRightShape.CreateBaseShapeElement();
      backRightShape.SetDimension(150, 190);
      backRightShape.ShapeInputType = ShapeInputType.Grading;
      backRightShape.FabricPieceKey = Key16.Parse("67");
      IShapeElementData backRightShapeBaseElement =
          backRightShape.BaseShapeElement;
      backRightShapeBaseElement.GeometryMirrorType = MirrorKind.NotMirrored;
      // Same odd-then-even key order as piece 65, covering 30100–30700 and then 30200–30800.
      backRightShapeBaseElement.AddShapeLineKey(new Key16(30100));
      backRightShapeBaseElement.AddShapeLineKey(new Key16(30300));
      backRightShapeBaseElement.AddShapeLineKey(new Key16(30500));
      backRightShapeBaseElement.AddShapeLineKey(new Key16(30700));
      backRightShapeBaseElement.AddShapeLineKey(new Key16(30200));
      backRightShapeBaseElement.AddShapeLineKey(new Key16(30400));
      backRightShapeBaseElement.AddShapeLineKey(new Key16(30600));
      backRightShapeBaseElement.AddShapeLineKey(new Key16(30800));
      tableShapeLines = backRightShape.TableShapeLine;
      itemShapeLine = tableShapeLines.CreateItem();
      itemShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
      // 30100/30200 span 72 stitches / 24 cm on 17301/17302, the mirror pair where dimensioning
      // 18967's first segment also sits.
      itemShapeLine.LineSteppingXInStitches = 72;
      itemShapeLine.LineSteppingYInStitches = 0;
      itemShapeLine.LineSizeXInStitches = 72;
      itemShapeLine.LineSizeYInStitches = 0;
      itemShapeLine.LineSizeXInCm = 24;
      itemShapeLine.LineSizeYInCm = 0;
      itemShapeLine.SteppingFactorHandKnitting = 0;
      itemShapeLine.IsDynamicLineFunction = true;
      itemShapeLine.GradingPointKey = Key16.Parse("17301");
      itemShapeLine.Key = Key16.Parse("30100");
      itemShapeLine.FadeOut.Width = 0;
      itemShapeLine.FadeOut.FillingKnittingElementKeyOrId =
          UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
      itemShapeLine.StitchLengthBorderWidthFront = 0;
      itemShapeLine.StitchLengthBorderWidthRear = 0;
      itemShapeLine.StitchLengthBorderKeyFront = Key16.Empty;
      itemShapeLine.StitchLengthBorderKeyRear = Key16.Empty;
      tableShapeLines.AddOrSet(itemShapeLine);
      itemShapeLine = tableShapeLines.CreateItem();
      itemShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
      itemShapeLine.LineSteppingXInStitches = 0;
      // 30300/30400 rise 15 stitches / 5 cm and are flagged IsStartForMainLine. 17303 is piece
      // 67's vertical reference point.
      itemShapeLine.LineSteppingYInStitches = 15;
      itemShapeLine.LineSizeXInStitches = 0;
      itemShapeLine.LineSizeYInStitches = 15;
      itemShapeLine.LineSizeXInCm = 0;
      itemShapeLine.LineSizeYInCm = 5;
      itemShapeLine.SteppingFactorHandKnitting = 0;
      itemShapeLine.IsDynamicLineFunction = true;
      itemShapeLine.GradingPointKey = Key16.Parse("17303");
      itemShapeLine.IsStartForMainLine = true;
      itemShapeLine.Key = Key16.Parse("30300");
      itemShapeLine.FadeOut.Width = 0;
      itemShapeLine.FadeOut.FillingKnittingElementKeyOrId =
          UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
      itemShapeLine.StitchLengthBorderWidthFront = 0;
      itemShapeLine.StitchLengthBorderWidthRear = 0;
      itemShapeLine.StitchLengthBorderKeyFront = Key16.Empty;
      itemShapeLine.StitchLengthBorderKeyRear = Key16.Empty;
      tableShapeLines.AddOrSet(itemShapeLine);
      itemShapeLine = tableShapeLines.CreateItem();
      itemShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
      itemShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
      itemShapeLine.LineSteppingXInStitches = 72;
      itemShapeLine.LineSteppingYInStitches = 0;
      itemShapeLine.LineSizeXInStitches = 72;
      itemShapeLine.LineSizeYInStitches = 0;
      itemShapeLine.LineSizeXInCm = 24;
      itemShapeLine.LineSizeYInCm = 0;
      itemShapeLine.SteppingFactorHandKnitting = 0;
      itemShapeLine.IsDynamicLineFunction = true;
      itemShapeLine.GradingPointKey = Key16.Parse("17302");
      itemShapeLine.Key = Key16.Parse("30200");
      itemShapeLine.ItemColor = new DataColor("#ffffffa4");
      itemShapeLine.FadeOut.Width = 0;
      itemShapeLine.FadeOut.FillingKnittingElementKeyOrId =
          UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
      itemShapeLine.StitchLengthBorderWidthFront = 0;
      itemShapeLine.StitchLengthBorderWidthRear = 0;
      itemShapeLine.StitchLengthBorderKeyFront = Key16.Empty;
      itemShapeLine.StitchLengthBorderKeyRear = Key16.Empty;
      tableShapeLines.AddOrSet(itemShapeLine);
      itemShapeLine = tableShapeLines.CreateItem();
      itemShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
      itemShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
      itemShapeLine.LineSteppingXInStitches = 0;
      itemShapeLine.LineSteppingYInStitches = 15;
      itemShapeLine.LineSizeXInStitches = 0;
      itemShapeLine.LineSizeYInStitches = 15;
      itemShapeLine.LineSizeXInCm = 0;
      itemShapeLine.LineSizeYInCm = 5;
      itemShapeLine.SteppingFactorHandKnitting = 0;
      itemShapeLine.IsDynamicLineFunction = true;
      itemShapeLine.GradingPointKey = Key16.Parse("17304");
      itemShapeLine.IsStartForMainLine = true;
      itemShapeLine.Key = Key16.Parse("30400");
      itemShapeLine.ItemColor = new DataColor("#ffffffa4");
      itemShapeLine.FadeOut.Width = 0;
      itemShapeLine.FadeOut.FillingKnittingElementKeyOrId =
          UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
      itemShapeLine.StitchLengthBorderWidthFront = 0;
      itemShapeLine.StitchLengthBorderWidthRear = 0;
      itemShapeLine.StitchLengthBorderKeyFront = Key16.Empty;
      itemShapeLine.StitchLengthBorderKeyRear = Key16.Empty;
      tableShapeLines.AddOrSet(itemShapeLine);
      itemShapeLine = tableShapeLines.CreateItem();
      itemShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
      itemShapeLine.LineSteppingXInStitches = 0;
      // 30500/30600 rise 171 stitches / 57 cm. Per half, the rising lines therefore add up to 15 +
      // 171 = 186 stitches, or 5 + 57 = 62 cm.
      itemShapeLine.LineSteppingYInStitches = 171;
      itemShapeLine.LineSizeXInStitches = 0;
      itemShapeLine.LineSizeYInStitches = 171;
      itemShapeLine.LineSizeXInCm = 0;
      itemShapeLine.LineSizeYInCm = 57;
      itemShapeLine.SteppingFactorHandKnitting = 0;
      itemShapeLine.IsDynamicLineFunction = true;
      itemShapeLine.GradingPointKey = Key16.Parse("17305");
      itemShapeLine.Key = Key16.Parse("30500");
      itemShapeLine.ItemColor = new DataColor("#ff4040e0");
      itemShapeLine.FadeOut.Width = 0;
      itemShapeLine.FadeOut.FillingKnittingElementKeyOrId =
          UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
      itemShapeLine.StitchLengthBorderWidthFront = 0;
      itemShapeLine.StitchLengthBorderWidthRear = 0;
      itemShapeLine.StitchLengthBorderKeyFront = Key16.Empty;
      itemShapeLine.StitchLengthBorderKeyRear = Key16.Empty;
      tableShapeLines.AddOrSet(itemShapeLine);
      itemShapeLine = tableShapeLines.CreateItem();
      itemShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
      itemShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
      itemShapeLine.LineSteppingXInStitches = 0;
      itemShapeLine.LineSteppingYInStitches = 171;
      itemShapeLine.LineSizeXInStitches = 0;
      itemShapeLine.LineSizeYInStitches = 171;
      itemShapeLine.LineSizeXInCm = 0;
      itemShapeLine.LineSizeYInCm = 57;
      itemShapeLine.SteppingFactorHandKnitting = 0;
      itemShapeLine.IsDynamicLineFunction = true;
      itemShapeLine.GradingPointKey = Key16.Parse("17306");
      itemShapeLine.Key = Key16.Parse("30600");
      itemShapeLine.ItemColor = new DataColor("#ff408080");
      itemShapeLine.FadeOut.Width = 0;
      itemShapeLine.FadeOut.FillingKnittingElementKeyOrId =
          UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
      itemShapeLine.StitchLengthBorderWidthFront = 0;
      itemShapeLine.StitchLengthBorderWidthRear = 0;
      itemShapeLine.StitchLengthBorderKeyFront = Key16.Empty;
      itemShapeLine.StitchLengthBorderKeyRear = Key16.Empty;
      tableShapeLines.AddOrSet(itemShapeLine);
      itemShapeLine = tableShapeLines.CreateItem();
      itemShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
      // 30700/30800 return -72 stitches / -24 cm, so the X sizes of each half add to 72 − 72 = 0.
      // Unlike piece 65, these lines carry no marks.
      itemShapeLine.LineSteppingXInStitches = -72;
      itemShapeLine.LineSteppingYInStitches = 0;
      itemShapeLine.LineSizeXInStitches = -72;
      itemShapeLine.LineSizeYInStitches = 0;
      itemShapeLine.LineSizeXInCm = -24;
      itemShapeLine.LineSizeYInCm = 0;
      itemShapeLine.SteppingFactorHandKnitting = 0;
      itemShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
      itemShapeLine.GradingPointKey = Key16.Parse("17307");
      itemShapeLine.Key = Key16.Parse("30700");
      itemShapeLine.ItemColor = new DataColor("#ffc04000");
      itemShapeLine.FadeOut.Width = 0;
      itemShapeLine.FadeOut.FillingKnittingElementKeyOrId =
          UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
      itemShapeLine.StitchLengthBorderWidthFront = 0;
      itemShapeLine.StitchLengthBorderWidthRear = 0;
      itemShapeLine.StitchLengthBorderKeyFront = Key16.Empty;
      itemShapeLine.StitchLengthBorderKeyRear = Key16.Empty;
      tableShapeLines.AddOrSet(itemShapeLine);
      itemShapeLine = tableShapeLines.CreateItem();
      itemShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
      itemShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
      itemShapeLine.LineSteppingXInStitches = -72;
      itemShapeLine.LineSteppingYInStitches = 0;
      itemShapeLine.LineSizeXInStitches = -72;
      itemShapeLine.LineSizeYInStitches = 0;
      itemShapeLine.LineSizeXInCm = -24;
      itemShapeLine.LineSizeYInCm = 0;
      itemShapeLine.SteppingFactorHandKnitting = 0;
      itemShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
      itemShapeLine.GradingPointKey = Key16.Parse("17308");
      itemShapeLine.Key = Key16.Parse("30800");
      itemShapeLine.ItemColor = new DataColor("#ff8c632b");
      itemShapeLine.FadeOut.Width = 0;
      itemShapeLine.FadeOut.FillingKnittingElementKeyOrId =
          UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
      itemShapeLine.StitchLengthBorderWidthFront = 0;
      itemShapeLine.StitchLengthBorderWidthRear = 0;
      itemShapeLine.StitchLengthBorderKeyFront = Key16.Empty;
      itemShapeLine.StitchLengthBorderKeyRear = Key16.Empty;
      tableShapeLines.AddOrSet(itemShapeLine);
      tableShapeMarks = backRightShape.TableShapeMark;
      // Mark 1 for piece 67, placed on its origin point 65468 with Face origin in the same way as
      // mark 1 of the piece-65 shape.
      itemShapeMark = tableShapeMarks.CreateItem();
      itemShapeMark.GradingPointKey = Key16.Parse("65468");
      itemShapeMark.MarkContentKind = MarkContentKind.KnittingElement;
      itemShapeMark.OriginPointAllSizes = OriginKind.Face;
      itemShapeMark.Key = Key16.Parse("1");
      tableShapeMarks.AddOrSet(itemShapeMark);
    }
  }
}
