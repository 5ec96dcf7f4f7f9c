/*
 * Edits line-shape data for a single shape. It checks whether a run of main lines may be combined,
 * and carries gore data and control dimensionings from lines being removed onto a target main line
 * and its mirror. It also places shape marks, optionally with a mirrored twin, finds the mirror of
 * a line or mark across the vertical origin axis, and moves grading points. The mark-creating and
 * moving methods store the given SingleShapeDataViewModel on the instance before calling helpers,
 * and finish with UpdateSingeShapeForLineShape. Moves are wrapped in
 * SetIgnore(true)/SetIgnore(false), so calculation and rasterizing are suppressed until the single
 * update at the end.
 */
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Business.LineShape;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;
using System;

namespace Phx.Components.Business.SingleShapeBusiness;

internal partial class SingleShapeBusinessForLineShape : SingleShapeBusinessBase, ISingleShapeBusinessForLineShape
{
    #region Primitives

    /// <summary>
    /// Takes gore settings from the last entry of linesToRemove and gives them to the target line,
    /// then does the same for the mirrored pair. linesToRemove must not be empty, because Last()
    /// throws on an empty list.
    /// </summary>
    private static void HandleGoreData(ITableItemShapeLineViewModel targetMainLine, List<ITableItemShapeLineViewModel> linesToRemove,
        ITableItemShapeLineViewModel targetMainLineMirrored)
    {
        // Gore data is copied whenever the source knits a gore. The target is only switched to
        // gore knitting, and given the source's bind-off filling key, if its own function type is
        // Gore.
        if (linesToRemove.Last().IsGoreKnitting)
        {
            linesToRemove.Last().DataItem.GoreDataForMainLine.CopyTo(targetMainLine.DataItem.GoreDataForMainLine);
            if (targetMainLine.ShapeLineFunctionType == ShapeLineFunctionType.Gore)
            {
                targetMainLine.IsGoreKnitting = true;
                if (targetMainLine.GoreDataForMainLineViewModel.IsBindOff && targetMainLine.BindOffViewModel.FillingUnionKeyOrId != linesToRemove.Last().BindOffViewModel.FillingUnionKeyOrId)
                {
                    targetMainLine.BindOffViewModel.FillingUnionKeyOrId = linesToRemove.Last().BindOffViewModel.FillingUnionKeyOrId;
                }
            }
        }

        // The mirrored half runs only when both a mirrored target and a gore-knitting mirror of
        // the source line exist; otherwise only the main side is updated.
        var shapeLineMirroredViewModel = linesToRemove.Last().ShapeLineMirroredViewModel;
        if (targetMainLineMirrored != null && shapeLineMirroredViewModel is { IsGoreKnitting: true })
        {
            shapeLineMirroredViewModel.DataItem.GoreDataForMainLine.CopyTo(targetMainLineMirrored.DataItem.GoreDataForMainLine);
            if (targetMainLineMirrored.ShapeLineFunctionType == ShapeLineFunctionType.Gore)
            {
                targetMainLineMirrored.IsGoreKnitting = true;
                if (targetMainLineMirrored.GoreDataForMainLineViewModel.IsBindOff && targetMainLineMirrored.BindOffViewModel.FillingUnionKeyOrId != shapeLineMirroredViewModel.BindOffViewModel.FillingUnionKeyOrId)
                {
                    targetMainLineMirrored.BindOffViewModel.FillingUnionKeyOrId = shapeLineMirroredViewModel.BindOffViewModel.FillingUnionKeyOrId;
                }
            }
        }
    }

