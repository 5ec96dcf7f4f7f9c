using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;

using Phx.Components.Business.Messages;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Tables;
using Phx.Extensions;
using Phx.Translation;

using static System.Math;

namespace Phx.Components.Business;

// Create a jacquard.
internal partial class CreateDesignJacquard : ICreateDesignJacquard
{
    /// <summary>
    /// Check a jacquard wether we can add a kir to netback narrower area.
    /// <para>If user like to have a narrower minimum and maximum then we set additional a kir in this area.</para>
    /// <para>But not completely more like a fence (left and right) setting at start and ending range.</para>
    /// </summary>
    private void CreateJacquardNetBackNarrower(Data.PatternData.Tables.ITableItemRefJacquard tableItemFromVm)
    {
        BitArray[] CreateNetBackNarrowerBitArrays()
        {
            // Generate a bit array with all columns is false for all rows.
            var result = new BitArray[State.NrOfRows];
            foreach (var row in State.Rows)
            {
                // Bit arrays are indexed by RowIndex, so RowIndex must stay inside 0 ..
                // NrOfRows-1.
                result[row.RowIndex] = new BitArray(State.NrOfNeedles, false);
            }

            return result;
        }

        // A width of 0 means no netback narrower is wanted, so no knitting element or tiles are
        // created.
        if (tableItemFromVm.NetBackNarrowerWidth == 0)
        {
            return;
        }

        if (!isWorkingAreaInPattern)
        {
            return;
        }

        // Double size if netback narrower on KR, or intarsia part.
        var knittingTechology = regionizedKeJac.Key.KnittingTechnology;
        // Width is counted in needles; any technology other than Single doubles it, e.g. a stored
        // width of 3 marks 6 needles per edge.
        var netBackNarrowerWidth = tableItemFromVm.NetBackNarrowerWidth * (false /* other version: knittingTechology == KnittingTechnology.Single */ ? 1 : 2);

        // All colors of netback narrower are in single area.        
        var bitArrays = new Dictionary<Key16, BitArray[]>();
        // Generate a bit array for each created jacquard key.
        foreach (var createdKey in actCreatedJacKeys)
        {
            // Every created key gets its own full set of rows, all bits false, so keys never share
            // marks.
            var keBitArrays = CreateNetBackNarrowerBitArrays();
            bitArrays[createdKey] = keBitArrays;
        }

        // Create netback narrower from workingArea.
        for (var y = (int)boundingRect.Y; y < (int)boundingRect.Y + (int)boundingRect.Height; y++)
         {
            // Rows outside the selection have no bit array; they add nothing to the edges.
            if (workingArea[y] == null)
            {
                continue;
            }

            var row = State.GetRowByIndex(y);
            var keys = row.GetOrDefault<Data.PatternData.State.INeedleDataJacquardKey>(Data.PatternData.State.NeedleDataKind.JacquardKey).GetUnflaggedData();
            // seperate left side.
            var netBackNarrower = 1;
            for (var x = (int)boundingRect.X; x < (int)boundingRect.X + (int)boundingRect.Width; x++)
            {
                // Counting restarts at 1 whenever a needle is outside the area or carries a key
                // not created in this pass, so every separate run of created keys in a row gets
                // its own left edge of up to netBackNarrowerWidth needles.
                if (workingArea[y].Get(x) && actCreatedJacKeys.Contains(keys[x]))
                {
                    // Once the counter passes the width, the rest of the run is skipped until the
                    // run breaks; e.g. with width 2 and a run of 5 needles, only the first 2 are
                    // set.
                    if (netBackNarrower <= netBackNarrowerWidth)
                    {
                        // A needle lies in the left and the right edge at once when a run is
                        // shorter than twice the width; setting the same bit twice does no harm.
                        bitArrays[keys[x]][y].Set(x, true);
                        netBackNarrower++;
                    }
                }
                else
                {
                    netBackNarrower = 1;
                }
            }
            // seperate right side.
            netBackNarrower = 1;
            // The loop stops at x > boundingRect.X, so the leftmost column of the bounding rect is
            // never visited from the right; it can only be marked by the left pass.
            for (var x = (int)boundingRect.X + (int)boundingRect.Width - 1; x > (int)boundingRect.X; x--)
            {
                if (workingArea[y].Get(x) && actCreatedJacKeys.Contains(keys[x]))
                {
                    if (netBackNarrower <= netBackNarrowerWidth)
                    {
                        bitArrays[keys[x]][y].Set(x, true);
                        netBackNarrower++;
                    }
                }
                else
                {
                    netBackNarrower = 1;
                }
            }
        }

        // Create a knitting element for the netback narrower things.
        var netBackNarrowerJacquardKeKey = new UnionKeKeyOrId(new Guid("DDEAE867-6FE1-428F-94B0-5698A4C57507"), knittingTechology);
        regionizedKeNetBackNarrower = GetRegionizedKe(netBackNarrowerJacquardKeKey, true);

        // Iterate through created jacquard keys.
        foreach (var jacKey in actCreatedJacKeys)
        {
            // get table item.
            var actTableItemFromVm = tableJacquard.FirstOrDefault(jacquard => jacquard.Key.Key == jacKey.Key);
            if (actTableItemFromVm != null)
            {
                // The narrower element keeps the knitting technology of the jacquard's own
                // element, not the one used to size the edges.
                actTableItemFromVm.NetBackNarrowerKnittingElement = new UnionKeKeyOrId(regionizedKeNetBackNarrower.Key.UnFlaggedKey, actTableItemFromVm.JacquardKnittingElement.KnittingTechnology);

                var colors = actTableItemFromVm.ColorSequence1Items.Count();
                var netBackNarrowerColors = actTableItemFromVm.ColorSequence1Items.Select(item => item.ColorKey).ToList();
                var tiles = regionizedKeNetBackNarrower.GetTilesOfKe(0, regionizedKeNetBackNarrower.StateData.NrOfRows - 1).ToList();
                // The tile is chosen by the number of colors in this jacquard's sequence, so each
                // key may get a different tile.
                actTileNetBackNarrower = GetActTile(colors, actPictureSide, tiles);

                if (actTileNetBackNarrower == null)
                {
                    // Returning here, not continuing, leaves every later created key without
                    // netback narrower data, even if an earlier key was already written.
                    return;
                }

                // Write data to regionized netback narrower.
                SetKeDataToNetBackNarrowerArea(bitArrays[jacKey], actTableItemFromVm, netBackNarrowerColors);
            }
        }
    }

