/*
 * Builds view models that let a UI section read and edit one configuration value each, either for
 * the currently selected single pattern or, region by region, for any pattern. Every Init method
 * creates a RegionizedConfigurationItemViewModel for one property and fills in its GetRegionInfo,
 * GetValue and SetValue delegates. It then attaches the given section if the item has none and
 * hands the item this class's ResetValue and IsRegionized. The delegates run only when the item
 * calls them, so they read singlePatternKey and the pattern collection as they are at that moment,
 * not as they were when Init ran. Most items resolve their configuration through GetConfig and
 * GetSinglePatternCurrentConfig, while the YcCombineInstruction and BorderFixationBehaviour items
 * resolve it inline and treat an empty key as the collection-wide configuration.
 */
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Infrastructure;
using Phx.Components.UI.VmControls.Pattern.Configuration.Interfaces;
using Phx.Components.UI.VmControls.Pattern.Configuration.Sections;

namespace Phx.Components.UI.VmControls.Pattern.Configuration.RegionizedConfiguration;

public partial class RegionizedConfigurations : ICleanup
{

    /// <summary>
    /// Creates the KwKnitToInterspace item, stores it in the property and returns it. Calling this
    /// again replaces the stored property with a new instance whose delegates are rebuilt, so
    /// callers should bind to the instance that is returned.
    /// </summary>
    public IRegionizedConfigurationItemViewModel InitKwKnitToInterspaceVm(
        SectionViewModelBase sectionViewModel)
    {
      // GetRegionInfo describes one region for the UI. It gives the region key, flags the region
      // whose key equals the selected pattern's key as active, and reads that region's stored
      // value through GetConfig.
      KwKnitToInterspace = new RegionizedConfigurationItemViewModel<UnionKeKeyOrId>(
        ConfigurationProperties.KwKnitToInterspace)
      {
        GetRegionInfo = (regionKey) => new RegionItemInfo<UnionKeKeyOrId>
        {
          RegionKey = regionKey,
          IsActiveRegion = regionKey.Key == singlePatternKey.Key,
          ConfigurationProperty = ConfigurationProperties.KwKnitToInterspace,
          RegionValue = GetConfig(regionKey).KwKnitToInterspace
        },
        GetValue = () => GetSinglePatternCurrentConfig().KwKnitToInterspace,
        SetValue = (UnionKeKeyOrId value) =>
        {
          // The configuration is fetched when SetValue runs, so an edit goes to whichever pattern
          // singlePatternKey names at commit time, not the one selected when the item was built.
          var configuration = GetSinglePatternCurrentConfig();
          // SetValue returns true only when != reports a difference and the value was written, and
          // false for a no-op, so the item can tell a real edit from a repeated one.
          if (configuration.KwKnitToInterspace != value)
          {
            configuration.KwKnitToInterspace = value;
            return true;
          }

          return false;
        }
      };
      // The section is attached only when one is passed and the item has none yet. Passing null
      // leaves the item without a section, and a section that is already set is never overwritten.
      if (sectionViewModel != null && KwKnitToInterspace.SectionViewModelBase == null)
      {
        KwKnitToInterspace.SectionViewModelBase = sectionViewModel;
      }
      // Every item built in this file shares this class's ResetValue and IsRegionized, so reset
      // behaviour and the regionized check stay consistent across all of them.
      KwKnitToInterspace.ResetValue = this.ResetValue;
      KwKnitToInterspace.GetIsRegionized = this.IsRegionized;
      return KwKnitToInterspace;
    }

