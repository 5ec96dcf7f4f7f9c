/*
 * Builds the view models for the multi-fabric piece distance settings, and the section and group
 * info view models of the regionized configuration editor. Each Init method creates an item whose
 * delegates read and write one property of the single pattern's current configuration. The same
 * item reports, for any region key, that region's value and whether it is the active one. Items
 * share this class's reset and regionized-check members, and each call replaces the item stored
 * before. BuildSectionsAndGroups fills the section and group dictionaries from the properties
 * table, and GetSectionViewModel and GetGroupViewModel look them up.
 */
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Infrastructure;
using Phx.Components.UI.VmControls.Pattern.Configuration.Helper;
using Phx.Components.UI.VmControls.Pattern.Configuration.Interfaces;
using Phx.Components.UI.VmControls.Pattern.Configuration.Sections;
using Phx.Extensions;

namespace Phx.Components.UI.VmControls.Pattern.Configuration.RegionizedConfiguration;

public partial class RegionizedConfigurations : ICleanup
{
    /// <summary>
    /// Builds the item for the needle distance between borders. The other two ushort Init methods
    /// and the two mode Init methods take the same steps and differ only in the property they read
    /// and write.
    /// </summary>
    public IRegionizedConfigurationItemViewModel InitMultiFabricPiecesDistanceBetweenBordersNeedlesVm(SectionViewModelBase sectionViewModel)
    {
        // Assigning to the property replaces any item built by an earlier call, so the returned
        // object is the one the class keeps. GetRegionInfo takes its value from that region's own
        // configuration. It marks the region active only when its key equals the single pattern
        // key: with keys 3 and 3 the row is active, with 4 and 3 it is not.
        this.MultiFabricPiecesDistanceBetweenBordersNeedles = new RegionizedConfigurationItemViewModel<ushort>(ConfigurationProperties.MultiFabricPiecesDistanceBetweenBordersNeedles)
        {
            GetRegionInfo = (Key16 regionKey) => new RegionItemInfo<ushort>
            {
                RegionKey = regionKey,
                IsActiveRegion = regionKey.Key == this.singlePatternKey.Key,
                ConfigurationProperty = ConfigurationProperties.MultiFabricPiecesDistanceBetweenBordersNeedles,
                RegionValue = this.GetConfig(regionKey).MultiFabricPiecesDistanceBetweenBordersNeedles
            },
            GetValue = () => this.GetSinglePatternCurrentConfig().MultiFabricPiecesDistanceBetweenBordersNeedles,
            SetValue = (ushort value) =>
            {
                // Reads and writes go to the single pattern's current configuration, not to a
                // region chosen by key.
                IConfigurationData currentConfiguration = this.GetSinglePatternCurrentConfig();

                // Writing only on change lets the caller tell a real edit from a repeat. Setting
                // 12 when the value is already 12 writes nothing and returns false.
                if (currentConfiguration.MultiFabricPiecesDistanceBetweenBordersNeedles != value)
                {
                    currentConfiguration.MultiFabricPiecesDistanceBetweenBordersNeedles = value;
                    return true;
                }

                return false;
            }
        };
        // A null section argument leaves the item's section as it is, and a section already set on
        // the item is kept.
        if (sectionViewModel is not null && this.MultiFabricPiecesDistanceBetweenBordersNeedles.SectionViewModelBase is null)
        {
            this.MultiFabricPiecesDistanceBetweenBordersNeedles.SectionViewModelBase = sectionViewModel;
        }
        // Reset and the regionized check are handed back to this class, so every item built here
        // uses the same logic.
        this.MultiFabricPiecesDistanceBetweenBordersNeedles.ResetValue = this.ResetValue;
        this.MultiFabricPiecesDistanceBetweenBordersNeedles.GetIsRegionized = this.IsRegionized;

        return this.MultiFabricPiecesDistanceBetweenBordersNeedles;
    }

    /// <summary>
    /// Same steps as the border distance item, bound to the by-design distance from the middle.
    /// </summary>
    public IRegionizedConfigurationItemViewModel InitMultiFabricPiecesByDesignDistanceFromMiddleNeedlesVm(SectionViewModelBase sectionViewModel)
    {
        this.MultiFabricPiecesByDesignDistanceFromMiddleNeedles = new RegionizedConfigurationItemViewModel<ushort>(ConfigurationProperties.MultiFabricPiecesByDesignDistanceFromMiddleNeedles)
        {
            GetRegionInfo = (Key16 regionKey) => new RegionItemInfo<ushort>
            {
                RegionKey = regionKey,
                IsActiveRegion = regionKey.Key == this.singlePatternKey.Key,
                ConfigurationProperty = ConfigurationProperties.MultiFabricPiecesByDesignDistanceFromMiddleNeedles,
                RegionValue = this.GetConfig(regionKey).MultiFabricPiecesByDesignDistanceFromMiddleNeedles
            },
            GetValue = () => this.GetSinglePatternCurrentConfig().MultiFabricPiecesByDesignDistanceFromMiddleNeedles,
            SetValue = (ushort value) =>
            {
                IConfigurationData currentConfiguration = this.GetSinglePatternCurrentConfig();

                if (currentConfiguration.MultiFabricPiecesByDesignDistanceFromMiddleNeedles != value)
                {
                    currentConfiguration.MultiFabricPiecesByDesignDistanceFromMiddleNeedles = value;
                    return true;
                }

                return false;
            }
        };
        if (sectionViewModel is not null && this.MultiFabricPiecesByDesignDistanceFromMiddleNeedles.SectionViewModelBase is null)
        {
            this.MultiFabricPiecesByDesignDistanceFromMiddleNeedles.SectionViewModelBase = sectionViewModel;
        }
        this.MultiFabricPiecesByDesignDistanceFromMiddleNeedles.ResetValue = this.ResetValue;
        this.MultiFabricPiecesByDesignDistanceFromMiddleNeedles.GetIsRegionized = this.IsRegionized;

        return this.MultiFabricPiecesByDesignDistanceFromMiddleNeedles;
    }

