/*
 * Grading logic for one shape. It inserts a new grading point after a shape line in every size of
 * the fabric piece, optionally with a mirrored partner point on the other half. It can also copy
 * shape mark or shape line data to the mirrored side or to the other sizes.
 * CreateGradingPointForShapeLine sets the shared SingleShapeDataViewModel first. It then walks
 * every size, inserting main lines, linking them to grading points created once and reused, and
 * positioning each new line from its predecessor. Afterwards it groups the point, mirrors
 * coordinates and regrades each size. Mirror lookups for marks go through
 * Shaping.GradingPointBusinessInternal.
 */
using System.Data;
using Newtonsoft.Json.Linq;
using Phx.Components.Business.Extensions;
using Phx.Components.Business.Grading;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;
using ITableItemGradingPointViewModel = Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint.ITableItemGradingPointViewModel;

namespace Phx.Components.Business;

internal partial class SingleShapeBusinessForGrading : SingleShapeBusinessBase, ISingleShapeBusinessForGrading {
    /// <summary>
    /// The given grading shaping is handed to the base class; all grading services below are
    /// reached through the Shaping property.
    /// </summary>
    internal SingleShapeBusinessForGrading(ShapingGrading shaping) : base(shaping) { }
    /// <summary>
    /// Hides the base property with the grading type so GradingPointBusinessInternal and
    /// GradingPointGroupingBusiness are reachable; the as cast yields null if the base value is not
    /// a ShapingGrading.
    /// </summary>
    public new ShapingGrading Shaping => base.Shaping as ShapingGrading;

