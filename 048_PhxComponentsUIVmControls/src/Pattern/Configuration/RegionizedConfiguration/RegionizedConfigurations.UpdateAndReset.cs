/*
 * Keeps a partial view-model class in step with configuration edits and resets per-pattern
 * overrides back to inherited values. Regions are keyed by a Key16: the empty key stands for the
 * collection-wide configuration, and any other key names a single pattern. GetConfig maps a key to
 * that pattern's configuration or falls back to the collection's. UpdateAfterConfigurationChanged
 * rebuilds the cached region info for the edited configuration and reloads the shown value when
 * the edit touches the current region. It then refreshes tooltips, raises RegionInfoChanged and
 * rebuilds sections and groups. The reset methods collect the properties a configuration overrides
 * and call ResetToParent on each one in scope.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.VmControls.Pattern.Configuration.Helper;
using Phx.Components.UI.VmControls.Pattern.Configuration.RegioniziedConfiguration;
using Phx.Components.UI.VmControls.Pattern.Configuration.RegioniziedConfiguration.ViewModel.PieceValueViewModels.RowsInformation;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Configuration;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern.Garment;
using Phx.Extensions;
using Diag = System.Diagnostics;

namespace Phx.Components.UI.VmControls.Pattern.Configuration.RegionizedConfiguration
{
    public partial class RegionizedConfigurations : ICleanup
    {
        #region Fields and Properties

        /// <summary>
        /// Supplies the order collection, the single-pattern collection and the collection-wide
        /// configuration that the other members read.
        /// </summary>
        public IPatternCollectionViewModel PatternCollectionViewModel { get; }


        /// <summary>
        /// Unsubscribes from both observed collections and drops the project data, so this instance
        /// no longer reacts to collection changes afterwards.
        /// </summary>
        public void Cleanup()
        {
            patternProjectData = null;

            PatternCollectionViewModel.OrderCollection.RemoveCollectionChanged(OnOrderCollectionChanged);
            // After detaching, the order handler is called directly with a Remove event that lists
            // the whole current order collection, so it processes every existing order as removed.
            OnOrderCollectionChanged(null, new(NotifyCollectionChangedAction.Remove, PatternCollectionViewModel.OrderCollection));

            PatternCollectionViewModel.AllSinglePatternCollection.RemoveCollectionChanged(OnSinglePatternCollectionChanged);
        }


        #region singlePatternKey
        /// <summary>
        /// Key of the pattern whose region is shown. Key16.Empty means the collection-wide region,
        /// and the reset methods below do nothing while it is set.
        /// </summary>
        public Key16 SinglePatternKey
        {
            get => singlePatternKey;
            set
            {
                // Keys are compared by their Key member, so assigning an equal key again does not
                // call OnRegionChanged.
                if (singlePatternKey.Key != value.Key)
                {
                    singlePatternKey = value;
                    OnRegionChanged();
                }
            }
        }
        #endregion


        public void UpdateAfterConfigurationChanged(EventArgs<IConfigurationDataViewModel, ConfigurationProperties> eventArgs)
        {
            var configurationViewModel = eventArgs.FirstArgument;
            var property = eventArgs.SecondArgument;

            // A collection-wide configuration keeps the empty key. So does a single-pattern
            // configuration whose pattern view model is null, which therefore lands in the
            // collection-wide entry.
            Key16 regionKey = Key16.Empty;
            if (configurationViewModel is { IsSinglePatternConfiguration: true, SinglePatternDataViewModel: not null })
            {
                regionKey = configurationViewModel.SinglePatternDataViewModel.Key;
            }

            // The indexer adds or replaces the entry, so repeated edits in one region keep a
            // single cached info that is rebuilt from its current configuration data.
            regionizedInfoOfConfigurations[regionKey] = BuildRegionInfo(configurationViewModel.ConfigurationData);

            // A collection-wide edit may change what every region inherits, so it always reloads
            // the shown value. A single-pattern edit reloads only when it belongs to the shown
            // pattern. Example: with pattern A shown, an edit in pattern B only refreshes B's
            // cached info.
            if (!configurationViewModel.IsSinglePatternConfiguration || singlePatternKey.Equals(regionKey))
            {
                ReloadValue(property);
                if (false /* other version: property == ConfigurationProperties.Protection (no such property here) */ && ProtectionRow is not null)
                {
                    ProtectionRow.Reload();
                }
                if (false /* other version: property == ConfigurationProperties.Protection2 (no such property here) */ && ProtectionRow2 is not null)
                {
                    ProtectionRow2.Reload();
                }
                if (false /* other version: property == ConfigurationProperties.TransferYarn || property == ConfigurationProperties.StitchwiseTransferYarnActive (no such property here) */)
                {
                    CombFromSintralPrint?.Reload();
                }
                if (false /* other version: property == ConfigurationProperties.ClampingAtIndexDownActive (no such property here) */)
                {
                    PartClampUsed?.Reload();
                }
                if (false /* other version: property == ConfigurationProperties.ClampingAtIndexUpActive (no such property here) */)
                {
                    PartClampingAtCastOff?.Reload();
                }
                if (false /* other version: property is ConfigurationProperties.ThreadTakeupActiveZone1 or ConfigurationProperties.ThreadTakeupLengthZone1 (no such property here) */)
                {
                    CombThreadKeProperties?.Reload();
                }
                if (false /* other version: property == ConfigurationProperties.ThreadTakeupActiveZone2 || property == ConfigurationProperties.ThreadTakeupLengthZone2 (no such property here) */)
                {
                    CombThread2PiecesKeProperties?.Reload();
                }
                if (false /* other version: property is ConfigurationProperties.TransitionIsActiveZone1 or ConfigurationProperties.TransitionLengthZone1 (no such property here) */)
                {
                    KnittingPieceTransitionKeProperties?.Reload();
                }
                if (false /* other version: property is ConfigurationProperties.TransitionIsActiveZone2 or ConfigurationProperties.TransitionLengthZone2 (no such property here) */)
                {
                    KnittingPieceTransitionKe2PiecesProperties?.Reload();
                }
            }


            // Tooltips, the event and the section/group rebuild run for every edit, whichever
            // region it touched.
            UpdateTooltips(property);

            // Raised after the cache entry has been replaced, so handlers see the new region info.
            RegionInfoChanged?.Invoke(this, EventArgs.Empty);

            UpdateSectionsAndGroups();
        }


        #region Helper methods
        /// <summary>
        /// Lists the properties the configuration sets itself instead of inheriting, minus those in
        /// dontShowInheritanceForList. A null configuration, or a null result from
        /// GetNoneInheritProperties, yields an empty array rather than null.
        /// </summary>
        internal IList<ConfigurationProperties> GetNoneInheritUiProperties(IConfigurationData? configuration)
        {
            ConfigurationProperties[]? temp = configuration?.GetNoneInheritProperties()
                                                            ?.Where(c => !dontShowInheritanceForList.Contains(c))
                                                            .ToArray();
            return temp ?? Array.Empty<ConfigurationProperties>();
        }

        IList<ISinglePatternDataViewModel> AllSinglePatternViewModels => PatternCollectionViewModel.AllSinglePatternCollection;


        [NotNull]
        IConfigurationData GetSinglePatternCurrentConfig()
        {
            return GetConfig(singlePatternKey);
        }

        /// <summary>
        /// Matches patterns by their Key member. If no single pattern carries the key, the
        /// collection-wide configuration is returned, so callers always get a configuration.
        /// </summary>
        [NotNull]
        IConfigurationData GetConfig(Key16 regionKey)
        {
            var vm = AllSinglePatternViewModels.FirstOrDefault(m => m.Key.Key == regionKey.Key);
            return vm is null
                ? PatternCollectionViewModel.ConfigurationDataViewModel.ConfigurationData
                : vm.Configuration;
        }
        #endregion


        #region Reset value methods

        /// <summary>
        /// Resets to the parent every overridden property that belongs to any group of the given
        /// section, in the shown pattern's configuration. The section is used as an index into
        /// propertiesBySectionAndGroup, so it has to be present there.
        /// </summary>
        internal void ResetSectionValues(ConfigurationSection section)
        {
            if (singlePatternKey.Key != Key16.Empty.Key)
            {
                var configuration = GetSinglePatternCurrentConfig();
                // Materialized once because it is searched with Contains for every property of the
                // section.
                var noneInheritProperties = GetNoneInheritUiProperties(configuration).ToList();

                if (noneInheritProperties.Any())
                {
                    // Example: the section holds groups G1 {P1, P2} and G2 {P3}, and the pattern
                    // overrides P2 and P3. Then P2 and P3 are reset and P1 is left alone.
                    propertiesBySectionAndGroup[section].ForEach(itm =>
                                                                 {
                                                                     itm.Value.Where(itm2 => noneInheritProperties.Contains(itm2))
                                                                        .ForEach(itm3 =>
                                                                                 {
                                                                                     configuration?.ResetToParent(itm3);
                                                                                     if (false /* other version: itm3 == ConfigurationProperties.AutomaticYdInterruptionAfterFirstRoundActive (no such property here) */)
                                                                                     {
                                                                                         UpdateYdOptimizedFlag(configuration, singlePatternKey);
                                                                                     }
                                                                                 });
                                                                 });
                }
            }
        }

        /// <summary>
        /// A group may sit under several sections, so every section containing it is visited. Its
        /// properties are reset only if the shown pattern overrides them.
        /// </summary>
        internal void ResetGroupValues(ConfigurationGroup group)
        {
            if (singlePatternKey.Key != Key16.Empty.Key)
            {
                var configuration = GetSinglePatternCurrentConfig();
                var noneInheritProperties = GetNoneInheritUiProperties(configuration).ToList();
                if (noneInheritProperties.Any())
                {
                    // The ContainsKey filter skips sections without the group, so the indexer
                    // never looks up a missing group.
                    foreach (var groupItem in propertiesBySectionAndGroup.Where(itm => itm.Value.ContainsKey(group)).Select(itm => itm.Value[group]))
                    {
                        groupItem.ForEach(property =>
                                          {
                                              // Properties that are inherited already, or hidden
                                              // by dontShowInheritanceForList, are skipped.
                                              if (noneInheritProperties.Contains(property))
                                              {
                                                  configuration?.ResetToParent(property);
                                                  if (false /* other version: property == ConfigurationProperties.AutomaticYdInterruptionAfterFirstRoundActive (no such property here) */)
                                                  {
                                                      UpdateYdOptimizedFlag(configuration, singlePatternKey);
                                                  }
                                              }
                                          });
                    }
                }
            }
        }

        /// <summary>
        /// Takes the region key as an argument instead of using the shown key, so any pattern's
        /// region can be reset. Every overridden UI property of that region goes back to its parent
        /// value. The empty key is ignored.
        /// </summary>
        internal void ResetRegionValues(Key16 key)
        {
            if (key.Key != Key16.Empty.Key)
            {
                // A key matching no pattern resolves to the collection-wide configuration, whose
                // overrides would then be reset.
                var configuration = GetConfig(key);

                var noneInheritProperties = GetNoneInheritUiProperties(configuration);
                if (noneInheritProperties.Any())
                {
                    noneInheritProperties.ForEach(p =>
                                                  {
                                                      configuration?.ResetToParent(p);
                                                      if (false /* other version: p == ConfigurationProperties.AutomaticYdInterruptionAfterFirstRoundActive (no such property here) */)
                                                      {
                                                          // The YD flag update is passed the reset region
                                                          // key, not the shown pattern key.
                                                          UpdateYdOptimizedFlag(configuration, key);
                                                      }
                                                  });
                }
            }
        }
        #endregion
        #endregion
    }
}
