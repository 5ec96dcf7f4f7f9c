/*
 * Computes the knitting height of one knitting range placement in a line-shape shaping and
 * refreshes the owning single shape. CalculateHeightsForLineShape clears the placement's sub
 * heights and rebuilds one per sub item through CalculateSubitemHeight. It then combines them by
 * the range's factor and target stitch count into the placement's KnittingHeight. A range without
 * sub items takes its height from its own table item. UpdateSingeShapeForLineShape then refreshes
 * the single shape, skipped only for ranges without sub items when callHandler is false.
 */
using System.Linq;
using Phx.Components.Business.Base;
using Phx.Components.Business.LineShape;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.KnittingRange;

namespace Phx.Components.Business;

/// <summary>
/// Beinhaltet Logik und Anwendungsfunktionen einer Position einer Gestrickpartie/<see cref="ITableKnittingRangeViewModel"/>
/// einer Schnittteilgrössenposition/<see cref="ITableItemSingleShapeViewModel">SingleShape</see>
/// eines <see cref="ShapingLineShape">Strickmusters vom Typ Linien</see>.
/// </summary>
internal class KnittingRangePlacementBusinessForLineShape : KnittingRangePlacementBusinessBase, IKnittingRangePlacementBusinessForLineShape
{
    #region Lifecycle

    /// <inheritdoc cref="KnittingRangePlacementBusinessBase.KnittingRangePlacementBusinessBase"/>
    public KnittingRangePlacementBusinessForLineShape(ShapingLineShape shaping) : base(shaping)
    {

    }

    #endregion

    #region Properties

    /// <summary>
    /// Exposes the base shaping as a ShapingLineShape; the as cast yields null for any other type.
    /// </summary>
    public ShapingLineShape Shaping => base.Shaping as ShapingLineShape;

    #endregion

    /// <summary>
    /// Berechnet die Höhe einer Position einer Gestrickpartie.
    /// </summary>
    internal void CalculateHeightsForLineShape(IKnittingRangePlacementDataViewModel knittingRangePlacementDataViewModel, bool callHandler = true)
    {
        var singleShapeDataViewModel = knittingRangePlacementDataViewModel.TableItemPositionInfoBaseViewModel.SingleShapeDataViewModel;
        var fabricPieceViewModel = singleShapeDataViewModel.FabricPieceViewModel;
        var shapeCollectionDataViewModel = singleShapeDataViewModel.ShapeCollectionViewModel;
        var tableKnittingRangeViewModel = shapeCollectionDataViewModel.GradingDataViewModel.TableKnittingRangeViewModel;
        var linearHeight = shapeCollectionDataViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.StitchDensityTo;
        var tableItemKnittingRangeViewModel = knittingRangePlacementDataViewModel.KnittingRangeViewModel;

        // Index order fixes the order in which sub heights are added, which decides which one is
        // last and which ones are filled first below.
        var orderedSubItems = tableItemKnittingRangeViewModel.SubTableItemKnittingRangeCollection.OrderBy(item => item.Index).ToList();

        // Iterates a copy because RemoveSubKnittingRangeTypeHeight changes the collection;
        // clearing first keeps earlier results out of the sums.
        foreach (var kh in knittingRangePlacementDataViewModel.SubKnittingRangeTypeHeightsNew.ToList())
        {
            knittingRangePlacementDataViewModel.RemoveSubKnittingRangeTypeHeight(kh);
        }

        foreach (var subItem in orderedSubItems)
        {
            CalculateSubitemHeight(knittingRangePlacementDataViewModel, subItem);
        }

        if (orderedSubItems.Count > 0)
        {
            // These totals describe one iteration, the unit that the factor repeats.
            var perIterationHeight = knittingRangePlacementDataViewModel.SubKnittingRangeTypeHeightsNew.Sum(item => item.Height);
            var perIterationHeightInStitches = knittingRangePlacementDataViewModel.SubKnittingRangeTypeHeightsNew.Sum(item => item.HeightInStitches);
            var factor = tableItemKnittingRangeViewModel.Factor;
            // Inside placements walk the sub heights in reverse, changing which density is used
            // for factor zero and which sub heights are filled first.
            var heights = knittingRangePlacementDataViewModel.IsInside ? knittingRangePlacementDataViewModel.SubKnittingRangeTypeHeightsNew.Reverse() : knittingRangePlacementDataViewModel.SubKnittingRangeTypeHeightsNew;
            var subHeight = new KnittingHeight { Key = knittingRangePlacementDataViewModel.KnittingRangeTableItemKey };

            // Only when the target stitch height is unset, one iteration has no stitches (every
            // sub height has zero stitches) or the target is an exact multiple of one iteration's
            // stitches is the height a plain multiple.
            if (tableItemKnittingRangeViewModel.HeightInStitches == null || perIterationHeightInStitches == 0 || tableItemKnittingRangeViewModel.HeightInStitches % perIterationHeightInStitches == 0)
            {
                // A factor of zero still yields two stitch rows, converted with the density of the
                // last sub height in walking order, or the fabric piece's pattern density if that
                // item has none.
                if (factor == 0)
                {
                    var lastSubKnittingRangeTypeHeight = heights.Last().Key;
                    var density = (tableKnittingRangeViewModel.Items.First(itm => itm.Key.Equals(lastSubKnittingRangeTypeHeight)).StitchDensityViewModel ?? fabricPieceViewModel.StitchDensityPatternViewModel).Rows;
                    subHeight.HeightInStitches = 2;
                    subHeight.Height = linearHeight * subHeight.HeightInStitches / density;
                }
                else
                {
                    // Example: sub heights of 4 and 6 stitches give 10 per iteration; factor 3
                    // gives 30 stitches and three times the summed height.
                    var heightInStitches = perIterationHeightInStitches * factor;
                    var height = perIterationHeight * factor;

                    subHeight.HeightInStitches = heightInStitches;
                    subHeight.Height = height;
                }
            }
            else
            {
                // The target isn't a multiple of one iteration, so factor - 1 full iterations are
                // taken and the last is filled up to the target. Example: 10 stitches per
                // iteration, factor 3, target 25 collects 20 and leaves a rest of 5.
                var heightCollector = perIterationHeight * (factor - 1);
                var heightInStitchesCollector = perIterationHeightInStitches * (factor - 1);

                var heightInStitchesRest = tableItemKnittingRangeViewModel.HeightInStitches.Value - heightInStitchesCollector;

                foreach (var subKnittingRangeTypeHeight in heights)
                {
                    // Whole sub heights are taken while they fit; in the example the 4-stitch one
                    // fits, leaving 1.
                    if (heightInStitchesRest >= subKnittingRangeTypeHeight.HeightInStitches)
                    {
                        heightCollector += subKnittingRangeTypeHeight.Height;
                        heightInStitchesCollector += subKnittingRangeTypeHeight.HeightInStitches;
                        heightInStitchesRest -= subKnittingRangeTypeHeight.HeightInStitches;
                        continue;
                    }

                    // The first sub height that doesn't fit adds only the remaining stitches,
                    // converted with its own item's row density, and the walk stops; the example
                    // ends at 25 stitches.
                    var density = (tableKnittingRangeViewModel.Items.First(itm => itm.Key.Equals(subKnittingRangeTypeHeight.Key)).StitchDensityViewModel ?? fabricPieceViewModel.StitchDensityPatternViewModel).Rows;
                    var heightPart = heightInStitchesRest * linearHeight / density;

                    heightCollector += heightPart;
                    heightInStitchesCollector += heightInStitchesRest;
                    break;
                }

                subHeight.Height = heightCollector;
                subHeight.HeightInStitches = heightInStitchesCollector;
            }

            knittingRangePlacementDataViewModel.KnittingHeight = subHeight;
            Shaping.SingleShapeBusinessBaseInternal.UpdateSingeShapeForLineShape(singleShapeDataViewModel);
        }
        else
        {
            CalculateSubitemHeight(knittingRangePlacementDataViewModel, tableItemKnittingRangeViewModel, false);

            // callHandler only suppresses the single shape update in this branch.
            if (!callHandler) return;

            Shaping.SingleShapeBusinessBaseInternal.UpdateSingeShapeForLineShape(singleShapeDataViewModel);
        }
    }

