/*
 * Checks the regions of a module's state data in two passes and records every problem in
 * kecErrorMessages, keyed by message kind. The first pass walks each region's rows to collect its
 * row-id span and which needles carry data. When asked, it also checks that rows in KwL0 and KwL1
 * regions carry the matching knitting layer. Only if that pass finds nothing does the second pass
 * compare each region's used-needle count with the main region and reject unexpected region kinds.
 * A repeated finding of one kind is appended to the existing message's pin positions and selection
 * queries rather than creating a new message.
 */
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;
using Phx.Tools;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Technic
{
    public partial class KECheck : IKECheck
    {
        /// <summary>
        /// Returns true when no problem was recorded. The knitting-layer check runs only when
        /// doCheckKwLayerInfo is true; all other checks always run once there are at least two
        /// regions.
        /// </summary>
        private bool CheckRegionSizesAndKwLayerInfo(bool doCheckKwLayerInfo = false) 
        {
            // With zero or one region nothing is compared, so the method returns true without even
            // running the layer check.
            IModuleRegionData[] regions = Module.StateData.Regions.ToArray();
            if (regions.Length <= 1)
                return true;

            // Stays true until any finding is recorded; once false, the method ends with false.
            var doWarn = true;
            // One entry per region, in the same order as regions, so regionIndex addresses both
            // arrays.
            var regionSizeInfos = new (bool[] UsedNeedles, int RowPieceCnt, bool IsKEMain, uint RowIdBegin, uint RowIdEnd)[regions.Length];
            var mainRegionIndex = -1;
            var moduleNrOfNeedles = Module.StateData.NrOfNeedles;

            for (int regionIndex = 0; regionIndex < regions.Length; regionIndex++)
            {
                int prevRowNumber = -1;
                regionSizeInfos[regionIndex].UsedNeedles = new bool[moduleNrOfNeedles];
                regionSizeInfos[regionIndex].RowPieceCnt = 0;
                regionSizeInfos[regionIndex].IsKEMain = false;
                // uint.MaxValue marks "no row seen yet". A region with no rows keeps it in both
                // fields, and its UsedNeedles stay all false.
                regionSizeInfos[regionIndex].RowIdBegin = uint.MaxValue;
                regionSizeInfos[regionIndex].RowIdEnd = uint.MaxValue;

                foreach (IRowData row in regions[regionIndex].Rows)
                {
                    // The first enumerated row fixes RowIdBegin, and every row overwrites
                    // RowIdEnd, so the span runs from the first row to the last.
                    if (regionSizeInfos[regionIndex].RowIdBegin == uint.MaxValue)
                        regionSizeInfos[regionIndex].RowIdBegin = row.RowId;
                    regionSizeInfos[regionIndex].RowIdEnd = row.RowId;

                    // Only the first region in array order that has at least one row and a listed
                    // kind becomes the main region. After mainRegionIndex is set, no later region
                    // is considered.
                    if (mainRegionIndex == -1 && (regions[regionIndex].RegionKind == 0 ||
                                                  regions[regionIndex].RegionKind == ModuleRegionKind.RegionStandardLeft || regions[regionIndex].RegionKind == ModuleRegionKind.RegionStandardRight ||
                                                  regions[regionIndex].RegionKind == ModuleRegionKind.RegionKwL0Left     || regions[regionIndex].RegionKind == ModuleRegionKind.RegionKwL0Right     ||
                                                  regions[regionIndex].RegionKind == ModuleRegionKind.RegionKwL1Left     || regions[regionIndex].RegionKind == ModuleRegionKind.RegionKwL1Right))
                    {
                        regionSizeInfos[regionIndex].IsKEMain = true;
                        mainRegionIndex = regionIndex;
                    }

                    // Counts runs of equal VisualRowNumber. For example, numbers 1,1,2,2,3 give 3.
                    // A number that returns after a different one counts again, so 1,2,1 gives 3.
                    if (prevRowNumber != row.VisualRowNumber) //#RowSkipping
                    { 
                        regionSizeInfos[regionIndex].RowPieceCnt = regionSizeInfos[regionIndex].RowPieceCnt + 1;
                        prevRowNumber = row.VisualRowNumber;
                    }

                    if (doCheckKwLayerInfo)
                    {
                        // Here warn == false means the row's layer does not match its region. Rows
                        // in regions of any other kind are never reported.
                        bool warn = true;
                        switch(regions[regionIndex].RegionKind)
                        {
                            case ModuleRegionKind.RegionKwL0Left:
                            case ModuleRegionKind.RegionKwL0Right:
                                if (row.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer).KnittingLayer != KwLayer.L0) //required for KEC_FrontPatternRowFound
                                    warn = false;
                                break;
                            case ModuleRegionKind.RegionKwL1Left:
                            case ModuleRegionKind.RegionKwL1Right:
                                if (row.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer).KnittingLayer != KwLayer.L1) //required for KEC_RearRepeatRowFound
                                    warn = false;
                                break;
                        }

                        if (!warn)
                        {
                            (uint? ColumnId, uint RowId, ControlDataKind? dataKind) kecErrorPinPos = (null, row.RowId, ControlDataKind.KwLayer);
                            // The selection query covers the single offending row. The pin
                            // position gives no column and points at the KwLayer control data.
                            string searchQuery = this.searchSyntaxGenerator.SearchRowById(row.RowId);
                            // The first offending row creates the message, and later rows only add
                            // their pin and query to it.
                            if (!kecErrorMessages.ContainsKey(KECheckMessageKind.KEC_RegionWithWrongUseOfRowLayer))
                            { 
                                kecErrorMessages[KECheckMessageKind.KEC_RegionWithWrongUseOfRowLayer] = new KEC_RegionWithWrongUseOfRowLayerMessage(this.Module.StateData, new List<string> { searchQuery }, new List<(uint? ColumnId, uint RowId, ControlDataKind? dataKind)> { kecErrorPinPos });
                            }
                            else
                            {
                                kecErrorMessages[KECheckMessageKind.KEC_RegionWithWrongUseOfRowLayer].PinPositions.Add(kecErrorPinPos);
                                kecErrorMessages[KECheckMessageKind.KEC_RegionWithWrongUseOfRowLayer].SelectionQueries.Add(searchQuery);
                            }
                            doWarn = false;
                        }
                    }

                    // Once every needle of this region is marked as used, later rows skip the
                    // buffer reads. They then only update the row span, the row count and the
                    // layer check.
                    if (!regionSizeInfos[regionIndex].UsedNeedles.All(a => a))
                    {
                        // The loop below indexes each buffer from 0 to moduleNrOfNeedles - 1, so
                        // each buffer is expected to hold at least that many entries.
                        row.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).TryGetInternalBuffer(out SymbolId[] symbolIds);
                        row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out NeedleActionId[] frontNeedleActionIds);
                        row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).TryGetInternalBuffer(out NeedleActionId[] rearNeedleActionIds);
                        row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).TryGetInternalBuffer(out Key16[] frontColorIndexes);
                        row.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).TryGetInternalBuffer(out Key16[] rearColorIndexes);

                        for (int needleCnt = 0; needleCnt < moduleNrOfNeedles; needleCnt++)
                        {
                            // Needles whose symbol is LeftSideLoop, RightSideLoop or TuckRibFlc
                            // are never marked in this row, whatever their actions or colors.
                            if (!regionSizeInfos[regionIndex].UsedNeedles[needleCnt] && 
                                symbolIds[needleCnt] != SymbolId.LeftSideLoop &&
                                symbolIds[needleCnt] != SymbolId.RightSideLoop &&
                                symbolIds[needleCnt] != SymbolId.TuckRibFlc)
                            {
                                // A needle counts as used if either bed has an action whose byte
                                // value is nonzero and which is not Not, or has a nonzero color
                                // key.
                                if (((byte)frontNeedleActionIds[needleCnt] != 0 && frontNeedleActionIds[needleCnt] != NeedleActionId.Not) ||  //#NeedleActions2022_Phase3_0342
                                    (frontColorIndexes[needleCnt].Key != 0)                                               ||
                                    ((byte)rearNeedleActionIds[needleCnt] != 0 && rearNeedleActionIds[needleCnt] != NeedleActionId.Not)   ||  //#NeedleActions2022_Phase3_0342
                                    (rearColorIndexes[needleCnt].Key != 0))
                                {
                                    regionSizeInfos[regionIndex].UsedNeedles[needleCnt] = true;
                                }
                            }
                        }
                    }
                }

                // A region whose rows mark no needle at all, including a region without rows, is
                // reported as having no data.
                if (regionSizeInfos[regionIndex].UsedNeedles.All(a => !a))
                {
                    // The reported rectangle spans the full module width, from the column at index
                    // 0 to the column at index moduleNrOfNeedles - 1, over the region's row span.
                    uint col0 = Module.StateData.GetColumnByIndex(0).ColumnId; //arrayIndex 0 is always the most left column
                    uint colN = Module.StateData.GetColumnByIndex(moduleNrOfNeedles - 1).ColumnId;
                    (uint? ColumnId, uint RowId, ControlDataKind? dataKind) kecErrorPinPos = (col0, regionSizeInfos[regionIndex].RowIdBegin, null);
                    string searchQuery = this.searchSyntaxGenerator.SearchRectangleById(col0, regionSizeInfos[regionIndex].RowIdBegin, colN, regionSizeInfos[regionIndex].RowIdEnd);
                    if (!kecErrorMessages.ContainsKey(KECheckMessageKind.KEC_RegionWithoutData))
                    { 
                        kecErrorMessages[KECheckMessageKind.KEC_RegionWithoutData] = new KEC_RegionWithoutDataMessage(this.Module.StateData, new List<string> { searchQuery }, new List<(uint? ColumnId, uint RowId, ControlDataKind? dataKind)> { kecErrorPinPos });
                    }
                    else
                    {   
                        kecErrorMessages[KECheckMessageKind.KEC_RegionWithoutData].PinPositions.Add(kecErrorPinPos);
                        kecErrorMessages[KECheckMessageKind.KEC_RegionWithoutData].SelectionQueries.Add(searchQuery);
                    }
                    doWarn = false;
                }
            }

            // Any finding from the first pass stops the method here, before the footprint
            // comparison.
            if (!doWarn) 
                return false;

            // Without a main region there is nothing to compare against, so the result is true.
            if (mainRegionIndex == -1) 
                return true;

            // The footprint is the number of needles used, not their positions. A region of equal
            // count at another offset passes the comparison.
            var footprintMain = regionSizeInfos[mainRegionIndex].UsedNeedles.Count(a => a);
            for (int regionIndex = 0; regionIndex < regions.Length; regionIndex++)
            {
                // Standard and KwL kinds are compared unless they are the main region. Any other
                // kind is reported as unknown.
                switch(regions[regionIndex].RegionKind)
                {
                    // other version: case ModuleRegionKind.Undefined:
                    case ModuleRegionKind.RegionStandardLeft:
                    case ModuleRegionKind.RegionStandardRight:
                    case ModuleRegionKind.RegionKwL0Left:
                    case ModuleRegionKind.RegionKwL0Right:
                    case ModuleRegionKind.RegionKwL1Left:
                    case ModuleRegionKind.RegionKwL1Right: 
                        if (regionSizeInfos[regionIndex].IsKEMain)
                            continue;
                        break;
                    // other version: case ModuleRegionKind.InfoPatternRepeat:
                    // other version: case ModuleRegionKind.TX_Info_PatternRepeat:
                    //         break;
                    default:
                        // An unknown region is pinned at the leftmost column and selected as whole
                        // rows over its row span.
                        uint col0 = Module.StateData.GetColumnByIndex(0).ColumnId; //arrayIndex 0 is always the most left column
                        (uint? ColumnId, uint RowId, ControlDataKind? dataKind) kecErrorPinPos = (col0, regionSizeInfos[regionIndex].RowIdBegin, null);
                        string searchQuery = this.searchSyntaxGenerator.SearchRowsById(regionSizeInfos[regionIndex].RowIdBegin, regionSizeInfos[regionIndex].RowIdEnd);
                        if (!kecErrorMessages.ContainsKey(KECheckMessageKind.KEC_UnknownRegion))
                        { 
                            kecErrorMessages[KECheckMessageKind.KEC_UnknownRegion] = new KEC_UnknownRegionMessage(this.Module.StateData, new List<string> { searchQuery }, new List<(uint? ColumnId, uint RowId, ControlDataKind? dataKind)> { kecErrorPinPos });
                        }
                        else
                        {
                            kecErrorMessages[KECheckMessageKind.KEC_UnknownRegion].PinPositions.Add(kecErrorPinPos);
                            kecErrorMessages[KECheckMessageKind.KEC_UnknownRegion].SelectionQueries.Add(searchQuery);
                        }
                        // Returning here leaves later regions unchecked. Needle-count messages
                        // already added for earlier regions stay in kecErrorMessages.
                        return false;  
                }

                ///the region which uses 'KE_Main'(mainRegion) and the 'InfoRowColorItem'-Regions must use the same number or double amount needles for the pattern
                if (!regionSizeInfos[regionIndex].IsKEMain)
                {
                    // The multiplier is always 1, so a region must use exactly as many needles as
                    // the main region. For example, main uses 40 and this region uses 38, which is
                    // reported.
                    if (regionSizeInfos[regionIndex].UsedNeedles.Count(a => a) != footprintMain * (false /* regions[regionIndex].RegionKind == ModuleRegionKind.InfoPatternRepeat || 
                                                                                                   regions[regionIndex].RegionKind == ModuleRegionKind.TX_Info_PatternRepeat: other version */ ? 2 : 1))
                    {
                        // Every region reaching this point passed the no-data check, so at least
                        // one needle is used. SkipWhile drops the leading unused needles. With 10
                        // needles and the first used at index 3, 7 remain, and 10 - 7 = 3.
                        int idxLeftUsedNeedle  = moduleNrOfNeedles - regionSizeInfos[regionIndex].UsedNeedles.SkipWhile(a => !a).Count();
                        // The same applies from the right. With 10 needles and the last used at
                        // index 8, reversing skips 1 and leaves 9, and 9 - 1 = 8.
                        int idxRightUsedNeedle = regionSizeInfos[regionIndex].UsedNeedles.Reverse().SkipWhile(a => !a).Count() - 1;
                        uint leftColId         = Module.StateData.GetColumnByIndex(idxLeftUsedNeedle).ColumnId;
                        uint rightColId        = Module.StateData.GetColumnByIndex(idxRightUsedNeedle).ColumnId;
                        (uint? ColumnId, uint RowId, ControlDataKind? dataKind) kecErrorPinPos = (rightColId, regionSizeInfos[regionIndex].RowIdBegin, null);
                        // The rectangle covers the used needle range over the region's row span.
                        // The pin sits at the rightmost used column.
                        string searchQuery = this.searchSyntaxGenerator.SearchRectangleById(leftColId, regionSizeInfos[regionIndex].RowIdBegin, rightColId, regionSizeInfos[regionIndex].RowIdEnd);
                        if (!kecErrorMessages.ContainsKey(KECheckMessageKind.KEC_InvalidUsedNeedleCnt))
                        { 
                            // The message is created with the same multiplier the comparison used,
                            // which is always 1.
                            kecErrorMessages[KECheckMessageKind.KEC_InvalidUsedNeedleCnt] = new KEC_InvalidUsedNeedleCntMessage(false /* regions[regionIndex].RegionKind == ModuleRegionKind.InfoPatternRepeat || 
                                                                                                                                regions[regionIndex].RegionKind == ModuleRegionKind.TX_Info_PatternRepeat: other version */ ? 2 : 1, 
                                                                                                                                                                                      this.Module.StateData, new List<string> { searchQuery }, new List<(uint? ColumnId, uint RowId, ControlDataKind? dataKind)> { kecErrorPinPos });
                        
                        }
                        else
                        {
                            kecErrorMessages[KECheckMessageKind.KEC_InvalidUsedNeedleCnt].PinPositions.Add(kecErrorPinPos);
                            kecErrorMessages[KECheckMessageKind.KEC_InvalidUsedNeedleCnt].SelectionQueries.Add(searchQuery);
                        }
                        // The loop continues after a mismatch, so one call collects every region
                        // with a wrong count.
                        doWarn = false;
                    }
                }
            }

            // True only when neither pass recorded anything.
            return doWarn;
        }
    }
}
