/*
 * Fills a shape collection with a fixed grading template for fabric piece 52. It selects one shape
 * size, adds two dimensioning rows and four mirrored grading points to the grading tables, then
 * makes sure that size exists and owns a single shape for the piece. Both branches end by writing
 * the same six shape lines; their keys match the ones attached to the base shape element, and
 * their grading point keys match the ones defined in the grading point table. The size GUID, the
 * piece key 52 and the grading point keys 2341 to 2344 tie these steps together, so a change to
 * one of them must be repeated everywhere it appears. All results are written into the passed
 * collection and nothing is returned.
 */
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace Phx.Components.Data.Templates
{
    /// <summary>
    /// GuidAttribute fixes the GUID reported for this type through Type.GUID, so it stays the same
    /// from build to build; anything that locates or registers this setter by GUID depends on this
    /// value.
    /// </summary>
    [Guid("2280399c-7787-4468-8c4b-e03020f18fec")]
    public sealed class GksTemplateSetter12 : IGksTemplateSetter
    {
        /// <summary>
        /// Works only by changing shapeData, which must not be null because its Grading tables and
        /// ShapeSizes are read straight away. Each row, item or line is created from its owning
        /// table or shape, filled in completely, and only then passed to AddOrSet or an Add method.
        /// </summary>
        public void SetTemplateData(IShapeCollection shapeData)
        {
            // The size is selected before it is known to exist; the block further down creates a
            // base size with this same GUID when none is found, so every copy of this GUID string
            // in the method must stay identical.
            shapeData.Grading.SelectedShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            // Both dimensioning rows go into this table; the variable dim is reused for the second
            // row after the first has been handed to AddOrSet.
            ITableRefDimensioning tableDim = shapeData.Grading.TableDimensioning;
            ITableItemRefDimensioning dim;

            #region "TableDimensioning | Dimensioning rows to cols"

            // 1. Spalte Maschenanzahl
            dim = tableDim.CreateItem();
            // Only this first row is marked horizontal and carries a MeasurementKey; the second
            // row leaves IsHorizontal unset and uses a FormulaKey instead.
            dim.IsHorizontal = true;
            dim.FabricPieceKey = Key16.Parse("52");
            dim.ShapeTypeControlId = Guid.Parse("4131fbd1-cf92-491f-859a-f42863e67e95");
            // The two rows added to tableDim get different keys: this one is 5152 and the second
            // one is 15252.
            dim.Key = Key16.Parse("5152");
            dim.MeasurementKey = Key16.Parse("5100");

            // The size-specific data ties this row to the selected size through the same GUID and
            // adds a correction of -1.5 cm and -9 stitches for that size only; the second row's
            // size data sets no corrections.
            ISizeSpecificDimensioningData ssDimData;
            ssDimData = dim.CreateSizeSpecificDimensioningData();
            ssDimData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            ssDimData.CorrectionInCm = -1.5d;
            ssDimData.CorrectionInStitches = -9;
            dim.AddSizeSpecificDimensioningData(ssDimData);

            // Eine neue Dimensionierungs-Zeile erstellen
            IConcreteDimensioningData concDimData = dim.CreateConcreteDimensioningData();
            // Each concrete row names a start and an end grading point; this one spans 2341 to
            // 2342, which the grading point table below declares as mirrors of each other.
            concDimData.StartGradingPointKey = Key16.Parse("2341");
            concDimData.EndGradingPointKey = Key16.Parse("2342");
            concDimData.Factor = 1.0d;
            concDimData.Offset = 0.0d;
            dim.AddConcreteDimensioningData(concDimData);

            // Eine neue Dimensionierungs-Zeile erstellen
            concDimData = dim.CreateConcreteDimensioningData();
            // This segment spans the other mirror pair, 2343 to 2344. All three concrete rows use
            // factor 1.0, so they differ only in their endpoints and offsets (0, -3 and 12).
            concDimData.StartGradingPointKey = Key16.Parse("2343");
            concDimData.EndGradingPointKey = Key16.Parse("2344");
            concDimData.Factor = 1.0d;
            concDimData.Offset = -3;
            dim.AddConcreteDimensioningData(concDimData);

            // Eine neue Dimensionierungs-Zeile erstellen
            concDimData = dim.CreateConcreteDimensioningData();
            concDimData.StartGradingPointKey = Key16.Parse("2351");
            concDimData.EndGradingPointKey = Key16.Parse("2352");
            concDimData.Factor = 1.0d;
            concDimData.Offset = 12.0d;
            // All three concrete rows are added to dim before dim goes to AddOrSet, so the table
            // receives the row with its segments already complete.
            dim.AddConcreteDimensioningData(concDimData);

            // Setzt die Berechnung für die Zeile, welche Masche und Reihenanzahl enthält
            tableDim.AddOrSet(dim);

            // 2. Spalte Längenanzahl
            dim = tableDim.CreateItem();
            // Fabricpiece für die dim-Zeile setzen
            dim.FabricPieceKey = Key16.Parse("52");
            // Uses the same fabric piece and shape type control as the first row, so both
            // dimensioning rows describe piece 52.
            dim.ShapeTypeControlId = Guid.Parse("4131fbd1-cf92-491f-859a-f42863e67e95");
            dim.Key = Key16.Parse("15252");
            dim.FormulaKey = Key16.Parse("15200");
            // Eine neue Ssdim-Zeile erstellen
            ssDimData = dim.CreateSizeSpecificDimensioningData();
            ssDimData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            // Only the size GUID is set here, so the corrections stay at whatever values
            // CreateSizeSpecificDimensioningData gives them.
            dim.AddSizeSpecificDimensioningData(ssDimData);
            // Eine neue Dimensionierungs-Zeile erstellen
            concDimData = dim.CreateConcreteDimensioningData();
            // The single segment runs from 2321 to 2341, and 2341 is also the start of the first
            // row's first segment, so the two rows share that point.
            concDimData.StartGradingPointKey = Key16.Parse("2321");
            concDimData.EndGradingPointKey = Key16.Parse("2341");
            concDimData.Factor = 1.0d;
            concDimData.Offset = 0.0d;
            dim.AddConcreteDimensioningData(concDimData);
            // Die Dimensionierungs-Zeile in die Tabelle übernehmen
            tableDim.AddOrSet(dim);

            #endregion

            // Tabelle mit den Gradationspunkten und Abhängigkeiten einstellen
            ITableRefGradingPoint tableGP = shapeData.Grading.TableGradingPoint;
            ITableItemRefGradingPoint gp;

            // Four grading points are defined as two mirror pairs across the vertical axis, 2343
            // with 2344 and 2341 with 2342. Each pair is entered in both directions, so each point
            // names its partner as the mirrored point.
            gp = tableGP.CreateItem();
            gp.FabricPieceKey = Key16.Parse("52");
            // The dependency is created from gp and configured, and is then attached through
            // AddDependency; each of the four points repeats this create, configure and add
            // sequence.
            IGradingPointDependencyRef dependency = gp.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependency.KindMirrorGradingPointMirrored = Key16.Parse("2344");
            gp.AddDependency(dependency);
            // All four points share this shape type control GUID, which differs from the one used
            // for the dimensioning rows.
            gp.ShapeTypeControlId = Guid.Parse("24511bf5-20a4-4eb9-b365-3423b0fbb0e3");
            // The key is set just before AddOrSet; each shape line below that names a grading
            // point uses one of these four keys.
            gp.Key = Key16.Parse("2343");
            tableGP.AddOrSet(gp);

            // 2341 names 2342 as its mirror here, and the entry for 2342 further down names 2341,
            // closing the second pair.
            gp = tableGP.CreateItem();
            gp.FabricPieceKey = Key16.Parse("52");
            dependency = gp.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependency.KindMirrorGradingPointMirrored = Key16.Parse("2342");
            gp.AddDependency(dependency);
            gp.ShapeTypeControlId = Guid.Parse("24511bf5-20a4-4eb9-b365-3423b0fbb0e3");
            gp.Key = Key16.Parse("2341");
            tableGP.AddOrSet(gp);

            gp = tableGP.CreateItem();
            gp.FabricPieceKey = Key16.Parse("52");
            dependency = gp.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependency.KindMirrorGradingPointMirrored = Key16.Parse("2343");
            gp.AddDependency(dependency);
            gp.ShapeTypeControlId = Guid.Parse("24511bf5-20a4-4eb9-b365-3423b0fbb0e3");
            gp.Key = Key16.Parse("2344");
            tableGP.AddOrSet(gp);

            gp = tableGP.CreateItem();
            gp.FabricPieceKey = Key16.Parse("52");
            dependency = gp.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependency.KindMirrorGradingPointMirrored = Key16.Parse("2341");
            gp.AddDependency(dependency);
            gp.ShapeTypeControlId = Guid.Parse("24511bf5-20a4-4eb9-b365-3423b0fbb0e3");
            gp.Key = Key16.Parse("2342");
            tableGP.AddOrSet(gp);

            // Sicherstellen, dass die Normalgröße existiert
            IShapeSizeData shapeSizeBase = shapeData.ShapeSizes.FirstOrDefault(size => size.Id == Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"));
            // FirstOrDefault returns null when no size has the template GUID, for example when
            // ShapeSizes is empty, and only then is a size created. An existing size is used as it
            // is, even if its IsBase flag is false.
            if (shapeSizeBase == null)
            {
                // The new size is named "M", marked as base and given the template GUID
                // afterwards, so it matches the SelectedShapeSizeId set at the start and is found
                // by this same lookup on a later call.
                shapeSizeBase = shapeData.CreateShapeSize("M");
                shapeSizeBase.IsBase = true;
                shapeSizeBase.Id = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            }

            // Noch keine einzelne Form. Also eine erstellen
            if (shapeSizeBase.SingleShapes.Any(siSh => siSh.FabricPieceKey.Key == 52) == false)
            {
                // Neue einzelne Form erstellen
                ISingleShapeData siSh = shapeData.CreateNewSingleShape(shapeSizeBase);
                // Basisform erstellen
                siSh.CreateBaseShapeElement();

                // Neue einzelne Form entsprechend dem Maschenraster anpassen
                siSh.SetDimension(150, 187);

                // [GRADING:ChangedByProgram]
                siSh.ShapeInputType = ShapeInputType.Grading;

                // FabricPieceKey festlegen
                siSh.FabricPieceKey = Key16.Parse("52");

                // Basisform Elementeigenschaften
                IShapeElementData siShE = siSh.BaseShapeElement;
                // Reached only when the base size has no single shape whose FabricPieceKey.Key is
                // 52. The base shape element was created just above, which is why BaseShapeElement
                // can be read here.
                siShE.GeometryMirrorType = MirrorKind.None;

                // An den linienformen aus dem Shaping anbinden.
                siShE.AddShapeLineKey(new Key16((ushort)34100));
                // Together with 34100 above, the element receives six line keys in this order:
                // left narrowing, left bind-off, left shoulder, then the same three for the right
                // half. Each key must match the Key of one line written to TableShapeLine below.
                siShE.AddShapeLineKey(new Key16((ushort)34101));
                siShE.AddShapeLineKey(new Key16((ushort)34300));
                siShE.AddShapeLineKey(new Key16((ushort)34200));
                siShE.AddShapeLineKey(new Key16((ushort)34201));
                siShE.AddShapeLineKey(new Key16((ushort)34400));

                // TableShapeLine updaten
                ITableRefShapeLine tableLine = siSh.TableShapeLine;
                // The lines go into the new shape's own TableShapeLine, and each line is given its
                // Key before AddOrSet.
                ITableItemRefShapeLine line;
                // 1. Abnahmen
                line = tableLine.CreateItem();
                // Basiskurvenart ändern
                line.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;

                // Maschenanfang
                line.LineSteppingXInStitches = 0;
                line.LineSteppingYInStitches = 0;
                line.SteppingFactor = 0;
                // Maschenende
                line.LineSizeXInStitches = -19;
                // The end is given both in stitches (-19, 22) and in cm (-6, 6); the right-half
                // copy below repeats these exact signed values and is told apart only by
                // LineLocationForMainLine.
                line.LineSizeYInStitches = 22;
                line.LineSizeXInCm = -6;
                line.LineSizeYInCm = 6;

                line.SteppingFactorHandKnitting = 0;
                // Definieren, dass diese Linie 1. Abnahmen ist
                line.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                // jetzt ist die dynamische Linienfunktion erlaubt
                line.IsDynamicLineFunction = true;

                // Mit fixierendem Gradationspunkt versehen
                line.GradingPointKey = Key16.Parse("2341");

                // Linienverlauf für die 1. Abnahmen
                line.CurveParameterForMainLine.StepWidthNarrowing = 2;
                // Step width and minimum step height are both 2, curve bind-offs are allowed and
                // the bind-off width is fixed in stitches; all four narrowing lines across the two
                // branches use these same curve settings.
                line.CurveParameterForMainLine.IsCurveBindOffAllowed = true;
                line.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
                line.CurveParameterForMainLine.IsFixedBindOffWidthInStitches = true;

                // 34100 matches the first key attached to the base element, and grading point 2341
                // links this line to the pair measured by the first dimensioning segment.
                line.Key = new Key16((ushort)34100);
                // Grüne Farbe
                line.ItemColor = new DataColor("#ff80c0c0");
                tableLine.AddOrSet(line);

                // Versetzte Abnahme als Stufe 
                line = tableLine.CreateItem();
                // The bind-off step sets no curve type and no grading point; its only nonzero size
                // is -1.5 cm in X, and its stitch sizes are zero.
                line.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
                line.IsDynamicLineFunction = true;

                // Maschenanfang
                line.LineSteppingXInStitches = 0;
                line.LineSteppingYInStitches = 0;
                // Maschenende
                line.LineSizeXInStitches = 0;
                line.LineSizeYInStitches = 0;
                line.LineSizeXInCm = -1.5;
                line.LineSizeYInCm = 0;

                // The stitch density key and the two sub-line flags are set only on the bind-off
                // steps 34101 and 34201.
                line.StitchDensityKey = Key16.Parse("1");
                // Die Höhe wird hier erstmals auf die fixe Reihendichte gesetzt
                line.IsInsertedByBindOffForSubLine = true;
                line.IsSteppingFactorFixedForSubLine = true;
                line.Key = new Key16((ushort)34101);
                // Hellgrüne Farbe
                line.ItemColor = new DataColor("#ffa4ffa4");
                tableLine.AddOrSet(line);

                // 1. Abnahmen HalbeRechts
                line = tableLine.CreateItem();
                // Basiskurvenart ändern
                line.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
                // The right half is expressed through LineLocationForMainLine alone; the sizes
                // stay equal to those of 34100, while the grading point becomes 2342, the mirror
                // partner of 2341.
                line.LineLocationForMainLine = LineLocation.RightHalf;
                // Maschenanfang
                line.LineSteppingXInStitches = 0;
                line.LineSteppingYInStitches = 0;
                line.SteppingFactor = 0;
                // Maschenende
                line.LineSizeXInStitches = -19;
                line.LineSizeYInStitches = 22;
                line.LineSizeXInCm = -6;
                line.LineSizeYInCm = 6;
                // Definieren, dass diese Linie 1. Abnahmen ist
                line.SteppingFactorHandKnitting = 0;
                line.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                // jetzt ist die dynamische Linienfunktion erlaubt
                line.IsDynamicLineFunction = true;
                // HalbeRechts: Zielgradationspunkt zuweisen
                line.GradingPointKey = Key16.Parse("2342");

                // Linienverlauf für die 1. Abnahmen
                line.CurveParameterForMainLine.StepWidthNarrowing = 2;
                line.CurveParameterForMainLine.IsCurveBindOffAllowed = true;
                line.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
                line.CurveParameterForMainLine.IsFixedBindOffWidthInStitches = true;

                line.Key = new Key16((ushort)34200);
                line.ItemColor = new DataColor("#ffff40c0");
                tableLine.AddOrSet(line);

                // Versetzte Abnahme als Stufe HalbeRechts
                line = tableLine.CreateItem();
                // Same bind-off step as 34101, moved to the right half; all other values match.
                line.LineLocationForMainLine = LineLocation.RightHalf;
                line.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
                line.IsDynamicLineFunction = true;

                // Maschenanfang
                line.LineSteppingXInStitches = 0;
                line.LineSteppingYInStitches = 0;
                // Maschenende
                line.LineSizeXInStitches = 0;
                line.LineSizeYInStitches = 0;
                line.LineSizeXInCm = -1.5;
                line.LineSizeYInCm = 0;

                line.StitchDensityKey = Key16.Parse("1");
                // Die Höhe wird hier erstmals auf die fixe Reihendichte gesetzt
                line.IsInsertedByBindOffForSubLine = true;
                line.IsSteppingFactorFixedForSubLine = true;
                line.Key = new Key16((ushort)34201);
                // Hellblaue Farbe
                line.ItemColor = new DataColor("#ffc0c0ff");
                tableLine.AddOrSet(line);


                // Schulter-Ausformung oben
                line = tableLine.CreateItem();
                // The shoulder line has a Y stepping of 38 stitches and a Y size of 30 stitches or
                // 10 cm, with both X values at 0; only the two shoulder lines use this curve type.
                line.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;

                // Maschenanfang
                line.LineSteppingXInStitches = 0;
                line.LineSteppingYInStitches = 38;
                // Maschenende
                line.LineSizeXInStitches = 0;
                line.LineSizeYInStitches = 30;
                line.LineSizeXInCm = 0;
                line.LineSizeYInCm = 10;
                line.SteppingFactorHandKnitting = 0;

                line.IsDynamicLineFunction = true;
                // This grading key is built with the ushort constructor instead of Key16.Parse;
                // 2343 is mirrored by 2344, the point used by the right-half shoulder line.
                line.GradingPointKey = new Key16((ushort)2343);
                line.Key = new Key16((ushort)34300);
                // DarkOrange
                line.ItemColor = new DataColor("#ffc04000");
                tableLine.AddOrSet(line);

                // Schulter-Ausformung oben HalbeRechts
                line = tableLine.CreateItem();
                // Right-half copy of 34300, differing only in location, grading point 2344 and key
                // 34400.
                line.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                line.LineLocationForMainLine = LineLocation.RightHalf;

                // Maschenanfang
                line.LineSteppingXInStitches = 0;
                line.LineSteppingYInStitches = 38;
                // Maschenende
                line.LineSizeXInStitches = 0;
                line.LineSizeYInStitches = 30;
                line.LineSizeXInCm = 0;
                line.LineSizeYInCm = 10;

                line.SteppingFactorHandKnitting = 0;
                line.IsDynamicLineFunction = true;
                line.GradingPointKey = new Key16((ushort)2344);
                line.Key = new Key16((ushort)34400);
                // Braune Farbe
                line.ItemColor = new DataColor("#ff8c632b");
                tableLine.AddOrSet(line);
            }
            else
            {
                // The Any check above passed with this same predicate on the same collection, so
                // FirstOrDefault finds a shape here and siSh is not null.
                ISingleShapeData siSh = shapeSizeBase.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 52);
                IShapeElementData siShE = siSh.BaseShapeElement;
                // P0200 ist der von Grading benötigte Zielpunkt
                Key16 keyShapeToInsertAfter = siShE.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0);

                // The anchor is the first existing key divisible by 200, for example 200 or 400,
                // while 100 or 34100 is skipped. 34200 also qualifies, so on a shape that already
                // holds 34200 the anchor can be that key. If no key qualifies, FirstOrDefault
                // passes the default Key16 value as the anchor.
                siShE.InsertShapeLineKey(new Key16((ushort)34100), keyShapeToInsertAfter);
                siShE.InsertShapeLineKey(new Key16((ushort)34101), keyShapeToInsertAfter);
                siShE.InsertShapeLineKey(new Key16((ushort)34300), keyShapeToInsertAfter);
                // The right-half keys use AddShapeLineKey, so they are not placed relative to the
                // anchor as the three left-half keys are.
                siShE.AddShapeLineKey(new Key16((ushort)34200));
                siShE.AddShapeLineKey(new Key16((ushort)34201));
                siShE.AddShapeLineKey(new Key16((ushort)34400));

                // TableShapeLine updaten
                ITableRefShapeLine tableLine = siSh.TableShapeLine;
                // From here on this branch writes the same six lines with the same values as the
                // branch that creates the shape, so a change to any line has to be made in both
                // places.
                ITableItemRefShapeLine line;
                // 1. Abnahmen
                line = tableLine.CreateItem();
                // Basiskurvenart ändern
                line.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;

                // Maschenanfang
                line.LineSteppingXInStitches = 0;
                line.LineSteppingYInStitches = 0;
                line.SteppingFactor = 0;
                // Maschenende
                line.LineSizeXInStitches = -19;
                line.LineSizeYInStitches = 22;
                line.LineSizeXInCm = -6;
                line.LineSizeYInCm = 6;
                // Definieren, dass diese Linie 1. Abnahmen ist
                line.SteppingFactorHandKnitting = 0;
                line.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                // jetzt ist die dynamische Linienfunktion erlaubt
                line.IsDynamicLineFunction = true;

                // Mit fixierendem Gradationspunkt versehen
                line.GradingPointKey = Key16.Parse("2341");

                // Linienverlauf für die 1. Abnahmen
                line.CurveParameterForMainLine.StepWidthNarrowing = 2;
                line.CurveParameterForMainLine.IsCurveBindOffAllowed = true;
                line.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
                line.CurveParameterForMainLine.IsFixedBindOffWidthInStitches = true;

                // As in the other branch, 34100 must match the key just inserted into the base
                // shape element.
                line.Key = new Key16((ushort)34100);
                // Grüne Farbe
                line.ItemColor = new DataColor("#ff80c0c0");
                tableLine.AddOrSet(line);

                // Versetzte Abnahme als Stufe 
                line = tableLine.CreateItem();
                line.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
                line.IsDynamicLineFunction = true;

                // Maschenanfang
                line.LineSteppingXInStitches = 0;
                line.LineSteppingYInStitches = 0;
                // Maschenende
                line.LineSizeXInStitches = 0;
                line.LineSizeYInStitches = 0;
                line.LineSizeXInCm = -1.5;
                line.LineSizeYInCm = 0;

                // Same density key and sub-line flags as on 34101 in the branch that creates the
                // shape.
                line.StitchDensityKey = Key16.Parse("1");
                // Die Höhe wird hier erstmals auf die fixe Reihendichte gesetzt
                line.IsInsertedByBindOffForSubLine = true;
                line.IsSteppingFactorFixedForSubLine = true;
                line.Key = new Key16((ushort)34101);
                // Hellgrüne Farbe
                line.ItemColor = new DataColor("#ffa4ffa4");
                tableLine.AddOrSet(line);

                // 1. Abnahmen HalbeRechts
                line = tableLine.CreateItem();
                // Basiskurvenart ändern
                line.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
                line.LineLocationForMainLine = LineLocation.RightHalf;

                // Maschenanfang
                line.LineSteppingXInStitches = 0;
                line.LineSteppingYInStitches = 0;
                line.SteppingFactor = 0;
                // Maschenende
                line.LineSizeXInStitches = -19;
                line.LineSizeYInStitches = 22;
                line.LineSizeXInCm = -6;
                line.LineSizeYInCm = 6;
                // Definieren, dass diese Linie 1. Abnahmen ist
                line.SteppingFactorHandKnitting = 0;
                line.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                // jetzt ist die dynamische Linienfunktion erlaubt
                line.IsDynamicLineFunction = true;
                // HalbeRechts: Zielgradationspunkt zuweisen
                line.GradingPointKey = Key16.Parse("2342");

                // Linienverlauf für die 1. Abnahmen
                line.CurveParameterForMainLine.StepWidthNarrowing = 2;
                line.CurveParameterForMainLine.IsCurveBindOffAllowed = true;
                line.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
                line.CurveParameterForMainLine.IsFixedBindOffWidthInStitches = true;

                // 34200 is one of the keys appended to the base element above, so this line has a
                // matching entry.
                line.Key = new Key16((ushort)34200);
                line.ItemColor = new DataColor("#ffff40c0");
                tableLine.AddOrSet(line);

                // Versetzte Abnahme als Stufe HalbeRechts
                line = tableLine.CreateItem();
                line.LineLocationForMainLine = LineLocation.RightHalf;
                line.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
                line.IsDynamicLineFunction = true;

                // Maschenanfang
                line.LineSteppingXInStitches = 0;
                line.LineSteppingYInStitches = 0;
                // Maschenende
                line.LineSizeXInStitches = 0;
                line.LineSizeYInStitches = 0;
                line.LineSizeXInCm = -1.5;
                line.LineSizeYInCm = 0;

                line.StitchDensityKey = Key16.Parse("1");
                // Die Höhe wird hier erstmals auf die fixe Reihendichte gesetzt
                line.IsInsertedByBindOffForSubLine = true;
                line.IsSteppingFactorFixedForSubLine = true;
                line.Key = new Key16((ushort)34201);
                // Hellblaue Farbe
                line.ItemColor = new DataColor("#ffc0c0ff");
                tableLine.AddOrSet(line);


                // Schulter-Ausformung oben
                line = tableLine.CreateItem();
                line.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;

                // Maschenanfang
                line.LineSteppingXInStitches = 0;
                line.LineSteppingYInStitches = 38;
                // Maschenende
                line.LineSizeXInStitches = 0;
                line.LineSizeYInStitches = 30;
                line.LineSizeXInCm = 0;
                line.LineSizeYInCm = 10;
                line.SteppingFactorHandKnitting = 0;

                line.IsDynamicLineFunction = true;
                line.GradingPointKey = new Key16((ushort)2343);
                line.Key = new Key16((ushort)34300);
                // DarkOrange
                line.ItemColor = new DataColor("#ffc04000");
                tableLine.AddOrSet(line);

                // Schulter-Ausformung oben HalbeRechts
                line = tableLine.CreateItem();
                line.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                line.LineLocationForMainLine = LineLocation.RightHalf;

                // Maschenanfang
                line.LineSteppingXInStitches = 0;
                line.LineSteppingYInStitches = 38;
                // Maschenende
                line.LineSizeXInStitches = 0;
                line.LineSizeYInStitches = 30;
                line.LineSizeXInCm = 0;
                line.LineSizeYInCm = 10;

                line.SteppingFactorHandKnitting = 0;
                line.IsDynamicLineFunction = true;
                line.GradingPointKey = new Key16((ushort)2344);
                line.Key = new Key16((ushort)34400);
                // Braune Farbe
                line.ItemColor = new DataColor("#ff8c632b");
                // This last AddOrSet writes the sixth line. Each line written in this branch has a
                // key that was attached to the base element earlier in the same branch.
                tableLine.AddOrSet(line);
            }
        }
    }
}
