/*
 * Computes the knitting heights of a knitting range placement for grading, in cm and in rows, for
 * the shape size of the placement's single shape. CalculateHeightsForGrading clears and rebuilds
 * the per-subtype heights in Index order through CalculateSubitemHeight. When the range has
 * subtypes and no linear height, it then repeats their combined height by a factor to form the
 * placement's KnittingHeight; otherwise CalculateSubitemHeight computes that height from the range
 * itself. CalculateSubitemHeight turns one of three inputs into a KnittingHeight: a fixed height,
 * a size-specific measurement or formula plus any dimensioning correction, or a row count. Rows
 * and cm are converted with a stitch density's Rows over the grading's StitchDensityTo.
 */
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.Business.Base;
using Phx.Components.Business.Grading;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.KnittingRange;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FabricPiece;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchDensity;

namespace Phx.Components.Business;

internal class KnittingRangePlacementBusinessForGrading : KnittingRangePlacementBusinessBase, IKnittingRangePlacementBusinessForGrading
{
    public KnittingRangePlacementBusinessForGrading(ShapingGrading shaping)
            : base(shaping)
    {
    }

    public new ShapingGrading Shaping
    {
        get { return base.Shaping as ShapingGrading; }
    }

    /// <summary>
    /// callHandler only governs the update at the very end; the composite branch below updates and
    /// returns regardless of it.
    /// </summary>
    internal void CalculateHeightsForGrading(IKnittingRangePlacementDataViewModel knittingRangePlacementDataViewModel, bool callHandler = true)
    {
        ISingleShapeDataViewModel singleShapeDataViewModel = knittingRangePlacementDataViewModel.TableItemPositionInfoBaseViewModel.SingleShapeDataViewModel;
        var shapeSizeViewModel = singleShapeDataViewModel.ShapeSizeDataViewModel;
        ITableItemFabricPieceViewModel fabricPieceViewModel = singleShapeDataViewModel.FabricPieceViewModel;
        IShapeCollectionViewModel shapeCollectionViewModel = singleShapeDataViewModel.ShapeCollectionViewModel;
        ITableKnittingRangeViewModel tableKnittingRangeViewModel = shapeCollectionViewModel.GradingDataViewModel.TableKnittingRangeViewModel;
        var stitchDensityTo = shapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.StitchDensityTo;
        ITableItemKnittingRangeViewModel tableItemKnittingRange = knittingRangePlacementDataViewModel.KnittingRangeViewModel;

        // Subtypes are handled in ascending Index, so their heights are added in that order.
        var subKnittingRangeTypesOrdered = tableItemKnittingRange.SubTableItemKnittingRangeCollection
            .OrderBy(item => item.Index).ToList();

        // Existing sub heights are removed over a copied list, so the rebuild starts from an empty
        // collection; the measurement and row paths of CalculateSubitemHeight add entries without
        // checking for an existing one.
        foreach (var headToRemove in knittingRangePlacementDataViewModel.SubKnittingRangeTypeHeightsNew.ToList())
        {
            knittingRangePlacementDataViewModel.RemoveSubKnittingRangeTypeHeight(headToRemove);
        }
        foreach (var subKnittingRangeType in subKnittingRangeTypesOrdered)
        {
            CalculateSubitemHeight(knittingRangePlacementDataViewModel, subKnittingRangeType);
        }

        if (subKnittingRangeTypesOrdered.Count > 0)
        {
            if (tableItemKnittingRange.LinearHeightInCm == null)
            {
                // The summed subtype heights form one repeat unit; for example, subtypes of 1.5
                // cm/6 rows and 0.5 cm/2 rows give 2 cm and 8 rows.
                var minHeight = knittingRangePlacementDataViewModel.SubKnittingRangeTypeHeightsNew.Sum(item => item.Height);
                var minHeightInStitches = knittingRangePlacementDataViewModel.SubKnittingRangeTypeHeightsNew.Sum(item => item.HeightInStitches);
                // The table's Factor is the repeat count unless the height is set by a measurement
                // or formula, in which case it is derived below.
                int factor = tableItemKnittingRange.Factor;
                var restHeight = 0d;

                // For inside placements the sub heights are walked in reverse. This changes which
                // subtype counts as last and which ones are added first when filling the rest.
                var knittingHeightsOrdered = knittingRangePlacementDataViewModel.IsInside ? knittingRangePlacementDataViewModel.SubKnittingRangeTypeHeightsNew.Reverse() : knittingRangePlacementDataViewModel.SubKnittingRangeTypeHeightsNew;

                // The result carries the placement's knitting range key, not a subtype key.
                var entryKey = new KnittingHeight { Key = knittingRangePlacementDataViewModel.KnittingRangeTableItemKey };

                var isHeightByMeasurmentOrFormula = Shaping.KnittingRangeBusinessInternal.IsHeightByMeasurmentOrFormula(tableItemKnittingRange);
                if (isHeightByMeasurmentOrFormula)
                {
                    // A formula takes precedence over a measurement when both are set.
                    ITableItemRefMeasurementOrFormulaBaseViewModel measurementOrFormula1 = tableItemKnittingRange.HeightByMeasurementViewModel;
                    if (tableItemKnittingRange.HeightByFormulaViewModel != null)
                    {
                        measurementOrFormula1 = tableItemKnittingRange.HeightByFormulaViewModel;
                    }

                    // The length is picked for the single shape's size by Id; First throws if that
                    // size has no entry.
                    var knittingRangeHeight = measurementOrFormula1.SizeSpecificMeasurementOrFormulaCollection.First(itm => itm.ShapeSizeDataViewModel.Id == shapeSizeViewModel.Id).LengthInCm;

                    // As many whole repeats as fit, plus the leftover length: a 25 cm height with
                    // a 6 cm unit gives factor 4 and a rest of 1 cm.
                    factor = false /* tableItemKnittingRange.KnittingRangeEnd == KnittingRangeEnd.measurement (other version) */ ? (int)Math.Ceiling(knittingRangeHeight / minHeight) : (int)Math.Floor(knittingRangeHeight / minHeight);
                    restHeight = knittingRangeHeight - (minHeight * factor);
                }

                // Reached when the height is not by measurement or formula, so the table's Factor
                // is applied to the repeat unit as it is.
                if (!isHeightByMeasurmentOrFormula || false /* tableItemKnittingRange.KnittingRangeEnd == KnittingRangeEnd.measurement (other version) */
                                                    || false /* tableItemKnittingRange.KnittingRangeEnd == KnittingRangeEnd.measurementFloor (other version) */)
                {
                    var heightInCm = minHeight * factor;
                    var heightInStitches = minHeightInStitches * factor;
                    // With a factor of 0 the range would be empty, so it is given two rows. Those
                    // rows use the stitch density of the last subtype in walking order, or else
                    // the fabric piece's pattern density; with Rows 40 and StitchDensityTo 10 that
                    // is 10 × 2 / 40 = 0.5 cm.
                    if (factor == 0)
                    {
                        var lastSubKnittingRangeTypeHeight = knittingHeightsOrdered.Last().Key;
                        var stitchDensityViewModel = tableKnittingRangeViewModel.Items.First(itm => itm.Key.Equals(lastSubKnittingRangeTypeHeight)).StitchDensityViewModel ?? fabricPieceViewModel.StitchDensityPatternViewModel;
                        var heightPerRowInCm = stitchDensityViewModel.Rows;
                        entryKey.HeightInStitches = 2;
                        entryKey.Height = stitchDensityTo * entryKey.HeightInStitches / heightPerRowInCm;
                    }
                    else if ((heightInStitches % 2 > 0) && tableItemKnittingRange.IsRoundedOnTours && isHeightByMeasurmentOrFormula)
                    {
                        heightInStitches--;
                        var lastSubKnittingRangeTypeHeight = knittingHeightsOrdered.Last().Key;
                        var stitchDensityViewModel = tableKnittingRangeViewModel.Items.First(itm => itm.Key.Equals(lastSubKnittingRangeTypeHeight)).StitchDensityViewModel ?? fabricPieceViewModel.StitchDensityPatternViewModel;
                        var heightPerRowInCm = stitchDensityViewModel.Rows;
                        heightInCm -= (stitchDensityTo / heightPerRowInCm);
                        entryKey.HeightInStitches = heightInStitches;
                        entryKey.Height = heightInCm;
                    }
                    else
                    {
                        // Otherwise the scaled repeat unit is used directly: factor 3 with a 2
                        // cm/8 row unit gives 6 cm and 24 rows.
                        entryKey.HeightInStitches = heightInStitches;
                        entryKey.Height = heightInCm;
                    }
                }
                else
                {
                    // Measurement or formula case: start from the whole repeats, then add subtype
                    // heights in walking order while the leftover length still covers each one,
                    // stopping at the first that does not fit.
                    var heightInCm = minHeight * factor;
                    var heightInStitches = minHeightInStitches * factor;
                    foreach (var subKnittingRangeTypeHeight in knittingHeightsOrdered)
                    {
                        // Example: a rest of 1 cm with subtypes of 0.8 and 0.5 cm adds the 0.8 cm
                        // one, leaves 0.2 cm, then stops at the 0.5 cm one.
                        if (restHeight >= subKnittingRangeTypeHeight.Height)
                        {
                            heightInCm += subKnittingRangeTypeHeight.Height;
                            heightInStitches += subKnittingRangeTypeHeight.HeightInStitches;
                            restHeight -= subKnittingRangeTypeHeight.Height;
                        }
                        else
                        {
                            if (false /* tableItemKnittingRange.KnittingRangeEnd == KnittingRangeEnd.restMod2 (other version) */)
                            {
                                var factor1 = tableItemKnittingRange.IsRoundedOnTours ? 2 : 1;
                                var stitchDensityViewModel = tableKnittingRangeViewModel.Items.First(itm => itm.Key.Equals(subKnittingRangeTypeHeight.Key)).StitchDensityViewModel ?? fabricPieceViewModel.StitchDensityPatternViewModel;
                                var heightPerRowInCm = stitchDensityViewModel.Rows;
                                var stitchesForTheRestHeight = (int)Math.Round(((restHeight + heightInCm) * heightPerRowInCm) / stitchDensityTo / factor1, MidpointRounding.AwayFromZero) * factor1 - heightInStitches;
                                if (heightInStitches == 0 && stitchesForTheRestHeight < 1)
                                {
                                    stitchesForTheRestHeight = 2;
                                }
                                var restHeightInCm = (stitchesForTheRestHeight * stitchDensityTo) / heightPerRowInCm;
                                heightInCm += restHeightInCm;
                                heightInStitches += stitchesForTheRestHeight;
                            }
                            else if (false /* tableItemKnittingRange.KnittingRangeEnd == KnittingRangeEnd.rest (other version) */)
                            {
                                heightInCm += subKnittingRangeTypeHeight.Height;
                                heightInStitches += subKnittingRangeTypeHeight.HeightInStitches;
                            }
                            else if (false /* tableItemKnittingRange.KnittingRangeEnd == KnittingRangeEnd.measurementRest (other version) */ && heightInStitches == 0)
                            {
                                heightInStitches = 2;
                                var stitchDensityViewModel = tableKnittingRangeViewModel.Items.First(itm => itm.Key.Equals(subKnittingRangeTypeHeight.Key)).StitchDensityViewModel ?? fabricPieceViewModel.StitchDensityPatternViewModel;
                                var heightPerRowInCm = stitchDensityViewModel.Rows;
                                heightInCm += (2 * stitchDensityTo / heightPerRowInCm);
                            }
                            break;
                        }
                    }
                    entryKey.Height = heightInCm;
                    entryKey.HeightInStitches = heightInStitches;
                }
                // The composite result replaces KnittingHeight, and the single shape is updated
                // before returning, so the callHandler check below is not reached.
                knittingRangePlacementDataViewModel.KnittingHeight = entryKey;
                Shaping.SingleShapeBusinessBaseInternal.UpdateSingleShapeForGrading(singleShapeDataViewModel, true, false, false, null);
                return;
            }
            else
            {
                // A linear height on the range overrides its subtypes; the range's own height is
                // written to KnittingHeight.
                CalculateSubitemHeight(knittingRangePlacementDataViewModel, tableItemKnittingRange, false);
            }
        }
        else
        {
            // Without subtypes, the range's own height becomes KnittingHeight.
            CalculateSubitemHeight(knittingRangePlacementDataViewModel, tableItemKnittingRange, false);
        }

        if (callHandler)
        {
            Shaping.SingleShapeBusinessBaseInternal.UpdateSingleShapeForGrading(singleShapeDataViewModel, true, false, false, null);
        }
    }

