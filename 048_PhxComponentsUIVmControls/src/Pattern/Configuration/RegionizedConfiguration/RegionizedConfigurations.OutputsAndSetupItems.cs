/*
 * Builds the view models for the Outputs, Pattern and Setup sections in regionized mode, and keeps
 * the per-group and per-section "has regionized data" flags in step with the active single
 * pattern. Each Init…Vm method creates an item view model bound to one ConfigurationProperties
 * value and wires delegates into it. GetRegionInfo reads that value from any region's
 * configuration through GetConfig. GetValue and SetValue read and write the active single
 * pattern's configuration through GetSinglePatternCurrentConfig. UpdateSectionsAndGroups works on
 * the shared fields singlePatternKey, propertiesBySectionAndGroup, configurationGroups and
 * configurationSections, and the item delegates read singlePatternKey each time they run.
 */
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Infrastructure;
using Phx.Components.UI.VmControls.Pattern.Configuration.Helper;
using Phx.Components.UI.VmControls.Pattern.Configuration.Interfaces;
using Phx.Components.UI.VmControls.Pattern.Configuration.Sections;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;
using Phx.Extensions;

namespace Phx.Components.UI.VmControls.Pattern.Configuration.RegionizedConfiguration;

public partial class RegionizedConfigurations : ICleanup
{
    /// <summary>
    /// Recomputes the flags from the active pattern. Each defined group is flagged when any of its
    /// properties appears in the list from GetNoneInheritUiProperties, and each defined section is
    /// flagged when any of its defined groups is. Example: a section holds group A with P1 and P2
    /// and group B with P3, and the list holds only P2; A becomes true, B false and the section
    /// true.
    /// </summary>
    private void UpdateSectionsAndGroups()
    {
        // if no data provided "reset" hasRegionizedData,
        if (singlePatternKey.Key == 0)
        {
            // Both flag sets are cleared so that flags computed for a previously selected pattern
            // do not remain visible while no pattern is selected.
            configurationGroups.ForEach(p => p.Value.HasRegionizedData = false);
            configurationSections.ForEach(p => p.Value.HasRegionizedValues = false);
            return;
        }
        // The ?. yields null when no pattern in the collection has this key. The block below is
        // then skipped and every flag keeps its previous value rather than being cleared.
        IConfigurationData activePatternConfiguration = PatternCollectionViewModel.AllSinglePatternCollection
            .FirstOrDefault(m => m.Key.Key == singlePatternKey.Key)?.Configuration;
        if (activePatternConfiguration != null)
        {
            // Group membership below is tested against this list with Contains, so it is fetched
            // once here instead of once per group.
            IList<ConfigurationProperties> getNoneInheritUiProperties = GetNoneInheritUiProperties(activePatternConfiguration);
            // Undefined sections and, below, Undefined groups are filtered out, so their entries
            // in configurationSections and configurationGroups are never written here.
            propertiesBySectionAndGroup.Where(itm => itm.Key != ConfigurationSection.Undefined).ForEach(section =>
            {
                section.Value.Where(itm => itm.Key != ConfigurationGroup.Undefined).ForEach(group =>
                {
                    // Any returns false for a group with no properties, so an empty group is
                    // always marked as having no regionized data.
                    configurationGroups[group.Key].HasRegionizedData = group.Value.Any(itm2 => getNoneInheritUiProperties.Contains(itm2));
                });
                // This reads the group flags written by the inner loop just above, so it must run
                // after that loop. A section whose only groups are Undefined gets false.
                configurationSections[section.Key].HasRegionizedValues = section.Value.Where(itm => itm.Key != ConfigurationGroup.Undefined)
                    .Any(itm => configurationGroups[itm.Key].HasRegionizedData);
            });
        }
    }

    #region Sections in 'regionized'-mode
    #region Section 'Outputs'
    /// <summary>
    /// These item properties stay null until their matching Init…Vm method runs. Each call of that
    /// method replaces the property with a new instance.
    /// </summary>
    public RegionizedConfigurationItemViewModel<bool> DoGroupTransferRows { get; private set; }
    public RegionizedConfigurationItemViewModel<bool> DoMinimizeSintralByFunction { get; private set; }
    #endregion

    #region Section 'Pattern'
    public RegionizedConfigurationItemViewModel<bool> IsWarpUsingSwinging { get; private set; }
    #endregion

