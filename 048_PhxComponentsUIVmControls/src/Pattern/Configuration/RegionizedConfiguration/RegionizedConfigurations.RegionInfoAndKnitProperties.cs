/*
 * Tracks which single patterns of a pattern project override individual configuration properties,
 * and builds item view models that read and write those values. The cache
 * regionizedInfoOfConfigurations holds a flag per configuration property for each region. The
 * project configuration sits under Key16.Empty and each single pattern under its own key. The
 * cache is rebuilt whenever single patterns are added to or removed from any order, and
 * IsRegionized reads it. The Init…Vm methods create RegionizedConfigurationItemViewModel instances
 * whose delegates get, set, reset and describe values per region. The UpdateToolTipInfo overloads
 * build the per-region list that shows where a property is overridden and whether the active value
 * matches the project value.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.UserDataEntry.ViewOptions;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls;
using Phx.Components.UI.BasicControls.Bindings;
using Phx.Components.UI.BasicControls.CovValueConverters;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.BasicControls.FileBrowser;
using Phx.Components.UI.BasicControls.FileBrowser.FileBrowserValueProviders;
using Phx.Components.UI.VmControls.Pattern.Configuration.CovValueConverters;
using Phx.Components.UI.VmControls.Pattern.Configuration.Helper;
using Phx.Components.UI.VmControls.Pattern.Configuration.Interfaces;
using Phx.Components.UI.VmControls.Pattern.Configuration.Sections;
using Phx.Components.UI.VmControls.Pattern.TropicalTransfer.CovValueConverters;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.Equipment.Devices;
using Phx.Components.ViewModelFactory.Equipment.KnittingSystem.KnittingSystems;
using Phx.Components.ViewModelFactory.Equipment.KnittingSystem.NeedlePosition.NeedlePositions.NeedlePositionsRevision;
using Phx.Components.ViewModelFactory.Equipment.KnittingSystem.Robot;
using Phx.Components.ViewModelFactory.Equipment.KnittingSystem.RotaryJoint;
using Phx.Components.ViewModelFactory.General.Person.Interface;
using Phx.Components.ViewModelControls.Dialogs;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Extensions;
using Phx.ModuleLoading.KeKParameterizationManager.Definition;
using Phx.ModuleLoading.KeKParameterizationManager.Parameter;
using Phx.Translation;

#endregion Using Directives

namespace Phx.Components.UI.VmControls.Pattern.Configuration.RegionizedConfiguration
{
    public partial class RegionizedConfigurations : ICleanup
    {
        #region Konstruktoren, Initialisierung

        /// <summary>
        /// Reports whether the current single pattern overrides the configuration property behind a
        /// SubstituteProperty, using the cached per-pattern flags rather than reading the
        /// configuration itself; it is wired to each item's GetIsRegionized delegate.
        /// </summary>
        private bool IsRegionized(SubstituteProperty substituteProperty)
        {
            // Key16.Empty marks the project-level configuration, so with no single pattern
            // selected nothing counts as regionized and the cache is not consulted.
            if (singlePatternKey.Key == Key16.Empty.Key)
            {
                return false;
            }
            // This lookup relies on the cache, filled by OnSinglePatternCollectionChanged, already
            // holding an entry for the selected key.
            var myDict = regionizedInfoOfConfigurations[singlePatternKey];
            switch (substituteProperty)
            {
                case SubstituteProperty.ProtectionRow:
                    return false; // other version: myDict[ConfigurationProperties.ProtectionRow] (no such property here)
                case SubstituteProperty.ProtectionRow2:
                    return false; // other version: myDict[ConfigurationProperties.ProtectionRow2] (no such property here)
                case SubstituteProperty.CombFromSintralPrint:
                    return false; // other version: myDict[ConfigurationProperties.CombFromSintralPrint] || myDict[ConfigurationProperties.CombFromSintralPrintInclRetain] (no such properties here)
                // Each grouped substitute follows the flag of the one configuration property that
                // backs it, e.g. CombThreadKeProperties is regionized exactly when
                // CombThreadOnePartKe is.
                case SubstituteProperty.PartClampUsed:
                    return myDict[ConfigurationProperties.UseClamp];
                case SubstituteProperty.PartClampingAtCastOff:
                    return myDict[ConfigurationProperties.IsClampingAtCastOff];
                case SubstituteProperty.CombThreadKeProperties:
                    return myDict[ConfigurationProperties.CombThreadOnePartKe]; // other version: || myDict[ConfigurationProperties.CombLength] (no such property here)
                case SubstituteProperty.CombThread2PiecesKeProperties:
                    return myDict[ConfigurationProperties.CombThreadTwoPartsKe]; // other version: || myDict[ConfigurationProperties.CombLength2Pieces] (no such property here)
                case SubstituteProperty.KnittingPieceTransitionKeProperties:
                    return myDict[ConfigurationProperties.KnittingPieceTransitionKe]; // other version: || myDict[ConfigurationProperties.DistanceUntilOriginalIsMoved] (no such property here)
                case SubstituteProperty.KnittingPieceTransitionKe2PiecesProperties:
                    return myDict[ConfigurationProperties.KnittingPieceTransitionKe2Pieces]; // other version: || myDict[ConfigurationProperties.DistanceUntilOriginalIsMoved2Pieces] (no such property here)
            }
            // Substitutes not listed in the switch are reported as not regionized.
            return false;
        }
        /// <summary>
        /// Drops the current single pattern's override for the property behind a substitute so the
        /// value is inherited from the parent configuration again; it is wired to each item's
        /// ResetValue delegate.
        /// </summary>
        private void ResetValue(SubstituteProperty substituteProperty)
        {
            // Fetched once before the switch; every handled case resets on this same configuration
            // object.
            var config = GetSinglePatternCurrentConfig();
            switch (substituteProperty)
            {
                case SubstituteProperty.ProtectionRow:
                    // config.ResetToParent(ConfigurationProperties.ProtectionRow); (other version: no such property here)
                    break;
                case SubstituteProperty.ProtectionRow2:
                    // config.ResetToParent(ConfigurationProperties.ProtectionRow2); (other version: no such property here)
                    break;
                case SubstituteProperty.CombFromSintralPrint:
                    // config.ResetToParent(ConfigurationProperties.CombFromSintralPrint); (other version: no such property here)
                    // config.ResetToParent(ConfigurationProperties.CombFromSintralPrintInclRetain); (other version: no such property here)
                    break;
                case SubstituteProperty.PartClampUsed:
                    config.ResetToParent(ConfigurationProperties.UseClamp);
                    break;
                case SubstituteProperty.PartClampingAtCastOff:
                    config.ResetToParent(ConfigurationProperties.IsClampingAtCastOff);
                    break;
                // The grouped substitutes reset exactly the property that IsRegionized checks for
                // them, so a reset also clears the regionized state the item shows.
                case SubstituteProperty.CombThreadKeProperties:
                    // config.ResetToParent(ConfigurationProperties.CombLength); (other version: no such property here)
                    config.ResetToParent(ConfigurationProperties.CombThreadOnePartKe);
                    break;
                case SubstituteProperty.CombThread2PiecesKeProperties:
                    // config.ResetToParent(ConfigurationProperties.CombLength2Pieces); (other version: no such property here)
                    config.ResetToParent(ConfigurationProperties.CombThreadTwoPartsKe);
                    break;
                case SubstituteProperty.KnittingPieceTransitionKeProperties:
                    // config.ResetToParent(ConfigurationProperties.DistanceUntilOriginalIsMoved); (other version: no such property here)
                    config.ResetToParent(ConfigurationProperties.KnittingPieceTransitionKe);
                    break;
                case SubstituteProperty.KnittingPieceTransitionKe2PiecesProperties:
                    // config.ResetToParent(ConfigurationProperties.DistanceUntilOriginalIsMoved2Pieces); (other version: no such property here)
                    config.ResetToParent(ConfigurationProperties.KnittingPieceTransitionKe2Pieces);
                    break;

            }
        }
        /// <summary>
        /// Builds the tooltip list of region values for one configuration property and derives the
        /// item's IsEqual flag. Entry 0 is always the project configuration; each single pattern
        /// that does not inherit the property adds one more entry, in the order of
        /// AllSinglePatternCollection.
        /// </summary>
        private void UpdateToolTipInfo(ConfigurationProperties configurationProperty,
            IRegionizedConfigurationItemViewModel regionizedItem)
        {
            var tooltipInfo = new ToolTipInfo();
            // GetRegionInfo is the item's factory delegate; called with Key16.Empty it describes
            // the project configuration, whose IsActiveRegion is true only when no single pattern
            // is selected.
            var regionInfo = regionizedItem.GetRegionInfo.Invoke(Key16.Empty);
            // The project entry gets a translated display name because it has no pattern name of
            // its own.
            regionInfo.RegionName = TranslationManager.Translation["MainWindow_ToolwindowConfiguration_GlobalConfigurationName"].ToString();
            regionInfo.PatternProjectDataViewModel = PatternCollectionViewModel.PatternProjectDataViewModel;
            regionInfo.IsProjectConfig = true;
            tooltipInfo.Add(regionInfo);
            PatternCollectionViewModel.AllSinglePatternCollection.ForEach(region =>
            {
                // Only patterns that list the property among their non-inherited UI properties get
                // an entry, so patterns that simply inherit the project value are not shown.
                if (GetNoneInheritUiProperties(region.Configuration).Contains(configurationProperty))
                {
                    // regionInfo is reassigned here, so after the loop it refers to the last entry
                    // added, or still to the project entry when no pattern added one.
                    regionInfo = regionizedItem.GetRegionInfo(region.Key);
                    regionInfo.PatternProjectDataViewModel = PatternCollectionViewModel.PatternProjectDataViewModel;
                    regionInfo.RegionName = region.Name;
                    tooltipInfo.Add(regionInfo);
                }
            });
            // When the selected single pattern has no entry of its own, nothing is active yet, so
            // the project entry is marked active because its value is the one in effect.
            if (tooltipInfo.All(i => i.IsActiveRegion == false))
            {
                tooltipInfo.First().IsActiveRegion = true;
            }
            regionizedItem.ToolTipInfo = tooltipInfo;
            // evaluate IsEqual if there is a config without the given property
            if (tooltipInfo.Count == 1)
            {
                // With only the project entry in the list, regionInfo still points at it, so the
                // project flag is cleared on that entry and the item is reported as not equal.
                regionizedItem.IsEqual = false;
                regionInfo.IsProjectConfig = false;
            }
            else
            {
                var activeConfiguration = tooltipInfo.FirstOrDefault(x => x.IsActiveRegion);
                if (activeConfiguration != null)
                {
                    // Example: project value 5 and active pattern A overriding with 5 gives
                    // IsEqual true; A overriding with 7 gives false. When the project entry itself
                    // was marked active above, it is compared with itself and IsEqual is true.
                    regionizedItem.IsEqual = tooltipInfo[0].UiValue == activeConfiguration.UiValue;
                }
            }

        }
        /// <summary>
        /// Keeps a handler attached to each order's SinglePatternCollection so that adding or
        /// removing single patterns in any order rebuilds the region cache.
        /// </summary>
        private void OnOrderCollectionChanged(object sender,
    System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    if (e.NewItems != null)
                    {
                        // Orders added to the collection get the handler attached; OfType skips
                        // items that are not IOrderDataViewModel.
                        foreach (var newItem in e.NewItems.OfType<IOrderDataViewModel>())
                        {
                            newItem.SinglePatternCollection.AddCollectionChanged(OnSinglePatternCollectionChanged);
                        }
                    }
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    if (e.OldItems != null)
                    {
                        // Removed orders are detached so their single pattern collections no
                        // longer trigger rebuilds.
                        foreach (var newItem in e.OldItems.OfType<IOrderDataViewModel>())
                        {
                            newItem.SinglePatternCollection.RemoveCollectionChanged(OnSinglePatternCollectionChanged);
                        }
                    }
                    break;
                // Other actions such as Replace, Move or Reset leave the handlers as they are.
                default: break;
            }
        }
        /// <summary>
        /// Rebuilds the whole region cache from scratch whenever a single pattern is added or
        /// removed, instead of patching only the changed entries.
        /// </summary>
        private void OnSinglePatternCollectionChanged(object sender,
            System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add ||
                e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
            {
                // Clearing first discards the entries of patterns that were removed.
                regionizedInfoOfConfigurations.Clear();
                // The project configuration is stored under Key16.Empty, the same key IsRegionized
                // treats as no single pattern selected.
                regionizedInfoOfConfigurations[Key16.Empty] = BuildRegionInfo(patternProjectData.PatternCollection.PatternConfiguration);
                foreach (var singlePattern in PatternCollectionViewModel.AllSinglePatternCollection)
                {
                    // The ContainsKey check keeps the first entry stored for a key, so a later
                    // pattern with a duplicate key, or with Key16.Empty, does not overwrite it.
                    if (!regionizedInfoOfConfigurations.ContainsKey(singlePattern.Key))
                    {
                        regionizedInfoOfConfigurations[singlePattern.Key] = BuildRegionInfo(singlePattern.Configuration);
                    }
                }
            }
        }
        /// <summary>
        /// Tooltip builder for substitute properties: it maps the substitute to its backing
        /// configuration property, then builds the list the same way as the overload above, without
        /// setting PatternProjectDataViewModel on the entries. It returns at once when the item has
        /// no GetRegionInfo delegate.
        /// </summary>
        private void UpdateToolTipInfo(SubstituteProperty substituteProperty, RegionizedConfigurationItemViewModel regionizedItem)
        {
            if (regionizedItem.GetRegionInfo == null)
            {
                return;
            }
            // Nullable so that a substitute without a backing property in this switch leaves the
            // item's tooltip and IsEqual untouched.
            ConfigurationProperties? configurationProperty = null;
            switch (substituteProperty)
            {
                // This mapping matches the one in IsRegionized and ResetValue, so tooltip,
                // regionized flag and reset all refer to the same property.
                case SubstituteProperty.PartClampingAtCastOff:
                    configurationProperty = ConfigurationProperties.IsClampingAtCastOff;
                    break;
                case SubstituteProperty.PartClampUsed:
                    configurationProperty = ConfigurationProperties.UseClamp;
                    break;
                case SubstituteProperty.CombThreadKeProperties:
                    configurationProperty = ConfigurationProperties.CombThreadOnePartKe;
                    break;
                case SubstituteProperty.CombThread2PiecesKeProperties:
                    configurationProperty = ConfigurationProperties.CombThreadTwoPartsKe;
                    break;
                case SubstituteProperty.KnittingPieceTransitionKeProperties:
                    configurationProperty = ConfigurationProperties.KnittingPieceTransitionKe;
                    break;
                case SubstituteProperty.KnittingPieceTransitionKe2PiecesProperties:
                    configurationProperty = ConfigurationProperties.KnittingPieceTransitionKe2Pieces;
                    break;
            }
            if (configurationProperty.HasValue)
            {
                var tooltipInfo = new ToolTipInfo();
                // As in the other overload, entry 0 is the project configuration, keyed by
                // Key16.Empty.
                var regionInfo = regionizedItem.GetRegionInfo.Invoke(Key16.Empty);
                regionInfo.RegionName = TranslationManager.Translation["MainWindow_ToolwindowConfiguration_GlobalConfigurationName"].ToString();
                regionInfo.IsProjectConfig = true;
                tooltipInfo.Add(regionInfo);
                PatternCollectionViewModel.AllSinglePatternCollection.ForEach(region =>
                {
                    if (GetNoneInheritUiProperties(region.Configuration).Contains(configurationProperty.Value))
                    {
                        regionInfo = regionizedItem.GetRegionInfo(region.Key);
                        regionInfo.RegionName = region.Name;
                        tooltipInfo.Add(regionInfo);
                    }
                });
                // If the selected pattern has no entry of its own, the project entry counts as
                // active.
                if (tooltipInfo.All(i => i.IsActiveRegion == false))
                {
                    tooltipInfo.First().IsActiveRegion = true;
                }
                regionizedItem.ToolTipInfo = tooltipInfo;
                // evaluate IsEqual if there is a config without the given property
                if (tooltipInfo.Count == 1)
                {
                    // Only the project entry exists, so the item is not equal and the project flag
                    // on that single entry is cleared.
                    regionizedItem.IsEqual = false;
                    regionInfo.IsProjectConfig = false;
                }
                else
                {
                    var activeConfiguration = tooltipInfo.FirstOrDefault(x => x.IsActiveRegion);
                    if (activeConfiguration != null)
                    {
                        // True when the active region's UiValue matches the project's; when the
                        // project entry is the active one this compares it with itself.
                        regionizedItem.IsEqual = tooltipInfo[0].UiValue == activeConfiguration.UiValue;
                    }
                }
            }
        }
        #endregion

        #region Objekteigenschaften

        /// <summary>
        /// Set only by InitCuttedModuleFadeoutKindVm; each call replaces it with a new item view
        /// model.
        /// </summary>
        public IRegionizedConfigurationItemViewModel CuttedModuleFadeoutKind { get; private set; }

        /// <summary>
        /// Erstellt das IRegionizedConfigurationItemViewModel für
        /// das RegionizedConfigurationItemViewModel CuttedModuleFadeoutKind
        /// </summary>
        public IRegionizedConfigurationItemViewModel InitCuttedModuleFadeoutKindVm(SectionViewModelBase sectionViewModel)
        {
            // The delegates read the configuration at call time: GetRegionInfo looks up any region
            // by key through GetConfig, while GetValue and SetValue act on the currently selected
            // single pattern's configuration.
            CuttedModuleFadeoutKind = new RegionizedConfigurationItemViewModel<CuttedModuleFadeoutKind>(ConfigurationProperties.CuttedModuleFadeout)
            {
                GetRegionInfo = regionKey => new RegionItemInfo<CuttedModuleFadeoutKind>
                {
                    RegionKey = regionKey,
                    IsActiveRegion = regionKey.Key == singlePatternKey.Key,
                    ConfigurationProperty = ConfigurationProperties.CuttedModuleFadeout,
                    RegionValue = GetConfig(regionKey).CuttedModuleFadeout
                },
                GetValue = () => GetSinglePatternCurrentConfig().CuttedModuleFadeout,
                SetValue =(value) =>
                {
                    // SetValue returns true only when the stored value actually changes; an equal
                    // value writes nothing and reports no change.
                    var config = GetSinglePatternCurrentConfig();
                    if (config.CuttedModuleFadeout != value)
                    {
                        config.CuttedModuleFadeout = value;
                        return true;
                    }
                    return false;
                }
            };

            // The section is attached only when one is passed in and the item has none yet; a null
            // argument leaves the item without a section.
            if (sectionViewModel != null && CuttedModuleFadeoutKind.SectionViewModelBase == null)
            {
                CuttedModuleFadeoutKind.SectionViewModelBase = sectionViewModel;
            }

            // Reset and regionized checks go through the SubstituteProperty-based methods of this
            // class, shared by every item built here.
            CuttedModuleFadeoutKind.ResetValue = ResetValue;
            CuttedModuleFadeoutKind.GetIsRegionized = IsRegionized;

            return CuttedModuleFadeoutKind;
        }

        /// <summary>
        /// Filled by InitFillingCuttedModuleFadeoutVm with an item typed on UnionKeKeyOrId.
        /// </summary>
        public IRegionizedConfigurationItemViewModel FillingCuttedModuleFadeout { get; private set; }

        /// <summary>
        /// Erstellt das IRegionizedConfigurationItemViewModel für
        /// das RegionizedConfigurationItemViewModel FillingCuttedModuleFadeout
        /// </summary>
        public IRegionizedConfigurationItemViewModel InitFillingCuttedModuleFadeoutVm(SectionViewModelBase sectionViewModel)
        {
            // Same delegate layout as the CuttedModuleFadeout item, bound to the
            // FillingCuttedModuleFadeout property of each region's configuration.
            FillingCuttedModuleFadeout = new RegionizedConfigurationItemViewModel<UnionKeKeyOrId>(ConfigurationProperties.FillingCuttedModuleFadeout)
            {
                GetRegionInfo = regionKey => new RegionItemInfo<UnionKeKeyOrId>
                {
                    RegionKey = regionKey,
                    IsActiveRegion = regionKey.Key == singlePatternKey.Key,
                    ConfigurationProperty = ConfigurationProperties.FillingCuttedModuleFadeout,
                    RegionValue = GetConfig(regionKey).FillingCuttedModuleFadeout
                },
                GetValue = () => GetSinglePatternCurrentConfig().FillingCuttedModuleFadeout,
                SetValue = (value) =>
                {
                    var config = GetSinglePatternCurrentConfig();
                    // Writes only when the value differs from the stored one and returns whether
                    // it wrote.
                    if (config.FillingCuttedModuleFadeout != value)
                    {
                        config.FillingCuttedModuleFadeout = value;
                        return true;
                    }
                    return false;
                }
            };

            if (sectionViewModel != null && FillingCuttedModuleFadeout.SectionViewModelBase == null)
            {
                FillingCuttedModuleFadeout.SectionViewModelBase = sectionViewModel;
            }

            // Wired to the same shared reset and regionized methods as the other items.
            FillingCuttedModuleFadeout.ResetValue = ResetValue;
            FillingCuttedModuleFadeout.GetIsRegionized = IsRegionized;

            return FillingCuttedModuleFadeout;
        }

        /// <summary>
        /// Typed as the concrete bool item rather than the interface, while
        /// InitDoEqualizeRackingOnStrokeVm still returns it through the interface.
        /// </summary>
        public RegionizedConfigurationItemViewModel<bool> DoEqualizeRackingOnStroke { get; private set; }

        /// <summary>
        /// Erstellt das IRegionizedConfigurationItemViewModel für
        /// das IRegionizedConfigurationItemViewModel DoEqualizeRackingOnStroke
        /// </summary>
        public IRegionizedConfigurationItemViewModel InitDoEqualizeRackingOnStrokeVm(SectionViewModelBase sectionViewModel)
        {
            // The item is keyed by ConfigurationProperties.EqualizeRackingOnStroke, while the
            // configuration member it reads and writes is DoEqualizeRackingOnStroke.
            DoEqualizeRackingOnStroke = new RegionizedConfigurationItemViewModel<bool>(ConfigurationProperties.EqualizeRackingOnStroke)
            {
                GetRegionInfo = regionKey => new RegionItemInfo<bool>
                {
                    RegionKey = regionKey,
                    IsActiveRegion = regionKey.Key == singlePatternKey.Key,
                    ConfigurationProperty = ConfigurationProperties.EqualizeRackingOnStroke,
                    RegionValue = GetConfig(regionKey).DoEqualizeRackingOnStroke
                },
                GetValue = () => GetSinglePatternCurrentConfig().DoEqualizeRackingOnStroke,
                SetValue = (value) =>
                {
                    var config = GetSinglePatternCurrentConfig();
                    // For this bool value, a repeated identical write returns false and leaves the
                    // configuration unchanged.
                    if (config.DoEqualizeRackingOnStroke != value)
                    {
                        config.DoEqualizeRackingOnStroke = value;
                        return true;
                    }
                    return false;
                }
            };

            if (sectionViewModel != null && DoEqualizeRackingOnStroke.SectionViewModelBase == null)
            {
                DoEqualizeRackingOnStroke.SectionViewModelBase = sectionViewModel;
            }

            DoEqualizeRackingOnStroke.ResetValue = ResetValue;
            DoEqualizeRackingOnStroke.GetIsRegionized = IsRegionized;

            return DoEqualizeRackingOnStroke;
        }

        /// <summary>
        /// Like the items above, these expose public getters and private setters, so only code of
        /// this partial class can assign them; each generic argument is the type of the
        /// configuration value the item carries, e.g. ushort for IkatNeedleCountForSystemSplit.
        /// </summary>
        public RegionizedConfigurationItemViewModel<bool> UseMiddleRacking { get; private set; }
        public RegionizedConfigurationItemViewModel<EqualizeRackingKind> EqualizeRackingOnStrokeInSingleBedKnitting { get; private set; }

        public RegionizedConfigurationItemViewModel<bool> DoOptimizeStrokeOnTechRun { get; private set; }

        public RegionizedConfigurationItemViewModel<bool> DoOptimizeStrokeOnSecondTechRun { get; private set; }

        public RegionizedConfigurationItemViewModel<ushort> IkatNeedleCountForSystemSplit { get; private set; }

        public RegionizedConfigurationItemViewModel<SeparatePatternAreasInstruction> SeparatePatternAreasInstruction { get; private set; }
        public RegionizedConfigurationItemViewModel<ushort> NpjP { get; private set; }
        public RegionizedConfigurationItemViewModel<ushort> NpjN { get; private set; }
        public RegionizedConfigurationItemViewModel<TakeDownInEmptyStrokesKind> TakeDownInEmptyStrokes { get; private set; }
        public RegionizedConfigurationItemViewModel<bool> IsSwitchOffFabriceSensorOnW0 { get; private set; }

        public RegionizedConfigurationItemViewModel<bool> IsLockYarnAreaFixationWeft { get; private set; }

        public RegionizedConfigurationItemViewModel<bool> KnitTuckWithNonLoopSunkenTuck { get; private set; }

        /// <summary>
        /// The yarn length control values come in typed items (enum, short, ushort), each kept next
        /// to a string-typed item of the same name with a Description suffix.
        /// </summary>
        public RegionizedConfigurationItemViewModel<YarnLengthControlWorkingMode> YarnLengthControlWorkingMode { get; private set; }

        public RegionizedConfigurationItemViewModel<string> YarnLengthControlWorkingModeDescription { get; private set; }

        public RegionizedConfigurationItemViewModel<short> YarnLengthControlCorrectionAllWheels { get; private set; }

        public RegionizedConfigurationItemViewModel<string> YarnLengthControlCorrectionAllWheelsDescription { get; private set; }

        public RegionizedConfigurationItemViewModel<ushort> YarnLengthControlMaxDeviationPerRow { get; private set; }

        public RegionizedConfigurationItemViewModel<string> YarnLengthControlMaxDeviationPerRowDescription { get; private set; }

        public RegionizedConfigurationItemViewModel<short> YarnLengthControlCorrectionOriginal { get; private set; }

        public RegionizedConfigurationItemViewModel<string> YarnLengthControlCorrectionOriginalDescription { get; private set; }

        public RegionizedConfigurationItemViewModel<short> YarnLengthControlMinDistanceOriginal { get; private set; }

        public RegionizedConfigurationItemViewModel<short> YarnLengthControlMinDistanceOriginalChangedNeedles { get; private set; }

        public RegionizedConfigurationItemViewModel<string> YarnLengthControlMinDistanceOriginalDescription { get; private set; }
        #endregion
    }
}
