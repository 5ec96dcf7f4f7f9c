namespace Phx.Components.Business
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Text;
    using Phx.Components.Data;
    using Phx.Components.Data.PatternData.Shape;
    using Phx.Components.Data.PatternData.Tables;
    using Phx.Components.Business;

    internal partial class ConvertGradingToLineShape : IConvertGradingToLineShape
    {
        /// <summary>
        ///   If a key of the grading point has been changed we need to adjust the grading table points too.
        /// </summary>
        /// <param name="shapeData"></param>
        /// <param name="gradingPointKeyMapping"></param>
        private static void SubstituteGradingPointKeysForControlDimensioning(IShapeCollection shapeData, Dictionary<Key16, Key16> gradingPointKeyMapping)
        {
            // Iterates over a snapshot (ToList) because entries are removed from
            // TableControlDimensioning inside the loop; removing from the live collection would
            // invalidate the enumeration.
            foreach (var gradingTablePoint in shapeData.Grading.TableControlDimensioning.ToList()) // foreach gradable line
            {
                // Keys not present in the mapping are left unchanged, so only grading points whose
                // key was replaced during the conversion are redirected.
                if (gradingPointKeyMapping.ContainsKey(gradingTablePoint.StartGradingPointKey))
                {
                    gradingTablePoint.StartGradingPointKey = gradingPointKeyMapping[gradingTablePoint.StartGradingPointKey];
                }

                if (gradingPointKeyMapping.ContainsKey(gradingTablePoint.EndGradingPointKey))
                {
                    gradingTablePoint.EndGradingPointKey = gradingPointKeyMapping[gradingTablePoint.EndGradingPointKey];
                }

                // Runs after the remapping, so an entry is kept only if both of its mapped keys
                // exist in TableGradingPoint; an entry pointing to a point missing from the table
                // is dropped.
                if (!shapeData.Grading.TableGradingPoint.ContainsKey(gradingTablePoint.StartGradingPointKey)
                    || !shapeData.Grading.TableGradingPoint.ContainsKey(gradingTablePoint.EndGradingPointKey))
                {
                    /* There are grading table points without start or end grading point anyway, so we can remove them. (see #13366). After this
                     * step, everything should be fine. The start and end grading point problem seems to come from the initialization above.
                     * 
                     * This is only a workaround for the inner initialization problem!
                     */
                    shapeData.Grading.TableControlDimensioning.Remove(gradingTablePoint);
                }

                // An entry whose start and end resolve to the same key measures a point against
                // itself and is removed. The same entry can reach both Remove calls; the second
                // one then finds nothing to remove.
                if (gradingTablePoint.StartGradingPointKey.Key == gradingTablePoint.EndGradingPointKey.Key)
                {
                    shapeData.Grading.TableControlDimensioning.Remove(gradingTablePoint);
                }
            }
        }

        /// <summary>
        /// Adapts the placements of the knitting ranges based on the provided placement and 
        /// knitting range data. Modifies the heights and other properties of the knitting 
        /// ranges in the knitting range table.
        /// </summary>
        /// <param name="knittingRangeTable">
        /// The table reference containing all knitting range entries, which will be modified 
        /// based on the provided rasterized data.
        /// </param>
        /// <param name="knittingRangePlacementList">
        /// A list that mapping  all key mappings created due to new knitting range placements on the same shape or different shapes
        /// to avoid multiple usage of the same knitting range (would raise an error).
        /// </param>
        /// <param name="knittingRangePlacementData">
        /// The placement data containing information such as the key reference to the knitting 
        /// range, sub-knitting ranges, and their respective heights.
        /// </param>
        /// <param name="convertedKnittingRanges">Knitting ranges of this shape, which already have been adopted to another placement</param>
        private static void AdaptKnittingRanges(
            ITableRefKnittingRange knittingRangeTable,
            List<KnittingRangePlacement> knittingRangePlacementList,
            IKnittingRangePlacementData knittingRangePlacementData,
            ISingleShapeData singleShape,
            HashSet<UInt16> convertedKnittingRanges)
        {
            // Stays empty unless this placement reuses a range already converted for the shape; it
            // maps old table keys to the copied main and sub range keys.
            var keyMapping = new Dictionary<Key16, Key16>();
            var knittingRangeTableItem = knittingRangeTable[knittingRangePlacementData.KnittingRangeTableItemKey];
            var rasterData = knittingRangePlacementData.KnittingRangePlacementRasterData;

            // Without raster steppings or raster keys there is nothing to fit the heights to, so
            // the table is left untouched, including the Factor adjustment below.
            if (rasterData.YSteppingsInStitches == null || rasterData.KnittingRangeTableItemKeys == null)
            {
                return;
            }

            // Adjust the Factor on the KnittingRangeTableItem
            if (!knittingRangeTableItem.IsSubItem &&
                (knittingRangeTableItem.HeightInStitches != null) &&
               !(knittingRangeTable.GetSubItems(knittingRangeTableItem.Key.GetKnittingRangeTypeMainNumber()).Any()))
            {
                // For a main range without sub items the Factor is the stitch height itself, so
                // both values are kept equal.
                if (knittingRangeTableItem.HeightInStitches.Value != knittingRangeTableItem.Factor)
                    knittingRangeTableItem.Factor = knittingRangeTableItem.HeightInStitches.Value;
            }
            else
            {
                // For sub items, each Factor mirrors its own HeightInStitches; items without a
                // fixed height keep their Factor.
                foreach (ITableItemRefKnittingRange item in knittingRangeTable.GetSubItems(knittingRangeTableItem.Key.GetKnittingRangeTypeMainNumber()))
                {
                    if (item.HeightInStitches != null && item.HeightInStitches.Value != item.Factor)
                        item.Factor = item.HeightInStitches.Value;
                }
            }

            // check if the knitting range has already been converted, use already converted knitting ranges instead
            if (convertedKnittingRanges.All(kr => kr != knittingRangeTableItem.Key.Key))
            {
                #region Adapt the KnittingRangeTable to the knitting ranges placed on the drawing

                // mark this knitting range as being already converted for this shape
                convertedKnittingRanges.Add(knittingRangeTableItem.Key.Key);

                // prepare the knitting range table item for custom height
                knittingRangeTableItem.IsRoundedOnTours = false;

                // if no knittingRange sub type key is used we have a simple selection
                if (!knittingRangePlacementData.SubKnittingRangeTypeHeightsNew.Any())
                {
                    // remove connections to formula and measurement when heights of the knitting range are given by the user
                    if (knittingRangeTableItem.HeightByFormulaKey != null)
                        knittingRangeTableItem.HeightByFormulaKey = null;
                    // Clearing the formula and measurement links makes the placement height the
                    // only source of the range height; otherwise they could recompute and
                    // overwrite it.
                    if (knittingRangeTableItem.HeightByMeasurementKey != null)
                        knittingRangeTableItem.HeightByMeasurementKey = null;

                    // set the heights from the knitting range placement
                    // if no user defined height is given we have no factor and use the simple height value
                    knittingRangeTableItem.Factor = knittingRangePlacementData.Height.HeightInStitches;
                    knittingRangeTableItem.HeightInStitches = knittingRangePlacementData.Height.HeightInStitches;
                }
                // the selected knitting range is a "knittingRange and subKnittingRangeType" selection
                else
                {
                    // Sum of the sub range heights, one repeat of the pattern. Example: sub
                    // heights 4 and 6 give 10.
                    int totalHeigthFactor = knittingRangePlacementData.SubKnittingRangeTypeHeightsNew.Select(kh => kh.HeightInStitches).Sum();

                    // modify the heights of the sub knitting range table items
                    foreach (var kh in knittingRangePlacementData.SubKnittingRangeTypeHeightsNew)
                    {
                        var subKnittingRange = knittingRangeTable[kh.Key];
                        // A sub range that already has a fixed height is not overwritten, so the
                        // first placement that sets it wins.
                        if (subKnittingRange.HeightInStitches != null) continue;

                        // remove connections to formula and measurement when heights of the knitting range are given by the user
                        if (subKnittingRange.HeightByFormulaKey != null)
                            subKnittingRange.HeightByFormulaKey = null;
                        if (subKnittingRange.HeightByMeasurementKey != null)
                            subKnittingRange.HeightByMeasurementKey = null;

                        // prepare the knitting range table item for custom height
                        knittingRangeTableItem.IsRoundedOnTours = false;

                        // set the heights from the knitting range placement
                        subKnittingRange.Factor = kh.HeightInStitches;
                        subKnittingRange.HeightInStitches = kh.HeightInStitches;
                    }

                    // here we modify the main knitting Range table item to have no fixed vertical height
                    // remove connections to formula and measurement when heights of the knitting range are given by the user
                    if (knittingRangeTableItem.HeightByFormulaKey != null)
                        knittingRangeTableItem.HeightByFormulaKey = null;
                    if (knittingRangeTableItem.HeightByMeasurementKey != null)
                        knittingRangeTableItem.HeightByMeasurementKey = null;

                    // set heights from knitting range placement
                    if (totalHeigthFactor > 0 && knittingRangePlacementData.Height.HeightInStitches % totalHeigthFactor == 0)
                    {
                        knittingRangeTableItem.HeightInStitches = null;
                        knittingRangeTableItem.Factor = knittingRangePlacementData.Height.HeightInStitches / totalHeigthFactor;
                    }
                    else
                    {
                        // Otherwise the fixed height is the raster sum and Factor is the repeat
                        // count rounded up. Example: raster sum 25 with repeat 10 gives Factor 3
                        // and height 25. A zero repeat falls back to Factor 1, which avoids
                        // dividing by zero.
                        knittingRangeTableItem.Factor = totalHeigthFactor > 0 ? (int)Math.Ceiling(rasterData.YSteppingsInStitches.Sum() / (double)totalHeigthFactor) : 1;
                        knittingRangeTableItem.HeightInStitches = rasterData.YSteppingsInStitches.Sum();
                    }
                }

                #endregion
            }
            else
            {
                #region Define altered knitting range copy because the copy has already been done, so we can use the new knitting ranges

                var subRangeElements = knittingRangeTable.Where(kr => kr.IsSubItem && kr.Key.GetKnittingRangeTypeMainNumber() == knittingRangeTableItem.Key.GetKnittingRangeTypeMainNumber());
                // With no fixed height, the effective height is the sum of the sub heights times
                // the repeat count. This matches how it is stored at 166.
                var stitchHeight = knittingRangeTableItem.HeightInStitches == null
                   ? subRangeElements.Sum(kr => kr.HeightInStitches) * knittingRangeTableItem.Factor
                   : knittingRangeTableItem.HeightInStitches;

                // If the raster height equals the height already stored, the existing range
                // already fits and no copy is needed.
                if (rasterData.YSteppingsInStitches.Sum() == stitchHeight)
                {
                    // nothing to to, because it is the same as before
                    return;
                }

                // Reuses a copy made earlier for the same source range with the same total stitch
                // height, so equal placements share one copy and do not create duplicates.
                // KnittingRangePlacement is tested through StitchHeights being non-null because
                // FirstOrDefault returns a default instance when nothing matches.
                var knittingRangePlacement = knittingRangePlacementList.FirstOrDefault(kr => kr.KnittingRangeKeyMapping.ContainsKey(knittingRangeTableItem.Key)
                                                                             && kr.StitchHeights.Sum() ==
                                                                             (rasterData.YSteppingsInStitches?.Sum() ?? 0));
                if (knittingRangePlacement.StitchHeights != null)
                {
                    keyMapping = knittingRangePlacement.KnittingRangeKeyMapping;
                }
                else
                {
                    var newKey = knittingRangeTable.GetNextFreeMainKey();

                    // The copy gets heights from this placement's raster data, not the user height
                    // already written to the original by the first placement.
                    var newKnittingRange = knittingRangeTableItem.PhxClone();
                    // Don't take the user defined height because this has been copied by the first knitting range placement
                    if (!knittingRangePlacementData.SubKnittingRangeTypeHeightsNew.Any())
                    {
                        newKnittingRange.Factor = rasterData.YSteppingsInStitches.Sum();
                        newKnittingRange.HeightInStitches = rasterData.YSteppingsInStitches.Sum();
                    }
                    else
                    {
                        int totalHeigthFactor = knittingRangePlacementData.SubKnittingRangeTypeHeightsNew.Sum(kr => kr.HeightInStitches);
                        // Same repeat rule as for the original range, also for a zero sum of sub
                        // heights (Factor 1).
                        if (totalHeigthFactor > 0 && rasterData.YSteppingsInStitches.Sum() % totalHeigthFactor == 0)
                        {
                            newKnittingRange.Factor =
                                rasterData.YSteppingsInStitches.Sum() / totalHeigthFactor;
                            newKnittingRange.HeightInStitches = null;
                        }
                        else
                        {
                            newKnittingRange.HeightInStitches = rasterData.YSteppingsInStitches.Sum();
                            newKnittingRange.Factor = totalHeigthFactor > 0 ?
                                (int)Math.Ceiling(rasterData.YSteppingsInStitches.Sum() / (double)totalHeigthFactor) : 1;
                        }
                    }

                    // The suffix counts earlier copies of this source range plus one. Example:
                    // with two previous copies the description becomes "Name_3".
                    int shapeCount =
                        knittingRangePlacementList.Count(kr => kr.KnittingRangeKeyMapping.ContainsKey(knittingRangeTableItem.Key)) + 1;
                    var newDesription = new StringBuilder();
                    newDesription.Append(newKnittingRange.Description);
                    newDesription.Append("_");
                    newDesription.Append(shapeCount);
                    newKnittingRange.Description = newDesription.ToString();

                    newKnittingRange.Key = newKey;

                    var subRanges =
                        knittingRangeTable.Where(
                            kr =>
                                kr.Key.GetKnittingRangeTypeMainNumber() == knittingRangeTableItem.Key.GetKnittingRangeTypeMainNumber() &&
                                kr.IsSubItem).OrderBy(kr => kr.SubIndex).ToList();

                    // The new main key must be in the table before GetNextFreeSubKey is asked for
                    // sub keys under it.
                    knittingRangeTable.Add(newKnittingRange);
                    keyMapping.Add(knittingRangeTableItem.Key, newKey);

                    // copy the sub knitting ranges
                    foreach (ITableItemRefKnittingRange subKnittingRange in subRanges)
                    {
                        if (!subKnittingRange.IsSubItem) continue;

                        var newSubKey = knittingRangeTable.GetNextFreeSubKey(newKnittingRange.Key);
                        var newSubKnittingRange = subKnittingRange.PhxClone();
                        newSubKnittingRange.Key = newSubKey;

                        // Only sub ranges listed in this placement are copied and mapped; the
                        // others have no copy under the new main key.
                        if (
                            !knittingRangePlacementData.SubKnittingRangeTypeHeightsNew.All(
                                kh => kh.Key.Key != subKnittingRange.Key.Key))
                        {
                            var subRangeHeight = knittingRangePlacementData.SubKnittingRangeTypeHeightsNew.FirstOrDefault(
                                sr => sr.Key.Key == subKnittingRange.Key.Key);
                            newSubKnittingRange.Factor = subRangeHeight.HeightInStitches;
                            newSubKnittingRange.HeightInStitches = subRangeHeight.HeightInStitches;
                            knittingRangeTable.Add(newSubKnittingRange);
                            keyMapping.Add(subKnittingRange.Key, newSubKnittingRange.Key);
                        }
                    }

                    // The mapping is recorded so that later placements with the same height find
                    // it at 195.
                    knittingRangePlacementList.Add(new KnittingRangePlacement { KnittingRangeKeyMapping = keyMapping, StitchHeights = knittingRangePlacementData.KnittingRangePlacementRasterData.YSteppingsInStitches });
                }

                // overwrite key mapping in KnittingRangeConency
                knittingRangePlacementData.KnittingRangeTableItemKey = keyMapping[knittingRangePlacementData.KnittingRangeTableItemKey];

                // Use a new ID to get a new unique KnittingRangeConnectionShapeItem immutablekey
                knittingRangePlacementData.Id = Guid.NewGuid();

                // substitute the sub knittingRange type keys
                foreach (var subKnittingRangeTypeHeight in knittingRangePlacementData.SubKnittingRangeTypeHeightsNew.ToList())
                {
                    // Add and remove are done per item over a snapshot, which rewrites each sub
                    // height key through the mapping. Unmapped keys are re-added unchanged.
                    knittingRangePlacementData.AddSubKnittingRangeTypeHeight(
                        new KnittingHeight
                        {
                            Key = keyMapping.ContainsKey(subKnittingRangeTypeHeight.Key) ? keyMapping[subKnittingRangeTypeHeight.Key] : subKnittingRangeTypeHeight.Key,
                            Height = subKnittingRangeTypeHeight.Height,
                            HeightInStitches = subKnittingRangeTypeHeight.HeightInStitches
                        });
                    knittingRangePlacementData.RemoveSubKnittingRangeTypeHeight(subKnittingRangeTypeHeight);
                }

                // update raster data knitting range keys
                List<Key16> knittingRangeKeys = new List<Key16>();
                foreach (Key16 knittingRangeKey in rasterData.KnittingRangeTableItemKeys)
                {
                    // Raster keys keep their order; only mapped keys are replaced.
                    knittingRangeKeys.Add(keyMapping.ContainsKey(knittingRangeKey) ? keyMapping[knittingRangeKey] : knittingRangeKey);
                }
                rasterData.KnittingRangeTableItemKeys = knittingRangeKeys.ToArray();

                // update range attributeItems to use the new mapped key range eg. Choice of contour
                foreach (IRangeAttributeItem rangeAttr in
                    singleShape.RangeAttributeItems.Where(rd => keyMapping.ContainsKey(rd.KnittingRangeTypeKey)))
                {
                    // Range attributes of this shape follow the copy, so settings such as the
                    // contour choice stay attached to the renamed range.
                    rangeAttr.KnittingRangeTypeKey = keyMapping[rangeAttr.KnittingRangeTypeKey];
                }

                #endregion
            }
        }
    }
}