    /// <summary>
    /// Create jacquard for range selection of working area per line.
    /// <para>Recalc the color sequence by summing up the blue, green and red color components.</para>
    /// </summary>
    private void CreateJacquardRangesMinimumPerRow(List<Data.PatternData.State.KeTile> tiles, bool? mergeIfPossible)
    {
        var colorsNeverRemove = actTableItemFromVM.ColorSequence1Items.Where(item => item.IsColorAddedByUser).Select(item => item.ColorKey).ToArray();
        var ranges = new List<CJA_KeNoTileFoundMessage>();
        foreach (var colorSpan in colorSpans)
        {
            // Colors the user added to the sequence are always part of each span's set, even when
            // the span does not contain them.
            var allColors = colorSpan.colors.Union(colorsNeverRemove).ToHashSet();
            var count = allColors.Count;
            // A span with a single color needs no jacquard, and a span with a nonzero key was
            // already handled by an earlier span with the same color set.
            if (count <= 1 || colorSpan.jacTableKey.Key != 0)
            {
                continue;
            }

            colors = allColors.ToList();

            actJacTile = GetActTile(count, actPictureSide, tiles);
            if (actJacTile == null)
            {
                var sp = State.GetPositionIdsAtIndex(colorSpan.span.Start, colorSpan.row.RowIndex);
                var ep = State.GetPositionIdsAtIndex(colorSpan.span.Start + colorSpan.span.Count - 1, colorSpan.row.RowIndex);

                // The span's start and end needles become the search rectangle, so the message can
                // select exactly the span that has no tile.
                ranges.Add(new CJA_KeNoTileFoundMessage(count, TranslationManager.Translation["JacquardPictureSide_" + actPictureSide].ToString(), State, searchSyntaxGenerator.SearchRectangleById(sp.X, sp.Y, ep.X, ep.Y), sp));
                continue;
            }

            Data.PatternData.Tables.ITableItemRefJacquard newItem = tableJacquard.CreateItem();

            InitJacEntry(colors, actTableItemFromVM, newItem);

            // Remove unused colors.
            newItem.ColorSequence1Items.Where(jacItem2 => !colors.Contains(jacItem2.ColorKey)).ToArray().ForEach(jacItem2 => newItem.RemoveJacquardColorItem(jacItem2));
            // The color list is rebuilt from the item, so it follows the item's order and not the
            // order of the hash set.
            colors = newItem.ColorSequence1Items.Select(col => col.ColorKey).ToList();

            Data.PatternData.Tables.ITableItemRefJacquard foundItem = null;

            // Verify wether we found a table entry with same attributes, or we can reset the found item.
            var tableItemsWithSameAttributes = FindTableItemsWithSameAttributes(newItem).ToArray();
            // With no merge choice, an existing entry is reused only when it is the single match;
            // several matches would be ambiguous, so a new entry is created.
            if (!mergeIfPossible.HasValue)
            {
                if (tableItemsWithSameAttributes.Length == 1)
                {
                    foundItem = tableItemsWithSameAttributes.FirstOrDefault();
                }
            }
            else if (mergeIfPossible.Value == true)
            {
                foundItem = tableItemsWithSameAttributes.FirstOrDefault();
            }

            // Main key 0 asks CreateJacquardTableEntry for a new main key instead of a sub key.
            colorSpan.jacTableKey = foundItem?.Key ?? CreateJacquardTableEntry(colors, newItem, (Key16)0);

            // Write each color range of the row.
            WriteJacquardDataToRange(colorSpan.jacTableKey, colorSpan.row, colorSpan.span, actTableItemFromVM.StitchLengthUsage);

            actCreatedJacKeys.Add(colorSpan.jacTableKey);

            // If we didnt find any merge existings, so add color to new entry for handling on end of file.            
            if (foundItem == null)
            {
                actNewCreatedJacKeys.Add(colorSpan.jacTableKey);
            }

            // Update other colors as well of same color set.
            foreach (var colorSpan2 in colorSpans)
            {
                // Span numbers identify spans; a span is not compared with itself.
                if (colorSpan.number == colorSpan2.number)
                {
                    continue;
                }

                // Counting first is a cheap filter before the set comparison; only spans not yet
                // given a key are taken.
                if (allColors.Count == colorSpan2.colors.Count && colorSpan2.jacTableKey.Key == 0)
                {
                    var allColors2 = allColors.ToHashSet();
                    var colorSpan2Colors = colorSpan2.colors.ToHashSet();
                    if (allColors2.SetEquals(colorSpan2Colors))
                    {
                        // The tile is fetched again for this span's color count, which equals the
                        // count of the first span.
                        actJacTile = GetActTile(colorSpan2.colors.Count, actPictureSide, tiles);
                        colorSpan2.jacTableKey = colorSpan.jacTableKey;

                        WriteJacquardDataToRange(colorSpan.jacTableKey, colorSpan2.row, colorSpan2.span, actTableItemFromVM.StitchLengthUsage);
                    }
                }
            }
        }

        if (ranges.Count != 0)
        {
            // Spans with the same color count and picture side give one message with all their
            // rectangles and one marker each, not one message per span.
            foreach (var group in ranges.GroupBy(msg => (msg.ColorCount, msg.PictureSide)))
            {
                var selectionQueries = new List<string>();
                var markerPositions = new List<(uint? colId, uint rowId, Data.PatternData.State.ControlDataKind? controlKind)>();
                foreach (var msg in group)
                {
                    selectionQueries.AddRange(msg.SelectionQueries);
                    markerPositions.Add((msg.PinPositions.FirstOrDefault().X, msg.PinPositions.FirstOrDefault().Y, null));
                }
                messages.Add(new CJA_KeNoTileFoundMessage(group.Key.ColorCount, group.Key.PictureSide, State, selectionQueries, markerPositions));
            }
        }
    }