    /// <summary>
    /// Builds the YgForOpenNeckKe item in the same way as the KwKnitToInterspace item:
    /// UnionKeKeyOrId-valued, with region values from GetConfig and current values from
    /// GetSinglePatternCurrentConfig.
    /// </summary>
    public IRegionizedConfigurationItemViewModel InitYgForOpenNeckKeVm(
        SectionViewModelBase sectionViewModel)
    {
      YgForOpenNeckKe = new RegionizedConfigurationItemViewModel<UnionKeKeyOrId>(
        ConfigurationProperties.YgForOpenNeckKe)
      {
        GetRegionInfo = (regionKey) => new RegionItemInfo<UnionKeKeyOrId>
        {
          RegionKey = regionKey,
          IsActiveRegion = regionKey.Key == singlePatternKey.Key,
          ConfigurationProperty = ConfigurationProperties.YgForOpenNeckKe,
          RegionValue = GetConfig(regionKey).YgForOpenNeckKe
        },
        GetValue = () => GetSinglePatternCurrentConfig().YgForOpenNeckKe,
        SetValue = (UnionKeKeyOrId value) =>
        {
          var configuration = GetSinglePatternCurrentConfig();
          // Because of this check, writing the value the configuration already holds leaves it
          // untouched and reports false.
          if (configuration.YgForOpenNeckKe != value)
          {
            configuration.YgForOpenNeckKe = value;
            return true;
          }

          return false;
        }
      };
      if (sectionViewModel != null && YgForOpenNeckKe.SectionViewModelBase == null)
      {
        YgForOpenNeckKe.SectionViewModelBase = sectionViewModel;
      }
      YgForOpenNeckKe.ResetValue = this.ResetValue;
      YgForOpenNeckKe.GetIsRegionized = this.IsRegionized;
      return YgForOpenNeckKe;
    }

    /// <summary>
    /// Builds the KnitYgHomeKe item, again UnionKeKeyOrId-valued. Its region rows can show other
    /// patterns' values while GetValue and SetValue touch only the selected pattern's
    /// configuration.
    /// </summary>
    public IRegionizedConfigurationItemViewModel InitKnitYgHomeKeVm(
        SectionViewModelBase sectionViewModel)
    {
      KnitYgHomeKe = new RegionizedConfigurationItemViewModel<UnionKeKeyOrId>(
        ConfigurationProperties.KnitYgHomeKe)
      {
        GetRegionInfo = (regionKey) => new RegionItemInfo<UnionKeKeyOrId>
        {
          RegionKey = regionKey,
          IsActiveRegion = regionKey.Key == singlePatternKey.Key,
          ConfigurationProperty = ConfigurationProperties.KnitYgHomeKe,
          RegionValue = GetConfig(regionKey).KnitYgHomeKe
        },
        GetValue = () => GetSinglePatternCurrentConfig().KnitYgHomeKe,
        SetValue = (UnionKeKeyOrId value) =>
        {
          var configuration = GetSinglePatternCurrentConfig();
          // A changed value is written straight into the configuration object returned by
          // GetSinglePatternCurrentConfig, with no copy in between.
          if (configuration.KnitYgHomeKe != value)
          {
            configuration.KnitYgHomeKe = value;
            return true;
          }

          return false;
        }
      };
      if (sectionViewModel != null && KnitYgHomeKe.SectionViewModelBase == null)
      {
        KnitYgHomeKe.SectionViewModelBase = sectionViewModel;
      }
      KnitYgHomeKe.ResetValue = this.ResetValue;
      KnitYgHomeKe.GetIsRegionized = this.IsRegionized;
      return KnitYgHomeKe;
    }

    /// <summary>
    /// Builds the string-valued FurtherCommands item. Region and current values come from the same
    /// helper pair as the items above.
    /// </summary>
    public IRegionizedConfigurationItemViewModel InitFurtherCommandsVm(
        SectionViewModelBase sectionViewModel)
    {
      FurtherCommands = new RegionizedConfigurationItemViewModel<string>(
        ConfigurationProperties.FurtherCommands)
      {
        GetRegionInfo = (regionKey) => new RegionItemInfo<string>
        {
          RegionKey = regionKey,
          IsActiveRegion = regionKey.Key == singlePatternKey.Key,
          ConfigurationProperty = ConfigurationProperties.FurtherCommands,
          RegionValue = GetConfig(regionKey).FurtherCommands
        },
        GetValue = () => GetSinglePatternCurrentConfig().FurtherCommands,
        SetValue = (string value) =>
        {
          var configuration = GetSinglePatternCurrentConfig();
          // For strings, != compares content, so a different string instance with the same
          // characters counts as unchanged and returns false. Null versus an empty string counts
          // as a change and returns true.
          if (configuration.FurtherCommands != value)
          {
            configuration.FurtherCommands = value;
            return true;
          }

          return false;
        }
      };
      if (sectionViewModel != null && FurtherCommands.SectionViewModelBase == null)
      {
        FurtherCommands.SectionViewModelBase = sectionViewModel;
      }
      FurtherCommands.ResetValue = this.ResetValue;
      FurtherCommands.GetIsRegionized = this.IsRegionized;
      return FurtherCommands;
    }

