using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using System;
using System.Collections.Generic;
using System.Linq;


namespace Phx.Components.Technic
{
    /// <summary>
    /// This class can be used to do Matching
    /// between a Range in a pattern and a KE
    /// </summary>
    internal class KEMatching : IKEMatching
    {

        /// <summary>
        /// Gets the matching list.
        /// </summary>
        /// <value>The matching list.</value>
        public List<MatchingOutInfo> MatchingList => actOutInfos;

        /// <summary>
        /// Sets the insert information used for matching.
        /// </summary>
        public List<MatchingInsertInfo> InsertInfo
        {
            // This must be set before any matching call. The output length and the order of
            // matching are derived from it, and the sort reorders this list in place.
            set { actInsertInfo = value; }
        }

        /// <summary>
        /// Matches the range to knitting element or list.
        /// </summary>
        /// <param name="createList">if set to <c>true</c> [create list].</param>
        /// <param name="patternRow">The pattern row.</param>
        /// <param name="tile">The tile.</param>
        /// <param name="module">The module.</param>
        /// <param name="technology">The technology.</param>
        /// <param name="needleMatched">The needle matched.</param>
        /// <param name="ignoreNeedleAllocation">if set to <c>true</c> [ignore needle allocation].</param>
        /// <param name="startRowIndex">Start index of the row.</param>
        /// <param name="lastRowIndex">Last index of the row.</param>
        public IModuleData MatchRangeToKnittingElementOrList(bool createList, IRowData patternRow, KeTile tile, IModuleData module,
            KnittingTechnology technology, out bool[] needleMatched, bool ignoreNeedleAllocation, int startRowIndex = -1, int lastRowIndex = int.MaxValue)
        {

            actModule = module;
            actKeTile = tile;
            int lengthInserts = GetLengthFromInsertInfo();

            IModuleData generatedKe = null;
            actMatchingPe = null;
            if (createList)
            {
                actOutInfos = new List<MatchingOutInfo>();
            }
            else
            {
                // The generated element is only created and filled when the module collection
                // returns one. Otherwise null is returned.
                generatedKe = patternRow.State.PatternProject.ModuleCollection.CreateModule(ModuleTypes.DrawingModule /* ModuleTypes.KE: other version; a new knitting element */);
                if (generatedKe != null)
                {
                    // One column wider than the inserts. Column 0 holds the row symbol and the
                    // matched needles start at column 1.
                    generatedKe.Create(lengthInserts + 1, 1, technology);

                    INeedleDataNeedleActionFrontRw nanf = generatedKe.StateData.Rows.First().GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
                    INeedleDataNeedleActionRearRw nanr = generatedKe.StateData.Rows.First().GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
                    // Every needle starts as Float (MissFeedQ of another version), so positions that stay unmatched produce
                    // no knitting action.
                    nanf.Fill(0, nanf.Length, NeedleActionId.Float);
                    nanr.Fill(0, nanr.Length, NeedleActionId.Float);
                    generatedKe.StateData.Rows.First().Set(NeedleDataKind.NeedleActionFront, nanf);
                    generatedKe.StateData.Rows.First().Set(NeedleDataKind.NeedleActionRear, nanr);

                    INeedleDataSymbolIdRw symW = generatedKe.StateData.Rows.First().GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable();
                    // Column 0 of the first row carries the row symbol, not a needle.
                    symW[0] = SymbolId.CDEFAULT;
                    generatedKe.StateData.Rows.First().Set(NeedleDataKind.SymbolId, symW);
                }
            }

            Phx.Components.Data.PhxSpan<int> tileNeedlesRange = new Phx.Components.Data.PhxSpan<int>(tile.FromNeedle, tile.ToNeedle - tile.FromNeedle + 1);
            needleMatched = new bool[lengthInserts];
            INeedleDataNeedleAllocationFrontRw allocationFrontRw = patternRow.GetOrDefault<INeedleDataNeedleAllocationFront>(NeedleDataKind.NeedleAllocationFront).GetWriteable();
            INeedleDataNeedleAllocationRearRw allocationRearRw = patternRow.GetOrDefault<INeedleDataNeedleAllocationRear>(NeedleDataKind.NeedleAllocationRear).GetWriteable();
            sbyte rackingRearValue = patternRow.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).Value ?? 0;
            // The allocation arrays are writeable copies of the pattern row. Clearing them makes
            // every allocation-based check see free needles, and the cleared values are not
            // written back to the row here.
            if (ignoreNeedleAllocation)
            {
                // The rear array is indexed with the front length, so both arrays are expected to
                // have the same length.
                for (int i = 0; i < allocationFrontRw.Length; i++)
                {
                    allocationFrontRw[i] = NeedleAllocationId.Empty;
                    allocationRearRw[i] = NeedleAllocationId.Empty;
                }
            }

