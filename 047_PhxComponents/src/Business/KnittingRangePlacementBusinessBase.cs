/*
 * Shared placement logic for knitting ranges attached to a shape line or mark, used by the grading
 * and line-shape subclasses. Creating or editing a placement ends in WriteKnittingRangeData. That
 * method first lets the concrete subclass recompute the heights, then converts the placement's
 * offset into whole rows and updates the owning single shape. Removal clears each placement's sub
 * heights, detaches it from its line or mark, and updates every single shape of the affected
 * fabric pieces. Shaping is set once in the constructor and supplies both the z-index ordering and
 * the single shape business.
 */
using System.Collections.Generic;
using Phx.Components.Business.Base;
using Phx.Components.Business.Grading;
using Phx.Components.Business.LineShape;
using Phx.Components.Business.SingleShapeBusiness;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.KnittingRange;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FabricPiece;

namespace Phx.Components.Business;

internal abstract class KnittingRangePlacementBusinessBase : IKnittingRangePlacementBusinessBase
{
    protected KnittingRangePlacementBusinessBase(ShapingBase shaping)
    {
        this.Shaping = shaping;
    }

    public ShapingBase Shaping { get; }

    /// <summary>
    /// Only edits to the offset, tour rounding, inside flag or z-index lead to a rewrite with
    /// recalculation; any other changed property leaves the placement untouched here.
    /// </summary>
    public virtual void UpdateKnittingRangePlacement(IKnittingRangePlacementDataViewModel changedKnittingRangePlacementDataViewModel, KnittingRangePlacementDataProperties changedValue)
    {
        if (changedValue == KnittingRangePlacementDataProperties.OffsetToReferencePoint
            || changedValue == KnittingRangePlacementDataProperties.IsRoundedOnTours
            || changedValue == KnittingRangePlacementDataProperties.IsInside
            || changedValue == KnittingRangePlacementDataProperties.ZIndex
            || false /* changedValue == KnittingRangePlacementDataProperties.IsSelectedForKnittingRangeToMove (other version) */)
        {
            this.WriteKnittingRangeData(changedKnittingRangePlacementDataViewModel, true);
        }
    }

    public virtual IKnittingRangePlacementDataViewModel CreateKnittingRangePlacementPresenter(ITableItemRefPositionInfoBaseViewModel shapeLineOrMark,
        ITableItemKnittingRangeViewModel knittingRangeViewModel, bool isInside)
    {
        // New placements default to rounding on tours, are linked to the knitting range by its
        // key, and get a z-index in front of the other knitting ranges on the same fabric piece.
        IKnittingRangePlacementData knittingRangePlacementData = shapeLineOrMark.CreateKnittingRangePlacementData();
        knittingRangePlacementData.IsRoundedOnTours = true;
        knittingRangePlacementData.IsInside = isInside;
        knittingRangePlacementData.KnittingRangeTableItemKey = knittingRangeViewModel.Key;
        knittingRangePlacementData.ZIndex = Shaping.RearrangeBusinessInternal.GetNewFrontZIndexForKnittingRange(shapeLineOrMark.SingleShapeDataViewModel.FabricPieceViewModel);
        // Heights and the row offset are computed only after the add, because the write works on
        // the view model this call returns.
        var knittingRangePlacementDataViewModel = shapeLineOrMark.AddKnittingRangePlacementData(knittingRangePlacementData);
        WriteKnittingRangeData(knittingRangePlacementDataViewModel, true);

        return knittingRangePlacementDataViewModel;
    }