    /// <summary>
    /// Re-points control dimensionings from the grading points of the last removed line (and its
    /// mirror) to the target line's grading points. Example: removed lines [A, B], so B is main.
    /// B's point 7 maps to target point 20, and A's point 5 is saved. A dimensioning 7→12 gets a
    /// copy 20→12, while 7→5 is skipped because 5 belongs to another removed line.
    /// </summary>
    private static void HandleControlDimensionings(ITableItemShapeLineViewModel targetMainLine, List<ITableItemShapeLineViewModel> linesToRemove,
        ITableItemShapeLineViewModel targetMainLineMirrored)
    {
        var main = linesToRemove.Last();
        var saveGp = new List<ushort>();
        var replaceGradingPoints = new Dictionary<ushort, Key16>();

        foreach (var m in linesToRemove)
        {
            // Only entries with the main line's key are remapped; every other removed line
            // contributes its points to saveGp.
            if (m.Key.Key == main.Key.Key)
            {
                replaceGradingPoints.Add(m.GradingPointKey.Key, targetMainLine.GradingPointKey);
                if (m.ShapeLineMirroredViewModel != null)
                {
                    replaceGradingPoints.Add(m.ShapeLineMirroredViewModel.GradingPointKey.Key, targetMainLineMirrored!.GradingPointKey);
                }
            }
            else
            {
                saveGp.Add(m.GradingPointKey.Key);
                if (m.ShapeLineMirroredViewModel != null)
                {
                    saveGp.Add(m.ShapeLineMirroredViewModel.GradingPointKey.Key);
                }
            }
        }

        // The lookup list holds the target line's grading point and, if present, its mirror's.
        var table = targetMainLine.SingleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableControlDimensioningViewModel;
        var targetLines = new List<ushort> { targetMainLine.GradingPointKey.Key };
        if (targetMainLineMirrored != null)
        {
            targetLines.Add(targetMainLineMirrored.GradingPointKey.Key);
        }

        // Dimensionings already touching the target's points are removed first, so the copies made
        // below do not duplicate them. ToList snapshots the matches before RemoveItem changes the
        // collection.
        foreach (var m in table.Items.Where(cd => targetLines.Contains(cd.StartGradingPointKey.Key) || targetLines.Contains(cd.EndGradingPointKey.Key)).ToList())
        {
            table.RemoveItem(m);
        }

        // Items is snapshotted with ToList because new rows are added to the table inside the
        // loop. The old rows that point at the replaced grading points are not removed here.
        foreach (var m in table.Items.ToList().Where(cd => replaceGradingPoints.ContainsKey(cd.StartGradingPointKey.Key)))
        {
                if (!saveGp.Contains(m.EndGradingPointViewModel.Key.Key))
                {
                    var newCD = table.CreateItem();
                    newCD.StartGradingPointKey = replaceGradingPoints[m.StartGradingPointKey.Key];
                    newCD.EndGradingPointKey = m.EndGradingPointKey;
                    newCD.IsHorizontal = m.IsHorizontal;
                    newCD.Offset = m.Offset;
                    table.DataTable.Add(newCD);
                }

        }

        // Same as the start-point pass, but for dimensionings that end on a replaced point; the
        // start point is kept and the end is swapped.
        foreach (var m in table.Items.ToList().Where(cd => replaceGradingPoints.ContainsKey(cd.EndGradingPointKey.Key)))
        {
                if (!saveGp.Contains(m.StartGradingPointKey.Key))
                {
                    var newCD = table.CreateItem();
                    newCD.StartGradingPointKey = m.StartGradingPointKey;
                    newCD.EndGradingPointKey = replaceGradingPoints[m.EndGradingPointKey.Key];
                    newCD.IsHorizontal = m.IsHorizontal;
                    newCD.Offset = m.Offset;
                    table.DataTable.Add(newCD);
                }
        }
    }

    #endregion

    #region Construction



    /// <summary>
    /// Returns true only if the lines form one monotone run in X and Y with at most one line
    /// allowing curve bind-off and no cross-grouped sub lines.
    /// </summary>
    private bool CanLinesBeCombinedAsWithPresetSteppings(List<ITableItemShapeLineViewModel> combineMainLines, bool mirrored)
    {
        var steppingSumX = combineMainLines.Sum(x => x.LineSizeXInStitches);
        var steppingSumY = combineMainLines.Sum(y => y.LineSizeYInStitches);

        // A zero total in either direction means no net stepping, so the lines are rejected.
        if (steppingSumX == 0 || steppingSumY == 0)
        {
            return false;
        }

        // Every non-zero step must share the sign of the total. Example: X sizes 3 and -1 sum to
        // 2, and the -1 line fails the check; zero-sized lines are ignored.
        if (combineMainLines.Any(ml => ml.LineSizeXInStitches != 0 && Math.Sign(ml.LineSizeXInStitches) != Math.Sign(steppingSumX)) || combineMainLines.Any(ml => ml.LineSizeYInStitches != 0 && Math.Sign(ml.LineSizeYInStitches) != Math.Sign(steppingSumY)))
        {
            return false;
        }


        // Bindung nicht mit Rapporten
        if (mirrored)
        {
            // Mirrored combining excludes the two stepping-height options that alternate even and
            // odd rows between the left and right sides.
            if (combineMainLines.Any(ml =>
                ml.CurveParameterForMainLine.SteppingHeightOption == SteppingHeight.OnLeftEvenOnRightOddNumberedRows
                ||  ml.CurveParameterForMainLine.SteppingHeightOption == SteppingHeight.OnLeftOddOnRightEvenNumberedRows))
            {
                return false;
            }
        }

        // Only the first line (Y total upward) or the last line (downward) may allow curve
        // bind-off; any other line allowing it blocks the combination.
        var bindOffCandidateKey = steppingSumY > 0 ? combineMainLines.First().Key : combineMainLines.Last().Key;
        if (combineMainLines.Any(ml => ml.Key.Key != bindOffCandidateKey.Key && ml.CurveParameterForMainLine.IsCurveBindOffAllowed))
        {
            return false;
        }

        foreach (var mainLine in combineMainLines)
        {
            // A sub line whose non-zero GroupFactorId points at another sub line's key belongs to
            // a group, which blocks combining.
            if (mainLine.SubTableItemShapeLineCollection.Any(sl => sl.GroupFactorId != 0 && sl.GroupFactorId != sl.Key.Key))
            {
                return false;
            }
        }

        return true;
    }

