/*
 * Builds the inserts for a jacquard transition over a net jacquard range. It resolves the
 * transition knitting element, picks the tile that matches the picture side and net type, finds
 * the pattern rows to overwrite, and splits the needle range into runs that still lack allocation.
 * GetTransitionKeWithoutLocalization picks the element through
 * GetTransitionKeyOrIdFromJacquardItemOrConfiguration and a per-key cache. GetTileFromKe and
 * GetRowsForOverwrite supply the tile and target rows, and GetRangesWithNetNeedleAllocation
 * appends InsertInfo entries to the insertRanges field. That method reads the keTransition field,
 * so keTransition must be set before it runs, and it reads needle allocation from the row before
 * the range's row.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Technic
{
    public partial class ProcessUnitInsertJacquardTransition
        : ProcessUnitTechnicBase
        , IProcessUnitInsertJacquardTransition
    {
        /// <summary>
        /// Finds the runs of the range whose needles are unallocated on at least one bed in the
        /// previous row. For each run and each KE row it pairs a target row with a range: a newly
        /// inserted row when rowsForOverwrite is empty, or the matching overwrite row otherwise. It
        /// then turns those ranges into InsertInfo entries on insertRanges. Nothing is cleared
        /// here, so entries from successive calls accumulate.
        /// </summary>
        private void GetRangesWithNetNeedleAllocation(
            JacquardRangeInfo rangeInfo,
            ModuleSubTypes jacType,
            List<IRowData> rowsForOverwrite,
            List<KeTile.RowData> rowsOfKe)
        {
            // The step between tested needles follows the net type: 1x1 tests every 2nd needle,
            // 1x2 every 3rd, 1x3 every 4th, 1x4 every 5th, and any other type tests every needle.
            var insertCount = 1;
            var posFrom = rangeInfo.PosFrom;
            var posTo = rangeInfo.PosTo;
            if (jacType == ModuleSubTypes.JacquardNet1x1)
            {
                insertCount = 2;
            }
            if (jacType == ModuleSubTypes.JacquardNet1x2)
            {
                insertCount = 3;
            }
            if (jacType == ModuleSubTypes.JacquardNet1x3)
            {
                insertCount = 4;
            }
            if (jacType == ModuleSubTypes.JacquardNet1x4)
            {
                insertCount = 5;
            }
            // For net types, DecreaseRangeToNetNeedles narrows posFrom and posTo through ref
            // before the scan, so both bounds can change here.
            if (insertCount > 1)
            {
                DecreaseRangeToNetNeedles(rangeInfo, ref posFrom, ref posTo);
            }
            // Narrowing can leave posFrom above posTo; then there is nothing to scan, and no rows
            // are inserted and no entries are added.
            if (posFrom > posTo)
            {
                return;
            }
            var rangesToChange = new List<JacquardRangeInfo>();
            // Allocation is judged on the row before the range's row, that is, the state the
            // transition has to pick up from.
            var referenceRow = State.GetPreviousRow(rangeInfo.Row);
            NeedleAllocationId[] allocPictureSideReadOnly;
            NeedleAllocationId[] allocPictureOtherSideReadOnly;
            // A needle counts as inside a run when either bed has an Empty allocation there. The
            // two arrays are swapped by picture side, but the test uses both, so the swap only
            // changes which array is which.
            bool IsInside(int bd) => allocPictureSideReadOnly[bd] == NeedleAllocationId.Empty
                || allocPictureOtherSideReadOnly[bd] == NeedleAllocationId.Empty;
            // With the front picture side, the picture-side array is the front allocation; with
            // any other side it is the rear allocation.
            if (rangeInfo.PictureSide == JacquardPictureSide.Front
                || false /* other version: rangeInfo.PictureSide == JacquardPictureSide.Both */)
            {
                referenceRow.GetOrDefault<INeedleDataNeedleAllocationFront>(NeedleDataKind.NeedleAllocationFront)
                    .TryGetInternalBuffer(out allocPictureSideReadOnly);

                referenceRow.GetOrDefault<INeedleDataNeedleAllocationRear>(NeedleDataKind.NeedleAllocationRear)
                    .TryGetInternalBuffer(out allocPictureOtherSideReadOnly);
            }
            else
            {
                referenceRow.GetOrDefault<INeedleDataNeedleAllocationRear>(NeedleDataKind.NeedleAllocationRear)
                    .TryGetInternalBuffer(out allocPictureSideReadOnly);

                referenceRow.GetOrDefault<INeedleDataNeedleAllocationFront>(NeedleDataKind.NeedleAllocationFront)
                    .TryGetInternalBuffer(out allocPictureOtherSideReadOnly);
            }
            // Seeding lastCheck with the first needle's state lets the loop treat a range that
            // starts inside a run without a special case.
            var lastFromPos = posFrom;
            var lastCheck = IsInside(posFrom);
            // The loop walks the stepped needles and emits one range each time a run of inside
            // needles ends. Example with step 2 over 10..20: if 10, 12 and 14 are inside, 16 is
            // not, and 18 and 20 are inside, it emits 10..14 when it reaches 16, and the block
            // after the loop emits 18..20.
            for (var i = posFrom; i <= posTo; i += insertCount)
            {
                var isInside = IsInside(i);
                if (isInside)
                {
                    if (!lastCheck)
                    {
                        lastFromPos = i;
                    }
                    lastCheck = true;
                    continue;
                }
                // An outside needle right after an inside one closes the run. It ends at the
                // previous stepped needle, i - insertCount, and not at i itself.
                if (lastCheck)
                {
                    // j pairs the j-th KE row with the j-th overwrite row. KE rows beyond the
                    // number of overwrite rows get no range.
                    var j = 0;
                    foreach (var rowOfKe in rowsOfKe)
                    {
                        var overwriteRange = new JacquardRangeInfo
                        {
                            KeKey = rangeInfo.KeKey,
                            JacType = rangeInfo.JacType,
                            JacKeyRightNeighbor = rangeInfo.JacKeyRightNeighbor,
                            JacKeyLeftNeighbor = rangeInfo.JacKeyLeftNeighbor,
                            JacKey = rangeInfo.JacKey,
                            IsWholeWidth = rangeInfo.IsWholeWidth,
                            IsBelow = rangeInfo.IsBelow,
                            PosFrom = lastFromPos,
                            PosTo = i - insertCount,
                            RowOfKe = keTransition.StateData.GetRowByIndex(rowOfKe.RowIndex)
                        };
                        // With no rows to overwrite, a fresh row is inserted at the range row's
                        // index for every KE row, so the pattern grows by one row per KE row for
                        // each run.
                        if (!rowsForOverwrite.Any())
                        {
                            overwriteRange.Row = State.InsertRows(rangeInfo.Row.RowIndex, 1, true, false, false).First();
                            rangesToChange.Add(overwriteRange);
                        }
                        else
                        {
                            if (j < rowsForOverwrite.Count)
                            {
                                overwriteRange.Row = rowsForOverwrite[j];
                                rangesToChange.Add(overwriteRange);
                            }
                        }
                        j++;
                    }
                    // lastFromPos is parked on the outside needle and is reset only when the next
                    // inside needle appears, so a later run always starts on its own first inside
                    // needle.
                    lastFromPos = i;
                    lastCheck = false;
                }
            }
            // A run still open at the end reaches posTo itself. posTo can lie between stepped
            // needles, for example posTo 21 with step 2 from 10 ends the run at 21 and not 20.
            if (lastCheck)
            {
                var j = 0;
                foreach (var rowOfKe in rowsOfKe)
                {
                    var overwriteRange = new JacquardRangeInfo
                    {
                        KeKey = rangeInfo.KeKey,
                        JacType = rangeInfo.JacType,
                        JacKeyRightNeighbor = rangeInfo.JacKeyRightNeighbor,
                        JacKeyLeftNeighbor = rangeInfo.JacKeyLeftNeighbor,
                        JacKey = rangeInfo.JacKey,
                        IsWholeWidth = rangeInfo.IsWholeWidth,
                        IsBelow = rangeInfo.IsBelow,
                        PosFrom = lastFromPos,
                        PosTo = posTo,
                        RowOfKe = keTransition.StateData.GetRowByIndex(rowOfKe.RowIndex)
                    };
                    if (!rowsForOverwrite.Any())
                    {
                        overwriteRange.Row = State.InsertRows(rangeInfo.Row.RowIndex, 1, true, false, false).First();
                        var keyArray = overwriteRange.Row.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey);
                        // Only this final run reads its neighbour keys from the target row's
                        // jacquard keys at PosFrom - 1 and PosTo + 1, bounds-checked at both ends.
                        // Runs closed inside the loop keep the neighbours of the incoming range.
                        if (overwriteRange.PosFrom - 1 >= 0)
                        {
                            overwriteRange.JacKeyLeftNeighbor = keyArray[overwriteRange.PosFrom - 1];
                        }
                        if (overwriteRange.PosTo + 1 < keyArray.Length)
                        {
                            overwriteRange.JacKeyRightNeighbor = keyArray[overwriteRange.PosTo + 1];
                        }
                        rangesToChange.Add(overwriteRange);
                    }
                    else
                    {
                        if (j < rowsForOverwrite.Count)
                        {
                            overwriteRange.Row = rowsForOverwrite[j];
                            var keyArray = overwriteRange.Row.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey);
                            if (overwriteRange.PosFrom - 1 >= 0)
                            {
                                overwriteRange.JacKeyLeftNeighbor = keyArray[overwriteRange.PosFrom - 1];
                            }
                            if (overwriteRange.PosTo + 1 < keyArray.Length)
                            {
                                overwriteRange.JacKeyRightNeighbor = keyArray[overwriteRange.PosTo + 1];
                            }
                            rangesToChange.Add(overwriteRange);
                        }
                    }
                    j++;
                }
            }
            // When a single needle can be picked up, ranges no wider than one step are left out.
            // With step 2, the range 10..11 (width 2) is skipped, while 10..12 (width 3) gets an
            // insert.
            if (Configuration.CanPickUpOneNeedle)
            {
                foreach (var range in rangesToChange)
                {
                    if (range.PosTo - range.PosFrom + 1 > insertCount)
                    {
                        var toDoList = new List<JacquardRangeInfo> {range};
                        foreach (var range2Do in toDoList)
                        {
                            var insertInfo = new InsertInfo
                            {
                                PosFrom = range2Do.PosFrom,
                                PosTo = range2Do.PosTo,
                                RowOfKe = range2Do.RowOfKe,
                                RowOfPattern = range2Do.Row,
                                YcDefinitionColorIndex = new Key16(),
                                IsInserted = false,
                                DoInsertExcessLeft = range2Do.JacKeyLeftNeighbor.Key == JKey16.Empty.Key,
                                DoInsertExcessRight = range2Do.JacKeyRightNeighbor.Key == JKey16.Empty.Key
                            };
                            // On all-needle technology an odd-width range is widened by one needle
                            // on the right. For example, 10..14 has PosTo - PosFrom = 4, so PosTo
                            // becomes 15, giving an even width of 6.
                            if (State.SinglePattern.KnittingTechnology == KnittingTechnology.AllNeedles
                                && ((range2Do.PosTo - range2Do.PosFrom) % 2 == 0))
                            {
                                insertInfo.PosTo = range2Do.PosTo + 1;
                            }
                            insertRanges.Add(insertInfo);
                        }
                    }
                }
            }
            else
            {
                // Without single-needle pickup every range gets an insert, whatever its width; the
                // fields are filled as in the branch above.
                foreach (var range in rangesToChange)
                {
                    var toDoList = new List<JacquardRangeInfo> { range };
                    foreach (var range2Do in toDoList)
                    {
                        var insertInfo = new InsertInfo
                        {
                            PosFrom = range2Do.PosFrom,
                            PosTo = range2Do.PosTo,
                            RowOfKe = range2Do.RowOfKe,
                            RowOfPattern = range2Do.Row,
                            YcDefinitionColorIndex = new Key16(),
                            IsInserted = false,
                            DoInsertExcessLeft = range2Do.JacKeyLeftNeighbor.Key == JKey16.Empty.Key,
                            DoInsertExcessRight = range2Do.JacKeyRightNeighbor.Key == JKey16.Empty.Key
                        };
                        if (State.SinglePattern.KnittingTechnology == KnittingTechnology.AllNeedles
                            && ((range2Do.PosTo - range2Do.PosFrom) % 2 == 0))
                        {
                            insertInfo.PosTo = range2Do.PosTo + 1;
                        }
                        insertRanges.Add(insertInfo);
                    }
                }
            }
            if (rowsForOverwrite.Any())
            {
                foreach (var insertInfo in insertRanges)
                {
                    var allocArray = insertInfo.RowOfPattern.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
                    for (var bd = 0; bd < allocArray.Length; bd++)
                    {
                        if (false /* other version: allocArray[bd] == NeedleActionId.Drop */ && bd >= insertInfo.PosFrom && bd <= insertInfo.PosTo)
                        {
                            insertInfo.PosFrom += 1;
                        }
                    }
                    for (var bd = allocArray.Length - 1; bd >= 0; bd--)
                    {
                        if (false /* other version: allocArray[bd] == NeedleActionId.Drop */ && bd >= insertInfo.PosFrom && bd <= insertInfo.PosTo)
                        {
                            insertInfo.PosTo -= 1;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Collects up to countRows rows to overwrite, one per visual row range, walking below or
        /// above the range's row. From each visual range it takes the first knit row whose colour
        /// appears between PosFrom and PosTo. A visual range with no such row adds nothing and the
        /// walk moves on, so fewer than countRows rows can come back.
        /// </summary>
        private List<IRowData> GetRowsForOverwrite(
            JacquardRangeInfo rangeInfo,
            int countRows)
        {
            var startRow = rangeInfo.Row;
            var isBelow = rangeInfo.IsBelow;
            var rowsForReplace = new List<IRowData>();
            // The visual ranges are copied to a list so they can be found and indexed by position.
            // The position found is the first range whose From..To contains the start row.
            var rowRanges = visualRowRanges.ToList();
            var rowNrInVisualRows = rowRanges.FindIndex(e =>
                    startRow.RowIndex >= e.From && startRow.RowIndex <= e.To);
            // Below: the walk goes back through earlier visual ranges. A start row in the first
            // visual range has nothing below it, so the list comes back empty.
            if (isBelow)
            {
                if (rowNrInVisualRows == 0)
                {
                    return rowsForReplace;
                }
                var totalCount = 0;
                while (totalCount < countRows)
                {
                    // Reaching visual range 0 ends the walk. Range 0 itself has already been
                    // searched by the step before this check.
                    if (rowNrInVisualRows == 0)
                    {
                        rowsForReplace.Reverse();
                        return rowsForReplace;
                    }
                    rowNrInVisualRows--;
                    if (rowNrInVisualRows >= 0)
                    {
                        var rangeOfRow = rowRanges.ElementAt(rowNrInVisualRows);
                        for (var i = rangeOfRow.From; i <= rangeOfRow.To; i++)
                        {
                            var row = State.GetRowByIndex(i);
                            // Break keeps the walk to at most one row per visual range.
                            if (row.IsKnitRow && IsColorInRange(row, rangeInfo.PosFrom, rangeInfo.PosTo))
                            {
                                rowsForReplace.Add(row);
                                totalCount++;
                                break;
                            }
                        }
                    }
                }
                // Rows were collected nearest first and are reversed into visual order, the
                // nearest last. Example: starting in range 5 and finding rows in ranges 4 and 3
                // gives [row of 3, row of 4].
                rowsForReplace.Reverse();
            }
            else
            {
                // Above: the walk goes forward through later visual ranges and stops at the last
                // one. The list stays nearest first.
                var totalCount = 0;
                while (totalCount < countRows)
                {
                    rowNrInVisualRows++;
                    if (rowNrInVisualRows < rowRanges.Count)
                    {
                        var rangeOfRow = rowRanges.ElementAt(rowNrInVisualRows);
                        for (var i = rangeOfRow.From; i <= rangeOfRow.To; i++)
                        {
                            var row = State.GetRowByIndex(i);
                            if (row.IsKnitRow && IsColorInRange(row, rangeInfo.PosFrom, rangeInfo.PosTo))
                            {
                                rowsForReplace.Add(row);
                                totalCount++;
                                break;
                            }
                        }
                    }
                    else
                    {
                        break;
                    }
                }
            }
            return rowsForReplace;
        }

        /// <summary>
        /// Returns the first KE tile, in tile order, whose attributes name the given picture side
        /// and whose JacquardPic row has the hook symbol that belongs to the net type. Returns null
        /// when there is no tile or no match.
        /// </summary>
        private KeTile GetTileFromKe(
            JacquardPictureSide pictureSide,
            ModuleSubTypes jacType,
            IRegionizedModuleData transitionModule)
        {
            // Tiles are read over every row of the transition module's state data, from 0 to
            // NrOfRows - 1.
            var tilesOfKe = transitionModule.GetTilesOfKe(0, transitionModule.StateData.NrOfRows - 1).ToList();
            if (!tilesOfKe.Any())
            {
                return null;
            }
            // Tiles without attribute values are left out because they cannot name a picture side.
            var tilesOfKePictures = tilesOfKe.FindAll(e => e.AttribValues != null
                && e.AttribValues.JacquardPictureSide == pictureSide);
            if (tilesOfKePictures.Any())
            {
                foreach (var item in tilesOfKePictures)
                {
                    // Only the first row of a tile marked JacquardPic is read. A tile without such
                    // a row is skipped.
                    var jacquardRow = item.RowList.FirstOrDefault(e => e.SymbolId == SymbolId.JacquardPic);
                    if (jacquardRow != null)
                    {
                        // Symbol ids come from the module's state data row with that index, not
                        // from the tile row entry.
                        var jacquardKeys = transitionModule.StateData.GetRowByIndex(jacquardRow.RowIndex).GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).ToList();
                        // Each net type is matched by one symbol: Full by HookUpDown, 1x1 by
                        // HookDown, 1x2 by HookUp, 1x3 by TwoWayHookDown, and 1x4 by TwoWayHookUp.
                        if (jacType == ModuleSubTypes.JacquardNetFull && jacquardKeys.Contains(SymbolId.JacquardHookUpDown))
                        {
                            return item;
                        }
                        if (jacType == ModuleSubTypes.JacquardNet1x1 && jacquardKeys.Contains(SymbolId.JacquardHookDown))
                        {
                            return item;
                        }
                        if (jacType == ModuleSubTypes.JacquardNet1x2 && jacquardKeys.Contains(SymbolId.JacquardHookUp))
                        {
                            return item;
                        }
                        if (jacType == ModuleSubTypes.JacquardNet1x3 && jacquardKeys.Contains(SymbolId.JacquardTwoWayHookDown))
                        {
                            return item;
                        }
                        if (jacType == ModuleSubTypes.JacquardNet1x4 && jacquardKeys.Contains(SymbolId.JacquardTwoWayHookUp))
                        {
                            return item;
                        }
                        if (false /* other version: jacType == ModuleSubTypes.Intarsia */ && jacquardKeys.Contains(SymbolId.JacquardHookUpDown))
                        {
                            return item;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Resolves the regionized data of the transition knitting element for a block or intarsia
        /// transition. It returns null when no element is configured or the element cannot be
        /// loaded.
        /// </summary>
        private IRegionizedModuleData GetTransitionKeWithoutLocalization(
            bool isBelow,
            bool isWholeWidth,
            ITableItemRefJacquard jacquardItem,
            ModuleRegionKind regionKind)
        {
            UnionKeKeyOrId transitionKeyOrId;
            Key16 transitionColor;
            // The transition colour is fetched together with the key but is not used by this
            // method.
            var success = GetTransitionKeyOrIdFromJacquardItemOrConfiguration(
                isWholeWidth,
                isBelow,
                jacquardItem,
                out transitionKeyOrId,
                out transitionColor);
            if (!success)
            {
                return null;
            }
            // A technology stored on the key or id takes priority; otherwise the pattern's own
            // technology is used.
            var technology = transitionKeyOrId.KnittingTechnology ?? SinglePattern.KnittingTechnology;
            var mirrorKind = transitionKeyOrId.MirrorKind;
            IRegionizedModuleData regionizedModuleData;
            // The cache is keyed only by the key or id, so a later call with the same element gets
            // the cached data even if regionKind differs.
            if (!regionizedKeDataCache.TryGetValue(transitionKeyOrId, out regionizedModuleData))
            {
                if (transitionKeyOrId.IsKey)
                {
                    regionizedModuleData = GetLocaleRegionizedKnittingElement(
                        transitionKeyOrId,
                        technology,
                        mirrorKind);
                }
                else
                {
                    IModuleData moduleData;
                    // An element reported as KeIsFromM1, or one that yields no module data,
                    // returns null before caching, so the lookup runs again on the next call.
                    if (sharedMethods.GetKeDataFromGuid(transitionKeyOrId.Id, out moduleData)
                        == KeFromDbReturnValue.KeIsFromM1 || moduleData == null)
                    {
                        return null;
                    }
                    // A new region host is taken from the container for each lookup. It is given
                    // the module and asked for the region kind of this call.
                    var moduleRegionHost = DependencyInjectionFactory
                        .GetInstance<IModuleRegionHost>();
                    moduleRegionHost.Module = moduleData;
                    regionizedModuleData = moduleRegionHost.GetRegionizedModule(regionKind);
                }
                regionizedKeDataCache[transitionKeyOrId] = regionizedModuleData;
            }
            return regionizedModuleData;
        }

        /// <summary>
        /// Chooses the transition element and colour from the jacquard item, falling back to the
        /// configuration when the item or its entry is null. It returns false when the chosen key
        /// or id is empty.
        /// </summary>
        private bool GetTransitionKeyOrIdFromJacquardItemOrConfiguration(
            bool isWholeWidth,
            bool isBelow,
            ITableItemRefJacquard jacquardItem,
            out UnionKeKeyOrId transitionKeyOrId,
            out Key16 transitionColor)
        {
            transitionKeyOrId = default(UnionKeKeyOrId);
            transitionColor = Key16.Empty;
            // A whole-width transition uses the net pickup block element below the range and the
            // net end block element above it, each with its matching colour key.
            if (isWholeWidth)
            {
                if (isBelow)
                {
                    var id = jacquardItem?.NetPickupBlockKnittingElement;
                    transitionKeyOrId = id != null ? id.Value : Configuration.JacquardBlockStartKe;
                    transitionColor = jacquardItem != null ? jacquardItem.NetPickupBlockColorKey : Key16.Empty;
                }
                else
                {
                    var id = jacquardItem?.NetEndBlockKnittingElement;
                    transitionKeyOrId = id != null ? id.Value : Configuration.JacquardBlockEndKe;
                    transitionColor = jacquardItem != null ? jacquardItem.NetEndBlockColorKey : Key16.Empty;
                }
            }
            else
            {
                // A transition that is not whole width has an element only below the range (the
                // intarsia pickup one) and no colour. Above the range nothing is assigned, so the
                // default value is what gets tested next.
                if (isBelow)
                {
                    var id = jacquardItem?.NetPickupIntarsiaKnittingElement;
                    transitionKeyOrId = id != null ? id.Value : Configuration.JacquardIntarsiaStartKe;
                }
            }
            // An empty key or id, whether from the item, the configuration or the default, makes
            // the caller treat the transition as absent.
            if (transitionKeyOrId.IsEmpty)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Checks that every needle from fromPos to toPos, both included, is allocated on the bed
        /// opposite the picture side: the rear for Front and the front otherwise. The first Empty
        /// returns false, and a range with fromPos above toPos returns true.
        /// </summary>
        private bool IsAllocationOnAllNeedlesInRange_OLD(
            IRowData row,
            int fromPos,
            int toPos,
            JacquardPictureSide pictureSide)
        {
            if (pictureSide == JacquardPictureSide.Front
                    || false /* other version: pictureSide == JacquardPictureSide.Both */)
            {
                var allocation = row.GetOrDefault<INeedleDataNeedleAllocationRear>(NeedleDataKind.NeedleAllocationRear);
                for (var i = fromPos; i <= toPos; i++)
                {
                    if (allocation[i] == NeedleAllocationId.Empty)
                    {
                        return false;
                    }
                }
            }
            else
            {
                var allocation = row.GetOrDefault<INeedleDataNeedleAllocationFront>(NeedleDataKind.NeedleAllocationFront);
                for (var i = fromPos; i <= toPos; i++)
                {
                    if (allocation[i] == NeedleAllocationId.Empty)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Checks whether the range's needles are allocated in the row before it. Net Full requires
        /// both beds on every needle. Net 1x1 to 1x4 require the picture-side bed on every needle
        /// and the other bed only where the range row's jacquard key is a net needle. Any other
        /// type returns true.
        /// </summary>
        private bool IsAllocationOnNeedlesInRange_OLD(JacquardRangeInfo jacquardRangeInfo)
        {
            var rowReference = State.GetPreviousRow(jacquardRangeInfo.Row);
            var row = jacquardRangeInfo.Row;
            var fromPos = jacquardRangeInfo.PosFrom;
            var toPos = jacquardRangeInfo.PosTo;
            var pictureSide = jacquardRangeInfo.PictureSide;
            var jacType = jacquardRangeInfo.JacType;
            var front = false;
            var rear = false;
            var frontPic = false;
            var rearPic = false;
            // For net types, Front sets front and rearPic, and Back sets rear and frontPic. A
            // picture side that is neither sets no flag, so nothing is checked.
            switch (jacType)
            {
                case ModuleSubTypes.JacquardNetFull:
                // other version: case ModuleSubTypes.Intarsia:
                    front = true;
                    rear = true;
                    break;
                case ModuleSubTypes.JacquardNet1x1:
                case ModuleSubTypes.JacquardNet1x2:
                case ModuleSubTypes.JacquardNet1x3:
                case ModuleSubTypes.JacquardNet1x4:
                    front = pictureSide == JacquardPictureSide.Front
                    || false /* other version: pictureSide == JacquardPictureSide.Both */;
                    rear = pictureSide == JacquardPictureSide.Back
                    || false /* other version: pictureSide == JacquardPictureSide.Both */;
                    frontPic = pictureSide == JacquardPictureSide.Back;
                    rearPic = pictureSide == JacquardPictureSide.Front;
                    break;
            }
            if (front)
            {
                var allocationFront = rowReference.GetOrDefault<INeedleDataNeedleAllocationFront>(NeedleDataKind.NeedleAllocationFront);
                for (var i = fromPos; i <= toPos; i++)
                {
                    if (allocationFront[i] == NeedleAllocationId.Empty)
                    {
                        return false;
                    }
                }
            }
            else if (frontPic)
            {
                // Jacquard keys come from the range row itself, while allocation comes from the
                // previous row. Needles that are not net needles are skipped.
                var allocationFront = rowReference.GetOrDefault<INeedleDataNeedleAllocationFront>(NeedleDataKind.NeedleAllocationFront);
                var key = row.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).ToArray();
                for (var i = fromPos; i <= toPos; i++)
                {
                    if (!key[i].IsNetNeedle)
                    {
                        continue;
                    }
                    if (allocationFront[i] == NeedleAllocationId.Empty)
                    {
                        return false;
                    }
                }
            }
            // The rear bed is checked after the front bed, so the method returns false as soon as
            // either bed has an Empty needle where it is required.
            if (rear)
            {
                var allocationRear = rowReference.GetOrDefault<INeedleDataNeedleAllocationRear>(NeedleDataKind.NeedleAllocationRear);
                for (var i = fromPos; i <= toPos; i++)
                {
                    if (allocationRear[i] == NeedleAllocationId.Empty)
                    {
                        return false;
                    }
                }
            }
            else if (rearPic)
            {
                var allocationRear = rowReference.GetOrDefault<INeedleDataNeedleAllocationRear>(NeedleDataKind.NeedleAllocationRear);
                var key = row.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).ToArray();
                for (var i = fromPos; i <= toPos; i++)
                {
                    if (!key[i].IsNetNeedle)
                    {
                        continue;
                    }
                    if (allocationRear[i] == NeedleAllocationId.Empty)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