    public virtual void RemoveKnittingRangePlacements(IList<IKnittingRangePlacementDataViewModel> knittingRangePlacementsToRemove)
    {
        // A set, so a fabric piece hit by several removed placements is updated once.
        var fabricPiecesToUpdate = new HashSet<ITableItemFabricPieceViewModel>();
        foreach (var itemToRemove in knittingRangePlacementsToRemove)
        {
            var tableItemPositionInfoBaseViewModel = itemToRemove.TableItemPositionInfoBaseViewModel;
            // ToList copies the sub heights so the removals don't alter the sequence being
            // enumerated.
            foreach (var item in itemToRemove.SubKnittingRangeTypeHeightsNew.ToList())
            {
                itemToRemove.RemoveSubKnittingRangeTypeHeight(item);
            }
            tableItemPositionInfoBaseViewModel.RemoveKnittingRangePlacementData(itemToRemove.KnittingRangePlacementData);
            fabricPiecesToUpdate.Add(tableItemPositionInfoBaseViewModel.SingleShapeDataViewModel.FabricPieceViewModel);
        }

        // Whichever cast does not match yields null, and its null-conditional call below is then
        // skipped.
        var singleShapeBusinessForGrading = Shaping.SingleShapeBusinessBaseInternal as SingleShapeBusinessForGrading;
        var singleShapeBusinessForLineShape = Shaping.SingleShapeBusinessBaseInternal as SingleShapeBusinessForLineShape;
        foreach (var fabricPieceToUpdate in fabricPiecesToUpdate)
        {
            foreach (var singleShapeDataViewModel in fabricPieceToUpdate.GetSingleShapeViewModels())
            {
                singleShapeBusinessForGrading?.UpdateSingleShapeForGrading(singleShapeDataViewModel, true, false, false, null);
                singleShapeBusinessForLineShape?.UpdateSingeShapeForLineShape(singleShapeDataViewModel);
            }
        }
    }

    internal void WriteKnittingRangeData(IKnittingRangePlacementDataViewModel knittingRangePlacementDataViewModel, bool withCalculation)
    {
        // The type tests dispatch to the concrete subclass's height calculation. For grading,
        // false suppresses the trailing single shape update of CalculateHeightsForGrading, since
        // this method updates at its end.
        if (withCalculation)
        {
            if (this as KnittingRangePlacementBusinessForLineShape is KnittingRangePlacementBusinessForLineShape knittingRangePlacementBusinessForLineShape)
            {
                knittingRangePlacementBusinessForLineShape.CalculateHeightsForLineShape(knittingRangePlacementDataViewModel, false);
            }

            if (this as KnittingRangePlacementBusinessForGrading is KnittingRangePlacementBusinessForGrading knittingRangePlacementBusinessForGrading)
            {
                knittingRangePlacementBusinessForGrading.CalculateHeightsForGrading(knittingRangePlacementDataViewModel, false);
            }
        }

        var singleShapeDataViewModel = knittingRangePlacementDataViewModel.TableItemPositionInfoBaseViewModel.SingleShapeDataViewModel;
        var fabricPieceViewModel = singleShapeDataViewModel.FabricPieceViewModel;
        var stitchDensityTo = singleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.StitchDensityTo;
        // The offset in cm becomes whole rows: rows per StitchDensityTo times the offset, rounded
        // half away from zero. With Rows 40, StitchDensityTo 10 and an offset of 2.6, 40 × 2.6 /
        // 10 = 10.4 gives 10 rows, and CalculatedOffsetInCm maps back to 10 × 10 / 40 = 2.5, the
        // length those rows cover.
        var rows = (double)fabricPieceViewModel.StitchDensityPatternViewModel.Rows;
        var offset = (int)Math.Round(rows * knittingRangePlacementDataViewModel.OffsetToReferencePoint / stitchDensityTo, MidpointRounding.AwayFromZero);
        knittingRangePlacementDataViewModel.OffsetStitchesToReferencePoint = offset;
        knittingRangePlacementDataViewModel.CalculatedOffsetInCm = (stitchDensityTo * offset) / rows;

        var singleShapeBusinessForGrading = Shaping.SingleShapeBusinessBaseInternal as SingleShapeBusinessForGrading;
        var singleShapeBusinessForLineShape = Shaping.SingleShapeBusinessBaseInternal as SingleShapeBusinessForLineShape;
        // The single shape owning the placement is then updated through whichever business
        // matched.
        singleShapeBusinessForGrading?.UpdateSingleShapeForGrading(singleShapeDataViewModel, true, false, false, null);
        singleShapeBusinessForLineShape?.UpdateSingeShapeForLineShape(singleShapeDataViewModel);
    }


}
