/*
 * Builds the view-model items for a set of regionized pattern configuration settings and stores
 * each in a property of RegionizedConfigurations. Each InitXxxVm method creates one item tied to a
 * ConfigurationProperties key and gives it lambdas. One lambda reads the value for any region key
 * through GetConfig, and two others read and write the current single-pattern config through
 * GetSinglePatternCurrentConfig. The item is then linked to the caller's section view model and to
 * this class's ResetValue and IsRegionized members. The lambdas capture this and run at call time,
 * so they always act on whatever config is current at that moment. The two protection-row items
 * use SubstituteProperty keys and get only the reset and regionized hooks.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.Config.Interfaces;
using Phx.Components.Infrastructure;
using Phx.Components.Infrastructure.Logging;
using Phx.Components.UI.VmControls.Pattern.Configuration.Helper;
using Phx.Components.UI.VmControls.Pattern.Configuration.Interfaces;
using Phx.Components.UI.VmControls.Pattern.Configuration.Sections;
using Dalranix.Cps.Framework.Infrastructure;

namespace Phx.Components.UI.VmControls.Pattern.Configuration.RegionizedConfiguration
{
    public partial class RegionizedConfigurations : ICleanup
    {
        /// <summary>
        /// Creates the string item for YarnLengthControlWorkingModeDescription and stores it in
        /// that property, replacing any earlier item. A caller holding an older instance keeps it,
        /// and its lambdas still work because they close over this class rather than over a config
        /// object. Passing null for sectionViewModel is allowed; the item is then left without a
        /// section.
        /// </summary>
        public IRegionizedConfigurationItemViewModel InitYarnLengthControlWorkingModeDescriptionVm(SectionViewModelBase sectionViewModel)
        {
            // The same ConfigurationProperties key is given to the constructor and to every
            // RegionItemInfo built by GetRegionInfo. If the key is changed in one place it must be
            // changed in the other, or the per-region rows will report a different property than
            // the item.
            YarnLengthControlWorkingModeDescription = new RegionizedConfigurationItemViewModel<string>(ConfigurationProperties.YlcWmD)
            {
                GetRegionInfo = (regionKey) => new RegionItemInfo<string>
                {
                    RegionKey = regionKey,
                    IsActiveRegion = regionKey.Key == singlePatternKey.Key,
                    ConfigurationProperty = ConfigurationProperties.YlcWmD,
                    RegionValue = GetConfig(regionKey).YarnLengthControlWorkingModeDescription,
                },
                GetValue = () => GetSinglePatternCurrentConfig().YarnLengthControlWorkingModeDescription,
                SetValue = (value) =>
                {
                    // The config is fetched on every call rather than captured when the item is
                    // built. An edit therefore lands in the single-pattern config that is current
                    // when SetValue runs, even if that config has changed since the item was
                    // created.
                    var config = GetSinglePatternCurrentConfig();
                    // For strings, != compares contents, so writing an equal but separate string
                    // instance counts as no change. A null argument against a non-null current
                    // value counts as a change and stores null.
                    if (config.YarnLengthControlWorkingModeDescription != value)
                    {
                        config.YarnLengthControlWorkingModeDescription = value;
                        // Returning true tells the item that the config really changed. An equal
                        // value falls through to false and leaves the config untouched.
                        return true;
                    }

                    return false;
                },
            };

            // The section is attached only when one was supplied and the item has none yet. A null
            // argument never overwrites a section the item already has.
            if (sectionViewModel != null && YarnLengthControlWorkingModeDescription.SectionViewModelBase == null)
            {
                YarnLengthControlWorkingModeDescription.SectionViewModelBase = sectionViewModel;
            }

            // ResetValue and IsRegionized are bound as method-group delegates on this instance.
            // Every item built in this file shares the same two handlers and tells them apart only
            // by its own property key.
            YarnLengthControlWorkingModeDescription.ResetValue = this.ResetValue;
            YarnLengthControlWorkingModeDescription.GetIsRegionized = this.IsRegionized;
            // The returned reference is the same object now held by the property, so the caller
            // and this class see one instance.
            return YarnLengthControlWorkingModeDescription;
        }

        /// <summary>
        /// Same pattern as the description item, for a short value. Example: if the current config
        /// holds 5 and SetValue(5) arrives, the comparison is false and the method returns false
        /// with nothing written. SetValue(-3) stores -3 and returns true, and the full signed
        /// 16-bit range is accepted unchecked.
        /// </summary>
        public IRegionizedConfigurationItemViewModel InitYarnLengthControlCorrectionAllWheelsVm(SectionViewModelBase sectionViewModel)
        {
            // GetRegionInfo marks a region active when its Key equals singlePatternKey.Key. It
            // compares the Key members, not the key objects themselves, so two distinct key
            // instances with equal Key values both count as the active region.
            YarnLengthControlCorrectionAllWheels = new RegionizedConfigurationItemViewModel<short>(ConfigurationProperties.YlcCw)
            {
                GetRegionInfo = (regionKey) => new RegionItemInfo<short>
                {
                    RegionKey = regionKey,
                    IsActiveRegion = regionKey.Key == singlePatternKey.Key,
                    ConfigurationProperty = ConfigurationProperties.YlcCw,
                    RegionValue = GetConfig(regionKey).YarnLengthControlCorrectionAllWheels,
                },
                GetValue = () => GetSinglePatternCurrentConfig().YarnLengthControlCorrectionAllWheels,
                SetValue = (value) =>
                {
                    var config = GetSinglePatternCurrentConfig();
                    // The comparison reads the live config just fetched, not a cached copy. Two
                    // quick writes of the same value therefore report true only once.
                    if (config.YarnLengthControlCorrectionAllWheels != value)
                    {
                        config.YarnLengthControlCorrectionAllWheels = value;
                        return true;
                    }

                    return false;
                },
            };

            // Attaching the section is optional; with a null sectionViewModel the item still works
            // for reading and writing values.
            if (sectionViewModel != null && YarnLengthControlCorrectionAllWheels.SectionViewModelBase == null)
            {
                YarnLengthControlCorrectionAllWheels.SectionViewModelBase = sectionViewModel;
            }

            YarnLengthControlCorrectionAllWheels.ResetValue = this.ResetValue;
            YarnLengthControlCorrectionAllWheels.GetIsRegionized = this.IsRegionized;
            return YarnLengthControlCorrectionAllWheels;
        }

        /// <summary>
        /// Creates the string description item that pairs with the correction value built above. It
        /// works the same way as the working-mode description: equal strings report no change, and
        /// the value is read from the current single-pattern config.
        /// </summary>
        public IRegionizedConfigurationItemViewModel InitYarnLengthControlCorrectionAllWheelsDescriptionVm(SectionViewModelBase sectionViewModel)
        {
            YarnLengthControlCorrectionAllWheelsDescription = new RegionizedConfigurationItemViewModel<string>(ConfigurationProperties.YlcCwD)
            {
                GetRegionInfo = (regionKey) => new RegionItemInfo<string>
                {
                    RegionKey = regionKey,
                    IsActiveRegion = regionKey.Key == singlePatternKey.Key,
                    ConfigurationProperty = ConfigurationProperties.YlcCwD,
                    RegionValue = GetConfig(regionKey).YarnLengthControlCorrectionAllWheelsDescription,
                },
                GetValue = () => GetSinglePatternCurrentConfig().YarnLengthControlCorrectionAllWheelsDescription,
                SetValue = (value) =>
                {
                    var config = GetSinglePatternCurrentConfig();
                    if (config.YarnLengthControlCorrectionAllWheelsDescription != value)
                    {
                        config.YarnLengthControlCorrectionAllWheelsDescription = value;
                        return true;
                    }

                    return false;
                },
            };

            // Same guard as the other items: only a non-null section is attached, and only to an
            // item that has no section yet.
            if (sectionViewModel != null && YarnLengthControlCorrectionAllWheelsDescription.SectionViewModelBase == null)
            {
                YarnLengthControlCorrectionAllWheelsDescription.SectionViewModelBase = sectionViewModel;
            }

            YarnLengthControlCorrectionAllWheelsDescription.ResetValue = this.ResetValue;
            YarnLengthControlCorrectionAllWheelsDescription.GetIsRegionized = this.IsRegionized;
            return YarnLengthControlCorrectionAllWheelsDescription;
        }

        /// <summary>
        /// Creates a ushort item, so the value can never be negative. For example, SetValue(0) on a
        /// config already holding 0 returns false, while SetValue(65535) stores the maximum and
        /// returns true. No range beyond the type's own is enforced here.
        /// </summary>
        public IRegionizedConfigurationItemViewModel InitYarnLengthControlMaxDeviationPerRowVm(SectionViewModelBase sectionViewModel)
        {
            // RegionValue is read from GetConfig(regionKey) each time GetRegionInfo runs. The
            // per-region display therefore reflects that region's config at query time, while
            // GetValue always reads the single-pattern config.
            YarnLengthControlMaxDeviationPerRow = new RegionizedConfigurationItemViewModel<ushort>(ConfigurationProperties.YlcMdr)
            {
                GetRegionInfo = (regionKey) => new RegionItemInfo<ushort>
                {
                    RegionKey = regionKey,
                    IsActiveRegion = regionKey.Key == singlePatternKey.Key,
                    ConfigurationProperty = ConfigurationProperties.YlcMdr,
                    RegionValue = GetConfig(regionKey).YarnLengthControlMaxDeviationPerRow,
                },
                GetValue = () => GetSinglePatternCurrentConfig().YarnLengthControlMaxDeviationPerRow,
                SetValue = (value) =>
                {
                    var config = GetSinglePatternCurrentConfig();
                    if (config.YarnLengthControlMaxDeviationPerRow != value)
                    {
                        config.YarnLengthControlMaxDeviationPerRow = value;
                        return true;
                    }

                    return false;
                },
            };

            if (sectionViewModel != null && YarnLengthControlMaxDeviationPerRow.SectionViewModelBase == null)
            {
                YarnLengthControlMaxDeviationPerRow.SectionViewModelBase = sectionViewModel;
            }

            YarnLengthControlMaxDeviationPerRow.ResetValue = this.ResetValue;
            YarnLengthControlMaxDeviationPerRow.GetIsRegionized = this.IsRegionized;
            return YarnLengthControlMaxDeviationPerRow;
        }

        /// <summary>
        /// Creates the description item matching the ushort deviation value. Its key, YlcMdrD,
        /// differs from the value item's key YlcMdr, so each one gets separate reset and regionized
        /// handling.
        /// </summary>
        public IRegionizedConfigurationItemViewModel InitYarnLengthControlMaxDeviationPerRowDescriptionVm(SectionViewModelBase sectionViewModel)
        {
            YarnLengthControlMaxDeviationPerRowDescription = new RegionizedConfigurationItemViewModel<string>(ConfigurationProperties.YlcMdrD)
            {
                GetRegionInfo = (regionKey) => new RegionItemInfo<string>
                {
                    RegionKey = regionKey,
                    IsActiveRegion = regionKey.Key == singlePatternKey.Key,
                    ConfigurationProperty = ConfigurationProperties.YlcMdrD,
                    RegionValue = GetConfig(regionKey).YarnLengthControlMaxDeviationPerRowDescription,
                },
                GetValue = () => GetSinglePatternCurrentConfig().YarnLengthControlMaxDeviationPerRowDescription,
                SetValue = (value) =>
                {
                    var config = GetSinglePatternCurrentConfig();
                    if (config.YarnLengthControlMaxDeviationPerRowDescription != value)
                    {
                        config.YarnLengthControlMaxDeviationPerRowDescription = value;
                        return true;
                    }

                    return false;
                },
            };

            if (sectionViewModel != null && YarnLengthControlMaxDeviationPerRowDescription.SectionViewModelBase == null)
            {
                YarnLengthControlMaxDeviationPerRowDescription.SectionViewModelBase = sectionViewModel;
            }

            // The reset and regionized hooks are wired after the optional section assignment.
            // Neither step reads the other, so their order has no effect.
            YarnLengthControlMaxDeviationPerRowDescription.ResetValue = this.ResetValue;
            YarnLengthControlMaxDeviationPerRowDescription.GetIsRegionized = this.IsRegionized;
            return YarnLengthControlMaxDeviationPerRowDescription;
        }

        /// <summary>
        /// Creates a short item whose value is read and written on
        /// YarnLengthControlCorrectionOriginal of the current single-pattern config.
        /// </summary>
        public IRegionizedConfigurationItemViewModel InitYarnLengthControlCorrectionOriginalVm(SectionViewModelBase sectionViewModel)
        {
            YarnLengthControlCorrectionOriginal = new RegionizedConfigurationItemViewModel<short>(ConfigurationProperties.YlcCo)
            {
                GetRegionInfo = (regionKey) => new RegionItemInfo<short>
                {
                    RegionKey = regionKey,
                    IsActiveRegion = regionKey.Key == singlePatternKey.Key,
                    ConfigurationProperty = ConfigurationProperties.YlcCo,
                    RegionValue = GetConfig(regionKey).YarnLengthControlCorrectionOriginal,
                },
                GetValue = () => GetSinglePatternCurrentConfig().YarnLengthControlCorrectionOriginal,
                SetValue = (value) =>
                {
                    var config = GetSinglePatternCurrentConfig();
                    // Returning false for an unchanged value keeps SetValue idempotent: writing
                    // what is already there never reports a change.
                    if (config.YarnLengthControlCorrectionOriginal != value)
                    {
                        config.YarnLengthControlCorrectionOriginal = value;
                        return true;
                    }

                    return false;
                },
            };

            if (sectionViewModel != null && YarnLengthControlCorrectionOriginal.SectionViewModelBase == null)
            {
                YarnLengthControlCorrectionOriginal.SectionViewModelBase = sectionViewModel;
            }

            YarnLengthControlCorrectionOriginal.ResetValue = this.ResetValue;
            YarnLengthControlCorrectionOriginal.GetIsRegionized = this.IsRegionized;
            return YarnLengthControlCorrectionOriginal;
        }

        /// <summary>
        /// Creates the string description item that pairs with YarnLengthControlCorrectionOriginal,
        /// keyed by YlcCoD.
        /// </summary>
        public IRegionizedConfigurationItemViewModel InitYarnLengthControlCorrectionOriginalDescriptionVm(SectionViewModelBase sectionViewModel)
        {
            YarnLengthControlCorrectionOriginalDescription = new RegionizedConfigurationItemViewModel<string>(ConfigurationProperties.YlcCoD)
            {
                GetRegionInfo = (regionKey) => new RegionItemInfo<string>
                {
                    RegionKey = regionKey,
                    IsActiveRegion = regionKey.Key == singlePatternKey.Key,
                    ConfigurationProperty = ConfigurationProperties.YlcCoD,
                    RegionValue = GetConfig(regionKey).YarnLengthControlCorrectionOriginalDescription,
                },
                GetValue = () => GetSinglePatternCurrentConfig().YarnLengthControlCorrectionOriginalDescription,
                SetValue = (value) =>
                {
                    var config = GetSinglePatternCurrentConfig();
                    if (config.YarnLengthControlCorrectionOriginalDescription != value)
                    {
                        config.YarnLengthControlCorrectionOriginalDescription = value;
                        return true;
                    }

                    return false;
                },
            };

            if (sectionViewModel != null && YarnLengthControlCorrectionOriginalDescription.SectionViewModelBase == null)
            {
                YarnLengthControlCorrectionOriginalDescription.SectionViewModelBase = sectionViewModel;
            }

            YarnLengthControlCorrectionOriginalDescription.ResetValue = this.ResetValue;
            YarnLengthControlCorrectionOriginalDescription.GetIsRegionized = this.IsRegionized;
            return YarnLengthControlCorrectionOriginalDescription;
        }

        /// <summary>
        /// Creates a short item keyed by YlcMdo. It reads and writes
        /// YarnLengthControlMinDistanceOriginal in the current single-pattern config and reads the
        /// same member per region through GetConfig.
        /// </summary>
        public IRegionizedConfigurationItemViewModel InitYarnLengthControlMinDistanceOriginalVm(SectionViewModelBase sectionViewModel)
        {
            YarnLengthControlMinDistanceOriginal = new RegionizedConfigurationItemViewModel<short>(ConfigurationProperties.YlcMdo)
            {
                GetRegionInfo = (regionKey) => new RegionItemInfo<short>
                {
                    RegionKey = regionKey,
                    IsActiveRegion = regionKey.Key == singlePatternKey.Key,
                    ConfigurationProperty = ConfigurationProperties.YlcMdo,
                    RegionValue = GetConfig(regionKey).YarnLengthControlMinDistanceOriginal,
                },
                GetValue = () => GetSinglePatternCurrentConfig().YarnLengthControlMinDistanceOriginal,
                SetValue = (value) =>
                {
                    var config = GetSinglePatternCurrentConfig();
                    if (config.YarnLengthControlMinDistanceOriginal != value)
                    {
                        config.YarnLengthControlMinDistanceOriginal = value;
                        return true;
                    }

                    return false;
                },
            };

            if (sectionViewModel != null && YarnLengthControlMinDistanceOriginal.SectionViewModelBase == null)
            {
                YarnLengthControlMinDistanceOriginal.SectionViewModelBase = sectionViewModel;
            }

            YarnLengthControlMinDistanceOriginal.ResetValue = this.ResetValue;
            YarnLengthControlMinDistanceOriginal.GetIsRegionized = this.IsRegionized;
            return YarnLengthControlMinDistanceOriginal;
        }

        /// <summary>
        /// Creates a second short item keyed by YlcMdoN, bound to
        /// YarnLengthControlMinDistanceOriginalChangedNeedles. Its key is separate from YlcMdo, so
        /// each of the two values can be reset and regionized on its own.
        /// </summary>
        public IRegionizedConfigurationItemViewModel InitYarnLengthControlMinDistanceOriginalChangedNeedlesVm(SectionViewModelBase sectionViewModel)
        {
            YarnLengthControlMinDistanceOriginalChangedNeedles = new RegionizedConfigurationItemViewModel<short>(ConfigurationProperties.YlcMdoN)
            {
                GetRegionInfo = (regionKey) => new RegionItemInfo<short>
                {
                    RegionKey = regionKey,
                    IsActiveRegion = regionKey.Key == singlePatternKey.Key,
                    ConfigurationProperty = ConfigurationProperties.YlcMdoN,
                    RegionValue = GetConfig(regionKey).YarnLengthControlMinDistanceOriginalChangedNeedles,
                },
                GetValue = () => GetSinglePatternCurrentConfig().YarnLengthControlMinDistanceOriginalChangedNeedles,
                SetValue = (value) =>
                {
                    var config = GetSinglePatternCurrentConfig();
                    if (config.YarnLengthControlMinDistanceOriginalChangedNeedles != value)
                    {
                        config.YarnLengthControlMinDistanceOriginalChangedNeedles = value;
                        return true;
                    }

                    return false;
                },
            };

            if (sectionViewModel != null && YarnLengthControlMinDistanceOriginalChangedNeedles.SectionViewModelBase == null)
            {
                YarnLengthControlMinDistanceOriginalChangedNeedles.SectionViewModelBase = sectionViewModel;
            }

            YarnLengthControlMinDistanceOriginalChangedNeedles.ResetValue = this.ResetValue;
            YarnLengthControlMinDistanceOriginalChangedNeedles.GetIsRegionized = this.IsRegionized;
            return YarnLengthControlMinDistanceOriginalChangedNeedles;
        }

        /// <summary>
        /// Creates the string description item for the minimum-distance setting, keyed by YlcMdoD.
        /// This is the last of the yarn-length-control items in this file.
        /// </summary>
        public IRegionizedConfigurationItemViewModel InitYarnLengthControlMinDistanceOriginalDescriptionVm(SectionViewModelBase sectionViewModel)
        {
            YarnLengthControlMinDistanceOriginalDescription = new RegionizedConfigurationItemViewModel<string>(ConfigurationProperties.YlcMdoD)
            {
                GetRegionInfo = (regionKey) => new RegionItemInfo<string>
                {
                    RegionKey = regionKey,
                    IsActiveRegion = regionKey.Key == singlePatternKey.Key,
                    ConfigurationProperty = ConfigurationProperties.YlcMdoD,
                    RegionValue = GetConfig(regionKey).YarnLengthControlMinDistanceOriginalDescription,
                },
                GetValue = () => GetSinglePatternCurrentConfig().YarnLengthControlMinDistanceOriginalDescription,
                SetValue = (value) =>
                {
                    var config = GetSinglePatternCurrentConfig();
                    if (config.YarnLengthControlMinDistanceOriginalDescription != value)
                    {
                        config.YarnLengthControlMinDistanceOriginalDescription = value;
                        return true;
                    }

                    return false;
                },
            };

            if (sectionViewModel != null && YarnLengthControlMinDistanceOriginalDescription.SectionViewModelBase == null)
            {
                YarnLengthControlMinDistanceOriginalDescription.SectionViewModelBase = sectionViewModel;
            }

            YarnLengthControlMinDistanceOriginalDescription.ResetValue = this.ResetValue;
            YarnLengthControlMinDistanceOriginalDescription.GetIsRegionized = this.IsRegionized;
            return YarnLengthControlMinDistanceOriginalDescription;
        }

        /// <summary>
        /// Both properties have private setters, so only code inside RegionizedConfigurations can
        /// replace the items. Each stays null until its Init method below has run.
        /// </summary>
        public IRegionizedConfigurationItemViewModel FloatBindingDistance { get; private set; }
        public IRegionizedConfigurationItemViewModel CanPickUpOneNeedle { get; private set; }

        /// <summary>
        /// Creates a byte item, so values are limited to 0 to 255 by the type alone. SetValue(255)
        /// on a config holding 0 stores 255 and returns true, and a repeated SetValue(255) returns
        /// false.
        /// </summary>
        public IRegionizedConfigurationItemViewModel InitFloatBindingDistanceVm(SectionViewModelBase sectionViewModel)
        {
            FloatBindingDistance = new RegionizedConfigurationItemViewModel<byte>(ConfigurationProperties.FloatBindingDistance)
            {
                GetRegionInfo = (regionKey) => new RegionItemInfo<byte>
                {
                    RegionKey = regionKey,
                    IsActiveRegion = regionKey.Key == singlePatternKey.Key,
                    ConfigurationProperty = ConfigurationProperties.FloatBindingDistance,
                    RegionValue = GetConfig(regionKey).FloatBindingDistance,
                },
                GetValue = () => GetSinglePatternCurrentConfig().FloatBindingDistance,
                SetValue = (value) =>
                {
                    var config = GetSinglePatternCurrentConfig();
                    // A byte comparison; no other bounds are checked before the value is stored in
                    // the config.
                    if (config.FloatBindingDistance != value)
                    {
                        config.FloatBindingDistance = value;
                        return true;
                    }

                    return false;
                },
            };

            if (sectionViewModel != null && FloatBindingDistance.SectionViewModelBase == null)
            {
                FloatBindingDistance.SectionViewModelBase = sectionViewModel;
            }

            FloatBindingDistance.ResetValue = this.ResetValue;
            FloatBindingDistance.GetIsRegionized = this.IsRegionized;
            return FloatBindingDistance;
        }

        /// <summary>
        /// Creates a bool item. Its key is ConfigurationProperties.AllowOneNeedlePickUp, while the
        /// config member it reads and writes is CanPickUpOneNeedle. Anyone renaming either one has
        /// to search for both names.
        /// </summary>
        public IRegionizedConfigurationItemViewModel InitCanPickUpOneNeedleVm(SectionViewModelBase sectionViewModel)
        {
            CanPickUpOneNeedle = new RegionizedConfigurationItemViewModel<bool>(ConfigurationProperties.AllowOneNeedlePickUp)
            {
                GetRegionInfo = (regionKey) => new RegionItemInfo<bool>
                {
                    RegionKey = regionKey,
                    IsActiveRegion = regionKey.Key == singlePatternKey.Key,
                    ConfigurationProperty = ConfigurationProperties.AllowOneNeedlePickUp,
                    RegionValue = GetConfig(regionKey).CanPickUpOneNeedle,
                },
                GetValue = () => GetSinglePatternCurrentConfig().CanPickUpOneNeedle,
                SetValue = (value) =>
                {
                    var config = GetSinglePatternCurrentConfig();
                    // For a bool, only a flip reports a change. Setting true on a config that
                    // already holds true returns false.
                    if (config.CanPickUpOneNeedle != value)
                    {
                        config.CanPickUpOneNeedle = value;
                        return true;
                    }

                    return false;
                },
            };

            if (sectionViewModel != null && CanPickUpOneNeedle.SectionViewModelBase == null)
            {
                CanPickUpOneNeedle.SectionViewModelBase = sectionViewModel;
            }

            CanPickUpOneNeedle.ResetValue = this.ResetValue;
            CanPickUpOneNeedle.GetIsRegionized = this.IsRegionized;
            return CanPickUpOneNeedle;
        }

        /// <summary>
        /// These items are exposed through the interface type with private setters. Only members of
        /// RegionizedConfigurations can assign them.
        /// </summary>
        public IRegionizedConfigurationItemViewModel Sen1StartPosition { get; private set; }
        public IRegionizedConfigurationItemViewModel UseProtectionRow { get; private set; }
        public IRegionizedConfigurationItemViewModel ProtectionRowWithCombKe { get; private set; }
        public IRegionizedConfigurationItemViewModel ProtectionRowWithoutCombKe { get; private set; }
        public IRegionizedConfigurationItemViewModel ProtectionRowColorKey { get; private set; }
        public IRegionizedConfigurationItemViewModel ProtectionRowColorKey2 { get; private set; }
        public IRegionizedConfigurationItemViewModel ProtectionRowKnotKe { get; private set; }
        public IRegionizedConfigurationItemViewModel KwShapeCuttingOutKind { get; private set; }
        public IRegionizedConfigurationItemViewModel KwDistanceSleeveBody { get; private set; }
        /// <summary>
        /// ProtectionRow and ProtectionRow2 are typed as the concrete non-generic
        /// RegionizedConfigurationItemViewModel rather than the interface. Callers therefore reach
        /// members of the concrete class directly.
        /// </summary>
        public RegionizedConfigurationItemViewModel ProtectionRow { get; private set; }
        public IRegionizedConfigurationItemViewModel ProtectionRowColorMode { get; private set; }

        public RegionizedConfigurationItemViewModel ProtectionRow2 { get; private set; }

        /// <summary>
        /// Builds the ProtectionRow item from SubstituteProperty.ProtectionRow instead of a
        /// ConfigurationProperties key. It assigns only the regionized and reset hooks, with no
        /// region-info, getter or setter lambdas, so reading or writing values depends entirely on
        /// the non-generic class.
        /// </summary>
        public RegionizedConfigurationItemViewModel InitProtectionRowVm(SectionViewModelBase sectionViewModel)
        {
            // Here the two hooks are set in the object initializer, unlike the generic items,
            // which get them after the section assignment. Both routes give the same result,
            // because neither hook is called during setup.
            ProtectionRow = new RegionizedConfigurationItemViewModel(SubstituteProperty.ProtectionRow)
            {
                GetIsRegionized = this.IsRegionized,
                ResetValue = this.ResetValue,
            };

            // The same optional section link as the generic items: a null section leaves the new
            // item without one.
            if (sectionViewModel != null && ProtectionRow.SectionViewModelBase == null)
            {
                ProtectionRow.SectionViewModelBase = sectionViewModel;
            }

            return ProtectionRow;
        }

        /// <summary>
        /// Builds the ProtectionRow2 item exactly like ProtectionRow, but keyed by
        /// SubstituteProperty.ProtectionRow2. Calling it again replaces the stored item with a
        /// fresh one.
        /// </summary>
        public RegionizedConfigurationItemViewModel InitProtectionRow2Vm(SectionViewModelBase sectionViewModel)
        {
            ProtectionRow2 = new RegionizedConfigurationItemViewModel(SubstituteProperty.ProtectionRow2)
            {
                GetIsRegionized = this.IsRegionized,
                ResetValue = this.ResetValue,
            };

            if (sectionViewModel != null && ProtectionRow2.SectionViewModelBase == null)
            {
                ProtectionRow2.SectionViewModelBase = sectionViewModel;
            }

            // The caller receives the concrete type, matching the ProtectionRow2 property rather
            // than the interface returned by the other Init methods.
            return ProtectionRow2;
        }
    }
}
