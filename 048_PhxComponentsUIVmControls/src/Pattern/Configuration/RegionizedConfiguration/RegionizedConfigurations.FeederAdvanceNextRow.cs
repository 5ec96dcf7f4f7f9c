/*
 * Builds the view-model items that expose single pattern configuration values, each wired to read
 * and write the configuration of the current single pattern and to report a value per region. Each
 * Init method creates a fresh item, stores it in the matching property, supplies lambdas for
 * region info, reading and writing, attaches a section when one is given, and hooks up the shared
 * ResetValue and IsRegionized handlers before returning it. The lambdas capture the instance, so
 * singlePatternKey and GetSinglePatternCurrentConfig are evaluated when the item calls them, not
 * when it is built. Switching YD optimization off adds a branch on whether a single pattern key is
 * set.
 */
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.VmControls.Pattern.Configuration.Interfaces;
using Phx.Components.UI.VmControls.Pattern.Configuration.Sections;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;
using Phx.Extensions;

namespace Phx.Components.UI.VmControls.Pattern.Configuration.RegionizedConfiguration;

public partial class RegionizedConfigurations : ICleanup
{
    /// <summary>
    /// Creates the combo item for SizeTableHelpCounterLeft2 with short values and replaces whatever
    /// item the property held; calling it again yields a new instance with new lambdas, so anything
    /// still bound to the old item keeps the old one.
    /// </summary>
    public IRegionizedConfigurationItemViewModel InitSizeTableHelpCounterLeft2Vm(SectionViewModelBase? sectionViewModel)
    {
        // GetRegionInfo builds a snapshot for one region: its value comes from GetConfig for that
        // region, and it is marked active only when its Key equals singlePatternKey.Key, e.g.
        // regions A and B with A selected give A active and B inactive.
        SizeTableHelpCounterLeft2 =
            new RegionizedConfigurationComboItemViewModel<short>(ConfigurationProperties.SizeTableHelpCounterLeft2)
            {
                GetRegionInfo = regionKey => new RegionItemInfo<short>
                {
                    RegionKey = regionKey,
                    IsActiveRegion = regionKey.Key == singlePatternKey.Key,
                    ConfigurationProperty = ConfigurationProperties.SizeTableHelpCounterLeft2,
                    RegionValue = GetConfig(regionKey).SizeTableHelpCounterLeft2,
                },
                GetValue = () => GetSinglePatternCurrentConfig().SizeTableHelpCounterLeft2,
                SetValue = value =>
                {
                    // The config is fetched on each call, so the write lands in whichever pattern
                    // is current when the value is set, not the one current at init.
                    var config = GetSinglePatternCurrentConfig();
                    // An unchanged value reports false and writes nothing, e.g. current 4, set 4
                    // returns false; set 6 stores 6 and returns true.
                    if (config.SizeTableHelpCounterLeft2 == value)
                    {
                        return false;
                    }

                    config.SizeTableHelpCounterLeft2 = value;

                    // True tells the caller the configuration changed.
                    return true;
                },
            };

        // A section is attached only when one is passed and the new item reports none yet; a null
        // argument leaves the item without a section.
        if (sectionViewModel != null! && SizeTableHelpCounterLeft2.SectionViewModelBase == null!)
        {
            SizeTableHelpCounterLeft2.SectionViewModelBase = sectionViewModel;
        }

        // Reset and regionized lookup are shared handlers of this class, assigned after
        // construction rather than in the initializer.
        SizeTableHelpCounterLeft2.ResetValue = ResetValue;
        SizeTableHelpCounterLeft2.GetIsRegionized = IsRegionized;
        return SizeTableHelpCounterLeft2;
    }