    /// <summary>
    /// Returns the new main grading point, or null when no offset factors can be found, which
    /// happens before any table is changed. An Empty gradingPointKey means a fresh key is
    /// allocated; a given key that already exists throws ArgumentException.
    /// </summary>
    public Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint.ITableItemGradingPointViewModel CreateGradingPointForShapeLine(ITableItemShapeLineViewModel destShapeLine,
        double offsetLinearX, double offsetLinearY, bool insertMirrored,
        Guid shapeTypeControlId = default, Key16 gradingPointKey = default, Key16 mirroredGradingPointKey = default) {
        // Stored in the shared field before anything else, because the mirroring step and the
        // final update loop read SingleShapeDataViewModel rather than destShapeLine.
        SingleShapeDataViewModel = destShapeLine.SingleShapeDataViewModel;
        var shapeCollection = destShapeLine.SingleShapeDataViewModel.ShapeCollectionViewModel;

        // On a decreasing element the X offset is negated, so an offset of 2 becomes -2. The
        // negated value feeds both the factor computation and every position below.
        if (!destShapeLine.ShapeElementDataViewModel.IsIncreasing) offsetLinearX = -offsetLinearX;

        var offsetFactors = GetOffsetFactorsForShapePoints(destShapeLine, offsetLinearX, offsetLinearY);
        if (offsetFactors == null) return null;
        (var offsetFactorX, var offsetFactorY) = offsetFactors;

        // The target line's grading point; its mirroring flags and group decide how the new points
        // are mirrored and grouped.
        var gpVm = destShapeLine.TableItemGradingPointViewModel;
        ITableItemGradingPointViewModel precedingGpVm = null;
        ITableItemGradingPointViewModel gpVmForMirrored = null;
        ITableItemGradingPointViewModel mirroredGpVm = null;

        // Default insert position is the element anchor plus the offsets; it is replaced by the
        // predecessor's absolute position when one exists.
        var gpVmPosition = destShapeLine.ShapeElementDataViewModel.ShapeElementAnchorViewModel.PositionElementX + offsetLinearX;
        var gpVmPositionY = destShapeLine.ShapeElementDataViewModel.ShapeElementAnchorViewModel.PositionElementY + offsetLinearY;

        // Empty key means the target line has no previous line in its shape element.
        var precedingGpKey = BasicShapeLineFcts.GetPreviousLineCom(destShapeLine.SingleShapeDataViewModel.TableShapeLineViewModel.DataTable,
            destShapeLine.ShapeElementDataViewModel.ShapeElementData, destShapeLine.Key);
        if (precedingGpKey.Key != Key16.Empty.Key) {
            // Wenn Vorgänger vorhanden ist, dann den Position von ihn nehmen und einfügen nach diesem einfügen
            var prevShapeLineRef = destShapeLine.SingleShapeDataViewModel.TableShapeLineViewModel.DataTable[precedingGpKey];
            // The predecessor is resolved in the current size only; its grading point also
            // contributes mirroring axes further down.
            var prevShapeLineVm = destShapeLine.SingleShapeDataViewModel.GetShapeLineItemViewModel(prevShapeLineRef);
            precedingGpVm = prevShapeLineVm.TableItemGradingPointViewModel;
            gpVmPosition = prevShapeLineVm.AbsolutePositionXInCm + offsetLinearX;
            gpVmPositionY = prevShapeLineVm.AbsolutePositionYInCm + offsetLinearY;
        }

        // Used only to find the matching line on the other half when a mirrored point is inserted.
        var position = new Position<double>(gpVmPosition, gpVmPositionY);

        // Neue Gp anlegen (MainGradingPoint der zweiten Größe einfügen)
        var gradingCreateKey = gradingPointKey.Key == Key16.Empty.Key;
        // gradingCreateKey is true when the caller passed no key.
        if (!gradingCreateKey && shapeCollection.GradingDataViewModel.TableGradingPointViewModel.DataTable.ContainsKey(gradingPointKey))
            throw new ArgumentException("GradingPointKey still exists!");

        // A caller key is kept as given; otherwise the next free main key of the grading point
        // table is taken.
        gradingPointKey = gradingCreateKey ? shapeCollection.GradingDataViewModel.TableGradingPointViewModel.DataTable.GetNextFreeMainKey() : gradingPointKey;

        // Guards creation so the grading point is made in the first size only; later sizes link
        // their new line to the same point.
        var otherSide = true;

        ITableItemGradingPointViewModel insertGradingPointMirrored = null;
        // The other-side line's grading point identifies, in each size, the line after which the
        // inverse-order line is inserted.
        if (insertMirrored) insertGradingPointMirrored = GetInsertShapeLineVmForOtherSide(destShapeLine, position).TableItemGradingPointViewModel;

        // Both keys keep the value from the latest size; after the loop the main line key is
        // looked up in every size's table.
        var lineLocationForMainLineKey = Key16.Empty;
        var lineLocationForMainLineinInverseOrderKey = Key16.Empty;

        // Visits every size of the fabric piece, the current one included.
        foreach (var sv in destShapeLine.SingleShapeDataViewModel.FabricPieceViewModel.GetSingleShapeViewModels()) {
            var isCurrent = sv.ShapeSizeDataViewModel.IsCurrent;
            var dataTable = sv.TableShapeLineViewModel.DataTable;
            // The target line is looked up by the same key in each size's table.
            var shapeLine = dataTable[destShapeLine.Key];

            // Sub items get no new main line in that size.
            if (shapeLine.IsSubItem) continue;

            var shapeLineVm = sv.GetShapeLineItemViewModel(shapeLine);
            // First throws if no shape element in this size lists the target key.
            var element = sv.ShapeElementCollection.First(se => se.ShapeLineKeys.Contains(destShapeLine.Key));

            if (insertMirrored && false /* element.GeometryMirrorType == MirrorKind.NonWorking (other version) */)
                { } // element.GeometryMirrorType = MirrorKind.Standard; (other version: MirrorKind holds no Standard; the test above never holds here) // Scale Mode reduces Grading Lines to a straight line

            // Item1 is the line after which to insert and Item2 the insert flag passed on, chosen
            // by whether a mirrored insert is wanted.
            var shapeLineSideAndPositionMirrored = GetShapeLineAndPositon(shapeLineVm, insertMirrored, true);

            // The new main line goes into the same half as the target line.
            lineLocationForMainLineKey = BasicShapeLineFcts.InsertMainLineCom(element.ShapeElementData, sv.SingleShape.TableShapeLine, shapeLineSideAndPositionMirrored.Item1.Key,
                shapeLineSideAndPositionMirrored.Item2,
                shapeLine.LineLocationForMainLine, false);

            var mainLineItemRef = dataTable[lineLocationForMainLineKey];
            var mainLineVm = sv.GetShapeLineItemViewModel(mainLineItemRef);

            if (otherSide) {
                gpVmForMirrored = CreateGpInTable(sv.FabricPieceViewModel, gradingPointKey, shapeTypeControlId);
                otherSide = false;
            }

            // Every size's new main line points to the one shared grading point.
            mainLineItemRef.GradingPointKey = gpVmForMirrored.Key;

            if (insertMirrored) {
                // The inverse-order anchor is found by reference equality with the other-side
                // grading point.
                var mainLineInverseOrderVm = sv.TableShapeLineViewModel.Items.First(sl => sl.TableItemGradingPointViewModel == insertGradingPointMirrored);

                // Takes the opposite half: LeftHalf becomes RightHalf, any other location becomes
                // LeftHalf.
                var lineLocationForMainLineInverseOrder = shapeLine.LineLocationForMainLine == LineLocation.LeftHalf ? LineLocation.RightHalf : LineLocation.LeftHalf;
                lineLocationForMainLineinInverseOrderKey = BasicShapeLineFcts.InsertMainLineCom(element.ShapeElementData, dataTable, mainLineInverseOrderVm.Key, false,
                    lineLocationForMainLineInverseOrder, false);
                var mainLineItemInverseOrderRef = dataTable[lineLocationForMainLineinInverseOrderKey];
                var mainLineInverseOrderVm2 = sv.GetShapeLineItemViewModel(mainLineItemInverseOrderRef);

                if (mirroredGpVm == null) {
                    // A missing or already used mirrored key is replaced: a new free key when the
                    // main key was allocated, otherwise the paired neighbour of the main key, even
                    // minus one and odd plus one, so 12 gives 11 and 13 gives 14.
                    if (mirroredGradingPointKey.Equals(Key16.Empty) || shapeCollection.GradingDataViewModel.TableGradingPointViewModel.DataTable.ContainsKey(mirroredGradingPointKey))
                        mirroredGradingPointKey = gradingCreateKey
                            ? shapeCollection.GradingDataViewModel.TableGradingPointViewModel.DataTable.GetNextFreeMainKey()
                            : gradingPointKey.Key % 2 == 0 ? (Key16)(gradingPointKey.Key - 1) : (Key16)(gradingPointKey.Key + 1);
                    // Created once; later sizes reuse it because mirroredGpVm is no longer null.
                    mirroredGpVm = CreateGpInTable(sv.FabricPieceViewModel, mirroredGradingPointKey, shapeTypeControlId);

                    // Mirroring comes from the target point or its predecessor: the base element's
                    // vertical origin axis first, else an additional element's origin axis; since
                    // && binds before ||, the null check guards the predecessor access.
                    if (gpVm.IsMirroredOnVerticalOriginAxis || precedingGpVm != null && precedingGpVm.IsMirroredOnVerticalOriginAxis)
                        Shaping.GradingPointBusinessInternal.SetGradingPointMirroring(gpVmForMirrored, mirroredGpVm,
                            false, GradingPointDependencyOrientation.OnVerticalAxis, SingleShapeDataViewModel.BaseShapeElementDataViewModel.OriginShapeMarkPointViewModel.TableItemGradingPointViewModel);
                    else if (gpVm.IsMirroredOnAdditionalShapeElementOriginAxis || precedingGpVm != null && precedingGpVm.IsMirroredOnAdditionalShapeElementOriginAxis)
                        Shaping.GradingPointBusinessInternal.SetGradingPointMirroring(/* origin axis first: other version */ gpVmForMirrored, mirroredGpVm,
                            false, GradingPointDependencyOrientation.OnVerticalAxis, element.OriginShapeMarkPointViewModel.TableItemGradingPointViewModel);

                    // Shapetype specific mirroring
                    foreach (var commonMirroredGp in GetAllCommonMirroringAxises(precedingGpVm, gpVm))
                        Shaping.GradingPointBusinessInternal.SetGradingPointMirroring(/* origin axis first: other version */ gpVmForMirrored, mirroredGpVm,
                            false, commonMirroredGp.Item2, commonMirroredGp.Item1);
                }

                // Links the inverse-order line in this size to the mirrored grading point.
                mainLineItemInverseOrderRef.GradingPointKey = mirroredGpVm.Key;

                if (false /* SingleShapeDataViewModel.ShapeData.PatternProject.ProjectKind == PatternProjectKind.NonWovenSewingPattern (other version) */)
                    mainLineItemInverseOrderRef.ShapeLineMirroredKey = Key16.Empty;

                // The new inverse-order line takes geometry and attributes from the existing
                // other-side line.
                CopyShapeLineDataToOtherShapeLine(mainLineInverseOrderVm,
                    mainLineInverseOrderVm2, InternalCopyKind.CopyGeometrieAndAttributes);
            }

            // The new main line starts as a copy of the target line before its position is
            // recomputed.
            CopyShapeLineDataToOtherShapeLine(shapeLineVm, mainLineVm, InternalCopyKind.CopyGeometrieAndAttributes);
            // If the new line has a mirror over the origin, the inverse-order line inserted in
            // this size receives the same data.
            if (IsShapeLineMirroredOverOrigin(mainLineVm)) {
                var mainLineItemMirroredRef = dataTable[lineLocationForMainLineinInverseOrderKey];
                var mainLineMirroredVm = sv.GetShapeLineItemViewModel(mainLineItemMirroredRef);

                CopyShapeLineDataToOtherShapeLine(mainLineVm, mainLineMirroredVm, InternalCopyKind.CopyGeometrieAndAttributes);
            }

            // Curve bind-off is switched off on the target line when it has height, otherwise on
            // the new main line.
            if (shapeLineVm.LineSizeYInCm > 0d) {
                if (shapeLineVm.DataItem.CurveParameterForMainLine != null)
                    shapeLineVm.DataItem.CurveParameterForMainLine.IsCurveBindOffAllowed = false;
            }
            else if (mainLineVm.DataItem.CurveParameterForMainLine != null)
                mainLineVm.DataItem.CurveParameterForMainLine.IsCurveBindOffAllowed = false;

            // The target and its predecessor were edited, so their mirror partners are synced
            // again.
            if (IsShapeLineMirroredOverOrigin(shapeLineVm)) {
                var shapeLineMirroredVm = GetShapeLineVmForMirroredGp(shapeLineVm);
                CopyShapeLineDataToOtherShapeLine(shapeLineVm, shapeLineMirroredVm, InternalCopyKind.CopyGeometrieAndAttributes);
            }

            if (precedingGpKey.Key != Key16.Empty.Key) {
                var prevShapeLineRef = sv.TableShapeLineViewModel.DataTable[precedingGpKey];
                var prevShapeLineVm = sv.GetShapeLineItemViewModel(prevShapeLineRef);
                if (IsShapeLineMirroredOverOrigin(prevShapeLineVm)) {
                    var prevShapeLineMirror = GetShapeLineVmForMirroredGp(prevShapeLineVm);
                    CopyShapeLineDataToOtherShapeLine(prevShapeLineVm, prevShapeLineMirror, InternalCopyKind.CopyGeometrieAndAttributes);
                }
            }

            // Fetched again after the copies, which work on the view models, so the position
            // writes hit the current row.
            mainLineItemRef = dataTable[lineLocationForMainLineKey];

            if (false /* SingleShapeDataViewModel.ShapeData.PatternProject.ProjectKind == PatternProjectKind.NonWovenSewingPattern (other version) */)
                mainLineItemRef.ShapeLineMirroredKey = Key16.Empty;

            // The current size takes the raw linear offset, negated in the left half; other sizes
            // scale their own line size by the factor, so LineSizeXInCm 4 with factor 0.5 gives 2.
            var xValue = isCurrent
                ? mainLineItemRef.LineLocationForMainLine == LineLocation.LeftHalf ? -offsetLinearX : offsetLinearX
                : shapeLineVm.LineSizeXInCm * offsetFactorX;
            var yValue = isCurrent
                ? offsetLinearY
                : shapeLineVm.LineSizeYInCm * offsetFactorY;

            // The freshly inserted inverse-order line is skipped, so the offset is measured from
            // the real preceding line.
            var precedingLineKey = BasicShapeLineFcts.GetPreviousLineCom(dataTable, element.ShapeElementData, mainLineItemRef.Key);
            if (precedingLineKey.Key == lineLocationForMainLineinInverseOrderKey.Key) precedingLineKey = BasicShapeLineFcts.GetPreviousLineCom(dataTable, element.ShapeElementData, precedingLineKey);

            // Stays at 0,0 when no reference point is found.
            var precedingLineAbsoluteXValue = 0d;
            var precedingLineAbsoluteYValue = 0d;

            if (precedingLineKey.Key != Key16.Empty.Key) {
                precedingLineAbsoluteXValue = dataTable[precedingLineKey].TargetPositionInCm.X;
                precedingLineAbsoluteYValue = dataTable[precedingLineKey].TargetPositionInCm.Y;
            }
            else if (true /* element.ShapeElementType != ShapeElementType.StapleHorizontal (other version) */) {
                // An element with lines in both halves measures from its origin mark; otherwise
                // from the last main line in the same half, if any.
                if (element.ShapeLinesRef.Any(sl => sl.LineLocationForMainLine == LineLocation.LeftHalf) && element.ShapeLinesRef.Any(sl => sl.LineLocationForMainLine == LineLocation.RightHalf)) {
                    precedingLineAbsoluteXValue = element.OriginShapeMarkPointViewModel.TargetPositionInCm.X;
                    precedingLineAbsoluteYValue = element.OriginShapeMarkPointViewModel.TargetPositionInCm.Y;
                }
                else {
                    var lastMainLine = BasicShapeLineFcts.GetLastLineCom(element.ShapeElementData, dataTable, mainLineItemRef.LineLocationForMainLine);
                    if (lastMainLine != null) {
                        precedingLineAbsoluteXValue = lastMainLine.TargetPositionInCm.X;
                        precedingLineAbsoluteYValue = lastMainLine.TargetPositionInCm.Y;
                    }
                }
            }

            // Turns the knit-relative offset into an absolute coordinate, with the X direction set
            // by the element's direction and the line's half.
            var targetPositionX = HelpingMethods.AddRelativValueInKnitCoordinateSystemToAbsoluteCoordinateInMathematicalSystemX(precedingLineAbsoluteXValue, xValue,
                element.IsIncreasing, mainLineItemRef.LineLocationForMainLine);

            var targetPositionY = HelpingMethods.AddRelativValueInKnitCoordinateSystemToAbsoluteCoordinateInMathematicalSystemY(precedingLineAbsoluteYValue, yValue);

            // Target and absolute position are set together so both agree for this size.
            mainLineItemRef.SetAndMoveTargetX(targetPositionX);
            mainLineItemRef.SetAndMoveTargetY(targetPositionY);
            mainLineItemRef.AbsolutePositionInCm = new Position<double>(targetPositionX, targetPositionY);
        }

        // Only the main point joins the target's group, and only when there is no predecessor or
        // the predecessor shares the group and the group accepts it.
        if (gpVm.IsGrouped) {
            if (precedingGpVm != null && precedingGpVm.GetGradingPointGroupingViewModel() == gpVm.GetGradingPointGroupingViewModel() || precedingGpVm == null) {
                var gradingPointList = new List<ITableItemGradingPointViewModel> { gpVmForMirrored };

                if (Shaping.GradingPointGroupingBusiness.CanAddGradingPointsToGroup(gpVm.GetGradingPointGroupingViewModel(), gradingPointList))
                    Shaping.GradingPointGroupingBusiness.AddGradingPointsToGroup(gpVm.GetGradingPointGroupingViewModel(),
                        gradingPointList);
            }
        }

        // Runs after every size holds its new line, so mirrored coordinates and grading are
        // updated on complete data.
        foreach (var sv in SingleShapeDataViewModel.FabricPieceViewModel.GetSingleShapeViewModels()) {
            var shapeLine = sv.TableShapeLineViewModel.DataTable[lineLocationForMainLineKey];
            var shapeLineVm = sv.GetShapeLineItemViewModel(shapeLine);
            SetMirrowedXY(shapeLineVm);

            UpdateSingleShapeForGrading(sv);
        }

        // The main point is returned, not the mirrored partner.
        return gpVmForMirrored;
    }

