/*
 * Private helpers for the intarsia border unit. They pick a knitting-element tile by attribute
 * with fallbacks, test whether a needle stitches on a given picture side, search nearby knit rows
 * for a yarn-carrier range with the same color, find the jacquard picture side last knitted at a
 * needle, and clear a border range's needle data. Rows are addressed by index into
 * patternDataByRowIndex, while the searches use visualRowNumber to limit how far they reach.
 * tilesOfKeCache, tablePlatingYc and tableJacquard are class fields shared by these methods, and
 * DeletePositions writes its result back into State.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Technic
{
    public partial class ProcessUnitIntarsiaBorder : ProcessUnitTechnicBase, IProcessUnitIntarsiaBorder, IProcessUnitTechnicBase, IProcessUnitBase
    {

        #region private methods

        /// <summary>
        /// Narrows the element's tiles by five attributes in a fixed order: side, layer, picture
        /// side, multigauge, carriage direction. At each step, a given value keeps the tiles that
        /// match it, and if none match, the tiles where that attribute is unset. A null value keeps
        /// only the tiles where it is unset. Example: side Front over tiles A(Front), B(unset),
        /// C(Back) keeps A; with no Front tile it keeps B.
        /// </summary>
        private KeTile GetTileFromKe(IRegionizedModuleData actKe, AttribSide? side, KwLayer? layer, JacquardPictureSide? pictureSide = null, AttribMultiGauge? mgProperty = null, CarriageDirection? carriageDirection = null, bool doGetDefault = true)
        {
            if (actKe == null)
            {
                return null;
            }

            List<KeTile> tilesOfKe;

            Guid keId = actKe.Id;
            // The tiles of an element id are read once over rows 0 to NrOfRows-1 and stored as a
            // new list. Later calls with the same id reuse the cached list instead of querying the
            // element again.
            lock (tilesOfKeCache)
            {
                if (!tilesOfKeCache.ContainsKey(keId))
                {
                    tilesOfKe = actKe.GetTilesOfKe(0, actKe.StateData.NrOfRows - 1).ToList();
                    lock (tilesOfKeCache)
                    {
                        tilesOfKeCache.Add(keId, new(tilesOfKe));
                    }
                }
                else
                {
                    tilesOfKe = tilesOfKeCache[keId];
                }
            }
            // A null or empty tile list returns null even when doGetDefault is true.
            if (tilesOfKe == null)
            {
                return null;
            }

            if (!tilesOfKe.Any())
            {
                return null;
            }
            else
            {
                List<KeTile> tilesOfKeSameAttrib;
                List<KeTile> tilesFiltered;

                // Holds the exact-match list from the most recent given attribute. It stays null
                // when all five attributes are null, so the default then falls to the element's
                // first tile.
                tilesOfKeSameAttrib = null;


                // Check if there are any tiles at the given position with the given attributes
                //
                // Side
                if (side != null)
                {
                    // A tile with no AttribValues has a null Side here, so it passes the unset
                    // filter but never matches a given side.
                    tilesOfKeSameAttrib = tilesOfKe.FindAll(e => e.AttribValues?.Side == side);
                    tilesFiltered = tilesOfKeSameAttrib.Any() ? (tilesOfKeSameAttrib) : (tilesOfKe.FindAll(e => e.AttribValues?.Side == null));
                }
                else
                {
                    tilesFiltered = tilesOfKe.FindAll(e => e.AttribValues?.Side == null);
                }


                // KwLayer
                if (layer != null)
                {
                    // From here on, a match on a given value also requires AttribValues to be
                    // present.
                    tilesOfKeSameAttrib = tilesFiltered.FindAll(e => e.AttribValues?.KwLayer != null && e.AttribValues.KwLayer == layer);
                    tilesFiltered = tilesOfKeSameAttrib.Any() ? (tilesOfKeSameAttrib) : tilesFiltered.FindAll(e => e.AttribValues?.KwLayer == null);
                }
                else
                {
                    tilesFiltered = tilesFiltered.FindAll(e => e.AttribValues?.KwLayer == null);
                }

                // JacquardPictureSide
                if (pictureSide != null)
                {
                    tilesOfKeSameAttrib = tilesFiltered.FindAll(e => e.AttribValues?.JacquardPictureSide != null && e.AttribValues.JacquardPictureSide == pictureSide);
                    tilesFiltered = tilesOfKeSameAttrib.Any() ? tilesOfKeSameAttrib : tilesFiltered.FindAll(e => e.AttribValues?.JacquardPictureSide == null);
                }
                else
                {
                    tilesFiltered = tilesFiltered.FindAll(e => e.AttribValues?.JacquardPictureSide == null);
                }

                // MultigaugeProperty
                if (mgProperty != null)
                {
                    tilesOfKeSameAttrib = tilesFiltered.FindAll(e => e.AttribValues?.MultigaugeProperty != null && e.AttribValues.MultigaugeProperty == mgProperty);
                    tilesFiltered = tilesOfKeSameAttrib.Any() ? (tilesOfKeSameAttrib) : tilesFiltered.FindAll(e => e.AttribValues?.MultigaugeProperty == null);
                }
                else
                {
                    tilesFiltered = tilesFiltered.FindAll(e => e.AttribValues?.MultigaugeProperty == null);
                }

                // CarriageDirection
                if (carriageDirection != null)
                {
                    // A tile matches when its Directions list contains the requested direction.
                    // The fallback keeps tiles with an empty list; tiles without AttribValues give
                    // null rather than 0 there, so they drop out at this step either way.
                    tilesOfKeSameAttrib = tilesFiltered.FindAll(e => e.AttribValues != null && e.AttribValues.Directions.Contains((CarriageDirection)carriageDirection));
                    tilesFiltered = tilesOfKeSameAttrib.Any() ? (tilesOfKeSameAttrib) : tilesFiltered.FindAll(e => e.AttribValues?.Directions.Count == 0);
                }
                else
                {
                    tilesFiltered = tilesFiltered.FindAll(e => e.AttribValues?.Directions.Count == 0);
                }


                // The first surviving tile wins, so tile order from the element decides ties.
                if (tilesFiltered.Any())
                {
                    // there was a tile with the given attributes evaluated 
                    return tilesFiltered.First();
                }
                else
                {
                    // there was no tile with the given attributes evaluated
                    // if there is a tile with the checked attributes, use this 
                    // else use first tile in list
                    if (doGetDefault)
                    {
                        // Later null-attribute filters can empty the list after an earlier exact
                        // match. Example: side Front matches only A, A has a layer set, and layer
                        // is null, so tilesFiltered becomes empty and A is returned from
                        // tilesOfKeSameAttrib.
                        if (tilesOfKeSameAttrib != null && tilesOfKeSameAttrib.Any())
                        {
                            return tilesOfKeSameAttrib.First();
                        }
                        else
                        {
                            return tilesOfKe.First();
                        }
                    }
                    else
                    {
                        return null;
                    }
                }
            }
        }

        /// <summary>
        /// Looks at the front bed for Front and the rear bed for Back. Stitch, CloseFromFront and
        /// ClosePulled count as stitches; any other action or picture side gives false.
        /// </summary>
        private bool IsStitchOfPictureSide(int rowIndex, int position, JacquardPictureSide pictureSide)
        {
            SortRowsPatternData actRow = this.patternDataByRowIndex[rowIndex];


            if (pictureSide == JacquardPictureSide.Front)
            {
                if (actRow.ndNaFront[position] == NeedleActionId.Stitch || actRow.ndNaFront[position] == NeedleActionId.CloseFromFront || actRow.ndNaFront[position] == NeedleActionId.ClosePulled)
                {
                    // IMG-10033: Stitch in front picture side
                    return true;
                }
            }

            if (pictureSide == JacquardPictureSide.Back)
            {
                if (actRow.ndNaRear[position] == NeedleActionId.Stitch || actRow.ndNaRear[position] == NeedleActionId.CloseFromFront || actRow.ndNaRear[position] == NeedleActionId.ClosePulled)
                {
                    // IMG-10033: Stitch in rear picture side
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Walks forward from the row after actRowIndex and returns true when a knit row within
        /// visualRowOffset visual rows holds a suitable range with the same single main color.
        /// nextRowIndex and ycRangeNext keep the last row and range looked at, even when the result
        /// is false. nextRowIndex stays -1 when actRowIndex is the last row.
        /// </summary>
        private bool FindNextRowWithColor(int actRowIndex, YcRangeInfo ycRangeAct, out int nextRowIndex, out YcRangeInfo ycRangeNext, int visualRowOffset = 1, bool isBinding = false)
        {
            SortRowsPatternData rowNext;

            ycRangeNext = null;
            nextRowIndex = -1;

            int actRowNumber = this.patternDataByRowIndex[actRowIndex].visualRowNumber;

            for (int indexRowNext = (actRowIndex + 1); indexRowNext < this.patternDataByRowIndex.Length; indexRowNext++)
            {

                rowNext = this.patternDataByRowIndex[indexRowNext];
                nextRowIndex = indexRowNext;



                // Example: current visual row 10 with offset 1 lets rows numbered 10 and 11 be
                // examined; the first row numbered 12 ends the search with false.
                if (rowNext.visualRowNumber - actRowNumber > visualRowOffset)
                {
                    return false;
                }
                // Non-knit rows are skipped but still count toward the visual-row limit checked
                // above.
                if (this.patternDataByRowIndex[nextRowIndex].isKnitRow)
                {
                    // Get the list of the next row
                    IList<YcRangeInfo> ycRangeInfoListNext = rowNext.ycRangesOfRow.ToList();

                    // Width checking Yarn Carrier as single colors => only with SingleYarnCarrier colors arrows should will be displayed
                    ycRangeNext = ycRangeInfoListNext.FirstOrDefault(entry => (entry.SingleMainYcColor == ycRangeAct.SingleMainYcColor));
                    
                    // A same-colored range with a direction decides at once. Outside binding mode,
                    // a range with the same direction or a different multigauge state gives false;
                    // in binding mode it gives true.
                    if (ycRangeNext?.Direction != null)
                    {
                        // single yc
                        if (isBinding == false)
                        {
                            // check/ dont's show arrow if both range have the same direction or differ in Mg 
                            if (ycRangeAct.Direction == ycRangeNext.Direction || ycRangeAct.IsMultigauge != ycRangeNext.IsMultigauge)
                            {
                                return false;
                            }
                        }
                        return true;
                    }
                    else
                    {
                        // Plating
                        var usedColorInfoAct = ycRangeAct.UsedColors
                            .Where(uc => ((Key16)uc.YcDefinitionColor).GetTableColorType() == TableColorTypes.PlatingYcColor);

                        // With no directed same-colored range, each plating color of the current
                        // range is split into its component colors via tablePlatingYc. A next-row
                        // range whose main color is one of these components and that runs in the
                        // same direction as the current range ends the search with the isBinding
                        // value. When none is found, the loop goes on to the next row.
                        foreach (var ycSingleWithColorAct in usedColorInfoAct.Select(uc2 => uc2.YcDefinitionColor).ToList())
                        {
                            IList<Key16> ycPlDefComponentColors = this.tablePlatingYc[(Key16)ycSingleWithColorAct].NonZeroYcColorKeys.ToList();

                            foreach (var ycSingleColorAnd in ycPlDefComponentColors)
                            {
                                // check if actColor is an AND with a component of next for displaying
                                if (ycRangeInfoListNext.Any(ycrNext => ycrNext.SingleMainYcColor == ycSingleColorAnd.Key && ycrNext.Direction == ycRangeAct.Direction))
                                {
                                    return isBinding;
                                }
                            }
                        }
                    }
                }

            }
            // Reached only when the array ends before the visual-row limit with no deciding row.
            return false;
        }

        /// <summary>
        /// Mirror of FindNextRowWithColor walking backwards. prevRowIndex stays -1 when actRowIndex
        /// is 0, because the loop does not run.
        /// </summary>
        private bool FindPrevRowWithColor(int actRowIndex, YcRangeInfo ycRangeAct, out int prevRowIndex, out YcRangeInfo ycRangePrev, int visualRowOffset = 1, bool isBinding = false)
        {
            ycRangePrev = null;
            prevRowIndex = -1;

            int actRowNumber = this.patternDataByRowIndex[actRowIndex].visualRowNumber;

            for (int indexRowPrev = (actRowIndex - 1); indexRowPrev >= 0; indexRowPrev--)
            {

                SortRowsPatternData rowPrev = this.patternDataByRowIndex[indexRowPrev];
                prevRowIndex = indexRowPrev;

                int visualRowNumber = rowPrev.visualRowNumber;


                // Example: current visual row 10 with offset 1 stops with false at the first
                // earlier row numbered 8.
                if ((actRowNumber - visualRowNumber) > visualRowOffset)
                {
                    return false;
                }
                if (this.patternDataByRowIndex[prevRowIndex].isKnitRow)
                {
                    // Get the list of the prev row
                    IList<YcRangeInfo> ycRangeInfoListPrev = rowPrev.ycRangesOfRow.ToList();

                    // Width checking Yarn Carrier as single colors => only with SingleYarnCarrier colors arrows should will be displayed
                    ycRangePrev = ycRangeInfoListPrev.FirstOrDefault(entry => (entry.SingleMainYcColor == ycRangeAct.SingleMainYcColor));

                    if (ycRangePrev?.Direction != null)
                    {
                        // single yc
                        if (isBinding == false)
                        {
                            // check/ dont's show arrow if both range have the same direction or differ in Mg 
                            if (ycRangeAct.Direction == ycRangePrev.Direction || ycRangeAct.IsMultigauge != ycRangePrev.IsMultigauge)
                            {
                                return false;
                            }
                        }
                        return true;
                    }
                    else
                    {
                        // Plating

                        var usedColorInfoAct = ycRangeAct.UsedColors
                            .Where(uc => ((Key16)uc.YcDefinitionColor).GetTableColorType() == TableColorTypes.PlatingYcColor);

                        // Unlike the forward search, a component color in the previous row matches
                        // in any direction, since only SingleMainYcColor is compared.
                        foreach (var ycSingleWithColorAct in usedColorInfoAct.Select(uc2 => uc2.YcDefinitionColor).ToList())
                        {
                            IList<Key16> ycPlDefComponentColors = this.tablePlatingYc[(Key16)ycSingleWithColorAct].NonZeroYcColorKeys.ToList();

                            foreach (var ycSingleColorAnd in ycPlDefComponentColors)
                            {
                                // check if actColor is an AND with a component of prev for displaying
                                if (ycRangeInfoListPrev.Any(ycrPrev => (ycrPrev.SingleMainYcColor == ycSingleColorAnd.Key)))
                                {
                                    return isBinding;
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// The first earlier knit row that knits at pos on either bed decides the result. Knit rows
        /// that do not knit at pos are passed over, and when no such row exists, pictureSide stays
        /// null.
        /// </summary>
        private void CheckJacquardAtPosInPrevRow(int actRowIndex, int pos, out JacquardPictureSide? pictureSide)
        {
            pictureSide = null; // default: knit reverse

            for (var rowIndexPrev = (actRowIndex - 1); rowIndexPrev >= 0; rowIndexPrev--)
            {
                if (!this.patternDataByRowIndex[rowIndexPrev].isKnitRow)
                {
                    continue; // search for next row with knit action
                }

                // PA.8099.005084: Knitting is FrontRear
                if (((this.patternDataByRowIndex[rowIndexPrev].ndNaFront[pos]).IsKnitting()) || 
                    ((this.patternDataByRowIndex[rowIndexPrev].ndNaRear[pos]).IsKnitting()))
                {
                    var jacquardAtPosElement = this.patternDataByRowIndex[rowIndexPrev].ndJacKey[pos];
                    // A key of 0 or less means there is no jacquard at this needle. The table is
                    // indexed with the unflagged key.
                    if (jacquardAtPosElement.Key > 0)
                    {
                        // take the transition from the found element
                        // if there is a jacquard
                        ITableItemRefJacquard jacq = this.tableJacquard[jacquardAtPosElement.UnFlaggedKey];
                        pictureSide = jacq.PictureSide; // knit picture side
                        
                        return;
                    }

                    // The deciding row has no jacquard, so the search stops here with null instead
                    // of looking further back.
                    return; // no jacquard in element

                }
            }
        }

        /// <summary>
        /// Clears the needles in [FeedSpan.Start, FeedSpan.Start + FeedSpan.Count) of the row whose
        /// uid is originalRowId. Example: Start 20 and Count 5 clear needles 20 to 24. Needle
        /// actions become Not, color, yarn-carrier and element keys become empty, and the tile
        /// offsets become 0.
        /// </summary>
        private void DeletePositions(BorderRangeInfo actBorderRange)
        {
            var rowData = State.GetRowByUid(actBorderRange.originalRowId);

            // Writeable arrays are taken for nine needle data kinds; all nine are changed in one
            // loop and then stored back together.
            var ndNaFront = rowData.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
            var ndNaRear = rowData.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
            var ndCiFront = rowData.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
            var ndCiRear = rowData.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
            var ndYcDefinitionColorKeyFront = rowData.GetOrDefault<INeedleDataYcDefinitionColorKeyFront>(NeedleDataKind.YcDefinitionColorKeyFront).GetWriteable();
            var ndYcDefinitionColorKeyRear = rowData.GetOrDefault<INeedleDataYcDefinitionColorKeyRear>(NeedleDataKind.YcDefinitionColorKeyRear).GetWriteable();
            var ndKeKey = rowData.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).GetWriteable();
            var ndTileX = rowData.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX).GetWriteable();
            var ndTileY = rowData.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY).GetWriteable();

            for (var ne = actBorderRange.FeedSpan.Start; ne < (actBorderRange.FeedSpan.Start + actBorderRange.FeedSpan.Count); ne++)
            {
                ndNaFront[ne] = NeedleActionId.Not;
                ndNaRear[ne] = NeedleActionId.Not;
                ndCiFront[ne] = Key16.Empty;
                ndCiRear[ne] = Key16.Empty;
                ndYcDefinitionColorKeyFront[ne] = Key16.Empty;
                ndYcDefinitionColorKeyRear[ne] = Key16.Empty;
                ndKeKey[ne] = KeKey16.Empty;
                ndTileX[ne] = 0;
                ndTileY[ne] = 0;
            }

            // Each array is written back with Set after the loop, so the row holds the cleared
            // values for every kind.
            rowData.Set(NeedleDataKind.NeedleActionFront, ndNaFront);
            rowData.Set(NeedleDataKind.NeedleActionRear, ndNaRear);
            rowData.Set(NeedleDataKind.ColorIndexFront, ndCiFront);
            rowData.Set(NeedleDataKind.ColorIndexRear, ndCiRear);
            rowData.Set(NeedleDataKind.YcDefinitionColorKeyFront, ndYcDefinitionColorKeyFront);
            rowData.Set(NeedleDataKind.YcDefinitionColorKeyRear, ndYcDefinitionColorKeyRear);
            rowData.Set(NeedleDataKind.KeKey, ndKeKey);
            rowData.Set(NeedleDataKind.KeOffsetX, ndTileX);
            rowData.Set(NeedleDataKind.KeOffsetY, ndTileY);



            // Multigauge ranges also run DeleteTransitionFineToCoarse over the same span. The out
            // flags and the ref row id, which starts at int.MaxValue, are not used afterwards.
            if (actBorderRange.isMultigauge)
            {
                var rowIdMultigaugeStart = int.MaxValue;
                DeleteTransitionFineToCoarse(
                    originalRowId: actBorderRange.originalRowId,
                    isMultigauge: actBorderRange.isMultigauge,
                    neStart: actBorderRange.FeedSpan.Start,
                    nrOfNe: actBorderRange.FeedSpan.Count,
                    matchFlags: out var freezedNeedles,
                    clearMatchFlags: out var clearNeedles,
                    transitionRowID: ref rowIdMultigaugeStart
                );
            }
        }
        #endregion

    }
}