    #region Section 'Setup'
    public RegionizedConfigurationItemViewModel<bool> IsSizeTableCorrectionOn { get; private set; }
    /// <summary>
    /// The Setup combo items are held through the interface because their value types differ:
    /// CycleSwitchInSintral for one and short for the others.
    /// </summary>
    public IRegionizedConfigurationItemViewModel CycleSwitchInSintralSetup2 { get; private set; }
    public IRegionizedConfigurationItemViewModel SizeTableCycle { get; private set; }
    public IRegionizedConfigurationItemViewModel SizeTableCorrectionLeft { get; private set; }
    public IRegionizedConfigurationItemViewModel SizeTableCorrectionRight { get; private set; }
    public IRegionizedConfigurationItemViewModel SizeTableHelpCounterLeft1 { get; private set; }
    public IRegionizedConfigurationItemViewModel SizeTableHelpCounterLeft2 { get; private set; }
    public IRegionizedConfigurationItemViewModel SizeTableHelpCounterLeft3 { get; private set; }
    public IRegionizedConfigurationItemViewModel SizeTableHelpCounterRight1 { get; private set; }
    public IRegionizedConfigurationItemViewModel SizeTableHelpCounterRight2 { get; private set; }
    public IRegionizedConfigurationItemViewModel SizeTableHelpCounterRight3 { get; private set; }
    #endregion

    /// <summary>
    /// Creates the Outputs item for GroupTransferRows. GetRegionInfo reports a region as active
    /// when its key equals singlePatternKey.Key at the time of the call, so changing the active
    /// pattern later needs no re-init. SetValue writes only when the new value differs and returns
    /// whether it wrote. For example, if the stored value is true and the UI sets true, it returns
    /// false and nothing is written.
    /// </summary>
    public IRegionizedConfigurationItemViewModel InitDoGroupTransferRowsVm(SectionViewModelBase sectionViewModel)
    {
        DoGroupTransferRows = new RegionizedConfigurationItemViewModel<bool>(ConfigurationProperties.GroupTransferRows)
        {
            GetRegionInfo = (regionKey) => new RegionItemInfo<bool>
            {
                RegionKey = regionKey,
                IsActiveRegion = regionKey.Key == singlePatternKey.Key,
                ConfigurationProperty = ConfigurationProperties.GroupTransferRows,
                RegionValue = GetConfig(regionKey).DoGroupTransferRows
            },

            GetValue = () => GetSinglePatternCurrentConfig().DoGroupTransferRows,
            SetValue = (value) =>
            {
                var data = GetSinglePatternCurrentConfig();
                // The comparison keeps an unchanged value from being reported as a change to the
                // caller.
                if (data.DoGroupTransferRows != value)
                {
                    data.DoGroupTransferRows = value;
                    return true;
                }
                return false;
            },
        };
        // The section view model is attached only when one is passed and the item has none yet.
        // Passing null leaves the item without a section.
        if (sectionViewModel != null && DoGroupTransferRows.SectionViewModelBase == null)
        {
            DoGroupTransferRows.SectionViewModelBase = sectionViewModel;
        }
        // ResetValue and IsRegionized are this class's own methods, handed to every item as
        // delegates so that all items share one reset and one regionized check.
        DoGroupTransferRows.ResetValue = ResetValue;
        DoGroupTransferRows.GetIsRegionized = IsRegionized;
        return DoGroupTransferRows;
    }
    /// <summary>
    /// Creates the Outputs item for MinimizeSintralByFunction, using the same wiring as the
    /// GroupTransferRows item. The property key is
    /// ConfigurationProperties.MinimizeSintralByFunction, while the configuration member read and
    /// written is DoMinimizeSintralByFunction.
    /// </summary>
    public IRegionizedConfigurationItemViewModel InitDoMinimizeSintralByFunctionVm(SectionViewModelBase sectionViewModel)
    {
        DoMinimizeSintralByFunction = new RegionizedConfigurationItemViewModel<bool>(ConfigurationProperties.MinimizeSintralByFunction)
        {
            GetRegionInfo = (regionKey) => new RegionItemInfo<bool>
            {
                RegionKey = regionKey,
                IsActiveRegion = regionKey.Key == singlePatternKey.Key,
                ConfigurationProperty = ConfigurationProperties.MinimizeSintralByFunction,
                RegionValue = GetConfig(regionKey).DoMinimizeSintralByFunction
            },

            GetValue = () => GetSinglePatternCurrentConfig().DoMinimizeSintralByFunction,
            SetValue = (value) =>
            {
                var data = GetSinglePatternCurrentConfig();
                // Returns true only when the stored flag actually flips.
                if (data.DoMinimizeSintralByFunction != value)
                {
                    data.DoMinimizeSintralByFunction = value;
                    return true;
                }
                return false;
            },
        };

        // Keeps an already present section view model. Otherwise it attaches the passed one when
        // that one is not null.
        if (sectionViewModel != null && DoMinimizeSintralByFunction.SectionViewModelBase == null)
        {
            DoMinimizeSintralByFunction.SectionViewModelBase = sectionViewModel;
        }
        DoMinimizeSintralByFunction.ResetValue = ResetValue;
        DoMinimizeSintralByFunction.GetIsRegionized = IsRegionized;
        return DoMinimizeSintralByFunction;
    }