    /// <summary>
    /// Builds the string-valued MessageTextMcStop item in the same shape as FurtherCommands.
    /// </summary>
    public IRegionizedConfigurationItemViewModel InitMessageTextMcStopVm(
        SectionViewModelBase sectionViewModel)
    {
      MessageTextMcStop = new RegionizedConfigurationItemViewModel<string>(
        ConfigurationProperties.MessageTextMcStop)
      {
        GetRegionInfo = (regionKey) => new RegionItemInfo<string>
        {
          RegionKey = regionKey,
          IsActiveRegion = regionKey.Key == singlePatternKey.Key,
          ConfigurationProperty = ConfigurationProperties.MessageTextMcStop,
          RegionValue = GetConfig(regionKey).MessageTextMcStop
        },
        GetValue = () => GetSinglePatternCurrentConfig().MessageTextMcStop,
        SetValue = (string value) =>
        {
          var configuration = GetSinglePatternCurrentConfig();
          // Equal text leaves the configuration alone and reports false, so retyping the same
          // message is not treated as an edit.
          if (configuration.MessageTextMcStop != value)
          {
            configuration.MessageTextMcStop = value;
            return true;
          }

          return false;
        }
      };
      if (sectionViewModel != null && MessageTextMcStop.SectionViewModelBase == null)
      {
        MessageTextMcStop.SectionViewModelBase = sectionViewModel;
      }
      MessageTextMcStop.ResetValue = this.ResetValue;
      MessageTextMcStop.GetIsRegionized = this.IsRegionized;
      return MessageTextMcStop;
    }

    /// <summary>
    /// Builds a bool item. The identifier passed to the item and reported in region info is
    /// ConfigurationProperties.S0YBeforeMcStop, while values are read from and written to
    /// DoS0YBeforeMcStop on the configuration.
    /// </summary>
    public IRegionizedConfigurationItemViewModel InitDoS0YBeforeMcStopVm(
        SectionViewModelBase sectionViewModel)
    {
      DoS0YBeforeMcStop = new RegionizedConfigurationItemViewModel<bool>(
        ConfigurationProperties.S0YBeforeMcStop)
      {
        GetRegionInfo = (regionKey) => new RegionItemInfo<bool>
        {
          RegionKey = regionKey,
          IsActiveRegion = regionKey.Key == singlePatternKey.Key,
          ConfigurationProperty = ConfigurationProperties.S0YBeforeMcStop,
          RegionValue = GetConfig(regionKey).DoS0YBeforeMcStop
        },
        GetValue = () => GetSinglePatternCurrentConfig().DoS0YBeforeMcStop,
        SetValue = (bool value) =>
        {
          var configuration = GetSinglePatternCurrentConfig();
          // For a bool, SetValue returns true only on a flip. Storing true over false returns
          // true, and storing true again returns false.
          if (configuration.DoS0YBeforeMcStop != value)
          {
            configuration.DoS0YBeforeMcStop = value;
            return true;
          }

          return false;
        }
      };
      if (sectionViewModel != null && DoS0YBeforeMcStop.SectionViewModelBase == null)
      {
        DoS0YBeforeMcStop.SectionViewModelBase = sectionViewModel;
      }
      DoS0YBeforeMcStop.ResetValue = this.ResetValue;
      DoS0YBeforeMcStop.GetIsRegionized = this.IsRegionized;
      return DoS0YBeforeMcStop;
    }

    /// <summary>
    /// Builds a bool item whose identifier is ConfigurationProperties.S0YOnMcStart, backed by
    /// DoS0YOnMcStart on the configuration.
    /// </summary>
    public IRegionizedConfigurationItemViewModel InitDoS0YOnMcStartVm(
        SectionViewModelBase sectionViewModel)
    {
      DoS0YOnMcStart = new RegionizedConfigurationItemViewModel<bool>(
        ConfigurationProperties.S0YOnMcStart)
      {
        GetRegionInfo = (regionKey) => new RegionItemInfo<bool>
        {
          RegionKey = regionKey,
          IsActiveRegion = regionKey.Key == singlePatternKey.Key,
          ConfigurationProperty = ConfigurationProperties.S0YOnMcStart,
          RegionValue = GetConfig(regionKey).DoS0YOnMcStart
        },
        GetValue = () => GetSinglePatternCurrentConfig().DoS0YOnMcStart,
        SetValue = (bool value) =>
        {
          var configuration = GetSinglePatternCurrentConfig();
          // The same flip-only change detection applies here as in the DoS0YBeforeMcStop item.
          if (configuration.DoS0YOnMcStart != value)
          {
            configuration.DoS0YOnMcStart = value;
            return true;
          }

          return false;
        }
      };
      if (sectionViewModel != null && DoS0YOnMcStart.SectionViewModelBase == null)
      {
        DoS0YOnMcStart.SectionViewModelBase = sectionViewModel;
      }
      DoS0YOnMcStart.ResetValue = this.ResetValue;
      DoS0YOnMcStart.GetIsRegionized = this.IsRegionized;
      return DoS0YOnMcStart;
    }