    /// <summary>
    /// If possible use no jacquard if available or create new jacquard table entry,
    /// with given color sequence.
    /// </summary>
    private bool CreateJacquardSimilar(Data.PatternData.Tables.ITableItemRefJacquard tableItemFromVM,
        List<Data.PatternData.State.KeTile> tiles,
        bool? mergeIfPossible)
    {
        // get all selected colors.
        colors = [.. tableItemFromVM.ColorSequence1Items.Select(item => item.ColorKey)];

        // Check wether color is second of pair....
        var hasColorSecond = colors.Any(colorKey =>
        {
            // A nonzero sub number marks the color as the second of a pair.
            colorKey.GetColorKeyMainAndSubNumber(out var colorNumber, out var colorSubNumber);

            return colorSubNumber != 0;
        });

        // Get tile needed for selection color sequence.
        actJacTile = GetActTile(colors.Count, actPictureSide, tiles);

        // if no jacquard was saved in tiles, we have to use one of the possble sequences for this jacquard.
        // But this would give a result for bond size e.g. 16, but maybe it is a 8 bond and should be 28 colors.
        // So we must stop this function, could result in confusion of the programmer.
        if (actJacTile == null)
        {
            // Calc maxima bounding rect for dummy positions of area.
            // Iterate through active working and calc rect.
            var startX = int.MaxValue;
            var endX = int.MinValue;
            var startY = int.MaxValue;
            var endY = int.MinValue;

            // The whole working area is scanned because no span limits are known; each set bit
            // widens the bounding box of the message.
            for (var y = 0; y < workingArea.Length; y++)
            {
                for (var x = 0; x < (workingArea[y]?.Count ?? 0); x++)
                {
                    if (workingArea[y][x])
                    {
                        startX = Min(x, startX);
                        endX = Max(x, endX);
                        startY = Min(y, startY);
                        endY = Max(y, endY);
                    }
                }
            }

            // If no bit is set, the limits stay at int.MaxValue and int.MinValue and are passed
            // unchanged.
            var sp = State.GetPositionIdsAtIndex(startX, startY);
            var ep = State.GetPositionIdsAtIndex(endX, endY);

            messages.Add(new CJA_KeNoTileFoundMessage(colors.Count, TranslationManager.Translation["JacquardPictureSide_" + actPictureSide].ToString(), State, searchSyntaxGenerator.SearchRectangleById(sp.X, sp.Y, ep.X, ep.Y), sp));
            return false;
        }

        // Set entire working area to jacquard,
        // there is no exception to this, last values should not be respected...
        if (tableJacquard.Contains(tableItemFromVM))
        {
            // An entry already in the table is taken over as it is and only switched to the
            // current jacquard element.
            tableItemFromVM.JacquardKnittingElement = idJacquard;
            JacquardKeToArea(tableItemFromVM.Key, workingArea, actTableItemFromVM);

            // Append kind for fast access...
            actCreatedJacKeys.Add(tableItemFromVM.Key);
        }
        else
        {
            Key16 jacquardTableKey;

            // first test in case merge is true wether we found an same entry.
            Data.PatternData.Tables.ITableItemRefJacquard createdAndInsertedTable = null;

            var entryWithSameRapport = FindTableItemsWithSameAttributes(actTableItemFromVM).ToArray();
            if (!mergeIfPossible.HasValue)
            {
                if (entryWithSameRapport.Length == 1)
                {
                    createdAndInsertedTable = entryWithSameRapport.FirstOrDefault();
                }
            }
            else if (mergeIfPossible.Value == true)
            {
                createdAndInsertedTable = entryWithSameRapport.FirstOrDefault();
            }

            if (createdAndInsertedTable != null)
            {
                jacquardTableKey = createdAndInsertedTable.Key;
                JacquardKeToArea(jacquardTableKey, workingArea, createdAndInsertedTable);

                // Append kind for fast access...
                actCreatedJacKeys.Add(jacquardTableKey);
            }
            else
            {
                // Create new entry in table.
                jacquardTableKey = CreateJacquardTableEntry(colors, actTableItemFromVM, (Key16)0);
                JacquardKeToArea(jacquardTableKey, workingArea, actTableItemFromVM);

                // Append kind for fast access...
                actCreatedJacKeys.Add(jacquardTableKey);

                // Append kind for fast access...
                actNewCreatedJacKeys.Add(jacquardTableKey);
            }
        }

        return true;
    }