    /// <summary>
    /// Stitch count defaults to 2 when unset; height is LinearHeightInCm if set, otherwise
    /// StitchDensityTo * stitches / Rows of the item's or fabric piece's density. Example: 10 * 4 /
    /// 20 gives 2. With forSubitems the result replaces the sub height with the same key, otherwise
    /// it becomes KnittingHeight.
    /// </summary>
    private void CalculateSubitemHeight(IKnittingRangePlacementDataViewModel knittingRangePlacementDataViewModel, ITableItemKnittingRangeViewModel tableItemKnittingRange, bool forSubitems = true)
    {
        var singleShapeDataViewModel = knittingRangePlacementDataViewModel.TableItemPositionInfoBaseViewModel.SingleShapeDataViewModel;
        var fabricPieceViewModel = singleShapeDataViewModel.FabricPieceViewModel;
        var linearHeight = singleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.StitchDensityTo;
        var density = (tableItemKnittingRange.StitchDensityViewModel ?? fabricPieceViewModel.StitchDensityPatternViewModel);

        int heightInStitches = tableItemKnittingRange.HeightInStitches ?? 2;

        var subHeight = new KnittingHeight
        {
            HeightInStitches = heightInStitches,
            Height = tableItemKnittingRange.LinearHeightInCm ?? (linearHeight * heightInStitches / density.Rows),
            Key = tableItemKnittingRange.Key
        };

        if (forSubitems)
        {
            foreach (var kh in knittingRangePlacementDataViewModel.SubKnittingRangeTypeHeightsNew)
            {
                // Only the first matching Key.Key is removed; breaking right after the removal
                // stops enumeration of the changed collection.
                if (kh.Key.Key != tableItemKnittingRange.Key.Key) continue;

                knittingRangePlacementDataViewModel.RemoveSubKnittingRangeTypeHeight(kh);
                break;
            }

            knittingRangePlacementDataViewModel.AddSubKnittingRangeTypeHeight(subHeight);
        }
        else
        {
            knittingRangePlacementDataViewModel.KnittingHeight = subHeight;
        }
    }
}
