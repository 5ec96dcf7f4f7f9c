/*
 * Computes where a search-and-replace exchange constraint matches, maps those matches back to
 * knitting element origins, and inserts knitting elements into pattern elements.
 * UpdateExchangeResult fills a constraint's ResultPositions, an array of bit arrays indexed
 * [row][needle]. The mask comes from a pattern-element search, from a direct scan of knitting
 * element offsets, or from a query run through searchQueryParser. It can then be narrowed to the
 * selection of SearchTargetStateData, and the call clears CurrentStatus.ExchangeCache. The
 * first-position getters read those masks back from CurrentStatus and turn hit cells into origin
 * positions using the offset needle data of SearchSourceStateData. InsertKe localizes a module
 * into a pattern element's project and inserts that module's region state data into the element,
 * while NeedleDataCache allocates only the lists whose options are enabled.
 */
namespace Phx.Components.Business
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using Phx.Components.Business.Localizing;
    using Phx.Components.Data;
    using Phx.Components.Data.PatternData;
    using Phx.Components.Data.PatternData.KnittingElements;
    using Phx.Components.Data.PatternData.State;
    using Phx.Components.Technic;
    using Phx.Components.ViewModelFactory.Drawing;

    /// <summary>
    /// Class for performing a search and replace operation.
    /// </summary>
    internal partial class SearchAndReplace : ISearchAndReplace
    {
        #region Public Methods and Operators


        /// <summary>
        ///     Updates the exchange result.
        /// </summary>
        /// <param name="exchangeConstraint">The search constraint.</param>
        /// <param name="shouldUpdateHitPoints">if set to <c>true</c> the hit points should be updated.</param>
        private void UpdateExchangeResult(ExchangeConstraint exchangeConstraint, bool shouldUpdateHitPoints = true)
        {
            // is pattern element search
            if (exchangeConstraint.IsPatternElement)
            {
                // Pattern-element constraints take their mask from FindPatternElementForExchange;
                // neither the needle data query nor the selection narrowing below applies to them.
                exchangeConstraint.ResultPositions =
                    this.FindPatternElementForExchange(
                        (ExchangeConstraintPatternElement)exchangeConstraint);
                // The exchange cache is cleared whenever ResultPositions is replaced, before
                // UpdateExchangeHits may run at the end.
                this.CurrentStatus.ExchangeCache.ResetExchangeCache();
            }
            else
            {
                // Any constraint that is not a pattern element is cast to ExchangeNeedleData; a
                // different subtype makes this cast throw InvalidCastException.
                var exchangeNeedleData = (ExchangeNeedleData)exchangeConstraint;

                // is not pattern element search / is not KnittingElement NeedleData kind
                BitArray[] resultPositions;
                var kind = exchangeNeedleData.Kind;
                // This is the default query, which matches the constraint's kind against
                // ValueFront; the KeKey, stitch length, form flag and system modification kinds
                // replace it below.
                var tmpCommand = this.BuildSearchCommand(kind, exchangeNeedleData.ValueFront);

                if (kind == NeedleDataKind.KeKey)
                {
                    // For KeKey the query value is the numeric key of the regionized module, not
                    // ValueFront.
                    var ke = exchangeNeedleData.RegionizedModule.Key;
                    tmpCommand = this.BuildSearchCommand(kind, (int)ke.Key);
                }

                var state = this.SearchSourceStateData;
                // Expanded and technic states skip the direct scan below, so KeKey searches on
                // them go through the query parser with the key command built above.
                var isExpanded = state is IExpandedStateData;
                var isTechnic = state is ITechnicStateData;
                
                // In this case a key hit only counts when every cell of the element block around
                // it carries the expected offset layout.
                if (kind == NeedleDataKind.KeKey &&
                    !isExpanded && !isTechnic)
                {
                    // Matched blocks are only ever set in this mask and never cleared, and origins
                    // go into a fresh list, so hits from an earlier run do not carry over.
                    resultPositions = this.CreateInitialBitArray();
                    exchangeNeedleData.KnittingElementPositions = new List<Position<int>>();

                    var searchedKe = exchangeNeedleData.RegionizedModule.Key;
                    // The block size defaults to GetKnittingElementSize, and (yPos, xPos) are the
                    // Y and X offsets that a block's anchor cell must carry.
                    var size = this.GetKnittingElementSize();
                    var xPos = 0;
                    var yPos = 0;
                    var isRepetition = false;

                    // When the host module is found and has valid repetitions, a repetition module
                    // takes its block size from the repetition drawing size and anchors at X
                    // offset 1. Otherwise the defaults stay, but isRepetition is still true and
                    // the shifted loops below are used.
                    if (exchangeNeedleData.RegionizedModule.MetaData.IsRepetition)
                    {
                        isRepetition = true;
                        // The host is looked up by the unflagged key; if it is not found, the
                        // repetition instance is created but never initialized.
                        var module = PatternProjectData.ModuleCollection.GetModuleRegionHost(exchangeNeedleData.RegionizedModule.Key.UnFlaggedKey);
                        var repetition = DependencyInjectionFactory.GetInstance<IPatternElementRepetition>();

                        if (module != null)
                        {
                            // ActiveRegionKind is set before Init so that the repetition is built
                            // for the region named in the constraint's key; this changes the host
                            // module's metadata.
                            module.Module.MetaData.ActiveRegionKind = exchangeNeedleData.RegionizedModule.Key.ModuleRegionKind;
                            repetition.Init(module.Module, true);
                            if (repetition.HasValidRepetitions)
                            {
                                // With xPos set to 1, the checks and marks below are shifted by
                                // one needle relative to the anchor cell.
                                size = new Size(repetition.RepetitionElementDrawingSize.Width, repetition.RepetitionElementDrawingSize.Height);
                                xPos = 1;

                                switch (repetition.RepetitionType)
                                {
                                    case RepetitionType.Simply:
                                        break;
                                    case RepetitionType.SimplyAran:
                                        break;
                                    case RepetitionType.ComplexAran:
                                        break;
                                }
                            }
                        }
                    }

                    // Rows are scanned from SearchRowIndexFrom to SearchRowIndexTo inclusive, and
                    // every needle of each row is tested.
                    for (var rowIndex = this.CurrentStatus.SearchRowIndexFrom;
                        rowIndex <= this.CurrentStatus.SearchRowIndexTo;
                        rowIndex++)
                    {
                        var row = state.GetRowByIndex(rowIndex);
                        var keyNeedleData = row.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey);

                        for (var needleIndex = 0; needleIndex < state.NrOfNeedles; needleIndex++)
                        {
                            // Only key equality starts a block check; the other cells of the block
                            // are compared by their offsets alone, not by their key.
                            if (keyNeedleData[needleIndex].Key == searchedKe.Key)
                            {
                                // Offsets are read only for key hits and only on the candidate
                                // row; each block row is fetched again inside the checks.
                                var offsetYNeedleData = row.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY);
                                var offsetXNeedleData = row.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX);
                                var isMatching = false;

                                // The candidate must itself carry the anchor offsets, which are
                                // (0, 0) normally and (0, 1) for a valid repetition, so each
                                // element is reported from a single cell.
                                if (offsetYNeedleData[needleIndex] == yPos && offsetXNeedleData[needleIndex] == xPos)
                                {
                                    isMatching = true;

                                    if (isRepetition)
                                    {
                                        // In the repetition check, for y from yPos and x from xPos
                                        // up to the size, the cell at row rowIndex + y and needle
                                        // needleIndex + x - xPos must have offset Y equal to y and
                                        // offset X equal to x. For example, width 3, height 2 and
                                        // xPos 1 test needles n and n+1 on rows r and r+1 for X
                                        // offsets 1 and 2.
                                        for (var y = yPos; y < size.Height; y++)
                                        {
                                            var repRow = state.GetRowByIndex(rowIndex + y);
                                            // A null row, such as one past the end of the state,
                                            // makes the candidate fail instead of matching partly.
                                            if (repRow != null)
                                            {
                                                var repKey = repRow.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY);
                                                var repKex = repRow.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX);
                                                for (var x = xPos; x < size.Width; x++)
                                                {
                                                    if (repKey[needleIndex + x - xPos] != y ||
                                                        repKex[needleIndex + x - xPos] != x)
                                                    {
                                                        isMatching = false;
                                                        break;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                isMatching = false;
                                            }

                                            // Stops at the first failing row, because the inner
                                            // break only leaves the needle loop.
                                            if (isMatching == false)
                                            {
                                                break;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // In the plain check, every cell of the size.Width by
                                        // size.Height block starting at the candidate must carry
                                        // offsets equal to its distance from the candidate. For
                                        // example, a 2 by 2 element at row 5, needle 10 needs (Y,
                                        // X) offsets (0,0) and (0,1) on row 5 and (1,0) and (1,1)
                                        // on row 6.
                                        for (var y = 0; y < size.Height; y++)
                                        {
                                            var repRow = state.GetRowByIndex(rowIndex + y);
                                            if (repRow != null)
                                            {
                                                var repKey = repRow.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY);
                                                var repKex = repRow.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX);
                                                for (var x = 0; x < size.Width; x++)
                                                {
                                                    if (repKey[needleIndex + x] != y ||
                                                        repKex[needleIndex + x] != x)
                                                    {
                                                        isMatching = false;
                                                        break;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                isMatching = false;
                                            }

                                            // As in the repetition check, a failed row ends the
                                            // check for this candidate.
                                            if (isMatching == false)
                                            {
                                                break;
                                            }
                                        }
                                    }
                                }

                                if (isMatching)
                                {
                                    // The whole block is marked, not only the anchor cell, so the
                                    // mask covers every cell of the matched element.
                                    if (isRepetition)
                                    {
                                        for (var y = 0; y < size.Height; y++)
                                        {
                                            for (var x = 0; x < size.Width; x++)
                                            {
                                                // Marks size.Width by size.Height cells shifted back
                                                // by xPos and yPos from the candidate. With xPos 1
                                                // and width 3, the marked needles run from
                                                // needleIndex - 1 to needleIndex + 1.
                                                resultPositions[rowIndex + y - yPos][needleIndex + x - xPos] = true;
                                            }
                                        }

                                        // The stored position is the anchor cell as (needle, row),
                                        // not the corner of the marked block.
                                        exchangeNeedleData.KnittingElementPositions.Add(
                                            new Position<int>(needleIndex, rowIndex));
                                    }
                                    else
                                    {
                                        for (var y = 0; y < size.Height; y++)
                                        {
                                            for (var x = 0; x < size.Width; x++)
                                            {
                                                // Marks the block whose top-left cell is the
                                                // candidate; in the 2 by 2 example this is rows 5
                                                // and 6, needles 10 and 11.
                                                resultPositions[rowIndex + y][needleIndex + x] = true;
                                            }
                                        }

                                        exchangeNeedleData.KnittingElementPositions.Add(
                                            new Position<int>(needleIndex, rowIndex));
                                    }
                                }
                            }
                        }
                    }

                    this.CurrentStatus.ExchangeCache.ResetExchangeCache();
                }
                else
                {
                    // Stitch length searches always query front and rear together from ValueFront
                    // and ValueRear, whichever side the constraint's kind names.
                    if (kind == NeedleDataKind.StitchLengthIndexFront || kind == NeedleDataKind.StitchLengthIndexRear)
                    {
                        tmpCommand = this.BuildSearchCommand(NeedleDataKind.StitchLengthIndexFront, NeedleDataKind.StitchLengthIndexRear, exchangeNeedleData.ValueFront, exchangeNeedleData.ValueRear);
                    }

                    // For FormFlags, ValueFront holds the flags and ValueRear selects the query.
                    if (kind == NeedleDataKind.FormFlags)
                    {
                        var qBuilder = DependencyInjectionFactory.GetInstance<ISearchQueryBuilder>();
                        // A ValueRear of 0 searches the flags alone; any other value is passed to
                        // SearchFormFlagsWithFormModules as a KeKey16 form module key.
                        if (exchangeNeedleData.ValueRear == 0)
                        {
                            tmpCommand = qBuilder.SearchFormFlags(
                                (FormFlags)exchangeNeedleData.ValueFront,
                                true);
                        }
                        else
                        {
                            var moduleKey = new KeKey16 { Key = (ushort)exchangeNeedleData.ValueRear };
                            tmpCommand = qBuilder.SearchFormFlagsWithFormModules(
                                moduleKey,
                                (FormFlags)exchangeNeedleData.ValueFront);
                        }
                    }

                    // System modification searches, like stitch length, combine front and rear
                    // into one query regardless of which side was requested.
                    if (kind == NeedleDataKind.SystemModificationFront || kind == NeedleDataKind.SystemModificationRear)
                    {
                        tmpCommand = this.BuildSearchCommand(NeedleDataKind.SystemModificationFront, NeedleDataKind.SystemModificationRear, exchangeNeedleData.ValueFront, exchangeNeedleData.ValueRear);
                    }

                    var searchWatch = new System.Diagnostics.Stopwatch();
                    searchWatch.Start();
                    // Needed to update the source rows for the search query parser. Otherwise searching in newly imported maschines will fail.
                    searchQueryParser.SourceRows = state.Rows.ToArray();
                    // The parser's result is used as the mask as is, indexed [row][needle] like
                    // the direct scan's mask.
                    resultPositions = searchQueryParser.SearchNd(tmpCommand);
                    searchWatch.Stop();
                }

                // Narrows the mask to the selection, so that a cell stays a hit only if the same
                // row and needle are selected in SearchTargetStateData.
                if (this.CurrentStatus.SearchInSelection)
                {
                    // search selection
                    tmpCommand = this.BuildSearchCommand(
                        NeedleDataKind.Selection,
                        1);
                    var stateTemp = this.SearchTargetStateData;

                    // Needed to update the source rows for the search query parser. Otherwise searching in newly imported maschines will fail.
                    searchQueryParser.SourceRows = stateTemp.Rows.ToArray();
                    // selPos1 is the accumulator; selection values 1, 5, 3 and 7 are queried one
                    // by one and OR-ed into it cell by cell. Each query re-assigns SourceRows from
                    // the target state first.
                    var selPos1 = searchQueryParser.SearchNd(tmpCommand);
                    tmpCommand = this.BuildSearchCommand(
                        NeedleDataKind.Selection,
                        5);

                    // Needed to update the source rows for the search query parser. Otherwise searching in newly imported maschines will fail.            
                    searchQueryParser.SourceRows = stateTemp.Rows.ToArray();
                    var selPos2 = searchQueryParser.SearchNd(tmpCommand);

                    // The OR loops use selPos1's dimensions and read the other mask at the same
                    // indices.
                    for (var index = 0; index < selPos1.Length; index++)
                    {
                        for (var j = 0; j < selPos1[index].Length; j++)
                        {
                            selPos1[index][j] = selPos2[index][j] || selPos1[index][j];
                        }
                    }

                    tmpCommand = this.BuildSearchCommand(
                        NeedleDataKind.Selection,
                        3);

                    // Needed to update the source rows for the search query parser. Otherwise searching in newly imported maschines will fail.            
                    searchQueryParser.SourceRows = stateTemp.Rows.ToArray();
                    var selPos3 = searchQueryParser.SearchNd(tmpCommand);

                    for (var index = 0; index < selPos1.Length; index++)
                    {
                        for (var j = 0; j < selPos1[index].Length; j++)
                        {
                            selPos1[index][j] = selPos3[index][j] || selPos1[index][j];
                        }
                    }

                    tmpCommand = this.BuildSearchCommand(
                        NeedleDataKind.Selection,
                        7);

                    // Needed to update the source rows for the search query parser. Otherwise searching in newly imported maschines will fail.            
                    searchQueryParser.SourceRows = stateTemp.Rows.ToArray();
                    var selPos4 = searchQueryParser.SearchNd(tmpCommand);

                    for (var index = 0; index < selPos1.Length; index++)
                    {
                        for (var j = 0; j < selPos1[index].Length; j++)
                        {
                            selPos1[index][j] = selPos4[index][j] || selPos1[index][j];
                        }
                    }

                    // A row flagged IsRowSelected counts as selected on every needle, even where
                    // no cell carries a selection value.
                    for (var index = 0; index < selPos1.Length; index++)
                    {
                        if (stateTemp.GetRowByIndex(index).IsRowSelected)
                        {
                            for (var j = 0; j < selPos1[index].Length; j++)
                            {
                                selPos1[index][j] = true;
                            }
                        }
                    }

                    // The column count is taken from row 0, so the target needs at least one row;
                    // a selected column marks that needle in every row.
                    for (var j = 0; j < selPos1[0].Length; j++)
                    {
                        if (stateTemp.GetColumnByIndex(j).IsColumnSelected)
                        {
                            for (var index = 0; index < selPos1.Length; index++)
                            {
                                selPos1[index][j] = true;
                            }
                        }
                    }

                    // The AND uses resultPositions' dimensions, so the selection mask built from
                    // the target state must be at least as large as the result built from the
                    // source state.
                    for (var index = 0; index < resultPositions.Length; index++)
                    {
                        for (var j = 0; j < resultPositions[index].Length; j++)
                        {
                            resultPositions[index][j] = resultPositions[index][j] && selPos1[index][j];
                        }
                    }
                }

                // Both the direct scan and the query result are stored here; the pattern-element
                // branch above stores its own result.
                exchangeNeedleData.ResultPositions = resultPositions;
                this.CurrentStatus.ExchangeCache.ResetExchangeCache();
            }

            // With false, ResultPositions and the cache are still updated, but UpdateExchangeHits
            // is not called.
            if (shouldUpdateHitPoints)
            {
                this.UpdateExchangeHits();
            }
        }

        #endregion

        #region Internal Methods


        /// <summary>
        /// Gets the search pattern element first positions.
        /// </summary>
        /// <returns>Enumerator containing the hits.</returns>
        internal IList<Position<int>> GetSearchPatternElementFirstPositions()
        {
            var result = new List<Position<int>>();

            // Returns FirstHits of the search pattern element as is, or a new empty list when no
            // search pattern element is set.
            if (this.CurrentStatus.SearchPatternElement != null)
            {
                return this.CurrentStatus.SearchPatternElement.FirstHits;
            }

            return result;
        }

        /// <summary>
        /// Gets the exchange pattern element first positions.
        /// </summary>
        /// <returns>Enumerator containing the hits.</returns>
        internal IList<Position<int>> GetExchangePatternElementFirstPositions()
        {
            var result = new List<Position<int>>();
            // Mirrors the search variant for the exchange pattern element, returning a new empty
            // list when none is set.
            if (this.CurrentStatus.ExchangePatternElement != null)
            {
                return this.CurrentStatus.ExchangePatternElement.FirstHits;
            }

            return result;
        }

        /// <summary>
        /// Gets the knitting element first positions of the search.
        /// </summary>
        /// <returns>Enumerator containing the positions</returns>
        internal IList<Position<int>> GetSearchKnittingElementFirstPositions()
        {
            // A HashSet collects the origins, so several hit cells of one element that map to the
            // same origin are kept once, as far as Position<int> equality treats them as equal.
            // The returned list follows the set's enumeration order.
            var result = new HashSet<Position<int>>();

            // Only the first KeKey constraint and the first ColorIndexFront constraint are used;
            // without a KeKey constraint the result is empty.
            var hitsKE = this.CurrentStatus.SearchConstraintsNeedleData.FirstOrDefault(itm =>
                itm.Kind == NeedleDataKind.KeKey);
            var hitsColor = this.CurrentStatus.SearchConstraintsNeedleData.FirstOrDefault(itm =>
                itm.Kind == NeedleDataKind.ColorIndexFront);
            if (hitsKE != null)
            {
                for (var row = 0; row < this.SearchSourceStateData.NrOfRows; row++)
                {
                    // Rows with no set bit are skipped before any of their needle data is fetched.
                    if (hitsKE.ResultPositions[row].Cast<bool>().Contains(true))
                    {
                        var rowData = this.SearchSourceStateData.GetRowByIndex(row);
                        var offY = rowData.GetOrDefault<INeedleDataKeOffsetY>(
                            NeedleDataKind.KeOffsetY);
                        var offX = rowData.GetOrDefault<INeedleDataKeOffsetX>(
                            NeedleDataKind.KeOffsetX);
                        var colors = rowData.GetOrDefault<INeedleDataColorIndexFront>(
                            NeedleDataKind.ColorIndexFront);

                        for (var needle = 0; needle < this.SearchSourceStateData.NrOfNeedles; needle++)
                        {
                            if (hitsKE.ResultPositions[row][needle])
                            {
                                if (hitsColor != null)
                                {
                                    // With a color constraint, a hit cell counts only if its own
                                    // front color key equals that constraint's ValueFront.
                                    if (hitsColor.ValueFront == colors[needle].Key)
                                    {
                                        // Subtracting the cell's offsets gives the element's
                                        // origin; for example, a hit at needle 12, row 7 with
                                        // offset X 2 and offset Y 1 yields (10, 6).
                                        result.Add(new Position<int>(needle - offX[needle], row - offY[needle]));
                                    }
                                }
                                else
                                {
                                    result.Add(new Position<int>(needle - offX[needle], row - offY[needle]));
                                }
                            }
                        }
                    }
                }
            }

            return result.ToList();
        }

        /// <summary>
        /// Gets first positions of the knitting element exchange.
        /// </summary>
        /// <returns>Enumerator containing the positions</returns>
        internal IList<Position<int>> GetExchangeKnittingElementFirstPositions()
        {
            var result = new List<Position<int>>();

            // Uses the first KeKey exchange constraint, while row count, needle count and offsets
            // still come from SearchSourceStateData.
            var hitsKE = this.CurrentStatus.ExchangeListNeedleData.FirstOrDefault(itm =>
                itm.Kind == NeedleDataKind.KeKey);
            if (hitsKE != null)
            {
                for (var row = 0; row < this.SearchSourceStateData.NrOfRows; row++)
                {
                    if (hitsKE.ResultPositions[row].Cast<bool>().Contains(true))
                    {
                        var rowData = this.SearchSourceStateData.GetRowByIndex(row);
                        var offY = rowData.GetOrDefault<INeedleDataKeOffsetY>(
                            NeedleDataKind.KeOffsetY);
                        var offX = rowData.GetOrDefault<INeedleDataKeOffsetX>(
                            NeedleDataKind.KeOffsetX);

                        for (var needle = 0; needle < this.SearchSourceStateData.NrOfNeedles; needle++)
                        {
                            // Only cells whose offsets are both zero, meaning the element's own
                            // origin cell, are reported, so each element appears once and the list
                            // is in row-then-needle order.
                            if (hitsKE.ResultPositions[row][needle] && offX[needle] == 0 && offY[needle] == 0)
                            {
                                result.Add(new Position<int>(needle, row));
                            }
                        }
                    }
                }
            }

            return result;
        }

        #endregion

        #region Private Methods and Operators

        /// <summary>
        ///     Inserts the knitting element.
        /// </summary>
        /// <param name="module">The module.</param>
        /// <param name="patternElement">The insert position.</param>
        /// <returns>
        ///     Returns the inserted knitting element.
        /// </returns>
        private IModuleData InsertKe(IRegionizedModuleData module, IPatternElementData patternElement)
        {
            // The regionized module must also implement IModuleData, or this cast throws.
            // definedKind is kept so that the same region can be taken from the localized host.
            IModuleData m = (IModuleData)module;
            var definedKind = module.Key.ModuleRegionKind;
            IModuleRegionHost tmpKe;

            // A module that is not local and attached is replaced by the copy that
            // GetKeDataFromGuid resolves for its Id, with the lookup running against the search
            // source state. If nothing is found, the passed module is used.
            if (!m.IsLocalAndAttached)
            {
                var unit = DependencyInjectionFactory.GetInstance<IProcessUnitSharedMethods>();
                unit.State = this.SearchSourceStateData;
                IModuleData archiveKe;
                unit.GetKeDataFromGuid(m.Id, out archiveKe);
                if (archiveKe != null)
                {
                    m = archiveKe;
                }
            }

            // Localizing into the pattern element's project module collection yields tmpKe, the
            // host that the region is taken from; patternElement must implement
            // IKnittingElementBaseData.
            DependencyInjectionFactory.GetInstance<ILocalizer>().LocalizeKnittingElement(
                m,
                ((IKnittingElementBaseData)patternElement).PatternProject.ModuleCollection,
                out tmpKe);

            // The inserted state data is that of the localized host's region, not of the module
            // that is passed in or returned.
            var module1 = tmpKe.GetRegionizedModule(definedKind);
            var activeView = DependencyInjectionFactory.GetInstance<IGlobalStatus>().CurrentActiveDrawingNdAreaViewModel;
            bool shouldSyncHorizontalRows = true; // other version: activeView == null ? true : activeView.WorkingMode != WorkingMode.Technic (no technic working mode here)
            var inserter = DependencyInjectionFactory.GetInstance<IKEInsert>();
            var destArgs = DependencyInjectionFactory.GetInstance<IKEIStruct>();
            destArgs.DestStateData = patternElement.StateData;
            destArgs.KEStateData = module1.StateData;

            // If the destination has no design rows yet, mark all of its rows as design rows
            if (!destArgs.DestStateData.Rows.Any(i => i.IsDesignRow))
            {
                // Visual row numbers start at 1 and follow the order of Rows.
                int r = 1;
                foreach (var row in destArgs.DestStateData.Rows)
                {
                    row.IsDesignRow = true;
                    row.VisualRowNumber = r++;
                }
            }

            inserter.InsertTo(
                destArgs,
                1,
                ~(NeedleDataKind)0 /* NeedleDataExportFlags.All: other version; every needle data kind */,
                shouldSyncHorizontalRows,
                EdgingType.Exact);
            // Returns the module that was localized, which is the archived copy when one was
            // found, not the regionized module whose state data was inserted.
            return m;
        }

        #endregion

        /// <summary>
        /// Used to cache needle data.
        /// </summary>
        private partial class NeedleDataCache
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="NeedleDataCache" /> class.
            /// </summary>
            /// <param name="patternElementOptions">The pattern element options.</param>
            /// <param name="searchInSelection">if set to <c>true</c> [search in selection].</param>
            /// <param name="isPatternElement">if set to <c>true</c> [is pattern element].</param>
            public NeedleDataCache(PatternElementOptions patternElementOptions, bool searchInSelection, bool isPatternElement)
            {
                // Each list is created only when its option is enabled, or for Selections when
                // searching in selection; the others stay null, so readers must check the same
                // option first. The properties have no setters, so the set of allocated lists is
                // fixed at construction.
                this.IsPatternElement = isPatternElement;
                this.PatternElementOptions = patternElementOptions;
                this.SearchInSelection = searchInSelection;

                if (this.PatternElementOptions.IsOptionColor)
                {
                    this.ColorFront = new List<Key16[]>();
                    this.ColorRear = new List<Key16[]>();
                }

                // The needle action option also allocates the jacquard, knitting element key and
                // knitting element offset lists.
                if (this.PatternElementOptions.IsOptionNeedleAction)
                {
                    this.NeedleActionFront = new List<NeedleActionId[]>();
                    this.NeedleActionRear = new List<NeedleActionId[]>();
                    this.Jacquards = new List<JKey16[]>();
                    this.KnittingElements = new List<KeKey16[]>();
                    this.KnittingElementOffsetX = new List<ushort[]>();
                    this.KnittingElementOffsetY = new List<ushort[]>();
                }

                if (this.PatternElementOptions.IsOptionStitchLength)
                {
                    this.StitchLengthFront = new List<Key16[]>();
                    this.StitchLengthRear = new List<Key16[]>();
                }

                // The shape form option covers form flags, form module keys and transparency
                // together.
                if (this.PatternElementOptions.IsOptionShapeForm)
                {
                    this.ShapeFlags = new List<FormFlags[]>();
                    this.FormModuleKeys = new List<KeKey16[]>();
                    this.Transparency = new List<NeedleTransparency[]>();
                }

                // The not-sunken option allocates the system modification lists.
                if (this.PatternElementOptions.IsOptionNotSunken)
                {
                    this.SystemModificationFront = new List<SystemModificationKind[]>();
                    this.SystemModificationRear = new List<SystemModificationKind[]>();
                }

                if (this.PatternElementOptions.IsOptionStitchLengthSecond)
                {
                    this.StitchLengthSecondFront = new List<Key16[]>();
                    this.StitchLengthSecondRear = new List<Key16[]>();
                }

                if (this.SearchInSelection)
                {
                    this.Selections = new List<bool[]>();
                }
            }

            /// <summary>
            /// Gets a value indicating whether this instance is pattern element.
            /// </summary>
            /// <value>
            ///   <c>true</c> if this instance is pattern element; otherwise, <c>false</c>.
            /// </value>
            private bool IsPatternElement { get; }

            /// <summary>
            /// Gets the selections.
            /// </summary>
            /// <value>
            /// The selections.
            /// </value>
            private IList<bool[]> Selections { get; }

            /// <summary>
            /// Gets a value indicating whether search in selection.
            /// </summary>
            /// <value>
            ///   <c>true</c> if search in selection; otherwise, <c>false</c>.
            /// </value>
            private bool SearchInSelection { get; }

            /// <summary>
            /// Gets the stitch length front.
            /// </summary>
            /// <value>
            /// The stitch length front.
            /// </value>
            private IList<Key16[]> StitchLengthFront { get; }

            /// <summary>
            /// Gets the stitch length rear.
            /// </summary>
            /// <value>
            /// The stitch length rear.
            /// </value>
            private IList<Key16[]> StitchLengthRear { get; }

            /// <summary>
            /// Gets the stitch length second front.
            /// </summary>
            private IList<Key16[]> StitchLengthSecondFront { get; }

            /// <summary>
            /// Gets the stitch length second rear.
            /// </summary>
            private IList<Key16[]> StitchLengthSecondRear { get; }

            /// <summary>
            /// Gets the shape flags.
            /// </summary>
            /// <value>
            /// The shape flags.
            /// </value>
            private IList<FormFlags[]> ShapeFlags { get; }

            /// <summary>
            /// Gets the form module keys.
            /// </summary>
            /// <value>
            /// The form module keys.
            /// </value>
            private IList<KeKey16[]> FormModuleKeys { get; }

            /// <summary>
            /// Gets the transparency.
            /// </summary>
            /// <value>
            /// The transparency.
            /// </value>
            private IList<NeedleTransparency[]> Transparency { get; }

            /// <summary>
            /// Gets the not sunken front.
            /// </summary>
            /// <value>
            /// The not sunken front.
            /// </value>
            private IList<SystemModificationKind[]> SystemModificationFront { get; }

            /// <summary>
            /// Gets the not sunken rear.
            /// </summary>
            /// <value>
            /// The not sunken rear.
            /// </value>
            private IList<SystemModificationKind[]> SystemModificationRear { get; }

            /// <summary>
            /// Gets the search options.
            /// </summary>
            /// <value>
            /// The search options.
            /// </value>
            private PatternElementOptions PatternElementOptions { get; }

            /// <summary>
            /// Gets the color front.
            /// </summary>
            /// <value>
            /// The color front.
            /// </value>
            private IList<Key16[]> ColorFront { get; }

            /// <summary>
            /// Gets the color rear.
            /// </summary>
            /// <value>
            /// The color rear.
            /// </value>
            private IList<Key16[]> ColorRear { get; }

            /// <summary>
            /// Gets the needle action front.
            /// </summary>
            /// <value>
            /// The needle action front.
            /// </value>
            private IList<NeedleActionId[]> NeedleActionFront { get; }

            /// <summary>
            /// Gets the needle action rear.
            /// </summary>
            /// <value>
            /// The needle action rear.
            /// </value>
            private IList<NeedleActionId[]> NeedleActionRear { get; }

            /// <summary>
            /// Gets the knitting elements.
            /// </summary>
            /// <value>
            /// The knitting elements.
            /// </value>
            private IList<KeKey16[]> KnittingElements { get; }

            /// <summary>
            /// Gets the Jacquards.
            /// </summary>
            /// <value>
            /// The Jacquards.
            /// </value>
            private IList<JKey16[]> Jacquards { get; }

            /// <summary>
            /// Gets the knitting element offset x.
            /// </summary>
            /// <value>
            /// The knitting element offset x.
            /// </value>
            private IList<ushort[]> KnittingElementOffsetX { get; }

            /// <summary>
            /// Gets the knitting element  offset y.
            /// </summary>
            /// <value>
            /// The knitting element  offset y.
            /// </value>
            private IList<ushort[]> KnittingElementOffsetY { get; }
        }
    }
}
