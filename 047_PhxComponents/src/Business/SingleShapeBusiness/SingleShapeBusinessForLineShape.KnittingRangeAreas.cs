/*
 * Turns knitting-range areas of a line shape into grading ranges row by row. Valid areas are
 * gathered from main shape lines, free marks and the origin mark point, then sorted by their
 * starting row. The next intersection position gives the next row where an inactive area begins or
 * an active area ends. Processing then appends ranges from the top area up to that row, continuing
 * after rows the result already covers.
 */
using Phx.Components.Business.LineShape;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Business.SingleShapeBusiness
{
    internal partial class SingleShapeBusinessForLineShape : SingleShapeBusinessBase, ISingleShapeBusinessForLineShape
    {
        /// <summary>
        /// Returns the lower of the first start row of any area not yet active and one past the
        /// smallest last row among active areas; int.MaxValue when both sets are empty. Example:
        /// inactive areas start at 40 and 45, active ones end at 29 and 50, giving min(40, 30) =
        /// 30.
        /// </summary>
        private int GetNextIntersectionPositionForLineShape(List<KnittingRangeArea> knittingRangeAreaList, List<KnittingRangeArea> activeKnittingRangeAreas)
        {
            int punctualKnittingEdge;
            // With no inactive areas left, MaxValue lets the active areas' end decide alone.
            if (!knittingRangeAreaList.Except(activeKnittingRangeAreas).Any())
            {
                punctualKnittingEdge = int.MaxValue;
            }
            else
            {
                punctualKnittingEdge =
                    (from kra in knittingRangeAreaList.Except(activeKnittingRangeAreas)
                     select kra.Areas.First().Value.FirstSpecificRow)
                     .Min();
            }
            // The +1 makes the result the first row after an active area finishes.
            int punctualKnittingEnd = activeKnittingRangeAreas.Any() ?
                (from kra in activeKnittingRangeAreas
                 select kra.Areas.Last().Value.LastSpecificRow).Min() + 1 :
                int.MaxValue;

            return Math.Min(punctualKnittingEdge, punctualKnittingEnd);
        }

        /// <summary>
        /// Main lines are visited in SortIndex order per shape element; null or invalid areas are
        /// dropped from all three sources.
        /// </summary>
        private List<KnittingRangeArea> GetRawKnittingRangesAreaListForlineShape()
        {
            List<KnittingRangeArea> knittingRangeAreaList = new List<KnittingRangeArea>();
            foreach (var sh in SingleShapeDataViewModel.ShapeElementCollection)
            {
                foreach (var lne in sh.TableItemShapeLineCollection.Where(itm => itm.IsMainLine).OrderBy(itm => itm.SortIndex))
                {
                    foreach (var kkp in lne.KnittingRangePlacementCollection)
                    {
                        KnittingRangeArea kkrArea = GetKnittingRangeAreaForPlacementDataForLineShape(kkp);
                        if (kkrArea != null && kkrArea.IsValid)
                        {
                            knittingRangeAreaList.Add(kkrArea);
                        }
                    }
                }
            }
            foreach (var mrk in SingleShapeDataViewModel.FreeTableItemShapeMarkCollection)
            {
                foreach (var kkp in mrk.KnittingRangePlacementCollection)
                {
                    KnittingRangeArea kkrArea = GetKnittingRangeAreaForPlacementDataForLineShape(kkp);
                    if (kkrArea != null && kkrArea.IsValid)
                    {
                        knittingRangeAreaList.Add(kkrArea);
                    }
                }
            }
            if (SingleShapeDataViewModel.BaseShapeElementDataViewModel.OriginShapeMarkPointViewModel != null)
            {
                foreach (var kkp in SingleShapeDataViewModel.BaseShapeElementDataViewModel.OriginShapeMarkPointViewModel.KnittingRangePlacementCollection)
                {
                    KnittingRangeArea kkrArea = GetKnittingRangeAreaForPlacementDataForLineShape(kkp);
                    if (kkrArea != null && kkrArea.IsValid)
                    {
                        knittingRangeAreaList.Add(kkrArea);
                    }
                }
            }
            // Every kept area needs at least one entry in Areas for First() to succeed; OrderBy is
            // stable, so areas with equal start rows keep their collection order.
            return (from item in knittingRangeAreaList select item).OrderBy(item => item.Areas.First().Value.FirstSpecificRow).ToList();
        }

        /// <summary>
        /// Adds ranges only below actPos, and never overlaps rows already in the result, so callers
        /// can call it repeatedly with increasing positions.
        /// </summary>
        private void ProcessKnittingRangeAreaForLineShape(KnittingRangeArea knittingRangeAreaOnTop, int actPos, List<GradingCalculationKnittingRanges> result)
        {
            foreach (var ae in knittingRangeAreaOnTop.Areas.OrderBy(a => a.Value.FirstSpecificRow))
            {
                // Entries are sorted by start row, so once one starts at or past actPos none later
                // can contribute.
                if (ae.Value.FirstSpecificRow >= actPos)
                {
                    break;
                }
                // Starts one past the highest row already covered, or at the entry's own start if
                // later. Example: result ends at row 19, entry starts at 15, so rows begin at 20;
                // with an empty result, the entry start is used.
                int firstRowToAdd = Math.Max(result.Any() ? result.Max(a => a.LastSpecificRow) + 1 : 0, ae.Value.FirstSpecificRow);
                if (ae.Value.LastSpecificRow >= firstRowToAdd)
                {
                    // Entries without their own stitch density fall back to the fabric piece's
                    // pattern density.
                    var density = ae.Value.StitchDensity ?? SingleShapeDataViewModel.FabricPieceViewModel.StitchDensityPatternViewModel;
                    // An entry reaching actPos is cut to end at actPos - 1. Example: rows 20..35
                    // with actPos 30 become 20..29, height 10.
                    if (ae.Value.LastSpecificRow + 1 > actPos)
                    {
                        GradingCalculationKnittingRanges toAdd = new GradingCalculationKnittingRanges(
                            firstRowToAdd,
                            actPos - 1,
                            density,
                            ae.Value.ZIndex,
                            ae.Value.KnittingRangePlacementDataViewModel)
                        { KnittingRangeType = ae.Value.KnittingRangeType, HeightInStitches = actPos - firstRowToAdd };

                        result.Add(toAdd);
                        break;
                    }
                    else
                    {
                        // Height counts rows inclusively: rows 20..25 give 6.
                        GradingCalculationKnittingRanges toAdd = new GradingCalculationKnittingRanges(
                            firstRowToAdd,
                            ae.Value.LastSpecificRow,
                            density,
                            ae.Value.ZIndex,
                            ae.Value.KnittingRangePlacementDataViewModel)
                        { KnittingRangeType = ae.Value.KnittingRangeType, HeightInStitches = ae.Value.LastSpecificRow - firstRowToAdd + 1 };

                        result.Add(toAdd);
                    }
                }
            }
        }

        /// <summary>
        /// Runs the line-shape knitting range calculation with both flags set to true.
        /// </summary>
        private void CalculateKnittingRanges()
        {
            GetKnittingRangesForLineShape(true, true);
        }
    }
}