    /// <summary>
    /// Returns the shape mark mirrored over the vertical origin axis. It gives null for a null
    /// mark, an unmirrored point, a missing calculator info, or a partner that is a shape line.
    /// </summary>
    public ITableItemShapeMarkViewModel GetMirroredOverOriginShapeMarkVm(ITableItemShapeMarkViewModel shapeMark) {
        if (shapeMark == null) return null;

        var mirroredOnOriginGpVm = shapeMark.TableItemGradingPointViewModel;
        if (!mirroredOnOriginGpVm.IsMirroredOnVerticalOriginAxis) return null;

        var mirroredGpVm = Shaping.GradingPointBusinessInternal.GetMirroredOnVerticalOriginAxisGradingPoint(mirroredOnOriginGpVm);
        var mirroredTableItemPositionInfoRefVm = Shaping.GradingPointBusinessInternal.GetGradingLineCalculatorInfo(mirroredGpVm, shapeMark.SingleShapeDataViewModel);

        if (mirroredTableItemPositionInfoRefVm == null || mirroredTableItemPositionInfoRefVm.IsShapeLine) return null;

        return (ITableItemShapeMarkViewModel)mirroredTableItemPositionInfoRefVm;
    }

    /// <summary>
    /// True exactly when GetMirroredOverOriginShapeMarkVm finds a mirrored mark.
    /// </summary>
    public bool IsShapeMarkMirroredOverOrigin(ITableItemShapeMarkViewModel shapeMark) => GetMirroredOverOriginShapeMarkVm(shapeMark) != null;

