/*
 * Builds one regionized view-model item for each of a set of knit-related configuration
 * properties. Each Init method stores the new item in a same-named property of this partial class
 * and returns it. Each item gets GetRegionInfo to describe a given region's value, GetValue to
 * read the current value and SetValue to write it and report whether it changed. The class's
 * shared ResetValue and IsRegionized members are attached afterwards. All properties but
 * TakeDownInEmptyStrokes reach their data through GetConfig and GetSinglePatternCurrentConfig;
 * that one chooses between the pattern-collection configuration and a single pattern's
 * configuration itself. The delegates capture this, so they read singlePatternKey and the
 * configuration data when invoked, not when the Init method runs.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.UI.VmControls.Pattern.Configuration.Interfaces;
using Phx.Components.UI.VmControls.Pattern.Configuration.Sections;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;
using Phx.Components.Infrastructure;
using System.Linq;

namespace Phx.Components.UI.VmControls.Pattern.Configuration.RegionizedConfiguration;

/// <summary>
/// This class initializes all needed RegionizedConfigurationItemViewModels of specified Configuration filter
/// Every Init-Method initializes the specific Configurationproperty-RegionizedConfigurationItemViewModel and assigns the callback-Methods
/// </summary>
public partial class RegionizedConfigurations : ICleanup
{
    #region MiddleRacking

    /// <summary>
    /// Initializes the UseMiddleRackingVm
    /// </summary>
    /// <param name="sectionViewModel"></param>
    /// <returns>The RegionizedConfigurationItemViewModel</returns>
    public IRegionizedConfigurationItemViewModel InitUseMiddleRackingVm(SectionViewModelBase sectionViewModel)
    {
        // The same ConfigurationProperties value goes to the constructor and into every region
        // info, so the item and each region record name one property. Calling this method again
        // replaces the stored UseMiddleRacking item with a fresh one. IsActiveRegion is true only
        // for the region whose Key equals singlePatternKey.Key: with regions A and B and
        // singlePatternKey set to B, B's info is active and A's is not. Each info still carries
        // its own UseMiddleRacking value taken from GetConfig for that region.
        this.UseMiddleRacking = new(ConfigurationProperties.UseMiddleRacking)
        {
            GetRegionInfo = RegionKey => new RegionItemInfo<bool>
            {
                RegionKey = RegionKey,
                IsActiveRegion = RegionKey.Key == this.singlePatternKey.Key,
                ConfigurationProperty = ConfigurationProperties.UseMiddleRacking,
                RegionValue = this.GetConfig(RegionKey).UseMiddleRacking
            },
            GetValue = () => this.GetSinglePatternCurrentConfig().UseMiddleRacking,
            SetValue = (value) =>
            {
                // The configuration is fetched anew on every write. If singlePatternKey changes
                // between calls, later writes go to whatever configuration
                // GetSinglePatternCurrentConfig returns at that time.
                IConfigurationData currentConfig = this.GetSinglePatternCurrentConfig();

                // The value is written only on a real change. Setting true over a stored true
                // returns false and leaves the data untouched. Setting false over a stored true
                // stores false and returns true, so the caller can tell a change from a no-op.
                if (currentConfig.UseMiddleRacking != value)
                {
                    currentConfig.UseMiddleRacking = value;
                    return true;
                }

                return false;
            }
        };

        // A section view model is attached only when one is passed and the freshly built item has
        // none yet. A null argument leaves SectionViewModelBase as the item's constructor left it.
        if (sectionViewModel is not null && this.UseMiddleRacking.SectionViewModelBase is null)
        {
            this.UseMiddleRacking.SectionViewModelBase = sectionViewModel;
        }

        // These two delegates are assigned after the object initializer. Every item built in this
        // file receives the same two method groups of this class, so reset and regionized checks
        // are shared across all of them.
        this.UseMiddleRacking.ResetValue = this.ResetValue;
        this.UseMiddleRacking.GetIsRegionized = this.IsRegionized;

        // The caller receives the item that is now held in UseMiddleRacking, typed as
        // IRegionizedConfigurationItemViewModel.
        return this.UseMiddleRacking;
    }

    #endregion MiddleRacking

    #region EqualizeRackingOnStrokeInSingleBedKnitting

    /// <summary>
    /// Initializes the EqualizeRackingOnStrokeInSingleBedKnittingVm
    /// </summary>
    /// <param name="sectionViewModel"></param>
    /// <returns>The RegionizedConfigurationItemViewModel</returns>
    public IRegionizedConfigurationItemViewModel InitEqualizeRackingOnStrokeInSingleBedKnittingVm(SectionViewModelBase sectionViewModel)
    {
        // Follows the same steps as the UseMiddleRacking item, but the value is an
        // EqualizeRackingKind. So the region infos are RegionItemInfo<EqualizeRackingKind>, and
        // GetValue and SetValue read and write that type on the configuration.
        this.EqualizeRackingOnStrokeInSingleBedKnitting = new (ConfigurationProperties.EqualizeRackingOnStrokeInSingleBedKnitting)
        {
            GetRegionInfo = RegionKey => new RegionItemInfo<EqualizeRackingKind>
            {
                RegionKey = RegionKey,
                IsActiveRegion = RegionKey.Key == this.singlePatternKey.Key,
                ConfigurationProperty = ConfigurationProperties.EqualizeRackingOnStrokeInSingleBedKnitting,
                RegionValue = this.GetConfig(RegionKey).EqualizeRackingOnStrokeInSingleBedKnitting
            },
            GetValue = () => this.GetSinglePatternCurrentConfig().EqualizeRackingOnStrokeInSingleBedKnitting,
            SetValue = (value) =>
            {
                IConfigurationData currentConfig = this.GetSinglePatternCurrentConfig();

                // The comparison uses the != operator of EqualizeRackingKind; only a differing
                // value is stored and reported with true.
                if (currentConfig.EqualizeRackingOnStrokeInSingleBedKnitting != value)
                {
                    currentConfig.EqualizeRackingOnStrokeInSingleBedKnitting = value;
                    return true;
                }

                return false;
            }
        };

        // As with every item here, an already present SectionViewModelBase is never overwritten by
        // the argument.
        if (sectionViewModel is not null && this.EqualizeRackingOnStrokeInSingleBedKnitting.SectionViewModelBase is null)
        {
            this.EqualizeRackingOnStrokeInSingleBedKnitting.SectionViewModelBase = sectionViewModel;
        }

        this.EqualizeRackingOnStrokeInSingleBedKnitting.ResetValue = this.ResetValue;
        this.EqualizeRackingOnStrokeInSingleBedKnitting.GetIsRegionized = this.IsRegionized;

        return this.EqualizeRackingOnStrokeInSingleBedKnitting;
    }

    #endregion EqualizeRackingOnStrokeInSingleBedKnitting

    #region DoOptimizeStrokeOnTechRun

    /// <summary>
    /// Initializes the DoOptimizeStrokeOnTechRunVm
    /// </summary>
    /// <param name="sectionViewModel"></param>
    /// <returns>The RegionizedConfigurationItemViewModel</returns>
    public IRegionizedConfigurationItemViewModel InitDoOptimizeStrokeOnTechRunVm(SectionViewModelBase sectionViewModel)
    {
        // The stored item and the configuration member are named DoOptimizeStrokeOnTechRun, while
        // the ConfigurationProperties key is OptimizeStrokeOnTechRun. The key goes to the
        // constructor and each region info; the Do-prefixed member is what GetValue and SetValue
        // touch.
        this.DoOptimizeStrokeOnTechRun = new(ConfigurationProperties.OptimizeStrokeOnTechRun)
        {
            GetRegionInfo = RegionKey => new RegionItemInfo<bool>
            {
                RegionKey = RegionKey,
                IsActiveRegion = RegionKey.Key == this.singlePatternKey.Key,
                ConfigurationProperty = ConfigurationProperties.OptimizeStrokeOnTechRun,
                RegionValue = this.GetConfig(RegionKey).DoOptimizeStrokeOnTechRun
            },
            GetValue = () => this.GetSinglePatternCurrentConfig().DoOptimizeStrokeOnTechRun,
            SetValue = (value) =>
            {
                IConfigurationData currentConfig = this.GetSinglePatternCurrentConfig();

                // Only DoOptimizeStrokeOnTechRun is read and written here. The second tech-run
                // setting is a separate member handled by its own item below.
                if (currentConfig.DoOptimizeStrokeOnTechRun != value)
                {
                    currentConfig.DoOptimizeStrokeOnTechRun = value;
                    return true;
                }

                return false;
            }
        };

        if (sectionViewModel is not null && this.DoOptimizeStrokeOnTechRun.SectionViewModelBase is null)
        {
            this.DoOptimizeStrokeOnTechRun.SectionViewModelBase = sectionViewModel;
        }

        this.DoOptimizeStrokeOnTechRun.ResetValue = this.ResetValue;
        this.DoOptimizeStrokeOnTechRun.GetIsRegionized = this.IsRegionized;

        return this.DoOptimizeStrokeOnTechRun;
    }

    #endregion DoOptimizeStrokeOnTechRun

    #region DoOptimizeStrokeOnSecondTechRun

    /// <summary>
    /// Initializes the DoOptimizeStrokeOnSecondTechRunVm
    /// </summary>
    /// <param name="sectionViewModel"></param>
    /// <returns>The RegionizedConfigurationItemViewModel</returns>
    public IRegionizedConfigurationItemViewModel InitDoOptimizeStrokeOnSecondTechRunVm(SectionViewModelBase sectionViewModel)
    {
        // Mirrors the first tech-run item but uses the OptimizeStrokeOnSecondTechRun key and the
        // DoOptimizeStrokeOnSecondTechRun member. The two items are separate objects with their
        // own delegates, so changing one never touches the other's value.
        this.DoOptimizeStrokeOnSecondTechRun = new(ConfigurationProperties.OptimizeStrokeOnSecondTechRun)
        {
            GetRegionInfo = RegionKey => new RegionItemInfo<bool>
            {
                RegionKey = RegionKey,
                IsActiveRegion = RegionKey.Key == this.singlePatternKey.Key,
                ConfigurationProperty = ConfigurationProperties.OptimizeStrokeOnSecondTechRun,
                RegionValue = this.GetConfig(RegionKey).DoOptimizeStrokeOnSecondTechRun
            },
            GetValue = () => this.GetSinglePatternCurrentConfig().DoOptimizeStrokeOnSecondTechRun,
            SetValue = (value) =>
            {
                IConfigurationData currentConfig = this.GetSinglePatternCurrentConfig();

                if (currentConfig.DoOptimizeStrokeOnSecondTechRun != value)
                {
                    currentConfig.DoOptimizeStrokeOnSecondTechRun = value;
                    return true;
                }

                return false;
            }
        };

        if (sectionViewModel is not null && this.DoOptimizeStrokeOnSecondTechRun.SectionViewModelBase is null)
        {
            this.DoOptimizeStrokeOnSecondTechRun.SectionViewModelBase = sectionViewModel;
        }

        this.DoOptimizeStrokeOnSecondTechRun.ResetValue = this.ResetValue;
        this.DoOptimizeStrokeOnSecondTechRun.GetIsRegionized = this.IsRegionized;

        return this.DoOptimizeStrokeOnSecondTechRun;
    }

    #endregion DoOptimizeStrokeOnSecondTechRun

    #region IkatNeedleCountForSystemSplit

    /// <summary>
    /// Initializes the IkatNeedleCountForSystemSplitVm
    /// </summary>
    /// <param name="sectionViewModel"></param>
    /// <returns>The RegionizedConfigurationItemViewModel</returns>
    public IRegionizedConfigurationItemViewModel InitIkatNeedleCountForSystemSplitVm(SectionViewModelBase sectionViewModel)
    {
        // The value is a ushort, so the region infos are RegionItemInfo<ushort>. No range is
        // checked in these delegates: any ushort from 0 to 65535 that differs from the stored
        // count is written as given.
        this.IkatNeedleCountForSystemSplit = new(ConfigurationProperties.IkatNeedleCountForSystemSplit)
        {
            GetRegionInfo = RegionKey => new RegionItemInfo<ushort>
            {
                RegionKey = RegionKey,
                IsActiveRegion = RegionKey.Key == this.singlePatternKey.Key,
                ConfigurationProperty = ConfigurationProperties.IkatNeedleCountForSystemSplit,
                RegionValue = this.GetConfig(RegionKey).IkatNeedleCountForSystemSplit
            },
            GetValue = () => this.GetSinglePatternCurrentConfig().IkatNeedleCountForSystemSplit,
            SetValue = (value) =>
            {
                IConfigurationData currentConfig = this.GetSinglePatternCurrentConfig();

                // Example: with 8 stored, SetValue(8) returns false and writes nothing, while
                // SetValue(12) stores 12 and returns true.
                if (currentConfig.IkatNeedleCountForSystemSplit != value)
                {
                    currentConfig.IkatNeedleCountForSystemSplit = value;
                    return true;
                }

                return false;
            }
        };

        if (sectionViewModel is not null && this.IkatNeedleCountForSystemSplit.SectionViewModelBase is null)
        {
            this.IkatNeedleCountForSystemSplit.SectionViewModelBase = sectionViewModel;
        }

        this.IkatNeedleCountForSystemSplit.ResetValue = this.ResetValue;
        this.IkatNeedleCountForSystemSplit.GetIsRegionized = this.IsRegionized;

        return this.IkatNeedleCountForSystemSplit;
    }

    #endregion IkatNeedleCountForSystemSplit

    #region KnitTuckWithNonLoopSunkenTuck

    /// <summary>
    /// Initializes the KnitTuckWithNonLoopSunkenTuckVm
    /// </summary>
    /// <param name="sectionViewModel"></param>
    /// <returns>The RegionizedConfigurationItemViewModel</returns>
    public IRegionizedConfigurationItemViewModel InitKnitTuckWithNonLoopSunkenTuckVm(SectionViewModelBase sectionViewModel)
    {
        // A bool property built with the same four steps: construct with delegates, attach the
        // section if absent, attach the shared reset and regionized members, return the item.
        this.KnitTuckWithNonLoopSunkenTuck = new(ConfigurationProperties.KnitTuckWithNonLoopSunkenTuck)
        {
            GetRegionInfo = RegionKey => new RegionItemInfo<bool>
            {
                RegionKey = RegionKey,
                IsActiveRegion = RegionKey.Key == this.singlePatternKey.Key,
                ConfigurationProperty = ConfigurationProperties.KnitTuckWithNonLoopSunkenTuck,
                RegionValue = this.GetConfig(RegionKey).KnitTuckWithNonLoopSunkenTuck
            },
            GetValue = () => this.GetSinglePatternCurrentConfig().KnitTuckWithNonLoopSunkenTuck,
            SetValue = (value) =>
            {
                IConfigurationData currentConfig = this.GetSinglePatternCurrentConfig();

                if (currentConfig.KnitTuckWithNonLoopSunkenTuck != value)
                {
                    currentConfig.KnitTuckWithNonLoopSunkenTuck = value;
                    return true;
                }

                return false;
            }
        };

        if (sectionViewModel is not null && this.KnitTuckWithNonLoopSunkenTuck.SectionViewModelBase is null)
        {
            this.KnitTuckWithNonLoopSunkenTuck.SectionViewModelBase = sectionViewModel;
        }

        this.KnitTuckWithNonLoopSunkenTuck.ResetValue = this.ResetValue;
        this.KnitTuckWithNonLoopSunkenTuck.GetIsRegionized = this.IsRegionized;

        return this.KnitTuckWithNonLoopSunkenTuck;
    }

    #endregion KnitTuckWithNonLoopSunkenTuck

    #region IsLockYarnAreaFixationWeft

    /// <summary>
    /// Initializes the IsLockYarnAreaFixationWeftVm
    /// </summary>
    /// <param name="sectionViewModel"></param>
    /// <returns>The RegionizedConfigurationItemViewModel</returns>
    public IRegionizedConfigurationItemViewModel InitIsLockYarnAreaFixationWeftVm(SectionViewModelBase sectionViewModel)
    {
        // Another bool property with the same layout. Its key, configuration member and stored
        // item all share the name IsLockYarnAreaFixationWeft.
        this.IsLockYarnAreaFixationWeft = new(ConfigurationProperties.IsLockYarnAreaFixationWeft)
        {
            GetRegionInfo = RegionKey => new RegionItemInfo<bool>
            {
                RegionKey = RegionKey,
                IsActiveRegion = RegionKey.Key == this.singlePatternKey.Key,
                ConfigurationProperty = ConfigurationProperties.IsLockYarnAreaFixationWeft,
                RegionValue = this.GetConfig(RegionKey).IsLockYarnAreaFixationWeft
            },
            GetValue = () => this.GetSinglePatternCurrentConfig().IsLockYarnAreaFixationWeft,
            SetValue = (value) =>
            {
                IConfigurationData currentConfig = this.GetSinglePatternCurrentConfig();

                if (currentConfig.IsLockYarnAreaFixationWeft != value)
                {
                    currentConfig.IsLockYarnAreaFixationWeft = value;
                    return true;
                }

                return false;
            }
        };

        if (sectionViewModel is not null && this.IsLockYarnAreaFixationWeft.SectionViewModelBase is null)
        {
            this.IsLockYarnAreaFixationWeft.SectionViewModelBase = sectionViewModel;
        }

        this.IsLockYarnAreaFixationWeft.ResetValue = this.ResetValue;
        this.IsLockYarnAreaFixationWeft.GetIsRegionized = this.IsRegionized;

        return this.IsLockYarnAreaFixationWeft;
    }

    #endregion IsLockYarnAreaFixationWeft

    #region IsSwitchOffFabriceSensorOnW0

    /// <summary>
    /// Initializes the IsSwitchOffFabriceSensorOnW0Vm
    /// </summary>
    /// <param name="sectionViewModel"></param>
    /// <returns>The RegionizedConfigurationItemViewModel</returns>
    public IRegionizedConfigurationItemViewModel InitIsSwitchOffFabriceSensorOnW0Vm(SectionViewModelBase sectionViewModel)
    {
        // The ConfigurationProperties key is SwitchOfFabriceSensorOnW0, while the configuration
        // member and stored item are IsSwitchOffFabriceSensorOnW0. Both names are used as they
        // stand: the key in the constructor and region info, the member in GetValue and SetValue.
        this.IsSwitchOffFabriceSensorOnW0 = new (ConfigurationProperties.SwitchOfFabriceSensorOnW0)
        {
            GetRegionInfo = RegionKey => new RegionItemInfo<bool>
            {
                RegionKey = RegionKey,
                IsActiveRegion = RegionKey.Key == this.singlePatternKey.Key,
                ConfigurationProperty = ConfigurationProperties.SwitchOfFabriceSensorOnW0,
                RegionValue = this.GetConfig(RegionKey).IsSwitchOffFabriceSensorOnW0
            },
            GetValue = () => this.GetSinglePatternCurrentConfig().IsSwitchOffFabriceSensorOnW0,
            SetValue = (value) =>
            {
                IConfigurationData currentConfig = this.GetSinglePatternCurrentConfig();

                if (currentConfig.IsSwitchOffFabriceSensorOnW0 != value)
                {
                    currentConfig.IsSwitchOffFabriceSensorOnW0 = value;
                    return true;
                }

                return false;
            }
        };

        if (sectionViewModel is not null && this.IsSwitchOffFabriceSensorOnW0.SectionViewModelBase is null)
        {
            this.IsSwitchOffFabriceSensorOnW0.SectionViewModelBase = sectionViewModel;
        }

        this.IsSwitchOffFabriceSensorOnW0.ResetValue = this.ResetValue;
        this.IsSwitchOffFabriceSensorOnW0.GetIsRegionized = this.IsRegionized;

        return this.IsSwitchOffFabriceSensorOnW0;
    }

    #endregion IsSwitchOffFabriceSensorOnW0

    #region TakeDownInEmptyStrokesInstruction

    /// <summary>
    /// Initializes the TakeDownInEmptyStrokesInstructionVm
    /// </summary>
    /// <param name="sectionViewModel"></param>
    /// <returns>The RegionizedConfigurationItemViewModel</returns>
    public IRegionizedConfigurationItemViewModel InitTakeDownInEmptyStrokesInstructionVm(SectionViewModelBase sectionViewModel)
    {
        // Unlike the other items, this one does not go through GetConfig or
        // GetSinglePatternCurrentConfig. Each delegate picks its configuration itself:
        // PatternCollection.PatternConfiguration when the key equals Key16.Empty.Key, otherwise
        // the Configuration of the matching entry in AllSinglePatternCollection. GetValue follows
        // the same rule, keyed on singlePatternKey.
        this.TakeDownInEmptyStrokes = new(ConfigurationProperties.TakeDownInEmptyStrokes)
        {
            GetRegionInfo = RegionKey =>
            {
                // The info is created without RegionValue because where that value comes from
                // depends on the key test that follows.
                RegionItemInfo<TakeDownInEmptyStrokesKind> regionItemInfo = new()
                {
                    RegionKey = RegionKey,
                    IsActiveRegion = RegionKey.Key == this.singlePatternKey.Key,
                    ConfigurationProperty = ConfigurationProperties.TakeDownInEmptyStrokes
                };

                // Keys are compared through their Key members. A region whose Key equals
                // Key16.Empty.Key takes its value from the pattern collection's own configuration;
                // any other key is looked up among the single patterns.
                if (RegionKey.Key != Key16.Empty.Key)
                {
                    // First throws InvalidOperationException when no single pattern has a matching
                    // Key.Key, so the region key must belong to a pattern in
                    // AllSinglePatternCollection. If several match, the earliest in enumeration
                    // order supplies the value.
                    regionItemInfo.RegionValue = this.PatternCollectionViewModel.AllSinglePatternCollection.First(m => m.Key.Key == RegionKey.Key).Configuration.TakeDownInEmptyStrokes;
                }
                else
                {
                    // Reached only when the region key equals Key16.Empty.Key; the value is read
                    // straight from PatternCollection.PatternConfiguration.
                    regionItemInfo.RegionValue = this.PatternCollectionViewModel.PatternCollection.PatternConfiguration.TakeDownInEmptyStrokes;
                }

                return regionItemInfo;
            },
            GetValue = () => this.singlePatternKey.Key == Key16.Empty.Key ? PatternCollectionViewModel.PatternCollection.PatternConfiguration.TakeDownInEmptyStrokes : this.PatternCollectionViewModel.AllSinglePatternCollection.First(m => m.Key.Key == this.singlePatternKey.Key).Configuration.TakeDownInEmptyStrokes,
            SetValue = (value) =>
            {
                // The configuration is chosen by singlePatternKey, as in GetValue. With
                // singlePatternKey.Key equal to Key16.Empty.Key, the write targets
                // PatternCollection.PatternConfiguration; otherwise it targets the first single
                // pattern whose Key.Key matches. A key with no match makes First throw before
                // anything is written.
                IConfigurationData currentConfig = this.singlePatternKey.Key == Key16.Empty.Key ? this.PatternCollectionViewModel.PatternCollection.PatternConfiguration : this.PatternCollectionViewModel.AllSinglePatternCollection.First(m => m.Key.Key == this.singlePatternKey.Key).Configuration;

                // Only a differing TakeDownInEmptyStrokesKind is stored. True tells the caller
                // that the chosen configuration, collection-wide or per-pattern, was changed.
                if (currentConfig.TakeDownInEmptyStrokes != value)
                {
                    currentConfig.TakeDownInEmptyStrokes = value;
                    return true;
                }

                return false;
            }
        };

        // Attachment of the section follows the same rule as the other items, even though this
        // item resolves its configuration differently.
        if (sectionViewModel is not null && this.TakeDownInEmptyStrokes.SectionViewModelBase is null)
        {
            this.TakeDownInEmptyStrokes.SectionViewModelBase = sectionViewModel;
        }

        // The shared ResetValue and IsRegionized members are attached here just as for the items
        // that use GetConfig.
        this.TakeDownInEmptyStrokes.ResetValue = this.ResetValue;
        this.TakeDownInEmptyStrokes.GetIsRegionized = this.IsRegionized;

        return this.TakeDownInEmptyStrokes;
    }

    #endregion TakeDownInEmptyStrokesInstruction

    #region SeparatePatternAreasInstruction

    /// <summary>
    /// Initializes the SeparatePatternAreasInstructionVm
    /// </summary>
    /// <param name="sectionViewModel"></param>
    /// <returns>The RegionizedConfigurationItemViewModel</returns>
    public IRegionizedConfigurationItemViewModel InitSeparatePatternAreasInstructionVm(SectionViewModelBase sectionViewModel)
    {
        // Back to the common pattern. The value type is SeparatePatternAreasInstruction, so the
        // region infos and both value delegates work with that type.
        this.SeparatePatternAreasInstruction = new(ConfigurationProperties.SeparatePatternAreasInstruction)
        {
            GetRegionInfo = RegionKey => new RegionItemInfo<SeparatePatternAreasInstruction>
            {
                RegionKey = RegionKey,
                IsActiveRegion = RegionKey.Key == this.singlePatternKey.Key,
                ConfigurationProperty = ConfigurationProperties.SeparatePatternAreasInstruction,
                RegionValue = this.GetConfig(RegionKey).SeparatePatternAreasInstruction
            },
            GetValue = () => this.GetSinglePatternCurrentConfig().SeparatePatternAreasInstruction,
            SetValue = (value) =>
            {
                IConfigurationData currentConfig = this.GetSinglePatternCurrentConfig();

                // The != check keeps repeated writes of the same instruction from reporting a
                // change.
                if (currentConfig.SeparatePatternAreasInstruction != value)
                {
                    currentConfig.SeparatePatternAreasInstruction = value;
                    return true;
                }

                return false;
            }
        };

        if (sectionViewModel is not null && this.SeparatePatternAreasInstruction.SectionViewModelBase is null)
        {
            this.SeparatePatternAreasInstruction.SectionViewModelBase = sectionViewModel;
        }

        this.SeparatePatternAreasInstruction.ResetValue = this.ResetValue;
        this.SeparatePatternAreasInstruction.GetIsRegionized = this.IsRegionized;

        return this.SeparatePatternAreasInstruction;
    }

    #endregion SeparatePatternAreasInstruction

    #region NpjP

    /// <summary>
    /// Initializes the NpjPVm
    /// </summary>
    /// <param name="sectionViewModel"></param>
    /// <returns>The RegionizedConfigurationItemViewModel</returns>
    public IRegionizedConfigurationItemViewModel InitNpjPVm(SectionViewModelBase sectionViewModel)
    {
        // The key is ValueNpjP, and the configuration member ValueNpjP is a ushort read and
        // written without any range check here. The stored item is named NpjP.
        this.NpjP = new(ConfigurationProperties.ValueNpjP)
        {
            GetRegionInfo = RegionKey => new RegionItemInfo<ushort>
            {
                RegionKey = RegionKey,
                IsActiveRegion = RegionKey.Key == this.singlePatternKey.Key,
                ConfigurationProperty = ConfigurationProperties.ValueNpjP,
                RegionValue = this.GetConfig(RegionKey).ValueNpjP
            },
            GetValue = () => this.GetSinglePatternCurrentConfig().ValueNpjP,
            SetValue = (value) =>
            {
                IConfigurationData currentConfig = this.GetSinglePatternCurrentConfig();

                // Example: with 3 stored, SetValue(3) returns false; SetValue(0) stores 0 and
                // returns true, since zero is written like any other ushort.
                if (currentConfig.ValueNpjP != value)
                {
                    currentConfig.ValueNpjP = value;
                    return true;
                }

                return false;
            }
        };

        if (sectionViewModel is not null && this.NpjP.SectionViewModelBase is null)
        {
            this.NpjP.SectionViewModelBase = sectionViewModel;
        }

        this.NpjP.ResetValue = this.ResetValue;
        this.NpjP.GetIsRegionized = this.IsRegionized;

        return this.NpjP;
    }

    #endregion NpjP

    #region NpjN

    /// <summary>
    /// Initializes the NpjNVm
    /// </summary>
    /// <param name="sectionViewModel"></param>
    /// <returns>The RegionizedConfigurationItemViewModel</returns>
    public IRegionizedConfigurationItemViewModel InitNpjNVm(SectionViewModelBase sectionViewModel)
    {
        // Built like the NpjP item but under its own key ValueNpjN and member ValueNpjN. The two
        // ushort values are read and written independently.
        this.NpjN = new(ConfigurationProperties.ValueNpjN)
        {
            GetRegionInfo = RegionKey => new RegionItemInfo<ushort>
            {
                RegionKey = RegionKey,
                IsActiveRegion = RegionKey.Key == this.singlePatternKey.Key,
                ConfigurationProperty = ConfigurationProperties.ValueNpjN,
                RegionValue = this.GetConfig(RegionKey).ValueNpjN
            },
            GetValue = () => this.GetSinglePatternCurrentConfig().ValueNpjN,
            SetValue = (value) =>
            {
                IConfigurationData currentConfig = this.GetSinglePatternCurrentConfig();

                if (currentConfig.ValueNpjN != value)
                {
                    // Only ValueNpjN changes here; ValueNpjP on the same configuration is left as
                    // it was.
                    currentConfig.ValueNpjN = value;
                    return true;
                }

                return false;
            }
        };

        if (sectionViewModel is not null && this.NpjN.SectionViewModelBase is null)
        {
            this.NpjN.SectionViewModelBase = sectionViewModel;
        }

        this.NpjN.ResetValue = this.ResetValue;
        this.NpjN.GetIsRegionized = this.IsRegionized;

        return this.NpjN;
    }

    #endregion NpjN

    #region YarnLengthControlWorkingMode Knit Configuration

    /// <summary>
    /// Initializes the YarnLengthControlWorkingModeComboVm
    /// </summary>
    /// <param name="sectionViewModel"></param>
    /// <returns>The RegionizedConfigurationItemViewModel</returns>
    public IRegionizedConfigurationItemViewModel InitYarnLengthControlWorkingModeVm(SectionViewModelBase sectionViewModel)
    {
        // The key is YlcWm, while the configuration member and the region info's type argument are
        // both YarnLengthControlWorkingMode. The region values therefore have the same type that
        // GetValue returns and SetValue accepts.
        this.YarnLengthControlWorkingMode = new(ConfigurationProperties.YlcWm)
        {
            GetRegionInfo = RegionKey => new RegionItemInfo<YarnLengthControlWorkingMode>
            {
                RegionKey = RegionKey,
                IsActiveRegion = RegionKey.Key == this.singlePatternKey.Key,
                ConfigurationProperty = ConfigurationProperties.YlcWm,
                RegionValue = this.GetConfig(RegionKey).YarnLengthControlWorkingMode
            },
            GetValue = () => this.GetSinglePatternCurrentConfig().YarnLengthControlWorkingMode,
            SetValue = (value) =>
            {
                IConfigurationData currentConfig = this.GetSinglePatternCurrentConfig();

                // Only a differing YarnLengthControlWorkingMode is written; an equal value returns
                // false without touching the configuration.
                if (currentConfig.YarnLengthControlWorkingMode != value)
                {
                    currentConfig.YarnLengthControlWorkingMode = value;
                    return true;
                }

                return false;
            }
        };

        // As elsewhere, the passed section is used only if the new item has no section yet.
        if (sectionViewModel is not null && this.YarnLengthControlWorkingMode.SectionViewModelBase is null)
        {
            this.YarnLengthControlWorkingMode.SectionViewModelBase = sectionViewModel;
        }

        this.YarnLengthControlWorkingMode.ResetValue = this.ResetValue;
        this.YarnLengthControlWorkingMode.GetIsRegionized = this.IsRegionized;

        // The returned item is the one now held in YarnLengthControlWorkingMode, with all four
        // delegates and both shared members attached.
        return this.YarnLengthControlWorkingMode;
    }

    #endregion YarnLengthControlWorkingMode Knit Configuration
}