    /// <summary>
    /// Builds the YcCombineKind item. Unlike most items here, it locates its configuration inline:
    /// an empty key means the pattern collection's shared PatternConfiguration, and any other key
    /// means a single pattern.
    /// </summary>
    public IRegionizedConfigurationItemViewModel InitYcCombineInstructionVm(
        SectionViewModelBase sectionViewModel)
    {
      YcCombineInstruction = new RegionizedConfigurationItemViewModel<YcCombineKind>(
        ConfigurationProperties.YcCombineInstruction)
      {
        GetRegionInfo = (regionKey) =>
        {
          // RegionValue is left out of the initializer because the configuration that supplies it
          // depends on whether regionKey is empty.
          var info = new RegionItemInfo<YcCombineKind>
          {
            RegionKey = regionKey,
            IsActiveRegion = regionKey.Key == singlePatternKey.Key,
            ConfigurationProperty = ConfigurationProperties.YcCombineInstruction
          };
          // A non-empty region key selects the single pattern with the same Key. First throws
          // InvalidOperationException if AllSinglePatternCollection has no match, so region keys
          // must come from that collection.
          if (regionKey.Key != Key16.Empty.Key)
          {
            info.RegionValue = PatternCollectionViewModel.AllSinglePatternCollection
              .First(m => m.Key.Key == regionKey.Key)
              .Configuration.YcCombineInstruction;
          }
          else
          {
            // With an empty key, for example Key16.Empty as the region, the value is the
            // collection-wide setting. That row is also flagged active when singlePatternKey is
            // empty.
            info.RegionValue = PatternCollectionViewModel.PatternCollection.PatternConfiguration.YcCombineInstruction;
          }
          return info;
        },
        GetValue = () =>
          singlePatternKey.Key == Key16.Empty.Key ? 
          PatternCollectionViewModel.PatternCollection.PatternConfiguration.YcCombineInstruction :
          PatternCollectionViewModel.AllSinglePatternCollection
            .First(m => m.Key.Key == singlePatternKey.Key)
            .Configuration.YcCombineInstruction,
        SetValue = value =>
        {
          // Resolves the configuration the same way GetValue does. With singlePatternKey empty,
          // the edit lands in the collection-wide configuration. Otherwise it lands in the
          // matching single pattern's configuration, and First throws if the selected key is not
          // in the collection.
          var configuration = singlePatternKey.Key == Key16.Empty.Key
            ? PatternCollectionViewModel.PatternCollection.PatternConfiguration
            : PatternCollectionViewModel.AllSinglePatternCollection
              .First(m => m.Key.Key == singlePatternKey.Key)
              .Configuration;
          // A changed value is written to whichever configuration was resolved above, and true is
          // returned. An equal value returns false without writing.
          if (configuration.YcCombineInstruction != value)
          {
            configuration.YcCombineInstruction = value;
            return true;
          }

          return false;
        }
      };
      // The section, reset and regionized wiring is identical to the other items, even though
      // value lookup here does not go through the shared helpers.
      if (sectionViewModel != null && YcCombineInstruction.SectionViewModelBase == null)
      {
        YcCombineInstruction.SectionViewModelBase = sectionViewModel;
      }
      YcCombineInstruction.ResetValue = this.ResetValue;
      YcCombineInstruction.GetIsRegionized = this.IsRegionized;
      return YcCombineInstruction;
    }

