/*
 * Works out which yarn carriers and related color keys a knitting pattern order actually uses, by
 * reading row needle data, the YC tables and the comb and knit-in configuration. Two instance hash
 * sets act as scratch accumulators: the carrier methods clear them, DetermineColorsOfState fills
 * them from rows in parallel, then SINTRAL-assigned carriers and comb thread keys are added, and
 * CheckPlatingYcAndMsYcColors runs last so it expands every plating and multi-system key collected
 * so far. The final set is then mapped to yarn carrier keys. Each call clears the sets, so their
 * contents reflect only the most recent call on the instance. The two configuration and
 * pattern-analysis methods build their own local lists and do not touch the shared sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Technic;
using Phx.Extensions;

namespace Phx.Components.Business
{
    /// <summary>
    /// Implements IUsedFlagChecker; holds no state besides the two scratch sets, which are locked
    /// on themselves wherever they are read or written because row collection runs on several
    /// threads.
    /// </summary>
    internal class UsedFlagChecker : IUsedFlagChecker
    {
        /// <summary>
        /// First yarn carrier key scanned by DetermineUsedYcForTechnicState; together with
        /// HighestKeyYarnCarrier the inclusive range covers 64 keys.
        /// </summary>
        private const ushort LowestKeyYarnCarrier = 65;

        /// <summary>
        /// Last yarn carrier key scanned, inclusive; being far below ushort.MaxValue, the ushort
        /// loop counter cannot wrap.
        /// </summary>
        private const ushort HighestKeyYarnCarrier = 128;

        /// <summary>
        /// Technic color key removed from the knit-in module colors returned by
        /// GetFloatAndLockTechnikcColorsFromConfiguration.
        /// </summary>
        private static readonly Key16 FloatColor = new Key16(201);

        /// <summary>
        /// Fixed key added to the results whenever IsCombThread1UsedInConfiguration reports a comb
        /// thread in use.
        /// </summary>
        private static readonly Key16 CombThreadTeethScreeningTypeYc = new Key16(208);

        /// <summary>
        /// Raw key compared against each sub color of a multi-color plating entry; a match produces
        /// one U plus/minus analysis entry.
        /// </summary>
        private const byte FixedKniTransStitchesWithUPlusMinusYc = 209;

        /// <summary>
        /// Fixed key added only when comb thread is in use, tandem is available and enabled, the
        /// project uses a comb, and the pattern has more than one fabric piece.
        /// </summary>
        private static readonly Key16 FixedTeethSynchroYc = new Key16(211);

        /// <summary>
        /// Used as both the left and the right engaging width of the U plus/minus analysis entry.
        /// </summary>
        private const short UPlusMinusDesignLengthRangeOfficialMaximum = 215;

        /// <summary>
        /// Set of colours used by design colour.
        /// </summary>
        private readonly HashSet<Key16> designColorsUsedInOrder = new HashSet<Key16>();

        /// <summary>
        /// Set of colours used by yarn carrier colours (YC definition).
        /// </summary>
        private readonly HashSet<Key16> ycDefinitionColorsUsedInOrder = new HashSet<Key16>();

        public UsedFlagChecker()
        {
        }

        /// <summary>
        /// Determines the used yarn carriers.
        /// </summary>
        /// <param name="ycStateData">The yc state data.</param>
        /// <param name="includingSintralYc">if set to <c>true</c> yc defined by SINTRAL function will included.</param>
        /// <exception cref="System.InvalidOperationException">ycStateData can not be null</exception>
        public Key16[] GetUsedYcForYcState(IYcStateData ycStateData, bool includingSintralYc = true)
        {
            // Checked before the shared sets are cleared, so a rejected call leaves the previous
            // contents untouched.
            if (ycStateData == null)
            {
                throw new InvalidOperationException("ycStateData can not be null");
            }

            // Both sets are reset even though this method only fills the YC definition set, so no
            // keys from an earlier call leak into this result.
            lock (designColorsUsedInOrder)
            {
                designColorsUsedInOrder.Clear();
            }

            lock (ycDefinitionColorsUsedInOrder)
            {
                ycDefinitionColorsUsedInOrder.Clear();
            }

            // The order's YC, plating and multi-system tables are taken up front; the later steps
            // collect keys and these tables are used to expand and resolve them.
            IOrderData currentPatternOrder = ycStateData.SinglePattern.Order;
            ITableRefYc ycTable = currentPatternOrder.TableYc;
            ITableRefPlatingYarnCarrier platingYarnCarrierTable = currentPatternOrder.TablePlatingYarnCarrier;
            ITableRefMultiSystemYarnCarrier multiSystemYarnCarrierTable = currentPatternOrder.TableMultiSystemYarnCarrier;

            // Arguments false, true: design colors are skipped and only nonzero YC definition keys
            // of the front and rear needle rows are collected.
            DetermineColorsOfState(ycStateData, false, true);

            if (includingSintralYc)
            {
                // Adds the carriers assigned to technic colors that come from a SINTRAL function,
                // so they count even if no row references them.
                GetUsedSintralYc(ycTable);
            }

            var singlePatternData = ycStateData.SinglePattern;

            if (singlePatternData != null)
            {
                // Adds the comb thread keys when the configuration uses a comb thread.
                GetUsedConfigurationYc(singlePatternData.Configuration, singlePatternData);
            }

            // Must come after every other collection step, because it expands only the plating and
            // multi-system keys already in the set into their technic and yarn carrier colors.
            CheckPlatingYcAndMsYcColors(platingYarnCarrierTable, multiSystemYarnCarrierTable);

            // A list rather than a set keeps the first-seen order of carriers; Contains checks
            // keep each carrier once. The source set is a HashSet, whose enumeration order is not
            // defined, so the output order is not tied to row order.
            var usedYcsForYcState = new List<Key16>();
            lock (ycDefinitionColorsUsedInOrder)
            {
                foreach (var colorKey in ycDefinitionColorsUsedInOrder)
                {
                    // A technic color is resolved to the carrier assigned to it in the YC table;
                    // for example two technic colors both assigned carrier 70 yield 70 once. A
                    // technic color with an empty assignment contributes nothing.
                    if (colorKey.GetTableColorType() == TableColorTypes.TechnicColor)
                    {
                        if (ycTable.TableTechnicColor[colorKey].AssignedYarnCarrierKey.Key != Key16.Empty.Key && !usedYcsForYcState.Contains(ycTable.TableTechnicColor[colorKey].AssignedYarnCarrierKey))
                        {
                            usedYcsForYcState.Add(ycTable.TableTechnicColor[colorKey].AssignedYarnCarrierKey);
                        }
                    }
                    else if (colorKey.GetTableColorType() == TableColorTypes.YarnCarrierColor)
                    {
                        if (!usedYcsForYcState.Contains(colorKey))
                        {
                            usedYcsForYcState.Add(colorKey);
                        }
                    }
                }
            }

            return usedYcsForYcState.ToArray();
        }

        /// <summary>
        /// Determines the  used yarn carriers for technic state.
        /// </summary>
        /// <param name="technicState">The technic state.</param>
        /// <param name="ycTable">The yc table.</param>
        /// <param name="includingSintralYc">if set to <c>true</c> yc defined by SINTRAL function will included.</param>
        public bool DetermineUsedYcForTechnicState(ITechnicStateData technicState, ITableRefYc ycTable, bool includingSintralYc = false)
        {
            // The first pass relies only on the flags stored in the YC table; the row-based
            // collection below runs only if this pass finds nothing.
            IList<Key16> usedYcList = new List<Key16>();
            for (ushort currentKey = LowestKeyYarnCarrier; currentKey <= HighestKeyYarnCarrier; currentKey++)
            {
                var ycItem = ycTable[new Key16(currentKey)];

                // Carriers that do not exist on the current machine are never reported.
                if (!ycItem.IsValidForCurrentMachine)
                    continue;

                // With SINTRAL carriers included, the item's own IsUsed flag alone decides, and
                // the design and technic color checks are skipped.
                if (includingSintralYc)
                {
                    if (ycItem.IsUsed)
                    {
                        usedYcList.Add(new Key16(currentKey));
                    }
                    continue;
                }

                // Otherwise a carrier counts if a design color uses it, or failing that, if a
                // technic color assigned to it is flagged as used.
                if (ycItem.YcData.IsUsedByDesignColor)
                {
                    usedYcList.Add(new Key16(currentKey));
                }
                else
                {
                    // Takes the first technic color in the item's technic color table whose
                    // assigned carrier is the key being scanned; other technic colors on the same
                    // carrier are not examined.
                    var technicColor = ycItem.TableTechnicColor.FirstOrDefault(item => item.AssignedYarnCarrierKey.Key == currentKey);

                    if (technicColor != null && technicColor.IsUsedByTechnicalColor && !usedYcList.Contains(new Key16(currentKey)))
                    {
                        usedYcList.Add(new Key16(currentKey));
                    }
                }
            }

            // Fallback when no flags are set: recompute from the technic state's rows with the
            // same sequence as GetUsedYcForYcState. It needs a state, so with a null state the
            // result is simply false.
            if (usedYcList.Count == 0 && technicState != null)
            {
                var patternOrder = technicState.SinglePattern.Order;
                ITableRefPlatingYarnCarrier platingYarnCarrierTable = patternOrder.TablePlatingYarnCarrier;
                ITableRefMultiSystemYarnCarrier multiSystemYarnCarrierTable = patternOrder.TableMultiSystemYarnCarrier;

                lock (designColorsUsedInOrder)
                {
                    designColorsUsedInOrder.Clear();
                }

                lock (ycDefinitionColorsUsedInOrder)
                {
                    ycDefinitionColorsUsedInOrder.Clear();
                }

                // Collects only nonzero YC definition keys from the rows, as in
                // GetUsedYcForYcState.
                DetermineColorsOfState(technicState, false, true);

                if (includingSintralYc)
                {
                    GetUsedSintralYc(ycTable);
                }

                var singlePattern = technicState.SinglePattern;

                if (singlePattern != null)
                {
                    GetUsedConfigurationYc(singlePattern.Configuration, singlePattern);
                }

                // Runs after all additions so the plating and multi-system expansion sees every
                // key collected from rows, SINTRAL and configuration.
                CheckPlatingYcAndMsYcColors(platingYarnCarrierTable, multiSystemYarnCarrierTable);

                lock (ycDefinitionColorsUsedInOrder)
                {
                    foreach (var colorKey in ycDefinitionColorsUsedInOrder)
                    {
                        if (colorKey.GetTableColorType() == TableColorTypes.TechnicColor)
                        {
                            ITableItemRefYc ycItem = null;
                            // Here a technic color is resolved through the YC table item of its
                            // assigned carrier and that item's Key is added; an empty assignment
                            // leaves the item null and nothing is added.
                            if (ycTable.TableTechnicColor[colorKey].AssignedYarnCarrierKey.Key != Key16.Empty.Key)
                            {
                                ycItem = ycTable[ycTable.TableTechnicColor[colorKey].AssignedYarnCarrierKey];
                            }

                            if (ycItem != null && !usedYcList.Contains(ycItem.Key))
                            {
                                usedYcList.Add(ycItem.Key);
                            }
                        }
                        else if (colorKey.GetTableColorType() == TableColorTypes.YarnCarrierColor)
                        {
                            if (!usedYcList.Contains(colorKey))
                            {
                                usedYcList.Add(colorKey);
                            }
                        }
                    }
                }
            }

            // The state's UsedYarnCarriers is overwritten on every call with a state, including
            // with an empty array when nothing is found.
            if (technicState != null)
            {
                technicState.UsedYarnCarriers = usedYcList.ToArray();
            }

            // True means at least one carrier was found by either pass.
            return usedYcList.Count > 0;
        }

        /// <summary>
        /// Gets the all colors used by in order when the colors are defined in YC table.
        /// </summary>
        /// <param name="patternProjectData">The pattern project data.</param>
        /// <param name="currentOrder">The order of the pattern.</param>
        /// <param name="suppressSubColors">if set to <c>true</c> sub colors of Plating YC, MS YC or TS colors will be suppressed.</param>
        public IList<Key16> GetUsedConfigurationYcColorsAndTechnicYarns(IPatternProjectData patternProjectData, IOrderData currentOrder, bool suppressSubColors = false)
        {
            List<Key16> result = new List<Key16>();
            if (false /* patternProjectData.ProjectKind == PatternProjectKind.PatternMerge: other version, no such project kind here */)
            {
                return result;
            }

            // The shared service is resolved from the dependency injection container on each call.
            IProcessUnitSharedMethods processUnitSharedMethods = DependencyInjectionFactory.GetInstance<IProcessUnitSharedMethods>();

            // A recolor slim state takes precedence: its binding-off colors are taken once for the
            // whole order, and per-pattern expanded states are then ignored.
            if (currentOrder.RecolorSlimState != null)
            {
                var additionalColors = processUnitSharedMethods.GetAdditionalColorsFromBindingOffRanges(currentOrder.RecolorSlimState);
                foreach (Key16 key in additionalColors)
                {
                    if (!result.Contains(key))
                    {
                        result.Add(key);
                    }
                }
            }

            // Each single pattern adds its comb thread keys and knit-in module technic colors;
            // Contains checks keep each key once across all patterns.
            foreach (ISinglePatternData singlePattern in currentOrder.SinglePatterns)
            {
                if (IsCombThread1UsedInConfiguration(patternProjectData.PatternCollection.PatternConfiguration, singlePattern) && !result.Contains(CombThreadTeethScreeningTypeYc))
                {
                    result.Add(CombThreadTeethScreeningTypeYc);
                }
                var machineData = patternProjectData.PatternCollection.MachineData;
                IProjectConfigurationData configurationData = patternProjectData.PatternCollection.PatternConfiguration;
                // Same rule as in GetUsedConfigurationYc, evaluated against the project
                // configuration passed in here.
                if (machineData.Attrib.Tandem.IsAvailable && machineData.Attrib.Tandem.IsEnabled && configurationData.CombUsage != CombUsage.None && IsCombThread1UsedInConfiguration(patternProjectData.PatternCollection.PatternConfiguration, singlePattern))
                {
                    bool isMultiFabricKnitting = false;
                    // A pattern is treated as multi-fabric if either its expanded or its technic
                    // state has more than one fabric piece.
                    if (singlePattern.ExpandedState != null && singlePattern.ExpandedState.MultiFabricPieceCount > 1)
                    {
                        isMultiFabricKnitting = true;
                    }
                    if (singlePattern.TechnicState != null && singlePattern.TechnicState.MultiFabricPieceCount > 1)
                    {
                        isMultiFabricKnitting = true;
                    }
                    if (isMultiFabricKnitting && !result.Contains(FixedTeethSynchroYc))
                    {
                        result.Add(FixedTeethSynchroYc);
                    }
                }

                // Adds the technic colors of the knit-in module, with FloatColor already removed.
                foreach (Key16 key in GetFloatAndLockTechnikcColorsFromConfiguration(singlePattern))
                {
                    if (!result.Contains(key))
                    {
                        result.Add(key);
                    }
                }

                // Binding-off colors come from each pattern's expanded state only when the order
                // has no recolor slim state.
                if (currentOrder.RecolorSlimState==null && singlePattern.ExpandedState != null)
                {
                    var additionalColors = processUnitSharedMethods.GetAdditionalColorsFromBindingOffRanges(singlePattern.ExpandedState);
                    foreach (Key16 key in additionalColors)
                    {
                        if (!result.Contains(key))
                        {
                            result.Add(key);
                        }
                    }
                }
            }

            if (suppressSubColors)
            {
                // The count is fixed before the loop, which only replaces entries and never adds
                // or removes any. A sub color key is replaced in place by its main number; main
                // keys stay as they are. The list is not deduplicated again afterwards.
                for (int i = result.Count, j = 0; j < i; j++)
                {
                    if (result[j].GetColorKeyMainNumber() != result[j].Key)
                    {
                        result[j] = new Key16(result[j].GetColorKeyMainNumber());
                    }
                }
            }

            return result;
        }

        public IList<YcDataFromPatternAnalysis> GetPatternAnalysisDataForYcColorsAndTechnicColors(IPatternProjectData patternProjectData,
            IOrderData currentOrder)
        {
            List<YcDataFromPatternAnalysis> result = [];
            // Returns an empty list when the machine's yarn carrier type is autarc.
            if (patternProjectData.PatternCollection!=null && patternProjectData.PatternCollection.MachineData.Attrib.SupportedYc.IsYcTypeAutarc)
            {
                return result;
            }
            // Only the recolor slim state is analyzed; without one the result stays empty.
            if (currentOrder.RecolorSlimState != null)
            {
                List<Key16> usedPlatingColors = new List<Key16>();

                // Gathers the distinct front and rear color indices over all rows before any table
                // lookups, so each plating color is checked once.
                foreach (IRowData row in currentOrder.RecolorSlimState.Rows)
                {
                    List<Key16> colorsIndices=[..row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).Occurrences];
                    colorsIndices.AddRange([..row.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).Occurrences]);
                    foreach (Key16 colorIndex in colorsIndices)
                    {
                        if (!usedPlatingColors.Contains(colorIndex))
                        {
                            usedPlatingColors.Add(colorIndex);
                        }
                    }
                }

                foreach (Key16 platingColor in usedPlatingColors)
                {
                    // Only keys of the plating color type that exist in the project's plating
                    // color table are looked at.
                    if (platingColor.GetTableColorType() == TableColorTypes.PlatingColor &&
                        currentOrder.PatternProject.TablePlatingColor.ContainsKey(platingColor))
                    {
                        ITableItemRefPlatingColor platingColorItem = currentOrder.PatternProject.TablePlatingColor[platingColor];
                        // Single-color plating entries are skipped; only entries with more than
                        // one color can carry the fixed sub key.
                        if (platingColorItem.NumberOfColors > 1)
                        {
                            // Matches if any of the eight sub color keys equals the fixed key.
                            if (platingColorItem.Color1Key.Key == FixedKniTransStitchesWithUPlusMinusYc ||
                                platingColorItem.Color2Key.Key == FixedKniTransStitchesWithUPlusMinusYc ||
                                platingColorItem.Color2Key.Key == FixedKniTransStitchesWithUPlusMinusYc ||
                                platingColorItem.Color3Key.Key == FixedKniTransStitchesWithUPlusMinusYc ||
                                platingColorItem.Color4Key.Key == FixedKniTransStitchesWithUPlusMinusYc ||
                                platingColorItem.Color5Key.Key == FixedKniTransStitchesWithUPlusMinusYc ||
                                platingColorItem.Color6Key.Key == FixedKniTransStitchesWithUPlusMinusYc ||
                                platingColorItem.Color7Key.Key == FixedKniTransStitchesWithUPlusMinusYc ||
                                platingColorItem.Color8Key.Key == FixedKniTransStitchesWithUPlusMinusYc)
                            {
                                // One entry is added per matching plating color, so two matching
                                // plating colors produce two equal entries.
                                YcDataFromPatternAnalysis data = new YcDataFromPatternAnalysis();
                                data.TechnicColor.Key = FixedKniTransStitchesWithUPlusMinusYc;
                                data.YarnCarrierType = YcType.UPlusMinus;
                                data.EngagingWidthLeft = UPlusMinusDesignLengthRangeOfficialMaximum;
                                data.EngagingWidthRight = UPlusMinusDesignLengthRangeOfficialMaximum;
                                result.Add(data);
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Fills the shared sets from the rows of any state; a null state adds nothing. Design
        /// colors go into designColorsUsedInOrder and YC definition keys into
        /// ycDefinitionColorsUsedInOrder, each only when its flag is set.
        /// </summary>
        private void DetermineColorsOfState(IStateDataBase stateData, bool checkNeedleDataColor, bool checkNeedleDataYcOrPlatingYcKey)
        {
            if (stateData == null)
            {
                return;
            }
            // Rows are processed in parallel, so each insertion takes the set's lock because
            // HashSet is not safe for concurrent writes.
            Parallel.ForEach(stateData.Rows,
                (row) =>
                {
                    // Union merges the front and rear color index occurrences without duplicates;
                    // key 0 is excluded.
                    if (checkNeedleDataColor)
                        foreach (Key16 key in row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).Occurrences.Union(row.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).Occurrences).Where((entry) => entry.Key != 0))
                        {
                            lock (designColorsUsedInOrder)
                            {
                                if (!designColorsUsedInOrder.Contains(key))
                                {
                                    designColorsUsedInOrder.Add(key);
                                }
                            }
                        }

                    // Same for the rear and front YC definition color keys, again dropping key 0.
                    if (checkNeedleDataYcOrPlatingYcKey)
                        foreach (Key16 key in row.GetOrDefault<INeedleDataYcDefinitionColorKey>(NeedleDataKind.YcDefinitionColorKeyRear).Occurrences.Union(row.GetOrDefault<INeedleDataYcDefinitionColorKey>(NeedleDataKind.YcDefinitionColorKeyFront).Occurrences).Where((entry) => entry.Key != 0))
                        {
                            lock (ycDefinitionColorsUsedInOrder)
                            {
                                if (!ycDefinitionColorsUsedInOrder.Contains(key))
                                {
                                    ycDefinitionColorsUsedInOrder.Add(key);
                                }
                            }
                        }
                });
        }

        /// <summary>
        /// Checks the colors of used Plating YC and mscYCs.
        /// </summary>
        /// <param name="tablePlating">Current used plating YC table.</param>
        /// <param name="tableMscYc">Current used msc yc table.</param>
        private void CheckPlatingYcAndMsYcColors(ITableRefPlatingYarnCarrier tablePlating, ITableRefMultiSystemYarnCarrier tableMscYc)
        {
            // Two passes. The first adds the plating YC keys referenced by multi-system entries,
            // so the second pass, which works on a new snapshot, also expands those plating
            // entries. For example, multi-system key M referencing plating key P, which references
            // carrier 70, ends with M, P and 70 in the set.
            lock (ycDefinitionColorsUsedInOrder)
            {
                // ToArray takes a snapshot because adding to a HashSet while enumerating it
                // throws; the nested locks in the lambdas are fine since C# lock is reentrant for
                // the same thread.
                ycDefinitionColorsUsedInOrder.ToArray().ForEach((_color) =>
                {
                    // removes sub functions for specified colors
                    Key16 colorIndex = new Key16(_color.GetColorKeyMainNumber());
                    if (colorIndex.GetTableColorType() == TableColorTypes.MultiSystemYcColor)
                    {
                        ITableItemRefMultiSystemYarnCarrier itemMultiSystemYc = tableMscYc.FirstOrDefault((itm) => itm.Key.Equals(colorIndex));

                        // A return inside the lambda only skips this color, like continue.
                        if (itemMultiSystemYc == null)
                            return;

                        itemMultiSystemYc.NonZeroYcOrPlatingYcColorKeys.ForEach((_ycColor) =>
                        {
                            Key16 ycColorIndex = new Key16(_ycColor.GetColorKeyMainNumber());
                            // Only the plating YC parts of a multi-system entry are added here,
                            // reduced to their main number; its technic and carrier parts are
                            // added in the second pass.
                            if (ycColorIndex.GetTableColorType() == TableColorTypes.PlatingYcColor)
                            {
                                if (!ycDefinitionColorsUsedInOrder.Contains(ycColorIndex))
                                {
                                    ycDefinitionColorsUsedInOrder.Add(ycColorIndex);
                                }
                            }
                        });
                    }
                });
            }

            lock (ycDefinitionColorsUsedInOrder)
            {
                // Second pass over a fresh snapshot that now includes the plating keys added
                // above.
                ycDefinitionColorsUsedInOrder.ToArray().ForEach((_color) =>
                {
                    // removes sub functions for specified colors
                    Key16 colorIndex = new Key16(_color.GetColorKeyMainNumber());
                    TableColorTypes type = colorIndex.GetTableColorType();
                    if (type == TableColorTypes.PlatingYcColor)
                    {
                        ITableItemRefPlatingYarnCarrier itemPlating = tablePlating.FirstOrDefault((itm) => itm.Key.Equals(colorIndex));

                        if (itemPlating == null)
                            return;

                        itemPlating.NonZeroYcColorKeys.ForEach((_ycColor) =>
                        {
                            // Technic and yarn carrier sub keys are added as they are, without
                            // reducing them to a main number; other types are ignored.
                            if (_ycColor.GetTableColorType() == TableColorTypes.TechnicColor && !ycDefinitionColorsUsedInOrder.Contains(_ycColor))
                            {
                                ycDefinitionColorsUsedInOrder.Add(_ycColor);
                            }

                            if (_ycColor.GetTableColorType() == TableColorTypes.YarnCarrierColor && !ycDefinitionColorsUsedInOrder.Contains(_ycColor))
                            {
                                ycDefinitionColorsUsedInOrder.Add(_ycColor);
                            }
                        });
                    }
                    else if (type == TableColorTypes.MultiSystemYcColor)
                    {
                        ITableItemRefMultiSystemYarnCarrier itemMultiSystemYc = tableMscYc.FirstOrDefault((itm) => itm.Key.Equals(colorIndex));

                        if (itemMultiSystemYc == null)
                            return;

                        // A multi-system entry contributes its technic and yarn carrier parts
                        // directly; its plating parts were already added in the first pass.
                        itemMultiSystemYc.NonZeroYcOrPlatingYcColorKeys.ForEach((_ycColor) =>
                        {
                            if (_ycColor.GetTableColorType() == TableColorTypes.TechnicColor && !ycDefinitionColorsUsedInOrder.Contains(_ycColor))
                            {
                                ycDefinitionColorsUsedInOrder.Add(_ycColor);
                            }

                            if (_ycColor.GetTableColorType() == TableColorTypes.YarnCarrierColor && !ycDefinitionColorsUsedInOrder.Contains(_ycColor))
                            {
                                ycDefinitionColorsUsedInOrder.Add(_ycColor);
                            }
                        });
                    }
                });
            }
        }

        /// <summary>
        /// Determines the SINTRAL functions s used.
        /// </summary>
        /// <param name="tableYc">The table yc.</param>
        private void GetUsedSintralYc(ITableRefYc tableYc)
        {
            // Only technic colors marked as coming from a SINTRAL function are considered; their
            // assigned carrier key, not the technic color key, is added.
            foreach (ITableItemRefTechnicColor technicColor in tableYc.TableTechnicColor.Where(item => item.IsFromSintralFunction))
            {
                var ycKey = technicColor.AssignedYarnCarrierKey;
                // Technic colors with no assigned carrier are skipped.
                if (ycKey.Key != Key16.Empty.Key)
                {
                    lock (ycDefinitionColorsUsedInOrder)
                    {
                        if (!ycDefinitionColorsUsedInOrder.Contains(ycKey))
                        {
                            ycDefinitionColorsUsedInOrder.Add(ycKey);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Determines if there is a configuration over the limit of the comb
        /// </summary>
        /// <param name="configuration">the configuration</param>
        /// <param name="rd">The <see cref="ISinglePatternData"></see></param>
        private void GetUsedConfigurationYc(IConfigurationData configuration, ISinglePatternData rd)
        {
            // Nothing is added unless a comb thread is in use.
            bool floatEnabled = IsCombThread1UsedInConfiguration(configuration, rd);
            if (floatEnabled)
            {
                // One lock covers both additions, so the comb key and the synchro key are added
                // together with respect to other threads.
                lock (ycDefinitionColorsUsedInOrder)
                {
                    if (!ycDefinitionColorsUsedInOrder.Contains(CombThreadTeethScreeningTypeYc))
                    {
                        ycDefinitionColorsUsedInOrder.Add(CombThreadTeethScreeningTypeYc);
                    }

                    // Tandem settings come from the machine data and project configuration of the
                    // pattern's collection, which may be absent.
                    if (rd != null && rd.PatternProject.PatternCollection != null)
                    {
                        var machineData = rd.PatternProject.PatternCollection.MachineData;
                        IProjectConfigurationData configurationData = rd.PatternProject.PatternCollection.PatternConfiguration;
                        if (machineData.Attrib.Tandem.IsAvailable && machineData.Attrib.Tandem.IsEnabled && configurationData.CombUsage != CombUsage.None)
                        {
                            bool isMultiFabricKnitting = false;
                            if (rd.ExpandedState != null && rd.ExpandedState.MultiFabricPieceCount > 1)
                            {
                                isMultiFabricKnitting = true;
                            }
                            if (rd.TechnicState != null && rd.TechnicState.MultiFabricPieceCount > 1)
                            {
                                isMultiFabricKnitting = true;
                            }
                            // The synchro key is added only for tandem with comb usage and more
                            // than one fabric piece in the expanded or technic state.
                            if (isMultiFabricKnitting && !ycDefinitionColorsUsedInOrder.Contains(FixedTeethSynchroYc))
                            {
                                ycDefinitionColorsUsedInOrder.Add(FixedTeethSynchroYc);
                            }
                        }
                    }
                }
            }
        }

        private static bool IsCombThread1UsedInConfiguration(IConfigurationData configuration, ISinglePatternData rd)
        {
            // True only when the machine has a real comb (neither none nor the belt take-down
            // pseudo comb), the passed configuration uses the comb, and the pattern's own
            // configuration does not take the comb thread from a SINTRAL function.
            if (rd.PatternProject.PatternCollection.MachineData.Attrib.Comb.TypeId != CombType.CombNot &&
                rd.PatternProject.PatternCollection.MachineData.Attrib.Comb.TypeId != CombType.CombPseudoForBeltTakeDown &&
                configuration.CombUsage == CombUsage.Comb &&
                rd.Configuration.UsedCombThreadType != CombThreadType.SintralFunction)
            {
                return true;
            }

            return false;
        }

        private List<Key16> GetFloatAndLockTechnikcColorsFromConfiguration(ISinglePatternData rd)
        {
            List<Key16> usedKeys = new List<Key16>();
            // Only applies when knit-in before start is switched on and a knitting element is set;
            // otherwise the list is empty.
            if (rd.Configuration.KnitInBeforeStart != KnitInBeforeStartKind.Off && !rd.Configuration.KnitInOnePartKe.IsEmpty)
            {
                var ke = rd.Configuration.KnitInOnePartKe;
                IModuleData module;

                // A key-based element is looked up among the project's modules; otherwise the
                // element is loaded by its id through the shared service.
                if (ke.IsKey)
                {
                    module = rd.PatternProject.ModuleCollection.GetModuleRegionHost(ke.Key)?.Module;
                }
                else
                {
                    var returnValue = DependencyInjectionFactory.GetInstance<IProcessUnitSharedMethods>().GetKeDataFromGuid(ke.Id, out module);
                    // Elements reported as KeIsFromM1 contribute no colors.
                    if (returnValue == KeFromDbReturnValue.KeIsFromM1)
                    {
                        return usedKeys;
                    }
                }

                // An element without a resolvable module contributes no colors.
                if (module == null)
                {
                    return usedKeys;
                }

                // Only keys that are really of the technic color type are kept, each once.
                var array = module?.UsedInformation.GetUsedTableKeys(TableKind.TechnicColor);
                foreach (Key16 color in array)
                {
                    if (color.GetTableColorType() == TableColorTypes.TechnicColor && !usedKeys.Contains(color))
                    {
                        usedKeys.Add(color);
                    }
                }

                // The float color is excluded; since the list holds each key at most once, a
                // single Remove is enough.
                if (usedKeys.Contains(FloatColor))
                {
                    usedKeys.Remove(FloatColor);
                }
            }

            return usedKeys;
        }
    }
}
