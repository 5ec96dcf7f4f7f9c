/*
 * Turns a shape-and-grading collection into a line-shape collection that the caller receives as a
 * separate object. The source is saved to a temporary XML file and loaded back, and all later
 * changes act on that copy. Sizes are walked in sort order: the first keeps its fabric pieces and
 * grading points, while every later size gets cloned pieces and points under new keys. Per
 * element, the code then rewrites line geometry, stepping, mirror pairing and grading-point
 * dependencies and adapts knitting ranges. Afterwards it empties the dimensioning, formula and
 * measurement tables, removes start lines, sets start doubling, and replaces the caller's key list
 * with the keys of the converted pieces.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Start;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Business
{
    internal partial class ConvertGradingToLineShape : IConvertGradingToLineShape
    {
        /// <summary>
        /// only available if shape is selected in shape and grading activity
        /// xml file is saved, new shapecollection object is instantiated, because only the tables concerning the 
        /// grading must be changed. Steppings and formulas are still important for the new lineago.
        /// </summary>
        public IShapeCollection ConvertToLineShape(IShapeCollection sourceShapeData,
                                                    IList<IShapeSizeData> selectedSizes,
                                                    ref List<Key16> createFabricPieceKeyList)
        {
            // Collects knitting-range keys across every AdaptKnittingRanges call of all sizes and
            // shapes, so state gathered for one shape is still visible when later shapes are
            // processed.
            HashSet<ushort> changedKnRng = new HashSet<ushort>();
            // create an independent copy, clone is not useful here because we need the main grading tables
            var storageSchema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
            // The schema is loaded before SaveFile so that the temporary copy is written in the
            // latest storage layout, which LoadFile then reads back.
            storageSchema.LoadLatestSchema();
            // The path is built by plain string concatenation, so the working directory string
            // must already end with a separator. The Guid keeps concurrent conversions from
            // sharing the same file.
            string tempStorageFilePath = sourceShapeData.PatternProject.WorkingDirectory
                + @"TempConvertToLineShape_" + Guid.NewGuid() + ".xml";

            // Saving and reloading yields an object graph that shares no instances with the
            // source, so the edits below leave sourceShapeData unchanged. The comment above gives
            // why a clone is not used.
            sourceShapeData.SaveFile(tempStorageFilePath, storageSchema);

            var shapeData = DependencyInjectionFactory.GetInstance<IShapeCollection>();
            // The file is read straight back into a fresh collection from the dependency
            // container. File.Delete is reached only after a successful load.
            shapeData.LoadFile(tempStorageFilePath);
            File.Delete(tempStorageFilePath); // no longer needed as independent copy is in memory

            // With no sizes there is nothing to convert; null is returned and the caller's
            // createFabricPieceKeyList keeps its incoming content.
            if (shapeData.ShapeSizes.Count == 0) return null;

            // because it is not certain on grading to linelace conversion if the shape has an electronic start
            // must erase basedonothershape pieces origingradingpoint keys and thus positionreference keys for grading to linelace conversion
            foreach (var shapeSize in shapeData.ShapeSizes)
            {               
                // Only additional shape elements are touched, in every size and every single
                // shape, so no size keeps grading-point references on these anchors.
                foreach (var singleShape in shapeSize.SingleShapes)
                {
                    foreach (var shElData in singleShape.AdditionalShapeElements)
                    {
                        // The four horizontal and vertical grading-point keys, for the element and
                        // for its base element, are cleared on the anchor reached through
                        // ElementAnchorRef.
                        var curShapeEl = shElData.ElementAnchorRef;
                        curShapeEl.HorizontalGradingPointKey = Key16.Empty;
                        curShapeEl.HorizontalGradingPointKeyOfBaseElement = Key16.Empty;
                        curShapeEl.VerticalGradingPointKey = Key16.Empty;
                        curShapeEl.VerticalGradingPointKeyOfBaseElement = Key16.Empty;
                    }
                }
            }        

            // fill createFabricPieceKeyList since each new fabricpiece is a new partpiece with tablelineago and tableareaago entries
            List<Key16> fabricPieceKeyListForFirstSize = new List<Key16>();
            // True only while the first size in SortIndex order is processed; it selects between
            // keeping original keys and cloning, and it is reset at the end of each size pass.
            bool isFirstSize = true;

            // Local aliases for the grading tables of the copy; the cloned fabric pieces and
            // grading points for later sizes are added to these same tables.
            var tableFabricPiece = shapeData.Grading.TableFabricPiece;
            var tableGradingPoint = shapeData.Grading.TableGradingPoint;
            var tableKnittingRange = shapeData.Grading.TableKnittingRange;

            // to assign the new fabricpiecekey for the next selected size to the element
            var fabricPieceKeysNewOld = new Dictionary<Key16, Key16>();

            // Shared overlap list handed to every AdaptKnittingRanges call, from shape lines and
            // from free shape marks, across all sizes.
            var overlaps = new List<KnittingRangePlacement>();
     
            // Keys are copied with ToList first because removing entries while enumerating the
            // live key collection would invalidate the enumerator.
            foreach (var gpKeyGrouping in shapeData.Grading.TableGradingPointGrouping.Keys.ToList())
            {
                shapeData.Grading.TableGradingPointGrouping.Remove(gpKeyGrouping);
            }

            // remember the last left end line of each element of a piece to decide on further treatment
            // for example for fabric pieces with uneven numbered width
            // the first right line after the first left line must be extended by one stitch if start for oddiized
            // the last right line after the last left line must be reduced by one stitch if end for oddiized
            // the curve type of both left lines under normal circumstances must be modified    
            var lastLineIsLeftEndLineForFabricPiece = new Dictionary<Key16, Dictionary<Key16, bool>>();
            // The mirror map is built once, from the selected size only, and keyed by original
            // fabric piece key and element key. Every size reads it later, so all sizes must share
            // those fabric piece and element keys. Two single shapes with the same fabric piece
            // key would make Add throw.
            foreach (var singleShape in shapeData.Grading.SelectedShapeSize.SingleShapes)
            {
                var lastShapeLineIsLeftEndLine = new Dictionary<Key16, bool>();
                foreach (var shapeElement in singleShape.AllShapeElements)
                {
                    // Each element's entry is the result of AreAllLinesOfShapeElementMirrored for
                    // its lines; true marks the element as mirrored for the rest of the
                    // conversion.
                    lastShapeLineIsLeftEndLine.Add(shapeElement.Key,
                        AreAllLinesOfShapeElementMirrored(shapeElement, tableGradingPoint));
                }
                // The map is filed under the fabric piece key as it stands before any cloning,
                // which is why lookups later go through fabricPieceKeysNewOld.
                lastLineIsLeftEndLineForFabricPiece.Add(singleShape.FabricPieceKey, lastShapeLineIsLeftEndLine);
            }

            // Sizes run in ascending SortIndex, so the lowest index becomes the reference size
            // that keeps the original keys. gradingpointkeydic below is rebuilt for each size.
            foreach (var shapeSize in shapeData.ShapeSizes.OrderBy(si => si.SortIndex))
            {
                // original gradingpoint keys of this shapesize mapped to their new keys
                var gradingpointkeydic = new Dictionary<Key16, Key16>();

                // Single shapes run in SortIndex order within the size; convertSingleShape is
                // computed from the fabric piece key before it is replaced by a cloned key further
                // down.
                foreach (var singleShape in shapeSize.SingleShapes.OrderBy(itm => itm.SortIndex))
                {
                    // check if this single-shape should be converted to linelace projects 
                    // converted shapes are all shapes, that have not been omitted before.
                    bool convertSingleShape = selectedSizes.Any(sz => sz.Id.Equals(shapeSize.Id))
                                              && createFabricPieceKeyList.Contains(singleShape.FabricPieceKey);

                    // The input type follows the hand-knitting flag of the source grading
                    // properties; otherwise the enum default is used. Later branches test this
                    // value to drop curve types.
                    singleShape.ShapeInputType = sourceShapeData.Grading.GradingProperties.IsHandKnittingMethod
                        ? ShapeInputType.HandKnitting
                        : default(ShapeInputType) /* Free: other version */;

                    var shapeLineTable = singleShape.TableShapeLine;
                    var shapeMarkTable = singleShape.TableShapeMark;

                    // for first shapesize, remmber previous singleshape keys (always reference original grading tablekeys)
                    // for all singleshapes, create new references for missing tables
                    // for all further shapesizes the new keys have to be used
                    if (isFirstSize)
                    {
                        // fabricpiece.verticalrefernecekey to empty
                        tableFabricPiece[singleShape.FabricPieceKey].VerticalReferenceGradingPointKey = Key16.Empty;
                        // For the reference size each fabric piece maps to itself, so the
                        // mirror-map lookup below works with the same code path as for cloned
                        // pieces.
                        fabricPieceKeysNewOld.Add(singleShape.FabricPieceKey, singleShape.FabricPieceKey);
                    }
                    else
                    {
                        // Later sizes get their own copy of the fabric piece. The vertical
                        // reference point is cleared on the copy just as on the reference pieces.
                        var fabricPiece = tableFabricPiece[singleShape.FabricPieceKey];
                        var newfabricPiece = fabricPiece.PhxClone();
                        // The new key is recorded as new to old, so that the mirror map, which
                        // knows only original keys, can be reached from the cloned piece.
                        var newFabricPieceMainKey = shapeData.Grading.TableFabricPiece.GetNextFreeMainKey();
                        fabricPieceKeysNewOld.Add(newFabricPieceMainKey, fabricPiece.Key);
                        newfabricPiece.Key = newFabricPieceMainKey;
                        newfabricPiece.VerticalReferenceGradingPointKey = Key16.Empty;

                        // The clone is added to the table before the single shape is switched to
                        // its key, so the indexer lookups on tableFabricPiece further down find
                        // it.
                        tableFabricPiece.Add(newfabricPiece);
                        singleShape.FabricPieceKey = newFabricPieceMainKey;

                        // prepare lookout table for gradingnames
                        // create new gradingpointkeys
                        // adapt other tables
                        foreach (var originalgp in tableGradingPoint.Where(gp => gp.FabricPieceKey.Key == fabricPiece.Key.Key).ToList())
                        {
                            // Every grading point of the original piece is cloned under a fresh
                            // key and bound to the new piece. The Where result is copied with
                            // ToList because points are added to the same table inside the loop.
                            var newGp = originalgp.PhxClone();
                            newGp.Key = tableGradingPoint.GetNextFreeMainKey();
                            newGp.FabricPieceKey = newFabricPieceMainKey;
                            tableGradingPoint.Add(newGp);
                            // gradingpointkeydic maps original to new keys for this size only. If
                            // one size held two single shapes with the same fabric piece, the
                            // second pass would add existing keys and throw.
                            gradingpointkeydic.Add(originalgp.Key, newGp.Key);
                        }
                        // Main lines switch to the cloned points. Each main line's grading point
                        // must belong to this fabric piece, or the dictionary indexer throws
                        // KeyNotFoundException.
                        foreach (var shLi in shapeLineTable.Where(sl => !sl.IsSubItem))
                        {
                            shLi.GradingPointKey = gradingpointkeydic[shLi.GradingPointKey];
                        }
                        // Only free shape marks are re-pointed; other mark kinds keep their
                        // grading-point keys. The same precondition as for the lines holds for
                        // each free mark's key.
                        foreach (var sm in singleShape.TableShapeMark.Where(sm => sm.ShapeMarkKind == ShapeMarkKind.Free))
                        {
                            sm.GradingPointKey = gradingpointkeydic[sm.GradingPointKey];
                        }
                        // Each element origin is moved to its cloned point, so later dependency
                        // work on OriginGradingPoint acts on the clone of this size.
                        foreach (var shapeEl in singleShape.AllShapeElements)
                        {
                            shapeEl.OriginGradingPointKey = gradingpointkeydic[shapeEl.OriginGradingPointKey];
                        }
                    }

                    if (convertSingleShape)
                    {
                        // The key collected here is the current one, so for later sizes it is the
                        // cloned piece key. This list replaces the caller's list at the end.
                        fabricPieceKeyListForFirstSize.Add(singleShape.FabricPieceKey);
                    }

                    // The start offset shown in the grading view becomes the design height in rows
                    // of this piece's start data, narrowed to ushort.
                    singleShape.TableItemFabricPiece.StartData.DesignHeightInRows =
                                            (ushort)singleShape.Start.OffsetStitchesForStartInGradingView;                    

                    // The current piece key is translated back to the original through
                    // fabricPieceKeysNewOld, then the per-element mirror flags of that original
                    // piece are fetched.
                    var lastLineLIsEndLineForElement = lastLineIsLeftEndLineForFabricPiece[fabricPieceKeysNewOld[singleShape.FabricPieceKey]];
                    // firstMainLineIndex is the highest Y among lines flagged as start of a main
                    // line, or 0 if none. Example: start lines at Y 0 and Y 4 give 4, and shape
                    // marks are later moved down by 4 rows.
                    var firstMainLineIndex = singleShape.TableShapeLine.Any(sl => sl.IsStartForMainLine)
                                                 ? singleShape.TableShapeLine
                                                       .Where(sl => sl.IsStartForMainLine)
                                                       .Select(sl => sl.AbsolutePositionInStitches.Y)
                                                       .Max()
                                                 : 0;

                    // to decide in case of last pieces to be linear on double width how to set curve in case of mirroring or 
                    // in case of odd numbered widths how to change first and last
                    foreach (var shapeElement in singleShape.AllShapeElements)
                    {
                        // The element key must exist in the selected size's map, or the indexer
                        // throws KeyNotFoundException.
                        bool lastLineForShapeElementIsLeftEndLine = lastLineLIsEndLineForElement[shapeElement.Key];

                        // based on behaviour in linelace to linelace copy
                        if (lastLineForShapeElementIsLeftEndLine)
                        {
                            // Elements whose lines are all mirrored get a mirrored geometry type;
                            // others keep their existing value, and this value also seeds
                            // allMainLinesAreMirrored below.
                            shapeElement.GeometryMirrorType = MirrorKind.Mirrored;
                        }

                        // Last main line of the left half, sub lines excluded. If none matches,
                        // LastOrDefault gives the default key, and the guards below compare
                        // against Key16.Empty before indexing.
                        var lastLeftMainLineKey = shapeElement.ShapeLineKeys
                                                    .LastOrDefault(key => shapeLineTable[key].LineLocationForMainLine == LineLocation.LeftHalf
                                                                          && !shapeLineTable[key].IsSubItem);
                        // Same search for the right half. Both keys are used again later to mark
                        // completion lines, not only in the odd-width block.
                        var lastRightMainLineKey = shapeElement.ShapeLineKeys
                                                    .LastOrDefault(key => shapeLineTable[key].LineLocationForMainLine == LineLocation.RightHalf
                                                                          && !shapeLineTable[key].IsSubItem);

                        // very simple solution if fabric piece is linear on double width and electronic mirroring should
                        // occur. Possibilities to change curve are very limited
                        // all other types can be treated uniform (without multiple checks of center element, mirroring...)

                        if (tableFabricPiece[singleShape.FabricPieceKey].IsUnevenNumberedWidth
                            && tableFabricPiece[singleShape.FabricPieceKey].RotationAngle == 0
                            && shapeElement.ElementAnchorRef.PositionElementAbsolutStitches.X == 0)
                        {
                            // This block runs only for an unrotated piece of uneven width whose
                            // element sits at X 0. Unlike the last-line search, these first-line
                            // searches do not exclude sub lines.
                            var firstLeftLineKey = shapeElement.ShapeLineKeys.FirstOrDefault(key => shapeLineTable[key].LineLocationForMainLine == LineLocation.LeftHalf);
                            var firstRightLineKey = shapeElement.ShapeLineKeys.FirstOrDefault(key => shapeLineTable[key].LineLocationForMainLine == LineLocation.RightHalf);
                            // Both a first left and a first right line must exist before the table
                            // is indexed; otherwise the first-line alignment is skipped and the
                            // last-line part still runs.
                            if (firstLeftLineKey.Key != Key16.Empty.Key && firstRightLineKey.Key != Key16.Empty.Key)
                            {
                                var firstLeftLine = shapeLineTable[firstLeftLineKey];
                                var firstRightLine = shapeLineTable[firstRightLineKey];

                                // The alignment applies only when the left line's grading point
                                // carries a mirror dependency whose mirrored partner is the right
                                // line's grading point.
                                if (tableGradingPoint[firstLeftLine.GradingPointKey].Dependencies.Any(dp => dp.Kind == GradingPointDependendyKind.Mirror
                                && dp.KindMirrorGradingPointMirrored.HasValue
                                && dp.KindMirrorGradingPointMirrored.Value.Key == firstRightLine.GradingPointKey.Key))
                                {
                                    // diff stays 0 unless one of the branches below changes
                                    // widths; it is the stitch difference handed on to
                                    // InsertRowForOddNumberedWidth.
                                    int diff = 0;
                                    // This case needs both lines flat (height 0), different
                                    // widths, and a mirrored element. Example: left width 5, right
                                    // width 6 give diff 1, and the right line becomes 5 wide.
                                    if (firstLeftLine.LineSizeYInStitches == 0
                                        && firstRightLine.LineSizeYInStitches == 0
                                        && firstLeftLine.LineSizeXInStitches != firstRightLine.LineSizeXInStitches
                                        && lastLineForShapeElementIsLeftEndLine)
                                    {
                                        // apply this way, because left ends are now the reference for curve shapes
                                        diff = firstRightLine.LineSizeXInStitches - firstLeftLine.LineSizeXInStitches;
                                        // Steppings are copied from left to right because the left
                                        // ends are the reference for the curve, as the comment
                                        // above says.
                                        firstLeftLine.CopySteppingsTo(firstRightLine);
                                        // Unlike the matching last-line branch, the first right
                                        // line also takes the left line's width here.
                                        firstRightLine.LineSizeXInStitches = firstLeftLine.LineSizeXInStitches;
                                    }
                                    else
                                    {
                                        // firstLeftSubLineKey is the first sub line sharing the
                                        // first right line's main number, and firstRightSubLineKey
                                        // the one sharing the first left line's main number.
                                        var firstLeftSubLineKey = shapeElement.ShapeLineKeys.FirstOrDefault(key => shapeLineTable[key].IsSubItem
                                            && ShapeLineTableKeyExtension.GetShapeLineMainNumber(shapeLineTable[key].Key)
                                            == ShapeLineTableKeyExtension.GetShapeLineMainNumber(firstRightLineKey));
                                        var firstRightSubLineKey = shapeElement.ShapeLineKeys.FirstOrDefault(key => shapeLineTable[key].IsSubItem
                                           && ShapeLineTableKeyExtension.GetShapeLineMainNumber(shapeLineTable[key].Key)
                                           == ShapeLineTableKeyExtension.GetShapeLineMainNumber(firstLeftLineKey));

                                        if (firstLeftSubLineKey.Key != Key16.Empty.Key)
                                        {
                                            var firstLeftSubLine = shapeLineTable[firstLeftSubLineKey];
                                            // A flat sub line one stitch wide is folded into the
                                            // right line. Example: sub width 1, right width 6 give
                                            // a right width of 5 and diff 1.
                                            if (Math.Abs(firstLeftSubLine.LineSizeXInStitches) == 1
                                                && firstLeftSubLine.LineSizeYInStitches == 0)
                                            {
                                                // The key is dropped from the element before the row
                                                // leaves the table; the local firstLeftSubLine is
                                                // still read afterwards for its width.
                                                shapeElement.RemoveShapeLineKey(firstLeftSubLineKey);
                                                firstRightLine.LineSizeXInStitches -= firstLeftSubLine.LineSizeXInStitches;
                                                shapeLineTable.Remove(firstLeftSubLine);
                                                // diff keeps the sign of the removed sub line's
                                                // width.
                                                diff = firstLeftSubLine.LineSizeXInStitches;
                                            }
                                            else if (firstRightSubLineKey.Key != Key16.Empty.Key)
                                            {
                                                // Reached only if the first sub line is not a
                                                // one-stitch flat step. Both sub lines must be flat
                                                // and of different widths before anything is copied.
                                                var firstRightSubLine = shapeLineTable[firstRightSubLineKey];
                                                if (firstRightSubLine.LineSizeYInStitches == 0
                                                    && firstLeftSubLine.LineSizeYInStitches == 0
                                                    && firstRightSubLine.LineSizeXInStitches != firstLeftSubLine.LineSizeXInStitches)
                                                {
                                                    // diff is left sub width minus right sub width.
                                                    // Example: 3 and 2 give diff 1.
                                                    diff = firstLeftSubLine.LineSizeXInStitches - firstRightSubLine.LineSizeXInStitches;
                                                    // Steppings flow from right to left for the sub
                                                    // lines and from left to right for the main lines;
                                                    // widths are not changed in this branch.
                                                    firstRightSubLine.CopySteppingsTo(firstLeftSubLine);
                                                    firstLeftLine.CopySteppingsTo(firstRightLine);
                                                }
                                            }
                                        }
                                    }
                                    // No row is inserted for mirrored elements. For the others a
                                    // nonzero diff is passed with the first right line to
                                    // InsertRowForOddNumberedWidth.
                                    if (!lastLineForShapeElementIsLeftEndLine && diff != 0)
                                    {
                                        InsertRowForOddNumberedWidth(shapeElement, firstRightLine, diff);
                                    }
                                }
                            }
                            // Same alignment for the last main lines, using the keys found above,
                            // which exclude sub lines.
                            if (lastLeftMainLineKey.Key != Key16.Empty.Key && lastRightMainLineKey.Key != Key16.Empty.Key)
                            {
                                var lastLeftMainLine = shapeLineTable[lastLeftMainLineKey];
                                var lastRightMainLine = shapeLineTable[lastRightMainLineKey];
                                // As for the first lines, a mirror dependency from the last left
                                // point to the last right point is required.
                                if (tableGradingPoint[lastLeftMainLine.GradingPointKey].Dependencies.Any(dp => dp.Kind == GradingPointDependendyKind.Mirror
                                && dp.KindMirrorGradingPointMirrored.HasValue
                                && dp.KindMirrorGradingPointMirrored.Value.Key == lastRightMainLine.GradingPointKey.Key))
                                {
                                    int diff = 0;
                                    // Flat lines of different widths on a mirrored element: diff
                                    // is right minus left. Example: left 4, right 5 give diff 1.
                                    if (lastLeftMainLine.LineSizeYInStitches == 0
                                        && lastRightMainLine.LineSizeYInStitches == 0
                                        && lastLeftMainLine.LineSizeXInStitches != lastRightMainLine.LineSizeXInStitches
                                        && lastLineForShapeElementIsLeftEndLine)
                                    {
                                        // apply this way, because left ends are now the reference for curve shapes
                                        diff = lastRightMainLine.LineSizeXInStitches - lastLeftMainLine.LineSizeXInStitches;
                                        // Only steppings are copied here; the last right main line
                                        // keeps its own width, unlike the first-line case.
                                        lastLeftMainLine.CopySteppingsTo(lastRightMainLine);
                                    }
                                    else
                                    {
                                        // Here both sub lines are looked up by the main number of
                                        // their own side's last main line, taking the last match.
                                        var lastRightSubLineKey = shapeElement.ShapeLineKeys.LastOrDefault(key => shapeLineTable[key].IsSubItem
                                            && ShapeLineTableKeyExtension.GetShapeLineMainNumber(shapeLineTable[key].Key)
                                            == ShapeLineTableKeyExtension.GetShapeLineMainNumber(lastRightMainLineKey));
                                        var lastLeftSubLineKey = shapeElement.ShapeLineKeys.LastOrDefault(key => shapeLineTable[key].IsSubItem
                                           && ShapeLineTableKeyExtension.GetShapeLineMainNumber(shapeLineTable[key].Key)
                                           == ShapeLineTableKeyExtension.GetShapeLineMainNumber(lastLeftMainLineKey));

                                        // Only a last right sub line triggers either of the two
                                        // adjustments below.
                                        if (lastRightSubLineKey.Key != Key16.Empty.Key)
                                        {
                                            var lastRightSubLine = shapeLineTable[lastRightSubLineKey];
                                            // A flat right sub line one stitch wide is removed
                                            // from both the element and the table.
                                            if (Math.Abs(lastRightSubLine.LineSizeXInStitches) == 1
                                                && lastRightSubLine.LineSizeYInStitches == 0)
                                            {
                                                shapeElement.RemoveShapeLineKey(lastRightSubLineKey);
                                                // The right main line grows by exactly one stitch.
                                                // Example: width 6 becomes 7.
                                                lastRightMainLine.LineSizeXInStitches += 1;
                                                shapeLineTable.Remove(lastRightSubLine);
                                                // diff is the removed sub line's width, read from
                                                // the local after removal.
                                                diff = lastRightSubLine.LineSizeXInStitches;
                                            }
                                            else if (lastLeftSubLineKey.Key != Key16.Empty.Key)
                                            {
                                                var lastLeftSubLine = shapeLineTable[lastLeftSubLineKey];
                                                // Needs a last left sub line too. Both must be flat
                                                // and of different widths; then diff is right minus
                                                // left. Example: 2 and 3 give diff 1.
                                                if (lastLeftSubLine.LineSizeYInStitches == 0
                                                    && lastRightSubLine.LineSizeYInStitches == 0
                                                    && lastLeftSubLine.LineSizeXInStitches != lastRightSubLine.LineSizeXInStitches)
                                                {
                                                    diff = lastRightSubLine.LineSizeXInStitches - lastLeftSubLine.LineSizeXInStitches;
                                                    lastLeftSubLine.CopySteppingsTo(lastRightSubLine);
                                                    lastLeftMainLine.CopySteppingsTo(lastRightMainLine);
                                                }
                                            }
                                        }
                                    }
                                    // As before, only non-mirrored elements with a nonzero diff
                                    // get the extra row, now anchored at the last right main line.
                                    if (!lastLineForShapeElementIsLeftEndLine && diff != 0)
                                    {
                                        InsertRowForOddNumberedWidth(shapeElement, lastRightMainLine, diff);
                                    }
                                }
                            }
                        }

                        // Starts from the geometry mirror type and can only turn false through the
                        // SameAttributesLeftAndRight checks in the line loop below. The final
                        // value sets AttributesMirrorType.
                        bool allMainLinesAreMirrored = shapeElement.GeometryMirrorType == MirrorKind.Mirrored;
                        // only single-splits can have another mirrortype, but
                        // before version 5226 all left lines were changed to none mirrored, even if mirrortype
                        // was horizontal  !!!  single-split forward has mirrortype horizontal, backward none
                        // OriginSizeElementAreaPositionProperty, OriginPointPositionKey, BottomLineKey doesnt need to change
                        // this procedure is done for all parts, however apart from the dresselements electronic
                        // mirroring is only used for pullover, vest and front part of cardigan


                        foreach (var shapeLineKey in shapeElement.ShapeLineKeys.Where(key => !shapeLineTable[key].IsSubItem))
                        {
                            // Every main line of the element is handled; sub lines are reached
                            // from their main line further down.
                            var shapeLine = shapeLineTable[shapeLineKey];
                            var gradingPoint = tableGradingPoint[shapeLine.GradingPointKey];

                            // The stitch density key is cleared on every main line, and later on
                            // every sub line as well.
                            shapeLine.StitchDensityKey = Key16.Empty;

                            // Negative values are not handled correctly by CKDS, so clear,
                            // to avoid IndexOutOfRangeErrorExceptions in CKDS
                            var gradingTableStitchDensityOld = shapeData.Grading.GradingProperties.StitchDensityTo;
                            // Density table and pattern rows come from the piece's stitch density
                            // pattern key, which must exist in the table.
                            var densityTable = shapeData.Grading.TableStitchDensity;
                            var gradingPatternDen = densityTable[shapeElement.SingleShape.TableItemFabricPiece.StitchDensityPatternKey].Rows;

                            foreach (var kri in shapeLine.KnittingRangePlacementCollection)
                            {
                                // Offsets are rescaled from the grading table density to the
                                // pattern density and rounded away from zero. Example: 12 rows,
                                // offset 3.5, density 10 give 4.2, stored as 4; a result of 2.5
                                // would become 3.
                                kri.OffsetStitchesToReferencePoint = (int)Math.Round(gradingPatternDen * kri.OffsetToReferencePoint / gradingTableStitchDensityOld, MidpointRounding.AwayFromZero);
                                // Each placement of the line then goes through AdaptKnittingRanges
                                // with the shared overlap list and changed-range set.
                                AdaptKnittingRanges(tableKnittingRange, overlaps, kri, singleShape, changedKnRng);
                            }

                            // Adapt dependent Grading Points .
                            // The mirror dependencies are not copied. Mirror partners and mirror axes are
                            // defined on linelace files lines, not on gradingpoints. LL has just one menuItem for
                            // both mirrorings. Mirorimage results from manipulated curveType. Instead of y-axis 
                            // now there is an x-axis.

                            // Here positiondependency, measuring base depency...are in doubt. But why should we 
                            // copy these electronic dependencies if there is no electronic on target fabric piece
                            foreach (var numDependency in gradingPoint.Dependencies.ToList())
                            {
                                // mirror dependencies of electronically mirrored shapeelements are kept and adapted:
                                // main lines on x-achsis, other elements on an axis inserted for all sizes
                                bool keepMirroring =
                                    shapeElement.ShapeElementType == ShapeElementType.Base && lastLineForShapeElementIsLeftEndLine
                                        && numDependency.Kind == GradingPointDependendyKind.Mirror
                                        && (!numDependency.KindMirrorGradingPointAxis.HasValue
                                            || numDependency.KindMirrorGradingPointAxis.Value.Key == Key16.Empty.Key)
                                    || shapeElement.ShapeElementType != ShapeElementType.Base && lastLineForShapeElementIsLeftEndLine
                                        && numDependency.Kind == GradingPointDependendyKind.Mirror
                                        && numDependency.KindMirrorGradingPointAxis.HasValue
                                        && false /* tableGradingPoint[(Key16)numDependency.KindMirrorGradingPointAxis].OriginKind == OriginKind.InsertedAntAllSizes: other version */;

                                // A mirror dependency of a base element in a mirrored element with
                                // no axis set is kept and re-pointed. All other dependencies fall
                                // to the else branch and are removed.
                                if (keepMirroring)
                                {
                                    // For later sizes the mirrored partner switches to its cloned
                                    // point. For the first size the dictionary is empty, so the
                                    // original key stays.
                                    if (numDependency.KindMirrorGradingPointMirrored.HasValue)
                                    {
                                        if (gradingpointkeydic.ContainsKey((Key16)numDependency.KindMirrorGradingPointMirrored))
                                        {
                                            numDependency.KindMirrorGradingPointMirrored =
                                                gradingpointkeydic[(Key16)numDependency.KindMirrorGradingPointMirrored];
                                        }
                                        // "Converting of steppings and formulas require the mirrored pairs to
                                        // exist at the very same places in respective collection in tables lineago.
                                        // as graphpointcollection maintains automatically the same sequence as shapelinecollection,
                                        // one should try to use the manipulation of shapelinecollection, if u want that partners
                                        // stay together. Why not making use of this helpful behaviour?
                                        var mirroredLine = shapeLineTable.FirstOrDefault(sl => sl.GradingPointKey.Key == numDependency.KindMirrorGradingPointMirrored?.Key);
                                        // The mirrored line is searched in the whole table of the
                                        // single shape by grading-point key; if none is found, no
                                        // pairing is recorded.
                                        if (mirroredLine != null)
                                        {
                                            // The partner line's key is stored on this line, so
                                            // mirror pairs are defined on lines rather than on
                                            // grading points.
                                            shapeLine.ShapeLineMirroredKey = mirroredLine.Key;
                                            // transfer the partner subshapeline as well, even if sequence differs,
                                            // support of required mirroring is surely better
                                            // exemption steppingheightoption may be inserted form baseelement
                                            if (shapeLine.CurveParameterForMainLine.SteppingHeightOption != SteppingHeight.OnLeftEvenOnRightOddNumberedRows
                                                && shapeLine.CurveParameterForMainLine.SteppingHeightOption != SteppingHeight.OnLeftOddOnRightEvenNumberedRows)
                                            {
                                                // Sub lines are not paired when the main line uses
                                                // an alternating left/right stepping height.
                                                // Otherwise each sub line of this element whose key,
                                                // rebuilt with sub index 0, equals this main line's
                                                // key is taken.
                                                foreach (var subKey in shapeElement.ShapeLineKeys.Where(sl => shapeLineTable[sl].IsSubItem
                                                    && ShapeLineTableKeyExtension.CreateShapeLineKey(sl,ShapeLineTableKeyExtension.GetShapeLineMainNumber(sl),0).Key
                                                    == shapeLine.Key.Key))
                                                {
                                                    var subLine = shapeLineTable[subKey];
                                                    // The partner sub line is the one whose key, rebuilt
                                                    // with sub index 0, equals the mirrored main line's
                                                    // key and whose SubIndex matches. If none exists,
                                                    // the sub line stays unpaired.
                                                    var mirroredSubLine = shapeLineTable.FirstOrDefault(sl => ShapeLineTableKeyExtension
                                                        .CreateShapeLineKey(sl.Key, ShapeLineTableKeyExtension.GetShapeLineMainNumber(sl.Key), 0).Key
                                                        == mirroredLine.Key.Key && sl.SubIndex == subLine.SubIndex);
                                                    if (mirroredSubLine != null)
                                                    {
                                                        subLine.ShapeLineMirroredKey = mirroredSubLine.Key;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    // An axis point is re-pointed only if it was cloned in this
                                    // size; otherwise the original key is kept.
                                    if (numDependency.KindMirrorGradingPointAxis.HasValue)
                                    {
                                        // adapt the mirroring pattern, only used for electronic mirrorings main lines on x-achsis
                                        if (gradingpointkeydic.ContainsKey((Key16)numDependency.KindMirrorGradingPointAxis))
                                        {
                                            numDependency.KindMirrorGradingPointAxis =
                                                gradingpointkeydic[(Key16)numDependency.KindMirrorGradingPointAxis];
                                        }
                                    }
                                }
                                else
                                {
                                    // A dependency with a valid position partner is first removed
                                    // on the partner's side as well, so no reciprocal position
                                    // link is left dangling.
                                    if (numDependency.KindPositionGradingPoint.IsKeyValid())
                                    {
                                        // The cast is safe here because IsKeyValid has been
                                        // checked on the nullable key.
                                        var partnerKey = (Key16)numDependency.KindPositionGradingPoint;
                                        var connectedShapeMark = shapeMarkTable.FirstOrDefault(sm => sm.GradingPointKey.Key == partnerKey.Key);
                                        if (connectedShapeMark != null
                                        && false /* connectedShapeMark.OriginPointAllSizes == OriginKind.LineGraded: other version */)
                                        { continue; }

                                        // Less well detail partner, which owns a dependency from this tablelineago   
                                        var connectedGradingPointA = tableGradingPoint.FirstOrDefault(gp => gp.Key.Key == partnerKey.Key);
                                        // The partner is searched by key with FirstOrDefault, so a
                                        // missing partner just skips the reciprocal removal.
                                        if (connectedGradingPointA != null)
                                        {
                                            // search partners dependecy and remove as well
                                            var connectedDependency =
                                                connectedGradingPointA.Dependencies.FirstOrDefault(dp => dp.Kind == numDependency.Kind
                                                 && dp.KindPositionGradingPoint.HasValue
                                                 && dp.KindPositionGradingPoint.Value.Key == gradingPoint.Key.Key);
                                            // Only the first reciprocal dependency of the same
                                            // kind pointing back to this point is removed.
                                            if (connectedDependency != null)
                                            { connectedGradingPointA.RemoveDependency(connectedDependency); }
                                        }
                                    }
                                    // Remove adapted dependency itself
                                    gradingPoint.RemoveDependency(numDependency);
                                }
                            }

                            // for engineering method HK remove the curve type, fixed curve types such as banrib of HK are lost then but
                            // must be deleted as knittingranges are deleted
                            // for other engineering methods make the fixed values
                            if (shapeLine.ShapeCurveTypeForMainLine == ShapeCurveType.PresetStepping)
                            {
                                // Preset stepping curves are dropped for hand knitting. Other
                                // methods turn them into fixed stepping values below.
                                if (singleShape.ShapeInputType == ShapeInputType.HandKnitting)
                                {
                                    shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.Undefined;
                                }
                                else
                                {                                    
                                    // The sign of the X deviation depends on whether exactly one
                                    // of these holds: the line is on the left half, or the element
                                    // is increasing.
                                    if (shapeLine.LineLocationForMainLine == LineLocation.LeftHalf ^ shapeElement.IsIncreasing)
                                    {                                        
                                        // Example: a left line of a non-increasing element, width
                                        // 8 and X deviation 2, gets an X stepping of 6.
                                        shapeLine.LineSteppingXInStitches = shapeLine.LineSizeXInStitches - shapeLine.DeviationPositionInStitches.X;
                                    }
                                    else
                                    {                                      
                                        shapeLine.LineSteppingXInStitches = shapeLine.LineSizeXInStitches + shapeLine.DeviationPositionInStitches.X;
                                    }
                                    // The Y stepping always subtracts the Y deviation. Example:
                                    // height 10 and deviation 1 give 9.
                                    shapeLine.LineSteppingYInStitches = shapeLine.LineSizeYInStitches - shapeLine.DeviationPositionInStitches.Y;
                                }
                            }

                            // in LL there is no case that mirrored curves have steppingheight OnLeftEvenOnRightOddNumberedRows
                            if (!lastLineForShapeElementIsLeftEndLine)
                            {
                                // Only non-mirrored elements are changed here; mirrored ones keep
                                // their alternating options.
                                if (shapeLine.CurveParameterForMainLine.SteppingHeightOption == SteppingHeight.OnLeftEvenOnRightOddNumberedRows)
                                {
                                    // Left lines take the left part of the option and any other
                                    // line the right part: even on the left, odd elsewhere.
                                    if (shapeLine.LineLocationForMainLine == LineLocation.LeftHalf)
                                    {
                                        shapeLine.CurveParameterForMainLine.SteppingHeightOption = SteppingHeight.OnEvenNumberedRows;
                                    }
                                    else
                                    {
                                        shapeLine.CurveParameterForMainLine.SteppingHeightOption = SteppingHeight.OnOddNumberedRows;
                                    }
                                }
                                // Reverse pair: odd on the left, even on any other line.
                                if (shapeLine.CurveParameterForMainLine.SteppingHeightOption == SteppingHeight.OnLeftOddOnRightEvenNumberedRows)
                                {
                                    if (shapeLine.LineLocationForMainLine == LineLocation.LeftHalf)
                                    {
                                        shapeLine.CurveParameterForMainLine.SteppingHeightOption = SteppingHeight.OnOddNumberedRows;
                                    }
                                    else
                                    {
                                        shapeLine.CurveParameterForMainLine.SteppingHeightOption = SteppingHeight.OnEvenNumberedRows;
                                    }
                                }
                            }

                            // For hand knitting every main line ends with an undefined curve type,
                            // whatever the branches above set.
                            if (singleShape.ShapeInputType == ShapeInputType.HandKnitting)
                            {
                                shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.Undefined;
                            }

                            // move the shapemarks of this line relative to the first main line
                            foreach (var smKey in shapeLine.ShapeMarkKeys)
                            {
                                // Mark keys not present in the table are skipped instead of
                                // throwing.
                                if (shapeMarkTable.ContainsKey(smKey))
                                {
                                    var shapeMark = shapeMarkTable[smKey];
                                    // A new position is built with the same X and Y reduced by
                                    // firstMainLineIndex. Example: Y 10 with an index of 4 becomes
                                    // 6.
                                    shapeMark.AbsolutePositionInStitches = new Position<int>(shapeMark.AbsolutePositionInStitches.X,
                                        shapeMark.AbsolutePositionInStitches.Y - firstMainLineIndex);
                                }
                            }

                            // Reset for each main line, so only this line's own sub lines can set
                            // it.
                            var containsStitchChange = false;   // will be set to true if one of the lines has stitchDensityChange
                            
                            // adapt absoluteposition of sublines if stitchDensityChange exists, neccessary for double sections
                            foreach (var subline in shapeElement.ShapeLinesRef.Where(sl => ShapeLineTableKeyExtension.GetShapeLineMainNumber(sl.Key)
                                == ShapeLineTableKeyExtension.GetShapeLineMainNumber(shapeLineKey) && sl.IsSubItem))
                            {
                                // A density transition sub line loses its flag and its width is
                                // added to the main line. Example: main width 6, sub width 2 give
                                // 8.
                                if (subline.IsStitchDensityTransitionForSubLine)
                                {
                                    containsStitchChange = true;
                                    subline.IsStitchDensityTransitionForSubLine = false;
                                    shapeLine.LineSizeXInStitches += subline.LineSizeXInStitches;
                                }
                                // End-row compensation flags are cleared too and also count as a
                                // stitch change.
                                if (subline.IsEndRowCompensationRow)
                                {
                                    containsStitchChange = true;
                                    subline.IsEndRowCompensationRow = false;
                                }
                                // Every sub line of this main line loses its stitch density key,
                                // whether flagged or not.
                                subline.StitchDensityKey = Key16.Empty;

                                // for backwards compatibility version 1175 and lower
                                if (allMainLinesAreMirrored && subline.LineLocationForMainLine == LineLocation.LeftHalf
                                    && subline.ShapeLineMirroredKey.Key != Key16.Empty.Key)
                                {
                                    // While still true, each paired left sub line is compared with
                                    // its partner; one mismatch turns the flag false for the rest
                                    // of the element.
                                    allMainLinesAreMirrored = SameAttributesLeftAndRight(subline, shapeLineTable[subline.ShapeLineMirroredKey]);
                                }
                            }

                            // Lines that had a density change become straight lines, or undefined
                            // curves for hand knitting.
                            if (containsStitchChange)
                            {
                                shapeLine.ShapeCurveTypeForMainLine = singleShape.ShapeInputType == ShapeInputType.HandKnitting
                                    ? ShapeCurveType.Undefined : ShapeCurveType.Line;
                            }

                            // Only the last left and last right main lines qualify, and only when
                            // they are flat (height 0).
                            if (shapeLine.LineLocationForMainLine == LineLocation.LeftHalf && shapeLine.Key.Key == lastLeftMainLineKey.Key
                                || shapeLine.LineLocationForMainLine == LineLocation.RightHalf && shapeLine.Key.Key == lastRightMainLineKey.Key)
                            {
                                if (shapeLine.LineSizeYInStitches == 0)
                                {
                                    shapeLine.IsCompletionLine = true;
                                }
                            }
                            // for backwards compatibility version 1175 and lower
                            if (allMainLinesAreMirrored && shapeLine.LineLocationForMainLine == LineLocation.LeftHalf
                                && shapeLine.ShapeLineMirroredKey.Key != Key16.Empty.Key)
                            {
                                // Same left-to-partner comparison for the main line itself, which
                                // must have a partner key present in the table.
                                allMainLinesAreMirrored = SameAttributesLeftAndRight(shapeLine, shapeLineTable[shapeLine.ShapeLineMirroredKey]);
                            }

                        }
                        // version 5302       
                        shapeElement.AttributesMirrorType = allMainLinesAreMirrored ? 
                                    MirrorKind.Mirrored : MirrorKind.None;
                        // shape elements with odd numbered widths set in scope of version 4915, but no meaning anymore for LineLace
                        if (singleShape.TableItemFabricPiece.IsUnevenNumberedWidth)
                        {
                            // In uneven-width pieces the first left main line of the element is
                            // looked up.
                            var shapelineKey = shapeElement.ShapeLineKeys.FirstOrDefault(
                                sl => !shapeLineTable[sl].IsSubItem && shapeLineTable[sl].LineLocationForMainLine == LineLocation.LeftHalf);
                            // If there is no such line, or it has no mirror partner, the rest of
                            // this element's handling is skipped.
                            if (shapelineKey.Key == Key16.Empty.Key || shapeLineTable[shapelineKey].ShapeLineMirroredKey.Key == Key16.Empty.Key)
                            {
                                // This continue skips the axis and position dependency handling
                                // below for this element only.
                                continue;
                            }
                        }

                        // adapt the axis dependencies of the parts or cutouts, no mirrorings relating to cutout or additional are known
                        if (lastLineForShapeElementIsLeftEndLine && shapeElement.ShapeElementType != ShapeElementType.Base)
                        {
                            // The dependency list is copied with ToList before iterating.
                            foreach (var dep in shapeElement.OriginGradingPoint.Dependencies.ToList())
                            {
                                // Only axis dependencies are changed; other kinds on the origin
                                // point are left alone here.
                                if (dep.Kind == GradingPointDependendyKind.Axis)
                                {
                                    // Each axis point is re-pointed to its clone when it was
                                    // cloned in this size; for the first size both keep their
                                    // original keys.
                                    if (dep.KindAxisGradingPoint1.HasValue)
                                    {
                                        if (gradingpointkeydic.ContainsKey((Key16)dep.KindAxisGradingPoint1))
                                        {
                                            dep.KindAxisGradingPoint1 =
                                                gradingpointkeydic[(Key16)dep.KindAxisGradingPoint1];
                                        }
                                    }
                                    if (dep.KindAxisGradingPoint2.HasValue)
                                    {
                                        if (gradingpointkeydic.ContainsKey((Key16)dep.KindAxisGradingPoint2))
                                        {
                                            dep.KindAxisGradingPoint2 =
                                                gradingpointkeydic[(Key16)dep.KindAxisGradingPoint2];
                                        }
                                    }
                                }
                            }
                        }

                        // remove the position dependencies of the element's origin and of its partners
                        if (shapeElement.ShapeElementType != ShapeElementType.Base)
                        {
                            // Position dependencies of the origin point of each non-base element
                            // are collected into a list first, since they are removed inside the
                            // loop.
                            var positionDependencies = shapeElement.OriginGradingPoint.Dependencies
                                .Where(dp => dp.Kind == GradingPointDependendyKind.Position).ToList();
                            foreach (var positionDependency in positionDependencies)
                            {
                                // Only dependencies with a valid partner key are removed; the
                                // others stay on the origin point.
                                if (positionDependency.KindPositionGradingPoint.IsKeyValid())
                                {
                                    var basePartnerKey = (Key16)positionDependency.KindPositionGradingPoint;

                                    var connectedGradingPointC = tableGradingPoint.FirstOrDefault(gp => gp.Key.Key == basePartnerKey.Key);
                                    if (false /* connectedGradingPointC != null && connectedGradingPointC.OriginKind == OriginKind.InsertedOne: other version */)
                                    {
                                        var connectedDependency =
                                            connectedGradingPointC.Dependencies.FirstOrDefault(dp =>
                                                 dp.Kind == positionDependency.Kind
                                                 && dp.KindPositionGradingPoint.HasValue
                                                 && dp.KindPositionGradingPoint.Value.Key == shapeElement.OriginGradingPointKey.Key);

                                        if (connectedDependency != null)
                                        {
                                            connectedGradingPointC.RemoveDependency(connectedDependency);
                                        }
                                    }
                                    // The origin point's own position dependency is removed,
                                    // whatever was done on the partner's side.
                                    shapeElement.OriginGradingPoint.RemoveDependency(positionDependency);
                                }
                            }
                        }
                    }

                    // adapt knittingranges and dependent gradingpoints connected to free shapemarks
                    foreach (var markData in shapeMarkTable.Where(sm => sm.ShapeMarkKind == ShapeMarkKind.Free))
                    {
                        // Knitting-range placements on free shape marks go through the same
                        // adaptation, sharing the overlap list and changed-range set with the line
                        // placements.
                        foreach (var knRngPoint in markData.KnittingRangePlacementCollection)
                        {
                            AdaptKnittingRanges(tableKnittingRange, overlaps, knRngPoint, singleShape, changedKnRng);
                        }

                        if (markData.GradingPointKey.Key != Key16.Empty.Key)
                        {
                            var gradingPoint = tableGradingPoint[markData.GradingPointKey];

                            if (false /* gradingPoint.OriginKind == OriginKind.LineGraded: other version */)
                            {
                                foreach (var numDependency in gradingPoint.Dependencies.ToList())
                                {
                                    if (numDependency.Kind == GradingPointDependendyKind.Mirror
                                        && numDependency.KindMirrorGradingPointAxis.HasValue
                                        && numDependency.KindMirrorGradingPointAxis.Value.Key == Key16.Empty.Key)
                                    {
                                        // adapt the mirroring pattern, only used for free shapemarks on main parts
                                        if (!numDependency.KindMirrorGradingPointMirrored.HasValue) continue;
                                        if (!gradingpointkeydic.ContainsKey
                                            ((Key16)numDependency.KindMirrorGradingPointMirrored)) continue;
                                        numDependency.KindMirrorGradingPointMirrored
                                            = gradingpointkeydic[(Key16)numDependency.KindMirrorGradingPointMirrored];
                                        continue;
                                    }
                                    if (numDependency.Kind == GradingPointDependendyKind.Position)
                                    {
                                        // adapt the positionreference pattern, positionelt gp may not contain a mirrordependency
                                        if (numDependency.KindPositionGradingPoint.HasValue)
                                        {
                                            if (gradingpointkeydic.ContainsKey((Key16)numDependency.KindPositionGradingPoint))
                                            {
                                                numDependency.KindPositionGradingPoint =
                                                    gradingpointkeydic[(Key16)numDependency.KindPositionGradingPoint];
                                            }
                                        }
                                    }
                                    else
                                    {
                                        gradingPoint.RemoveDependency(numDependency);
                                    }                                    
                                }
                            }                            
                        }
                    }

                } // shapesize is finished

             
                // Control dimensionings are cloned only for sizes that got cloned grading points;
                // the reference size keeps its originals.
                if (!isFirstSize)
                {
                    // Copied with ToList because clones are added to the same table inside the
                    // loop.
                    foreach (var controlDimenisonigData in shapeData.Grading.TableControlDimensioning.ToList())
                    {
                        // Only entries whose start point was cloned in this size are copied.
                        if (gradingpointkeydic.ContainsKey(controlDimenisonigData.StartGradingPointKey))
                        {
                            var newControlDimenisonigData = controlDimenisonigData.PhxClone();
                            newControlDimenisonigData.Key = shapeData.Grading.TableControlDimensioning.GetNextFreeMainKey();
                            // The start point always maps to its clone. The end point maps only if
                            // it was cloned too, else it keeps the original key.
                            newControlDimenisonigData.StartGradingPointKey =
                                gradingpointkeydic[newControlDimenisonigData.StartGradingPointKey];
                            if (gradingpointkeydic.ContainsKey(newControlDimenisonigData.EndGradingPointKey))
                            {
                                newControlDimenisonigData.EndGradingPointKey =
                                    gradingpointkeydic[newControlDimenisonigData.EndGradingPointKey];
                            }                        
                            // The clone enters the table under the key obtained just before, so no
                            // earlier entry is overwritten.
                            shapeData.Grading.TableControlDimensioning.Add(newControlDimenisonigData);
                        }
                    }
                }
                // From here on every size clones its pieces.
                isFirstSize = false; // only for first shapesize are the original pieces remembered to be of convert

            } // last shapesize

            // Every fabric piece, clones included, loses its shape type control id.
            foreach (var fabricPieceData in tableFabricPiece)
            {
                fabricPieceData.ShapeTypeControlId = Guid.Empty;
            }

            // Remove all dimensioning and formula data to clear contradictions with knitting Ranges that were eliminated

            foreach (var dimensionKey in shapeData.Grading.TableDimensioning.Keys.ToList())
            {
                // Keys are copied first for each table so that entries can be removed while
                // looping.
                shapeData.Grading.TableDimensioning.Remove(dimensionKey);
            }
            foreach (var formulaKey in shapeData.Grading.TableFormula.Keys.ToList())
            {
                shapeData.Grading.TableFormula.Remove(formulaKey);
            }
            foreach (var measureKey in shapeData.Grading.TableMeasurement.Keys.ToList())
            {
                shapeData.Grading.TableMeasurement.Remove(measureKey);
            }

            // now remove all remaining starting lines in main line and on left and right side of main lines          
            foreach (var singleShape in shapeData.GetSingleShapesOfAllGroups())
            {
                // Start expansion counters are reset for each single shape and filled by
                // RemoveStartLines through ref.
                int startExpInLeft = 0, startExpInRight = 0;
                var shapeLineTable = singleShape.TableShapeLine;
                // Start lines are removed from the base element only. The returned offset list
                // then drives the control dimensioning substitution.
                var removedOffsetList = RemoveStartLines(singleShape.BaseShapeElement, shapeLineTable, tableGradingPoint,
                    ref startExpInLeft, ref startExpInRight);

                // Runs per single shape, right after that shape's start lines were removed.
                SubstituteGradingPointKeysForControlDimensioning(shapeData, removedOffsetList);

                IStartData start = singleShape.TableItemFabricPiece.StartData;
                // The two conditions are mutually exclusive and cover every sum, so exactly one
                // doubling mode is switched on. A sum of 0 selects plain doubling with whatever
                // widths the counters hold.
                if (startExpInLeft + startExpInRight <= 0)
                {
                    // Widths are stored as absolute values. Example: left -2, right -3 sum to -5
                    // and give doubling widths 2 and 3.
                    start.DoublingWidthLeft = (ushort)Math.Abs(startExpInLeft);
                    start.DoublingWidthRight = (ushort)Math.Abs(startExpInRight);
                    start.UseDoubling = true;
                    start.UseInverseDoubling = false;
                }
                if (startExpInLeft + startExpInRight > 0)
                {
                    // Example: left 2, right 1 sum to 3 and give inverse doubling widths 2 and 1,
                    // with plain doubling turned off.
                    start.InverseDoublingWidthLeft = (ushort)Math.Abs(startExpInLeft);
                    start.InverseDoublingWidthRight = (ushort)Math.Abs(startExpInRight);
                    start.UseInverseDoubling = true;
                    start.UseDoubling = false;
                }
                
            }

            // The caller's list is replaced by the keys collected in the size loop, including
            // cloned keys for later sizes.
            createFabricPieceKeyList = fabricPieceKeyListForFirstSize;
            // The returned collection is the reloaded copy, separate from sourceShapeData.
            return shapeData;
        }
    }
}
