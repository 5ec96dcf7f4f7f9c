/*
 * Folds a group of shape lines into one target main line, and into that line's mirrored
 * counterpart when there is one. The lines being folded in are passed as linesToRemove.
 * HandleCombinedAttributes copies per-section default settings from a source line onto the target.
 * HandleKnittingRanges and HandleShapeMarks re-base knitting range placements and shape marks onto
 * the target. They measure offsets from the last entry of linesToRemove, so that list must not be
 * empty, or Last() throws InvalidOperationException. Start-position marks are placed using
 * positions recorded per line key in the startPositions dictionary supplied by the caller.
 */
using Phx.Components.Business.Base;
using Phx.Components.Business.LineShape;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
// using FileFormat = Phx.Components.Data.Phasing.FileFormat; (other version: no such type here; nothing in this file uses the alias)
namespace Phx.Components.Business.SingleShapeBusiness
{
    internal partial class SingleShapeBusinessForLineShape : SingleShapeBusinessBase, ISingleShapeBusinessForLineShape
    {
        
        
        /// <summary>
        /// Handles the combined attributes transfer from source to target line.
        /// </summary>
        private static void HandleCombinedAttributes(ITableItemShapeLineViewModel sourceLine, ITableItemShapeLineViewModel targetLine)
        {
            // Each check compares the source's default with the target's default, and only a
            // difference overwrites the target. The target's current value is then replaced with
            // the source's default. Where both defaults are equal, the target keeps whatever
            // current value it already has, even if that value differs from its default.
            if (sourceLine.NarrowingViewModel.DefaultWidth != targetLine.NarrowingViewModel.DefaultWidth)
                targetLine.NarrowingViewModel.Width = sourceLine.NarrowingViewModel.DefaultWidth;
            if (sourceLine.NarrowingViewModel.DefaultShapeNarrowingLook != targetLine.NarrowingViewModel.DefaultShapeNarrowingLook)
                targetLine.NarrowingViewModel.ShapeNarrowingLook = sourceLine.NarrowingViewModel.DefaultShapeNarrowingLook;
            // Filling checks compare the default knitting action view models with !=, but the
            // value written is the source's default union key or id.
            if (sourceLine.NarrowingViewModel.DefaultFillingKnittingActionViewModel != targetLine.NarrowingViewModel.DefaultFillingKnittingActionViewModel)
                targetLine.NarrowingViewModel.FillingUnionKeyOrId = sourceLine.NarrowingViewModel.DefaultFillingUnionKeyOrId;
            if (sourceLine.WideningViewModel.DefaultWidth != targetLine.WideningViewModel.DefaultWidth)
                targetLine.WideningViewModel.Width = sourceLine.WideningViewModel.DefaultWidth;
            if (sourceLine.WideningViewModel.DefaultFillingKnittingActionViewModel != targetLine.WideningViewModel.DefaultFillingKnittingActionViewModel)
                targetLine.WideningViewModel.FillingUnionKeyOrId = sourceLine.WideningViewModel.DefaultFillingUnionKeyOrId;
            if (sourceLine.BindOffViewModel.DefaultFillingKnittingActionViewModel != targetLine.BindOffViewModel.DefaultFillingKnittingActionViewModel)
                targetLine.BindOffViewModel.FillingUnionKeyOrId = sourceLine.BindOffViewModel.DefaultFillingUnionKeyOrId;
            if (sourceLine.MultiStepNarrowingViewModel.DefaultShapeNarrowingLook != targetLine.MultiStepNarrowingViewModel.DefaultShapeNarrowingLook)
                targetLine.MultiStepNarrowingViewModel.ShapeNarrowingLook = sourceLine.MultiStepNarrowingViewModel.DefaultShapeNarrowingLook;
            if (sourceLine.MultiStepNarrowingViewModel.DefaultShapeOverlapWidthNarrowing != targetLine.MultiStepNarrowingViewModel.DefaultShapeOverlapWidthNarrowing)
                targetLine.MultiStepNarrowingViewModel.ShapeOverlapWidthNarrowing = sourceLine.MultiStepNarrowingViewModel.DefaultShapeOverlapWidthNarrowing;
            // For multi-step narrowing, the filling test compares default union keys. The value
            // written is the source's current FillingUnionKeyOrId, not its default.
            if (sourceLine.MultiStepNarrowingViewModel.DefaultFillingUnionKeyOrId != targetLine.MultiStepNarrowingViewModel.DefaultFillingUnionKeyOrId)
                targetLine.MultiStepNarrowingViewModel.FillingUnionKeyOrId = sourceLine.MultiStepNarrowingViewModel.FillingUnionKeyOrId;
            if (sourceLine.MultiStepWideningViewModel.DefaultFillingUnionKeyOrId != targetLine.MultiStepWideningViewModel.DefaultFillingUnionKeyOrId)
                targetLine.MultiStepWideningViewModel.FillingUnionKeyOrId = sourceLine.MultiStepWideningViewModel.DefaultFillingUnionKeyOrId;
            if (sourceLine.FadeOutViewModel.DefaultWidth != targetLine.FadeOutViewModel.DefaultWidth)
                targetLine.FadeOutViewModel.Width = sourceLine.FadeOutViewModel.DefaultWidth;
            // For fade-out filling, the source default action's kind picks which key is written. A
            // repository knitting element writes the union key or id. Any other kind writes the
            // source's current pattern element key or id.
            if (sourceLine.FadeOutViewModel.DefaultFillingKnittingActionViewModel != targetLine.FadeOutViewModel.DefaultFillingKnittingActionViewModel)
            {
                if (false /* sourceLine.FadeOutViewModel.DefaultFillingKnittingActionViewModel.KnittingActionKind == KnittingActionKind.NotDefined (other version) */ || sourceLine.FadeOutViewModel.DefaultFillingKnittingActionViewModel.KnittingActionKind == KnittingActionKind.RepositoryKnittingElement)
                    targetLine.FadeOutViewModel.FillingUnionKeyOrId = sourceLine.FadeOutViewModel.DefaultFillingUnionKeyOrId;
                else
                    targetLine.FadeOutViewModel.FillingPatternElementKeyOrId = sourceLine.FadeOutViewModel.FillingPatternElementKeyOrId;
            }
            // The fade-out jacquard width and jacquard filling are compared and copied separately
            // from the plain fade-out width and filling above.
            if (sourceLine.FadeOutViewModel.DefaultJacquardWidth != targetLine.FadeOutViewModel.DefaultJacquardWidth)
                targetLine.FadeOutViewModel.JacquardWidth = sourceLine.FadeOutViewModel.DefaultJacquardWidth;
            if (sourceLine.FadeOutViewModel.DefaultJacquardFillingKnittingActionViewModel != targetLine.FadeOutViewModel.DefaultJacquardFillingKnittingActionViewModel)
                targetLine.FadeOutViewModel.JacquardFillingUnionKeyOrId = sourceLine.FadeOutViewModel.DefaultJacquardFillingUnionKeyOrId;
        }