    /// <summary>
    /// Same shape as the Left2 initializer, bound to SizeTableHelpCounterLeft3 in both the region
    /// snapshot and the current config.
    /// </summary>
    public IRegionizedConfigurationItemViewModel InitSizeTableHelpCounterLeft3Vm(SectionViewModelBase? sectionViewModel)
    {
        SizeTableHelpCounterLeft3 =
            new RegionizedConfigurationComboItemViewModel<short>(ConfigurationProperties.SizeTableHelpCounterLeft3)
            {
                GetRegionInfo = regionKey => new RegionItemInfo<short>
                {
                    RegionKey = regionKey,
                    IsActiveRegion = regionKey.Key == singlePatternKey.Key,
                    ConfigurationProperty = ConfigurationProperties.SizeTableHelpCounterLeft3,
                    RegionValue = GetConfig(regionKey).SizeTableHelpCounterLeft3,
                },
                GetValue = () => GetSinglePatternCurrentConfig().SizeTableHelpCounterLeft3,
                SetValue = value =>
                {
                    var config = GetSinglePatternCurrentConfig();
                    if (config.SizeTableHelpCounterLeft3 == value)
                    {
                        return false;
                    }

                    config.SizeTableHelpCounterLeft3 = value;

                    return true;
                },
            };

        if (sectionViewModel != null! && SizeTableHelpCounterLeft3.SectionViewModelBase == null!)
        {
            SizeTableHelpCounterLeft3.SectionViewModelBase = sectionViewModel;
        }

        SizeTableHelpCounterLeft3.ResetValue = ResetValue;
        SizeTableHelpCounterLeft3.GetIsRegionized = IsRegionized;
        return SizeTableHelpCounterLeft3;
    }

    /// <summary>
    /// Same shape, bound to SizeTableHelpCounterRight1; the value type is short, so the equality
    /// check compares numbers directly.
    /// </summary>
    public IRegionizedConfigurationItemViewModel InitSizeTableHelpCounterRight1Vm(SectionViewModelBase? sectionViewModel)
    {
        SizeTableHelpCounterRight1 =
            new RegionizedConfigurationComboItemViewModel<short>(ConfigurationProperties.SizeTableHelpCounterRight1)
            {
                GetRegionInfo = regionKey => new RegionItemInfo<short>
                {
                    RegionKey = regionKey,
                    IsActiveRegion = regionKey.Key == singlePatternKey.Key,
                    ConfigurationProperty = ConfigurationProperties.SizeTableHelpCounterRight1,
                    RegionValue = GetConfig(regionKey).SizeTableHelpCounterRight1,
                },
                GetValue = () => GetSinglePatternCurrentConfig().SizeTableHelpCounterRight1,
                SetValue = value =>
                {
                    var config = GetSinglePatternCurrentConfig();
                    // Equal values return false so no change is reported for a repeated selection.
                    if (config.SizeTableHelpCounterRight1 == value)
                    {
                        return false;
                    }

                    config.SizeTableHelpCounterRight1 = value;

                    return true;
                },
            };

        if (sectionViewModel != null! && SizeTableHelpCounterRight1.SectionViewModelBase == null!)
        {
            SizeTableHelpCounterRight1.SectionViewModelBase = sectionViewModel;
        }

        SizeTableHelpCounterRight1.ResetValue = ResetValue;
        SizeTableHelpCounterRight1.GetIsRegionized = IsRegionized;
        return SizeTableHelpCounterRight1;
    }