    /// <summary>
    /// Same steps as the border distance item, bound to the by-design distance between borders.
    /// </summary>
    public IRegionizedConfigurationItemViewModel InitMultiFabricPiecesByDesignDistanceBetweenBordersNeedlesVm(SectionViewModelBase sectionViewModel)
    {
        this.MultiFabricPiecesByDesignDistanceBetweenBordersNeedles = new RegionizedConfigurationItemViewModel<ushort>(ConfigurationProperties.MultiFabricPiecesByDesignDistanceBetweenBordersNeedles)
        {
            GetRegionInfo = (Key16 regionKey) => new RegionItemInfo<ushort>
            {
                RegionKey = regionKey,
                IsActiveRegion = regionKey.Key == this.singlePatternKey.Key,
                ConfigurationProperty = ConfigurationProperties.MultiFabricPiecesByDesignDistanceBetweenBordersNeedles,
                RegionValue = this.GetConfig(regionKey).MultiFabricPiecesByDesignDistanceBetweenBordersNeedles
            },
            GetValue = () => this.GetSinglePatternCurrentConfig().MultiFabricPiecesByDesignDistanceBetweenBordersNeedles,
            SetValue = (ushort value) =>
            {
                IConfigurationData currentConfiguration = this.GetSinglePatternCurrentConfig();

                if (currentConfiguration.MultiFabricPiecesByDesignDistanceBetweenBordersNeedles != value)
                {
                    currentConfiguration.MultiFabricPiecesByDesignDistanceBetweenBordersNeedles = value;
                    return true;
                }

                return false;
            }
        };
        if (sectionViewModel is not null && this.MultiFabricPiecesByDesignDistanceBetweenBordersNeedles.SectionViewModelBase is null)
        {
            this.MultiFabricPiecesByDesignDistanceBetweenBordersNeedles.SectionViewModelBase = sectionViewModel;
        }
        this.MultiFabricPiecesByDesignDistanceBetweenBordersNeedles.ResetValue = this.ResetValue;
        this.MultiFabricPiecesByDesignDistanceBetweenBordersNeedles.GetIsRegionized = this.IsRegionized;

        return this.MultiFabricPiecesByDesignDistanceBetweenBordersNeedles;
    }

    /// <summary>
    /// Uses the combo item type over the MultiFabricPieceDistanceMode enum instead of the plain
    /// numeric item. The delegates follow the same read, compare and write steps.
    /// </summary>
    public IRegionizedConfigurationItemViewModel InitMultiFabricPiecesByDesignDistanceModeVm(SectionViewModelBase sectionViewModel)
    {
        this.MultiFabricPiecesByDesignDistanceMode = new RegionizedConfigurationComboItemViewModel<MultiFabricPieceDistanceMode>(ConfigurationProperties.MultiFabricPiecesByDesignDistanceMode)
        {
            GetRegionInfo = (Key16 regionKey) => new RegionItemInfo<MultiFabricPieceDistanceMode>
            {
                RegionKey = regionKey,
                IsActiveRegion = regionKey.Key == this.singlePatternKey.Key,
                ConfigurationProperty = ConfigurationProperties.MultiFabricPiecesByDesignDistanceMode,
                RegionValue = this.GetConfig(regionKey).MultiFabricPiecesByDesignDistanceMode
            },
            GetValue = () => this.GetSinglePatternCurrentConfig().MultiFabricPiecesByDesignDistanceMode,
            SetValue = (MultiFabricPieceDistanceMode value) =>
            {
                IConfigurationData currentConfiguration = this.GetSinglePatternCurrentConfig();

                if (currentConfiguration.MultiFabricPiecesByDesignDistanceMode != value)
                {
                    currentConfiguration.MultiFabricPiecesByDesignDistanceMode = value;
                    return true;
                }

                return false;
            }
        };
        if (sectionViewModel is not null && this.MultiFabricPiecesByDesignDistanceMode.SectionViewModelBase is null)
        {
            this.MultiFabricPiecesByDesignDistanceMode.SectionViewModelBase = sectionViewModel;
        }
        this.MultiFabricPiecesByDesignDistanceMode.ResetValue = this.ResetValue;
        this.MultiFabricPiecesByDesignDistanceMode.GetIsRegionized = this.IsRegionized;

        return this.MultiFabricPiecesByDesignDistanceMode;
    }