    #endregion

    #region Construction

    internal SingleShapeBusinessForLineShape(ShapingLineShape shaping) : base(shaping) { }
    /// <summary>
    /// Casts the base shaping with as, so it yields null if the base holds another type.
    /// </summary>
    public ShapingLineShape Shaping => base.Shaping as ShapingLineShape;

    /// <summary>
    /// true suppresses calculation and rasterizing; false restores normal updates. Calls are meant
    /// to be paired around a batch of edits.
    /// </summary>
    public void SetIgnore(bool ignoreUpdates)
    {
        if (ignoreUpdates)
        {
            this.Shaping.IgnoreUpdate = Ignore.CalculationAndRasterize;
        }
        else
        {
            this.Shaping.IgnoreUpdate = Ignore.None;
        }
    }

    public void CreateBaseShapeLinesForLineShape(ISingleShapeDataViewModel singleShapeDataViewModel, bool withVerticalLines)
    {
        this.CreateBaseShapeLinesForLineShapeInternal(singleShapeDataViewModel, withVerticalLines);
    }

    public ITableItemGradingPointViewModel CreateGradingPointForShapeMarkForLineShape(
        ISingleShapeDataViewModel singleShapeDataViewModel,
        int absolutePositionInStitchesX, int absolutePositionInStitchesY,
        bool insertMirrored, MarkContentKind markContentKind)
    {
        // X = 0 becomes -1 so the mark never lies on the vertical origin axis, where it and its
        // mirror at -X would coincide.
        if (absolutePositionInStitchesX == 0)
        {
            absolutePositionInStitchesX = -1;
        }

        this.SingleShapeDataViewModel = singleShapeDataViewModel;
        // The front Z index is taken before any row is added, so the new mark or marks sit above
        // existing marks; both rows share this index.
        var newFrontZIndex = this.Shaping.RearrangeBusinessInternal.GetNewFrontZIndexForShapeMark(singleShapeDataViewModel.FabricPieceViewModel);

        var gpVm = this.CreateGpInTable(singleShapeDataViewModel.FabricPieceViewModel, default, Guid.Empty);

        ITableItemGradingPointViewModel gpVmMirrored = null;
        if (insertMirrored)
        {
            gpVmMirrored = this.CreateGpInTable(singleShapeDataViewModel.FabricPieceViewModel, default, Guid.Empty);
            var originGp = this.SingleShapeDataViewModel.FabricPieceViewModel.OriginGradingPointViewModel;
            // Links the two new grading points as mirrors on the vertical axis through the fabric
            // piece's origin point.
            this.Shaping.GradingPointBusinessInternal.SetGradingPointMirroring(gpVm, gpVmMirrored, false, GradingPointDependencyOrientation.OnVerticalAxis, originGp);
        }

        var row = singleShapeDataViewModel.TableShapeMarkViewModel.CreateItem();
        row.GradingPointKey = gpVm.Key;
        row.MarkContentKind = markContentKind;
        row.AbsolutePositionInStitches = new Position<int>(absolutePositionInStitchesX, absolutePositionInStitchesY);
        // row.Alignment = absolutePositionInStitchesX < 0 ? ShapeSideAnchor.CenterLeft : ShapeSideAnchor.CenterRight; (other version: ShapeSideAnchor holds no centre anchors)
        row.PositionAtShapeLine = ShapeMarkLinePos.AtStartPosition;

        // Reihenfolge setzen
        row.ZIndex = newFrontZIndex;
        singleShapeDataViewModel.TableShapeMarkViewModel.AddItem(row);

        if (insertMirrored)
        {
            var rowMirrored = singleShapeDataViewModel.TableShapeMarkViewModel.CreateItem();
            if (gpVmMirrored != null)
            {
                rowMirrored.GradingPointKey = gpVmMirrored.Key;
            }
            rowMirrored.MarkContentKind = markContentKind;
            // The mirror copies the stored, already adjusted X with its sign flipped, so X -1
            // gives a mirror at +1.
            rowMirrored.AbsolutePositionInStitches = new Position<int>(-row.AbsolutePositionInStitches.X, row.AbsolutePositionInStitches.Y);
            // Uses the adjusted X, so the mirrored alignment is always the opposite of the
            // original's: X -1 gives the original CenterLeft and the mirror at +1 CenterRight.
            // rowMirrored.Alignment = absolutePositionInStitchesX > 0 ? ShapeSideAnchor.CenterLeft : ShapeSideAnchor.CenterRight; (other version: ShapeSideAnchor holds no centre anchors)
            rowMirrored.PositionAtShapeLine = ShapeMarkLinePos.AtStartPosition;

            // Reihenfolge setzen
            rowMirrored.ZIndex = newFrontZIndex;
            singleShapeDataViewModel.TableShapeMarkViewModel.AddItem(rowMirrored);
        }

        this.UpdateSingeShapeForLineShape(singleShapeDataViewModel);

        // Only the unmirrored grading point is returned; the mirrored one is reachable through the
        // mirroring link.
        return gpVm;
    }

