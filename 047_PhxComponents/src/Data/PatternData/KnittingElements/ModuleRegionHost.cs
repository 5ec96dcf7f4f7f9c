/*
 * Keeps read-only copies of a module, cut to one region each, in two caches keyed by region kind:
 * plain region copies and trimmed design copies. Each copy is built on first request. The Module
 * setter subscribes the host to the module's state-changed event and its project's modify-changed
 * event. Either event, a new module, Update or Cleanup empties both caches, so the next request
 * rebuilds from current state. A design copy drops technical rows, fills default offsets when none
 * are set, removes empty border needle columns and marked needles, and renumbers visual rows. Both
 * kinds are frozen before they are returned.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;


namespace Phx.Components.Data.PatternData.KnittingElements
{
    [DebuggerDisplay("ModuleRegionHost: {module}")]
    internal class ModuleRegionHost : IModuleRegionHost, ICleanup
    {
        #region Fields

        /// <summary>
        /// Cache of plain region copies, filled by GetRegionizedModule; entries stay until one of
        /// the clearing paths empties it.
        /// </summary>
        private readonly Dictionary<ModuleRegionKind, IRegionizedModuleData> regionModuleHash = new Dictionary<ModuleRegionKind, IRegionizedModuleData>();
        /// <summary>
        /// Cache of trimmed design copies, filled by GetRegionizedDesignModule and cleared together
        /// with the plain cache in every path.
        /// </summary>
        private readonly Dictionary <ModuleRegionKind, IRegionizedModuleData> regionDesignModuleHash = new Dictionary<ModuleRegionKind, IRegionizedModuleData>();
        /// <summary>
        /// The module all copies are made from. The Get methods and CheckAndSetActiveRegion
        /// dereference or lock it directly, so it must be set before they are called; locking a
        /// null reference throws.
        /// </summary>
        private ModuleData module;

        #endregion Fields

        #region Public Methods and Operators

        /// <summary>
        /// Removes references from the Knitting Element.
        /// </summary>
        public void Cleanup()
        {
            if (module != null)
            {
                // Both handlers are detached before the module is cleaned up, so later events no
                // longer clear this host's caches.
                module.StateData.Changed -= OnStateDataChanged;
                module.PatternProject.ModifyChanged -= OnModuleModifyChanged;

                module.Cleanup();
            }

            // Cached copies are dropped together with the module's cleanup; they are not cleaned
            // up one by one here.
            regionModuleHash.Clear();
            regionDesignModuleHash.Clear();
        }

        public void Update()
        {
            // Only empties the caches; the next Get call clones again from the module's current
            // state.
            regionModuleHash.Clear();
            regionDesignModuleHash.Clear();
        }

        public void UpdateThumbnails()
        {
            // Refreshes the module's thumbnail and those of the plain region copies; design copies
            // in the second cache are left as they are.
            module?.UpdateThumbnail();
            foreach ( var (key, value) in regionModuleHash )
            {
                ((IKnittingElementBaseData)value)?.UpdateThumbnail();
            }
        }

        #endregion Public Methods and Operators

        #region Explicit Interface Properties

        IModuleData IModuleRegionHost.Module
        {
            get
            {
                // Forwards to the typed property, so the interface path also gets the event wiring
                // and cache clearing.
                return Module;
            }
            set
            {
                // The cast requires a ModuleData; any other IModuleData implementation throws
                // InvalidCastException here.
                Module = (ModuleData)value;
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets/sets the Module this instance belongs to.
        /// </summary>
        public ModuleData Module
        {
            get
            {
                return module;
            }
            set
            {
                // Compares references through object, so assigning the same module again keeps the
                // caches and subscriptions as they are.
                if ((object)module != value)
                {
                    if (module?.StateData != null)
                    {
                        // Detaches from the previous module's state changes before the field is
                        // replaced.
                        module.StateData.Changed -= OnStateDataChanged;
                    }

                    module = value;

                    if (module != null)
                    {
                        // When the project's modify flag changes, OnModuleModifyChanged clears the
                        // caches if the flag is set.
                        module.PatternProject.ModifyChanged += OnModuleModifyChanged;
                    }

                    if (module?.StateData != null)
                    {
                        module.StateData.Changed += OnStateDataChanged;
                    }

                    // Copies made from the previous module no longer match, so both caches are
                    // emptied.
                    regionModuleHash.Clear();
                    regionDesignModuleHash.Clear();
                }
            }
        }

        public Guid Id
        {
            get
            {
                if (module != null)
                    return module.Id;
                // Guid.Empty is returned while no module is set.
                return Guid.Empty;
            }
        }

        #endregion Public Properties

        #region Public Methods and Operators

        public IRegionizedModuleData GetActiveRegionizedDesignModule()
        {
            // If the stored active region yields no copy, the first region in StateData becomes
            // active and is written back to MetaData. This fallback needs at least one region,
            // because Regions[0] is read without a check.
            IRegionizedModuleData retVal = GetRegionizedDesignModule(module.MetaData.ActiveRegionKind);
            if (retVal == null)
            {
                module.MetaData.ActiveRegionKind = module.StateData.Regions[0].RegionKind;
                retVal = GetRegionizedDesignModule(module.MetaData.ActiveRegionKind);
            }
            return retVal;
        }

        /// <summary>
        /// Gets the designs needle module for a given region.
        /// The received designs needle module only contains the named region.
        /// </summary>
        public IRegionizedModuleData GetRegionizedDesignModule(ModuleRegionKind regionKind)
        {
            // The outer lock on the module is also taken by GetRegionizedModule, so the two kinds
            // of copy are never built at the same time for one module. The inner lock guards this
            // cache.
            lock (module)
            {
                // A region kind the module does not have returns null, and nothing is cached for
                // it.
                if (!IsRegionAvailable(regionKind))
                    return null;

                IRegionizedModuleData resultDesignKe;

                lock (regionDesignModuleHash)
                {
                    if (!regionDesignModuleHash.TryGetValue(regionKind, out resultDesignKe))
                    {
                        var currentRegionStateData = module.StateData.Regions.FirstOrDefault(region => region.RegionKind == regionKind);
                        if (currentRegionStateData == null)
                            return null;

                        // Transactions are paused and the loading-or-cloning flag is set for the
                        // whole build. Both are restored only after the copy is cached and frozen.
                        TransactionManagerInstance.PauseTransaction();
                        IoStatus.IsLoadingOrCloningActive = true;

                        resultDesignKe = module.CloneFromRegion(currentRegionStateData);

                        // Only non-technical rows remain in the design copy.
                        resultDesignKe.StateData.RemoveRows(resultDesignKe.StateData.TechnicalRows.ToArray());

                        // When every KeOffsetX and KeOffsetY value in all rows is ushort.MaxValue,
                        // default offsets are generated. All returns true on an empty sequence, so
                        // a copy without rows also enters this branch, but its loop does nothing.
                        if (resultDesignKe.StateData.Rows.SelectMany(row => row.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX).Occurrences.Union(row.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY).Occurrences)).All(e => e == ushort.MaxValue))
                        {
                            var stateData = resultDesignKe.StateData;

                            for (ushort visualRowIndex = 0; visualRowIndex < stateData.NrOfRows; visualRowIndex++)
                            {
                                var row = stateData.GetRowByIndex(visualRowIndex);

                                // Writable buffers are filled and then stored back on the row with
                                // Set. For example, needle 5 in row 2 gets X offset 5 and Y offset
                                // 2.
                                var keOffsetX = row.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX).GetWriteable();
                                var keOffsetY = row.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY).GetWriteable();
                                for (ushort i = 0; i < stateData.NrOfNeedles; i++)
                                {
                                    ((INeedleDataBaseRw<ushort>)keOffsetX)[i] = i;
                                    ((INeedleDataBaseRw<ushort>)keOffsetY)[i] = visualRowIndex;
                                }

                                row.Set(NeedleDataKind.KeOffsetX, keOffsetX);
                                row.Set(NeedleDataKind.KeOffsetY, keOffsetY);
                            }
                        }

                        // symbolColIndex shrinks toward the last empty column left of any symbol,
                        // and minSymbolColIndex grows toward the first empty column right of any
                        // symbol, over all design rows. Example with 10 needles: a row with
                        // symbols at 3..6 gives 2 and 7, and a row with symbols at 2..5 gives 1
                        // and 6. The result is 1 and 7, so needles 0, 1 and 7..9 are removed and
                        // 2..6 are kept.
                        var usedNeedles = new HashSet<int>();
                        var symbolColIndex = resultDesignKe.StateData.NrOfNeedles - 1;
                        var minSymbolColIndex = 0;

                        foreach (var designRow in resultDesignKe.StateData.DesignRows)
                        {
                            var rowStart = resultDesignKe.StateData.NrOfNeedles - 1;
                            var rowEnd = 0;

                            SymbolId[] symbols;
                            // Symbol ids are read from the row's internal buffer and indexed
                            // directly for each needle.
                            designRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).TryGetInternalBuffer(out symbols);

                            for (var needleIndex = 0; needleIndex < resultDesignKe.StateData.NrOfNeedles; needleIndex++)
                            {
                                // A row with no symbols keeps rowStart at the last needle and
                                // rowEnd at 0, so it does not narrow the range.
                                if (symbols[needleIndex] != SymbolId.Nothing)
                                {
                                    rowStart = needleIndex - 1;
                                    break;
                                }
                            }

                            for (var needleIndex = resultDesignKe.StateData.NrOfNeedles - 1; needleIndex >= 0; needleIndex--)
                            {
                                if (symbols[needleIndex] != SymbolId.Nothing)
                                {
                                    rowEnd = needleIndex + 1;
                                    break;
                                }
                            }

                            symbolColIndex = System.Math.Min(symbolColIndex, rowStart);
                            minSymbolColIndex = System.Math.Max(minSymbolColIndex, rowEnd);
                            // A symbol on needle 0 makes rowStart -1, and one on the last needle
                            // makes rowEnd equal to NrOfNeedles. Once both have occurred, no
                            // border column can be removed, so the scan stops.
                            if (symbolColIndex < 0 && minSymbolColIndex > resultDesignKe.StateData.NrOfNeedles - 1)
                                break;
                        }

                        // Without any design rows the two ranges still cover 0..N-1, so every
                        // needle is marked for removal.
                        for (var ne = 0; ne <= symbolColIndex; ne++)
                        {
                            usedNeedles.Add(ne);
                        }
                        for (var ne = minSymbolColIndex; ne <= resultDesignKe.StateData.NrOfNeedles - 1; ne++)
                        {
                            usedNeedles.Add(ne);
                        }

                        // Needles holding SymbolId.Mark in any design row are removed as well;
                        // rows without a Mark are filtered out via Occurrences first.
                        foreach (var rowSymbols in resultDesignKe.StateData.DesignRows.Where(row => row.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).Occurrences.Contains(SymbolId.Mark)).Select(row => row.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId)))
                        {
                            for (var i = 0; i < rowSymbols.Length; i++)
                            {
                                if (rowSymbols[i] == SymbolId.Mark)
                                {
                                    usedNeedles.Add(i);
                                }
                            }
                        }

                        if (usedNeedles.Count > 0)
                        {
                            resultDesignKe.StateData.RemoveNeedles(usedNeedles, false);
                        }

                        // Renumbering runs only while design rows remain after trimming.
                        if (resultDesignKe.StateData.DesignRows.Any())
                        {
                            RenumberVisualRowsOfRegionizedModules(regionKind, resultDesignKe);
                        }

                        // The key keeps its unflagged part and gains the region kind, so each
                        // region's copy carries a distinct key.
                        resultDesignKe.Key = new KeKey16(resultDesignKe.Key.UnFlaggedKey, regionKind);

                        // The copy is cached before it is frozen; all of this happens under both
                        // locks, so other callers see it only after the build finishes.
                        regionDesignModuleHash.Add(regionKind, resultDesignKe);
                        ((ModuleData)resultDesignKe).ModuleType = module.ModuleType;

                        resultDesignKe.StateData.Freeze();

                        IoStatus.IsLoadingOrCloningActive = false;

                        TransactionManagerInstance.ResumeTransaction();
                    } // exit TryGetValue
                }
                return resultDesignKe;
            }
        }

        public IRegionizedModuleData GetActiveRegionizedModule()
        {
            // Same fallback as the design variant: the first region becomes active when the stored
            // kind yields nothing.
            IRegionizedModuleData retVal = GetRegionizedModule(module.MetaData.ActiveRegionKind);
            if (retVal == null)
            {
                module.MetaData.ActiveRegionKind = module.StateData.Regions[0].RegionKind;
                retVal = GetRegionizedModule(module.MetaData.ActiveRegionKind);
            }
            return retVal;
        }

        public IRegionizedModuleData GetRegionizedModule(ModuleRegionKind regionKind)
        {
            lock (module)
            {
                // Checks regions directly; a null module would already have thrown at the lock
                // above.
                if (module.StateData.Regions.All(reg => reg.RegionKind != regionKind))
                    return null;

                IRegionizedModuleData resultKe;

                lock (regionModuleHash)
                {
                    if (!regionModuleHash.TryGetValue(regionKind, out resultKe))
                    {
                        var regionStateDataKind = module.StateData.Regions.FirstOrDefault(region => region.RegionKind == regionKind);

                        if (regionStateDataKind == null)
                            return null;

                        TransactionManagerInstance.PauseTransaction();

                        // Unlike the design copy, the plain copy keeps all rows and needles; only
                        // its visual rows are renumbered.
                        resultKe = module.CloneFromRegion(regionStateDataKind);

                        RenumberVisualRowsOfRegionizedModules(regionKind, resultKe);

                        regionModuleHash.Add(regionKind, resultKe);
                        ((ModuleData)resultKe).ModuleType = module.ModuleType;
                        // we want to be sure that the module can not be changed
                        // => new module is marked t Readonly
                        resultKe.Key = new KeKey16(resultKe.Key.UnFlaggedKey, regionKind);
                        resultKe.StateData.Freeze();

                        TransactionManagerInstance.ResumeTransaction();
                    } // exit TryGetValue
                }
                return resultKe;
            }
        }

        private void OnModuleModifyChanged(object sender, EventArgs<bool> e)
        {
            // Only a modify flag of true clears the caches; a change back to false keeps them.
            if (e.Argument)
            {
                regionModuleHash.Clear();
                regionDesignModuleHash.Clear();
            }
        }

        private void OnStateDataChanged(object sender, EventArgs<StateDataChangedMessage> e)
        {
            // Any state change of the module invalidates both caches, whatever the message says.
            regionModuleHash.Clear();
            regionDesignModuleHash.Clear();
        }

        public bool IsRegionAvailable(ModuleRegionKind regionKind)
        {
            // Returns false while no module is set, so callers of IsRegionAvailable get no copy
            // instead of an exception.
            return module is not null && module.StateData.Regions.Any(reg => reg.RegionKind == regionKind);
        }

        public void CheckAndSetActiveRegion()
        {
            // Reads module.MetaData unguarded, so Module must be set before calling.
            if(IsRegionAvailable(module.MetaData.ActiveRegionKind))
            {
                return;
            }
            // else if (IsRegionAvailable(ModuleRegionKind.Front)) (other version: ModuleRegionKind holds no Front, Back, BackAndFront)
            // {
                // module.MetaData.ActiveRegionKind = ModuleRegionKind.Front;
            // }
            // else if (IsRegionAvailable(ModuleRegionKind.Back))
            // {
                // module.MetaData.ActiveRegionKind = ModuleRegionKind.Back;
            // }
            // else if (IsRegionAvailable(ModuleRegionKind.BackAndFront))
            // {
                // module.MetaData.ActiveRegionKind = ModuleRegionKind.BackAndFront;
            // }
        }

        private static void RenumberVisualRowsOfRegionizedModules(ModuleRegionKind regionKind, IRegionizedModuleData resultDesignKe)
        {
            if (false /* regionKind == ModuleRegionKind.Front: other version, no such member here */)
                return;
            #region cad tool
            else if (false /* regionKind == ModuleRegionKind.Cadtool1: other version, no such member here */)
            {
                resultDesignKe.Key = new KeKey16(resultDesignKe.Key.UnFlaggedKey, regionKind);
            }
            else if (false /* regionKind == ModuleRegionKind.Back: other version, no such member here */)
            {
                resultDesignKe.Key = new KeKey16(resultDesignKe.Key.UnFlaggedKey, regionKind);
            }
            else if (false /* regionKind == ModuleRegionKind.BackAndFront: other version, no such member here */)
            {
                resultDesignKe.Key = new KeKey16(resultDesignKe.Key.UnFlaggedKey, regionKind);
            }
            else if (false /* regionKind == ModuleRegionKind.Cadtool4: other version, no such member here */)
            {
                resultDesignKe.Key = new KeKey16(resultDesignKe.Key.UnFlaggedKey, regionKind);
            }
            else if (false /* regionKind == ModuleRegionKind.BackCadtool1: other version, no such member here */)
            {
                resultDesignKe.Key = new KeKey16(resultDesignKe.Key.UnFlaggedKey, regionKind);
            }
            else if (false /* regionKind == ModuleRegionKind.BackCadtool2: other version, no such member here */)
            {
                resultDesignKe.Key = new KeKey16(resultDesignKe.Key.UnFlaggedKey, regionKind);
            }
            else if (false /* regionKind == ModuleRegionKind.BackCadtool3: other version, no such member here */)
            {
                resultDesignKe.Key = new KeKey16(resultDesignKe.Key.UnFlaggedKey, regionKind);
            }
            #endregion
            // Row-number updates are enabled on the copy before VisualRowNumber is assigned below.
            resultDesignKe.StateData.EnableUpdateRowNumbers();


            // Numbering starts at 1 and increases by one per range from GetVisualRowRanges. Each
            // row whose RowIndex lies within a range gets that range's number, so ranges 0..1 and
            // 2..2 give rows 0 and 1 the number 1 and row 2 the number 2.
            ushort rowNumber = 1;
            foreach (var visualRowRange in resultDesignKe.StateData.GetVisualRowRanges(0, resultDesignKe.StateData.NrOfRows - 1))
            {
                foreach (var rowData in resultDesignKe.StateData.Rows.Where(entry => entry.RowIndex >= visualRowRange.From && entry.RowIndex <= visualRowRange.To))
                    rowData.VisualRowNumber = rowNumber;

                ++rowNumber;
            }
        }

        #endregion Public Methods and Operators
    }
}
