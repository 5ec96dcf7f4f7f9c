/*
 * Rewrites one single shape in place: it sets the shape's input type to Grading and reshapes its
 * shape line, grading point, shape mark and control dimensioning tables. The steps run in a fixed
 * order. Dangling grading point dependencies are stripped first, and then each shape element's
 * lines are normalized. After that, the base element gains start lines offset by a margin derived
 * from stitch densities. Last, every line, free mark and control dimensioning is adjusted. The
 * element pass collects deleted grading point keys and old-to-new key pairs, and the final control
 * dimensioning pass uses them to drop or retarget measurements.
 */
namespace Phx.Components.Business {
    using Phx.Components.Data;
    using Phx.Components.Data.PatternData;
    using Phx.Components.Data.PatternData.PatternProject;
    using Phx.Components.Data.PatternData.Shape;
    using Phx.Components.Data.PatternData.Tables;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Diese Klasse kümmert sich um die Anpassung der Schnittteile und der Schnittteilbasis, wenn das Schnittteil von Grading nach Linie umgestellt sind.
    /// </summary>
    internal partial class ConvertGradingToLineShape : IConvertGradingToLineShape {
        /// <summary>
        /// Konvertiert ein Einzelteil von Grading zu Linienmodus
        /// </summary>
        /// <param name="sourceSingleShape">Das zu konvertierende Einzelteil</param>
        /// <param name="removeUserDefinedSubLines">true bedeutet, dass die Formart der Unterlinie von [Relativ user definiert] auf [Eckig innen] konvertiert wird, andernfalls false.</param>
        public bool ConvertSingleShapeToGrading(ISingleShapeData sourceSingleShape, bool removeUserDefinedSubLines = true) {
            // The input type is set before either early return. A shape rejected below (no base
            // element, or fewer than two main lines) therefore still ends with
            // ShapeInputType.Grading while the method returns false.
            sourceSingleShape.ShapeInputType = ShapeInputType.Grading;

            // The Grading tables on the collection belong to the whole collection, not to this
            // shape. That is why the dependency cleanup and the length reset at the end compare
            // FabricPieceKey values, while the control dimensioning loops walk every entry.
            IShapeCollection shapeCollection = sourceSingleShape.ShapeCollection;

            // Falls das Einzelteil ein "leeres" Einzelteil ist...
            IShapeElementData shapeElementData = sourceSingleShape.BaseShapeElement;
            // A single shape without a base element counts as empty; it gets only the input type
            // change and the method returns false.
            if (shapeElementData == null) {
                return false;
            }

            // Wenn zu wenig Linienpunkte vorhanden ist (meindesten 2)...
            if (shapeElementData.ShapeLinesRef.Count((ITableItemRefShapeLine sl) => !sl.IsSubItem && !sl.IsCompletionLine) < 2) {
                // A main line is a line that is neither a sub item nor a completion line. For
                // example, a base element with one main line and three completion lines stops here
                // with false, before any table is touched.
                return false;
            }

            // gradinggTab is the same table as shapeCollection.Grading.TableGradingPoint, which
            // some later statements reach through the collection directly.
            var gradinggTab = shapeCollection.Grading.TableGradingPoint;
            var shapeLineTable = sourceSingleShape.TableShapeLine;
            var shapeMarkTable = sourceSingleShape.TableShapeMark;

            // Wir entfernen alle Abhängigkeiten als erstes (weil ggf. können im folgenden Linienpunkte gelöscht werden, dann ist die Abhängigkeit ungültig)...
            foreach (ITableItemRefGradingPoint gradingPoint in gradinggTab) {
                // Only grading points of this shape's fabric piece are examined. A dependency is
                // dropped when a grading point it needs is null or no longer present as a key in
                // the grading point table.
                if (gradingPoint.FabricPieceKey.Key == sourceSingleShape.FabricPieceKey.Key) {
                    // The dependencies are copied with ToList because RemoveDependency changes the
                    // collection while this loop walks it.
                    foreach (IGradingPointDependencyRef dependency in gradingPoint.Dependencies.ToList()) {
                        var delete = false;
                        switch (dependency.Kind) {
                            case GradingPointDependendyKind.Position:
                                // A Position dependency needs its single referenced grading point.
                                if (dependency.KindPositionGradingPoint == null || !gradinggTab.ContainsKey((Key16)dependency.KindPositionGradingPoint)) {
                                    delete = true;
                                }

                                break;
                            case GradingPointDependendyKind.Mirror:
                                // A Mirror dependency always needs its mirrored grading point.
                                if (dependency.KindMirrorGradingPointMirrored == null || !gradinggTab.ContainsKey((Key16)dependency.KindMirrorGradingPointMirrored)) {
                                    delete = true;
                                }

                                // The mirror axis point is optional. A null or empty key keeps the
                                // dependency; only a non-empty key that is missing from the table
                                // removes it.
                                if (dependency.KindMirrorGradingPointAxis != null && ((Key16)dependency.KindMirrorGradingPointAxis).Key > Key16.Empty.Key && !gradinggTab.ContainsKey((Key16)dependency.KindMirrorGradingPointAxis)) {
                                    delete = true;
                                }

                                break;
                            case GradingPointDependendyKind.Axis:
                                // An Axis dependency needs both points; the second lookup is
                                // skipped once the first has already failed.
                                if (dependency.KindAxisGradingPoint1 == null || !gradinggTab.ContainsKey((Key16)dependency.KindAxisGradingPoint1)) {
                                    delete = true;
                                }

                                if (!delete && (dependency.KindAxisGradingPoint2 == null || !gradinggTab.ContainsKey((Key16)dependency.KindAxisGradingPoint2))) {
                                    delete = true;
                                }

                                break;
                        }

                        // Dependency kinds outside these three cases are never removed here.
                        if (delete) {
                            gradingPoint.RemoveDependency(dependency);
                        }
                    }
                }
            }

            // Maps the grading point of a removed narrow completion line to the grading point of a
            // main line at the same stitch position. The last loop uses it to retarget control
            // dimensionings instead of deleting them. Dictionary.Add throws on a key that is
            // already present.
            Dictionary<Key16, Key16> duplicateGradingPoints = new Dictionary<Key16, Key16>();
            // Collects grading point keys removed during the element pass; any control
            // dimensioning that starts or ends at one of them is deleted in the last loop.
            List<Key16> objectToDelete = new List<Key16>();

            // Check, welche Hilfslinien zu Hauptlinien gemacht werden muessen
            foreach (IShapeElementData shapeElement in sourceSingleShape.AllShapeElements.ToList()) {
                // The elements are walked as a copy because RemoveAdditionalShapeElement can
                // remove one during the loop. Lines flagged IsRowForOddNumberedWidthForMainLine
                // are dropped from the element's key list and the line table, together with their
                // grading point, whose key is recorded for the control dimensioning cleanup.
                foreach (ITableItemRefShapeLine shapeLineRef in shapeElement.ShapeLinesRef.Where(sl => sl.IsRowForOddNumberedWidthForMainLine).ToList()) {
                    objectToDelete.Add(shapeLineRef.GradingPointKey);
                    shapeCollection.Grading.TableGradingPoint.Remove(shapeLineRef.GradingPointKey);
                    shapeElement.RemoveShapeLineKey(shapeLineRef.Key);
                    shapeLineTable.Remove(shapeLineRef.Key);
                }

                // An additional element left with no main line at all (only sub or completion
                // lines) is removed entirely. That covers its lines' non-empty grading points, the
                // shape mark anchored at its origin point, the origin point itself and the
                // element.
                if (shapeElement.ShapeElementType != ShapeElementType.Base) {
                    // Check main lines for quarter ellipses
                    if (shapeElement.ShapeLinesRef.Count((ITableItemRefShapeLine sl) => !sl.IsSubItem && !sl.IsCompletionLine) < 1) {
                        foreach (ITableItemRefShapeLine shapeLineRef in shapeElement.ShapeLinesRef) {
                            if (shapeLineRef.GradingPointKey.Key != Key16.Empty.Key) {
                                objectToDelete.Add(shapeLineRef.GradingPointKey);
                                gradinggTab.Remove(shapeLineRef.GradingPointKey);
                            }
                        }

                        // First throws if no shape mark carries the origin grading point's key, so
                        // such a mark has to exist for every emptied additional element.
                        var shapeMark = shapeMarkTable.First((ITableItemRefShapeMark sm) => sm.GradingPointKey.Key == shapeElement.OriginGradingPointKey.Key);
                        shapeMarkTable.Remove(shapeMark.Key);

                        objectToDelete.Add(shapeElement.OriginGradingPointKey);
                        gradinggTab.Remove(shapeElement.OriginGradingPointKey);

                        // Removing the element is why the outer loop walks a copy; continue skips
                        // every later step for it.
                        sourceSingleShape.RemoveAdditionalShapeElement(shapeElement);

                        continue;
                    }
                }

                // An additional element with exactly one main line gets a second main line at the
                // element anchor's position, with a fresh grading point for this fabric piece. It
                // is inserted relative to the completion line at the same location, and First
                // throws if there is none.
                if (shapeElement.ShapeElementType != ShapeElementType.Base) {
                    // Check main lines for quarter ellipses
                    if (shapeElement.ShapeLinesRef.Count((ITableItemRefShapeLine sl) => !sl.IsSubItem && !sl.IsCompletionLine) == 1) {
                        var linelocation = shapeElement.ShapeLinesRef.First((ITableItemRefShapeLine sl) => !sl.IsSubItem && !sl.IsCompletionLine).LineLocationForMainLine;
                        var fromLineRef = shapeElement.ShapeLinesRef.First((ITableItemRefShapeLine a) => a.IsCompletionLine && a.LineLocationForMainLine == linelocation);
                        var new_shapeLine = shapeLineTable.CreateItem();
                        new_shapeLine.Key = shapeLineTable.GetFreeMainKey();
                        new_shapeLine.LineLocationForMainLine = linelocation;
                        new_shapeLine.AbsolutePositionInCm = shapeElement.ElementAnchorRef.PositionElement;
                        // Target equals the absolute position here; the final line loop recomputes
                        // TargetPositionInCm for every main line anyway.
                        new_shapeLine.TargetPositionInCm = new_shapeLine.AbsolutePositionInCm;
                        var new_gradingPoint = gradinggTab.CreateItem();
                        new_gradingPoint.Key = gradinggTab.GetNextFreeMainKey();
                        new_gradingPoint.FabricPieceKey = sourceSingleShape.FabricPieceKey;
                        gradinggTab.Add(new_gradingPoint);
                        new_shapeLine.GradingPointKey = new_gradingPoint.Key;

                        shapeLineTable.Add(new_shapeLine);

                        shapeElement.InsertShapeLineKey(new_shapeLine.Key, fromLineRef.Key, true);
                    }
                }

                // Counts every line at a location, sub items included. When the only line there is
                // a completion line, that line and its grading point are removed. A single main
                // line also gives a count of 1, but FirstOrDefault then finds no completion line
                // and nothing changes.
                foreach (var location in Enum.GetValues(typeof(LineLocation))) {
                    if (shapeElement.ShapeLinesRef.Count((ITableItemRefShapeLine sl) => sl.LineLocationForMainLine == (LineLocation)location) == 1) {
                        var lineCompl = shapeElement.ShapeLinesRef.FirstOrDefault((ITableItemRefShapeLine sl) => sl.LineLocationForMainLine == (LineLocation)location && sl.IsCompletionLine);
                        if (lineCompl != null) {
                            objectToDelete.Add(lineCompl.GradingPointKey);
                            gradinggTab.Remove(lineCompl.GradingPointKey);
                            shapeElement.RemoveShapeLineKey(lineCompl.Key);
                            shapeLineTable.Remove(lineCompl);
                        }
                    }
                }

                // Check jeder einzelne Unterlinie
                foreach (ITableItemRefShapeLine shapeLineRef in shapeElement.ShapeLinesRef.Where(sl => sl.IsCompletionLine && (sl.LineSizeXInStitches == 0 || sl.LineSizeXInStitches == 1)).ToList()) {
                    // Completion lines whose width is 0 or 1 stitch are folded into the line
                    // before them. The list is copied because lines are removed inside the loop,
                    // and a line at index 0 of ShapeLineKeys has no predecessor and is kept.
                    if (shapeElement.ShapeLineKeys.IndexOf(shapeLineRef.Key) != 0) {
                        var previousShapeLineKey = shapeElement.ShapeLineKeys[shapeElement.ShapeLineKeys.IndexOf(shapeLineRef.Key) - 1];
                        // GetMainLine resolves the preceding key to a main line; the null checks
                        // below handle the case where it yields none.
                        var previousShapeLine = shapeLineTable.GetMainLine(shapeLineTable[previousShapeLineKey]);

                        // An element anchor tied to the removed line's grading point on either
                        // axis is moved to the previous main line's point, but only if that point
                        // has a non-empty key.
                        if (shapeElement.ElementAnchorRef.HorizontalGradingPointKey.Key == shapeLineRef.GradingPointKey.Key && previousShapeLine != null && previousShapeLine.GradingPointKey.Key != Key16.Empty.Key) {
                            shapeElement.ElementAnchorRef.HorizontalGradingPointKey = previousShapeLine.GradingPointKey;
                        }

                        if (shapeElement.ElementAnchorRef.VerticalGradingPointKey.Key == shapeLineRef.GradingPointKey.Key && previousShapeLine != null && previousShapeLine.GradingPointKey.Key != Key16.Empty.Key) {
                            shapeElement.ElementAnchorRef.VerticalGradingPointKey = previousShapeLine.GradingPointKey;
                        }

                        // Strickbereiche aus der Unterlinie in des Hauptlinien anlegen
                        foreach (IKnittingRangePlacementData krp in shapeLineRef.KnittingRangePlacementCollection) {
                            // The knitting ranges are added to the previous main line without
                            // being removed from the completion line, which is deleted a few lines
                            // below.
                            if (previousShapeLine != null) {
                                previousShapeLine.AddKnittingRangePlacementData(krp);
                            }
                        }

                        // Searches the whole line table, not only this element, for a main line at
                        // the same stitch position. For example, a completion line at stitch (40,
                        // 120) with a main line also at (40, 120) maps its grading point to that
                        // main line's point instead of marking it for deletion.
                        var mainLineRef = sourceSingleShape.TableShapeLine.FirstOrDefault(a => a.AbsolutePositionInStitches == shapeLineRef.AbsolutePositionInStitches && !a.IsCompletionLine);

                        if (mainLineRef is not null && mainLineRef.Key.Key != Key16.Empty.Key) {
                            duplicateGradingPoints.Add(shapeLineRef.GradingPointKey, mainLineRef.GradingPointKey);
                        } else {
                            objectToDelete.Add(shapeLineRef.GradingPointKey);
                        }

                        // The grading point is removed in both branches; only whether a mapping
                        // exists decides if control dimensionings referencing it are kept and
                        // retargeted or deleted.
                        gradinggTab.Remove(shapeLineRef.GradingPointKey);
                        shapeLineTable.Remove(shapeLineRef.Key);
                        shapeElement.RemoveShapeLineKey(shapeLineRef.Key);
                    }
                }

                // Check nochmal alle Unterlinien ... fehlende ergänzen
                foreach (var location in Enum.GetValues(typeof(LineLocation))) {
                    // Applies only when every non-sub line of the element lies at this location,
                    // or the element has none. The last main line there is then found, and if it
                    // is not at the anchor's stitch position, a new line is added after it.
                    if (!shapeElement.ShapeLinesRef.Any(a => !a.IsSubItem && a.LineLocationForMainLine != (LineLocation)location)) {
                        // LastOrDefault gives a default Key16 when nothing matches, and the Key !=
                        // 0 test below rejects that before the table is indexed.
                        Key16 firstMainLineRefKey = shapeElement.ShapeLineKeys.LastOrDefault(a => shapeLineTable[a].LineLocationForMainLine == (LineLocation)location && !shapeLineTable[a].IsSubItem);
                        if (firstMainLineRefKey.Key != 0 && shapeLineTable[firstMainLineRefKey].AbsolutePositionInStitches != shapeElement.ElementAnchorRef.PositionElementAbsolutStitches) {
                            var new_shapeLine = shapeLineTable.CreateItem();
                            new_shapeLine.Key = shapeLineTable.GetFreeMainKey();
                            new_shapeLine.LineLocationForMainLine = (LineLocation)location;

                            var shapeMark = shapeMarkTable.FirstOrDefault(a => a.GradingPointKey.Key == shapeElement.OriginGradingPointKey.Key);
                            // The new line's position comes from the shape mark anchored at the
                            // element's origin point; without such a mark it keeps whatever
                            // CreateItem gave it.
                            if (shapeMark != null) {
                                new_shapeLine.AbsolutePositionInCm = shapeMark.AbsolutePositionInCm;
                            }

                            var new_gradingPoint = gradinggTab.CreateItem();
                            new_gradingPoint.Key = gradinggTab.GetNextFreeMainKey();
                            new_gradingPoint.FabricPieceKey = sourceSingleShape.FabricPieceKey;
                            gradinggTab.Add(new_gradingPoint);
                            new_shapeLine.GradingPointKey = new_gradingPoint.Key;

                            shapeLineTable.Add(new_shapeLine);

                            shapeElement.InsertShapeLineKey(new_shapeLine.Key, firstMainLineRefKey, true);
                        }
                    }
                }

                // When both halves have main lines, the last left and last right main lines are
                // compared by stitch row. For example, left at row 80 and right at row 96 adds a
                // left-half line at the right line's centimeter position, while both at row 96 add
                // nothing.
                if (shapeElement.ShapeLinesRef.Any(a => !a.IsSubItem && a.LineLocationForMainLine == LineLocation.LeftHalf)) {
                    if (shapeElement.ShapeLinesRef.Any(a => !a.IsSubItem && a.LineLocationForMainLine == LineLocation.RightHalf)) {
                        ITableItemRefShapeLine LeftMainLineRef = shapeLineTable[shapeElement.ShapeLineKeys.Last(a => shapeLineTable[a].LineLocationForMainLine == LineLocation.LeftHalf && !shapeLineTable[a].IsSubItem)];
                        ITableItemRefShapeLine RightMainLineRef = shapeLineTable[shapeElement.ShapeLineKeys.Last(a => shapeLineTable[a].LineLocationForMainLine == LineLocation.RightHalf && !shapeLineTable[a].IsSubItem)];

                        // Wenn die Zeilenhöhe gleich ist, benötigt man nicht noch einmal einen Linienpunkt --> TAB-Line304-10
                        if (LeftMainLineRef.AbsolutePositionInStitches.Y != RightMainLineRef.AbsolutePositionInStitches.Y) {
                            var new_shapeLine = shapeLineTable.CreateItem();
                            new_shapeLine.Key = shapeLineTable.GetFreeMainKey();
                            new_shapeLine.LineLocationForMainLine = LineLocation.LeftHalf;
                            new_shapeLine.AbsolutePositionInCm = RightMainLineRef.AbsolutePositionInCm;
                            var new_gradingPoint = gradinggTab.CreateItem();
                            new_gradingPoint.Key = gradinggTab.GetNextFreeMainKey();
                            new_gradingPoint.FabricPieceKey = sourceSingleShape.FabricPieceKey;
                            gradinggTab.Add(new_gradingPoint);
                            new_shapeLine.GradingPointKey = new_gradingPoint.Key;

                            shapeLineTable.Add(new_shapeLine);

                            shapeElement.InsertShapeLineKey(new_shapeLine.Key, LeftMainLineRef.Key, true);
                        }
                    }
                }

                // Additional elements get a start row height factor of 1, and all four anchor
                // grading point keys are emptied, so the anchor no longer refers to grading
                // points.
                if (shapeElement.ShapeElementType != ShapeElementType.Base) {
                    // Das Element mit Startzeilenhöhenfaktor = 1
                    shapeElement.StartRowHeightFactor = 1;

                    // QE Template hat eine Ankerpunktdefinition, welche sich auf Grading bezieht, diese muss hier gelöscht werden
                    //    Ankerpunkt: linker Horiz. Punkt = Linienpunkt 1 (5096) | obererer Vert. Punkt = Linienpunkt 2 (5090), Absolute Position in Stitches = [0, 0], Absolute Position in Centimeter = [0, 0]
                    IShapeElementAnchorRef shapeElementAnchor = shapeElement.ElementAnchorRef;
                    shapeElementAnchor.HorizontalGradingPointKey = Key16.Empty;
                    shapeElementAnchor.HorizontalGradingPointKeyOfBaseElement = Key16.Empty;
                    shapeElementAnchor.VerticalGradingPointKey = Key16.Empty;
                    shapeElementAnchor.VerticalGradingPointKeyOfBaseElement = Key16.Empty;

                    // Applies to a mirrored element that has an origin point and whose anchor is
                    // not in stitch column 0. The vertical-axis mirror dependencies of its main
                    // lines are re-pointed to use the origin point as mirror axis.
                    if (shapeElement.GeometryMirrorType == MirrorKind.Mirrored && shapeElement.OriginGradingPoint != null && shapeElementAnchor.PositionElementAbsolutStitches.X != 0) {
                        foreach (ITableItemRefShapeLine mainLineRef in shapeElement.ShapeLinesRef.Where(sl => !sl.IsSubItem)) {
                            // The indexer expects each main line's grading point key to be present
                            // in the grading point table.
                            var gradingPoint = gradinggTab[mainLineRef.GradingPointKey];
                            foreach (IGradingPointDependencyRef gradingDependency in gradingPoint.Dependencies.Where(dp => dp.Kind == GradingPointDependendyKind.Mirror && dp.Orientation == GradingPointDependencyOrientation.OnVerticalAxis)) {
                                gradingDependency.KindMirrorGradingPointAxis = shapeElement.OriginGradingPointKey;

                                // A left-half line with a mirrored partner also gives the origin
                                // point an Axis dependency that spans the line's point and its
                                // partner, with the same orientation as the mirror dependency.
                                if (mainLineRef.LineLocationForMainLine == LineLocation.LeftHalf && gradingDependency.KindMirrorGradingPointMirrored != null) {
                                    IGradingPointDependencyRef newDependency = shapeElement.OriginGradingPoint?.CreateDependency(GradingPointDependendyKind.Axis);
                                    if (newDependency != null) {
                                        newDependency.KindAxisGradingPoint1 = gradingPoint.Key;
                                        newDependency.KindAxisGradingPoint2 = gradingDependency.KindMirrorGradingPointMirrored;
                                        newDependency.Orientation = gradingDependency.Orientation;
                                        shapeElement.OriginGradingPoint?.AddDependency(newDependency);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Der Status der Auftrag wird wieder auf 2/3 wechseln
            // other version: shapeCollection.PatternProject.ChangeProjectKind(PatternProjectKind.ModelConstruction);

            var fabricPiece = shapeCollection.Grading.TableFabricPiece[sourceSingleShape.FabricPieceKey];

            // Berechnung erfolgt auf den Stitchdensity-Start
            var stitchDensityStart = shapeCollection.Grading.TableStitchDensity[fabricPiece.StitchDensityStartKey];

            // Das Differenz von [Length Stitch Density] um die Strickbereiche herzustellen. Hier wird StitchDensityTo angenommen.
            var StitchDensityLengthAdjust = shapeCollection.Grading.GradingProperties.StitchDensityTo;

            // Die Strickbereiche haben eine Angabe in Zentimeter vom oberen Kante des Einzelteils.
            // Das startende Einzelteil hat standardmäßig immer einen Startstrickbereich (auch wenn es grafisch nicht sichtbar ist)
            var startSelemento_Margin = fabricPiece.StartData.StartElementKeyOrId.IsEmpty ? 0d : 5d;
            // The margin is 0 cm without a start element and 5 cm otherwise. It is converted to
            // whole rows with banker's rounding and then back to centimeters. With Rows 33 and
            // StitchDensityTo 10, 33*5/10 = 16.5 rounds to 16, and the margin becomes 10*16/33 ≈
            // 4.85 cm. With Rows 1, 0.5 rounds to 0, so the margin becomes 0.
            var turningRows = (int)Math.Round((stitchDensityStart.Rows * startSelemento_Margin) / StitchDensityLengthAdjust, MidpointRounding.ToEven);

            // Den Margin anpassen an neuen Turning-Rows
            startSelemento_Margin = (StitchDensityLengthAdjust * turningRows) / stitchDensityStart.Rows;

            // Filled by the next loop: the reference key, x position, grading point and line of
            // the first main line per side, plus the grading points later created for the two
            // start lines.
            var mainLineLeftRefKey = Key16.Empty;
            var mainLineRightRefKey = Key16.Empty;
            var xPositionLeftMainLine = 0d;
            var xPositionRightMainLine = 0d;
            ITableItemRefGradingPoint gradingPointLeftMainLineDuplicate = null;
            ITableItemRefGradingPoint gradingPointRightMainLineDuplicate = null;
            ITableItemRefGradingPoint gradingPointLeftMainLine = null;
            ITableItemRefGradingPoint gradingPointRightMainLine = null;
            ITableItemRefShapeLine mainLineRefLeftMainLine = null;
            ITableItemRefShapeLine mainLineRefRightMainLine = null;
            // The base element's origin grading point; it receives horizontal Position
            // dependencies towards the first main lines below.
            var shapelementAnchorGradingPoint = gradinggTab[shapeElementData.OriginGradingPointKey];

            // For each location the base element's keys are walked in order. The first main line
            // found is flagged IsStartGeometry and remembered, and the walk stops on reaching the
            // second main line. The reference key ends as the last line key at that location
            // before the stop, sub items included.
            foreach (var location in Enum.GetValues(typeof(LineLocation))) {
                var count = 0;
                foreach (Key16 shapeLineKey in shapeElementData.ShapeLineKeys) {
                    ITableItemRefShapeLine shapeline_ref = shapeLineTable[shapeLineKey];
                    if (shapeline_ref.LineLocationForMainLine == (LineLocation)location) {
                        if (!shapeline_ref.IsSubItem) {
                            count += 1;
                            if (count > 1) {
                                break;
                            }

                            shapeline_ref.IsStartGeometry = true;

                            if (shapeline_ref.LineLocationForMainLine == LineLocation.LeftHalf) {
                                xPositionLeftMainLine = shapeline_ref.AbsolutePositionInCm.X;
                                gradingPointLeftMainLine = gradinggTab[shapeline_ref.GradingPointKey];
                                mainLineRefLeftMainLine = shapeline_ref;
                            } else {
                                // Every location other than LeftHalf is recorded as the right
                                // side.
                                xPositionRightMainLine = shapeline_ref.AbsolutePositionInCm.X;
                                gradingPointRightMainLine = gradinggTab[shapeline_ref.GradingPointKey];
                                mainLineRefRightMainLine = shapeline_ref;
                            }
                        }

                        if ((LineLocation)location == LineLocation.LeftHalf) {
                            // Oberster rechter Punkt
                            mainLineLeftRefKey = shapeLineKey;
                        } else {
                            // Oberster linker Punkt
                            mainLineRightRefKey = shapeLineKey;
                        }
                    }
                }
            }

            // Maps each first main line's grading point to the grading point of its new start
            // line. It is separate from duplicateGradingPoints and is applied to control
            // dimensionings at the end of this block.
            Dictionary<Key16, Key16> duplicatedGradingPoints = new();
            // Start lines are created only for a non-zero margin, that is, when the fabric piece
            // has a start element and the rounded row count is not zero.
            if (!startSelemento_Margin.Equals(0d)) {
                if (mainLineLeftRefKey.Key != Key16.Empty.Key) {
                    var new_shapeLine = shapeLineTable.CreateItem();
                    new_shapeLine.Key = shapeLineTable.GetFreeMainKey();
                    new_shapeLine.IsStartForMainLine = true;
                    // The start line sits at the first left main line's x with the margin as y,
                    // e.g. x 12.0 cm and margin 4.85 cm give (12.0, 4.85). Being a start line, it
                    // keeps this target in the final line loop.
                    new_shapeLine.AbsolutePositionInCm = new Position<double>(xPositionLeftMainLine, startSelemento_Margin);
                    new_shapeLine.TargetPositionInCm = new Position<double>(xPositionLeftMainLine, startSelemento_Margin);
                    new_shapeLine.LineLocationForMainLine = LineLocation.LeftHalf;
                    gradingPointLeftMainLineDuplicate = gradinggTab.CreateItem();
                    gradingPointLeftMainLineDuplicate.Key = gradinggTab.GetNextFreeMainKey();
                    gradingPointLeftMainLineDuplicate.FabricPieceKey = sourceSingleShape.FabricPieceKey;
                    gradinggTab.Add(gradingPointLeftMainLineDuplicate);
                    new_shapeLine.GradingPointKey = gradingPointLeftMainLineDuplicate.Key;

                    shapeLineTable.Add(new_shapeLine);

                    // Die Startpunkte-Linie muss zuerst, dann die Linie
                    shapeElementData.InsertShapeLineKey(new_shapeLine.Key, mainLineLeftRefKey, true);

                    // Without a recorded first left main line, no mapping is added, and the
                    // dependency blocks below that need it are skipped.
                    if (gradingPointLeftMainLine != null) {
                        duplicatedGradingPoints.Add(gradingPointLeftMainLine.Key, gradingPointLeftMainLineDuplicate.Key);
                    }

                    if (mainLineRefLeftMainLine != null) {
                        // Knitting ranges move from the first main line to the new start line; the
                        // list is copied because each range is removed from the original inside
                        // the loop.
                        foreach (IKnittingRangePlacementData knittRangePlacement in mainLineRefLeftMainLine.KnittingRangePlacementCollection.ToList()) {
                            new_shapeLine.AddKnittingRangePlacementData(knittRangePlacement);
                            mainLineRefLeftMainLine.RemoveKnittingRangePlacementData(knittRangePlacement);
                        }

                        foreach (Key16 shapeMarkKey in mainLineRefLeftMainLine.ShapeMarkKeys.ToList()) {
                            var shapeMark = shapeMarkTable[shapeMarkKey];
                            // Marks at the end position follow the start line. All other marks
                            // stay on the original line and move down by turningRows, e.g. offset
                            // (3, 10) with 16 turning rows becomes (3, 26).
                            if (shapeMark.PositionAtShapeLine == ShapeMarkLinePos.AtEndPosition) {
                                mainLineRefLeftMainLine.RemoveShapeMark(shapeMarkKey);
                                shapeMarkTable.Add(shapeMark);
                                new_shapeLine.AddShapeMarkKey(shapeMarkKey);
                            } else {
                                shapeMark.OffsetInStitchesAtShapeLine = new Position<int>(shapeMark.OffsetInStitchesAtShapeLine.X, shapeMark.OffsetInStitchesAtShapeLine.Y + turningRows);
                            }
                        }
                    }
                }

                // The same steps for the right side, using the right reference key and the first
                // right main line.
                if (mainLineRightRefKey.Key != Key16.Empty.Key) {
                    var new_shapeLine = shapeLineTable.CreateItem();
                    new_shapeLine.Key = shapeLineTable.GetFreeMainKey();
                    new_shapeLine.IsStartForMainLine = true;
                    new_shapeLine.AbsolutePositionInCm = new Position<double>(xPositionRightMainLine, startSelemento_Margin);
                    new_shapeLine.TargetPositionInCm = new Position<double>(xPositionRightMainLine, startSelemento_Margin);
                    new_shapeLine.LineLocationForMainLine = LineLocation.RightHalf;
                    gradingPointRightMainLineDuplicate = gradinggTab.CreateItem();
                    gradingPointRightMainLineDuplicate.Key = gradinggTab.GetNextFreeMainKey();
                    gradingPointRightMainLineDuplicate.FabricPieceKey = sourceSingleShape.FabricPieceKey;
                    gradinggTab.Add(gradingPointRightMainLineDuplicate);
                    new_shapeLine.GradingPointKey = gradingPointRightMainLineDuplicate.Key;

                    shapeLineTable.Add(new_shapeLine);

                    // Die Startpunkte-Linie muss zuerst, dann die Linie
                    shapeElementData.InsertShapeLineKey(new_shapeLine.Key, mainLineRightRefKey, true);

                    if (gradingPointRightMainLine != null) {
                        duplicatedGradingPoints.Add(gradingPointRightMainLine.Key, gradingPointRightMainLineDuplicate.Key);
                    }

                    if (mainLineRefRightMainLine != null) {
                        foreach (IKnittingRangePlacementData knittRangePlacement in mainLineRefRightMainLine.KnittingRangePlacementCollection.ToList()) {
                            new_shapeLine.AddKnittingRangePlacementData(knittRangePlacement);
                            mainLineRefRightMainLine.RemoveKnittingRangePlacementData(knittRangePlacement);
                        }

                        foreach (Key16 shapeMarkKey in mainLineRefRightMainLine.ShapeMarkKeys.ToList()) {
                            var shapeMark = shapeMarkTable[shapeMarkKey];
                            if (shapeMark.PositionAtShapeLine == ShapeMarkLinePos.AtEndPosition) {
                                mainLineRefRightMainLine.RemoveShapeMark(shapeMarkKey);
                                shapeMarkTable.Add(shapeMark);
                                new_shapeLine.AddShapeMarkKey(shapeMarkKey);
                            } else {
                                shapeMark.OffsetInStitchesAtShapeLine = new Position<int>(shapeMark.OffsetInStitchesAtShapeLine.X, shapeMark.OffsetInStitchesAtShapeLine.Y + turningRows);
                            }
                        }
                    }
                }

                // For mirrored geometry with both start lines created, their grading points mirror
                // each other on the vertical axis.
                if (shapeElementData.GeometryMirrorType == MirrorKind.Mirrored && gradingPointLeftMainLineDuplicate != null && gradingPointRightMainLineDuplicate != null) {
                    IGradingPointDependencyRef gpd1 = gradingPointLeftMainLineDuplicate.CreateDependency(GradingPointDependendyKind.Mirror);
                    gpd1.KindMirrorGradingPointMirrored = gradingPointRightMainLineDuplicate.Key;
                    gpd1.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                    gradingPointLeftMainLineDuplicate.AddDependency(gpd1);

                    IGradingPointDependencyRef gpd2 = gradingPointRightMainLineDuplicate.CreateDependency(GradingPointDependendyKind.Mirror);
                    gpd2.KindMirrorGradingPointMirrored = gradingPointLeftMainLineDuplicate.Key;
                    gpd2.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                    gradingPointRightMainLineDuplicate.AddDependency(gpd2);
                }

                // SchnittteilRaster : Schnittteil : Horizontal 
                if (gradingPointLeftMainLine != null) {
                    // The first left main line and the base origin point get Position dependencies
                    // on each other along the horizontal axis.
                    IGradingPointDependencyRef gpdH1 = gradingPointLeftMainLine.CreateDependency(GradingPointDependendyKind.Position);
                    gpdH1.KindPositionGradingPoint = shapeElementData.OriginGradingPointKey;
                    gpdH1.Orientation = GradingPointDependencyOrientation.OnHorizontalAxis;

                    gradingPointLeftMainLine.AddDependency(gpdH1);

                    IGradingPointDependencyRef gpdH2 = shapelementAnchorGradingPoint.CreateDependency(GradingPointDependendyKind.Position);
                    gpdH2.KindPositionGradingPoint = gradingPointLeftMainLine.Key;
                    gpdH2.Orientation = GradingPointDependencyOrientation.OnHorizontalAxis;

                    shapelementAnchorGradingPoint.AddDependency(gpdH2);
                }

                // The first right main line is tied to the origin point only when the base
                // element's geometry is not mirrored.
                if (gradingPointRightMainLine != null && shapeElementData.GeometryMirrorType == MirrorKind.None) {
                    IGradingPointDependencyRef gpdH3 = gradingPointRightMainLine.CreateDependency(GradingPointDependendyKind.Position);
                    gpdH3.KindPositionGradingPoint = shapeElementData.OriginGradingPointKey;
                    gpdH3.Orientation = GradingPointDependencyOrientation.OnHorizontalAxis;

                    gradingPointRightMainLine.AddDependency(gpdH3);

                    IGradingPointDependencyRef gpdH4 = shapelementAnchorGradingPoint.CreateDependency(GradingPointDependendyKind.Position);
                    gpdH4.KindPositionGradingPoint = gradingPointRightMainLine.Key;
                    gpdH4.Orientation = GradingPointDependencyOrientation.OnHorizontalAxis;

                    shapelementAnchorGradingPoint.AddDependency(gpdH4);
                }

                // Each first main line and its start line point depend on each other along the
                // vertical axis; the right pair is linked only for unmirrored geometry.
                if (gradingPointLeftMainLine != null && gradingPointLeftMainLineDuplicate != null) {
                    IGradingPointDependencyRef gpdV1 = gradingPointLeftMainLine.CreateDependency(GradingPointDependendyKind.Position);
                    gpdV1.KindPositionGradingPoint = gradingPointLeftMainLineDuplicate.Key;
                    gpdV1.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;

                    gradingPointLeftMainLine.AddDependency(gpdV1);

                    IGradingPointDependencyRef gpdV2 = gradingPointLeftMainLineDuplicate.CreateDependency(GradingPointDependendyKind.Position);
                    gpdV2.KindPositionGradingPoint = gradingPointLeftMainLine.Key;
                    gpdV2.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;

                    gradingPointLeftMainLineDuplicate.AddDependency(gpdV2);
                }

                if (shapeElementData.GeometryMirrorType == MirrorKind.None && gradingPointRightMainLine != null && gradingPointRightMainLineDuplicate != null) {
                    IGradingPointDependencyRef gpdV3 = gradingPointRightMainLine.CreateDependency(GradingPointDependendyKind.Position);
                    gpdV3.KindPositionGradingPoint = gradingPointRightMainLineDuplicate.Key;
                    gpdV3.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;

                    gradingPointRightMainLine.AddDependency(gpdV3);

                    IGradingPointDependencyRef gpdV4 = gradingPointRightMainLineDuplicate.CreateDependency(GradingPointDependendyKind.Position);
                    gpdV4.KindPositionGradingPoint = gradingPointRightMainLine.Key;
                    gpdV4.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;

                    gradingPointRightMainLineDuplicate.AddDependency(gpdV4);
                }

                // For unmirrored geometry the two start line points are also tied to each other
                // horizontally.
                if (shapeElementData.GeometryMirrorType == MirrorKind.None && gradingPointLeftMainLineDuplicate != null && gradingPointRightMainLineDuplicate != null) {
                    IGradingPointDependencyRef gpdV5 = gradingPointLeftMainLineDuplicate.CreateDependency(GradingPointDependendyKind.Position);
                    gpdV5.KindPositionGradingPoint = gradingPointRightMainLineDuplicate.Key;
                    gpdV5.Orientation = GradingPointDependencyOrientation.OnHorizontalAxis;

                    gradingPointLeftMainLineDuplicate.AddDependency(gpdV5);

                    IGradingPointDependencyRef gpdV6 = gradingPointRightMainLineDuplicate.CreateDependency(GradingPointDependendyKind.Position);
                    gpdV6.KindPositionGradingPoint = gradingPointLeftMainLineDuplicate.Key;
                    gpdV6.Orientation = GradingPointDependencyOrientation.OnHorizontalAxis;

                    gradingPointRightMainLineDuplicate.AddDependency(gpdV6);
                }

                // Control dimensionings that started or ended at a first main line's grading point
                // are moved to that line's start line point, across the whole table and not only
                // this fabric piece.
                foreach (var item in duplicatedGradingPoints) {
                    foreach (var controlDimension in shapeCollection.Grading.TableControlDimensioning) {
                        if (controlDimension.StartGradingPointKey.Key == item.Key.Key) {
                            controlDimension.StartGradingPointKey = duplicatedGradingPoints[controlDimension.StartGradingPointKey];
                        }

                        if (controlDimension.EndGradingPointKey.Key == item.Key.Key) {
                            controlDimension.EndGradingPointKey = duplicatedGradingPoints[controlDimension.EndGradingPointKey];
                        }
                    }
                }
            }

            // Alle Linien
            foreach (ITableItemRefShapeLine shapeLineRef in sourceSingleShape.TableShapeLine) {
                // Every line of the shape loses its mirror partner key and its completion flag, so
                // former completion lines remain as ordinary lines.
                shapeLineRef.ShapeLineMirroredKey = Key16.Empty;

                if (shapeLineRef.IsCompletionLine) {
                    shapeLineRef.IsCompletionLine = false;
                }

                if (!shapeLineRef.IsSubItem) {
                    // Main lines get an arbitrary height calculation, and their target position is
                    // set on the next line.
                    shapeLineRef.CurveParameterForMainLine.HeightCalculationKind = HeightCalculationKind.Arbitrary;
                    // Start lines and start geometry keep their target at the absolute position.
                    // Every other main line targets its absolute position moved down by the
                    // margin, e.g. absolute (12.0, 20.0) with a 4.85 cm margin targets (12.0,
                    // 24.85).
                    shapeLineRef.TargetPositionInCm = shapeLineRef.IsStartForMainLine || shapeLineRef.IsStartGeometry ? shapeLineRef.AbsolutePositionInCm : new Position<double>(shapeLineRef.AbsolutePositionInCm.X, shapeLineRef.AbsolutePositionInCm.Y + startSelemento_Margin);

                    // For AngularOutsideForm lines, the stepping values are written into the curve
                    // parameters from the stepping preset and the remaining stepping height, and
                    // the curve type then becomes Line.
                    if (shapeLineRef.ShapeCurveTypeForMainLine == ShapeCurveType.AngularOutsideForm) {
                        // Stepping
                        shapeLineRef.CurveParameterForMainLine.MinStepHeightAtEnd = shapeLineRef.LineSteppingRemainingYInStitches;
                        shapeLineRef.CurveParameterForMainLine.SteppingHeightOption = SteppingHeight.Arbitrary;
                        shapeLineRef.CurveParameterForMainLine.StepWidthNarrowing = shapeLineRef.SteppingPreset.StepWidthNarrowing;
                        shapeLineRef.CurveParameterForMainLine.StepWidthWidening = shapeLineRef.SteppingPreset.StepWidthWidening;
                        shapeLineRef.CurveParameterForMainLine.MinStepHeightNarrowing = shapeLineRef.SteppingPreset.StepHeightNarrowing;
                        shapeLineRef.CurveParameterForMainLine.MinStepHeightWidening = shapeLineRef.SteppingPreset.StepHeightWidening;

                        // Angular Outside Form entfernen
                        shapeLineRef.ShapeCurveTypeForMainLine = ShapeCurveType.Line;
                    }

                    // RELATIVE_USER_DEFINED wird von CPSPar100 auf ANGULAR_INSIDE_FORM konvertiert.
                    if (!shapeLineRef.IsSubItem && removeUserDefinedSubLines && shapeLineRef.ShapeCurveTypeForMainLine == ShapeCurveType.UserDefined) {
                        // Happens only while removeUserDefinedSubLines is true, which is the
                        // default.
                        shapeLineRef.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                    }
                }
            }

            // Marken
            foreach (ITableItemRefShapeMark shapeMarkRef in shapeMarkTable.Where(sm => sm.ShapeMarkKind == ShapeMarkKind.Free)) {
                // Each free shape mark gets the same downward shift by the margin as ordinary main
                // lines; marks of other kinds keep their target.
                if (true /* shapeMarkRef.OriginPointAllSizes != OriginKind.Size: other version */) {
                    shapeMarkRef.TargetPositionInCm = new Position<double>(shapeMarkRef.AbsolutePositionInCm.X, shapeMarkRef.AbsolutePositionInCm.Y + startSelemento_Margin);
                }
            }

            // Control Dimensions
            foreach (ITableItemRefControlDimensioning controlDimensioning in shapeCollection.Grading.TableControlDimensioning.ToList()) {
                // The table is walked as a copy because entries are removed. A dimensioning
                // touching any deleted grading point is dropped; otherwise its ends are retargeted
                // through duplicateGradingPoints.
                if (objectToDelete.Contains(controlDimensioning.StartGradingPointKey) || objectToDelete.Contains(controlDimensioning.EndGradingPointKey)) {
                    shapeCollection.Grading.TableControlDimensioning.Remove(controlDimensioning.Key);
                } else {
                    if (duplicateGradingPoints.ContainsKey(controlDimensioning.StartGradingPointKey)) {
                        controlDimensioning.StartGradingPointKey = duplicateGradingPoints[controlDimensioning.StartGradingPointKey];
                    }

                    if (duplicateGradingPoints.ContainsKey(controlDimensioning.EndGradingPointKey)) {
                        controlDimensioning.EndGradingPointKey = duplicateGradingPoints[controlDimensioning.EndGradingPointKey];
                    }

                    // If the start point, possibly retargeted, belongs to this fabric piece, every
                    // size-specific length is reset to 0. The start key must be present in the
                    // grading point table for this indexer.
                    if (shapeCollection.Grading.TableGradingPoint[controlDimensioning.StartGradingPointKey].FabricPieceKey.Key == sourceSingleShape.FabricPieceKey.Key) {
                        foreach (ISizeSpecificControlDimensioningData controlDimensioningData in controlDimensioning.SizeSpecificControlDimensioningDataCollection) {
                            controlDimensioningData.LengthInCm = 0;
                        }
                    }
                }
            }

            // Reaching this line means the whole conversion ran; false comes only from the two
            // checks at the top.
            return true;
        }
    }
}
