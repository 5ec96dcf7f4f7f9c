/*
 * Fills a shape collection with one fixed template for two fabric pieces, keyed 51 and 52, in a
 * single call to SetTemplateData. It first selects one shape size by Guid, then writes nine
 * dimensioning items and twelve mirrored grading points into the collection's grading tables, each
 * stamped with the same control Guid that the class carries as its Guid attribute. It then finds
 * the size with that Guid or creates it as base size "M". For each piece it either builds a new
 * single shape with six shape lines or, when the size already holds a shape for that piece,
 * splices the same six lines into it. Numeric keys tie everything together: dimensioning items and
 * shape lines point at grading-point keys, and each base shape element lists the shape-line keys
 * its table defines.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Data.Templates
{
    /// <summary>
    /// The attribute value is the same Guid assigned as ShapeTypeControlId on every dimensioning
    /// and grading-point item below, so changing it here means changing all of those assignments
    /// too.
    /// </summary>
    [Guid("d3ebdb74-c807-4923-9d95-242f6814a105")] // Generiere mit Tools > Create GUID
    public sealed class GksTemplateSetter57 : IGksTemplateSetter
    {
        /// <summary>
        /// Mutates shapeData in place and returns nothing. The steps run in a fixed order: size
        /// selection, dimensioning table, grading-point table, size lookup, then piece 51 and piece
        /// 52. Grading, its two tables and ShapeSizes are all dereferenced without null checks, so
        /// the caller must supply a fully set up collection.
        /// </summary>
        public void SetTemplateData(IShapeCollection shapeData)
        {
            // This Guid string is the same one each size-specific dimensioning entry gets and the
            // one the size lookup further down searches for. It is assigned before that size is
            // found or created, so the selection is written even when the collection has no such
            // size yet.
            shapeData.Grading.SelectedShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

            #region Dimensioning
            //ITableRefDimensioning -> "TableRefDimensioning"
            ITableRefDimensioning tableDimensioning = shapeData.Grading.TableDimensioning;

            #region Line 1 - Vorder- und Rückenteil Abnäher Maß-Position

            // Every dimensioning item follows one sequence: CreateItem, set flags and keys, attach
            // one size-specific entry and one or two concrete point-to-point entries, then
            // AddOrSet. The item reaches the table only at that last call, after all its sub-data
            // is attached.
            ITableItemRefDimensioning tableItemDimensioning = tableDimensioning.CreateItem();

            // Only items 5651, 5652, 16152, 16251 and 7552 assign IsHorizontal; items 16051,
            // 16052, 5851 and 16352 never touch it and keep whatever CreateItem gives them.
            tableItemDimensioning.IsHorizontal = true;
            // Piece key 51 must agree with the FabricPieceKey of the single shape built for piece
            // 51 further down and with the integer 51 in its lookup lambdas. Renumbering a piece
            // means changing every one of these occurrences.
            tableItemDimensioning.FabricPieceKey = Key16.Parse("51"); // Optional, if not set use 0 as default
            tableItemDimensioning.ShapeTypeControlId = Guid.Parse("d3ebdb74-c807-4923-9d95-242f6814a105"); // Muss der eigenen Formel ID entsprechen!!
            // Item keys are the base key plus the piece key: 5600 + 51 = 5651 here, 5600 + 52 =
            // 5652 for the next item, 16000 + 51 = 16051 and 16000 + 52 = 16052 after that. All
            // nine items follow this, so two pieces sharing one measurement or formula key still
            // get distinct item keys.
            tableItemDimensioning.Key = Key16.Parse("5651"); // Should be unique within the table, sonst Replacement gegebenenfalls anwenden
            // Set measurement and formula keys
            tableItemDimensioning.MeasurementKey = Key16.Parse("5600");

            // Add size specific dimensioning data
            var sizeData5651_51 = tableItemDimensioning.CreateSizeSpecificDimensioningData();
            // new Guid(string) and Guid.Parse give the same value for this string. It links the
            // entry to the size selected at the top, so a change of size must update every
            // ShapeSizeId assignment together with that selection.
            sizeData5651_51.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            // The size-specific entry is attached before the concrete entries; each item in this
            // method gets exactly one.
            tableItemDimensioning.AddSizeSpecificDimensioningData(sizeData5651_51);

            // Add concrete dimensioning data
            var dimData5651_51 = tableItemDimensioning.CreateConcreteDimensioningData();

            // 1001 and 1002 are a mirror pair in the grading-point table below, each naming the
            // other as its mirrored point, so this span runs between two points that mirror each
            // other on the vertical axis.
            dimData5651_51.StartGradingPointKey = Key16.Parse("1001");
            dimData5651_51.EndGradingPointKey = Key16.Parse("1002");
            // Factor and Offset are stored on the entry as given; no measurement is computed in
            // this method. Every concrete entry here uses Factor 1, so only the Offset differs
            // between them (4 here).
            dimData5651_51.Factor = 1;
            dimData5651_51.Offset = 4;

            tableItemDimensioning.AddConcreteDimensioningData(dimData5651_51);



            // Hands the finished item to the table. The variable is reassigned right after to a
            // fresh CreateItem for the next item.
            tableDimensioning.AddOrSet(tableItemDimensioning);

            #endregion  // Line 1 - Vorder- und Rückenteil Abnäher Maß-Position

            #region Line 2 - Vorder- und Rückenteil Abnäher Offset

            // Same pattern as item 5651 on piece 52: horizontal, measurement key 5600, spanning
            // the piece-52 pair 2001/2002, with Offset 0 instead of 4.
            tableItemDimensioning = tableDimensioning.CreateItem();

            tableItemDimensioning.IsHorizontal = true;
            tableItemDimensioning.FabricPieceKey = Key16.Parse("52"); // Optional, if not set use 0 as default
            tableItemDimensioning.ShapeTypeControlId = Guid.Parse("d3ebdb74-c807-4923-9d95-242f6814a105"); // Muss der eigenen Formel ID entsprechen!!
            tableItemDimensioning.Key = Key16.Parse("5652"); // Should be unique within the table, sonst Replacement gegebenenfalls anwenden
            // Set measurement and formula keys
            tableItemDimensioning.MeasurementKey = Key16.Parse("5600");

            // Add size specific dimensioning data
            var sizeData5652_51 = tableItemDimensioning.CreateSizeSpecificDimensioningData();
            sizeData5652_51.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            tableItemDimensioning.AddSizeSpecificDimensioningData(sizeData5652_51);

            // Add concrete dimensioning data

            var dimData5652_51 = tableItemDimensioning.CreateConcreteDimensioningData();

            // 2001 and 2002 name each other as mirrored points in the grading-point table,
            // matching how 1001/1002 pair up on piece 51.
            dimData5652_51.StartGradingPointKey = Key16.Parse("2001");
            dimData5652_51.EndGradingPointKey = Key16.Parse("2002");
            dimData5652_51.Factor = 1;
            dimData5652_51.Offset = 0;

            tableItemDimensioning.AddConcreteDimensioningData(dimData5652_51);


            // Both items on measurement key 5600 are now in the table, one per piece.
            tableDimensioning.AddOrSet(tableItemDimensioning);

            #endregion  // Line 2 - Vorder- und Rückenteil Abnäher Offset

            #region Line 3 - Vorderteil Oberkante Abnäher

            // Items 16051 and 16052 use FormulaKey 16000 instead of a MeasurementKey and leave
            // IsHorizontal unset; they differ only by piece, points and key.
            tableItemDimensioning = tableDimensioning.CreateItem();

            tableItemDimensioning.FabricPieceKey = Key16.Parse("51"); // Optional, if not set use 0 as default
            tableItemDimensioning.ShapeTypeControlId = Guid.Parse("d3ebdb74-c807-4923-9d95-242f6814a105"); // Muss der eigenen Formel ID entsprechen!!
            tableItemDimensioning.Key = Key16.Parse("16051"); // Should be unique within the table, sonst Replacement gegebenenfalls anwenden
            // Set measurement and formula keys
            tableItemDimensioning.FormulaKey = Key16.Parse("16000");

            // Add size specific dimensioning data
            var sizeData16051_51 = tableItemDimensioning.CreateSizeSpecificDimensioningData();
            sizeData16051_51.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            tableItemDimensioning.AddSizeSpecificDimensioningData(sizeData16051_51);

            // Add concrete dimensioning data

            var dimData16051_51 = tableItemDimensioning.CreateConcreteDimensioningData();

            // Ends at 1001, one half of the pair item 5651 spans, with Offset -3.
            dimData16051_51.StartGradingPointKey = Key16.Parse("1321");
            dimData16051_51.EndGradingPointKey = Key16.Parse("1001");
            dimData16051_51.Factor = 1;
            dimData16051_51.Offset = -3;

            // One concrete entry only; the two-entry items come later with keys 5851 and 16352.
            tableItemDimensioning.AddConcreteDimensioningData(dimData16051_51);


            tableDimensioning.AddOrSet(tableItemDimensioning);

            #endregion  // Line 3 - Vorderteil Oberkante Abnäher

            #region Line 4 - Rückenteil Oberkante Abnäher

            tableItemDimensioning = tableDimensioning.CreateItem();

            // Piece 52 counterpart of item 16051: same formula key 16000 and Offset -3.
            tableItemDimensioning.FabricPieceKey = Key16.Parse("52"); // Optional, if not set use 0 as default
            tableItemDimensioning.ShapeTypeControlId = Guid.Parse("d3ebdb74-c807-4923-9d95-242f6814a105"); // Muss der eigenen Formel ID entsprechen!!
            tableItemDimensioning.Key = Key16.Parse("16052"); // Should be unique within the table, sonst Replacement gegebenenfalls anwenden
            // Set measurement and formula keys
            tableItemDimensioning.FormulaKey = Key16.Parse("16000");

            // Add size specific dimensioning data
            var sizeData16052_51 = tableItemDimensioning.CreateSizeSpecificDimensioningData();
            sizeData16052_51.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            tableItemDimensioning.AddSizeSpecificDimensioningData(sizeData16052_51);

            // Add concrete dimensioning data
            var dimData16052_51 = tableItemDimensioning.CreateConcreteDimensioningData();

            // End point 2001 plays the role 1001 plays for item 16051, so the two items stay
            // symmetric between the pieces.
            dimData16052_51.StartGradingPointKey = Key16.Parse("2321");
            dimData16052_51.EndGradingPointKey = Key16.Parse("2001");
            dimData16052_51.Factor = 1;
            dimData16052_51.Offset = -3;

            tableItemDimensioning.AddConcreteDimensioningData(dimData16052_51);


            // After this call the table holds four items, two per piece.
            tableDimensioning.AddOrSet(tableItemDimensioning);

            #endregion  // Line 4 - Rückenteil Oberkante Abnäher

            #region Line 5 - Rückenteil Mitte hinten oben

            tableItemDimensioning = tableDimensioning.CreateItem();

            // Horizontal item on formula key 16100, with a comment marking the formula key as
            // required for it.
            tableItemDimensioning.IsHorizontal = true;
            tableItemDimensioning.FabricPieceKey = Key16.Parse("52"); // Optional, if not set use 0 as default
            tableItemDimensioning.ShapeTypeControlId = Guid.Parse("d3ebdb74-c807-4923-9d95-242f6814a105"); // Muss der eigenen Formel ID entsprechen!!
            tableItemDimensioning.Key = Key16.Parse("16152"); // Should be unique within the table, sonst Replacement gegebenenfalls anwenden
            // Set measurement and formula keys - MUST  have (!!)
            tableItemDimensioning.FormulaKey = Key16.Parse("16100");

            // Add size specific dimensioning data
            var sizeData16152_51 = tableItemDimensioning.CreateSizeSpecificDimensioningData();
            sizeData16152_51.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            tableItemDimensioning.AddSizeSpecificDimensioningData(sizeData16152_51);

            // Add concrete dimensioning data

            var dimData16152_51 = tableItemDimensioning.CreateConcreteDimensioningData();

            dimData16152_51.StartGradingPointKey = Key16.Parse("2343");
            dimData16152_51.EndGradingPointKey = Key16.Parse("2344");
            dimData16152_51.Factor = 1;
            // Offset 9 is the only positive offset besides the 4 used by items 5651 and 5851.
            dimData16152_51.Offset = 9;

            tableItemDimensioning.AddConcreteDimensioningData(dimData16152_51);

            tableDimensioning.AddOrSet(tableItemDimensioning);

            #endregion  // Rückenteil Mitte hinten oben

            #region Line 6 - Vorderteil Mitte vorne-oben

            tableItemDimensioning = tableDimensioning.CreateItem();

            // Horizontal item on formula key 16200 for piece 51; with 16152 it forms the second
            // pair of items that span a mirrored pair of narrowing-line points.
            tableItemDimensioning.IsHorizontal = true;
            tableItemDimensioning.FabricPieceKey = Key16.Parse("51"); // Optional, if not set use 0 as default
            tableItemDimensioning.ShapeTypeControlId = Guid.Parse("d3ebdb74-c807-4923-9d95-242f6814a105"); // Muss der eigenen Formel ID entsprechen!!
            tableItemDimensioning.Key = Key16.Parse("16251"); // Should be unique within the table, sonst Replacement gegebenenfalls anwenden
            // Set measurement and formula keys
            tableItemDimensioning.FormulaKey = Key16.Parse("16200");

            // Add size specific dimensioning data
            var sizeData16251_51 = tableItemDimensioning.CreateSizeSpecificDimensioningData();
            sizeData16251_51.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            tableItemDimensioning.AddSizeSpecificDimensioningData(sizeData16251_51);

            // Add concrete dimensioning data

            var dimData16251_51 = tableItemDimensioning.CreateConcreteDimensioningData();

            dimData16251_51.StartGradingPointKey = Key16.Parse("1344");
            dimData16251_51.EndGradingPointKey = Key16.Parse("1343");
            dimData16251_51.Factor = 1;
            dimData16251_51.Offset = -4;

            tableItemDimensioning.AddConcreteDimensioningData(dimData16251_51);


            // Six items are in the table at this point.
            tableDimensioning.AddOrSet(tableItemDimensioning);

            #endregion  // Vorderteil Mitte vorne-oben

            #region Line 7 - Spiegelgröße Abnäher

            tableItemDimensioning = tableDimensioning.CreateItem();

            // Item 5851 leaves IsHorizontal unset and carries two concrete entries instead of one.
            tableItemDimensioning.FabricPieceKey = Key16.Parse("51"); // Optional, if not set use 0 as default
            tableItemDimensioning.ShapeTypeControlId = Guid.Parse("d3ebdb74-c807-4923-9d95-242f6814a105"); // Muss der eigenen Formel ID entsprechen!!
            tableItemDimensioning.Key = Key16.Parse("5851"); // Should be unique within the table, sonst Replacement gegebenenfalls anwenden
            // Set measurement and formula keys
            tableItemDimensioning.MeasurementKey = Key16.Parse("5800");

            // Add size specific dimensioning data
            var sizeData5851_51 = tableItemDimensioning.CreateSizeSpecificDimensioningData();
            sizeData5851_51.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            tableItemDimensioning.AddSizeSpecificDimensioningData(sizeData5851_51);

            // Add concrete dimensioning data
            var dimData5851_51 = tableItemDimensioning.CreateConcreteDimensioningData();

            dimData5851_51.StartGradingPointKey = Key16.Parse("1002");
            dimData5851_51.EndGradingPointKey = Key16.Parse("1344");
            dimData5851_51.Factor = 1;
            dimData5851_51.Offset = 4;

            tableItemDimensioning.AddConcreteDimensioningData(dimData5851_51);

            // Add concrete dimensioning data
            var dimData5651_51_2 = tableItemDimensioning.CreateConcreteDimensioningData();

            dimData5651_51_2.StartGradingPointKey = Key16.Parse("1002");
            dimData5651_51_2.EndGradingPointKey = Key16.Parse("1342");
            dimData5651_51_2.Factor = 1;
            dimData5651_51_2.Offset = 4;

            tableItemDimensioning.AddConcreteDimensioningData(dimData5651_51_2);


            // Both concrete entries were added before this call, so the item is handed over with
            // both.
            tableDimensioning.AddOrSet(tableItemDimensioning);

            #endregion  // Spiegelgröße Abnäher

            #region Line 8 - Rückenteil Oberkante

            tableItemDimensioning = tableDimensioning.CreateItem();

            // Item 16352 on formula key 16300 has the same two-entry shape as 5851, but on piece
            // 52 and on the lines without RightHalf.
            tableItemDimensioning.FabricPieceKey = Key16.Parse("52"); // Optional, if not set use 0 as default
            tableItemDimensioning.ShapeTypeControlId = Guid.Parse("d3ebdb74-c807-4923-9d95-242f6814a105"); // Muss der eigenen Formel ID entsprechen!!
            tableItemDimensioning.Key = Key16.Parse("16352"); // Should be unique within the table, sonst Replacement gegebenenfalls anwenden
            // Set measurement and formula keys
            tableItemDimensioning.FormulaKey = Key16.Parse("16300");

            // Add size specific dimensioning data
            var sizeData16352_51 = tableItemDimensioning.CreateSizeSpecificDimensioningData();
            sizeData16352_51.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            tableItemDimensioning.AddSizeSpecificDimensioningData(sizeData16352_51);

            // Add concrete dimensioning data
            var dimData16352_51 = tableItemDimensioning.CreateConcreteDimensioningData();

            dimData16352_51.StartGradingPointKey = Key16.Parse("2001");
            dimData16352_51.EndGradingPointKey = Key16.Parse("2343");
            dimData16352_51.Factor = 1;
            dimData16352_51.Offset = -4;

            tableItemDimensioning.AddConcreteDimensioningData(dimData16352_51);

            // Add concrete dimensioning data
            var dimData16352_51_2 = tableItemDimensioning.CreateConcreteDimensioningData();

            dimData16352_51_2.StartGradingPointKey = Key16.Parse("2001");
            dimData16352_51_2.EndGradingPointKey = Key16.Parse("2341");
            dimData16352_51_2.Factor = 1;
            dimData16352_51_2.Offset = -4;

            tableItemDimensioning.AddConcreteDimensioningData(dimData16352_51_2);


            // Eight items are now in the table.
            tableDimensioning.AddOrSet(tableItemDimensioning);

            #endregion  // Rückenteil Oberkante

            #region Line 9 - Spiegelgröße V/R seitl. Oberkante

            tableItemDimensioning = tableDimensioning.CreateItem();

            // Horizontal item on measurement key 7500; 7500 + 52 = 7552 follows the same key rule
            // as the others.
            tableItemDimensioning.IsHorizontal = true;
            tableItemDimensioning.FabricPieceKey = Key16.Parse("52"); // Optional, if not set use 0 as default
            tableItemDimensioning.ShapeTypeControlId = Guid.Parse("d3ebdb74-c807-4923-9d95-242f6814a105"); // Muss der eigenen Formel ID entsprechen!!
            tableItemDimensioning.Key = Key16.Parse("7552"); // Should be unique within the table, sonst Replacement gegebenenfalls anwenden
            // Set measurement and formula keys
            tableItemDimensioning.MeasurementKey = Key16.Parse("7500");

            // Add size specific dimensioning data
            var sizeData7552_51 = tableItemDimensioning.CreateSizeSpecificDimensioningData();
            sizeData7552_51.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            tableItemDimensioning.AddSizeSpecificDimensioningData(sizeData7552_51);

            // Add concrete dimensioning data
            var dimData7552_51 = tableItemDimensioning.CreateConcreteDimensioningData();

            // 2343 and 2341 both belong to piece-52 lines without RightHalf (34300 and 34100), so
            // this span stays on one side of the mirror pairs. Offset -10 is the largest offset in
            // the table.
            dimData7552_51.StartGradingPointKey = Key16.Parse("2343");
            dimData7552_51.EndGradingPointKey = Key16.Parse("2341");
            dimData7552_51.Factor = 1;
            dimData7552_51.Offset = -10;

            tableItemDimensioning.AddConcreteDimensioningData(dimData7552_51);

            // Last of the nine dimensioning items; the grading-point table is filled next.
            tableDimensioning.AddOrSet(tableItemDimensioning);

            #endregion  // Spiegelgröße V/R seitl. Oberkante
            #endregion

            #region Grading Point
            // Grading point -> "TableRefGradingPoint"
            ITableRefGradingPoint tableGradingPoint = shapeData.Grading.TableGradingPoint;

            #region   Gradingpoint 1-1 -> "Vorderteil: Mitte vorne
            // adding a single grading point reference -> "TableItemRefGradingPoint"
            ITableItemRefGradingPoint tableItemGradingPoint = tableGradingPoint.CreateItem();

            // Every grading point follows one sequence: CreateItem, piece key, one Mirror
            // dependency on the vertical axis that names its partner, control Guid, Key, then
            // AddOrSet. Partners are registered both ways, giving six pairs: 1343/1344, 1341/1342,
            // 1001/1002, 2343/2344, 2341/2342 and 2001/2002.
            tableItemGradingPoint.FabricPieceKey = Key16.Parse("51"); // Optional, if not set use 0 as default
            // The kind is passed to CreateDependency up front; the dependency is then attached by
            // the explicit AddDependency call below.
            var tableItemDependency = tableItemGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
            // All twelve dependencies in this method use this same orientation.
            tableItemDependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            // 1344 is only added two items later, so this reference is written before its target
            // is in the table.
            tableItemDependency.KindMirrorGradingPointMirrored = Key16.Parse("1344");
            tableItemGradingPoint.AddDependency(tableItemDependency);

            tableItemGradingPoint.ShapeTypeControlId = Guid.Parse("d3ebdb74-c807-4923-9d95-242f6814a105"); // Muss der eigenen Formel ID entsprechen!!
            // Points of piece 51 have keys starting with 1 (1341 to 1344, 1001, 1002); points of
            // piece 52 have the matching keys starting with 2.
            tableItemGradingPoint.Key = Key16.Parse("1343"); // Should be unique within the table, sonst Replacement gegebenenfalls anwenden

            // The item and dependency variables are reused for each following point.
            tableGradingPoint.AddOrSet(tableItemGradingPoint);

            #endregion // Gradingpoint 1-1 -> "Vorderteil: Mitte vorne

            #region   Gradingpoint 1-2 ->  "Vorderteil: Mitte unten", "TableItemRefGradingPoint"
            // adding a single grading point reference -> "TableItemRefGradingPoint"
            tableItemGradingPoint = tableGradingPoint.CreateItem();

            tableItemGradingPoint.FabricPieceKey = Key16.Parse("51"); // Optional, if not set use 0 as default
            tableItemDependency = tableItemGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
            tableItemDependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            tableItemDependency.KindMirrorGradingPointMirrored = Key16.Parse("1342");
            tableItemGradingPoint.AddDependency(tableItemDependency);
            tableItemGradingPoint.ShapeTypeControlId = Guid.Parse("d3ebdb74-c807-4923-9d95-242f6814a105"); // Muss der eigenen Formel ID entsprechen!!
            tableItemGradingPoint.Key = Key16.Parse("1341"); // Should be unique within the table, sonst Replacement gegebenenfalls anwenden

            tableGradingPoint.AddOrSet(tableItemGradingPoint);

            #endregion // Gradingpoint 1-2 -> "Vorderteil: Mitte unten"

            #region   Gradingpoint 2 ->  "Vorderteil: Mitte vorne", "TableItemRefGradingPoint"
            // adding a single grading point reference -> "TableItemRefGradingPoint"
            tableItemGradingPoint = tableGradingPoint.CreateItem();

            tableItemGradingPoint.FabricPieceKey = Key16.Parse("51"); // Optional, if not set use 0 as default
            tableItemDependency = tableItemGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
            tableItemDependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            // Completes the 1343/1344 pair begun with the first grading point.
            tableItemDependency.KindMirrorGradingPointMirrored = Key16.Parse("1343");
            tableItemGradingPoint.AddDependency(tableItemDependency);
            tableItemGradingPoint.ShapeTypeControlId = Guid.Parse("d3ebdb74-c807-4923-9d95-242f6814a105"); // Muss der eigenen Formel ID entsprechen!!
            tableItemGradingPoint.Key = Key16.Parse("1344"); // Should be unique within the table, sonst Replacement gegebenenfalls anwenden

            tableGradingPoint.AddOrSet(tableItemGradingPoint);

            #endregion // Gradingpoint 2 -> "Vorderteil: Mitte vorne" 

            #region   Gradingpoint 2-2 ->  "Vorderteil: Mitte unten", "TableItemRefGradingPoint"
            // adding a single grading point reference -> "TableItemRefGradingPoint"
            tableItemGradingPoint = tableGradingPoint.CreateItem();

            tableItemGradingPoint.FabricPieceKey = Key16.Parse("51"); // Optional, if not set use 0 as default
            tableItemDependency = tableItemGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
            tableItemDependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            // Completes the 1341/1342 pair.
            tableItemDependency.KindMirrorGradingPointMirrored = Key16.Parse("1341");
            tableItemGradingPoint.AddDependency(tableItemDependency);
            tableItemGradingPoint.ShapeTypeControlId = Guid.Parse("d3ebdb74-c807-4923-9d95-242f6814a105"); // Muss der eigenen Formel ID entsprechen!!
            tableItemGradingPoint.Key = Key16.Parse("1342"); // Should be unique within the table, sonst Replacement gegebenenfalls anwenden

            tableGradingPoint.AddOrSet(tableItemGradingPoint);

            #endregion // Gradingpoint 2-2 -> "Vorderteil: Mitte unten"

            #region   Gradingpoint 3-1 ->  "Rückenteil: Mitte hinten", "TableItemRefGradingPoint"
            // adding a single grading point reference -> "TableItemRefGradingPoint"
            tableItemGradingPoint = tableGradingPoint.CreateItem();

            // The piece-52 points repeat the piece-51 layout with keys offset by 1000 (1343
            // becomes 2343), so the shape-line table of piece 52 can point at them in the same
            // way.
            tableItemGradingPoint.FabricPieceKey = Key16.Parse("52"); // Optional, if not set use 0 as default
            tableItemDependency = tableItemGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
            tableItemDependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            tableItemDependency.KindMirrorGradingPointMirrored = Key16.Parse("2344");
            tableItemGradingPoint.AddDependency(tableItemDependency);
            tableItemGradingPoint.ShapeTypeControlId = Guid.Parse("d3ebdb74-c807-4923-9d95-242f6814a105"); // Muss der eigenen Formel ID entsprechen!!
            tableItemGradingPoint.Key = Key16.Parse("2343"); // Should be unique within the table, sonst Replacement gegebenenfalls anwenden

            tableGradingPoint.AddOrSet(tableItemGradingPoint);

            #endregion // Gradingpoint 3-1 -> "Rückenteil: Mitte hinten"

            #region   Gradingpoint 3-2 ->  "Rückenteil: Mitte unten", "TableItemRefGradingPoint"
            // adding a single grading point reference -> "TableItemRefGradingPoint"
            tableItemGradingPoint = tableGradingPoint.CreateItem();

            tableItemGradingPoint.FabricPieceKey = Key16.Parse("52"); // Optional, if not set use 0 as default
            tableItemDependency = tableItemGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
            tableItemDependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            tableItemDependency.KindMirrorGradingPointMirrored = Key16.Parse("2342");
            tableItemGradingPoint.AddDependency(tableItemDependency);
            tableItemGradingPoint.ShapeTypeControlId = Guid.Parse("d3ebdb74-c807-4923-9d95-242f6814a105"); // Muss der eigenen Formel ID entsprechen!!
            tableItemGradingPoint.Key = Key16.Parse("2341"); // Should be unique within the table, sonst Replacement gegebenenfalls anwenden

            tableGradingPoint.AddOrSet(tableItemGradingPoint);

            #endregion // Gradingpoint 3-2 ->  "Rückenteil: Mitte unten"

            #region   Gradingpoint 3-3 ->  "Rückenteil: Mitte hinten", "TableItemRefGradingPoint"
            // adding a single grading point reference -> "TableItemRefGradingPoint"
            tableItemGradingPoint = tableGradingPoint.CreateItem();

            tableItemGradingPoint.FabricPieceKey = Key16.Parse("52"); // Optional, if not set use 0 as default
            tableItemDependency = tableItemGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
            tableItemDependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            // Completes the 2343/2344 pair that item 16152 spans.
            tableItemDependency.KindMirrorGradingPointMirrored = Key16.Parse("2343");
            tableItemGradingPoint.AddDependency(tableItemDependency);
            tableItemGradingPoint.ShapeTypeControlId = Guid.Parse("d3ebdb74-c807-4923-9d95-242f6814a105"); // Muss der eigenen Formel ID entsprechen!!
            tableItemGradingPoint.Key = Key16.Parse("2344"); // Should be unique within the table, sonst Replacement gegebenenfalls anwenden

            tableGradingPoint.AddOrSet(tableItemGradingPoint);

            #endregion // Gradingpoint 3-3 -> "Rückenteil: Mitte hinten"

            #region   Gradingpoint 3-4 ->  "Rückenteil: Mitte unten", "TableItemRefGradingPoint"
            // adding a single grading point reference -> "TableItemRefGradingPoint"
            tableItemGradingPoint = tableGradingPoint.CreateItem();

            tableItemGradingPoint.FabricPieceKey = Key16.Parse("52"); // Optional, if not set use 0 as default
            tableItemDependency = tableItemGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
            tableItemDependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            // Completes the 2341/2342 pair.
            tableItemDependency.KindMirrorGradingPointMirrored = Key16.Parse("2341");
            tableItemGradingPoint.AddDependency(tableItemDependency);
            tableItemGradingPoint.ShapeTypeControlId = Guid.Parse("d3ebdb74-c807-4923-9d95-242f6814a105"); // Muss der eigenen Formel ID entsprechen!!
            tableItemGradingPoint.Key = Key16.Parse("2342"); // Should be unique within the table, sonst Replacement gegebenenfalls anwenden

            tableGradingPoint.AddOrSet(tableItemGradingPoint);

            #endregion // Gradingpoint 3-4 ->  "Rückenteil: Mitte unten"

            #region   Gradingpoint 4-1 ->  "Vorderteil: Mitte vorne oben", "TableItemRefGradingPoint"
            // adding a single grading point reference -> "TableItemRefGradingPoint"
            tableItemGradingPoint = tableGradingPoint.CreateItem();

            tableItemGradingPoint.FabricPieceKey = Key16.Parse("51"); // Optional, if not set use 0 as default
            tableItemDependency = tableItemGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
            tableItemDependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            // 1001/1002 are the points item 5651 spans; 1002 is also the shared start of both
            // entries of item 5851, and 1001 ends item 16051.
            tableItemDependency.KindMirrorGradingPointMirrored = Key16.Parse("1002");
            tableItemGradingPoint.AddDependency(tableItemDependency);
            tableItemGradingPoint.ShapeTypeControlId = Guid.Parse("d3ebdb74-c807-4923-9d95-242f6814a105"); // Muss der eigenen Formel ID entsprechen!!
            tableItemGradingPoint.Key = Key16.Parse("1001"); // Should be unique within the table, sonst Replacement gegebenenfalls anwenden

            tableGradingPoint.AddOrSet(tableItemGradingPoint);

            #endregion // Gradingpoint 4-1 -> "Vorderteil: Mitte vorne oben"

            #region   Gradingpoint 4-2 ->  "Vorderteil: Mitte vorne-oben", "TableItemRefGradingPoint"
            // adding a single grading point reference -> "TableItemRefGradingPoint"
            tableItemGradingPoint = tableGradingPoint.CreateItem();

            tableItemGradingPoint.FabricPieceKey = Key16.Parse("51"); // Optional, if not set use 0 as default
            tableItemDependency = tableItemGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
            tableItemDependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            // Completes the 1001/1002 pair.
            tableItemDependency.KindMirrorGradingPointMirrored = Key16.Parse("1001");
            tableItemGradingPoint.AddDependency(tableItemDependency);
            tableItemGradingPoint.ShapeTypeControlId = Guid.Parse("d3ebdb74-c807-4923-9d95-242f6814a105"); // Muss der eigenen Formel ID entsprechen!!
            tableItemGradingPoint.Key = Key16.Parse("1002"); // Should be unique within the table, sonst Replacement gegebenenfalls anwenden

            tableGradingPoint.AddOrSet(tableItemGradingPoint);

            #endregion // Gradingpoint 4-2 -> "Vorderteil: Mitte vorne-oben"

            #region   Gradingpoint 5-1 ->  "Rückenteil: Mitte hinten oben", "TableItemRefGradingPoint"
            // adding a single grading point reference -> "TableItemRefGradingPoint"
            tableItemGradingPoint = tableGradingPoint.CreateItem();

            tableItemGradingPoint.FabricPieceKey = Key16.Parse("52"); // Optional, if not set use 0 as default
            tableItemDependency = tableItemGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
            tableItemDependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            // 2001/2002 are the points item 5652 spans; 2001 also starts both entries of item
            // 16352 and ends item 16052.
            tableItemDependency.KindMirrorGradingPointMirrored = Key16.Parse("2002");
            tableItemGradingPoint.AddDependency(tableItemDependency);
            tableItemGradingPoint.ShapeTypeControlId = Guid.Parse("d3ebdb74-c807-4923-9d95-242f6814a105"); // Muss der eigenen Formel ID entsprechen!!
            tableItemGradingPoint.Key = Key16.Parse("2001"); // Should be unique within the table, sonst Replacement gegebenenfalls anwenden

            tableGradingPoint.AddOrSet(tableItemGradingPoint);

            #endregion // Gradingpoint 5-1 ->  "Rückenteil: Mitte hinten oben"

            #region   Gradingpoint 5-2 ->  "Rückenteil: Mitte hinten oben", "TableItemRefGradingPoint"
            // adding a single grading point reference -> "TableItemRefGradingPoint"
            tableItemGradingPoint = tableGradingPoint.CreateItem();

            tableItemGradingPoint.FabricPieceKey = Key16.Parse("52"); // Optional, if not set use 0 as default
            tableItemDependency = tableItemGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
            tableItemDependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            tableItemDependency.KindMirrorGradingPointMirrored = Key16.Parse("2001");
            tableItemGradingPoint.AddDependency(tableItemDependency);
            tableItemGradingPoint.ShapeTypeControlId = Guid.Parse("d3ebdb74-c807-4923-9d95-242f6814a105"); // Muss der eigenen Formel ID entsprechen!!
            tableItemGradingPoint.Key = Key16.Parse("2002"); // Should be unique within the table, sonst Replacement gegebenenfalls anwenden

            // Completes the 2001/2002 pair and ends the grading-point table; twelve points are now
            // registered.
            tableGradingPoint.AddOrSet(tableItemGradingPoint);

            #endregion // Gradingpoint 5-2 ->  "Rückenteil: Mitte hinten oben"
            #endregion

            // Searches by the Guid selected at the top; the string is parsed again for each size
            // compared.
            var shapeSize = shapeData.ShapeSizes.FirstOrDefault(size => size.Id == Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"));
            // When no size carries that Guid, a new one is created here.
            if (shapeSize == null)
            {
                // The name "M" is passed at creation; the Id is assigned afterwards so it matches
                // the grading selection and every size-specific dimensioning entry.
                shapeSize = shapeData.CreateShapeSize("M");
                // IsBase is set only on a newly created size; a size found by the lookup keeps its
                // current flag.
                shapeSize.IsBase = true;
                shapeSize.Id = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            }

            #region Shape - Vorderteil
            // Chooses between building piece 51 from scratch and extending an existing shape for
            // it. The test compares the numeric Key of each shape's FabricPieceKey with 51, so it
            // must stay in step with the Key16.Parse("51") used elsewhere.
            if (!shapeSize.SingleShapes.Any(siSh => siSh.FabricPieceKey.Key == 51))
            {
                #region SingleShape
                // CreateBaseShapeElement runs before BaseShapeElement is read below.
                ISingleShapeData singleShape = shapeData.CreateNewSingleShape(shapeSize);
                singleShape.CreateBaseShapeElement();

                // Both pieces get this same dimension pair and Grading input type.
                singleShape.SetDimension(150, 187);
                singleShape.ShapeInputType = ShapeInputType.Grading;
                singleShape.FabricPieceKey = Key16.Parse("51"); // -> muss durch die eigene Stückticket-Nummer ersetzt werden - ist für die Zuordnung in der FitPart Eingabe notwendig

                var baseShapeElement = singleShape.BaseShapeElement;

                // Mirroring is set to none on the base element; the right side instead has its own
                // lines marked RightHalf (34400, 34401, 34200) that use the mirrored grading
                // points.
                baseShapeElement.GeometryMirrorType = MirrorKind.None;

                // Key order: the three lines without RightHalf (34300, 34301, 34100), then their
                // RightHalf counterparts in the same order. Each key listed here is defined by a
                // table item below with the same Key.
                baseShapeElement.AddShapeLineKey(Key16.Parse("34300"));
                baseShapeElement.AddShapeLineKey(Key16.Parse("34301"));
                baseShapeElement.AddShapeLineKey(Key16.Parse("34100"));
                baseShapeElement.AddShapeLineKey(Key16.Parse("34400"));
                baseShapeElement.AddShapeLineKey(Key16.Parse("34401"));
                baseShapeElement.AddShapeLineKey(Key16.Parse("34200"));

                // Both pieces use the same six keys, each in its own shape's TableShapeLine.
                ITableRefShapeLine tableShapeLine = singleShape.TableShapeLine;
                var tableShapeLineItem = tableShapeLine.CreateItem();
                tableShapeLineItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularOutsideForm;
                tableShapeLineItem.LineSteppingXInStitches = 0;
                tableShapeLineItem.LineSteppingYInStitches = 0;
                tableShapeLineItem.SteppingFactor = 0;
                tableShapeLineItem.LineSizeXInStitches = -62;
                tableShapeLineItem.LineSizeYInStitches = 75;
                tableShapeLineItem.LineSizeXInCm = -19.375;
                tableShapeLineItem.LineSizeYInCm = 19.7368421052632;
                tableShapeLineItem.SteppingFactorHandKnitting = 0;
                tableShapeLineItem.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                tableShapeLineItem.IsDynamicLineFunction = true;
                tableShapeLineItem.GradingPointKey = Key16.Parse("1343");
                // CurveParameterForMainLine is never assigned, only its properties, so CreateItem
                // must hand out an item whose curve parameter object already exists.
                tableShapeLineItem.CurveParameterForMainLine.StepWidthNarrowing = 2;
                tableShapeLineItem.CurveParameterForMainLine.IsCurveBindOffAllowed = true;
                tableShapeLineItem.CurveParameterForMainLine.MinStepHeightAtEnd = 2;
                tableShapeLineItem.CurveParameterForMainLine.IsFixedBindOffWidthInStitches = true;
                tableShapeLineItem.Key = Key16.Parse("34300");
                // Each key has the same color on both pieces and in both branches, for example
                // #ff80c0c0 for 34300.
                tableShapeLineItem.ItemColor = new DataColor("#ff80c0c0");
                tableShapeLine.AddOrSet(tableShapeLineItem);

                // Bind-off subline 34301, placed after 34300 in the key list. It has no grading
                // point or curve type, uses stitch density key 1, and is sized only in cm (-1.5
                // along X, zero stitches).
                tableShapeLineItem = tableShapeLine.CreateItem();
                tableShapeLineItem.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
                tableShapeLineItem.IsDynamicLineFunction = true;
                tableShapeLineItem.LineSteppingXInStitches = 0;
                tableShapeLineItem.LineSteppingYInStitches = 0;
                tableShapeLineItem.LineSizeXInStitches = 0;
                tableShapeLineItem.LineSizeYInStitches = 0;
                tableShapeLineItem.LineSizeXInCm = -1.5;
                tableShapeLineItem.LineSizeYInCm = 0;
                tableShapeLineItem.StitchDensityKey = Key16.Parse("1");
                // Both subline flags are set together on every bind-off line in this method.
                tableShapeLineItem.IsInsertedByBindOffForSubLine = true;
                tableShapeLineItem.IsSteppingFactorFixedForSubLine = true;
                tableShapeLineItem.Key = Key16.Parse("34301");
                tableShapeLineItem.ItemColor = new DataColor("#ffa4ffa4");
                tableShapeLine.AddOrSet(tableShapeLineItem);

                // 34400 copies 34300 except for RightHalf, grading point 1344 (the mirror of
                // 1343), key and color; edits to sizes or curve parameters on one side should be
                // repeated on the other so the two stay symmetric.
                tableShapeLineItem = tableShapeLine.CreateItem();
                tableShapeLineItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularOutsideForm;
                tableShapeLineItem.LineLocationForMainLine = LineLocation.RightHalf;
                tableShapeLineItem.LineSteppingXInStitches = 0;
                tableShapeLineItem.LineSteppingYInStitches = 0;
                tableShapeLineItem.SteppingFactor = 0;
                tableShapeLineItem.LineSizeXInStitches = -62;
                tableShapeLineItem.LineSizeYInStitches = 75;
                tableShapeLineItem.LineSizeXInCm = -19.375;
                tableShapeLineItem.LineSizeYInCm = 19.7368421052632;
                tableShapeLineItem.SteppingFactorHandKnitting = 0;
                tableShapeLineItem.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                tableShapeLineItem.IsDynamicLineFunction = true;
                tableShapeLineItem.GradingPointKey = Key16.Parse("1344");
                tableShapeLineItem.CurveParameterForMainLine.StepWidthNarrowing = 2;
                tableShapeLineItem.CurveParameterForMainLine.IsCurveBindOffAllowed = true;
                tableShapeLineItem.CurveParameterForMainLine.MinStepHeightAtEnd = 2;
                tableShapeLineItem.CurveParameterForMainLine.IsFixedBindOffWidthInStitches = true;
                tableShapeLineItem.Key = Key16.Parse("34400");
                tableShapeLineItem.ItemColor = new DataColor("#ffff40c0");
                tableShapeLine.AddOrSet(tableShapeLineItem);

                tableShapeLineItem = tableShapeLine.CreateItem();

                // 34401 is 34301 with RightHalf added.
                tableShapeLineItem.LineLocationForMainLine = LineLocation.RightHalf;
                tableShapeLineItem.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
                tableShapeLineItem.IsDynamicLineFunction = true;
                tableShapeLineItem.LineSteppingXInStitches = 0;
                tableShapeLineItem.LineSteppingYInStitches = 0;
                tableShapeLineItem.LineSizeXInStitches = 0;
                tableShapeLineItem.LineSizeYInStitches = 0;
                tableShapeLineItem.LineSizeXInCm = -1.5;
                tableShapeLineItem.LineSizeYInCm = 0;
                tableShapeLineItem.StitchDensityKey = Key16.Parse("1");
                tableShapeLineItem.IsInsertedByBindOffForSubLine = true;
                tableShapeLineItem.IsSteppingFactorFixedForSubLine = true;
                tableShapeLineItem.Key = Key16.Parse("34401");
                tableShapeLineItem.ItemColor = new DataColor("#ffc0c0ff");
                tableShapeLine.AddOrSet(tableShapeLineItem);

                // 34100 has no line function and no IsDynamicLineFunction assignment. It steps 10
                // in X and is 5 stitches or 4 cm wide along X, on grading point 1341.
                tableShapeLineItem = tableShapeLine.CreateItem();
                tableShapeLineItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                tableShapeLineItem.LineSteppingXInStitches = 10;
                tableShapeLineItem.LineSteppingYInStitches = 0;
                tableShapeLineItem.LineSizeXInStitches = 5;
                tableShapeLineItem.LineSizeYInStitches = 0;
                tableShapeLineItem.LineSizeXInCm = 4;
                tableShapeLineItem.LineSizeYInCm = 0;
                tableShapeLineItem.SteppingFactorHandKnitting = 0;
                tableShapeLineItem.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                tableShapeLineItem.GradingPointKey = Key16.Parse("1341");

                tableShapeLineItem.Key = Key16.Parse("34100");
                tableShapeLineItem.ItemColor = new DataColor("#ffc04000");
                tableShapeLine.AddOrSet(tableShapeLineItem);

                // 34200 is the RightHalf twin of 34100, on grading point 1342.
                tableShapeLineItem = tableShapeLine.CreateItem();
                tableShapeLineItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                tableShapeLineItem.LineLocationForMainLine = LineLocation.RightHalf;
                tableShapeLineItem.LineSteppingXInStitches = 10;
                tableShapeLineItem.LineSteppingYInStitches = 0;
                tableShapeLineItem.LineSizeXInStitches = 5;
                tableShapeLineItem.LineSizeYInStitches = 0;
                tableShapeLineItem.LineSizeXInCm = 4;
                tableShapeLineItem.LineSizeYInCm = 0;
                tableShapeLineItem.SteppingFactorHandKnitting = 0;
                tableShapeLineItem.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                tableShapeLineItem.GradingPointKey = Key16.Parse("1342");

                tableShapeLineItem.Key = Key16.Parse("34200");
                tableShapeLineItem.ItemColor = new DataColor("#ff8c632b");
                tableShapeLine.AddOrSet(tableShapeLineItem);

                #endregion // SingleShape
            }
            else
            {
                #region Shape - Vorderteil - ändern
                // Any() was true for the same predicate, so this finds a shape and singleShape is
                // not null. If several shapes share piece 51, only the first is changed.
                ISingleShapeData singleShape = shapeSize.SingleShapes
                    .FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 51);
                var baseShapeElement = singleShape.BaseShapeElement;

                // Takes the first existing key whose numeric value is a multiple of 200 as
                // insertion anchor; for keys 34100, 34200, 34300 that is 34200 (34100 % 200 = 100,
                // 34200 % 200 = 0). When no key qualifies, the default Key16 value is passed on.
                var firstShapeCurveKeyIn100 = baseShapeElement.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0);

                // The three lines without RightHalf are inserted with that same anchor and the
                // flag false, while the three RightHalf lines are appended at the end of the
                // existing list.
                baseShapeElement.InsertShapeLineKey(Key16.Parse("34300"), firstShapeCurveKeyIn100, false);
                baseShapeElement.InsertShapeLineKey(Key16.Parse("34301"), firstShapeCurveKeyIn100, false);
                baseShapeElement.InsertShapeLineKey(Key16.Parse("34100"), firstShapeCurveKeyIn100, false);

                baseShapeElement.AddShapeLineKey(Key16.Parse("34400"));
                baseShapeElement.AddShapeLineKey(Key16.Parse("34401"));
                baseShapeElement.AddShapeLineKey(Key16.Parse("34200"));

                ITableRefShapeLine tableShapeLine = singleShape.TableShapeLine;
                // The table items below repeat the piece-51 creation branch value for value
                // (sizes, grading points, keys, colors), so any edit must be made in both places.
                var tableShapeLineItem = tableShapeLine.CreateItem();

                tableShapeLineItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularOutsideForm;
                tableShapeLineItem.LineSteppingXInStitches = 0;
                tableShapeLineItem.LineSteppingYInStitches = 0;
                tableShapeLineItem.SteppingFactor = 0;
                tableShapeLineItem.LineSizeXInStitches = -62;
                tableShapeLineItem.LineSizeYInStitches = 75;
                tableShapeLineItem.LineSizeXInCm = -19.375;
                tableShapeLineItem.LineSizeYInCm = 19.7368421052632;
                tableShapeLineItem.SteppingFactorHandKnitting = 0;
                tableShapeLineItem.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                tableShapeLineItem.IsDynamicLineFunction = true;
                // Same grading point 1343 as in the creation branch.
                tableShapeLineItem.GradingPointKey = Key16.Parse("1343");
                tableShapeLineItem.CurveParameterForMainLine.StepWidthNarrowing = 2;
                tableShapeLineItem.CurveParameterForMainLine.IsCurveBindOffAllowed = true;
                tableShapeLineItem.CurveParameterForMainLine.MinStepHeightAtEnd = 2;
                tableShapeLineItem.CurveParameterForMainLine.IsFixedBindOffWidthInStitches = true;
                tableShapeLineItem.Key = Key16.Parse("34300");
                tableShapeLineItem.ItemColor = new DataColor("#ff80c0c0");
                tableShapeLine.AddOrSet(tableShapeLineItem);

                tableShapeLineItem = tableShapeLine.CreateItem();
                tableShapeLineItem.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
                tableShapeLineItem.IsDynamicLineFunction = true;
                tableShapeLineItem.LineSteppingXInStitches = 0;
                tableShapeLineItem.LineSteppingYInStitches = 0;
                tableShapeLineItem.LineSizeXInStitches = 0;
                tableShapeLineItem.LineSizeYInStitches = 0;
                tableShapeLineItem.LineSizeXInCm = -1.5;
                tableShapeLineItem.LineSizeYInCm = 0;
                tableShapeLineItem.StitchDensityKey = Key16.Parse("1");
                tableShapeLineItem.IsInsertedByBindOffForSubLine = true;
                tableShapeLineItem.IsSteppingFactorFixedForSubLine = true;
                tableShapeLineItem.Key = Key16.Parse("34301");
                tableShapeLineItem.ItemColor = new DataColor("#ffa4ffa4");
                // Bind-off subline 34301 again, unchanged from the creation branch.
                tableShapeLine.AddOrSet(tableShapeLineItem);

                tableShapeLineItem = tableShapeLine.CreateItem();
                tableShapeLineItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularOutsideForm;
                tableShapeLineItem.LineLocationForMainLine = LineLocation.RightHalf;
                tableShapeLineItem.LineSteppingXInStitches = 0;
                tableShapeLineItem.LineSteppingYInStitches = 0;
                tableShapeLineItem.SteppingFactor = 0;
                tableShapeLineItem.LineSizeXInStitches = -62;
                tableShapeLineItem.LineSizeYInStitches = 75;
                tableShapeLineItem.LineSizeXInCm = -19.375;
                tableShapeLineItem.LineSizeYInCm = 19.7368421052632;
                tableShapeLineItem.SteppingFactorHandKnitting = 0;
                tableShapeLineItem.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                tableShapeLineItem.IsDynamicLineFunction = true;
                // RightHalf line on 1344, mirroring the entry above.
                tableShapeLineItem.GradingPointKey = Key16.Parse("1344");
                tableShapeLineItem.CurveParameterForMainLine.StepWidthNarrowing = 2;
                tableShapeLineItem.CurveParameterForMainLine.IsCurveBindOffAllowed = true;
                tableShapeLineItem.CurveParameterForMainLine.MinStepHeightAtEnd = 2;
                tableShapeLineItem.CurveParameterForMainLine.IsFixedBindOffWidthInStitches = true;
                tableShapeLineItem.Key = Key16.Parse("34400");
                tableShapeLineItem.ItemColor = new DataColor("#ffff40c0");
                tableShapeLine.AddOrSet(tableShapeLineItem);

                tableShapeLineItem = tableShapeLine.CreateItem();

                tableShapeLineItem.LineLocationForMainLine = LineLocation.RightHalf;
                tableShapeLineItem.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
                tableShapeLineItem.IsDynamicLineFunction = true;
                tableShapeLineItem.LineSteppingXInStitches = 0;
                tableShapeLineItem.LineSteppingYInStitches = 0;
                tableShapeLineItem.LineSizeXInStitches = 0;
                tableShapeLineItem.LineSizeYInStitches = 0;
                tableShapeLineItem.LineSizeXInCm = -1.5;
                tableShapeLineItem.LineSizeYInCm = 0;
                tableShapeLineItem.StitchDensityKey = Key16.Parse("1");
                tableShapeLineItem.IsInsertedByBindOffForSubLine = true;
                tableShapeLineItem.IsSteppingFactorFixedForSubLine = true;
                tableShapeLineItem.Key = Key16.Parse("34401");
                tableShapeLineItem.ItemColor = new DataColor("#ffc0c0ff");
                tableShapeLine.AddOrSet(tableShapeLineItem);

                tableShapeLineItem = tableShapeLine.CreateItem();
                tableShapeLineItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                tableShapeLineItem.LineSteppingXInStitches = 10;
                tableShapeLineItem.LineSteppingYInStitches = 0;
                tableShapeLineItem.LineSizeXInStitches = 5;
                tableShapeLineItem.LineSizeYInStitches = 0;
                tableShapeLineItem.LineSizeXInCm = 4;
                tableShapeLineItem.LineSizeYInCm = 0;
                tableShapeLineItem.SteppingFactorHandKnitting = 0;
                tableShapeLineItem.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                tableShapeLineItem.GradingPointKey = Key16.Parse("1341");
                tableShapeLineItem.Key = Key16.Parse("34100");
                tableShapeLineItem.ItemColor = new DataColor("#ffc04000");
                // 34100 on grading point 1341, with the same stepping and sizes as when the shape
                // is created.
                tableShapeLine.AddOrSet(tableShapeLineItem);

                tableShapeLineItem = tableShapeLine.CreateItem();
                tableShapeLineItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                tableShapeLineItem.LineLocationForMainLine = LineLocation.RightHalf;
                tableShapeLineItem.LineSteppingXInStitches = 10;
                tableShapeLineItem.LineSteppingYInStitches = 0;
                tableShapeLineItem.LineSizeXInStitches = 5;
                tableShapeLineItem.LineSizeYInStitches = 0;
                tableShapeLineItem.LineSizeXInCm = 4;
                tableShapeLineItem.LineSizeYInCm = 0;
                tableShapeLineItem.SteppingFactorHandKnitting = 0;
                tableShapeLineItem.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                tableShapeLineItem.GradingPointKey = Key16.Parse("1342");
                tableShapeLineItem.Key = Key16.Parse("34200");
                tableShapeLineItem.ItemColor = new DataColor("#ff8c632b");
                // Last piece-51 line; the existing shape now carries all six template lines
                // besides its own.
                tableShapeLine.AddOrSet(tableShapeLineItem);
                #endregion

            }
            #endregion
            #region Shape - Rückenteil
            // Same create-or-extend choice for piece 52, decided on its own, so one piece can be
            // built new while the other is extended.
            if (!shapeSize.SingleShapes.Any(siSh => siSh.FabricPieceKey.Key == 52))
            {
                #region SingleShape
                // Built like piece 51: same dimension, input type, mirror setting and key order;
                // only the table values below differ.
                ISingleShapeData singleShape = shapeData.CreateNewSingleShape(shapeSize);
                singleShape.CreateBaseShapeElement();

                singleShape.SetDimension(150, 187);
                singleShape.ShapeInputType = ShapeInputType.Grading;
                // 52 here must agree with the piece-52 dimensioning and grading-point items and
                // the literal 52 in the lookup lambdas.
                singleShape.FabricPieceKey = Key16.Parse("52"); // -> muss durch die eigene Stückticket-Nummer ersetzt werden - ist für die Zuordnung in der FitPart Eingabe notwendig

                var baseShapeElement = singleShape.BaseShapeElement;

                baseShapeElement.GeometryMirrorType = MirrorKind.None;

                baseShapeElement.AddShapeLineKey(Key16.Parse("34300"));
                baseShapeElement.AddShapeLineKey(Key16.Parse("34301"));
                baseShapeElement.AddShapeLineKey(Key16.Parse("34100"));
                baseShapeElement.AddShapeLineKey(Key16.Parse("34400"));
                baseShapeElement.AddShapeLineKey(Key16.Parse("34401"));
                baseShapeElement.AddShapeLineKey(Key16.Parse("34200"));

                ITableRefShapeLine tableShapeLine = singleShape.TableShapeLine;
                var tableShapeLineItem = tableShapeLine.CreateItem();

                tableShapeLineItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularOutsideForm;
                tableShapeLineItem.LineSteppingXInStitches = 0;
                tableShapeLineItem.LineSteppingYInStitches = 0;
                tableShapeLineItem.SteppingFactor = 0;
                tableShapeLineItem.LineSizeXInStitches = -62;
                tableShapeLineItem.LineSizeYInStitches = 75;
                // Only the X cm value differs from piece 51 (-18.2 instead of -19.375); stitch
                // counts and Y values are the same.
                tableShapeLineItem.LineSizeXInCm = -18.2;
                tableShapeLineItem.LineSizeYInCm = 19.7368421052632;
                tableShapeLineItem.SteppingFactorHandKnitting = 0;
                tableShapeLineItem.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                tableShapeLineItem.IsDynamicLineFunction = true;
                // Grading point 2343, the piece-52 counterpart of 1343.
                tableShapeLineItem.GradingPointKey = Key16.Parse("2343");
                tableShapeLineItem.CurveParameterForMainLine.StepWidthNarrowing = 2;
                tableShapeLineItem.CurveParameterForMainLine.IsCurveBindOffAllowed = true;
                tableShapeLineItem.CurveParameterForMainLine.MinStepHeightAtEnd = 2;
                tableShapeLineItem.CurveParameterForMainLine.IsFixedBindOffWidthInStitches = true;
                tableShapeLineItem.Key = Key16.Parse("34300");
                tableShapeLineItem.ItemColor = new DataColor("#ff80c0c0");
                tableShapeLine.AddOrSet(tableShapeLineItem);

                tableShapeLineItem = tableShapeLine.CreateItem();
                tableShapeLineItem.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
                tableShapeLineItem.IsDynamicLineFunction = true;
                tableShapeLineItem.LineSteppingXInStitches = 0;
                tableShapeLineItem.LineSteppingYInStitches = 0;
                tableShapeLineItem.LineSizeXInStitches = 0;
                tableShapeLineItem.LineSizeYInStitches = 0;
                tableShapeLineItem.LineSizeXInCm = -1.5;
                tableShapeLineItem.LineSizeYInCm = 0;
                tableShapeLineItem.StitchDensityKey = Key16.Parse("1");
                tableShapeLineItem.IsInsertedByBindOffForSubLine = true;
                tableShapeLineItem.IsSteppingFactorFixedForSubLine = true;
                tableShapeLineItem.Key = Key16.Parse("34301");
                tableShapeLineItem.ItemColor = new DataColor("#ffa4ffa4");
                // Bind-off subline identical to the one on piece 51.
                tableShapeLine.AddOrSet(tableShapeLineItem);

                tableShapeLineItem = tableShapeLine.CreateItem();
                tableShapeLineItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularOutsideForm;
                tableShapeLineItem.LineLocationForMainLine = LineLocation.RightHalf;
                tableShapeLineItem.LineSteppingXInStitches = 0;
                tableShapeLineItem.LineSteppingYInStitches = 0;
                tableShapeLineItem.SteppingFactor = 0;
                tableShapeLineItem.LineSizeXInStitches = -62;
                tableShapeLineItem.LineSizeYInStitches = 75;
                tableShapeLineItem.LineSizeXInCm = -18.2;
                tableShapeLineItem.LineSizeYInCm = 19.7368421052632;
                tableShapeLineItem.SteppingFactorHandKnitting = 0;
                tableShapeLineItem.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                tableShapeLineItem.IsDynamicLineFunction = true;
                // RightHalf narrowing line on 2344, the mirror of 2343.
                tableShapeLineItem.GradingPointKey = Key16.Parse("2344");
                tableShapeLineItem.CurveParameterForMainLine.StepWidthNarrowing = 2;
                tableShapeLineItem.CurveParameterForMainLine.IsCurveBindOffAllowed = true;
                tableShapeLineItem.CurveParameterForMainLine.MinStepHeightAtEnd = 2;
                tableShapeLineItem.CurveParameterForMainLine.IsFixedBindOffWidthInStitches = true;
                tableShapeLineItem.Key = Key16.Parse("34400");
                tableShapeLineItem.ItemColor = new DataColor("#ffff40c0");
                tableShapeLine.AddOrSet(tableShapeLineItem);

                tableShapeLineItem = tableShapeLine.CreateItem();

                tableShapeLineItem.LineLocationForMainLine = LineLocation.RightHalf;
                tableShapeLineItem.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
                tableShapeLineItem.IsDynamicLineFunction = true;
                tableShapeLineItem.LineSteppingXInStitches = 0;
                tableShapeLineItem.LineSteppingYInStitches = 0;
                tableShapeLineItem.LineSizeXInStitches = 0;
                tableShapeLineItem.LineSizeYInStitches = 0;
                tableShapeLineItem.LineSizeXInCm = -1.5;
                tableShapeLineItem.LineSizeYInCm = 0;
                tableShapeLineItem.StitchDensityKey = Key16.Parse("1");
                tableShapeLineItem.IsInsertedByBindOffForSubLine = true;
                tableShapeLineItem.IsSteppingFactorFixedForSubLine = true;
                tableShapeLineItem.Key = Key16.Parse("34401");
                tableShapeLineItem.ItemColor = new DataColor("#ffc0c0ff");
                // RightHalf bind-off subline, identical to piece 51.
                tableShapeLine.AddOrSet(tableShapeLineItem);

                tableShapeLineItem = tableShapeLine.CreateItem();
                tableShapeLineItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                // Unlike piece 51, 34100 here steps 38 in Y instead of 10 in X and is -3 stitches
                // or -1 cm along X.
                tableShapeLineItem.LineSteppingXInStitches = 0;
                tableShapeLineItem.LineSteppingYInStitches = 38;
                tableShapeLineItem.LineSizeXInStitches = -3;
                tableShapeLineItem.LineSizeYInStitches = 0;
                tableShapeLineItem.LineSizeXInCm = -1;
                tableShapeLineItem.LineSizeYInCm = 0;
                tableShapeLineItem.SteppingFactorHandKnitting = 0;
                tableShapeLineItem.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                // Grading point 2341, whose mirror 2342 is used by the RightHalf twin below.
                tableShapeLineItem.GradingPointKey = Key16.Parse("2341");

                tableShapeLineItem.Key = Key16.Parse("34100");
                tableShapeLineItem.ItemColor = new DataColor("#ffc04000");
                tableShapeLine.AddOrSet(tableShapeLineItem);

                tableShapeLineItem = tableShapeLine.CreateItem();
                tableShapeLineItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                tableShapeLineItem.LineLocationForMainLine = LineLocation.RightHalf;
                tableShapeLineItem.LineSteppingXInStitches = 0;
                tableShapeLineItem.LineSteppingYInStitches = 38;
                tableShapeLineItem.LineSizeXInStitches = -3;
                tableShapeLineItem.LineSizeYInStitches = 0;
                tableShapeLineItem.LineSizeXInCm = -1;
                tableShapeLineItem.LineSizeYInCm = 0;
                tableShapeLineItem.SteppingFactorHandKnitting = 0;
                tableShapeLineItem.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                // 2342 mirrors 2341, matching the pair registered in the grading-point table.
                tableShapeLineItem.GradingPointKey = Key16.Parse("2342");

                tableShapeLineItem.Key = Key16.Parse("34200");
                tableShapeLineItem.ItemColor = new DataColor("#ff8c632b");
                tableShapeLine.AddOrSet(tableShapeLineItem);
                #endregion
                // Ends the method once piece 52 is built; the extend branch below runs only when a
                // piece-52 shape already exists.
                return;
            }
            else
            {
                #region Shape - Rückenteil - ändern
                // As for piece 51, Any() was true for this predicate, so the shape is found; only
                // the first match is changed.
                ISingleShapeData singleShape = shapeSize.SingleShapes
                    .FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 52);
                var baseShapeElement = singleShape.BaseShapeElement;

                // Same multiple-of-200 anchor rule as for piece 51, applied to this shape's own
                // keys.
                var firstShapeCurveKeyIn100 = baseShapeElement.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0);

                // Same split as for piece 51: the three lines without RightHalf go in at the
                // anchor, the RightHalf lines are appended.
                baseShapeElement.InsertShapeLineKey(Key16.Parse("34300"), firstShapeCurveKeyIn100, false);
                baseShapeElement.InsertShapeLineKey(Key16.Parse("34301"), firstShapeCurveKeyIn100, false);
                baseShapeElement.InsertShapeLineKey(Key16.Parse("34100"), firstShapeCurveKeyIn100, false);

                baseShapeElement.AddShapeLineKey(Key16.Parse("34400"));
                baseShapeElement.AddShapeLineKey(Key16.Parse("34401"));
                baseShapeElement.AddShapeLineKey(Key16.Parse("34200"));

                ITableRefShapeLine tableShapeLine = singleShape.TableShapeLine;
                // The items below repeat the piece-52 creation branch value for value, so edits
                // must be made in both.
                var tableShapeLineItem = tableShapeLine.CreateItem();

                tableShapeLineItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularOutsideForm;
                tableShapeLineItem.LineSteppingXInStitches = 0;
                tableShapeLineItem.LineSteppingYInStitches = 0;
                tableShapeLineItem.SteppingFactor = 0;
                tableShapeLineItem.LineSizeXInStitches = -62;
                tableShapeLineItem.LineSizeYInStitches = 75;
                tableShapeLineItem.LineSizeXInCm = -18.2;
                tableShapeLineItem.LineSizeYInCm = 19.7368421052632;
                tableShapeLineItem.SteppingFactorHandKnitting = 0;
                tableShapeLineItem.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                tableShapeLineItem.IsDynamicLineFunction = true;
                // Grading point 2343, with the -18.2 cm X size specific to piece 52.
                tableShapeLineItem.GradingPointKey = Key16.Parse("2343");
                tableShapeLineItem.CurveParameterForMainLine.StepWidthNarrowing = 2;
                tableShapeLineItem.CurveParameterForMainLine.IsCurveBindOffAllowed = true;
                tableShapeLineItem.CurveParameterForMainLine.MinStepHeightAtEnd = 2;
                tableShapeLineItem.CurveParameterForMainLine.IsFixedBindOffWidthInStitches = true;
                tableShapeLineItem.Key = Key16.Parse("34300");
                tableShapeLineItem.ItemColor = new DataColor("#ff80c0c0");
                tableShapeLine.AddOrSet(tableShapeLineItem);

                tableShapeLineItem = tableShapeLine.CreateItem();
                tableShapeLineItem.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
                tableShapeLineItem.IsDynamicLineFunction = true;
                tableShapeLineItem.LineSteppingXInStitches = 0;
                tableShapeLineItem.LineSteppingYInStitches = 0;
                tableShapeLineItem.LineSizeXInStitches = 0;
                tableShapeLineItem.LineSizeYInStitches = 0;
                tableShapeLineItem.LineSizeXInCm = -1.5;
                tableShapeLineItem.LineSizeYInCm = 0;
                tableShapeLineItem.StitchDensityKey = Key16.Parse("1");
                tableShapeLineItem.IsInsertedByBindOffForSubLine = true;
                tableShapeLineItem.IsSteppingFactorFixedForSubLine = true;
                tableShapeLineItem.Key = Key16.Parse("34301");
                tableShapeLineItem.ItemColor = new DataColor("#ffa4ffa4");
                // Bind-off subline 34301, unchanged.
                tableShapeLine.AddOrSet(tableShapeLineItem);

                tableShapeLineItem = tableShapeLine.CreateItem();
                tableShapeLineItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularOutsideForm;
                tableShapeLineItem.LineLocationForMainLine = LineLocation.RightHalf;
                tableShapeLineItem.LineSteppingXInStitches = 0;
                tableShapeLineItem.LineSteppingYInStitches = 0;
                tableShapeLineItem.SteppingFactor = 0;
                tableShapeLineItem.LineSizeXInStitches = -62;
                tableShapeLineItem.LineSizeYInStitches = 75;
                tableShapeLineItem.LineSizeXInCm = -18.2;
                tableShapeLineItem.LineSizeYInCm = 19.7368421052632;
                tableShapeLineItem.SteppingFactorHandKnitting = 0;
                tableShapeLineItem.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                tableShapeLineItem.IsDynamicLineFunction = true;
                // RightHalf line on 2344.
                tableShapeLineItem.GradingPointKey = Key16.Parse("2344");
                tableShapeLineItem.CurveParameterForMainLine.StepWidthNarrowing = 2;
                tableShapeLineItem.CurveParameterForMainLine.IsCurveBindOffAllowed = true;
                tableShapeLineItem.CurveParameterForMainLine.MinStepHeightAtEnd = 2;
                tableShapeLineItem.CurveParameterForMainLine.IsFixedBindOffWidthInStitches = true;
                tableShapeLineItem.Key = Key16.Parse("34400");
                tableShapeLineItem.ItemColor = new DataColor("#ffff40c0");
                tableShapeLine.AddOrSet(tableShapeLineItem);

                tableShapeLineItem = tableShapeLine.CreateItem();

                tableShapeLineItem.LineLocationForMainLine = LineLocation.RightHalf;
                tableShapeLineItem.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
                tableShapeLineItem.IsDynamicLineFunction = true;
                tableShapeLineItem.LineSteppingXInStitches = 0;
                tableShapeLineItem.LineSteppingYInStitches = 0;
                tableShapeLineItem.LineSizeXInStitches = 0;
                tableShapeLineItem.LineSizeYInStitches = 0;
                tableShapeLineItem.LineSizeXInCm = -1.5;
                tableShapeLineItem.LineSizeYInCm = 0;
                tableShapeLineItem.StitchDensityKey = Key16.Parse("1");
                tableShapeLineItem.IsInsertedByBindOffForSubLine = true;
                tableShapeLineItem.IsSteppingFactorFixedForSubLine = true;
                tableShapeLineItem.Key = Key16.Parse("34401");
                tableShapeLineItem.ItemColor = new DataColor("#ffc0c0ff");
                // RightHalf bind-off subline 34401, unchanged.
                tableShapeLine.AddOrSet(tableShapeLineItem);

                tableShapeLineItem = tableShapeLine.CreateItem();
                tableShapeLineItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                tableShapeLineItem.LineSteppingXInStitches = 0;
                tableShapeLineItem.LineSteppingYInStitches = 38;
                tableShapeLineItem.LineSizeXInStitches = -3;
                tableShapeLineItem.LineSizeYInStitches = 0;
                tableShapeLineItem.LineSizeXInCm = -1;
                tableShapeLineItem.LineSizeYInCm = 0;
                tableShapeLineItem.SteppingFactorHandKnitting = 0;
                tableShapeLineItem.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                // 34100 on 2341 with the piece-52 stepping of 38 in Y.
                tableShapeLineItem.GradingPointKey = Key16.Parse("2341");
                tableShapeLineItem.Key = Key16.Parse("34100");
                tableShapeLineItem.ItemColor = new DataColor("#ffc04000");
                tableShapeLine.AddOrSet(tableShapeLineItem);

                tableShapeLineItem = tableShapeLine.CreateItem();
                tableShapeLineItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                tableShapeLineItem.LineLocationForMainLine = LineLocation.RightHalf;
                tableShapeLineItem.LineSteppingXInStitches = 0;
                tableShapeLineItem.LineSteppingYInStitches = 38;
                tableShapeLineItem.LineSizeXInStitches = -3;
                tableShapeLineItem.LineSizeYInStitches = 0;
                tableShapeLineItem.LineSizeXInCm = -1;
                tableShapeLineItem.LineSizeYInCm = 0;
                tableShapeLineItem.SteppingFactorHandKnitting = 0;
                tableShapeLineItem.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                // 2342, the mirror of 2341, for the RightHalf twin of 34100.
                tableShapeLineItem.GradingPointKey = Key16.Parse("2342");
                tableShapeLineItem.Key = Key16.Parse("34200");
                tableShapeLineItem.ItemColor = new DataColor("#ff8c632b");
                // Last item written; after this the method returns with both pieces set up.
                tableShapeLine.AddOrSet(tableShapeLineItem);
                #endregion
            }
            #endregion
        }
    }
}