    /// <summary>
    /// Builds one KnittingHeight from a knitting range table item and stores it either among the
    /// placement's sub heights (forSubitems) or as its KnittingHeight. Nothing changes when a
    /// measurement-based range has neither measurement nor formula, or when a row-based range has
    /// no row count.
    /// </summary>
    private void CalculateSubitemHeight(IKnittingRangePlacementDataViewModel knittingRangePlacementDataViewModel, ITableItemKnittingRangeViewModel tableItemKnittingRange, bool forSubitems = true)
    {
        ISingleShapeDataViewModel singleShapeDataViewModel = knittingRangePlacementDataViewModel.TableItemPositionInfoBaseViewModel.SingleShapeDataViewModel;
        var shapeSizeViewModel = singleShapeDataViewModel.ShapeSizeDataViewModel;
        ITableItemFabricPieceViewModel fabricPieceViewModel = singleShapeDataViewModel.FabricPieceViewModel;
        IShapeCollectionViewModel shapeCollectionViewModel = singleShapeDataViewModel.ShapeCollectionViewModel;

        KnittingHeight knittingHeight;

        // When both a linear cm height and a row count are set, they are taken as given, with no
        // conversion or rounding.
        if (tableItemKnittingRange.LinearHeightInCm != null && tableItemKnittingRange.HeightInStitches != null)
        {
            knittingHeight = new KnittingHeight
            {
                Height = (double)tableItemKnittingRange.LinearHeightInCm,
                HeightInStitches = (int)tableItemKnittingRange.HeightInStitches,
                Key = tableItemKnittingRange.Key
            };
            if (forSubitems)
            {
                // Any sub height with the same key is replaced; the loop breaks right after the
                // removal so the collection is not enumerated after it changed.
                foreach (var item in knittingRangePlacementDataViewModel.SubKnittingRangeTypeHeightsNew)
                {
                    var cur = item;
                    if (cur.Key.Key == tableItemKnittingRange.Key.Key)
                    {
                        knittingRangePlacementDataViewModel.RemoveSubKnittingRangeTypeHeight(cur);
                        break;
                    }
                }
                knittingRangePlacementDataViewModel.AddSubKnittingRangeTypeHeight(knittingHeight);
            }
            else
            {
                knittingRangePlacementDataViewModel.KnittingHeight = knittingHeight;
            }
        }
        else
        {
            var stitchDensityTo = shapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.StitchDensityTo;
            if (Shaping.KnittingRangeBusinessInternal.IsHeightByMeasurmentOrFormula(tableItemKnittingRange))
            {
                ITableItemStitchDensityViewModel stitchDensityViewModel = tableItemKnittingRange.StitchDensityViewModel ?? fabricPieceViewModel.StitchDensityPatternViewModel;
                var isDependentOnFormula = false;
                ITableItemRefMeasurementOrFormulaBaseViewModel measurementOrFormula = tableItemKnittingRange.HeightByMeasurementViewModel;
                if (tableItemKnittingRange.HeightByFormulaViewModel != null)
                {
                    isDependentOnFormula = true;
                    measurementOrFormula = tableItemKnittingRange.HeightByFormulaViewModel;
                }

                if (measurementOrFormula == null)
                {
                    return;
                }
                // A dimensioning row applies if it belongs to this fabric piece, matches the
                // formula-or-measurement choice and references the same object; its per-size
                // correction in cm is added to the length.
                var dimensioning = shapeCollectionViewModel.GradingDataViewModel.TableDimensioningViewModel.Items.FirstOrDefault(itm => itm.FabricPieceViewModel == fabricPieceViewModel
                                                                                                                                            && itm.IsDependentOnFormula == isDependentOnFormula
                                                                                                                                            && (itm.FormulaViewModel == measurementOrFormula || itm.MeasurementViewModel == measurementOrFormula));

                // Here the size entry is matched by reference, not by Id; First throws when none
                // exists.
                var height = measurementOrFormula.SizeSpecificMeasurementOrFormulaCollection.First(itm => itm.ShapeSizeDataViewModel == shapeSizeViewModel).LengthInCm;
                if (dimensioning != null)
                {
                    var correction = dimensioning.SizeSpecificDimensioningCollection.First(itm => itm.ShapeSizeDataViewModel == shapeSizeViewModel).CorrectionInCm;
                    height += correction;
                }

                // A correction can make the height negative; it is clamped to zero, which yields
                // zero rows.
                if (height < 0)
                {
                    height = 0;
                }

                // Cm to rows uses the range's stitch density, or the fabric piece's pattern
                // density when none is set. Example: 7.3 cm at Rows 30 and StitchDensityTo 10
                // gives 21.9, rounded to 22 rows; 7.0 cm gives 21, which rounding on tours lifts
                // to 22.
                var heightInStitches = (int)Math.Round(height * stitchDensityViewModel.Rows / stitchDensityTo, MidpointRounding.AwayFromZero);
                if (tableItemKnittingRange.IsRoundedOnTours)
                {
                    if (heightInStitches % 2 != 0)
                    {
                        heightInStitches++;
                    }
                }

                // The cm height is recomputed from the rows so it matches what is knitted: 22 × 10
                // / 30 ≈ 7.33 cm.
                var heightInCm = (double)(heightInStitches * stitchDensityTo) / stitchDensityViewModel.Rows;
                knittingHeight = new KnittingHeight { Height = heightInCm, HeightInStitches = heightInStitches, Key = tableItemKnittingRange.Key };
                // Unlike the fixed-height branch, this adds without removing an older entry for
                // the same key; CalculateHeightsForGrading clears the list beforehand.
                if (forSubitems)
                {
                    knittingRangePlacementDataViewModel.AddSubKnittingRangeTypeHeight(knittingHeight);
                }
                else
                {
                    knittingRangePlacementDataViewModel.KnittingHeight = knittingHeight;
                }
            }
            else
            {
                if (tableItemKnittingRange.HeightInStitches == null)
                {
                    return;
                }

                // Row-only ranges are converted with the fabric piece's pattern density, not the
                // range's own density: 12 rows at Rows 40 and StitchDensityTo 10 give 3 cm.
                var stitchDensityViewModel = fabricPieceViewModel.StitchDensityPatternViewModel;

                var heightInStitches = (int)tableItemKnittingRange.HeightInStitches;

                knittingHeight = new KnittingHeight
                {
                    Height = (double)heightInStitches * stitchDensityTo / stitchDensityViewModel.Rows,
                    HeightInStitches = heightInStitches,
                    Key = tableItemKnittingRange.Key
                };

                if (forSubitems)
                {
                    knittingRangePlacementDataViewModel.AddSubKnittingRangeTypeHeight(knittingHeight);
                }
                else
                {
                    knittingRangePlacementDataViewModel.KnittingHeight = knittingHeight;
                }
            }
        }
    }


}