    /// <summary>
    /// Same shape, bound to SizeTableHelpCounterRight2.
    /// </summary>
    public IRegionizedConfigurationItemViewModel InitSizeTableHelpCounterRight2Vm(SectionViewModelBase? sectionViewModel)
    {
        SizeTableHelpCounterRight2 =
            new RegionizedConfigurationComboItemViewModel<short>(ConfigurationProperties.SizeTableHelpCounterRight2)
            {
                GetRegionInfo = regionKey => new RegionItemInfo<short>
                {
                    RegionKey = regionKey,
                    IsActiveRegion = regionKey.Key == singlePatternKey.Key,
                    ConfigurationProperty = ConfigurationProperties.SizeTableHelpCounterRight2,
                    RegionValue = GetConfig(regionKey).SizeTableHelpCounterRight2,
                },
                GetValue = () => GetSinglePatternCurrentConfig().SizeTableHelpCounterRight2,
                SetValue = value =>
                {
                    var config = GetSinglePatternCurrentConfig();
                    if (config.SizeTableHelpCounterRight2 == value)
                    {
                        return false;
                    }

                    config.SizeTableHelpCounterRight2 = value;

                    return true;
                },
            };

        if (sectionViewModel != null! && SizeTableHelpCounterRight2.SectionViewModelBase == null!)
        {
            SizeTableHelpCounterRight2.SectionViewModelBase = sectionViewModel;
        }

        SizeTableHelpCounterRight2.ResetValue = ResetValue;
        SizeTableHelpCounterRight2.GetIsRegionized = IsRegionized;
        return SizeTableHelpCounterRight2;
    }

    /// <summary>
    /// Same shape, bound to SizeTableHelpCounterRight3, the last of the size table counter
    /// initializers here.
    /// </summary>
    public IRegionizedConfigurationItemViewModel InitSizeTableHelpCounterRight3Vm(SectionViewModelBase? sectionViewModel)
    {
        SizeTableHelpCounterRight3 =
            new RegionizedConfigurationComboItemViewModel<short>(ConfigurationProperties.SizeTableHelpCounterRight3)
            {
                GetRegionInfo = regionKey => new RegionItemInfo<short>
                {
                    RegionKey = regionKey,
                    IsActiveRegion = regionKey.Key == singlePatternKey.Key,
                    ConfigurationProperty = ConfigurationProperties.SizeTableHelpCounterRight3,
                    RegionValue = GetConfig(regionKey).SizeTableHelpCounterRight3,
                },
                GetValue = () => GetSinglePatternCurrentConfig().SizeTableHelpCounterRight3,
                SetValue = value =>
                {
                    var config = GetSinglePatternCurrentConfig();
                    if (config.SizeTableHelpCounterRight3 == value)
                    {
                        return false;
                    }

                    config.SizeTableHelpCounterRight3 = value;

                    return true;
                },
            };

        if (sectionViewModel != null! && SizeTableHelpCounterRight3.SectionViewModelBase == null!)
        {
            SizeTableHelpCounterRight3.SectionViewModelBase = sectionViewModel;
        }

        SizeTableHelpCounterRight3.ResetValue = ResetValue;
        SizeTableHelpCounterRight3.GetIsRegionized = IsRegionized;
        return SizeTableHelpCounterRight3;
    }

    /// <summary>
    /// These properties have private setters, so only code inside this class can replace the items;
    /// outside code can use an item but not swap it.
    /// </summary>
    public RegionizedConfigurationItemViewModel<bool> IsBorderFixationForMultipleYarnCarriersPerRow { get; private set; }

    public RegionizedConfigurationItemViewModel<ushort> BorderFixationDistance { get; private set; }

    public RegionizedConfigurationItemViewModel<BorderFixationBehaviourKind> BorderFixationBehaviour { get; private set; }

    public RegionizedConfigurationItemViewModel<UnionKeKeyOrId> BorderFixationRightAndLeftKnittingElement { get; private set; }

    public RegionizedConfigurationItemViewModel<ushort> AdditionalDistanceForYcCorrection { get; private set; }

    public RegionizedConfigurationItemViewModel<YcCombineKind> YcCombineInstruction { get; private set; }

    /// <summary>
    /// Typed as the interface rather than a generic item, so callers reach it only through
    /// IRegionizedConfigurationItemViewModel members.
    /// </summary>
    public IRegionizedConfigurationItemViewModel KwOpenMainTakeDownMethod { get; private set; }

    public RegionizedConfigurationItemViewModel<byte> KwOpenMainTakeDownWaitingTimeSeconds { get; private set; }

    public RegionizedConfigurationItemViewModel<ushort> KwOpenMainTakeDownAfterNarrowingCount { get; private set; }

