/*
 * Helpers for the jacquard transition process unit: they narrow a needle range to net needles,
 * read the yarn and colour keys at the edge of a row or jacquard range, map a design colour to a
 * yc definition colour key, and test a row range for a knitting action. The colour lookups walk
 * the row list of the shared State. GetColorFromRowEdge steps to the next or previous knit row, or
 * to the next row where HasKnittingAction reports an action inside the range.
 * GetYcDefinitionColorFromVisualRow first searches the rows of one visual row and then falls back
 * to GetYcDefinitionColor, which scans the whole row list. The range methods change fromPos and
 * toPos in place through ref parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using NCalc;
using NCalc.Handlers;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using string_t = System.String;

namespace Phx.Components.Technic
{
    public partial class ProcessUnitInsertJacquardTransition
    {
        /// <summary>
        /// Decrease Position range to affect only net needles for Jacquard needles
        /// </summary>
        /// <param name="row">current row state</param>
        /// <param name="fromPos">Parameter From position of transition</param>
        /// <param name="toPos">Parameter To position of transition</param>
        private void DecreaseRangeToNetNeedles(IRowData row, ref int fromPos, ref int toPos)
        {
            // Each index xx addresses one needle position in the row's jacquard key data, so
            // fromPos and toPos must lie inside its bounds.
            INeedleDataJacquardKey jacquardNeedles = row.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey);

            // Moves fromPos right past every leading position that is not a net needle and stops
            // at the first net needle. With no net needle at all, fromPos ends at toPos + 1. The
            // second loop then does not run, so callers get an empty range with fromPos greater
            // than toPos.
            for (int xx = fromPos; xx <= toPos; xx++)
            {
                if (jacquardNeedles[xx].IsNetNeedle)
                {
                    break;
                }
                else
                {
                    fromPos++;
                }
            }

            // Trims non-net positions from the right end, stopping no lower than fromPos. Example:
            // range 10..20 with net needles only at 13 and 17 becomes 13..17.
            for (int xx = toPos; xx >= fromPos; xx--)
            {
                if (jacquardNeedles[xx].IsNetNeedle)
                {
                    break;
                }
                else
                {
                    toPos--;
                }
            }

            if (false /* other version: SinglePattern.KnittingTechnology == KnittingTechnology.A4Duo */)
            {
                toPos++;
            }
        }

        /// <summary>
        /// Decrease Position range to affect only net needles for Jacquard needles
        /// </summary>
        /// <param name="rangeInfo">current jacquard range and row info</param>
        /// <param name="fromPos">Parameter From position of transition</param>
        /// <param name="toPos">Parameter To position of transition</param>
        private void DecreaseRangeToNetNeedles(JacquardRangeInfo rangeInfo, ref int fromPos, ref int toPos)
        {
            // The jacquard spans every row from rangeInfo.Row to LastRowOfJacquard, and both row
            // numbers bound the filter below.
            IRowData lastRow = rangeInfo.LastRowOfJacquard;
            IRowData firstRow = rangeInfo.Row;
            // Collects the jacquard key data of each State row whose row number lies in that span.
            // If the last row's number is below the first row's number, the array is empty.
            INeedleDataJacquardKey[] jacquardNeedles = firstRow.State.Rows
                .Where(rowData => (rowData.RowNumber >= firstRow.RowNumber) && (rowData.RowNumber <= lastRow.RowNumber))
                .Select(rowData => rowData.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey)).ToArray();

            for (int xx = fromPos; xx <= toPos; xx++)
            {
                // A position is kept if it is a net needle in any row of the span, so only
                // positions that are non-net in every row are trimmed. With an empty array Any is
                // always false, and fromPos runs past toPos.
                if (jacquardNeedles.Any(jacquardKey => jacquardKey[xx].IsNetNeedle))
                {
                    break;
                }
                else
                {
                    fromPos++;
                }
            }

            for (int xx = toPos; xx >= fromPos; xx--)
            {
                if (jacquardNeedles.Any(jacquardKey => jacquardKey[xx].IsNetNeedle))
                {
                    break;
                }
                else
                {
                    toPos--;
                }
            }

            if (false /* other version: SinglePattern.KnittingTechnology == KnittingTechnology.A4Duo */)
            {
                toPos++;
            }
        }

        /// <summary>
        /// Gets the color from row edge.
        /// </summary>
        /// <param name="row">The row.</param>
        /// <param name="isNext">if set to <c>true</c> [is next].</param>
        /// <returns></returns>
        private Tuple<Key16, Key16> GetColorFromRowEdge(IRowData row, bool isNext)
        {
            // Start values are the first front yc definition colour key and the first colour index
            // with a non-zero key anywhere in the given row. They are returned unchanged when no
            // knit row exists in the chosen direction. When nothing matches, Find yields the
            // default value of Key16.
            Key16 yarnKey = row.GetOrDefault<INeedleDataYcDefinitionColorKeyFront>(NeedleDataKind.YcDefinitionColorKeyFront).ToList().Find(e => e.Key > 0);
            Key16 colorKey = row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).ToList().Find(e => e.Key > 0);

            if (isNext)
            {
                // The assignment inside the condition leaves row null once the end of the row list
                // is passed, which the null check below relies on.
                while ((row = State.GetNextRow(row)) != null)
                {
                    if (row.IsKnitRow)
                    {
                        break;
                    }
                }
            }
            else
            {
                while ((row = State.GetPreviousRow(row)) != null)
                {
                    if (row.IsKnitRow)
                    {
                        break;
                    }
                }
            }
            // Only a found knit row replaces the start values, and its keys come from the whole
            // row rather than from a position range.
            if (row != null)
            {
                yarnKey = row.GetOrDefault<INeedleDataYcDefinitionColorKeyFront>(NeedleDataKind.YcDefinitionColorKeyFront).ToList().Find(e => e.Key > 0);
                colorKey = row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).ToList().Find(e => e.Key > 0);
            }

            // Item1 holds the yarn key and Item2 holds the colour key.
            return new Tuple<Key16, Key16>(yarnKey, colorKey);
        }

        /// <summary>
        /// Gets the color from row edge.
        /// </summary>
        /// <param name="jacquardRange">The row.</param>
        /// <param name="isNext">if set to <c>true</c> [is next].</param>
        /// <returns></returns>
        private (Key16 YcColorKey, Key16 ColorKey) GetColorFromRowEdge(JacquardRangeInfo jacquardRange, bool isNext)
        {
            var row = jacquardRange.Row;
            // The range is inclusive. Example: PosFrom 5 and PosTo 12 give a count of 8.
            var count = (jacquardRange.PosTo - jacquardRange.PosFrom) + 1;
            // Skip and Take limit the front data to positions PosFrom..PosTo, and Take returns
            // fewer items if the row is shorter.
            var colorKeys = row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).Skip(jacquardRange.PosFrom).Take(count).ToList();
            var yarnKeys = row.GetOrDefault<INeedleDataYcDefinitionColorKeyFront>(NeedleDataKind.YcDefinitionColorKeyFront).Skip(jacquardRange.PosFrom).Take(count).ToList();
            // These keys from the range's own row are the result when no neighbour row qualifies.
            Key16 yarnKey = yarnKeys.Find(e => e.Key > 0);
            Key16 colorKey = colorKeys.Find(e => e.Key > 0);

            if (isNext)
            {
                // The neighbour is the first following row that has a knitting action inside the
                // same positions. A row that knits only outside the range is skipped.
                while ((row = State.GetNextRow(row)) != null)
                {
                    if (HasKnittingAction(row, jacquardRange.PosFrom, count))
                    {
                        break;
                    }
                }
            }
            else
            {
                while ((row = State.GetPreviousRow(row)) != null)
                {
                    if (HasKnittingAction(row, jacquardRange.PosFrom, count))
                    {
                        break;
                    }
                }
            }
            // If the walk reached the end of the rows, row is null and the keys of the starting
            // range are kept.
            if (row != null)
            {
                yarnKeys = row.GetOrDefault<INeedleDataYcDefinitionColorKeyFront>(NeedleDataKind.YcDefinitionColorKeyFront).Skip(jacquardRange.PosFrom).Take(count).ToList();
                colorKeys = row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).Skip(jacquardRange.PosFrom).Take(count).ToList();
                yarnKey = yarnKeys.Find(e => e.Key > 0);
                colorKey = colorKeys.Find(e => e.Key > 0);
            }

            return (yarnKey, colorKey);
        }

        /// <summary>
        /// Gets the yc colors, proceeding from real design colors.
        /// </summary>
        /// <param name="row">The row.</param>
        /// <param name="designColorKey">The design color key.</param>
        /// <returns></returns>
        private (Key16 YcColorKey, Key16 DesignColorKey) GetYcDefinitionColorFromVisualRow(IRowData row, Key16 designColorKey)
        {
            // Each stage below runs only while both keys are still zero, so the first stage that
            // finds a match decides the result.
            Key16 currentYarnKey = Key16.Empty;
            Key16 currentColorKey = Key16.Empty;
            // The first two stages only look at rows that share the given row's visual row number.
            var visualRows = State.GetRowsOfVisualRow(row.VisualRowNumber).ToHashSet();

            // color definition in real row
            if (currentYarnKey.Key == 0 && currentColorKey.Key == 0)
            {
                bool found = false;
                foreach (var visualRow in visualRows)
                {
                    // Only a knitted row that holds the design colour counts as found.
                    found = visualRow.IsKnitRow && visualRow.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).Occurrences.Any(color => color.Key == designColorKey.Key);
                    // Breaking here keeps found true and row pointing at the matching row. Without
                    // a match, found holds the result for the last row checked, which is false.
                    if (visualRow.IsKnitRow && found)
                    {
                        row = visualRow;
                        break;
                    }
                }

                if (found)
                {
                    // The same index xx is used for both front buffers, so colour position xx
                    // pairs with yarn position xx of the matched row.
                    row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).TryGetInternalBuffer(out Key16[] dataColor);
                    row.GetOrDefault<INeedleDataYcDefinitionColorKeyFront>(NeedleDataKind.YcDefinitionColorKeyFront).TryGetInternalBuffer(out Key16[] yarnColor);

                    // The first needle carrying the design colour supplies the yarn key, and the
                    // returned colour key is the design colour itself.
                    for (int xx = 0; xx < dataColor.Length; xx++)
                    {
                        if (dataColor[xx].Equals(designColorKey))
                        {
                            currentYarnKey = yarnColor[xx];
                            currentColorKey = designColorKey;
                            break;
                        }
                    }
                }
            }

            // color definition in real row plating
            if (currentYarnKey.Key == 0 && currentColorKey.Key == 0)
            {
                bool found = false;
                // For plating, colour items come from the pattern project's plating colour table
                // and yarn carrier items come from the order's table.
                var platingColorTable = State.PatternProject.TablePlatingColor;
                var platingYarnCarrierTable = State.SinglePattern.Order.TablePlatingYarnCarrier;
                ITableItemRefPlatingColor[] platingColorItems = null;

                foreach (var visualRow in visualRows)
                {
                    // Takes the distinct plating colour keys in the row's front colour data, looks
                    // each one up, and keeps the items whose colour list contains the design
                    // colour.
                    platingColorItems = visualRow.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).Occurrences
                        .Where(colorKey => colorKey.GetTableColorType() == TableColorTypes.PlatingColor)
                        .ToHashSet()
                        .Select(colorKey => platingColorTable[colorKey])
                        .Where(item => item.ColorKeys.Contains(designColorKey))
                        .ToArray();

                    // found is never reset once set. After any row matches, the loop stops at the
                    // next knit row, and platingColorItems then holds that row's items.
                    if (platingColorItems.Any())
                    {
                        found = true;
                    }

                    if (visualRow.IsKnitRow && found)
                    {
                        row = visualRow;
                        break;
                    }
                }

                if (found)
                {
                    row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).TryGetInternalBuffer(out Key16[] dataColor);
                    row.GetOrDefault<INeedleDataYcDefinitionColorKeyFront>(NeedleDataKind.YcDefinitionColorKeyFront).TryGetInternalBuffer(out Key16[] yarnColor);

                    foreach (var platingColorItem in platingColorItems)
                    {
                        // index is the position of the design colour in the plating item's colour
                        // list, and the same index picks the yc colour key from the yarn carrier
                        // entry. Example: ColorKeys [A, D, B] with design colour D gives index 1,
                        // so the second YcColorKeys entry is taken.
                        int index = platingColorItem.ColorKeys.ToArray().IndexOf(designColorKey);
                        for (int xx = 0; xx < dataColor.Length; xx++)
                        {
                            // Finds a needle carrying this plating colour, and resolves its yarn
                            // key only when that key is of type PlatingYcColor.
                            if (dataColor[xx].Equals(platingColorItem.Key))
                            {
                                Key16 colorKey = yarnColor[xx];
                                if (colorKey.GetTableColorType() == TableColorTypes.PlatingYcColor)
                                {
                                    currentYarnKey = platingYarnCarrierTable[colorKey].YcColorKeys.ToArray()[index];
                                    currentColorKey = designColorKey;
                                    break;
                                }
                            }
                        }
                        // Stops at the first plating item that produced a colour.
                        if (currentColorKey.Key != 0)
                        {
                            break;
                        }
                    }
                }
            }

            // color definition in rows above bottom
            if (currentYarnKey.Key == 0 && currentColorKey.Key == 0)
            {
                // Falls back to a search over all rows. It starts from row, which may already have
                // been moved to a matching visual row above.
                var color = GetYcDefinitionColor(row, designColorKey);
                currentYarnKey = color.YcColorKey;
                currentColorKey = color.DesignColorKey;
            }

            return (currentYarnKey, currentColorKey);
        }

        /// <summary>
        /// Gets the yc colors, proceeding from real design colors.
        /// </summary>
        /// <param name="row">The row.</param>
        /// <param name="designColorKey">The design color key.</param>
        /// <returns></returns>
        private (Key16 YcColorKey, Key16 DesignColorKey) GetYcDefinitionColor(IRowData row, Key16 designColorKey)
        {
            // Uses the same staged scheme as GetYcDefinitionColorFromVisualRow but scans the whole
            // row list by index.
            Key16 currentYarnKey = Key16.Empty;
            Key16 currentColorKey = Key16.Empty;

            // color definition in real row
            if (currentYarnKey.Key == 0 && currentColorKey.Key == 0)
            {
                bool found = false;
                // Search downward from the given row to row 0 first, and search upward only when
                // no knitted row below holds the design colour.
                for (int xx = row.RowIndex; xx >= 0; xx--)
                {
                    var visualRow = State.GetRowByIndex(xx);
                    found = visualRow.IsKnitRow && visualRow.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront)
                        .Occurrences.Any(color => color.Key == designColorKey.Key);
                    // A match moves row to that row, and found stays true.
                    if (visualRow.IsKnitRow && found)
                    {
                        row = visualRow;
                        break;
                    }
                }
                if (!found)
                {
                    // row is only reassigned on a match, so the upward search starts again at the
                    // original index and checks that row once more. Example: from index 7, rows
                    // 7..0 are checked first, then rows 7..NrOfRows-1.
                    for (int xx = row.RowIndex; xx < State.NrOfRows; xx++)
                    {
                        var visualRow = State.GetRowByIndex(xx);
                        found = visualRow.IsKnitRow && visualRow.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront)
                            .Occurrences.Any(color => color.Key == designColorKey.Key);
                        if (visualRow.IsKnitRow && found)
                        {
                            row = visualRow;
                            break;
                        }
                    }
                }

                if (found)
                {
                    // Both front buffers are indexed by the same xx, so colour and yarn data stay
                    // paired per needle.
                    row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).TryGetInternalBuffer(out Key16[] dataColor);
                    row.GetOrDefault<INeedleDataYcDefinitionColorKeyFront>(NeedleDataKind.YcDefinitionColorKeyFront).TryGetInternalBuffer(out Key16[] yarnColor);

                    // The first needle carrying the design colour gives the yarn key.
                    for (int xx = 0; xx < dataColor.Length; xx++)
                    {
                        if (dataColor[xx].Equals(designColorKey))
                        {
                            currentYarnKey = yarnColor[xx];
                            currentColorKey = designColorKey;
                            break;
                        }
                    }
                }
            }

            // color definition in real row plating
            if (currentYarnKey.Key == 0 && currentColorKey.Key == 0)
            {
                bool found = false;
                var platingColorTable = State.PatternProject.TablePlatingColor;
                var platingYarnCarrierTable = State.SinglePattern.Order.TablePlatingYarnCarrier;
                ITableItemRefPlatingColor[] platingColorItems = null;

                // Plating search uses the same order as the direct search: downward to row 0
                // first, then upward.
                for (int xx = row.RowIndex; xx >= 0; xx--)
                {
                    var visualRow = State.GetRowByIndex(xx);
                    platingColorItems = visualRow.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).Occurrences
                        .Where(colorKey => colorKey.GetTableColorType() == TableColorTypes.PlatingColor)
                        .ToHashSet()
                        .Select(colorKey => platingColorTable[colorKey])
                        .Where(item => item.ColorKeys.Contains(designColorKey))
                        .ToArray();

                    // found stays set once a row matches. The loop then breaks at the first knit
                    // row, and that row's own items are used.
                    if (platingColorItems.Any())
                    {
                        found = true;
                    }

                    if (visualRow.IsKnitRow && found)
                    {
                        row = visualRow;
                        break;
                    }
                }

                if (!found)
                {
                    // This runs only when no row at or below the start matched. It starts from
                    // row.RowIndex, which is unchanged because row is only moved on a match.
                    for (int xx = row.RowIndex; xx < State.NrOfRows; xx++)
                    {
                        var r = State.GetRowByIndex(xx);
                        platingColorItems = r.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).Occurrences
                            .Where(colorKey => colorKey.GetTableColorType() == TableColorTypes.PlatingColor)
                            .ToHashSet()
                            .Select(colorKey => platingColorTable[colorKey])
                            .Where(item => item.ColorKeys.Contains(designColorKey))
                            .ToArray();

                        if (platingColorItems.Any())
                        {
                            found = true;
                        }

                        if (r.IsKnitRow && found)
                        {
                            row = r;
                            break;
                        }
                    }
                }
                if (found)
                {
                    row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).TryGetInternalBuffer(out Key16[] dataColor);
                    row.GetOrDefault<INeedleDataYcDefinitionColorKeyFront>(NeedleDataKind.YcDefinitionColorKeyFront).TryGetInternalBuffer(out Key16[] yarnColor);

                    foreach (var platingColorItem in platingColorItems)
                    {
                        // The design colour's position in the plating item selects the matching
                        // entry in the yarn carrier's YcColorKeys, as in the visual-row search.
                        int index = platingColorItem.ColorKeys.ToArray().IndexOf(designColorKey);
                        for (int xx = 0; xx < dataColor.Length; xx++)
                        {
                            if (dataColor[xx].Equals(platingColorItem.Key))
                            {
                                Key16 colorKey = yarnColor[xx];
                                // Only yarn keys of type PlatingYcColor are looked up in the
                                // plating yarn carrier table, and other yarn keys are skipped.
                                if (colorKey.GetTableColorType() == TableColorTypes.PlatingYcColor)
                                {
                                    currentYarnKey = platingYarnCarrierTable[colorKey].YcColorKeys.ToArray()[index];
                                    currentColorKey = designColorKey;
                                    break;
                                }
                            }
                        }
                        // The first plating item that yields a colour ends the search.
                        if (currentColorKey.Key != 0)
                        {
                            break;
                        }
                    }
                }
            }

            // Both keys stay Key16.Empty when neither stage finds the design colour.
            return (currentYarnKey, currentColorKey);
        }

        /// <summary>
        /// Determines whether the specified row data has knitting action.
        /// </summary>
        /// <param name="rowData">The row data.</param>
        /// <param name="from">From.</param>
        /// <param name="count">The count.</param>
        /// <returns>
        ///   <c>true</c> if the specified row data has knitting action; otherwise, <c>false</c>.
        /// </returns>
        private Boolean HasKnittingAction(IRowData rowData, Int32 from, Int32 count)
        {
            // Collects the distinct front and rear needle action ids at positions
            // from..from+count-1. Union already removes duplicates.
            var hash = new HashSet<NeedleActionId>(
                rowData.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).Skip(from).Take(count).
                Union(rowData.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).Skip(from).Take(count)));
            byte locked = 0;
            if (hash.Count > 0)
            {
                // ORs the byte values of all collected action ids together. With an empty set,
                // locked stays 0 and the method returns false.
                locked = (byte)(hash.ToHashSet().Aggregate(((working, next) => (NeedleActionId)((byte)working | (byte)next))));
            }
            // Returns true when bit 0x80 is set in at least one action id in the range. Example:
            // ids 0x01 and 0x81 OR to 0x81, giving true.
            return (locked & 0x80) == 0x80;

        }

    }
}