    /// <summary>
    /// Same combo steps as the by-design mode item, bound to MultiFabricPiecesDistanceMode.
    /// </summary>
    public IRegionizedConfigurationItemViewModel InitMultiFabricPiecesDistanceModeVm(SectionViewModelBase sectionViewModel)
    {
        this.MultiFabricPiecesDistanceMode = new RegionizedConfigurationComboItemViewModel<MultiFabricPieceDistanceMode>(ConfigurationProperties.MultiFabricPiecesDistanceMode)
        {
            GetRegionInfo = (Key16 regionKey) => new RegionItemInfo<MultiFabricPieceDistanceMode>
            {
                RegionKey = regionKey,
                IsActiveRegion = regionKey.Key == this.singlePatternKey.Key,
                ConfigurationProperty = ConfigurationProperties.MultiFabricPiecesDistanceMode,
                RegionValue = this.GetConfig(regionKey).MultiFabricPiecesDistanceMode
            },
            GetValue = () => this.GetSinglePatternCurrentConfig().MultiFabricPiecesDistanceMode,
            SetValue = (MultiFabricPieceDistanceMode value) =>
            {
                IConfigurationData currentConfiguration = this.GetSinglePatternCurrentConfig();

                if (currentConfiguration.MultiFabricPiecesDistanceMode != value)
                {
                    currentConfiguration.MultiFabricPiecesDistanceMode = value;
                    return true;
                }

                return false;
            }
        };
        if (sectionViewModel is not null && this.MultiFabricPiecesDistanceMode.SectionViewModelBase is null)
        {
            this.MultiFabricPiecesDistanceMode.SectionViewModelBase = sectionViewModel;
        }
        this.MultiFabricPiecesDistanceMode.ResetValue = this.ResetValue;
        this.MultiFabricPiecesDistanceMode.GetIsRegionized = this.IsRegionized;

        return this.MultiFabricPiecesDistanceMode;
    }

    /// <summary>
    /// Returns the group view model created by BuildSectionsAndGroups. It returns null for
    /// Undefined or any group not in the properties table.
    /// </summary>
    public ConfigurationGroupInfoViewModel GetGroupViewModel(ConfigurationGroup group, string groupDescription = null)
    {
        if (this.configurationGroups.ContainsKey(group))
        {
            // The description always overwrites the stored translation key, so a call that omits
            // it sets the key to null.
            this.configurationGroups[group].TranslationKey = groupDescription;
            return this.configurationGroups[group];
        }

        return null;
    }

    /// <summary>
    /// Works like GetGroupViewModel: it gives null for Undefined or unknown sections, and it
    /// overwrites the stored translation key even when the description is null.
    /// </summary>
    public ConfigurationSectionInfoViewModel GetSectionViewModel(ConfigurationSection section, string sectionDescription = null)
    {
        if (this.configurationSections.ContainsKey(section))
        {
            this.configurationSections[section].TranslationKey = sectionDescription;
            return this.configurationSections[section];
        }

        return null;
    }

    /// <summary>
    /// Creates one section view model per defined section and one group view model per defined
    /// group in the properties table, then sets the regionized flags. With a single pattern key of
    /// 0, every group flag is false and so is every section flag. With key 7, a group holding two
    /// properties is flagged, and so is its section. Entries are written by key, so calling this
    /// again replaces the earlier view models.
    /// </summary>
    private void BuildSectionsAndGroups()
    {
        // Entries under ConfigurationSection.Undefined get no section view model, and groups under
        // ConfigurationGroup.Undefined get no group view model. Lookups for NONE through
        // GetSectionViewModel or GetGroupViewModel therefore return null.
        this.propertiesBySectionAndGroup
            .Where(p => p.Key != ConfigurationSection.Undefined)
            .ForEach(section =>
            {
                this.configurationSections[section.Key] = new ConfigurationSectionInfoViewModel(section.Key, this);
                section.Value
                    .Where(p => p.Key != ConfigurationGroup.Undefined)
                    .ForEach(group =>
                    {
                        // The groups dictionary is keyed by group alone, so a group listed under
                        // two sections keeps the view model built for the later section.
                        this.configurationGroups[group.Key] = new ConfigurationGroupInfoViewModel(group.Key, this);

                        this.configurationGroups.Where(p => p.Key == group.Key).ForEach(p =>
                        {
                            // Only the current group gets its flag here, so each group keeps its
                            // own result. The flag is true only when a single pattern key is
                            // set (non-zero) and that group has at least one property.
                            p.Value.HasRegionizedData = this.singlePatternKey.Key != 0 && group.Value.Any();
                        });
                    });

                // This reads the flags of this section's groups after the inner loop, so it sees
                // each group's own result.
                this.configurationSections[section.Key].HasRegionizedValues = section.Value
                                                                                      .Where(p => p.Key != ConfigurationGroup.Undefined)
                                                                                      .Any(p => this.configurationGroups[p.Key].HasRegionizedData);
            });
    }
}