    public RegionizedConfigurationItemViewModel<bool> IsKwWideningCorrection { get; private set; }

    public RegionizedConfigurationItemViewModel<bool> IsNPJCombineYarnCarriers { get; private set; }

    public RegionizedConfigurationItemViewModel<bool> IsYcCombineIncludeRowsWithCA { get; private set; }

    public RegionizedConfigurationItemViewModel<bool> CanShiftNeedleActionWhileKnitInRacking { get; private set; }

    public RegionizedConfigurationItemViewModel<bool> DoS0YOnMcStart { get; private set; }

    public RegionizedConfigurationItemViewModel<bool> DoS0YBeforeMcStop { get; private set; }

    public RegionizedConfigurationItemViewModel<string> MessageTextMcStop { get; private set; }

    public RegionizedConfigurationItemViewModel<string> FurtherCommands { get; private set; }

    public IRegionizedConfigurationItemViewModel KnitYgHomeKe { get; private set; }

    public RegionizedConfigurationItemViewModel<UnionKeKeyOrId> YgForOpenNeckKe { get; private set; }

    public IRegionizedConfigurationItemViewModel KwKnitToInterspace { get; private set; }

    public IRegionizedConfigurationItemViewModel KnitInBetweenPartsKe { get; private set; }

    /// <summary>
    /// Creates the item for the knitting element used between parts; its values are UnionKeKeyOrId,
    /// compared with == in SetValue.
    /// </summary>
    public IRegionizedConfigurationItemViewModel InitKnitInBetweenPartsKeVm(SectionViewModelBase? sectionViewModel)
    {
        // The property is declared as the interface type, but the object built here is the generic
        // item, so members like SectionViewModelBase and ResetValue are used through that
        // interface below.
        KnitInBetweenPartsKe = new RegionizedConfigurationItemViewModel<UnionKeKeyOrId>(ConfigurationProperties.KnitInBetweenPartsKe)
        {
            GetRegionInfo = regionKey => new RegionItemInfo<UnionKeKeyOrId>
            {
                RegionKey = regionKey,
                IsActiveRegion = regionKey.Key == singlePatternKey.Key,
                ConfigurationProperty = ConfigurationProperties.KnitInBetweenPartsKe,
                RegionValue = GetConfig(regionKey).KnitInBetweenPartsKe,
            },
            GetValue = () => GetSinglePatternCurrentConfig().KnitInBetweenPartsKe,
            SetValue = value =>
            {
                var config = GetSinglePatternCurrentConfig();
                // Equality uses the == operator of UnionKeKeyOrId, so the meaning of an unchanged
                // value follows that type's definition.
                if (config.KnitInBetweenPartsKe == value)
                {
                    return false;
                }

                config.KnitInBetweenPartsKe = value;

                return true;
            },
        };

        // Only the first section passed is attached, matching the other initializers.
        if (sectionViewModel != null! && KnitInBetweenPartsKe.SectionViewModelBase == null!)
        {
            KnitInBetweenPartsKe.SectionViewModelBase = sectionViewModel;
        }

        KnitInBetweenPartsKe.ResetValue = ResetValue;
        KnitInBetweenPartsKe.GetIsRegionized = IsRegionized;
        return KnitInBetweenPartsKe;
    }

    public RegionizedConfigurationItemViewModel<bool> DoOptimizeYd { get; private set; }