            bool tileRangeFinished = false;
            foreach (KeTile.RowData rd in tile.RowList)
            {
                if (rd.RowIndex >= startRowIndex && rd.RowIndex <= lastRowIndex)
                {
                    IRowData matchingRow = module.StateData.GetRowByIndex(rd.RowIndex);
                    // Stop once every output slot is filled. The remaining placeholder rows cannot
                    // add anything.
                    if (needleMatched.All(entry => entry == true))
                    {
                        break;
                    }
                    if (rd.SymbolId == SymbolId.WPLACEHOLDER)
                    {
                        //------ Info while matching ------
                        //fromPosKe:        start of the current group of needles to match in Ke (in the Needles of the Ke)
                        //fromPos:          start of the current group of needles to match in Pattern (the global needles of the patter)
                        //length:           length of the current group of needles to search till (the renaming length is removed while searching)
                        //toPosState:       start of the group needle to search (in Pattern)
                        IRowData matchingKeRow = matchingRow;

                        // The tile row is converted to a visual row. InsertMatchedItemsToKe uses
                        // its negation as the Y target, so the copied rows line up with the top of
                        // the generated element.
                        int visualRowTile = keInsert.GetVisualRowInTile(tile.StateData, tile, matchingKeRow.RowIndex);
                        int visualRow;
                        List<IRowData> knittingRows = keInsert.GetVisRowRange(tile.StateData, tile, matchingKeRow.RowIndex, RowDataType.TechnicRowType, out visualRow).ToList();

                        List<PhxSpan<int>> matchingRangeList = GetMatchingGroupsFromKe(matchingKeRow, tileNeedlesRange);
                        INeedleDataSymbolId symbols = matchingKeRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId);
                        // Inserts are processed in ascending fromPosKe order, so the earlier
                        // knitting element positions claim slots first.
                        actInsertInfo.Sort(new RangeComparer());
                        int idxFirstRangeInList = FindFirstPos();
                        foreach (MatchingInsertInfo currRange in actInsertInfo)
                        {
                            //Start for matching is the range of the renaming needles
                            int fromPos = currRange.toPosState;
                            // The output index is relative to the smallest toPosState of all
                            // inserts, so the leftmost insert starts at index 0.
                            int fromPosState = currRange.toPosState - idxFirstRangeInList;
                            if (fromPosState < 0)
                            {
                                tileRangeFinished = true;
                                break;
                            }
                            for (int countInserts = 0; countInserts < currRange.countInsert; countInserts++)
                            {
                                int fromPosKe = currRange.fromPosKe;
                                // This loop runs to the tile's last needle rather than to the end
                                // of the insert range. The Min with the remaining length keeps
                                // groups inside the insert.
                                while (fromPosKe <= tile.ToNeedle)
                                {
                                    //length of the group in the ke from the current position to the end of the group
                                    int lengthDif = GetMatchingGroupLength(fromPosKe, matchingRangeList);

                                    //length of the group currently to compare, ranges longer than the current range to process are cut (are processed in the next loop)
                                    int length = Math.Min(lengthDif, currRange.length - fromPosState);
                                    // Only whole groups are compared. A group longer than the
                                    // remaining insert range is skipped by stepping one needle at
                                    // a time.
                                    if (length > 0 && length >= lengthDif)
                                    {
                                        // Slots already claimed by an earlier match are never
                                        // matched twice.
                                        if (!needleMatched.Skip(fromPosState).Take(length).Any(entry => entry == true))
                                        {
                                            if (IsGroupMatching(fromPosKe, fromPos, length, symbols, allocationFrontRw, allocationRearRw, rackingRearValue))
                                            {
                                                if (createList)
                                                {
                                                    MatchingOutInfo tmpRi = new MatchingOutInfo
                                                    {
                                                        firstMachtedKeRowIndex = matchingRow.RowIndex,
                                                        fromPosKe = fromPosKe,
                                                        fromPosTileKe = fromPosKe - tile.FromNeedle,
                                                        length = length,
                                                        toPosState = fromPosState + 1,
                                                        rangeMark = currRange.rangeMark
                                                    };
                                                    actOutInfos.Add(tmpRi);
                                                }
                                                else
                                                {
                                                    // The generated knitting element has one extra
                                                    // leading column, which is why the target is
                                                    // fromPosState + 1.
                                                    InsertMatchedItemsToKe(generatedKe, tile, knittingRows, fromPosKe, fromPosState + 1, length, visualRowTile);
                                                }
                                                // Claimed slots stop later placeholder rows from
                                                // matching the same output positions.
                                                Enumerable.Repeat(true, length).ToArray().CopyTo(needleMatched, fromPosState);
                                            }
                                        }
                                        fromPosState += length;
                                        fromPos += length;
                                        fromPosKe += length;
                                    }
                                    else
                                    {
                                        ++fromPosKe;
                                        ++fromPos;
                                        ++fromPosState;
                                    }
                                }
                            }
                        }
                    }

                    if (tileRangeFinished)
                    {
                        break;
                    }
                }
            }
            return generatedKe;
        }
        /// <summary>
        /// Matches the range.
        /// </summary>
        /// <param name="patternRow">The pattern row.</param>
        /// <param name="rangeInPattern">The range in pattern.</param>
        /// <param name="tile">The tile.</param>
        /// <param name="module">The module.</param>
        /// <param name="needleMatched">The needle matched.</param>
        /// <param name="ignoreNeedleAllocation">if set to <c>true</c> [ignore needle allocation].</param>
        /// <param name="startRowIndex">Start index of the row.</param>
        /// <param name="lastRowIndex">Last index of the row.</param>
        /// <returns>IPatternElementData.</returns>
        public IPatternElementData MatchRange(IRowData patternRow, PhxSpan<Int32> rangeInPattern, KeTile tile, IModuleData module, out bool[] needleMatched, bool ignoreNeedleAllocation,
            int startRowIndex = -1, int lastRowIndex = int.MaxValue)
        {
            // The true flag makes this call build a pattern element, which is returned through
            // actMatchingPe.
            MatchRange(patternRow, rangeInPattern, tile, module, true, out needleMatched, ignoreNeedleAllocation, startRowIndex, lastRowIndex);
            return actMatchingPe;
        }

        public List<MatchingOutInfo> MatchRangeList(IRowData patternRow, PhxSpan<int> rangeInPattern, KeTile tile, IModuleData module, out bool[] needleMatched,
           bool ignoreNeedleAllocation, int startRowIndex = -1, int lastRowIndex = int.MaxValue)
        {
            // A fresh list is needed because the private MatchRange only appends to actOutInfos.
            actOutInfos = new List<MatchingOutInfo>();
            // The false flag makes this call fill actOutInfos with match positions instead of
            // building a pattern element.
            MatchRange(patternRow, rangeInPattern, tile, module, false, out needleMatched, ignoreNeedleAllocation, startRowIndex, lastRowIndex);
            return actOutInfos;
        }
        #region private

        #region Members

        private readonly NeedleDataKind[] needleDataForCopy =
        {
            NeedleDataKind.NeedleActionFront,
            NeedleDataKind.NeedleActionRear,
            NeedleDataKind.KeKey,
            NeedleDataKind.KeOffsetX,
            NeedleDataKind.KeOffsetY
        };
        // NeedleDataKind.KEInsertMatchingList (other version): the kinds this class copies for a match (needleDataForCopy).
        private const NeedleDataKind KEInsertMatchingList = NeedleDataKind.NeedleActionFront | NeedleDataKind.NeedleActionRear
            | NeedleDataKind.KeKey | NeedleDataKind.KeOffsetX | NeedleDataKind.KeOffsetY;
        private readonly ControlDataKind[] controlDataForCopy =
        {
            // other version: ControlDataKind.Pocket1,
            // other version: ControlDataKind.Pocket2,
            // other version: ControlDataKind.Intarsie,
            // other version: ControlDataKind.NeedleDirection,
            // other version: ControlDataKind.NeedleSpeedFactor,
            // other version: ControlDataKind.ColorIdRear,
            // other version: ControlDataKind.ColorIdFront,
            // other version: ControlDataKind.RackingOffset,
            ControlDataKind.RackingRearValue,
            // other version: ControlDataKind.MaterialRear,
            // other version: ControlDataKind.MaterialFront,
            // other version: ControlDataKind.YarnGuide,
            // other version: ControlDataKind.BackingPosition
        };
        IPatternElementData actMatchingPe;
        IModuleData actModule;
        KeTile actKeTile;
        List<MatchingInsertInfo> actInsertInfo;
        List<MatchingOutInfo> actOutInfos;
        private readonly IKEInsert keInsert = DependencyInjectionFactory.GetInstance<IKEInsert>();

        #endregion Members

        #region Methodes

        /// <summary>
        /// Insert matched items and generated their Operations and positions.
        /// </summary>
        /// <param name="generatedKe">The generated ke.</param>
        /// <param name="tile">The tile.</param>
        /// <param name="rowList">The row list.</param>
        /// <param name="startColumn">The start column.</param>
        /// <param name="posInDstKe">The position in KE.</param>
        /// <param name="count">The count.</param>
        /// <param name="vrInTile">The visual row in the tile.</param>
        public void InsertMatchedItemsToKe(IRegionizedModuleData generatedKe, KeTile tile, IReadOnlyCollection<IRowData> rowList,
            int startColumn, int posInDstKe, int count, int vrInTile)
        {
            keInsert.IsTechnicMode = true;
            keInsert.HasWriteXYSrcOffsetData = true;
            keInsert.UseTransparency = true;

            IKEIStruct iStructInsert = DependencyInjectionFactory.GetInstance<IKEIStruct>();
            iStructInsert.DestStateData = generatedKe.StateData;
            iStructInsert.KEStateData = tile.StateData;
            iStructInsert.KETile = tile;
            // The Y target is negated so that the visual row of the placeholder maps to row 0 of
            // the generated element.
            iStructInsert.XYTo = new Position<int>(posInDstKe, -vrInTile);
            iStructInsert.KEIPosInsert = new List<IKEIPositions>();
            iStructInsert.UseTransparency = true;
            // All positions are made transparent first. Only the matched column span of each
            // knitting row is made opaque, so only those cells are inserted.
            iStructInsert.SetAllActivePos(NeedleTransparency.FullyTransparent);

            foreach (IRowData row in rowList)
            {
                iStructInsert.ActivePositions(row, startColumn, count, NeedleTransparency.InsideForm);
            }
            IKEIPositions iPosInsert = DependencyInjectionFactory.GetInstance<IKEIPositions>();
            // A Y of -1 in the source position and -1 coordinates in the target are passed to
            // InsertTo as shown. Afterwards each entry is read back with concrete rows.
            iPosInsert.XYFrom = new Position<int>(startColumn, -1);
            iPosInsert.XYTo = new Position<int>(-1, -1);
            iPosInsert.SpanLength = count;
            iStructInsert.KEIPosInsert.Add(iPosInsert);
            keInsert.InsertTo(iStructInsert, 1, KEInsertMatchingList, false, EdgingType.Exact);

            foreach (IKEIPositions pos in iStructInsert.KEIPosInsert)
            {
                int rowFrom = pos.XYFrom.Y;
                int rowTo = pos.XYTo.Y;
                IRowData symbolSourceRow = tile.StateData.GetRowByIndex(rowFrom);
                IRowData symbolTargetRow = generatedKe.StateData.GetRowByIndex(rowTo);
                INeedleDataSymbolId srcSymbols = symbolSourceRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId);
                INeedleDataSymbolIdRw dstSymbols = symbolTargetRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable();
                // Column 0 of the target row takes the symbol from the tile column just left of
                // FromNeedle.
                dstSymbols[0] = srcSymbols[tile.FromNeedle - 1];
                symbolTargetRow.Set(NeedleDataKind.SymbolId, dstSymbols);
                INeedleDataKeOffsetXRw xOffsetTarget = symbolTargetRow.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX).GetWriteable();
                INeedleDataKeOffsetYRw yOffsetTarget = symbolTargetRow.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY).GetWriteable();
                for (int i = 0; i < pos.SpanLength; ++i)
                {
                    // The X and Y offsets record the source column and row of each inserted needle
                    // in the knitting element.
                    xOffsetTarget[pos.XYTo.X + i] = (ushort)(pos.XYFrom.X + i);
                    yOffsetTarget[pos.XYTo.X + i] = (ushort)pos.XYFrom.Y;
                }
                symbolTargetRow.Set(NeedleDataKind.KeOffsetX, xOffsetTarget);
                symbolTargetRow.Set(NeedleDataKind.KeOffsetY, yOffsetTarget);
            }
            // All positions are made opaque again so the shared insert structure is not left with
            // this call's mask.
            iStructInsert.SetAllActivePos(NeedleTransparency.InsideForm);
        }

        /// <summary>
        /// Matches the range.
        /// </summary>
        /// <param name="patternRow">The pattern row.</param>
        /// <param name="rangeInPattern">The range in pattern.</param>
        /// <param name="tile">The tile.</param>
        /// <param name="module">The module.</param>
        /// <param name="hasCreatePatternElement">if set to <c>true</c> [has create pattern element].</param>
        /// <param name="needleMatched">The needle matched.</param>
        /// <param name="ignoreNeedleAllocation">if set to <c>true</c> [ignore needle allocation].</param>
        /// <param name="startRowIndex">Start index of the row.</param>
        /// <param name="lastRowIndex">Last index of the row.</param>
        private void MatchRange(IRowData patternRow, PhxSpan<int> rangeInPattern, KeTile tile, IModuleData module, bool hasCreatePatternElement, out bool[] needleMatched, bool ignoreNeedleAllocation,
            int startRowIndex, int lastRowIndex)
        {
            actModule = module;
            actKeTile = tile;
            int lengthInserts = GetLengthFromInsertInfo();
            actMatchingPe = null;
            if (hasCreatePatternElement)
            {
                //------------------
                // Pattern Element fill
                //------------------
                actMatchingPe = patternRow.State.PatternProject.PatternElementCollection.CreatePatternElement();
                actMatchingPe.CreatePatternElement(lengthInserts, 1);
                INeedleDataNeedleActionFrontRw nanf = actMatchingPe.StateData.Rows.First().GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
                INeedleDataNeedleActionRearRw nanr = actMatchingPe.StateData.Rows.First().GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
                nanf.Fill(0, nanf.Length, NeedleActionId.Float);
                nanr.Fill(0, nanr.Length, NeedleActionId.Float);
                actMatchingPe.StateData.Rows.First().Set(NeedleDataKind.NeedleActionFront, nanf);
                actMatchingPe.StateData.Rows.First().Set(NeedleDataKind.NeedleActionRear, nanr);
            }

            Phx.Components.Data.PhxSpan<int> tileNeedlesRange = new Phx.Components.Data.PhxSpan<int>(tile.FromNeedle, tile.ToNeedle - tile.FromNeedle + 1);
            needleMatched = new bool[lengthInserts];
            INeedleDataNeedleAllocationFrontRw allocationFrontRw = patternRow.GetOrDefault<INeedleDataNeedleAllocationFront>(NeedleDataKind.NeedleAllocationFront).GetWriteable();
            INeedleDataNeedleAllocationRearRw allocationRearRw = patternRow.GetOrDefault<INeedleDataNeedleAllocationRear>(NeedleDataKind.NeedleAllocationRear).GetWriteable();
            if (ignoreNeedleAllocation)
            {
                for (int i = 0; i < allocationFrontRw.Length; i++)
                {
                    allocationFrontRw[i] = NeedleAllocationId.Empty;
                    allocationRearRw[i] = NeedleAllocationId.Empty;
                }
            }

            sbyte rackingRearValue = patternRow.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).Value ?? 0;
            bool tileRangeFinished = false;
            foreach (KeTile.RowData rd in tile.RowList)
            {
                if (rd.RowIndex >= startRowIndex && rd.RowIndex <= lastRowIndex)
                {
                    IRowData matchingRow = module.StateData.GetRowByIndex(rd.RowIndex);
                    if (needleMatched.All(x => x == true))
                    {
                        return;
                    }

                    if (rd.SymbolId == SymbolId.WPLACEHOLDER)
                    {
                        IRowData matchingKeRow = matchingRow;
                        //------------------
                        // knitting scope search
                        //------------------
                        List<IRowData> knittingRows = GetKnittingRowsOfMatchingRow(matchingKeRow, tile);
                        // A placeholder with no knitting rows below it has nothing to copy, so it
                        // is skipped.
                        if (!knittingRows.Any())
                        {
                            continue;
                        }

                        //------------------
                        // Ke matching
                        //------------------
                        //------ Info while matching ------
                        //fromPosKe:        start of the current group of needles to match in Ke
                        //fromPos:          start of the current group of needles to match in Pattern
                        //length:           length of the current group of needles to search till (the renaming length is removed while searching)
                        //toPosState:       start of the group needle to search (in Pattern)
                        List<PhxSpan<int>> matchingRangeList = GetMatchingGroupsFromKe(matchingKeRow, tileNeedlesRange);
                        INeedleDataSymbolId symbols = matchingKeRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId);
                        actInsertInfo.Sort(new RangeComparer());
                        int idxFirstRangeInList = FindFirstPos();
                        foreach (MatchingInsertInfo currRange in actInsertInfo)
                        {
                            //Start for matching is the range of the renaming needles
                            int fromPos = currRange.toPosState;
                            // The output index is relative to the smallest toPosState among all
                            // inserts, so the leftmost insert writes from index 0. For example,
                            // inserts at 40 and 52 map to output indexes 0 and 12.
                            int fromPosState = currRange.toPosState - idxFirstRangeInList;
                            if (fromPosState < 0)
                            {
                                tileRangeFinished = true;
                                break;
                            }
                            for (int countInserts = 0; countInserts < currRange.countInsert; countInserts++)
                            {
                                int fromPosKe = currRange.fromPosKe;
                                int fromPosKeInRange = 0;
                                while (fromPosKeInRange < currRange.length)
                                {
                                    //length of the group in the ke from the current position to the end of the group
                                    int lengthDif = GetMatchingGroupLength(fromPosKe, matchingRangeList);

                                    //length of the group currently to compare (ranges longer than the current range to process are cut (are processed in the next loop)
                                    int length = Math.Min(lengthDif, currRange.length - fromPosKeInRange);
                                    // A group is compared only when all of it fits in the
                                    // remaining insert range: if length was cut below lengthDif,
                                    // the group is skipped needle by needle. The bound on
                                    // fromPosState keeps the Skip/Take and the CopyTo inside
                                    // needleMatched.
                                    if (length > 0 && length >= lengthDif && fromPosState < needleMatched.Length)
                                    {
                                        // A group whose target slots were already claimed by an
                                        // earlier placeholder row or insert is not matched again.
                                        // Each output position is filled at most once.
                                        if (!needleMatched.Skip(fromPosState).Take(length).Any(entry => entry == true))
                                        {
                                            if (IsGroupMatching(fromPosKe, fromPos, length, symbols, allocationFrontRw, allocationRearRw, rackingRearValue))
                                            {
                                                if (hasCreatePatternElement)
                                                    CopyMatchedKeDataToPe(knittingRows, fromPosKe, fromPosState, length);
                                                else
                                                {
                                                    MatchingOutInfo tmpRi = new MatchingOutInfo
                                                    {
                                                        firstMachtedKeRowIndex = knittingRows[0].RowIndex,
                                                        fromPosKe = fromPosKe,
                                                        fromPosTileKe = fromPosKe - tile.FromNeedle,
                                                        length = length,
                                                        toPosState = fromPos,
                                                        rangeMark = currRange.rangeMark
                                                    };
                                                    actOutInfos.Add(tmpRi);
                                                }

                                                // Marking the slots here makes later placeholder
                                                // rows skip them. Once every slot is true, the row
                                                // loop returns early.
                                                Enumerable.Repeat(true, length).ToArray().CopyTo(needleMatched, fromPosState);
                                            }
                                        }
                                        fromPosKeInRange += length;
                                        fromPosState += length;
                                        fromPosKe += length;
                                        fromPos += length;
                                    }
                                    else
                                    {
                                        length = 1;
                                        fromPosKeInRange += length;
                                        fromPosState += length;
                                        fromPosKe += length;
                                        fromPos += length;
                                    }
                                }
                            }
                        }
                    }
                    if (tileRangeFinished)
                    {
                        break;
                    }
                }
            }
            return;
        }

        /// <summary>
        /// Gets the knitting rows of matching row.
        /// </summary>
        /// <param name="matchingRow">The matching row.</param>
        /// <param name="tile">The tile.</param>
        /// <returns>List&lt;IRowData&gt;.</returns>
        private List<IRowData> GetKnittingRowsOfMatchingRow(IRowData matchingRow, KeTile tile)
        {
            var knittingRows = new List<IRowData>();
            int searchStartRowIndex = matchingRow.RowIndex;
            // The knitting rows of a placeholder are the tile rows after it, up to the next
            // placeholder row or the end of the tile.
            foreach (KeTile.RowData rd in tile.RowList.Where(entry => entry.RowIndex > searchStartRowIndex))
            {
                if (rd.SymbolId == SymbolId.WPLACEHOLDER)
                {
                    break;
                }
                knittingRows.Add(actModule.StateData.GetRowByIndex(rd.RowIndex));
            }
            return knittingRows;
        }

        /// <summary>
        /// Copies the matched ke data to pe.
        /// </summary>
        /// <param name="knittingRows">The knitting rows.</param>
        /// <param name="posInKe">The position in ke.</param>
        /// <param name="posInPe">The position in pe.</param>
        /// <param name="count">The count.</param>
        private void CopyMatchedKeDataToPe(List<IRowData> knittingRows, int posInKe, int posInPe, int count)
        {
            IPatternElementStateData stateData = actMatchingPe.StateData;
            int nrOfRows = stateData.NrOfRows;
            // The pattern element grows to as many rows as the longest knitting row set matched so
            // far. New rows are filled with Float so that unmatched needles stay inactive.
            if (nrOfRows < knittingRows.Count)
            {
                // The new rows are inserted at the last existing row, so row 0 keeps any data
                // already copied into it.
                foreach (IRowData row in stateData.InsertRows(nrOfRows - 1, knittingRows.Count - nrOfRows, true, false, false))
                {
                    INeedleDataNeedleActionFrontRw nanf = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
                    INeedleDataNeedleActionRearRw nanr = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
                    nanf.Fill(0, nanf.Length, NeedleActionId.Float);
                    nanr.Fill(0, nanr.Length, NeedleActionId.Float);
                    row.Set(NeedleDataKind.NeedleActionFront, nanf);
                    row.Set(NeedleDataKind.NeedleActionRear, nanr);
                }
            }
            // Tracks, per copied needle, whether an earlier knitting row already had a Float
            // pair at that needle.
            bool[] needleMatchedState = new bool[count];
            int destRowidx = 0;
            foreach (IRowData row in knittingRows)
            {
                IRowData dest = stateData.GetRowByIndex(destRowidx);
                row.CopyNeedles(posInKe, posInPe, count, needleDataForCopy, ConsiderRacking.None, dest);
                INeedleDataNeedleActionFront narfSource = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
                INeedleDataNeedleActionRear narrSource = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);
                INeedleDataNeedleActionFrontRw narfDest = dest.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
                INeedleDataNeedleActionRearRw narrDest = dest.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
                bool change = false;

                for (int i = 0; i < count; i++)
                {
                    // After a needle has had a Float row, a later row that copies Undefined on
                    // both beds is turned back into Float instead of being left as default.
                    if (needleMatchedState[i])//if we set the actions, don't overwrite them except possibility X to Y !!!
                    {
                        if (narfDest[posInPe + i] == NeedleActionId.Undefined && narrDest[posInPe + i] == NeedleActionId.Undefined)
                        {
                            narfDest[posInPe + i] = NeedleActionId.Float;
                            narrDest[posInPe + i] = NeedleActionId.Float;
                            change = true;
                        }
                    }
                    // Locking is decided from the source row, so it takes effect from the next row
                    // on.
                    if (narfSource[posInKe + i] == NeedleActionId.Float && narrSource[posInKe + i] == NeedleActionId.Float)//needles are set -> lock and never overwrite!!!
                    {
                        needleMatchedState[i] = true;
                    }
                }
                if (change)
                {
                    dest.Set(NeedleDataKind.NeedleActionFront, narfDest);
                    dest.Set(NeedleDataKind.NeedleActionRear, narrDest);
                }

                KeKey16 keKey = actModule.Key;
                INeedleDataKeKeyRw keKeyDataSet = dest.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).GetWriteable();
                INeedleDataKeOffsetYRw offsetKeYDataSet = dest.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY).GetWriteable();
                INeedleDataKeOffsetXRw offsetKeXDataSet = dest.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX).GetWriteable();
                keKeyDataSet.Fill(posInPe, count, keKey);
                // The Y offset stores the knitting element row index and the X offset stores the
                // knitting element needle. This lets each pattern needle be traced back to its
                // source cell.
                offsetKeYDataSet.Fill(posInPe, count, (ushort)row.RowIndex);
                var offsetKeData = offsetKeXDataSet.OpenDirectData();
                for (int i = 0; i < count; ++i)
                {
                    offsetKeData[posInPe + i] = (ushort)(posInKe + i);
                }
                // Closing with true commits the direct writes before the array is set on the row.
                offsetKeXDataSet.CloseDirectData(true);
                dest.Set(NeedleDataKind.KeOffsetX, offsetKeXDataSet);
                dest.Set(NeedleDataKind.KeKey, keKeyDataSet);
                dest.Set(NeedleDataKind.KeOffsetY, offsetKeYDataSet);

                // Row-wide control data, such as racking, colors and yarn guide, is taken from the
                // knitting row. Later matches copy into the same destination rows, so they
                // overwrite it.
                dest.CopyRowData(row, controlDataForCopy, null, false, false, false);
                // Information, how the pattern row has been found in the KE.
                SymbolId symbol = SymbolId.NULL;
                KeTile.RowData tileRow = actKeTile.RowList.FirstOrDefault(entry => entry.RowIndex == row.RowIndex);
                if (tileRow != null) symbol = tileRow.SymbolId;
                // The symbol of the source tile row is stored on the destination row. It stays
                // NULL when the row is not in the tile's row list.
                dest.MetaData.SetCustomMetaData("MatchingRowInfo", new CustomMetaDataItem { Value = symbol });
                ++destRowidx;
            }
        }
        /// <summary>
        /// Gets the matching groups from ke.
        /// </summary>
        /// <param name="matchingRow">The matching row.</param>
        /// <param name="rangeToCompute">The range to compute.</param>
        /// <returns>List&lt;PhxSpan&lt;System.Int32&gt;&gt;.</returns>
        private List<PhxSpan<int>> GetMatchingGroupsFromKe(IRowData matchingRow, PhxSpan<int> rangeToCompute)
        {
            List<PhxSpan<int>> ret = new List<PhxSpan<int>>();
            INeedleDataSymbolId symbolId = matchingRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId);
            INeedleDataRangeMarks rangeMarks = matchingRow.GetOrDefault<INeedleDataRangeMarks>(NeedleDataKind.NeedleRangeMarks);
            for (int i = rangeToCompute.Start; i < rangeToCompute.Start + rangeToCompute.Count; ++i)
            {
                // Needles whose symbol id is 0 form no group and therefore can never be matched.
                if (symbolId[i] != 0)
                {
                    // Needles without a range mark are single groups. Marked needles form one
                    // group that runs until the mark value changes.
                    if (rangeMarks[i] == 0)//if currently no rangeMark was set just add a needle group of size 1
                    {
                        PhxSpan<int> span = new PhxSpan<int>();
                        span.Start = i;
                        span.Count = 1;
                        ret.Add(span);
                    }
                    else                    //if rangeMark was set search for the end of the rangeMark, the end is indicated by a change in RangeMarks
                    {
                        for (int idx = i; idx <= rangeToCompute.Start + rangeToCompute.Count; ++idx)
                        {
                            if (rangeMarks[idx] != rangeMarks[i])
                            {
                                PhxSpan<int> span = new PhxSpan<int>();
                                span.Start = i;
                                span.Count = idx - i;
                                ret.Add(span);
                                // The loop continues right after the group just found, because the
                                // for loop's increment adds one.
                                i = idx - 1;
                                break;
                            }
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Gets the length of the matching group.
        /// </summary>
        /// <param name="pos">The position.</param>
        /// <param name="matchingRanges">The matching ranges.</param>
        /// <returns>System.Int32.</returns>
        private int GetMatchingGroupLength(int pos, List<PhxSpan<int>> matchingRanges)
        {
            foreach (PhxSpan<int> range in matchingRanges)
            {
                if (pos >= range.Start && pos < range.Start + range.Count)
                {
                    // Returning 0 in the middle of a group stops a match from starting partway
                    // into a group.
                    if (pos > range.Start)// if you are not at the beginning of the current group return 0
                    {
                        return 0;
                    }
                    return range.Count;
                }
            }
            return 0;//return 0 if position not exists in the list of group
        }

        /// <summary>
        /// Determines whether [is group matching] [the specified position ke].
        /// </summary>
        /// <param name="posKe">The position ke.</param>
        /// <param name="posPattern">The position pattern.</param>
        /// <param name="length">The length.</param>
        /// <param name="symbols">The symbols.</param>
        /// <param name="allocFrontPattern">The alloc front pattern.</param>
        /// <param name="allocRearPattern">The alloc rear pattern.</param>
        /// <param name="rackingRearValue">The racking rear value.</param>
        /// <returns><c>true</c> if [is group matching] [the specified position ke]; otherwise, <c>false</c>.</returns>
        private bool IsGroupMatching(int posKe, int posPattern, int length, INeedleDataSymbolId symbols, INeedleDataNeedleAllocationFrontRw allocFrontPattern,
            INeedleDataNeedleAllocationRearRw allocRearPattern, sbyte rackingRearValue)
        {
            for (int i = 0; i < length; ++i)
            {
                // The rear allocation is read at the pattern position minus the rear racking
                // value, so the rear bed is compared in its racked position. For example, with
                // posPattern + i = 20 and racking 2, rear needle 18 is checked against front
                // needle 20.
                if (!IsMatching(symbols[posKe + i], allocFrontPattern[posPattern + i], allocRearPattern[posPattern + i - rackingRearValue]))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Determines whether the specified symbol identifier ke is matching.
        /// </summary>
        /// <param name="symbolIdKe">The symbol identifier ke.</param>
        /// <param name="allocIdFrontPattern">The alloc identifier front pattern.</param>
        /// <param name="allocIdRearPattern">The alloc identifier rear pattern.</param>
        /// <returns><c>true</c> if the specified symbol identifier ke is matching; otherwise, <c>false</c>.</returns>
        private bool IsMatching(SymbolId symbolIdKe, NeedleAllocationId allocIdFrontPattern, NeedleAllocationId allocIdRearPattern)
        {
            // Each knitting element symbol states a requirement on front and rear allocation. Any
            // symbol not listed here never matches.
            if (symbolIdKe == SymbolId.CDOUBLE)
            {
                if (allocIdFrontPattern != NeedleAllocationId.Empty && allocIdRearPattern != NeedleAllocationId.Empty)
                {
                    return true;
                }
            }
            else if (symbolIdKe == SymbolId.CFRONT)
            {
                if (allocIdFrontPattern != NeedleAllocationId.Empty)
                {
                    return true;
                }
            }
            else if (symbolIdKe == SymbolId.CFRONTBUTNOTREAR)
            {
                if (allocIdFrontPattern != NeedleAllocationId.Empty && allocIdRearPattern == NeedleAllocationId.Empty)
                {
                    return true;
                }
            }
            else if (symbolIdKe == SymbolId.CREAR)
            {
                if (allocIdRearPattern != NeedleAllocationId.Empty)
                {
                    return true;
                }
            }
            else if (symbolIdKe == SymbolId.CFREEREAR)
            {
                if (allocIdRearPattern == NeedleAllocationId.Empty)
                {
                    return true;
                }
            }
            else if (symbolIdKe == SymbolId.CFREEFRONT)
            {
                // CFREEFRONT matches regardless of allocation.
                return true;
            }
            else if (symbolIdKe == SymbolId.CREARBUTNOTFRONT)
            {
                if (allocIdFrontPattern == NeedleAllocationId.Empty && allocIdRearPattern != NeedleAllocationId.Empty)
                {
                    return true;
                }
            }
            else if (symbolIdKe == SymbolId.CNOTFRONT)
            {
                if (allocIdFrontPattern == NeedleAllocationId.Empty)
                {
                    return true;
                }
            }
            else if (symbolIdKe == SymbolId.CNOTREAR)
            {
                // CNOTREAR requires both beds to be unallocated.
                if (allocIdFrontPattern == NeedleAllocationId.Empty && allocIdRearPattern == NeedleAllocationId.Empty)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Finds the first position.
        /// </summary>
        /// <returns>System.Int32.</returns>
        private int FindFirstPos()
        {
            // With no inserts the result stays Int32.MaxValue. Since the insert loop then does not
            // run, the value is not used.
            int ret = Int32.MaxValue;
            foreach (MatchingInsertInfo mI in actInsertInfo)
            {
                if (mI.toPosState < ret) ret = mI.toPosState;
            }
            return ret;
        }

        /// <summary>
        /// Gets the length from insert information.
        /// </summary>
        /// <returns>System.Int32.</returns>
        private int GetLengthFromInsertInfo()
        {
            int ret = 0;
            // The output width is the sum of each insert's length times its repeat count. For
            // example, inserts (length 4, count 2) and (length 3, count 1) give 11.
            actInsertInfo.ForEach(e => { ret += e.countInsert * e.length; });
            return ret;
        }

        #endregion Methodes

        #region RangeComparer Class
        private sealed class RangeComparer : IComparer<MatchingInsertInfo>
        {
            #region IComparer<MatchingInsertInfo> Members
            public int Compare(MatchingInsertInfo ra1, MatchingInsertInfo ra2)
            {
                // Null entries sort before non-null ones. Non-null entries are ordered by their
                // knitting element start position.
                if (ra1 == null && ra2 == null)
                {
                    return 0;
                }
                else if (ra1 != null && ra2 == null)
                {
                    return 1;
                }
                else if (ra1 == null)
                {
                    return -1;
                }

                return ra1.fromPosKe.CompareTo(ra2.fromPosKe);
            }

            #endregion IComparer<MatchingInsertInfo> Members
        }
        #endregion

        #endregion private
    }

}
