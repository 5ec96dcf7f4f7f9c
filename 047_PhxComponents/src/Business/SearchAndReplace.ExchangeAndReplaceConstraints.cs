using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Business
{
    /// <summary>
    /// Provides searching and replacing controls on the pattern stage.
    /// </summary>
    internal partial class SearchAndReplace : ISearchAndReplace
    {
        /// <summary>
        /// Refreshes the hits of the control-data search constraints. When a kind is given, only
        /// constraints of that kind are searched again; the rest keep their previous ResultRows.
        /// </summary>
        private void UpdateSearchControlData(ControlDataKind? kind = null)
        {
            // Pattern-element search does not use control-data constraints, so there is nothing to
            // refresh in that mode.
            if (this.CurrentStatus.IsPatternElementSearch)
            {
                return;
            }

            if (this.CurrentStatus.SearchConstraintsControlData.Any())
            {
                List<SearchConstraintControlData> items = this.CurrentStatus.SearchConstraintsControlData;

                // Without a kind, the status list itself is iterated. With a kind, a filtered copy
                // is iterated; the entries are the same objects, so their results are still
                // written back.
                if (kind.HasValue)
                {
                    items = this.CurrentStatus.SearchConstraintsControlData.Where(itm => itm.Kind == kind.Value).ToList();
                }

                foreach (SearchConstraintControlData searchConstraint in items)
                {
                    // The row results honour the inverse and delete options. The default-row check
                    // below ignores the delete option and only takes the inverse flag.
                    var searchResultRows = this.SearchForControlData(
                        searchConstraint.Kind,
                        searchConstraint.ControlData,
                        searchConstraint.IsInvers,
                        searchConstraint.IsDelete);
                    searchConstraint.IsFoundInDefaultRow = this.SearchForDefaultControlData(
                        searchConstraint.Kind,
                        searchConstraint.ControlData,
                        searchConstraint.IsInvers);
                    // ResultRows is assigned only after both searches have finished, so the
                    // constraint never holds a half-updated state.
                    searchConstraint.ResultRows = searchResultRows;

                    // reset search cash
                    this.CurrentStatus.Cache.ResetSearchCache();
                }
            }
        }

        /// <summary>
        /// Refreshes needle-data search results. In pattern-element mode, only the single
        /// pattern-element constraint is searched, and the needle constraints are left unchanged.
        /// </summary>
        private void UpdateSearchNeedleData(NeedleDataKind? changedNeedleData = null)
        {
            if (this.CurrentStatus.IsPatternElementSearch)
            {
                // pattern-element search
                this.UpdateSearchResult(this.CurrentStatus.SearchPatternElement, false);
                return;
            }

            List<SearchConstraintNeedleData> items = this.CurrentStatus.SearchConstraintsNeedleData;

            // A given kind limits the refresh to constraints of that kind. Null refreshes every
            // needle constraint.
            if (changedNeedleData.HasValue)
            {
                items = this.CurrentStatus.SearchConstraintsNeedleData.Where(
                    itm => itm.Kind == changedNeedleData.Value).ToList();
            }

            foreach (SearchConstraintNeedleData searchConstraint in items)
            {
                // False is passed here, while the Add methods below pass true when they refresh a
                // single item.
                this.UpdateSearchResult(searchConstraint, false);
            }
        }

        /// <summary>
        /// Sets the inclusive row range to search, based on the working area. The range is [begin,
        /// end] over row indices of SearchSourceStateData.
        /// </summary>
        private void UpdateSearchRange()
        {
            int begin = 0, end = 0;
            IStateDataBase currentStateData = this.SearchSourceStateData;

            switch (this.WorkingArea)
            {
                case WorkingArea.Complete:
                    begin = 0;
                    // For 10 rows the range is 0..9.
                    end = (ushort)(currentStateData.NrOfRows - 1);
                    this.CurrentStatus.SearchInSelection = false;
                    break;
                case WorkingArea.Region:
                    // A region covers the rows from the first to the last row whose region key
                    // matches the working region. First and Last throw if no row carries that key,
                    // so the region must be present in the source rows.
                    begin = currentStateData.Rows.First(a => a.RegionOrSinglePatternKey.Key == this.CurrentStatus.WorkingModuleRegionData.Key.Key).RowIndex;
                    end = currentStateData.Rows.Last(a => a.RegionOrSinglePatternKey.Key == this.CurrentStatus.WorkingModuleRegionData.Key.Key).RowIndex;
                    this.CurrentStatus.SearchInSelection = false;
                    break;
                // Selection searches every row, like Complete, but sets SearchInSelection. That
                // flag is what limits the hits to the selection.
                case WorkingArea.Selection:
                    begin = 0;
                    end = (ushort)(currentStateData.NrOfRows - 1);
                    this.CurrentStatus.SearchInSelection = true;
                    break;
            }

            // Any WorkingArea value not handled above leaves the range at 0..0.
            this.CurrentStatus.SearchRowIndexFrom = begin;
            this.CurrentStatus.SearchRowIndexTo = end;
        }

        /// <summary>
        /// Refreshes the exchange control-data results. Works like UpdateSearchControlData, but
        /// inverse is always false for exchange entries.
        /// </summary>
        private void UpdateExchangeControlData(ControlDataKind? kind = null)
        {
            // Pattern-element exchange does not use control-data entries.
            if (this.CurrentStatus.IsPatternElementReplaceExchange)
            {
                return;
            }

            if (this.CurrentStatus.ExchangeListControlData.Any())
            {
                List<ExchangeControlData> items = this.CurrentStatus.ExchangeListControlData;

                if (kind.HasValue)
                {
                    items = this.CurrentStatus.ExchangeListControlData.Where(itm => itm.Kind == kind.Value).ToList();
                }

                foreach (ExchangeControlData exchangeConstraint in items)
                {
                    var searchResultRows = this.SearchForControlData(
                        exchangeConstraint.Kind,
                        exchangeConstraint.ControlData,
                        false,
                        exchangeConstraint.IsDelete);
                    exchangeConstraint.IsFoundInDefaultRow = this.SearchForDefaultControlData(
                        exchangeConstraint.Kind,
                        exchangeConstraint.ControlData,
                        false);
                    exchangeConstraint.ResultRows = searchResultRows;

                    // reset exchange cash
                    this.CurrentStatus.ExchangeCache.ResetExchangeCache();
                }
            }
        }

        /// <summary>
        /// Refreshes exchange needle results. In pattern-element mode, only the exchange pattern
        /// element is refreshed.
        /// </summary>
        private void UpdateExchangeNeedleData(NeedleDataKind? changedNeedleData = null)
        {
            if (this.CurrentStatus.IsPatternElementReplaceExchange)
            {
                // pattern-element replace/exchange
                this.UpdateExchangeResult(this.CurrentStatus.ExchangePatternElement, false);
                return;
            }

            List<ExchangeNeedleData> items = this.CurrentStatus.ExchangeListNeedleData;

            if (changedNeedleData.HasValue)
            {
                items = this.CurrentStatus.ExchangeListNeedleData.Where(
                    itm => itm.Kind == changedNeedleData.Value).ToList();
            }

            foreach (ExchangeNeedleData exchangeConstraint in items)
            {
                this.UpdateExchangeResult(exchangeConstraint, false);
            }
        }

        /// <summary>
        /// Adds a exchange constraint needle data to list. The item will be used as the replace value for each
        /// drawing row, where the source needle value corresponds with the search value of the list.
        /// </summary>
        /// <param name="drawingAttribute">The drawing attribute.</param>
        /// <param name="needleDataValue">The needle data value.</param>
        public void AddExchangeConstraintNeedleDataItem(DrawingAttributeKind drawingAttribute, int needleDataValue)
        {
            // Drawing attributes without a needle-data kind are ignored, and the list stays
            // unchanged.
            NeedleDataKind? kind = SearchAndReplaceUtilities.GetNeedleDataKindFromDrawingAttributeKind(drawingAttribute);
            if (kind.HasValue)
            {
                // Only one ShapeFlag entry is kept. Further shape values are folded into it, while
                // other kinds are always appended as new entries.
                if (kind.Value == NeedleDataKind.FormFlags)
                {
                    ExchangeNeedleData shapeFlag = this.CurrentStatus.ExchangeListNeedleData.FirstOrDefault(
                        x => x.Kind == NeedleDataKind.FormFlags);
                    if (shapeFlag != null)
                    {
                        // Values are OR-ed, as in the replace list. For example, 4 followed by 8
                        // gives 12, and adding 4 twice gives 4.
                        shapeFlag.ValueFront |= needleDataValue;
                        // Every change follows the same order: update the search position, drop
                        // the cached exchange results, then recompute this item with true.
                        this.SelectionHandler.UpdateSearchPosition();
                        this.CurrentStatus.ExchangeCache.ResetExchangeCache();
                        this.UpdateExchangeResult(shapeFlag, true);
                    }
                    else
                    {
                        ExchangeNeedleData needleData = new ExchangeNeedleData
                        {
                            Kind = kind.Value,
                            ValueFront = needleDataValue
                        };
                        this.CurrentStatus.ExchangeListNeedleData.Add(needleData);
                        this.SelectionHandler.UpdateSearchPosition();
                        this.CurrentStatus.ExchangeCache.ResetExchangeCache();
                        this.UpdateExchangeResult(needleData, true);
                    }
                }
                else
                {
                    ExchangeNeedleData needleData = new ExchangeNeedleData
                    {
                        Kind = kind.Value,
                        ValueFront = needleDataValue
                    };
                    this.CurrentStatus.ExchangeListNeedleData.Add(needleData);
                    this.SelectionHandler.UpdateSearchPosition();
                    this.CurrentStatus.ExchangeCache.ResetExchangeCache();
                    this.UpdateExchangeResult(needleData, true);
                }
            }
        }

        /// <summary>
        /// Adds a exchange constraint needle data to list. The item will be used as the replace value for each
        /// drawing row, where the source needle value corresponds with the search value of the list.
        /// </summary>
        /// <param name="drawingAttribute">The drawing attribute.</param>
        /// <param name="needleDataValueFront">The needle data value front.</param>
        /// <param name="needleDataValueRear">The needle data value rear.</param>
        public void AddExchangeConstraintNeedleDataItem(DrawingAttributeKind drawingAttribute, int needleDataValueFront, int needleDataValueRear)
        {
            // Two-value overload for entries with a front and a rear value.
            NeedleDataKind? kind = SearchAndReplaceUtilities.GetNeedleDataKindFromDrawingAttributeKind(drawingAttribute);
            if (kind.HasValue)
            {
                if (kind.Value == NeedleDataKind.FormFlags)
                {
                    ExchangeNeedleData shapeFlag = this.CurrentStatus.ExchangeListNeedleData.FirstOrDefault(
                        x => x.Kind == NeedleDataKind.FormFlags);
                    if (shapeFlag != null)
                    {
                        // The rear value accumulates by addition, as the front value does in the
                        // single-value overload.
                        shapeFlag.ValueRear += needleDataValueRear;

                        // The front value is overwritten when the new front is non-zero, or when
                        // the stored front is positive. So a new front of 0 clears a stored 5 to
                        // 0, but keeps a stored 0 or a negative value.
                        if (needleDataValueFront != 0 || shapeFlag.ValueFront > 0)
                        {
                            shapeFlag.ValueFront = needleDataValueFront;
                        }

                        this.SelectionHandler.UpdateSearchPosition();
                        this.CurrentStatus.ExchangeCache.ResetExchangeCache();
                        this.UpdateExchangeResult(shapeFlag, true);
                    }
                    else
                    {
                        ExchangeNeedleData needleData = new ExchangeNeedleData
                        {
                            Kind = kind.Value,
                            ValueFront = needleDataValueFront,
                            ValueRear = needleDataValueRear
                        };
                        this.CurrentStatus.ExchangeListNeedleData.Add(needleData);
                        this.SelectionHandler.UpdateSearchPosition();
                        this.CurrentStatus.ExchangeCache.ResetExchangeCache();
                        this.UpdateExchangeResult(needleData, true);
                    }
                }
                else if (false /* other version: kind.Value == NeedleDataKind.MiscFlag */)
                {
                    ExchangeNeedleData miscFlag = this.CurrentStatus.ExchangeListNeedleData.FirstOrDefault(
                        x => false /* other version: x.Kind == NeedleDataKind.MiscFlag */);

                    if (miscFlag != null)
                    {
                        if (needleDataValueFront != 0)
                        {
                            miscFlag.ValueFront = needleDataValueFront;
                        }

                        if (needleDataValueRear != 0)
                        {
                            miscFlag.ValueRear = needleDataValueRear;
                        }

                        this.SelectionHandler.UpdateSearchPosition();
                        this.CurrentStatus.ExchangeCache.ResetExchangeCache();
                        this.UpdateExchangeResult(miscFlag, true);
                    }
                    else
                    {
                        ExchangeNeedleData needleData = new ExchangeNeedleData
                        {
                            Kind = kind.Value,
                            ValueFront = needleDataValueFront,
                            ValueRear = needleDataValueRear
                        };
                        this.CurrentStatus.ExchangeListNeedleData.Add(needleData);
                        this.SelectionHandler.UpdateSearchPosition();
                        this.CurrentStatus.ExchangeCache.ResetExchangeCache();
                        this.UpdateExchangeResult(needleData, true);
                    }
                }
                else
                {
                    ExchangeNeedleData needleData = new ExchangeNeedleData
                    {
                        Kind = kind.Value,
                        ValueFront = needleDataValueFront,
                        ValueRear = needleDataValueRear
                    };
                    this.CurrentStatus.ExchangeListNeedleData.Add(needleData);
                    this.SelectionHandler.UpdateSearchPosition();
                    this.CurrentStatus.ExchangeCache.ResetExchangeCache();
                    this.UpdateExchangeResult(needleData, true);
                }
            }
        }

        /// <summary>
        /// Adds a exchange constraint knitting element item to list. The item will be used as the replace value for each
        /// drawing row, wherethe source needle value corresponds with the search value of the list.
        /// </summary>
        /// <param name="regionizedModule">The regionized module.</param>
        /// <param name="replaceMultiple">A value indicating whether the knitting element should be replaced multiple times (movement direction).</param>
        /// <param name="offsetY">The knitting element's relative max Y in relation to the insert point (startpoint) of the element in the pattern stage.</param>
        /// <param name="offsetX">The knitting element's relative X in relation to the insert point (startpoint) of the element in the pattern stage.</param>
        public void AddExchangeConstraintKnittingElementItem(IRegionizedModuleData regionizedModule, bool replaceMultiple, int offsetY, int offsetX)
        {
            ExchangeNeedleData knitElementItem = new ExchangeNeedleData
            {
                Kind = NeedleDataKind.KeKey,
                RegionizedModule = regionizedModule,
                CanReplaceKnittingElementMultiple = replaceMultiple,
                KnittingElementOffsetY = offsetY,
                KnittingElementOffsetX = offsetX
            };
            this.CurrentStatus.ExchangeListNeedleData.Add(knitElementItem);
            this.SelectionHandler.UpdateSearchPosition();
            this.CurrentStatus.ExchangeCache.ResetExchangeCache();
            this.UpdateExchangeResult(knitElementItem, true);
        }

        /// <summary>
        /// Adds a exchange constraint needle data to list. The item will be used as the replace value for each
        /// drawing row, where the source needle value corresponds with the search value of the list.
        /// </summary>
        /// <param name="drawingAttribute">The drawing attribute.</param>
        /// <param name="needleDataValueFront">The needle data value front.</param>
        /// <param name="needleDataValueRear">The needle data value rear.</param>
        public void AddExchangeConstraintNeedleDataItem(DrawingAttributeKind drawingAttribute, FormFlags needleDataValueFront, IRegionizedModuleData needleDataValueRear)
        {
            NeedleDataKind? kind = SearchAndReplaceUtilities.GetNeedleDataKindFromDrawingAttributeKind(drawingAttribute);
            if (kind.HasValue)
            {
                // Only one ShapeFlag entry is kept here as well. For an existing entry, only the
                // module and the rear value are updated, and the front form flags stay as they
                // were.
                if (kind.Value == NeedleDataKind.FormFlags)
                {
                    ExchangeNeedleData shapeFlag = this.CurrentStatus.ExchangeListNeedleData.FirstOrDefault(
                        x => x.Kind == NeedleDataKind.FormFlags);
                    if (shapeFlag != null)
                    {
                        shapeFlag.RegionizedModule = needleDataValueRear;
                        // The rear value is the module's unflagged key. Entries of other kinds
                        // store the module without setting ValueRear.
                        shapeFlag.ValueRear = needleDataValueRear.Key.UnFlaggedKey.Key;

                        this.SelectionHandler.UpdateSearchPosition();
                        this.CurrentStatus.ExchangeCache.ResetExchangeCache();
                        this.UpdateExchangeResult(shapeFlag, true);
                    }
                    else
                    {
                        ExchangeNeedleData needleData = new ExchangeNeedleData
                        {
                            Kind = kind.Value, ValueFront = (int)needleDataValueFront,
                            RegionizedModule = needleDataValueRear,
                            ValueRear = needleDataValueRear.Key.UnFlaggedKey.Key
                        };
                        this.CurrentStatus.ExchangeListNeedleData.Add(needleData);
                        this.SelectionHandler.UpdateSearchPosition();
                        this.CurrentStatus.ExchangeCache.ResetExchangeCache();
                        this.UpdateExchangeResult(needleData, true);
                    }
                }
                else
                {
                    ExchangeNeedleData needleData = new ExchangeNeedleData
                    {
                        Kind = kind.Value, ValueFront = (int)needleDataValueFront,
                        RegionizedModule = needleDataValueRear
                    };
                    this.CurrentStatus.ExchangeListNeedleData.Add(needleData);
                    this.SelectionHandler.UpdateSearchPosition();
                    this.CurrentStatus.ExchangeCache.ResetExchangeCache();
                    this.UpdateExchangeResult(needleData, true);
                }
            }
        }

        /// <summary>
        /// Adds a exchange constraint control data to list. The item will be used as the new value for each drawing row,
        /// where the searched control data corresponds with the search value of the list.
        /// </summary>
        /// <param name="controlDataKind">Kind of the control data.</param>
        /// <param name="controlData">The control data.</param>
        /// <param name="isDelete">Value indicating whether the control instruction is a delete instruction or not.</param>
        public void AddExchangeConstraintControlDataItem(ControlDataKind controlDataKind, IControlDataBase controlData, bool isDelete = false)
        {
            // Default entry for kinds that are neither single-valued nor merged. Such kinds are
            // appended, so several entries of the same kind can exist.
            ExchangeControlData exchangeConstraint = new ExchangeControlData { Kind = controlDataKind, IsDelete = isDelete };
            bool isMergeAlreadyExecuted = false;
            switch (controlDataKind)
            {
                // These kinds hold at most one entry. An existing entry of the kind is removed, so
                // the new value replaces it instead of adding to it.
                // other version (no such control data kinds here):
                // case ControlDataKind.Color:
                // case ControlDataKind.GripperSetting:
                // case ControlDataKind.Stitch:
                // case ControlDataKind.RepetitionSize:
                // {
                //     var existingEntry = this.CurrentStatus.ExchangeListControlData.FirstOrDefault(entry => entry.Kind == controlDataKind);
                //     if (existingEntry != null)
                //     {
                //         this.CurrentStatus.ExchangeListControlData.Remove(existingEntry);
                //     }
                //
                //     break;
                // }

                // PneumaticSetCollection entries are merged. The items already stored are added to
                // the incoming collection, so a single combined entry remains.
                case ControlDataKind.CollectionClamp:
                {
                    // Merge PneumaticSetCollections
                    exchangeConstraint = this.CurrentStatus.ExchangeListControlData.FirstOrDefault(entry => entry.Kind == controlDataKind);
                    if (exchangeConstraint != null)
                    {
                        // The merge only happens when both sides are writable clamp collections.
                        // Otherwise the found entry falls through to the shared tail and gets the
                        // incoming control data.
                        if (exchangeConstraint.ControlData.GetWriteable() is IControlDataCollectionClampRw controlDataCollectionClampRw
                            && controlData is IControlDataCollectionClampRw newControlDataCollectionClampRw)
                        {
                            foreach (CollectionClampItem item in controlDataCollectionClampRw.Items)
                            {
                                newControlDataCollectionClampRw.Add(item);
                            }

                            // The entry is removed and added again with the merged data, which
                            // moves it to the end of the list.
                            this.CurrentStatus.ExchangeListControlData.Remove(exchangeConstraint);
                            IControlDataBase newControlData = newControlDataCollectionClampRw as IControlDataBase;
                            exchangeConstraint.ControlData = newControlData;
                            this.CurrentStatus.ExchangeListControlData.Add(exchangeConstraint);
                            // Marks the merge as done, so the shared tail below does not add the
                            // entry a second time.
                            isMergeAlreadyExecuted = true;
                        }
                    }
                    else
                    {
                        // No collection entry exists yet, so a fresh one is created. It is filled
                        // and added by the shared tail.
                        exchangeConstraint = new ExchangeControlData { Kind = controlDataKind, IsDelete = isDelete };
                    }

                    break;
                }
            }

            // The shared tail sets the control data and appends the entry unless a merge did,
            // then resets the exchange cache and recounts the hits.
            if (!isMergeAlreadyExecuted)
            {
                exchangeConstraint.ControlData = controlData;
                this.CurrentStatus.ExchangeListControlData.Add(exchangeConstraint);
            }

            this.SelectionHandler.UpdateSearchPosition();
            this.CurrentStatus.ExchangeCache.ResetExchangeCache();
            this.UpdateExchangeHits();
        }

        /// <summary>
        /// Updates the exchange pattern element.
        /// </summary>
        /// <param name="patternElement">The pattern element.</param>
        /// <param name="options">The pattern element options.</param>
        public void UpdateExchangePatternElement(IPatternElementData patternElement, PatternElementOptions options)
        {
            // Both the element and its options are replaced before the cache reset, so the
            // recomputed hits use the new pair.
            this.CurrentStatus.ExchangePatternElement.PatternElement = patternElement;
            this.CurrentStatus.ExchangePatternElement.PatternElementOptions = options;
            this.SelectionHandler.UpdateSearchPosition();
            this.CurrentStatus.ExchangeCache.ResetExchangeCache();
            this.UpdateExchangeHits();
        }

        /// <summary>
        /// Removes a exchange constraint needle data kind from list.
        /// </summary>
        /// <param name="needleDataKind">Kind of the needle data.</param>
        public void RemoveExchangeConstraintNeedleDataItem(NeedleDataKind needleDataKind)
        {
            // Only the first entry of the given kind is removed, even if several entries of that
            // kind exist.
            ExchangeNeedleData needleData = this.CurrentStatus.ExchangeListNeedleData.Find(
                entry => entry.Kind == needleDataKind);
            if (needleData != null)
            {
                this.CurrentStatus.ExchangeListNeedleData.Remove(needleData);
                this.SelectionHandler.UpdateSearchPosition();
                this.CurrentStatus.ExchangeCache.ResetExchangeCache();
                this.UpdateExchangeHits();
            }
        }

        /// <summary>
        /// Removes a exchange constraint shape flag from list.
        /// </summary>
        /// <param name="needleDataKind">Kind of the needle data.</param>
        /// <param name="valueFront">The value front.</param>
        /// <param name="valueRear">The value rear.</param>
        public void RemoveExchangeConstraintShapeFlag(NeedleDataKind needleDataKind, int valueFront, int valueRear)
        {
            // Clears only the sides whose passed value is non-zero. The entry is removed only once
            // nothing is left on it.
            ExchangeNeedleData shapeFlag = this.CurrentStatus.ExchangeListNeedleData.Find(
                entry => entry.Kind == needleDataKind);
            if (shapeFlag != null)
            {
                if (valueFront != 0)
                {
                    shapeFlag.ValueFront = 0;
                }

                // Clearing the rear side also drops the module, because for shape flags the rear
                // value is derived from that module's key.
                if (valueRear != 0)
                {
                    shapeFlag.ValueRear = 0;

                    if (shapeFlag.RegionizedModule != null)
                    {
                        shapeFlag.RegionizedModule = null;
                    }
                }

                // A rear value of -1 counts as empty, just like 0.
                if (shapeFlag.ValueFront == 0 && (shapeFlag.ValueRear == 0 || shapeFlag.ValueRear == -1) && shapeFlag.RegionizedModule == null)
                {
                    this.CurrentStatus.ExchangeListNeedleData.Remove(shapeFlag);
                }

                this.SelectionHandler.UpdateSearchPosition();
                this.CurrentStatus.ExchangeCache.ResetExchangeCache();
                // The result is recomputed on the entry even when it was just removed from the
                // list. The total hit count is updated after that.
                this.UpdateExchangeResult(shapeFlag, true);
                this.UpdateExchangeHits();
            }
        }

        /// <summary>
        /// Removes a exchange constraint control data kind from list.
        /// </summary>
        /// <param name="controlDataKind">Kind of the control data.</param>
        public void RemoveExchangeConstraintControlDataItem(ControlDataKind controlDataKind)
        {
            ExchangeControlData controlData = this.CurrentStatus.ExchangeListControlData.Find(
                entry => entry.Kind == controlDataKind);
            if (controlData != null)
            {
                this.CurrentStatus.ExchangeListControlData.Remove(controlData);
                this.SelectionHandler.UpdateSearchPosition();
                this.CurrentStatus.ExchangeCache.ResetExchangeCache();
                this.UpdateExchangeHits();
            }
        }

        /// <summary>
        /// Removes one instruction from the merged clamp collection, and drops the whole entry when
        /// it holds only one item.
        /// </summary>
        public void RemoveExchangeConstraintCollectionClamp(IControlDataCollectionClamp oldControlDataCollectionClamp)
        {
            var collectionClampExchangeControlData = this.CurrentStatus.ExchangeListControlData.Find(entry => entry.Kind == ControlDataKind.CollectionClamp);
            if (collectionClampExchangeControlData != null)
            {
                if (collectionClampExchangeControlData.ControlData is IControlDataCollectionClamp controlDataCollectionClamp)
                {
                    // A collection with a single item is removed as a whole instead of being left
                    // empty.
                    if (controlDataCollectionClamp.Items.Count == 1)
                    {
                        this.CurrentStatus.ExchangeListControlData.Remove(collectionClampExchangeControlData);
                    }
                    else
                    {
                        // The instruction removed is the last item of the passed collection. It is
                        // removed from a writable copy of the stored one.
                        var writeCopy = controlDataCollectionClamp.GetWriteable();
                        writeCopy.Remove(oldControlDataCollectionClamp.Items.Last().Instruction);

                        var exchangedControlDataCollectionClamp = writeCopy as IControlDataBase;

                        // The stored entry is swapped for a new one built from the copy. The new
                        // entry's IsDelete is left at its default.
                        this.CurrentStatus.ExchangeListControlData.Remove(collectionClampExchangeControlData);
                        var updatedCollectionClampControlData = new ExchangeControlData { Kind = ControlDataKind.CollectionClamp, ControlData = exchangedControlDataCollectionClamp };
                        this.CurrentStatus.ExchangeListControlData.Add(updatedCollectionClampControlData);
                    }

                    this.SelectionHandler.UpdateSearchPosition();
                    this.CurrentStatus.ExchangeCache.ResetExchangeCache();
                    this.UpdateExchangeHits();
                }
            }
        }

        /// <summary>
        /// Adds a replace constraint needle data to list. The item will be used as the new value for each drawing row,
        /// where the searched needle value corresponds with the search value of the list. The new value will be concatenated to the source value.
        /// </summary>
        /// <param name="drawingAttribute">The drawing attribute.</param>
        /// <param name="needleDataValue">The needle data value.</param>
        public void AddReplaceConstraintNeedleDataItem(DrawingAttributeKind drawingAttribute, int needleDataValue)
        {
            // Replace-list changes only update the search position. Unlike the exchange list, no
            // cache reset or hit count happens here.
            NeedleDataKind? kind = SearchAndReplaceUtilities.GetNeedleDataKindFromDrawingAttributeKind(drawingAttribute);
            if (kind.HasValue)
            {
                if (kind.Value == NeedleDataKind.FormFlags)
                {
                    ReplaceNeedleData shapeFlag = this.CurrentStatus.ReplaceListNeedleData.FirstOrDefault(
                        x => x.Kind == NeedleDataKind.FormFlags);
                    if (shapeFlag != null)
                    {
                        // Shape flags are OR-ed in for replace, so adding the same flag twice
                        // leaves the value unchanged. For example, 4 then 4 gives 4, and 4 then 8
                        // gives 12.
                        shapeFlag.ValueFront |= needleDataValue;
                        this.SelectionHandler.UpdateSearchPosition();
                    }
                    else
                    {
                        ReplaceNeedleData needleData = new ReplaceNeedleData
                        {
                            Kind = kind.Value,
                            ValueFront = needleDataValue
                        };
                        this.CurrentStatus.ReplaceListNeedleData.Add(needleData);
                        this.SelectionHandler.UpdateSearchPosition();
                    }
                }
                else
                {
                    ReplaceNeedleData needleData = new ReplaceNeedleData
                    {
                        Kind = kind.Value,
                        ValueFront = needleDataValue
                    };
                    this.CurrentStatus.ReplaceListNeedleData.Add(needleData);
                    this.SelectionHandler.UpdateSearchPosition();
                }
            }
        }

        /// <summary>
        /// Adds a replace constraint needle data to list. The item will be used as the new value for each drawing row,
        /// where the searched needle value corresponds with the search value of the list. The new value will be concatenated to the source value.
        /// </summary>
        /// <param name="drawingAttribute">The drawing attribute.</param>
        /// <param name="needleDataValueFront">The needle data value front.</param>
        /// <param name="needleDataValueRear">The needle data value rear.</param>
        public void AddReplaceConstraintNeedleDataItem(DrawingAttributeKind drawingAttribute, int needleDataValueFront, int needleDataValueRear)
        {
            NeedleDataKind? kind = SearchAndReplaceUtilities.GetNeedleDataKindFromDrawingAttributeKind(drawingAttribute);
            if (kind.HasValue)
            {
                if (kind.Value == NeedleDataKind.FormFlags)
                {
                    ReplaceNeedleData shapeFlag = this.CurrentStatus.ReplaceListNeedleData.FirstOrDefault(
                        x => x.Kind == NeedleDataKind.FormFlags);
                    if (shapeFlag != null)
                    {
                        // The rear value is added, while the front value follows the same
                        // overwrite rule as the exchange overload.
                        shapeFlag.ValueRear += needleDataValueRear;

                        if (needleDataValueFront != 0 || shapeFlag.ValueFront > 0)
                        {
                            shapeFlag.ValueFront = needleDataValueFront;
                        }

                        this.SelectionHandler.UpdateSearchPosition();
                    }
                    else
                    {
                        ReplaceNeedleData needleData = new ReplaceNeedleData
                        {
                            Kind = kind.Value,
                            ValueFront = needleDataValueFront,
                            ValueRear = needleDataValueRear
                        };
                        this.CurrentStatus.ReplaceListNeedleData.Add(needleData);
                        this.SelectionHandler.UpdateSearchPosition();
                    }
                }
                else if (false /* other version: kind.Value == NeedleDataKind.MiscFlag */)
                {
                    ReplaceNeedleData miscFlag = this.CurrentStatus.ReplaceListNeedleData.FirstOrDefault(
                        x => false /* other version: x.Kind == NeedleDataKind.MiscFlag */);

                    // For replace, the non-zero sides are OR-ed into the existing MiscFlag entry
                    // instead of overwriting it.
                    if (miscFlag != null)
                    {
                        if (needleDataValueFront != 0)
                        {
                            miscFlag.ValueFront |= needleDataValueFront;
                        }

                        if (needleDataValueRear != 0)
                        {
                            miscFlag.ValueRear |= needleDataValueRear;
                        }

                        this.SelectionHandler.UpdateSearchPosition();
                    }
                    else
                    {
                        ReplaceNeedleData needleData = new ReplaceNeedleData
                        {
                            Kind = kind.Value,
                            ValueFront = needleDataValueFront,
                            ValueRear = needleDataValueRear
                        };
                        this.CurrentStatus.ReplaceListNeedleData.Add(needleData);
                        this.SelectionHandler.UpdateSearchPosition();
                    }
                }
                else
                {
                    ReplaceNeedleData needleData = new ReplaceNeedleData
                    {
                        Kind = kind.Value,
                        ValueFront = needleDataValueFront,
                        ValueRear = needleDataValueRear
                    };
                    this.CurrentStatus.ReplaceListNeedleData.Add(needleData);
                    this.SelectionHandler.UpdateSearchPosition();
                }
            }
        }

        /// <summary>
        /// Adds a replace constraint needle data to list. The item will be used as the new value for each drawing row,
        /// where the searched needle value corresponds with the search value of the list. The new value will be concatenated to the source value.
        /// </summary>
        /// <param name="drawingAttribute">The drawing attribute.</param>
        /// <param name="needleDataValueFront">The needle data value front.</param>
        /// <param name="needleDataValueRear">The needle data value rear.</param>
        public void AddReplaceConstraintNeedleDataItem(DrawingAttributeKind drawingAttribute, FormFlags needleDataValueFront, IRegionizedModuleData needleDataValueRear)
        {
            NeedleDataKind? kind = SearchAndReplaceUtilities.GetNeedleDataKindFromDrawingAttributeKind(drawingAttribute);
            if (kind.HasValue)
            {
                if (kind.Value == NeedleDataKind.FormFlags)
                {
                    ReplaceNeedleData shapeFlag = this.CurrentStatus.ReplaceListNeedleData.FirstOrDefault(
                        x => x.Kind == NeedleDataKind.FormFlags);
                    if (shapeFlag != null)
                    {
                        shapeFlag.RegionizedModule = needleDataValueRear;
                        // Clears bits 9 to 15 of the stored front value before OR-ing in the new
                        // form flags, so those bits come only from the new flags. For example,
                        // 0xFE05 becomes 0x0005, and then 0x0200 makes 0x0205.
                        FormFlags newFormFlag = (FormFlags)(shapeFlag.ValueFront & ~0xFE00);
                        shapeFlag.ValueFront = (int)newFormFlag | (int)needleDataValueFront;

                        this.SelectionHandler.UpdateSearchPosition();
                    }
                    else
                    {
                        ReplaceNeedleData needleData = new ReplaceNeedleData
                        {
                            Kind = kind.Value,
                            ValueFront = (int)needleDataValueFront,
                            RegionizedModule = needleDataValueRear
                        };
                        this.CurrentStatus.ReplaceListNeedleData.Add(needleData);
                        this.SelectionHandler.UpdateSearchPosition();
                    }
                }
                else
                {
                    ReplaceNeedleData needleData = new ReplaceNeedleData
                    {
                        Kind = kind.Value,
                        ValueFront = (int)needleDataValueFront,
                        RegionizedModule = needleDataValueRear
                    };
                    this.CurrentStatus.ReplaceListNeedleData.Add(needleData);
                    this.SelectionHandler.UpdateSearchPosition();
                }
            }
        }

        /// <summary>
        /// Adds a replace constraint knitting element item to list. The item will be used as the new value for each drawing row,
        /// where the searched needle value corresponds with the search value of the list. The new value will be concatenated to the source value.
        /// </summary>
        /// <param name="regionizedModule">The regionized module.</param>
        /// <param name="replaceMultiple">A value indicating whether the knitting element should be replaced multiple times (movement direction).</param>
        /// <param name="offsetY">The knitting element's relative max Y in relation to the insert point (startpoint) of the element in the pattern stage.</param>
        /// <param name="offsetX">The knitting element's relative X in relation to the insert point (startpoint) of the element in the pattern stage.</param>
        public void AddReplaceConstraintKnittingElementItem(IRegionizedModuleData regionizedModule, bool replaceMultiple, int offsetY, int offsetX)
        {
            ReplaceNeedleData knitElementItem = new ReplaceNeedleData
            {
                Kind = NeedleDataKind.KeKey,
                RegionizedModule = regionizedModule,
                CanReplaceKnittingElementMultiple = replaceMultiple,
                KnittingElementOffsetY = offsetY,
                KnittingElementOffsetX = offsetX
            };
            // Knitting-element replace entries are always appended, and several can coexist.
            this.CurrentStatus.ReplaceListNeedleData.Add(knitElementItem);
            this.SelectionHandler.UpdateSearchPosition();
        }

        /// <summary>
        /// Updates the replace pattern element.
        /// </summary>
        /// <param name="patternElement">The pattern element.</param>
        /// <param name="options">The pattern element options.</param>
        public void UpdateReplacePatternElement(IPatternElementData patternElement, PatternElementOptions options)
        {
            this.CurrentStatus.ReplacePatternElement.PatternElement = patternElement;
            this.CurrentStatus.ReplacePatternElement.PatternElementOptions = options;
            this.SelectionHandler.UpdateSearchPosition();
        }

        /// <summary>
        /// Adds a replace constraint control data to list. The item will be used as the new value for each drawing row,
        /// where the searched needle value corresponds with the search value of the list. The new value will be concatenated to the source value.
        /// </summary>
        /// <param name="controlDataKind">Kind of the control data.</param>
        /// <param name="cdValue">The cd value.</param>
        public void AddReplaceConstraintControlDataItem(ControlDataKind controlDataKind, int cdValue)
        {
            // The integer is turned into control data of the given kind. Entries are appended
            // without any per-kind deduplication.
            IControlDataBase controlData = SearchAndReplaceUtilities.GetControlDataFromValue(controlDataKind, cdValue);
            ReplaceControlData needleData = new ReplaceControlData
            {
                Kind = controlDataKind,
                ControlData = controlData
            };
            this.CurrentStatus.ReplaceListControlData.Add(needleData);
            this.SelectionHandler.UpdateSearchPosition();
        }
    }
}