    /// <summary>
    /// Creates the boolean item for YD optimization; unlike the others, its setter does follow-up
    /// work when the flag turns off.
    /// </summary>
    public IRegionizedConfigurationItemViewModel InitDoOptimizeYdVm(SectionViewModelBase? sectionViewModel)
    {
        // The item and its region snapshots use the YdOptimized property key while reading and
        // writing the DoOptimizeYd config member, so lookups by property key must use YdOptimized.
        DoOptimizeYd =
            new RegionizedConfigurationItemViewModel<bool>(ConfigurationProperties.YdOptimized)
            {
                GetRegionInfo = regionKey => new RegionItemInfo<bool>
                {
                    RegionKey = regionKey,
                    IsActiveRegion = regionKey.Key == singlePatternKey.Key,
                    ConfigurationProperty = ConfigurationProperties.YdOptimized,
                    RegionValue = GetConfig(regionKey).DoOptimizeYd,
                },
                GetValue = () => GetSinglePatternCurrentConfig().DoOptimizeYd,
                SetValue = value =>
                {
                    var config = GetSinglePatternCurrentConfig();
                    if (config.DoOptimizeYd == value)
                    {
                        return false;
                    }

                    // The new value is stored before the follow-up step, so the check below sees
                    // the value just set.
                    config.DoOptimizeYd = value;

                    // remove related Ydi
                    if (!config.DoOptimizeYd)
                    {
                        // The table view model is taken from the pattern collection at the moment
                        // of the change, not cached at init.
                        var ydiVm = PatternCollectionViewModel.PatternProjectDataViewModel.TableYdiViewModel;
                        // With a non-empty single pattern key the follow-up targets only that
                        // pattern; with an empty key it falls back to region keys collected from
                        // the regionized info.
                        if (singlePatternKey.Key != Key16.Empty.Key)
                        {
                            ydiVm.Items.FirstOrDefault(m => false /* other version: m.ItemType == TableItemYdiType.Ydf (no such item type here) */)
                                ?.RemoveNode(singlePatternKey);

                        }
                        else
                        {
                            // Keeps only regions whose YdOptimized entry is false, projects their
                            // keys and copies them into an array before the per-key action runs.
                            regionizedInfoOfConfigurations
                                .Where(p => !p.Value[ConfigurationProperties.YdOptimized])
                                .Select(p => p.Key)
                                .ToArray()
                                .ForEach(itm =>
                                {
                                    ydiVm.Items.FirstOrDefault(itm2 => false /* other version: itm2.ItemType == TableItemYdiType.Ydf (no such item type here) */)
                                        ?.RemoveNode(itm);
                                });
                        }
                    }

                    // Returns true whenever the flag changed, whichever branch ran.
                    return true;
                },
            };

        // Section attachment mirrors the other items: only when given a section and the item has
        // none.
        if (sectionViewModel != null! && DoOptimizeYd.SectionViewModelBase == null!)
        {
            DoOptimizeYd.SectionViewModelBase = sectionViewModel;
        }

        DoOptimizeYd.ResetValue = ResetValue;
        DoOptimizeYd.GetIsRegionized = IsRegionized;
        return DoOptimizeYd;
    }

    public RegionizedConfigurationItemViewModel<ushort> YdDistanceFirstYc { get; private set; }

    /// <summary>
    /// Creates the item for the distance of the first yarn carrier, a ushort, so values range from
    /// 0 to 65535.
    /// </summary>
    public IRegionizedConfigurationItemViewModel InitYdDistanceFirstYcVm(SectionViewModelBase? sectionViewModel)
    {
        YdDistanceFirstYc = new RegionizedConfigurationItemViewModel<ushort>(ConfigurationProperties.YdDistanceFirstYc)
        {
            GetRegionInfo = regionKey => new RegionItemInfo<ushort>
            {
                RegionKey = regionKey,
                IsActiveRegion = regionKey.Key == singlePatternKey.Key,
                ConfigurationProperty = ConfigurationProperties.YdDistanceFirstYc,
                RegionValue = GetConfig(regionKey).YdDistanceFirstYc,
            },
            GetValue = () => GetSinglePatternCurrentConfig().YdDistanceFirstYc,
            SetValue = value =>
            {
                // Read at call time so a change of selected pattern between reads is respected.
                var config = GetSinglePatternCurrentConfig();
                // Same value returns false, e.g. 120 to 120 does nothing while 120 to 150 writes
                // and returns true.
                if (config.YdDistanceFirstYc == value)
                {
                    return false;
                }

                config.YdDistanceFirstYc = value;

                return true;
            },
        };

        if (sectionViewModel != null! && YdDistanceFirstYc.SectionViewModelBase == null!)
        {
            YdDistanceFirstYc.SectionViewModelBase = sectionViewModel;
        }

        YdDistanceFirstYc.ResetValue = ResetValue;
        YdDistanceFirstYc.GetIsRegionized = IsRegionized;
        return YdDistanceFirstYc;
    }