    /// <summary>
    /// Create a unknown jacquard table entry internal. Color of pair first and second must be inserted into jacquard color sequence.
    /// Note. This is a special handling in case a table order for jacquarded colors is unknown...
    /// But does not use for storing used colors in only one jacquard, because only one color could be a first second color.
    /// </summary>
    private Key16 CreateJacquardTableEntry(List<Key16> jacquardColors, Data.PatternData.Tables.ITableItemRefJacquard sourceItem, Key16 jacquardTableKey)
    {
        if (tableJacquard == null)
        {
            return Key16.Empty;
        }

        // Containg a first or second color?
        var containsFirstOrSecondColor = jacquardColors.Any(key =>
        {
            key.GetColorKeyMainAndSubNumber(out var colorNumber, out var colorSubNumber);

            return colorSubNumber != 0;
        });

        // Create new entry in table.
        var createdAndInsertedTable = tableJacquard.CreateItem();
        // Main key 0 takes the next free main key; any other key makes a sub key below it.
        createdAndInsertedTable.Key = jacquardTableKey.Key == 0 ? tableJacquard.GetNextFreeMainKey() : tableJacquard.GetNextFreeSubKey(jacquardTableKey);

        // The source sort index is copied only when no entry uses it yet, so sort indices stay
        // unique.
        if (tableJacquard.All(jacquard => jacquard.SortIndex != sourceItem.SortIndex))
        {
            createdAndInsertedTable.SortIndex = sourceItem.SortIndex;
        }

        // Init a tablejacquard entry with default value's.
        InitJacEntry(jacquardColors, sourceItem, createdAndInsertedTable);

        // check wether color is contained in table color.
        // we must do this without position information, but before insertion into table.

        // Make a color table key for jacquard color.
        if (tableJacquard.Presenter is Data.PatternData.PatternProject.IPatternProjectData presenter && !presenter.TableColor.ContainsKey(createdAndInsertedTable.ColorTableColorKey))
        {
            // Making a color table item from jacquard.
            var newColor = presenter.TableColor.CreateItem();
            newColor.Description = createdAndInsertedTable.IsSubItem ? $"Jacquard #{createdAndInsertedTable.MainIndex}.{createdAndInsertedTable.SubIndex}" : $"Jacquard #{createdAndInsertedTable.MainIndex}";
            newColor.ItemColor = createdAndInsertedTable.Key.ToColor();

            newColor.Key = createdAndInsertedTable.ColorTableColorKey;
            presenter.TableColor.Add(newColor);
        }

        // SetJacquardColorPerKey runs only after the item is added to the table.
        tableJacquard.Add(createdAndInsertedTable);

        // Init a tablejacquard entry with colors per key, for auto color.
        createdAndInsertedTable.SetJacquardColorPerKey();

        return createdAndInsertedTable.Key;
    }

