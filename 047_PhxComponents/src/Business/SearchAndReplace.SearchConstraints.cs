/*
 * Keeps the search, replace and exchange constraint lists held in CurrentStatus and turns them
 * into per-row hit bitmaps. Replace edits end with SelectionHandler.UpdateSearchPosition. Search
 * edits run the matching search (SearchForControlData or UpdateSearchResult), reset the search
 * cache and recount hits through UpdateSearchHits. CreateSearchResult and CreateExchangeResult
 * join needle-level hits and control-data row hits into one BitArray per row, which has an extra
 * last bit for the row match, and keep it in a cache until that cache is reset. Collection clamp
 * entries are merged on add and shrunk on remove instead of being replaced.
 */
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Phx.Components.Business
{
    internal partial class SearchAndReplace : ISearchAndReplace
    {

        #region Replace methods

        /// <summary>
        /// Add a control data (including style & cam jack flags) to the replace list.
        /// </summary>
        /// <param name="controlData">The new control data</param>
        public void AddReplaceConstraintControlDataItem(ControlDataKind controlDataKind, IControlDataBase controlData, bool isDelete = false)
        {
            // Built up front for the general path; the collection clamp case overwrites this
            // variable with the lookup result, so it has to be rebuilt there when nothing is
            // found.
            ReplaceControlData replaceItem = new()
            {
                Kind = controlDataKind,
                IsDelete = isDelete,
            };
            // Set only when a collection clamp was merged into an existing entry; it stops the
            // general path below from appending the new data a second time.
            bool isCollectionClampFound = false;
            switch (controlDataKind)
            {
                // These kinds keep at most one entry: an existing one is removed so the new value
                // replaces it.
                // other version (no such control data kinds here):
                // case ControlDataKind.NoOfYardsInFeed:
                // case ControlDataKind.Presser:
                // case ControlDataKind.StitchCam:
                // case ControlDataKind.YarnFeederOnOff:
                //     ReplaceControlData? listItem = CurrentStatus.ReplaceListControlData.FirstOrDefault(entry => entry.Kind == controlDataKind);
                //     if (listItem != null)
                //     {
                //         CurrentStatus.ReplaceListControlData.Remove(listItem);
                //     }
                //     break;
                // Collection clamps merge: the items of the existing entry are added to the new
                // clamp data, which replaces the entry.
                case ControlDataKind.CollectionClamp:
                    // FirstOrDefault returns null when no clamp entry exists yet, which sends
                    // control to the else branch below.
                    replaceItem = CurrentStatus.ReplaceListControlData.FirstOrDefault(entry => entry.Kind == controlDataKind);
                    if (replaceItem != null)
                    {
                        if (replaceItem.ControlData.GetWriteable() is IControlDataCollectionClampRw writeableReplaceItem)
                        {
                            if (controlData is IControlDataCollectionClampRw writeableControlData)
                            {
                                // The existing entry's items are appended to the passed
                                // controlData object itself, so the caller's object is changed.
                                // Example: existing entry A,B and new data C give C,A,B.
                                foreach (CollectionClampItem currentItem in writeableReplaceItem.Items)
                                {
                                    writeableControlData.Add(currentItem);
                                }

                                // The entry is taken out and added again with the merged data, so
                                // it moves to the end of the list. It keeps its old IsDelete; the
                                // isDelete argument is not applied to it.
                                _ = CurrentStatus.ReplaceListControlData.Remove(replaceItem);
                                IControlDataBase newControlData = (IControlDataBase)writeableControlData;
                                replaceItem.ControlData = newControlData;
                                CurrentStatus.ReplaceListControlData.Add(replaceItem);
                                SelectionHandler.UpdateSearchPosition();
                                isCollectionClampFound = true;
                            }
                        }
                    }
                    else
                    {
                        replaceItem = new ReplaceControlData
                        {
                            Kind = controlDataKind,
                            IsDelete = isDelete,
                        };
                    }
                    break;
            }

            // Reached for every kind other than a merged collection clamp, including a clamp that
            // had no earlier entry.
            if (!isCollectionClampFound)
            {
                replaceItem.ControlData = controlData;
                CurrentStatus.ReplaceListControlData.Add(replaceItem);
                SelectionHandler.UpdateSearchPosition();
            }
        }

        /// <summary>
        /// Add a control data (not including style & cam jack flags) to the replace list (method used for start/end yarn tension and feeder no).
        /// </summary>
        /// <param name="controlDataKind">The type of control data (start/end y t, feeder no, ...)</param>
        /// <param name="controlDataValues">The list contains the control data</param>
        public void AddReplaceConstraintControlDataItem(ControlDataKind controlDataKind, IList<int> controlDataValues)
        {
            // Turns the raw integer list into control data through GetControlDataFromValue. No
            // existing entry of the same kind is looked up, so each call appends another one, with
            // IsDelete left at its default.
            IControlDataBase controlData = GetControlDataFromValue(controlDataKind, controlDataValues);
            ReplaceControlData replaceItem = new()
            {
                Kind = controlDataKind,
                ControlData = controlData,
            };
            CurrentStatus.ReplaceListControlData.Add(replaceItem);
            SelectionHandler.UpdateSearchPosition();
        }

        /// <summary>
        /// Remove a needle data from the replace list.
        /// </summary>
        /// <param name="needleDataKind">type of needle data (shape, special stitch type, ...) </param>
        public void RemoveReplaceConstraintNeedleDataItem(NeedleDataKind needleDataKind)
        {
            // Find returns the first matching entry only, so if the kind is present more than
            // once, one call removes just the first.
            ReplaceNeedleData? item = CurrentStatus.ReplaceListNeedleData.Find(entry => entry.Kind == needleDataKind);
            if (item != null)
            {
                CurrentStatus.ReplaceListNeedleData.Remove(item);
                SelectionHandler.UpdateSearchPosition();
            }
        }

        /// <summary>
        /// Remove a flag from the replace list flag.
        /// </summary>
        public void RemoveReplaceConstraintShapeFlag(NeedleDataKind needleDataKind, int valueFront, int valueRear)
        {
            // The flag values are bit masks: front bits are cleared one by one, while any rear
            // value clears the whole rear value.
            ReplaceNeedleData? item = CurrentStatus.ReplaceListNeedleData.Find(entry => entry.Kind == needleDataKind);
            if (item != null)
            {
                if (valueFront != 0)
                {
                    // Clears only the given front bits. Example: ValueFront 11 (1011b) with
                    // valueFront 2 gives 9 (1001b).
                    item.ValueFront &= ~valueFront;
                }

                if (valueRear != 0)
                {
                    // A non-zero valueRear resets the rear value to 0 whatever its bits are, and
                    // it also drops the regionized module tied to the entry.
                    item.ValueRear = 0;

                    if (item.RegionizedModule != null)
                    {
                        item.RegionizedModule = null;
                    }
                }

                // An entry counts as empty, and is dropped, when no front bits are left, the rear
                // is 0 or -1, and no module remains. Otherwise the trimmed entry stays in place.
                if (item.ValueFront == 0 && (item.ValueRear == 0 || item.ValueRear == -1) && item.RegionizedModule == null)
                {
                    CurrentStatus.ReplaceListNeedleData.Remove(item);
                }

                // Called whether or not the entry was dropped, because its values changed either
                // way.
                SelectionHandler.UpdateSearchPosition();
            }
        }

        /// <summary>
        /// Drops the KeKey entry, which is the one that carries a regionized module.
        /// </summary>
        public void RemoveReplaceConstraintKnittingElementItem()
        {
            ReplaceNeedleData? item = CurrentStatus.ReplaceListNeedleData.Find(entry => entry.Kind == NeedleDataKind.KeKey);
            if (item != null)
            {
                CurrentStatus.ReplaceListNeedleData.Remove(item);
                SelectionHandler.UpdateSearchPosition();
            }
        }

        /// <summary>
        /// Remove a control data from the replace list.
        /// </summary>
        /// <param name="controlDataKind">type of control data (stitch cam, presser, ...)</param>
        public void RemoveReplaceConstraintControlDataItem(ControlDataKind controlDataKind)
        {
            // Removes only the first entry of the kind, unlike
            // RemoveSearchConstraintControlDataItem, which removes every entry of the kind.
            ReplaceControlData? item = CurrentStatus.ReplaceListControlData.Find(entry => entry.Kind == controlDataKind);
            if (item != null)
            {
                CurrentStatus.ReplaceListControlData.Remove(item);
                SelectionHandler.UpdateSearchPosition();
            }
        }

        /// <summary>
        /// Remove collection clamp part from the search/replace constraint for CCs
        /// </summary>
        /// <param name="oldControlDataCollectionClamp"></param>
        public void RemoveReplaceConstraintCollectionClamp(IControlDataCollectionClamp oldControlDataCollectionClamp)
        {
            // Only the first collection clamp entry is edited. Nothing happens unless its
            // ControlData is a collection clamp.
            ReplaceControlData? item = CurrentStatus.ReplaceListControlData.Find(entry => entry.Kind == ControlDataKind.CollectionClamp);
            if (item != null)
            {
                if (item.ControlData is IControlDataCollectionClamp controlDataCollectionClamp)
                {
                    // With a single item left, the whole entry goes, whatever instruction the
                    // caller passed.
                    if (controlDataCollectionClamp.Items.Count == 1)
                    {
                        CurrentStatus.ReplaceListControlData.Remove(item);
                    }
                    else
                    {
                        IControlDataCollectionClampRw writeableItem = controlDataCollectionClamp.GetWriteable();
                        // Only the instruction of the last item of the passed clamp is removed;
                        // Last() throws InvalidOperationException if that clamp has no items.
                        // Example: entry X,Y,Z with the passed clamp ending in Y leaves X,Z.
                        writeableItem.Remove(oldControlDataCollectionClamp.Items.Last().Instruction);
                        IControlDataBase newControlData = (IControlDataBase)writeableItem;
                        CurrentStatus.ReplaceListControlData.Remove(item);
                        // The replacement entry is new, so IsDelete falls back to its default
                        // instead of carrying over from the removed entry.
                        ReplaceControlData newreplaceItem = new()
                        {
                            Kind = ControlDataKind.CollectionClamp,
                            ControlData = newControlData,
                        };
                        CurrentStatus.ReplaceListControlData.Add(newreplaceItem);
                    }

                    SelectionHandler.UpdateSearchPosition();
                }
            }
        }

        #endregion

        #region SearchMethods

        /// <summary>
        /// Add a needle data to the seach constrain list.
        /// </summary>
        /// <param name="drawingAttribute">type (shape, special stitch type, ...)</param>
        /// <param name="needleDataValue">value (flags of shape for example)</param>
        /// <param name="inverse">exclude m values from the results?</param>
        public void AddSearchConstraintNeedleDataItem(DrawingAttributeKind drawingAttribute, int needleDataValue, bool inverse)
        {
            // Maps the UI drawing attribute to the needle data kind that the constraint list
            // stores.
            NeedleDataKind? searchConstraintNeedleDataKind = SearchAndReplaceUtilities.GetNeedleDataKindFromDrawingAttributeKind(drawingAttribute);

            // An attribute with no needle data kind adds nothing and runs no search.
            if (searchConstraintNeedleDataKind != null)
            {
                if (false /* other version: searchConstraintNeedleDataKind == NeedleDataKind.ColorPass */)
                {
                    SearchConstraintNeedleData? colorPassItem = CurrentStatus.SearchConstraintsNeedleData.FirstOrDefault(x => false /* other version: x.Kind == NeedleDataKind.ColorPass */);
                    if (colorPassItem != null)
                    {
                        colorPassItem.ValueFront |= needleDataValue;

                        UpdateSearchResult(colorPassItem, true);
                    }
                    else
                    {
                        SearchConstraintNeedleData searchConstraintNeedleData = SearchAndReplaceUtilities.CreateSearchConstraintNeedleData(searchConstraintNeedleDataKind.Value, inverse, needleDataValue, -1);

                        CurrentStatus.SearchConstraintsNeedleData.Add(searchConstraintNeedleData);

                        UpdateSearchResult(searchConstraintNeedleData, true);
                    }
                }
                else
                {
                    // Appends a new constraint with rear value -1 even if one of this kind is
                    // already listed. The removal methods treat a rear value of -1 like 0.
                    SearchConstraintNeedleData searchConstraintNeedleData = SearchAndReplaceUtilities.CreateSearchConstraintNeedleData(searchConstraintNeedleDataKind.Value, inverse, needleDataValue, -1);

                    CurrentStatus.SearchConstraintsNeedleData.Add(searchConstraintNeedleData);

                    UpdateSearchResult(searchConstraintNeedleData, true);
                }
            }
        }

        public void AddSearchConstraintNeedleDataItem(DrawingAttributeKind drawingAttribute, int needleDataValueFront, int needleDataValueRear, bool inverse)
        {
            NeedleDataKind? searchConstraintNeedleDataKind = SearchAndReplaceUtilities.GetNeedleDataKindFromDrawingAttributeKind(drawingAttribute);

            if (searchConstraintNeedleDataKind != null)
            {
                if (false /* other version: searchConstraintNeedleDataKind == NeedleDataKind.ColorPass */)
                {
                    SearchConstraintNeedleData? colorPassItem = CurrentStatus.SearchConstraintsNeedleData.FirstOrDefault(x => false /* other version: x.Kind == NeedleDataKind.ColorPass */);
                    if (colorPassItem != null)
                    {
                        colorPassItem.ValueRear = needleDataValueRear;
                        if (needleDataValueFront != 0 || colorPassItem.ValueFront > 0)
                        {
                            FormFlags flags = (FormFlags)(colorPassItem.ValueFront & ~0xFE00);
                            colorPassItem.ValueFront = (int)flags | needleDataValueFront;
                        }

                        UpdateSearchResult(colorPassItem, true);
                    }
                    else
                    {
                        SearchConstraintNeedleData searchConstraintNeedleData = SearchAndReplaceUtilities.CreateSearchConstraintNeedleData(searchConstraintNeedleDataKind.Value, inverse, needleDataValueFront, needleDataValueRear);

                        CurrentStatus.SearchConstraintsNeedleData.Add(searchConstraintNeedleData);

                        UpdateSearchResult(searchConstraintNeedleData, true);
                    }
                }
                else if (false /* other version: searchConstraintNeedleDataKind == NeedleDataKind.HookNumber */)
                {
                    SearchConstraintNeedleData? hookNumberItem = CurrentStatus.SearchConstraintsNeedleData.FirstOrDefault(x => false /* other version: x.Kind == NeedleDataKind.HookNumber */);
                    if (hookNumberItem != null)
                    {
                        if (needleDataValueRear != 0)
                        {
                            hookNumberItem.ValueRear |= needleDataValueRear;
                        }

                        if (needleDataValueFront != 0)
                        {
                            hookNumberItem.ValueFront |= needleDataValueFront;
                        }

                        UpdateSearchResult(hookNumberItem, true);
                    }
                    else
                    {
                        SearchConstraintNeedleData searchConstraintNeedleData = SearchAndReplaceUtilities.CreateSearchConstraintNeedleData(searchConstraintNeedleDataKind.Value, inverse, needleDataValueFront, needleDataValueRear);

                        CurrentStatus.SearchConstraintsNeedleData.Add(searchConstraintNeedleData);

                        UpdateSearchResult(searchConstraintNeedleData, true);
                    }
                }
                else
                {
                    // Appends a constraint that holds both the front and the rear value; earlier
                    // entries of the same kind are left as they are.
                    SearchConstraintNeedleData searchConstraintNeedleData = SearchAndReplaceUtilities.CreateSearchConstraintNeedleData(searchConstraintNeedleDataKind.Value, inverse, needleDataValueFront, needleDataValueRear);

                    CurrentStatus.SearchConstraintsNeedleData.Add(searchConstraintNeedleData);

                    UpdateSearchResult(searchConstraintNeedleData, true);
                }
            }
        }

        /// <summary>
        /// Add a regionized module to the search constraint needle data list.
        /// </summary>
        /// <param name="regionizedModule">the module that is added</param>
        /// <param name="inverse">exclude m values from the results?</param>
        /// <param name="searchCutModules">include cut modules from the results?</param>
        public void AddSearchConstraintKnittingElementItem(IRegionizedModuleData regionizedModule, bool inverse, bool searchCutModules)
        {
            // A null module is ignored, with no constraint added and no search run.
            if (regionizedModule != null)
            {
                SearchConstraintNeedleData regionizedModuleItem = new()
                {
                    Kind = NeedleDataKind.KeKey,
                    RegionizedModule = regionizedModule,
                    IsInverse = inverse,
                    SearchCutModules = searchCutModules,
                };
                // Appended without a duplicate check, so
                // RemoveSearchConstraintNeedleDataItem(KeKey) removes only the first of several
                // module constraints.
                CurrentStatus.SearchConstraintsNeedleData.Add(regionizedModuleItem);

                UpdateSearchResult(regionizedModuleItem, true);
            }
        }

        public void UpdateSearchPatternElement(IPatternElementData? patternElement, PatternElementOptions patternElementOptions)
        {
            // A null element is ignored, so passing null does not clear the element that is
            // already set.
            if (patternElement != null)
            {
                // The shared SearchPatternElement object is changed in place and then searched
                // again; no new object is created.
                CurrentStatus.SearchPatternElement.PatternElement = patternElement;
                CurrentStatus.SearchPatternElement.PatternElementOptions = patternElementOptions;

                UpdateSearchResult(CurrentStatus.SearchPatternElement, true);
            }
        }

        /// <summary>
        /// Add a control data  to the search constrain list.
        /// </summary>
        /// <param name="controlDataKind">type (Y T, Start Y T, Feeder No... )</param>
        /// <param name="controlData">The new control data</param>
        /// <param name="inverse">exclude m values from the results?</param>
        /// <param name="isDeleteControlData">used for whole row replacements (cut a whole row or delete it)</param>
        public void AddSearchConstraintControlDataItem(ControlDataKind controlDataKind, IControlDataBase? controlData, bool inverse, bool isDeleteControlData)
        {
            SearchConstraintControlData controlDataItem;
            bool isCollectionClampFound = false;
            switch (controlDataKind)
            {
                // These kinds keep at most one search entry; the old one is removed before the new
                // search is added.
                // other version (no such control data kinds here):
                // case ControlDataKind.NoOfYardsInFeed:
                // case ControlDataKind.Presser:
                // case ControlDataKind.StitchCam:
                // case ControlDataKind.YarnFeederOnOff:
                //     SearchConstraintControlData? listItem = CurrentStatus.SearchConstraintsControlData.FirstOrDefault(entry => entry.Kind == controlDataKind);
                //     if (listItem != null)
                //     {
                //         CurrentStatus.SearchConstraintsControlData.Remove(listItem);
                //     }
                //     break;
                case ControlDataKind.CollectionClamp:
                    controlDataItem = CurrentStatus.SearchConstraintsControlData.FirstOrDefault(entry => entry.Kind == controlDataKind);
                    if (controlDataItem != null)
                    {
                        if (controlDataItem.ControlData.GetWriteable() is IControlDataCollectionClampRw writeableReplaceItem)
                        {
                            // controlData and writeableControlData are the same object, so the
                            // merged items are seen both by the search below and by the stored
                            // ControlData.
                            if (controlData is IControlDataCollectionClampRw writeableControlData)
                            {
                                foreach (CollectionClampItem currentItem in writeableReplaceItem.Items)
                                {
                                    writeableControlData.Add(currentItem);
                                }

                                // The old entry is removed before the new one is added, so only
                                // one clamp search entry remains after a merge.
                                _ = CurrentStatus.SearchConstraintsControlData.Remove(controlDataItem);
                                IControlDataBase newControlData = (IControlDataBase)writeableControlData;
                                // The row hits are worked out once here and stored in ResultRows;
                                // IsFoundInDefaultRow records the result of the separate
                                // default-row check.
                                List<IRowData> rowDatas = SearchForControlData(controlDataKind, newControlData, inverse, isDeleteControlData);
                                controlDataItem = new SearchConstraintControlData
                                {
                                    Kind = controlDataKind,
                                    ResultRows = rowDatas,
                                    IsFoundInDefaultRow = SearchForDefaultControlData(controlDataKind, controlData, inverse),
                                    ControlData = controlData,
                                    IsInvers = inverse,
                                    IsDelete = isDeleteControlData,
                                };
                                CurrentStatus.SearchConstraintsControlData.Add(controlDataItem);
                                // The cache is reset before the hits are recounted, because
                                // CreateSearchResult returns any cached result as it is and would
                                // not reflect the new constraint.
                                CurrentStatus.Cache.ResetSearchCache();
                                UpdateSearchHits();
                                isCollectionClampFound = true;
                            }
                        }
                    }
                    break;
            }

            // Covers every non-clamp kind and a clamp with no earlier entry. Duplicate kinds are
            // appended next to each other, not merged.
            if (!isCollectionClampFound)
            {
                List<IRowData> rowDatas = SearchForControlData(controlDataKind, controlData, inverse, isDeleteControlData);
                controlDataItem = new SearchConstraintControlData
                {
                    Kind = controlDataKind,
                    ResultRows = rowDatas,
                    IsFoundInDefaultRow = SearchForDefaultControlData(controlDataKind, controlData, inverse),
                    ControlData = controlData,
                    IsInvers = inverse,
                    IsDelete = isDeleteControlData,
                };
                CurrentStatus.SearchConstraintsControlData.Add(controlDataItem);
                CurrentStatus.Cache.ResetSearchCache();
                UpdateSearchHits();
            }
        }

        /// <summary>
        /// Remove a needle data from the search constrain list.
        /// </summary>
        /// <param name="needleDataKind">type of needle data (shape, special stitch type, ...) </param>
        public void RemoveSearchConstraintNeedleDataItem(NeedleDataKind needleDataKind)
        {
            // Only the first entry of the kind is removed; the hits are recounted without calling
            // UpdateSearchResult.
            SearchConstraintNeedleData? item = CurrentStatus.SearchConstraintsNeedleData.Find(entry => entry.Kind == needleDataKind);
            if (item != null)
            {
                CurrentStatus.SearchConstraintsNeedleData.Remove(item);
                CurrentStatus.Cache.ResetSearchCache();
                UpdateSearchHits();
            }
        } // End: RemoveSearchConstraintNeedleDataItem

        /// <summary>
        /// Remove a shape flag from the search constrain list.
        /// </summary>
        /// <param name="needleDataKind">type (shape, special stitch type, ...)</param>
        /// <param name="valueFront">Front flag</param>
        /// <param name="valueRear">Rear Flag</param>
        public void RemoveSearchConstraintShapeFlag(NeedleDataKind needleDataKind, int valueFront, int valueRear)
        {
            SearchConstraintNeedleData? item = CurrentStatus.SearchConstraintsNeedleData.Find(entry => entry.Kind == needleDataKind);
            if (item != null)
            {
                if (valueFront != 0)
                {
                    item.ValueFront &= ~valueFront;
                }

                if (valueRear != 0)
                {
                    item.ValueRear = 0; // Empty SearchConstraintsNeedleData -> reset
                }

                // Same emptiness test as the replace version, but without a regionized module
                // check.
                if (item.ValueFront == 0 && (item.ValueRear == 0 || item.ValueRear == -1))
                {
                    CurrentStatus.SearchConstraintsNeedleData.Remove(item);
                }

                // The order is cache reset, then a search update for the item, which may already
                // be out of the list, then the hit count.
                CurrentStatus.Cache.ResetSearchCache();
                UpdateSearchResult(item, true);
                UpdateSearchHits();
            }
        }

        /// <summary>
        /// Remove a control data from the search constrain list.
        /// </summary>
        /// <param name="controlDataKind">type (Y T, Start Y T, Feeder No... )</param>
        public void RemoveSearchConstraintControlDataItem(ControlDataKind controlDataKind)
        {
            // ToList takes a snapshot first; removing from the list while enumerating the Where
            // query over it would throw InvalidOperationException.
            List<SearchConstraintControlData> items = CurrentStatus.SearchConstraintsControlData.Where(entry => entry.Kind == controlDataKind).ToList();
            if (items.Any())
            {
                foreach (SearchConstraintControlData item in items)
                {
                    CurrentStatus.SearchConstraintsControlData.Remove(item);
                }

                CurrentStatus.Cache.ResetSearchCache();
                UpdateSearchHits();
            }
        } // End: RemoveSearchConstraintControlDataItem

        /// <summary>
        /// Remove collection clamp part from the search/replace constraint for CCs
        /// </summary>
        /// <param name="oldControlDataCollectionClamp">the collection clamp control data</param>
        public void RemoveSearchConstraintCollectionClamp(IControlDataCollectionClamp oldControlDataCollectionClamp, bool isInvert)
        {
            // All clamp entries are collected, but only the first one is checked and changed.
            List<SearchConstraintControlData> items = CurrentStatus.SearchConstraintsControlData.Where(entry => entry.Kind == ControlDataKind.CollectionClamp).ToList();
            if (items.Any())
            {
                if (items.First().ControlData is IControlDataCollectionClamp controlDataCollectionClamp)
                {
                    // A single remaining item removes the whole constraint, whatever instruction
                    // was passed.
                    if (controlDataCollectionClamp.Items.Count == 1)
                    {
                        CurrentStatus.SearchConstraintsControlData.Remove(items.First());
                    }
                    else
                    {
                        IControlDataCollectionClampRw writeableItem = controlDataCollectionClamp.GetWriteable();
                        writeableItem.Remove(oldControlDataCollectionClamp.Items.Last().Instruction);
                        IControlDataBase newControlData = (IControlDataBase)writeableItem;
                        // The shrunk clamp is searched again with the caller's isInvert, not the
                        // IsInvers stored on the old entry, and IsDelete is always false on the
                        // new entry.
                        List<IRowData> rowDatas = SearchForControlData(ControlDataKind.CollectionClamp, newControlData, isInvert, false);
                        SearchConstraintControlData newItem = new()
                        {
                            Kind = ControlDataKind.CollectionClamp,
                            ResultRows = rowDatas,
                            IsFoundInDefaultRow = SearchForDefaultControlData(ControlDataKind.CollectionClamp, newControlData, isInvert),
                            ControlData = newControlData,
                            IsInvers = isInvert,
                            IsDelete = false,
                        };

                        // The new entry is built before the old one is removed, and it is
                        // appended, so it moves to the end of the list.
                        CurrentStatus.SearchConstraintsControlData.Remove(items.First());
                        CurrentStatus.SearchConstraintsControlData.Add(newItem);
                    }

                    CurrentStatus.Cache.ResetSearchCache();
                    UpdateSearchHits();
                }
            }
        }

        /// <summary>
        /// Passes the selection handler's answer through without change.
        /// </summary>
        public bool IsCurrentSelectionValid => SelectionHandler.IsCurrentSelectionValid;
        #endregion

        #region internal Methods

        /// <summary>
        /// Makes one BitArray per row, NrOfNeedles wide with no extra row-match bit, with every bit
        /// set to defaultValue.
        /// </summary>
        internal BitArray[] CreateInitialBitArray(bool defaultValue = false)
        {
            int nrOfRows = SearchSourceStateData.NrOfRows;
            BitArray[] result = new BitArray[nrOfRows];
            for (int row = 0; row < nrOfRows; row++)
            {
                result[row] = new BitArray(SearchSourceStateData.NrOfNeedles, defaultValue);
            }

            return result;
        }

        /// <summary>
        /// Create the cache of the search results to improve performance.
        /// Update the cache if search criteria changes. 
        /// </summary>
        /// <returns> result of the search as a bit array</returns>
        internal BitArray[] CreateSearchResult()
        {
            // A cached result is returned as it is until the cache is reset, which the search
            // edits above do after each change.
            if (CurrentStatus.Cache.SearchResult != null)
            {
                return CurrentStatus.Cache.SearchResult;
            }

            // Each row gets NrOfNeedles + 1 bits: one per needle, plus a last bit that marks a row
            // matched by the control data constraints.
            BitArray[] result = new BitArray[SearchSourceStateData.NrOfRows];
            for (int row = 0; row < result.Length; row++)
            {
                result[row] = new BitArray(SearchSourceStateData.NrOfNeedles + 1);
            }

            // A pattern-element search replaces all constraint lists; its precomputed positions
            // are copied bit by bit.
            if (CurrentStatus.IsPatternElementSearch)
            {
                BitArray[]? tempResult = CurrentStatus.SearchPatternElement.ResultPositions;
                if (tempResult == null)
                {
                    // With no positions yet, an all-false result is returned and not cached, so
                    // the next call looks again.
                    return result;
                }

                // The copy follows the source sizes, so ResultPositions may have at most NrOfRows
                // rows, each no wider than NrOfNeedles + 1 bits; a larger one throws out of range.
                for (int row = 0; row < tempResult.Length; row++)
                {
                    for (int needle = 0; needle < tempResult[row].Length; needle++)
                    {
                        result[row][needle] = tempResult[row][needle];
                    }
                }

                CurrentStatus.Cache.SearchResult = result;
                return result;
            }

            // These flags check whether each constraint list has entries; they do not look at the
            // hits found.
            bool isNeedleDataSearchActive = CurrentStatus.SearchConstraintsNeedleData.Any();
            bool isControlDataSearchActive = CurrentStatus.SearchConstraintsControlData.Any();

            List<IRowData> controlDataSearchResult = GetControlDataSearchResult();
            // Every row of this array is read further below even when no needle constraint is
            // active, so it must hold an array for each row.
            BitArray[] needleDataSearchResult = GetNeedleDataSearchResult();

            for (int row = 0; row < result.Length; row++)
            {
                // This scans the whole control data result list for each row, and it sets the
                // row-match bit if any listed row has this index.
                if (controlDataSearchResult.Any(itm => itm.RowIndex == row))
                {
                    result[row][result[row].Length - 1] = true;
                }

                // Needle hits are copied only while needle constraints exist; with control data
                // constraints alone, only the row-match bit can be true.
                if (isNeedleDataSearchActive)
                {
                    for (int needle = 0; needle < needleDataSearchResult[row].Length; needle++)
                    {
                        result[row][needle] = needleDataSearchResult[row][needle];
                    }
                }

                // When both kinds are active, a control-data row match with no needle hit in that
                // row is dropped.
                if (result[row][result[row].Length - 1] && isNeedleDataSearchActive)
                {
                    if (!needleDataSearchResult[row].Cast<bool>().Contains(true))
                    {
                        result[row][result[row].Length - 1] = false;
                    }
                }

                // The reverse rule: needle hits in a row that control data did not match are all
                // cleared. Example with 4 needles: a matched row with needles 0100 keeps 0100 and
                // flag 1; a matched row with 0000 ends as all false; an unmatched row with 0010
                // ends as all false.
                if (needleDataSearchResult[row].Cast<bool>().Contains(true) && isControlDataSearchActive)
                {
                    if (result[row][result[row].Length - 1] == false)
                    {
                        for (int needle = 0; needle < result[row].Length; needle++)
                        {
                            result[row][needle] = false;
                        }
                    }
                }
            }

            // Add search result to cache
            CurrentStatus.Cache.SearchResult = result;
            return result;
        }

        /// <summary>
        /// Uses the same combination rules as CreateSearchResult, applied to the exchange lists,
        /// the exchange pattern element and their own separate cache.
        /// </summary>
        internal BitArray[] CreateExchangeResult()
        {
            if (CurrentStatus.ExchangeCache.ExchangeResult != null)
            {
                return CurrentStatus.ExchangeCache.ExchangeResult;
            }

            BitArray[] result = new BitArray[SearchSourceStateData.NrOfRows];
            for (int row = 0; row < result.Length; row++)
            {
                result[row] = new BitArray(SearchSourceStateData.NrOfNeedles + 1);
            }

            // The exchange pattern element takes precedence over the exchange lists, in the same
            // way as the search path.
            if (CurrentStatus.IsPatternElementReplaceExchange)
            {
                BitArray[]? tempResult = CurrentStatus.ExchangePatternElement.ResultPositions;
                if (tempResult == null)
                {
                    return result;
                }

                for (int row = 0; row < tempResult.Length; row++)
                {
                    for (int needle = 0; needle < tempResult[row].Length; needle++)
                    {
                        result[row][needle] = tempResult[row][needle];
                    }
                }

                CurrentStatus.ExchangeCache.ExchangeResult = result;
                return result;
            }

            // These flags come from the exchange lists; the search constraint lists are not read
            // here.
            bool isNeedleDataSearchActive = CurrentStatus.ExchangeListNeedleData.Any();
            bool isControlDataSearchActive = CurrentStatus.ExchangeListControlData.Any();

            List<IRowData> controlDataSearchResult = GetControlDataExchangeResult();
            BitArray[] needleDataSearchResult = GetNeedleDataExchangeResult();

            for (int row = 0; row < result.Length; row++)
            {
                if (controlDataSearchResult.Any(itm => itm.RowIndex == row))
                {
                    result[row][result[row].Length - 1] = true;
                }

                if (isNeedleDataSearchActive)
                {
                    for (int needle = 0; needle < needleDataSearchResult[row].Length; needle++)
                    {
                        result[row][needle] = needleDataSearchResult[row][needle];
                    }
                }

                if (result[row][result[row].Length - 1] && isNeedleDataSearchActive)
                {
                    if (!needleDataSearchResult[row].Cast<bool>().Contains(true))
                    {
                        result[row][result[row].Length - 1] = false;
                    }
                }

                if (needleDataSearchResult[row].Cast<bool>().Contains(true) && isControlDataSearchActive)
                {
                    if (result[row][result[row].Length - 1] == false)
                    {
                        for (int needle = 0; needle < result[row].Length; needle++)
                        {
                            result[row][needle] = false;
                        }
                    }
                }
            }

            // Add exchange result to cache
            CurrentStatus.ExchangeCache.ExchangeResult = result;
            return result;
        }

        /// <summary>
        /// get all BitArray for each submodule in search result
        /// </summary>
        internal List<BitArray[]> GetKnittingElementAreas()
        {
            List<BitArray[]> result = [];
            // May return the cached search result; the hit fields below are new arrays and do not
            // share bits with it.
            BitArray[] search_result = CreateSearchResult();
            for (int i = 0; i < search_result.Length; i++)
            {
                if (search_result[i].Cast<bool>().Contains(true))
                {
                    // The last bit is skipped because it is the row-match flag, not a needle.
                    for (int j = 0; j < search_result[i].Length - 1; j++)
                    {
                        if (search_result[i][j])
                        {
                            // Each hit bit gets its own fresh field, NrOfRows by NrOfNeedles,
                            // seeded at that hit; n hit bits give n fields.
                            BitArray[] hitField = CreateInitialBitArray();
                            hitField[i][j] = true;

                            // The seeded field and the full search result are passed to
                            // FillHitFieldArea, which decides how the field is filled before the
                            // field is added to the list.
                            SearchAndReplaceUtilities.FillHitFieldArea(search_result, hitField);
                            result.Add(hitField);
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the size of the search constraints regionized module.
        /// </summary>
        internal Size GetKnittingElementSize(bool getReplaceSize = false, bool getExchangeSize = false)
        {
            Size size = new(0, 0);
            // With a pattern-element search active, the element's size wins even when
            // getExchangeSize is true; a missing element gives 0 by 0.
            if (CurrentStatus.IsPatternElementSearch && !getReplaceSize)
            {
                if (CurrentStatus.SearchPatternElement.PatternElement != null)
                {
                    size.Height = CurrentStatus.SearchPatternElement.PatternElement.StateData.NrOfRows;
                    size.Width = CurrentStatus.SearchPatternElement.PatternElement.StateData.NrOfNeedles;
                }

                return size;
            }

            // getReplaceSize is checked before getExchangeSize, so if both are true the replace
            // size is returned.
            if (getReplaceSize)
            {
                ReplaceNeedleData? regionizedModuleItem = CurrentStatus.ReplaceListNeedleData.FirstOrDefault(itm => itm.Kind == NeedleDataKind.KeKey);
                if (regionizedModuleItem != null)
                {
                    // Modules report NrOfDesignRows as the height, while pattern elements above
                    // report NrOfRows.
                    size.Height = regionizedModuleItem.RegionizedModule.StateData.NrOfDesignRows;
                    size.Width = regionizedModuleItem.RegionizedModule.StateData.NrOfNeedles;
                }
            }
            else if (getExchangeSize)
            {
                ExchangeNeedleData? regionizedModuleItem = CurrentStatus.ExchangeListNeedleData.FirstOrDefault(itm => itm.Kind == NeedleDataKind.KeKey);
                if (regionizedModuleItem != null)
                {
                    size.Height = regionizedModuleItem.RegionizedModule.StateData.NrOfDesignRows;
                    size.Width = regionizedModuleItem.RegionizedModule.StateData.NrOfNeedles;
                }
            }
            else
            {
                SearchConstraintNeedleData? regionizedModuleItem = CurrentStatus.SearchConstraintsNeedleData.FirstOrDefault(itm => itm.Kind == NeedleDataKind.KeKey);
                if (regionizedModuleItem != null)
                {
                    size.Height = regionizedModuleItem.RegionizedModule.StateData.NrOfDesignRows;
                    size.Width = regionizedModuleItem.RegionizedModule.StateData.NrOfNeedles;
                }
            }

            // Stays 0 by 0 when the chosen list has no KeKey entry.
            return size;
        }

        #endregion internal Methods
    }
}