    /// <summary>
    /// Creates the only item of the Pattern section, bound to IsWarpUsingSwinging, and wires it the
    /// same way as the Outputs items.
    /// </summary>
    public IRegionizedConfigurationItemViewModel InitIsWarpUsingSwingingVm(SectionViewModelBase sectionViewModel)
    {
        IsWarpUsingSwinging = new RegionizedConfigurationItemViewModel<bool>(ConfigurationProperties.IsWarpUsingSwinging)
        {
            GetRegionInfo = (regionKey) => new RegionItemInfo<bool>
            {
                RegionKey = regionKey,
                IsActiveRegion = regionKey.Key == singlePatternKey.Key,
                ConfigurationProperty = ConfigurationProperties.IsWarpUsingSwinging,
                RegionValue = GetConfig(regionKey).IsWarpUsingSwinging
            },

            GetValue = () => GetSinglePatternCurrentConfig().IsWarpUsingSwinging,
            SetValue = (value) =>
            {
                var data = GetSinglePatternCurrentConfig();
                // An unchanged value yields false, so the caller can tell that nothing was
                // written.
                if (data.IsWarpUsingSwinging != value)
                {
                    data.IsWarpUsingSwinging = value;
                    return true;
                }
                return false;
            },
        };

        if (sectionViewModel != null && IsWarpUsingSwinging.SectionViewModelBase == null)
        {
            IsWarpUsingSwinging.SectionViewModelBase = sectionViewModel;
        }
        IsWarpUsingSwinging.ResetValue = ResetValue;
        IsWarpUsingSwinging.GetIsRegionized = IsRegionized;
        return IsWarpUsingSwinging;
    }
    /// <summary>
    /// Creates the boolean Setup item IsSizeTableCorrectionOn. It is stored in a typed property,
    /// unlike the Setup combo items below.
    /// </summary>
    public IRegionizedConfigurationItemViewModel InitIsSizeTableCorrectionOnVm(SectionViewModelBase sectionViewModel)
    {
        IsSizeTableCorrectionOn = new RegionizedConfigurationItemViewModel<bool>(ConfigurationProperties.IsSizeTableCorrectionOn)
        {
            GetRegionInfo = (regionKey) => new RegionItemInfo<bool>
            {
                RegionKey = regionKey,
                IsActiveRegion = regionKey.Key == singlePatternKey.Key,
                ConfigurationProperty = ConfigurationProperties.IsSizeTableCorrectionOn,
                RegionValue = GetConfig(regionKey).IsSizeTableCorrectionOn
            },

            GetValue = () => GetSinglePatternCurrentConfig().IsSizeTableCorrectionOn,
            SetValue = (value) =>
            {
                var data = GetSinglePatternCurrentConfig();
                // Writes to the active pattern's configuration only on a real change, and reports
                // that change as true.
                if (data.IsSizeTableCorrectionOn != value)
                {
                    data.IsSizeTableCorrectionOn = value;
                    return true;
                }
                return false;
            },
        };

        if (sectionViewModel != null && IsSizeTableCorrectionOn.SectionViewModelBase == null)
        {
            IsSizeTableCorrectionOn.SectionViewModelBase = sectionViewModel;
        }
        IsSizeTableCorrectionOn.ResetValue = ResetValue;
        IsSizeTableCorrectionOn.GetIsRegionized = IsRegionized;
        return IsSizeTableCorrectionOn;
    }
    /// <summary>
    /// Creates a combo item over CycleSwitchInSintral values. Region values, the current value and
    /// written values all use that enum type, and the item is stored through the interface.
    /// </summary>
    public IRegionizedConfigurationItemViewModel InitCycleSwitchInSintralSetup2Vm(SectionViewModelBase sectionViewModel)
    {
        CycleSwitchInSintralSetup2 = new RegionizedConfigurationComboItemViewModel<CycleSwitchInSintral>(ConfigurationProperties.CycleSwitchInSintralSetup2)
        {
            GetRegionInfo = (regionKey) => new RegionItemInfo<CycleSwitchInSintral>
            {
                RegionKey = regionKey,
                IsActiveRegion = regionKey.Key == singlePatternKey.Key,
                ConfigurationProperty = ConfigurationProperties.CycleSwitchInSintralSetup2,
                RegionValue = GetConfig(regionKey).CycleSwitchInSintralSetup2
            },

            GetValue = () => GetSinglePatternCurrentConfig().CycleSwitchInSintralSetup2,
            SetValue = (value) =>
            {
                var data = GetSinglePatternCurrentConfig();
                // Enum inequality compares the underlying values, so setting the same member again
                // returns false without writing.
                if (data.CycleSwitchInSintralSetup2 != value)
                {
                    data.CycleSwitchInSintralSetup2 = value;
                    return true;
                }
                return false;
            },
        };

        if (sectionViewModel != null && CycleSwitchInSintralSetup2.SectionViewModelBase == null)
        {
            CycleSwitchInSintralSetup2.SectionViewModelBase = sectionViewModel;
        }
        CycleSwitchInSintralSetup2.ResetValue = ResetValue;
        CycleSwitchInSintralSetup2.GetIsRegionized = IsRegionized;
        return CycleSwitchInSintralSetup2;
    }
    /// <summary>
    /// Creates the short-valued combo item for SizeTableCycle. It reads and writes the cycle in the
    /// active pattern's configuration, and reads it per region through GetConfig.
    /// </summary>
    public IRegionizedConfigurationItemViewModel InitSizeTableCycleVm(SectionViewModelBase sectionViewModel)
    {
        SizeTableCycle = new RegionizedConfigurationComboItemViewModel<short>(ConfigurationProperties.SizeTableCycle)
        {
            GetRegionInfo = (regionKey) => new RegionItemInfo<short>
            {
                RegionKey = regionKey,
                IsActiveRegion = regionKey.Key == singlePatternKey.Key,
                ConfigurationProperty = ConfigurationProperties.SizeTableCycle,
                RegionValue = GetConfig(regionKey).SizeTableCycle
            },

            GetValue = () => GetSinglePatternCurrentConfig().SizeTableCycle,
            SetValue = (value) =>
            {
                var data = GetSinglePatternCurrentConfig();
                // Compares the current cycle with the new one so that only a real change is
                // written and reported.
                if (data.SizeTableCycle != value)
                {
                    data.SizeTableCycle = value;
                    return true;
                }
                return false;
            },
        };

        if (sectionViewModel != null && SizeTableCycle.SectionViewModelBase == null)
        {
            SizeTableCycle.SectionViewModelBase = sectionViewModel;
        }
        SizeTableCycle.ResetValue = ResetValue;
        SizeTableCycle.GetIsRegionized = IsRegionized;
        return SizeTableCycle;
    }