    public RegionizedConfigurationItemViewModel<ushort> YdDistanceYcStaggering { get; private set; }

    /// <summary>
    /// Creates the ushort item for the YD distance used for yarn carrier staggering, built the same
    /// way as the first-carrier distance.
    /// </summary>
    public IRegionizedConfigurationItemViewModel InitYdDistanceYcStaggeringVm(SectionViewModelBase? sectionViewModel)
    {
        YdDistanceYcStaggering = new RegionizedConfigurationItemViewModel<ushort>(ConfigurationProperties.YdDistanceYcStaggering)
        {
            GetRegionInfo = regionKey => new RegionItemInfo<ushort>
            {
                RegionKey = regionKey,
                IsActiveRegion = regionKey.Key == singlePatternKey.Key,
                ConfigurationProperty = ConfigurationProperties.YdDistanceYcStaggering,
                RegionValue = GetConfig(regionKey).YdDistanceYcStaggering,
            },
            GetValue = () => GetSinglePatternCurrentConfig().YdDistanceYcStaggering,
            SetValue = value =>
            {
                // Fetched per call for the current single pattern, like the other setters.
                var config = GetSinglePatternCurrentConfig();
                if (config.YdDistanceYcStaggering == value)
                {
                    return false;
                }

                config.YdDistanceYcStaggering = value;

                return true;
            },
        };

        // A later call with a different section cannot replace the first one set on this item.
        if (sectionViewModel != null! && YdDistanceYcStaggering.SectionViewModelBase == null!)
        {
            YdDistanceYcStaggering.SectionViewModelBase = sectionViewModel;
        }

        YdDistanceYcStaggering.ResetValue = ResetValue;
        YdDistanceYcStaggering.GetIsRegionized = IsRegionized;
        return YdDistanceYcStaggering;
    }

    public RegionizedConfigurationItemViewModel<ushort> Ydf { get; private set; }

    /// <summary>
    /// Creates the ushort item for YDF; the property key and config member are both YDF, while the
    /// view-model property is named Ydf.
    /// </summary>
    public IRegionizedConfigurationItemViewModel InitYdfVm(SectionViewModelBase? sectionViewModel)
    {
        Ydf = new RegionizedConfigurationItemViewModel<ushort>(ConfigurationProperties.YDF)
        {
            GetRegionInfo = regionKey => new RegionItemInfo<ushort>
            {
                RegionKey = regionKey,
                IsActiveRegion = regionKey.Key == singlePatternKey.Key,
                ConfigurationProperty = ConfigurationProperties.YDF,
                RegionValue = GetConfig(regionKey).YDF,
            },
            GetValue = () => GetSinglePatternCurrentConfig().YDF,
            SetValue = value =>
            {
                var config = GetSinglePatternCurrentConfig();
                // No change when equal, so repeated writes of the same number report false.
                if (config.YDF == value)
                {
                    return false;
                }

                config.YDF = value;

                return true;

            },
        };

        // Attaches the section only when given one and none is set yet.
        if (sectionViewModel != null! && Ydf.SectionViewModelBase == null!)
        {
            Ydf.SectionViewModelBase = sectionViewModel;
        }

        Ydf.ResetValue = ResetValue;
        Ydf.GetIsRegionized = IsRegionized;

        // Returns the same instance stored in Ydf, so the caller and the property refer to one
        // item.
        return Ydf;
    }
}