    public ITableItemShapeLineViewModel GetMirroredOverOriginShapeLineLis(ITableItemShapeLineViewModel masterShapeLine)
    {
        // Sub lines carry no mirror link themselves, so the lookup goes through their main line;
        // if there is no main line, the result is null.
        if (masterShapeLine.IsSubLine == true)
        {
            masterShapeLine = masterShapeLine.GetMainLine();

        }

        if(masterShapeLine == null)
        {
            return null;
        }

        return masterShapeLine.ShapeLineMirroredViewModel;
    }

    /// <summary>
    /// Returns null for a null mark, for a grading point not mirrored on the vertical origin axis,
    /// and for a mirrored point that resolves to a shape line rather than a mark.
    /// </summary>
    public ITableItemShapeMarkViewModel GetMirroredOverOriginShapeMarkVm(ITableItemShapeMarkViewModel shapeMark)
    {
        if (shapeMark == null)
        {
            return null;
        }

        // Prüfen, ob es eine spiegelnde Marke gibt
        var gpVm = shapeMark.TableItemGradingPointViewModel;
        if (gpVm.IsMirroredOnVerticalOriginAxis == false)
        {
            return null;
        }

        var gpVmMirrored = this.Shaping.GradingPointBusinessInternal.GetMirroredOnVerticalOriginAxisGradingPoint(gpVm);

        // Resolves which element of the mark's single shape owns the mirrored grading point.
        var gridpointInfo = this.Shaping.GradingPointBusinessInternal.GetGradingLineCalculatorInfo(gpVmMirrored, shapeMark.SingleShapeDataViewModel);
        if (gridpointInfo == null || gridpointInfo.IsShapeLine)
        {
            return null;
        }

        return (ITableItemShapeMarkViewModel)gridpointInfo;
    }

    public void MoveGradingPointsForLineShape(ISingleShapeDataViewModel singleShapeDataViewModel,
        IEnumerable<ITableItemGradingPointViewModel> gradingPoints,
        int deltaInStitchesX,
        int deltaInStitchesY)
    {
        // Stored first because the move helpers called below work on the instance's current single
        // shape.
        this.SingleShapeDataViewModel = singleShapeDataViewModel;

        this.SetIgnore(true);
        // Null entries are dropped and the list is materialised once, so all three passes see the
        // same points.
        var lstGradingPoints = gradingPoints.Where(gp => gp != null).ToList();

        // Contents auf den end punkten
        this.MoveLineEndPoints(lstGradingPoints, deltaInStitchesX, deltaInStitchesY);

        // Contents auf den anchores
        this.MoveShapeElementAnchor(lstGradingPoints, deltaInStitchesX, deltaInStitchesY);

        // Markierungen auf punkten
        this.MoveShapeMarks(lstGradingPoints, deltaInStitchesX, deltaInStitchesY);

        // Updates are re-enabled before the single recalculation, which covers all three passes at
        // once.
        this.SetIgnore(false);
        this.UpdateSingeShapeForLineShape(this.SingleShapeDataViewModel);
    }

        #endregion
}