    /// <summary>
    /// Draw a given jacquard in working area, correctly ;).
    /// </summary>
    private void DrawJacquardToWorkingAreaInternal(Data.PatternData.Tables.ITableItemRefJacquard tableItemFromVm, bool? mergeIfPossible)
    {
        actTableItemFromVM = tableItemFromVm;
        // Overlay rectangles from an earlier call are cleared, so each message reports only this
        // pass.
        rectanglesWithNeedleActionsInOverlay.Clear();

        // Get same kind
        var jacquardKeKey = tableItemFromVm.JacquardKnittingElement;
        var pictureSide = tableItemFromVm.PictureSide;
        var useColors = tableItemFromVm.ColorUsage;

        // get jacquard element, jacquard is used for pattern editing internal.
        idJacquard = jacquardKeKey;
        regionizedKeJac = GetRegionizedKe(jacquardKeKey, true);
        // A null element fails this test too, so nothing is drawn without a jacquard element.
        if (regionizedKeJac?.ModuleType != ModuleTypes.JacquardElement)
        {
            return;
        }

        // Clear inlay positions.
        jacInfoAll.Clear();

        // Jacquard key cleared, no jacquard applying.
        if (idJacquard.IsEmpty)
        {
            return;
        }

        // Cache selected jacquard picture side, rapport width and height to public selection, so that we can leave this function.
        actPictureSide = pictureSide;
        actUseColors = useColors;

        // Calc effective workingarea and color sequence.
        GetWorkingAreaAndColors(null);
        if (colors == null)
        {
            return;
        }

        // Calc offset.
        if (!ComputeOffset())
        {
            return;
        }

        // The offset of the table item is added to the computed offset, so it moves the pattern
        // relative to it.
        actOffset.X += tableItemFromVm.Offset.X;
        actOffset.Y += tableItemFromVm.Offset.Y;

        // after we drawed tile and offset, also set for new jacquards knitting direction to intarsia, to be able to make pairs of colors.
        var setTableItemFromVMKnittingDirectionToIntarsia = !tableJacquard.ContainsKey(actTableItemFromVM.Key);
        SelectedJacquardToIntarsia(setTableItemFromVMKnittingDirectionToIntarsia);

        // if we have range selection...
        if (useColors == Data.PatternData.Tables.JacquardUseColors.MinimumPerRow)
        {
            // Get color spans for jacquard.
            GetColorSpansFromWorkingArea();
        }

        // Get Tiles for Jacquard KE.
        var tiles = regionizedKeJac.GetTilesOfKe(0, regionizedKeJac.StateData.NrOfRows - 1).ToList();

        // Create a hashset of jacquard keys, which are created in this pass, to make availible for filling netbacknarrower
        // key's with created key colors.
        actCreatedJacKeys = [];
        actNewCreatedJacKeys = [];

        // One Note is fixed usage.
        if (useColors == Data.PatternData.Tables.JacquardUseColors.Similar)
        {
            // handling of similar jacquard usage.
            if (!CreateJacquardSimilar(tableItemFromVm, tiles, mergeIfPossible))
            {
                return;
            }
        }
        else if (useColors == Data.PatternData.Tables.JacquardUseColors.MinimumPerRow)
        {
            // handling of ranges selection for each working area line.
            CreateJacquardRangesMinimumPerRow(tiles, mergeIfPossible);
        }
        else
        {
            // handling of all suited possiblites usage used as internal method.
            CreateJacquardSuited(tiles, mergeIfPossible);

            // After creation we should update user added.
            State.UpdateUsedInformation();

            // handling only in case of all suited possibilities.
            foreach (var jacKey in actCreatedJacKeys.ToHashSet())
            {
                if (tableJacquard.TryGetValue(jacKey, out var item))
                {
                    UpdateUserAddedInfoOfJacquardColors(item);
                }
            }
        }

        // Create and fill netback narrower for these jacquards.
        CreateJacquardNetBackNarrower(tableItemFromVm);

        if (rectanglesWithNeedleActionsInOverlay.Any())
        {
            var selectionQueries = new List<string>();
            var markerPositions = new List<(uint? colId, uint rowId, Data.PatternData.State.ControlDataKind? controlKind)>();
            foreach (var rect in rectanglesWithNeedleActionsInOverlay)
            {
                // Right and Bottom are exclusive, so 1 is taken off to give the last needle and
                // row inside the rectangle.
                var selectionQuery = searchSyntaxGenerator.SearchRectangleByIndex(rect.Left, rect.Top, rect.Right - 1, rect.Bottom - 1);
                selectionQueries.Add(selectionQuery);
            }
            // Touching rectangles are grouped, and each group gets one marker at its first
            // rectangle.
            foreach (var connectedRects in GetNeighboringRectanglesLists(rectanglesWithNeedleActionsInOverlay))
            {
                if (connectedRects.Any())
                {
                    var firstRect = connectedRects.First();
                    var firstRectRowId = State.GetRowByIndex(firstRect.Top).RowId;
                    var firstRectColId = State.GetColumnByIndex(firstRect.Left).ColumnId;
                    markerPositions.Add((firstRectColId, firstRectRowId, null));
                }
            }

            messages.Add(new CJA_NeedleActionsInOverlayMessage(designState, selectionQueries, markerPositions));
        }
    }

    /// <summary>
    /// Source states are at the moment single layers of drawing and garment layers.
    /// </summary>
    private Data.PatternData.State.IStateDataBase GetWorkingSourceState(bool ignorePendingForm = false)
    {
        if (designState != null)
        {
            // A merged layer state is returned only when pending forms exist, they are taken into
            // account and the caller does not ask to skip them.
            if (DoConsiderPendingForm && !ignorePendingForm && designState.SinglePattern.PendingForms.Any())
            {
                return GetMergedLayerState(designState);
            }
            else
            {
                return designState;
            }
        }
        else
        {
            return patternElementState;
        }
    }
}