        /// <summary>
        /// Handles the knitting ranges offsetting and transfer from temporary lines to target line.
        /// </summary>
        private static void HandleKnittingRanges(ITableItemShapeLineViewModel targetMainLine, List<ITableItemShapeLineViewModel> linesToRemove, ITableItemShapeLineViewModel targetMainLineMirrored)
        {
            // Offset in Y between the target and the last removed line. For example, a target at Y
            // 40 and a last removed line at Y 25 give 15, so an existing placement offset of 3
            // becomes 18.
            var mainLineOffset = targetMainLine.AbsolutePositionYInStitches - linesToRemove.Last().AbsolutePositionYInStitches;
            
            // The target's own placements are shifted in place rather than replaced.
            foreach (var knittingRangePlacementData in targetMainLine.KnittingRangePlacementCollection)
                knittingRangePlacementData.OffsetStitchesToReferencePoint += mainLineOffset;

            // The mirrored target is optional, and its placements take the same shift, which is
            // computed from the unmirrored lines' Y positions.
            if (targetMainLineMirrored != null)
            {
                foreach (var knittingRangePlacementData in targetMainLineMirrored.KnittingRangePlacementCollection)
                    knittingRangePlacementData.OffsetStitchesToReferencePoint += mainLineOffset;
            }

            foreach (var line in linesToRemove)
            {
                // Each removed line is measured against the last removed line, so the last one
                // gets 0. A line at Y 10 with the last at Y 25 gives -15, turning a placement
                // offset of 4 into -11.
                var lineOffset = line.AbsolutePositionYInStitches - linesToRemove.Last().AbsolutePositionYInStitches;
                
                foreach (var knittingRangePlacementData in line.KnittingRangePlacementCollection)
                {
                    // The offset is adjusted on the PhxClone result, not on the removed line's
                    // placement, and only the clone is added to the target.
                    var newData = knittingRangePlacementData.KnittingRangePlacementData.PhxClone();
                    newData.OffsetStitchesToReferencePoint += lineOffset;
                    targetMainLine.AddKnittingRangePlacementData(newData);
                }

                // Mirror placements move only when both the removed line and the target have a
                // mirror, otherwise they are not carried over. They use the same lineOffset taken
                // from the unmirrored lines.
                var mirrorLine = line.ShapeLineMirroredViewModel;
                if (mirrorLine != null && targetMainLineMirrored != null)
                {
                    foreach (var knittingRangePlacementData in mirrorLine.KnittingRangePlacementCollection)
                    {
                        var newData = knittingRangePlacementData.KnittingRangePlacementData.PhxClone();
                        newData.OffsetStitchesToReferencePoint += lineOffset;
                        targetMainLineMirrored.AddKnittingRangePlacementData(newData);
                    }
                }
            }
        }