    /// <summary>
    /// Creates the short-valued combo item for the left size-table correction, wired the same way
    /// as the cycle item.
    /// </summary>
    public IRegionizedConfigurationItemViewModel InitSizeTableCorrectionLeftVm(SectionViewModelBase sectionViewModel)
    {
        SizeTableCorrectionLeft = new RegionizedConfigurationComboItemViewModel<short>(ConfigurationProperties.SizeTableCorrectionLeft)
        {
            GetRegionInfo = (regionKey) => new RegionItemInfo<short>
            {
                RegionKey = regionKey,
                IsActiveRegion = regionKey.Key == singlePatternKey.Key,
                ConfigurationProperty = ConfigurationProperties.SizeTableCorrectionLeft,
                RegionValue = GetConfig(regionKey).SizeTableCorrectionLeft
            },

            GetValue = () => GetSinglePatternCurrentConfig().SizeTableCorrectionLeft,
            SetValue = (value) =>
            {
                var data = GetSinglePatternCurrentConfig();
                // Returns false when the left correction already holds the value.
                if (data.SizeTableCorrectionLeft != value)
                {
                    data.SizeTableCorrectionLeft = value;
                    return true;
                }
                return false;
            },
        };

        if (sectionViewModel != null && SizeTableCorrectionLeft.SectionViewModelBase == null)
        {
            SizeTableCorrectionLeft.SectionViewModelBase = sectionViewModel;
        }
        SizeTableCorrectionLeft.ResetValue = ResetValue;
        SizeTableCorrectionLeft.GetIsRegionized = IsRegionized;
        return SizeTableCorrectionLeft;
    }
    /// <summary>
    /// Creates the short-valued combo item for the right size-table correction, mirroring the left
    /// one with the Right configuration member.
    /// </summary>
    public IRegionizedConfigurationItemViewModel InitSizeTableCorrectionRightVm(SectionViewModelBase sectionViewModel)
    {
        SizeTableCorrectionRight = new RegionizedConfigurationComboItemViewModel<short>(ConfigurationProperties.SizeTableCorrectionRight)
        {
            GetRegionInfo = (regionKey) => new RegionItemInfo<short>
            {
                RegionKey = regionKey,
                IsActiveRegion = regionKey.Key == singlePatternKey.Key,
                ConfigurationProperty = ConfigurationProperties.SizeTableCorrectionRight,
                RegionValue = GetConfig(regionKey).SizeTableCorrectionRight
            },

            GetValue = () => GetSinglePatternCurrentConfig().SizeTableCorrectionRight,
            SetValue = (value) =>
            {
                var data = GetSinglePatternCurrentConfig();
                // Returns false when the right correction already holds the value.
                if (data.SizeTableCorrectionRight != value)
                {
                    data.SizeTableCorrectionRight = value;
                    return true;
                }
                return false;
            },
        };

        if (sectionViewModel != null && SizeTableCorrectionRight.SectionViewModelBase == null)
        {
            SizeTableCorrectionRight.SectionViewModelBase = sectionViewModel;
        }
        SizeTableCorrectionRight.ResetValue = ResetValue;
        SizeTableCorrectionRight.GetIsRegionized = IsRegionized;
        return SizeTableCorrectionRight;
    }
    /// <summary>
    /// Creates the short-valued combo item for the first left help counter. It is the last Setup
    /// item built here: the remaining help counter properties declared above are not assigned
    /// anywhere in this code.
    /// </summary>
    public IRegionizedConfigurationItemViewModel InitSizeTableHelpCounterLeft1Vm(SectionViewModelBase sectionViewModel)
    {
        SizeTableHelpCounterLeft1 = new RegionizedConfigurationComboItemViewModel<short>(ConfigurationProperties.SizeTableHelpCounterLeft1)
        {
            GetRegionInfo = (regionKey) => new RegionItemInfo<short>
            {
                RegionKey = regionKey,
                IsActiveRegion = regionKey.Key == singlePatternKey.Key,
                ConfigurationProperty = ConfigurationProperties.SizeTableHelpCounterLeft1,
                RegionValue = GetConfig(regionKey).SizeTableHelpCounterLeft1
            },

            GetValue = () => GetSinglePatternCurrentConfig().SizeTableHelpCounterLeft1,
            SetValue = (value) =>
            {
                var data = GetSinglePatternCurrentConfig();
                // Returns false when the first left help counter already holds the value.
                if (data.SizeTableHelpCounterLeft1 != value)
                {
                    data.SizeTableHelpCounterLeft1 = value;
                    return true;
                }
                return false;
            },
        };

        if (sectionViewModel != null && SizeTableHelpCounterLeft1.SectionViewModelBase == null)
        {
            SizeTableHelpCounterLeft1.SectionViewModelBase = sectionViewModel;
        }
        // Like every item built here, it gets the shared reset and regionized check after
        // construction and is returned as the interface.
        SizeTableHelpCounterLeft1.ResetValue = ResetValue;
        SizeTableHelpCounterLeft1.GetIsRegionized = IsRegionized;
        return SizeTableHelpCounterLeft1;
    }
    #endregion
}