    /// <summary>
    /// Builds the ushort AdditionalDistanceForYcCorrection item. Because the delegates take ushort,
    /// any value that reaches SetValue already lies between 0 and 65535.
    /// </summary>
    public IRegionizedConfigurationItemViewModel InitAdditionalDistanceForYcCorrectionVm(
        SectionViewModelBase sectionViewModel)
    {
      AdditionalDistanceForYcCorrection = new RegionizedConfigurationItemViewModel<ushort>(
        ConfigurationProperties.AdditionalDistanceForYcCorrection)
      {
        GetRegionInfo = (regionKey) => new RegionItemInfo<ushort>
        {
          RegionKey = regionKey,
          IsActiveRegion = regionKey.Key == singlePatternKey.Key,
          ConfigurationProperty = ConfigurationProperties.AdditionalDistanceForYcCorrection,
          RegionValue = GetConfig(regionKey).AdditionalDistanceForYcCorrection
        },
        GetValue = () => GetSinglePatternCurrentConfig().AdditionalDistanceForYcCorrection,
        SetValue = (ushort value) =>
        {
          var configuration = GetSinglePatternCurrentConfig();
          // Numeric comparison: storing 5 over 5 returns false, and storing 6 over 5 writes it and
          // returns true.
          if (configuration.AdditionalDistanceForYcCorrection != value)
          {
            configuration.AdditionalDistanceForYcCorrection = value;
            return true;
          }

          return false;
        }
      };
      if (sectionViewModel != null && AdditionalDistanceForYcCorrection.SectionViewModelBase == null)
      {
        AdditionalDistanceForYcCorrection.SectionViewModelBase = sectionViewModel;
      }
      AdditionalDistanceForYcCorrection.ResetValue = this.ResetValue;
      AdditionalDistanceForYcCorrection.GetIsRegionized = this.IsRegionized;
      return AdditionalDistanceForYcCorrection;
    }

    /// <summary>
    /// Builds the bool IsBorderFixationForMultipleYarnCarriersPerRow item, backed through GetConfig
    /// and GetSinglePatternCurrentConfig.
    /// </summary>
    public IRegionizedConfigurationItemViewModel InitIsBorderFixationForMultipleYarnCarriersPerRowVm(
        SectionViewModelBase sectionViewModel)
    {
      IsBorderFixationForMultipleYarnCarriersPerRow = new RegionizedConfigurationItemViewModel<bool>(
        ConfigurationProperties.IsBorderFixationForMultipleYarnCarriersPerRow)
      {
        GetRegionInfo = (regionKey) => new RegionItemInfo<bool>
        {
          RegionKey = regionKey,
          IsActiveRegion = regionKey.Key == singlePatternKey.Key,
          ConfigurationProperty = ConfigurationProperties.IsBorderFixationForMultipleYarnCarriersPerRow,
          RegionValue = GetConfig(regionKey).IsBorderFixationForMultipleYarnCarriersPerRow
        },
        GetValue = () => GetSinglePatternCurrentConfig().IsBorderFixationForMultipleYarnCarriersPerRow,
        SetValue = (bool value) =>
        {
          var configuration = GetSinglePatternCurrentConfig();
          // Returns true only when the stored flag actually flips.
          if (configuration.IsBorderFixationForMultipleYarnCarriersPerRow != value)
          {
            configuration.IsBorderFixationForMultipleYarnCarriersPerRow = value;
            return true;
          }

          return false;
        }
      };
      if (sectionViewModel != null && IsBorderFixationForMultipleYarnCarriersPerRow.SectionViewModelBase == null)
      {
        IsBorderFixationForMultipleYarnCarriersPerRow.SectionViewModelBase = sectionViewModel;
      }
      IsBorderFixationForMultipleYarnCarriersPerRow.ResetValue = this.ResetValue;
      IsBorderFixationForMultipleYarnCarriersPerRow.GetIsRegionized = this.IsRegionized;
      return IsBorderFixationForMultipleYarnCarriersPerRow;
    }