    /// <summary>
    /// The two combined kinds run both branches. In the other sizes the mirrored mark receives the
    /// attributes of the source size's mirrored mark, which were just copied from the source.
    /// </summary>
    public void CopyShapeMarkDataToMirrorredSideOrToAllSizes(CopyShapeMarkDataKind copyKind, ITableItemShapeMarkViewModel sourceShapeMark) {
        var mirroredShapeMark = GetMirroredOverOriginShapeMarkVm(sourceShapeMark);
        var sourceSds = sourceShapeMark.SingleShapeDataViewModel;

        if (copyKind == CopyShapeMarkDataKind.CopyShapeMarkPointAttributesToMirroredShapeMarkPoint || copyKind == CopyShapeMarkDataKind.CopyShapeMarkPointAttributesToAllSizesAndInAllSizesToMirroredShapeMarkPoint)
            if (mirroredShapeMark != null)
                sourceShapeMark.DataItem.CopyAttributesTo(mirroredShapeMark.DataItem);

        if (copyKind == CopyShapeMarkDataKind.CopyShapeMarkPointAttributesToAllSizes ||
            copyKind == CopyShapeMarkDataKind.CopyShapeMarkPointAttributesToAllSizesAndInAllSizesToMirroredShapeMarkPoint)
            foreach (var sds in sourceSds.FabricPieceViewModel.GetSingleShapeViewModels())
                if (sds != sourceSds) {
                    // Sizes are matched by key; a size without the mark is skipped silently.
                    var shapeMarkVm2 = sds.TableShapeMarkViewModel.Items.FirstOrDefault(itm => itm.Key.Equals(sourceShapeMark.Key));
                    if (shapeMarkVm2 != null) sourceShapeMark.DataItem.CopyAttributesTo(shapeMarkVm2.DataItem);

                    if (copyKind == CopyShapeMarkDataKind.CopyShapeMarkPointAttributesToAllSizesAndInAllSizesToMirroredShapeMarkPoint && mirroredShapeMark != null) {
                        var mirroredShapeMarkVm2 = sds.TableShapeMarkViewModel.Items.FirstOrDefault(itm => itm.Key.Equals(mirroredShapeMark.Key));
                        if (mirroredShapeMarkVm2 != null) mirroredShapeMark.DataItem.CopyAttributesTo(mirroredShapeMarkVm2.DataItem);
                    }
                }
    }

    /// <summary>
    /// Thin public entry point; the copy logic lives in the internal method.
    /// </summary>
    public void CopyShapeLineDataToMirrorredSideOrToAllSizes(CopyShapeLineDataKind copyKind, ITableItemShapeLineViewModel sourceShapeLine) {
        CopyShapeLineDataToMirrorredSideOrToAllSizesInternal(copyKind, sourceShapeLine);
    }

    /// <summary>
    /// Thin public entry point onto the internal geometry update.
    /// </summary>
    public void UpdateShapeLineGeometry(ITableItemShapeLineViewModel modifiedShapeLine, bool behaviorChanged, TableItemShapeLineViewModelProperties changedProperty) {
        UpdateShapeLineGeometryInternal(modifiedShapeLine, behaviorChanged, changedProperty);
    }
}