        /// <summary>
        /// Handles the shape marks at line position transfer from temporary lines to target line.
        /// </summary>
        private static void HandleShapeMarks(ITableItemShapeLineViewModel targetMainLine, List<ITableItemShapeLineViewModel> linesToRemove, ITableItemShapeLineViewModel targetMainLineMirrored, Dictionary<ushort, Position<int>> startPositions)
        {
            // Reference point for start-position marks. Both the normal and the mirrored reference
            // start from the target's shape element anchor.
            var absolutePositonInStitches = targetMainLine.ShapeElementDataViewModel.ShapeElementAnchorViewModel.PositionElementAbsoluteStitches;
            var posAbsoluteInStitchesMirrored = targetMainLine.ShapeElementDataViewModel.ShapeElementAnchorViewModel.PositionElementAbsoluteStitches;
            // Finds the main line just before the target: the one with the highest SortIndex below
            // the target's that shares its LineLocationForMainLine. If such a line exists, its
            // absolute position replaces the anchor as the reference.
            var previousTableItemShapeLine = targetMainLine.ShapeElementDataViewModel.TableItemShapeLineCollection.OrderByDescending(sl => sl.SortIndex).FirstOrDefault(sl => sl.IsMainLine && sl.SortIndex < targetMainLine.SortIndex && sl.LineLocationForMainLine == targetMainLine.LineLocationForMainLine);
            if (previousTableItemShapeLine != null)
                absolutePositonInStitches = previousTableItemShapeLine.AbsolutePositionInStitches;

            if (targetMainLineMirrored != null)
            {
                // The same search is run over the mirrored target's collection. If nothing is
                // found, the mirrored reference stays at the target's anchor.
                var previousTableItemShapeLineMirrored = targetMainLineMirrored.ShapeElementDataViewModel.TableItemShapeLineCollection.OrderByDescending(sl => sl.SortIndex).FirstOrDefault(sl => sl.IsMainLine && sl.SortIndex < targetMainLineMirrored.SortIndex && sl.LineLocationForMainLine == targetMainLineMirrored.LineLocationForMainLine);
                if (previousTableItemShapeLineMirrored != null)
                    posAbsoluteInStitchesMirrored = previousTableItemShapeLineMirrored.AbsolutePositionInStitches;
            }

            // End-position marks already on the target are shifted by the X and Y difference
            // between the target and the last removed line. Start-position marks on the target are
            // left as they are.
            foreach (var tableItemShapeMark in targetMainLine.TableItemShapeMarkCollection.Where(sm => sm.PositionAtShapeLine == ShapeMarkLinePos.AtEndPosition))
            {
                var offsetX = targetMainLine.AbsolutePositionXInStitches - linesToRemove.Last().AbsolutePositionXInStitches;
                var offsetY = targetMainLine.AbsolutePositionYInStitches - linesToRemove.Last().AbsolutePositionYInStitches;
                tableItemShapeMark.OffsetInStitchesAtShapeLine = new Point(tableItemShapeMark.OffsetXInStitchesAtShapeLine + offsetX, tableItemShapeMark.OffsetYInStitchesAtShapeLine + offsetY);
            }

            if (targetMainLineMirrored != null)
            {
                foreach (var tableItemShapeMark in targetMainLineMirrored.TableItemShapeMarkCollection.Where(sm => sm.PositionAtShapeLine == ShapeMarkLinePos.AtEndPosition))
                {
                    // Mirrored target end marks are shifted only when the last removed line has a
                    // mirror. X comes from the mirror lines and Y from the unmirrored lines.
                    var mirrorLastLine = linesToRemove.Last().ShapeLineMirroredViewModel;
                    if (mirrorLastLine != null)
                    {
                        var offsetX = targetMainLineMirrored.AbsolutePositionXInStitches - mirrorLastLine.AbsolutePositionXInStitches;
                        var offsetY = targetMainLine.AbsolutePositionYInStitches - linesToRemove.Last().AbsolutePositionYInStitches;
                        tableItemShapeMark.OffsetInStitchesAtShapeLine = new Point(tableItemShapeMark.OffsetXInStitchesAtShapeLine + offsetX, tableItemShapeMark.OffsetYInStitchesAtShapeLine + offsetY);
                    }
                }
            }

            // Marks from each removed line are recreated on the target: each new item is made by
            // the target, attributes are copied in, then position and offset are set. Setting them
            // after CopyAttributesTo means they take precedence over the copied values.
            foreach (var line in linesToRemove)
            {
                foreach (var tableItemShapeMark in line.TableItemShapeMarkCollection.Where(sm => sm.PositionAtShapeLine == ShapeMarkLinePos.AtEndPosition))
                {
                    // End marks are re-based on the last removed line. A line at X 8 with the last
                    // at X 20 gives -12, so a mark X offset of 2 becomes -10.
                    var offsetX = line.AbsolutePositionXInStitches - linesToRemove.Last().AbsolutePositionXInStitches;
                    var offsetY = line.AbsolutePositionYInStitches - linesToRemove.Last().AbsolutePositionYInStitches;

                    var newItem = targetMainLine.CreateTableItemShapeMark();
                    tableItemShapeMark.DataItem.CopyAttributesTo(newItem);
                    newItem.PositionAtShapeLine = ShapeMarkLinePos.AtEndPosition;
                    newItem.OffsetInStitchesAtShapeLine = new Position<int>(tableItemShapeMark.OffsetXInStitchesAtShapeLine + offsetX, tableItemShapeMark.OffsetYInStitchesAtShapeLine + offsetY);
                    targetMainLine.AddLineDependentTableItemShapeMark(newItem);
                }

                foreach (var tableItemShapeMark in line.TableItemShapeMarkCollection.Where(sm => sm.PositionAtShapeLine == ShapeMarkLinePos.AtStartPosition))
                {
                    // Start marks are carried over only if startPositions has an entry for this
                    // line's key, otherwise they are dropped. For example, a recorded start (12,
                    // 30) against a reference of (10, 20) gives (2, 10), so a mark offset of (1,
                    // 1) becomes (3, 11).
                    if (startPositions.ContainsKey(line.Key.Key))
                    {
                        var offsetX = startPositions[line.Key.Key].X - absolutePositonInStitches.X;
                        var offsetY = startPositions[line.Key.Key].Y - absolutePositonInStitches.Y;

                        var newItem = targetMainLine.CreateTableItemShapeMark();
                        tableItemShapeMark.DataItem.CopyAttributesTo(newItem);
                        newItem.PositionAtShapeLine = ShapeMarkLinePos.AtStartPosition;
                        newItem.OffsetInStitchesAtShapeLine = new Position<int>(tableItemShapeMark.OffsetXInStitchesAtShapeLine + offsetX, tableItemShapeMark.OffsetYInStitchesAtShapeLine + offsetY);
                        targetMainLine.AddLineDependentTableItemShapeMark(newItem);
                    }
                }

                // Mirrored marks are transferred only when this line, the target and the last
                // removed line all have mirrors.
                var lineMirrored = line.ShapeLineMirroredViewModel;
                var lineMirroredLast = linesToRemove.Last().ShapeLineMirroredViewModel;
                if (lineMirrored != null && targetMainLineMirrored != null && lineMirroredLast != null)
                {
                    foreach (var tableItemShapeMark in lineMirrored.TableItemShapeMarkCollection.Where(sm => sm.PositionAtShapeLine == ShapeMarkLinePos.AtEndPosition))
                    {
                        // Unlike the shift of the mirrored target's own end marks, both X and Y
                        // here are taken from the mirror lines.
                        var offsetX = lineMirrored.AbsolutePositionXInStitches - lineMirroredLast.AbsolutePositionXInStitches;
                        var offsetY = lineMirrored.AbsolutePositionYInStitches - lineMirroredLast.AbsolutePositionYInStitches;

                        var newItem = targetMainLineMirrored.CreateTableItemShapeMark();
                        tableItemShapeMark.DataItem.CopyAttributesTo(newItem);
                        newItem.PositionAtShapeLine = ShapeMarkLinePos.AtEndPosition;
                        newItem.OffsetInStitchesAtShapeLine = new Position<int>(tableItemShapeMark.OffsetXInStitchesAtShapeLine + offsetX, tableItemShapeMark.OffsetYInStitchesAtShapeLine + offsetY);
                        targetMainLineMirrored.AddLineDependentTableItemShapeMark(newItem);
                    }

                    foreach (var tableItemShapeMark in lineMirrored.TableItemShapeMarkCollection.Where(sm => sm.PositionAtShapeLine == ShapeMarkLinePos.AtStartPosition))
                    {
                        // Mirrored start marks are looked up by the mirror line's own key. They
                        // are measured against the mirrored reference found earlier.
                        if (startPositions.ContainsKey(lineMirrored.Key.Key))
                        {
                            var offsetX = startPositions[lineMirrored.Key.Key].X - posAbsoluteInStitchesMirrored.X;
                            var offsetY = startPositions[lineMirrored.Key.Key].Y - posAbsoluteInStitchesMirrored.Y;

                            var newItem = targetMainLineMirrored.CreateTableItemShapeMark();
                            tableItemShapeMark.DataItem.CopyAttributesTo(newItem);
                            newItem.PositionAtShapeLine = ShapeMarkLinePos.AtStartPosition;
                            newItem.OffsetInStitchesAtShapeLine = new Position<int>(tableItemShapeMark.OffsetXInStitchesAtShapeLine + offsetX, tableItemShapeMark.OffsetYInStitchesAtShapeLine + offsetY);
                            targetMainLineMirrored.AddLineDependentTableItemShapeMark(newItem);
                        }
                    }
                }
            }
        }
    }
}