    /// <summary>
    /// Builds the ushort BorderFixationDistance item, which is bounded to 0 through 65535 by its
    /// type just like AdditionalDistanceForYcCorrection.
    /// </summary>
    public IRegionizedConfigurationItemViewModel InitBorderFixationDistanceVm(
        SectionViewModelBase sectionViewModel)
    {
      BorderFixationDistance = new RegionizedConfigurationItemViewModel<ushort>(
        ConfigurationProperties.BorderFixationDistance)
      {
        GetRegionInfo = (regionKey) => new RegionItemInfo<ushort>
        {
          RegionKey = regionKey,
          IsActiveRegion = regionKey.Key == singlePatternKey.Key,
          ConfigurationProperty = ConfigurationProperties.BorderFixationDistance,
          RegionValue = GetConfig(regionKey).BorderFixationDistance
        },
        GetValue = () => GetSinglePatternCurrentConfig().BorderFixationDistance,
        SetValue = (ushort value) =>
        {
          var configuration = GetSinglePatternCurrentConfig();
          // Change detection is a plain numeric comparison against the selected pattern's stored
          // distance.
          if (configuration.BorderFixationDistance != value)
          {
            configuration.BorderFixationDistance = value;
            return true;
          }

          return false;
        }
      };
      if (sectionViewModel != null && BorderFixationDistance.SectionViewModelBase == null)
      {
        BorderFixationDistance.SectionViewModelBase = sectionViewModel;
      }
      BorderFixationDistance.ResetValue = this.ResetValue;
      BorderFixationDistance.GetIsRegionized = this.IsRegionized;
      return BorderFixationDistance;
    }

    /// <summary>
    /// Builds the BorderFixationBehaviourKind item. Like YcCombineInstruction, it resolves the
    /// configuration inline instead of through GetConfig and GetSinglePatternCurrentConfig.
    /// </summary>
    public IRegionizedConfigurationItemViewModel InitBorderFixationBehaviourVm(
        SectionViewModelBase sectionViewModel)
    {
      BorderFixationBehaviour = new RegionizedConfigurationItemViewModel<BorderFixationBehaviourKind>(
        ConfigurationProperties.BorderFixationBehaviour)
      {
        GetRegionInfo = (regionKey) =>
        {
          // RegionValue is assigned after construction because its source depends on whether the
          // region key is empty.
          var info = new RegionItemInfo<BorderFixationBehaviourKind>
          {
            RegionKey = regionKey,
            IsActiveRegion = regionKey.Key == singlePatternKey.Key,
            ConfigurationProperty = ConfigurationProperties.BorderFixationBehaviour
          };
          // A non-empty key reads the matching single pattern's setting. First throws if no
          // pattern in AllSinglePatternCollection has that key.
          if (regionKey.Key != Key16.Empty.Key)
          {
            info.RegionValue = PatternCollectionViewModel.AllSinglePatternCollection
              .First(m => m.Key.Key == regionKey.Key)
              .Configuration.BorderFixationBehaviour;
          }
          else
          {
            // An empty key reads the collection-wide BorderFixationBehaviour from the pattern
            // collection's shared configuration.
            info.RegionValue = PatternCollectionViewModel.PatternCollection.PatternConfiguration.BorderFixationBehaviour;
          }
          return info;
        },
        GetValue = () =>
          singlePatternKey.Key == Key16.Empty.Key ? 
          PatternCollectionViewModel.PatternCollection.PatternConfiguration.BorderFixationBehaviour :
          PatternCollectionViewModel.AllSinglePatternCollection
            .First(m => m.Key.Key == singlePatternKey.Key)
            .Configuration.BorderFixationBehaviour,
        SetValue = value =>
        {
          // The empty selected key routes edits to the collection-wide configuration. Any other
          // key routes them to the first single pattern whose Key matches, and First throws when
          // none does.
          var configuration = singlePatternKey.Key == Key16.Empty.Key
            ? PatternCollectionViewModel.PatternCollection.PatternConfiguration
            : PatternCollectionViewModel.AllSinglePatternCollection
              .First(m => m.Key.Key == singlePatternKey.Key)
              .Configuration;
          // An unchanged enum value is not rewritten and SetValue reports false.
          if (configuration.BorderFixationBehaviour != value)
          {
            configuration.BorderFixationBehaviour = value;
            return true;
          }

          return false;
        }
      };
      if (sectionViewModel != null && BorderFixationBehaviour.SectionViewModelBase == null)
      {
        BorderFixationBehaviour.SectionViewModelBase = sectionViewModel;
      }
      // The item gets the same shared reset and regionized checks as every other item before it is
      // stored and returned.
      BorderFixationBehaviour.ResetValue = this.ResetValue;
      BorderFixationBehaviour.GetIsRegionized = this.IsRegionized;
      return BorderFixationBehaviour;
    }

}
