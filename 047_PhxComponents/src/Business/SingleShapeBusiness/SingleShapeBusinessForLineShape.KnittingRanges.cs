/*
 * Turns the line shape's knitting range areas into ordered knitting ranges and places them in
 * centimetres. A sweep down the rows keeps the areas that cover the current position and lets the
 * one with the highest ZIndex win, handing each finished or outranked winner to
 * ProcessKnittingRangeAreaForLineShape together with the shared result list. The swept ranges are
 * then cut into stitch density areas that span the whole piece and carry cm offsets, and those
 * areas convert rows into cm for both the ranges and the source areas. Optionally the ranges
 * become per-placement stepping arrays in the view data, and range attributes are created.
 */
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Business.Base;
using Phx.Components.Business.LineShape;
using Phx.Components.Data;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.Base.Table.Node;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchDensity;

namespace Phx.Components.Business.SingleShapeBusiness
{
    #region usings

    #endregion

    internal partial class SingleShapeBusinessForLineShape : SingleShapeBusinessBase, ISingleShapeBusinessForLineShape, IShapingBusinessForLineShapeBase,
        IShapingBusinessBase, ISingleShapeBusinessBase
    {
        /// <summary>
        /// Returns the stitch density areas, not the swept ranges; the ranges in result are only
        /// filled and annotated in place. The two flags switch the optional view data and attribute
        /// steps at the end.
        /// </summary>
        private IList<GradingCalculationKnittingRanges> GetKnittingRangesForLineShape(bool createRangeAttributes, bool generateViewData)
        {
            List<KnittingRangeArea> rawKnittingRangeAreas = GetRawKnittingRangesAreaListForlineShape();
            // A separate list, because the sweep removes finished areas from rawKnittingRangeAreas
            // while the cm and view data steps still need every area.
            List<KnittingRangeArea> visibleKnittingRangeAreas = rawKnittingRangeAreas.ToList();
            var result = new List<GradingCalculationKnittingRanges>();

            if (rawKnittingRangeAreas.Any())
            {
                var actPos = rawKnittingRangeAreas[0].Areas.First().Value.FirstSpecificRow; // starting position for areas segmentation
                var activeKnittingRangeAreas = new List<KnittingRangeArea>();
                KnittingRangeArea activeArea = null;
                // Area count before any removal; the loop below stops once that many areas have
                // been removed.
                int initCount = rawKnittingRangeAreas.Count;

                // i advances only inside the removal loop, once per finished area, so the sweep
                // ends when every area is consumed or when no next position exists.
                for (int i = 0; i != initCount;)
                {
                    /* PROZESS 1:
                     * generiert aus alle verfügbaren KnittingRangeAreas die aktuelle kleinste Bereichsfläche, in welcher sich ein Schwerpunkt befindet.
                     * Prüft bei mehreren Bereichen im Bereich Zindex.
                     */
                    if (activeArea == null)
                    {
                        // Filtere Bereiche ob sie an derzeitiger Stelle beginnen
                        var fac = rawKnittingRangeAreas.Where(kra => kra.Areas.First().Value.FirstSpecificRow == actPos); //Pos soll erfüllt sein
                        // Phase 1 runs only while there is no winner: it takes every area starting
                        // at the current position, picks a winner and jumps ahead without retiring
                        // anything.
                        activeKnittingRangeAreas.AddRange(fac);
                        // Winner is the first area in list order whose ZIndex equals the maximum,
                        // so on ties the earlier added area wins.
                        activeArea = activeKnittingRangeAreas.FirstOrDefault(area => area.ZIndex == activeKnittingRangeAreas.Max(a => a.ZIndex));
                        // The continue skips phase 2, so areas are only retired on a later pass at
                        // the new position.
                        actPos = GetNextIntersectionPositionForLineShape(rawKnittingRangeAreas, activeKnittingRangeAreas);
                        //Bleibt im Zyklus P1
                        continue;
                    }
                    //PROZESS 2:

                    foreach (var kra in activeKnittingRangeAreas.Where(kra => kra.Areas.Last().Value.LastSpecificRow + 1 <= actPos).ToList())
                    {
                        //Sollte eine Bereichsfläche nicht mehr benötigt werden (mit Schwerpunkt)
                        if (System.Object.ReferenceEquals(kra, activeArea))
                        {
                            //Verarbeitung der Bereichsfläche in Strickbereiche ganz am ende
                            ProcessKnittingRangeAreaForLineShape(activeArea, actPos, result);

                            // Once the winner ends before actPos it has been processed up to
                            // actPos and is dropped from both lists; the highest ZIndex among the
                            // remaining active areas takes over, and with none left activeArea
                            // stays null so the next pass runs phase 1.
                            activeArea = null;
                            activeKnittingRangeAreas.Remove(kra);
                            rawKnittingRangeAreas.Remove(kra);

                            if (activeKnittingRangeAreas.Any())
                            {
                                activeArea = activeKnittingRangeAreas.FirstOrDefault(area => area.ZIndex == activeKnittingRangeAreas.Max(a => a.ZIndex));
                            }
                        }
                        else
                        {
                            // Areas that end without being the winner are dropped and produce no
                            // range of their own here.
                            activeKnittingRangeAreas.Remove(kra);
                            rawKnittingRangeAreas.Remove(kra);
                        }

                        i++;
                    }

                    //Hol dir neue Areas mit Beginn in aktueller Position
                    var newActiveKnittingRangeAreas = rawKnittingRangeAreas.Where(kra => kra.Areas.First().Value.FirstSpecificRow == actPos).ToList();

                    //Asks if any new Area fulfils the criteria.
                    if (newActiveKnittingRangeAreas.Any())
                    {
                        // Falls ein hinzugefügter Bereich die momentane Gewinnerfläche ZIndex-mäßig "überschreibt" soll der letzte Bereich beendet werden
                        if (activeArea != null && newActiveKnittingRangeAreas.Max(kra => kra.ZIndex) > activeArea.ZIndex)
                        {
                            // Only a strictly higher ZIndex cuts the current winner off at actPos;
                            // with an equal ZIndex the earlier area keeps winning. Example: A
                            // covers rows 1..50 at ZIndex 0 and B rows 11..30 at ZIndex 1; if the
                            // sweep stops at 11, A is processed up to 11 and B wins, while A stays
                            // active and can win again after B ends.
                            ProcessKnittingRangeAreaForLineShape(activeArea, actPos, result);
                        }

                        activeKnittingRangeAreas.AddRange(newActiveKnittingRangeAreas);
                        activeArea = activeKnittingRangeAreas.FirstOrDefault(area => area.ZIndex == activeKnittingRangeAreas.Max(a => a.ZIndex));
                    }

                    //Im nachfolgenden wird der Algorithmus geschlossen
                    actPos = GetNextIntersectionPositionForLineShape(rawKnittingRangeAreas, activeKnittingRangeAreas);
                    // int.MaxValue means there is no further position, which ends the sweep
                    // whatever the value of i.
                    if (actPos.Equals(int.MaxValue))
                    {
                        break;
                    }
                }
            }

            // Density areas must exist, with their cm offsets, before any row can be converted to
            // cm below.
            IList<GradingCalculationKnittingRanges> shapeRefStitchDensityAreasBase = GetStitchDensityAreasForLineShape(result, SingleShapeDataViewModel);

            // Sets StartYInCm and EndYInCm on the ranges, which GenerateLineShapeViewData reads,
            // so this call has to come first.
            CalculateKnittingRangesInCm(shapeRefStitchDensityAreasBase, visibleKnittingRangeAreas, result);

            //<section> Prozess 3 Viewdata Kandidat
            if (generateViewData)
            {
                GenerateLineShapeViewData(visibleKnittingRangeAreas, result);
            }
            //</section>

            if (createRangeAttributes)
            {
                CreateRangeAttributes(result);
            }

            return shapeRefStitchDensityAreasBase;
        }

        /// <summary>
        /// Splits the piece's row span into consecutive density areas: stretches where a swept
        /// range sets its own stitch density get that density, and the rest fall back to the
        /// piece's StitchDensityPatternViewModel. Each area then gets a cm start and end, stacked
        /// in list order.
        /// </summary>
        private IList<GradingCalculationKnittingRanges> GetStitchDensityAreasForLineShape(IList<GradingCalculationKnittingRanges> result,
            ISingleShapeDataViewModel singleShapeDataViewModel)
        {
            var newResult = new List<GradingCalculationKnittingRanges>();

            if (!result.Any())
            {
                // With no swept ranges, one area with the piece density covers the grading point
                // span, but only if the line table has items; otherwise the list stays empty and
                // every later cm lookup yields 0.
                if (singleShapeDataViewModel.TableShapeLineViewModel.Items.Any())
                {
                    // Top is one below the smallest grading point Y and bottom the largest.
                    // Example: Y from 0 to 99 gives rows 1..99 with height 99.
                    var top = singleShapeDataViewModel.FabricPieceViewModel.GetGradingPoints()
                        .Min(gp => gp.GetRefPositionInfoBaseVm(singleShapeDataViewModel.ShapeSizeDataViewModel).DataItem.AbsolutePositionInStitches.Y) + 1;
                    var bottom = singleShapeDataViewModel.FabricPieceViewModel.GetGradingPoints()
                        .Max(gp => gp.GetRefPositionInfoBaseVm(singleShapeDataViewModel.ShapeSizeDataViewModel).DataItem.AbsolutePositionInStitches.Y);

                    //Create DummyArea
                    var dummy = new GradingCalculationKnittingRanges(top, bottom, SingleShapeDataViewModel.FabricPieceViewModel.StitchDensityPatternViewModel, 0, null)
                    {
                        HeightInStitches = bottom - top + 1
                    };

                    newResult.Add(dummy);
                }
            }
            else
            {
                var pieceTop = singleShapeDataViewModel.FabricPieceViewModel.GetGradingPoints()
                    .Min(gp => gp.GetRefPositionInfoBaseVm(singleShapeDataViewModel.ShapeSizeDataViewModel).DataItem.AbsolutePositionInStitches.Y) + 1;
                var pieceBottom = singleShapeDataViewModel.FabricPieceViewModel.GetGradingPoints()
                    .Max(gp => gp.GetRefPositionInfoBaseVm(singleShapeDataViewModel.ShapeSizeDataViewModel).DataItem.AbsolutePositionInStitches.Y);

                var patternTop = pieceTop;
                // patternTop is the first row not yet emitted, patternBottom the last row of the
                // previous range, and lastDensity the density of the open stretch from patternTop.
                var patternBottom = 0;

                var currentDensity = singleShapeDataViewModel.FabricPieceViewModel.StitchDensityPatternViewModel;

                // the density that should be assigned to the next pattern
                var lastDensity = currentDensity;

                // Example with piece rows 1..100, default density D and one range 11..30 with
                // density E: it does not start at patternTop 1, no gap split happens because
                // lastDensity is still D, and D differs from E, so 1..10 is emitted with D and the
                // stretch reopens at 11 with E; after the loop 11..30 is emitted with E, and the
                // final block adds 31..100 with D.
                foreach (var range in result)
                {
                    // we found the matching range entry, so update density
                    if (range.FirstSpecificRow == patternTop && range.StitchDensity != null)
                    {
                        // A range starting exactly at the open stretch lends it its own density; a
                        // null density keeps the previous one.
                        lastDensity = range.StitchDensity;
                    }

                    // check if there was a gap between range entries
                    if (range.FirstSpecificRow > patternBottom + 1 && currentDensity != lastDensity)
                    {
                        // we found a gap between grading points, both mits a different density, and therefore need to separate them
                        // create a new density entry between the two areas with the first areas density
                        var newStitchArea = new GradingCalculationKnittingRanges(
                            patternTop,
                            patternBottom,
                            lastDensity,
                            0,
                            null);
                        newStitchArea.HeightInStitches = newStitchArea.LastSpecificRow - newStitchArea.FirstSpecificRow + 1;

                        newResult.Add(newStitchArea);

                        // restore default density
                        lastDensity = currentDensity;
                        // The gap rows from patternBottom + 1 onward then join a default density
                        // stretch.
                        patternTop = patternBottom + 1;
                    }

                    // A density change at a range's first row closes the open stretch on the row
                    // just before it.
                    if (lastDensity != range.StitchDensity)
                    {
                        var newStitchArea = new GradingCalculationKnittingRanges(
                            patternTop,
                            range.FirstSpecificRow - 1,
                            lastDensity,
                            0,
                            null);
                        newStitchArea.HeightInStitches = newStitchArea.LastSpecificRow - newStitchArea.FirstSpecificRow + 1;

                        newResult.Add(newStitchArea);

                        lastDensity = range.StitchDensity;
                        patternTop = range.FirstSpecificRow;
                    }

                    patternBottom = range.LastSpecificRow;
                }

                //Im Falle dass unseren letzten erkannten Bereich mit unserer gridspitze schließen könnten wir folgenden Block verwenden
                if (patternBottom != pieceBottom && currentDensity != lastDensity)
                {
                    // A non-default stretch that stops short of the piece bottom is closed at the
                    // last range's row, so the remaining rows can take the default density.
                    var newStitchArea = new GradingCalculationKnittingRanges(
                       patternTop,
                       patternBottom,
                       lastDensity,
                       0,
                       null);
                    newStitchArea.HeightInStitches = newStitchArea.LastSpecificRow - newStitchArea.FirstSpecificRow + 1;

                    newResult.Add(newStitchArea);

                    patternTop = patternBottom + 1;
                }

                //Für den Fall dass der letzte Bereich schon bis zur Gridspitze geht
                var newStitchArea2 = new GradingCalculationKnittingRanges(
                       patternTop,
                       pieceBottom,
                       currentDensity,
                       0,
                       null);
                newStitchArea2.HeightInStitches = newStitchArea2.LastSpecificRow - newStitchArea2.FirstSpecificRow + 1;

                // Added unconditionally, so this branch yields at least one area, running from
                // patternTop to the piece bottom with the default density.
                newResult.Add(newStitchArea2);
            }

            double? startCm = null;
            foreach (var range in newResult.Where(r => r.LastSpecificRow > 0))
            {
                // Areas ending at a positive row are laid out in order: the first starts at
                // (FirstSpecificRow - 1) rows scaled by StitchDensityTo / Rows, and each later one
                // starts where the previous ended. Example: StitchDensityTo 10 and Rows 40 give
                // area 1..10 the span 0 to 2.5 cm and area 11..30 the span 2.5 to 7.5 cm.
                range.StartYInCm = startCm ?? singleShapeDataViewModel.StitchDensityTo * (range.FirstSpecificRow - 1) / range.StitchDensity.Rows;
                range.EndYInCm = range.StartYInCm + singleShapeDataViewModel.StitchDensityTo * range.HeightInStitches / range.StitchDensity.Rows;
                startCm = range.EndYInCm;
            }

            // Areas ending at row 0 or less are stacked upward from the first positive area's
            // start, or from 0 when there is none; walking them reversed places the last one in
            // the list directly above that start, and each earlier one above it.
            startCm = newResult.FirstOrDefault(a => a.LastSpecificRow > 0) != null ? newResult.First(a => a.LastSpecificRow > 0).StartYInCm : 0.0;

            foreach (var range in newResult.Where(r => r.LastSpecificRow <= 0).Reverse())
            {
                range.EndYInCm = startCm.Value;
                range.StartYInCm = range.EndYInCm - singleShapeDataViewModel.StitchDensityTo * range.HeightInStitches / range.StitchDensity.Rows;
                startCm = range.StartYInCm;
            }

            return newResult;
        }

        /// <summary>
        /// Calculates length asborder of the used kniting ranges.
        /// </summary>
        private void CalculateKnittingRangesInCm(IList<GradingCalculationKnittingRanges> stitchDensityAreas, List<KnittingRangeArea> originList,
            IList<GradingCalculationKnittingRanges> result)
        {
            // Area entries get their cm span from the same density lookup used for the ranges
            // below.
            foreach (var knittingRangeArea in originList)
            {
                foreach (var gkr in knittingRangeArea.Areas)
                {
                    gkr.Value.StartYInCm = GetAbsoluteCmPositionYForStitchPosition(gkr.Value.FirstSpecificRow - 1, stitchDensityAreas);
                    gkr.Value.EndYInCm = GetAbsoluteCmPositionYForStitchPosition(gkr.Value.LastSpecificRow, stitchDensityAreas);
                }
            }

            foreach (var gkr in result)
            {
                // Like the areas, a range starts at the row before FirstSpecificRow, so its cm span
                // covers the full first row, as its stitch stepping does.
                gkr.StartYInCm = GetAbsoluteCmPositionYForStitchPosition(gkr.FirstSpecificRow - 1, stitchDensityAreas);
                gkr.EndYInCm = GetAbsoluteCmPositionYForStitchPosition(gkr.LastSpecificRow, stitchDensityAreas);
            }
        }

        /// <summary>
        /// returns the absolute Y position in cm for the given stitch row.
        /// </summary>
        private double GetAbsoluteCmPositionYForStitchPosition(int stitchPositionY, IList<GradingCalculationKnittingRanges> stitchDensityAreas)
        {
            // Takes the first density area whose rows include the given row and adds the rows past
            // its first row, scaled by StitchDensityTo / Rows, to its StartYInCm. A row outside
            // every area, such as row 0 when the areas begin at row 1, yields 0.
            double factor = SingleShapeDataViewModel.StitchDensityTo;

            // ReSharper disable once AssignNullToNotNullAttribute
            GradingCalculationKnittingRanges area = stitchDensityAreas.FirstOrDefault(a => a.FirstSpecificRow <= stitchPositionY && !(a.LastSpecificRow < stitchPositionY));

            if (area == null)
            {
                return 0;
            }

            double steppingRows = area.StitchDensity.Rows;

            // Example: area starting at row 11 and 2.5 cm with StitchDensityTo 10 and Rows 40
            // gives row 20 the value 2.5 + 10 * 9 / 40 = 4.75.
            return area.StartYInCm + factor * (stitchPositionY - area.FirstSpecificRow) / steppingRows;
        }

        /// <summary>
        /// returns the absolute X position in cm for the given stitch position.
        /// </summary>
        private double GetAbsoluteCmPositionXForStitchPosition(int stitchPositionY, int stitchPositionX, IList<GradingCalculationKnittingRanges> stitchDensityAreas)
        {
            double factor = SingleShapeDataViewModel.StitchDensityTo;

            // The row only selects the density; X is measured from stitch 0 and scaled by
            // StitchDensityTo / Needles, using the first area when the row lies outside all areas
            // and 0 when there are none.
            GradingCalculationKnittingRanges area = stitchDensityAreas.FirstOrDefault(a => a.FirstSpecificRow <= stitchPositionY && !(a.LastSpecificRow < stitchPositionY));

            if (area == null)
            {
                if (stitchDensityAreas.Any())
                {
                    area = stitchDensityAreas.First();
                }
                else
                {
                    return 0;
                }
            }

            double steppingNeedles = area.StitchDensity.Needles;

            return factor * stitchPositionX / steppingNeedles;
        }

        /// <summary>
        /// Attach ViewData to Result
        /// </summary>
        private void GenerateLineShapeViewData(List<KnittingRangeArea> originList, List<GradingCalculationKnittingRanges> result)
        {
            // For each source area fills its placement raster with the start row and cm and with
            // steppings: parallel arrays of keys, cm lengths and stitch counts, each step measured
            // from the end of the previous one.
            foreach (var knittingRangeArea in originList)
            {
                IKnittingRangePlacementDataViewModel placement = knittingRangeArea.KnittingRangePlacementDataViewModel;
                IKnittingRangePlacementRasterDataViewModel placeD = placement.KnittingRangePlacementRasterDataViewModel;

                //Set start Position On Y Axis
                placeD.YPositionInCm = knittingRangeArea.Start;
                // The row before the first row, in line with spans starting at the end of row
                // FirstSpecificRow - 1.
                placeD.YPositionInStitches = knittingRangeArea.Areas.First().Value.FirstSpecificRow - 1;
                // First swept range carrying this area's placement Id; null means no swept range
                // belongs to this placement.
                var GKR = result.FirstOrDefault(a => a.KnittingRangePlacementDataViewModel.Id == knittingRangeArea.KnittingRangePlacementDataViewModel.Id);

                //Kein Bereich mit speziellem Strickmuster
                if (GKR == null)
                {
                    // Without own ranges the whole area becomes a single step of its summed
                    // heights, keyed with Key16.Empty.
                    placeD.YSteppingsInStitches = new int[] { knittingRangeArea.Areas.Sum(a => a.Value.HeightInStitches) };
                    placeD.YSteppingsInCm = new double[] { knittingRangeArea.Areas.Sum(a => a.Value.HeightInCm) };
                    //Achtung, falls Rapports ohne Maschen vorhanden, dieses workaround setzen.
                    placeD.KnittingRangeTableItemKeys = new Key16[] { Key16.Empty };
                }
                else
                {
                    var keys = new List<Key16>();
                    var yCm = new List<double>();
                    var ySt = new List<int>();

                    int oldStPos = placeD.YPositionInStitches;
                    double oldCmPos = placeD.YPositionInCm;
                    // started tells whether the first own range begins at the area's first row; if
                    // not, an empty-key lead-in step is inserted to reach it.
                    bool started = GKR.FirstSpecificRow == knittingRangeArea.Areas.First().Value.FirstSpecificRow;
                    int end = knittingRangeArea.Areas.Last().Value.LastSpecificRow;
                    var end2 = knittingRangeArea.End;
                    // Example: area rows 1..50, own range 11..30 with key K, then a foreign range
                    // 31..60: the steps become Empty 10, K 20 and Empty 20 stitches, with cm
                    // lengths taken from the ranges' StartYInCm and EndYInCm and the area's End.
                    foreach (var GR in result.Where(a => a.LastSpecificRow > placeD.YPositionInStitches))
                    {
                        if (GR.KnittingRangePlacementDataViewModel.Id.Equals(knittingRangeArea.KnittingRangePlacementDataViewModel.Id))
                        {
                            if (!started)
                            {
                                keys.Add(Key16.Empty);
                                yCm.Add(GR.StartYInCm - oldCmPos);
                                // Both running totals advance to the start of this range after
                                // the lead-in stepping.
                                oldCmPos = GR.StartYInCm;
                                ySt.Add(GR.FirstSpecificRow - 1 - oldStPos);
                                oldStPos = GR.FirstSpecificRow - 1;
                            }

                            keys.Add(GR.KnittingRangeType.Key);
                            yCm.Add(GR.EndYInCm - oldCmPos);
                            ySt.Add(GR.LastSpecificRow - oldStPos);
                            oldCmPos = GR.EndYInCm;
                            oldStPos = GR.LastSpecificRow;
                            started = true;
                            // Reaching the area's last row closes its steppings.
                            if (GR.LastSpecificRow == end)
                            {
                                break;
                            }
                        }
                        else
                        {
                            // A foreign range adds no step itself, but the next own range needs a
                            // lead-in again; once a foreign range reaches or passes the area's
                            // last row, an empty-key step up to end and End finishes the area.
                            started = false;
                            if (GR.LastSpecificRow >= end)
                            {
                                keys.Add(Key16.Empty);
                                yCm.Add(end2 - oldCmPos);
                                ySt.Add(end - oldStPos);
                                break;
                            }
                        }
                    }

                    placeD.KnittingRangeTableItemKeys = keys.ToArray();
                    placeD.YSteppingsInCm = yCm.ToArray();
                    placeD.YSteppingsInStitches = ySt.ToArray();
                }
            }
        }
    }
}
