/*
 * Builds one view-model per configuration setting for a screen where pattern settings can differ
 * by region, storing each in a matching property and returning it to the caller. Every builder
 * wires in the same two delegates, IsRegionized and ResetValue. All but one also add a
 * GetRegionInfo callback: given a region key, it reads that region's value through GetConfig and
 * marks the region active when its Key equals singlePatternKey.Key. Several typed builders also
 * add GetValue and SetValue delegates, which read and write the configuration from
 * GetSinglePatternCurrentConfig; SetValue reports whether anything changed. The lambdas capture
 * this instance, so they use the field values in place when the view-model calls them, not the
 * values at build time.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Infrastructure;
using Phx.Components.UI.VmControls.Pattern.Configuration.Helper;
using Phx.Components.UI.VmControls.Pattern.Configuration.Interfaces;
using Phx.Components.UI.VmControls.Pattern.Configuration.Interfaces.Properties;
using Phx.Components.UI.VmControls.Pattern.Configuration.Sections;
using System.Collections.Generic;

namespace Phx.Components.UI.VmControls.Pattern.Configuration.RegionizedConfiguration
{
    public partial class RegionizedConfigurations : ICleanup
    {
        /// <summary>
        /// Project data read only by the Rs17 key builder's GetRegionInfo, which takes
        /// TableSintralPrint from it on every call. It must therefore be assigned before that
        /// callback first runs; otherwise the read throws a NullReferenceException. No builder
        /// reads it while building.
        /// </summary>
        IPatternProjectData patternProjectData;

        /// <summary>
        /// Gets the comb thread ke properties view-model.
        /// </summary>
        public RegionizedConfigurationItemViewModel CombThreadKeProperties { get; private set; }

        /// <summary>
        /// Gets the comb thread 2 pieces ke properties view-model.
        /// </summary>
        public RegionizedConfigurationItemViewModel CombThread2PiecesKeProperties { get; private set; }

        /// <summary>
        /// Gets the knitting piece transition ke 2 pieces properties view-model.
        /// </summary>
        public RegionizedConfigurationItemViewModel KnittingPieceTransitionKe2PiecesProperties { get; private set; }

        /// <summary>
        /// Gets the comb from sintral print view-model.
        /// </summary>
        public RegionizedConfigurationItemViewModel CombFromSintralPrint { get; private set; }

        /// <summary>
        /// Gets the knitting piece transition ke properties view-model.
        /// </summary>
        public RegionizedConfigurationItemViewModel KnittingPieceTransitionKeProperties { get; private set; }

        /// <summary>
        /// Gets the part clamping at cast off view-model.
        /// </summary>
        public RegionizedConfigurationItemViewModel PartClampingAtCastOff { get; private set; }

        /// <summary>
        /// Gets the part clamp used view-model.
        /// </summary>
        public RegionizedConfigurationItemViewModel PartClampUsed { get; private set; }

        /// <summary>
        /// Gets the is automatic clamp in empty row and narrowing view-model.
        /// </summary>
        public RegionizedConfigurationItemViewModel<bool> IsAutomaticClampInEmptyRowAndNarrowing { get; private set; }

        /// <summary>
        /// Gets the automatic clamp open row count view-model.
        /// </summary>
        public RegionizedConfigurationItemViewModel<ushort> AutomaticClampOpenRowCount { get; private set; }

        /// <summary>
        /// Gets the automatic clamp and cut mode view-model.
        /// </summary>
        public IRegionizedConfigurationItemViewModel AutomaticClampAndCutMode { get; private set; }

        /// <summary>
        /// Gets the is clamping disable after knit in view-model.
        /// </summary>
        public RegionizedConfigurationItemViewModel<bool> IsClampingDisableAfterKnitIn { get; private set; }

        /// <summary>
        /// Gets the sintral print key rs 17 view-model.
        /// </summary>
        public IRegionizedConfigurationItemViewModel SintralPrintKeyRs17 { get; private set; }

        /// <summary>
        /// Gets the whether can reduced comb hooks view-model.
        /// </summary>
        public RegionizedConfigurationItemViewModel<bool> CanReducedCombHooks { get; private set; }

        /// <summary>
        /// Gets the is combthread module view-model.
        /// </summary>
        public RegionizedConfigurationItemViewModel<bool> IsCombthreadModule { get; private set; }


        /// <summary>
        /// Gets the is knittingpiecetransition module view-model.
        /// </summary>
        public RegionizedConfigurationItemViewModel<bool> IsKnittingPieceTransitionModule { get; private set; }


        /// <summary>
        /// Gets the use comb from sintral print properties view-model.
        /// </summary>
        public RegionizedConfigurationItemViewModel<bool> UseCombFromSintralPrint
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the sintral function combthread view-model.
        /// </summary>
        public IRegionizedConfigurationItemViewModel SintralFunctionCombThread { get; private set; }

        /// <summary>
        /// Gets the sintral function combthread 2 pieces view-model.
        /// </summary>
        public IRegionizedConfigurationItemViewModel SintralFunctionCombThread2Piece { get; private set; }

        /// <summary>
        /// Gets the <see cref="SintralFunctionKnittingPieceTransition2Pieces"/> view-model.
        /// </summary>
        public IRegionizedConfigurationItemViewModel SintralFunctionKnittingPieceTransition2Pieces { get; private set; }

        /// <summary>
        /// Gets the <see cref="KnitInOnePartKe"/> view-model.
        /// </summary>
        public IRegionizedConfigurationItemViewModel KnitInOnePartKe { get; private set; }

        /// <summary>
        /// Gets the <see cref="KnitInTwoPartsKe"/> view-model.
        /// </summary>
        public IRegionizedConfigurationItemViewModel KnitInTwoPartsKe { get; private set; }

        /// <summary>
        /// Gets the <see cref="SintralFunctionKnittingPieceTransition"/> view-model.
        /// </summary>
        public IRegionizedConfigurationItemViewModel SintralFunctionKnittingPieceTransition { get; private set; }

        /// <summary>
        /// Builds a new view-model for the one-part KE comb thread setting and stores it in
        /// CombThreadKeProperties, replacing any earlier instance. The view-model itself is keyed
        /// by a SubstituteProperty, while its region entries report
        /// ConfigurationProperties.CombThreadOnePartKe, so the two identifiers are not the same.
        /// </summary>
        public RegionizedConfigurationItemViewModel InitCombThreadKePropertiesVm(SectionViewModelBase sectionViewModel) 
        {
            // Each call creates a new object, so callers that kept the previous instance hold a
            // view-model that this property no longer refers to.
            CombThreadKeProperties = new RegionizedConfigurationItemViewModel(SubstituteProperty.CombThreadKeProperties)
            {
                GetIsRegionized = IsRegionized,
                ResetValue = ResetValue,
                GetRegionInfo = (regionKey) =>
                {
                    // Runs once per region queried. If singlePatternKey.Key is 7, only the entry
                    // whose region Key is 7 is marked active; every other region is still listed,
                    // with the value stored in its own configuration.
                    return new RegionItemInfo<UnionKeKeyOrId>()
                    {
                        RegionKey = regionKey,
                        IsActiveRegion = regionKey.Key == singlePatternKey.Key,
                        ConfigurationProperty = ConfigurationProperties.CombThreadOnePartKe,
                        RegionValue = GetConfig(regionKey).CombThreadOnePartKe
                    };
                }
            };

            // The section is attached only when a non-null one is passed and the new view-model
            // has none yet. A null argument therefore leaves the view-model without a section
            // instead of clearing anything.
            if (sectionViewModel != null && CombThreadKeProperties.SectionViewModelBase == null)
            {
                CombThreadKeProperties.SectionViewModelBase = sectionViewModel;
            }

            // The same instance that now sits in the property is returned, so the caller and this
            // class share one object.
            return CombThreadKeProperties;
        }

        /// <summary>
        /// Built the same way as the one-part builder, but bound to the two-part KE comb thread
        /// value, CombThreadTwoPartsKe.
        /// </summary>
        public RegionizedConfigurationItemViewModel InitCombThread2PiecesKePropertiesVm(SectionViewModelBase sectionViewModel)
        {
            CombThread2PiecesKeProperties = new RegionizedConfigurationItemViewModel(SubstituteProperty.CombThread2PiecesKeProperties)
            {
                GetIsRegionized = IsRegionized,
                ResetValue = ResetValue,
                GetRegionInfo = (regionKey) =>
                {
                    // GetConfig is called with the queried region key, so each entry shows that
                    // region's own stored value rather than the current single pattern's.
                    return new RegionItemInfo<UnionKeKeyOrId>()
                    {
                        RegionKey = regionKey,
                        IsActiveRegion = regionKey.Key == singlePatternKey.Key,
                        ConfigurationProperty = ConfigurationProperties.CombThreadTwoPartsKe,
                        RegionValue = GetConfig(regionKey).CombThreadTwoPartsKe
                    };
                }
            };

            // Same attach rule as the other builders: a section is set only if one is given and
            // none is present.
            if (sectionViewModel != null && CombThread2PiecesKeProperties.SectionViewModelBase == null)
            {
                CombThread2PiecesKeProperties.SectionViewModelBase = sectionViewModel;
            }

            return CombThread2PiecesKeProperties;
        }

        /// <summary>
        /// Builds the two-piece knitting piece transition KE view-model, reading
        /// KnittingPieceTransitionKe2Pieces from each region's configuration.
        /// </summary>
        public RegionizedConfigurationItemViewModel InitKnittingPieceTransitionKe2PiecesPropertiesVm(SectionViewModelBase sectionViewModel)
        {
            KnittingPieceTransitionKe2PiecesProperties = new RegionizedConfigurationItemViewModel(SubstituteProperty.KnittingPieceTransitionKe2PiecesProperties)
            {
                GetIsRegionized = IsRegionized,
                ResetValue = ResetValue,
                GetRegionInfo = (regionKey) =>
                {
                    // The entry type is RegionItemInfo of UnionKeKeyOrId, the same as both comb
                    // thread builders, because these three settings hold values of that type.
                    return new RegionItemInfo<UnionKeKeyOrId>()
                    {
                        RegionKey = regionKey,
                        IsActiveRegion = regionKey.Key == singlePatternKey.Key,
                        ConfigurationProperty = ConfigurationProperties.KnittingPieceTransitionKe2Pieces,
                        RegionValue = GetConfig(regionKey).KnittingPieceTransitionKe2Pieces
                    };
                }
            };

            if (sectionViewModel != null && KnittingPieceTransitionKe2PiecesProperties.SectionViewModelBase == null)
            {
                KnittingPieceTransitionKe2PiecesProperties.SectionViewModelBase = sectionViewModel;
            }

            return KnittingPieceTransitionKe2PiecesProperties;
        }

        /// <summary>
        /// This view-model receives only the regionization check and the reset delegate. No
        /// GetRegionInfo is set here, so this class supplies no per-region entries for it.
        /// </summary>
        public RegionizedConfigurationItemViewModel InitCombFromSintralPrintVm(SectionViewModelBase sectionViewModel) 
        {
            CombFromSintralPrint = new RegionizedConfigurationItemViewModel(SubstituteProperty.CombFromSintralPrint)
            {
                GetIsRegionized = IsRegionized,
                ResetValue = ResetValue
            };

            // Even without region info, the section is attached by the same rule as every other
            // builder.
            if (sectionViewModel != null && CombFromSintralPrint.SectionViewModelBase == null)
            {
                CombFromSintralPrint.SectionViewModelBase = sectionViewModel;
            }

            return CombFromSintralPrint;
        }

        /// <summary>
        /// Boolean clamping-at-cast-off setting; each region reports its own IsClampingAtCastOff
        /// value.
        /// </summary>
        public RegionizedConfigurationItemViewModel InitPartClampingAtCastOffVm(SectionViewModelBase sectionViewModel)
        {
            PartClampingAtCastOff = new RegionizedConfigurationItemViewModel(SubstituteProperty.PartClampingAtCastOff)
            {
                GetIsRegionized = IsRegionized,
                ResetValue = ResetValue,
                GetRegionInfo = (regionKey) =>
                {
                    // The value type is bool even though the view-model is the non-generic kind
                    // created from a SubstituteProperty.
                    return new RegionItemInfo<bool>()
                    {
                        RegionKey = regionKey,
                        IsActiveRegion = regionKey.Key == singlePatternKey.Key,
                        ConfigurationProperty = ConfigurationProperties.IsClampingAtCastOff,
                        RegionValue = GetConfig(regionKey).IsClampingAtCastOff
                    };
                }
            };

            if (sectionViewModel != null && PartClampingAtCastOff.SectionViewModelBase == null)
            {
                PartClampingAtCastOff.SectionViewModelBase = sectionViewModel;
            }

            return PartClampingAtCastOff;
        }

        /// <summary>
        /// The PartClampUsed view-model maps to the UseClamp configuration member. Search for
        /// UseClamp, not the property name, when tracing where this value is stored.
        /// </summary>
        public RegionizedConfigurationItemViewModel InitPartClampUsedVm(SectionViewModelBase sectionViewModel)
        {
            PartClampUsed = new RegionizedConfigurationItemViewModel(SubstituteProperty.PartClampUsed)
            {
                GetIsRegionized = IsRegionized,
                ResetValue = ResetValue,
                GetRegionInfo = (regionKey) =>
                {
                    // ConfigurationProperties.UseClamp in the entry ties each region's value back
                    // to the same member read from GetConfig.
                    return new RegionItemInfo<bool>()
                    {
                        RegionKey = regionKey,
                        IsActiveRegion = regionKey.Key == singlePatternKey.Key,
                        ConfigurationProperty = ConfigurationProperties.UseClamp,
                        RegionValue = GetConfig(regionKey).UseClamp
                    };
                }
            };

            if (sectionViewModel != null && PartClampUsed.SectionViewModelBase == null)
            {
                PartClampUsed.SectionViewModelBase = sectionViewModel;
            }

            return PartClampUsed;
        }

        /// <summary>
        /// The first of the generic, typed builders. It is constructed from a
        /// ConfigurationProperties key instead of a SubstituteProperty and, beyond region info,
        /// receives GetValue and SetValue delegates that work on the current single pattern's
        /// configuration.
        /// </summary>
        public IRegionizedConfigurationItemViewModel InitIsAutomaticClampInEmptyRowAndNarrowingVm(SectionViewModelBase sectionViewModel)
        {
            IsAutomaticClampInEmptyRowAndNarrowing = new RegionizedConfigurationItemViewModel<bool>(ConfigurationProperties.IsAutomaticClampInEmptyRowAndNarrowing)
            {
                GetRegionInfo = (regionKey) =>
                {
                    return new RegionItemInfo<bool>()
                    {
                        RegionKey = regionKey,
                        IsActiveRegion = regionKey.Key == singlePatternKey.Key,
                        ConfigurationProperty = ConfigurationProperties.IsAutomaticClampInEmptyRowAndNarrowing,
                        RegionValue = GetConfig(regionKey).IsAutomaticClampInEmptyRowAndNarrowing
                    };
                },
                GetValue = () =>
                {
                    // Reads directly from the current single-pattern configuration on every call;
                    // this code caches nothing in the view-model.
                    return GetSinglePatternCurrentConfig().IsAutomaticClampInEmptyRowAndNarrowing;
                },
                SetValue = (value) =>
                {
                    // The configuration is fetched again on each set, so a write always lands in
                    // whatever GetSinglePatternCurrentConfig returns at that moment.
                    IConfigurationData configData = GetSinglePatternCurrentConfig();
                    // Writes only on a real change and returns whether it wrote. If the stored
                    // flag is false, setting true stores it and returns true; setting true again
                    // then returns false and leaves the data untouched.
                    if (configData.IsAutomaticClampInEmptyRowAndNarrowing != value)
                    {
                        configData.IsAutomaticClampInEmptyRowAndNarrowing = value;
                        return true;
                    }

                    return false;
                }
            };

            // The view-model was created just above, so the null test on its section only matters
            // if construction itself had already supplied one.
            if (sectionViewModel != null && IsAutomaticClampInEmptyRowAndNarrowing.SectionViewModelBase == null)
            {
                IsAutomaticClampInEmptyRowAndNarrowing.SectionViewModelBase = sectionViewModel;
            }

            // In the generic builders, ResetValue and GetIsRegionized are assigned after the
            // initializer instead of inside it. The delegates are the same in both styles, and
            // both are in place before the method returns.
            IsAutomaticClampInEmptyRowAndNarrowing.ResetValue = ResetValue;
            IsAutomaticClampInEmptyRowAndNarrowing.GetIsRegionized = IsRegionized;

            return IsAutomaticClampInEmptyRowAndNarrowing;
        }

        /// <summary>
        /// Row count setting typed as ushort, so values range from 0 to 65535 and can never be
        /// negative.
        /// </summary>
        public IRegionizedConfigurationItemViewModel InitAutomaticClampOpenRowCountVm(SectionViewModelBase sectionViewModel)
        {
            AutomaticClampOpenRowCount = new RegionizedConfigurationItemViewModel<ushort>(ConfigurationProperties.AutomaticClampOpenRowCount)
            {
                GetRegionInfo = (regionKey) =>
                {
                    return new RegionItemInfo<ushort>()
                    {
                        RegionKey = regionKey,
                        IsActiveRegion = regionKey.Key == singlePatternKey.Key,
                        ConfigurationProperty = ConfigurationProperties.AutomaticClampOpenRowCount,
                        RegionValue = GetConfig(regionKey).AutomaticClampOpenRowCount
                    };
                },
                GetValue = () =>
                {
                    return GetSinglePatternCurrentConfig().AutomaticClampOpenRowCount;
                },
                SetValue = (value) =>
                {
                    // Example: with a stored count of 3, setting 3 returns false and writes
                    // nothing; setting 5 replaces 3 and returns true.
                    IConfigurationData configData = GetSinglePatternCurrentConfig();
                    if (configData.AutomaticClampOpenRowCount != value)
                    {
                        configData.AutomaticClampOpenRowCount = value;
                        return true;
                    }

                    return false;
                }
            };

            // Section attachment follows the same rule as for the boolean settings.
            if (sectionViewModel != null && AutomaticClampOpenRowCount.SectionViewModelBase == null)
            {
                AutomaticClampOpenRowCount.SectionViewModelBase = sectionViewModel;
            }

            AutomaticClampOpenRowCount.ResetValue = ResetValue;
            AutomaticClampOpenRowCount.GetIsRegionized = IsRegionized;

            return AutomaticClampOpenRowCount;
        }

        /// <summary>
        /// Enum setting shown as a combo. It is built as RegionizedConfigurationComboItemViewModel
        /// of ClampAndCutMode and exposed through the interface-typed AutomaticClampAndCutMode
        /// property.
        /// </summary>
        public IRegionizedConfigurationItemViewModel InitAutomaticClampAndCutModeVm(SectionViewModelBase sectionViewModel)
        {
            AutomaticClampAndCutMode = new RegionizedConfigurationComboItemViewModel<ClampAndCutMode>(ConfigurationProperties.AutomaticClampAndCutMode)
            {
                GetRegionInfo = (regionKey) =>
                {
                    // Region entries use the ClampAndCutMode type, matching the combo's value
                    // type, so every region lists a mode value.
                    return new RegionItemInfo<ClampAndCutMode>()
                    {
                        RegionKey = regionKey,
                        IsActiveRegion = regionKey.Key == singlePatternKey.Key,
                        ConfigurationProperty = ConfigurationProperties.AutomaticClampAndCutMode,
                        RegionValue = GetConfig(regionKey).AutomaticClampAndCutMode
                    };
                },
                GetValue = () =>
                {
                    return GetSinglePatternCurrentConfig().AutomaticClampAndCutMode;
                },
                SetValue = (value) =>
                {
                    IConfigurationData configData = GetSinglePatternCurrentConfig();
                    // Enum values compare by their underlying value, so reselecting the mode
                    // already stored returns false and writes nothing.
                    if (configData.AutomaticClampAndCutMode != value)
                    {
                        configData.AutomaticClampAndCutMode = value;
                        return true;
                    }

                    return false;
                }
            };

            if (sectionViewModel != null && AutomaticClampAndCutMode.SectionViewModelBase == null)
            {
                AutomaticClampAndCutMode.SectionViewModelBase = sectionViewModel;
            }

            // These delegates are set through the interface-typed property, so any type assigned
            // here must expose ResetValue and GetIsRegionized.
            AutomaticClampAndCutMode.ResetValue = ResetValue;
            AutomaticClampAndCutMode.GetIsRegionized = IsRegionized;

            return AutomaticClampAndCutMode;
        }

        /// <summary>
        /// The configuration key is ClampingDisableAfterKnitIn, while the data member read and
        /// written is IsClampingDisableAfterKnitIn.
        /// </summary>
        public IRegionizedConfigurationItemViewModel InitIsClampingDisableAfterKnitInVm(SectionViewModelBase sectionViewModel)
        {
            IsClampingDisableAfterKnitIn = new RegionizedConfigurationItemViewModel<bool>(ConfigurationProperties.ClampingDisableAfterKnitIn)
            {
                GetRegionInfo = (regionKey) =>
                {
                    return new RegionItemInfo<bool>()
                    {
                        RegionKey = regionKey,
                        IsActiveRegion = regionKey.Key == singlePatternKey.Key,
                        ConfigurationProperty = ConfigurationProperties.ClampingDisableAfterKnitIn,
                        RegionValue = GetConfig(regionKey).IsClampingDisableAfterKnitIn
                    };
                },
                GetValue = () =>
                {
                    return GetSinglePatternCurrentConfig().IsClampingDisableAfterKnitIn;
                },
                SetValue = (value) =>
                {
                    IConfigurationData configData = GetSinglePatternCurrentConfig();
                    // Same change-only rule as the other boolean setters: equal input returns
                    // false and skips the write.
                    if (configData.IsClampingDisableAfterKnitIn != value)
                    {
                        configData.IsClampingDisableAfterKnitIn = value;
                        return true;
                    }

                    return false;
                }
            };

            if (sectionViewModel != null && IsClampingDisableAfterKnitIn.SectionViewModelBase == null)
            {
                IsClampingDisableAfterKnitIn.SectionViewModelBase = sectionViewModel;
            }

            IsClampingDisableAfterKnitIn.ResetValue = ResetValue;
            IsClampingDisableAfterKnitIn.GetIsRegionized = IsRegionized;

            return IsClampingDisableAfterKnitIn;
        }

        /// <summary>
        /// Unlike the neighbouring builders, this one returns the concrete generic bool type. Its
        /// key is CombBySintralPrint, both for the view-model and for each region entry, while the
        /// data member is UseCombFromSintralPrint.
        /// </summary>
        public RegionizedConfigurationItemViewModel<bool> InitUseCombFromSintralPrintVm(SectionViewModelBase sectionViewModel)
        {
            UseCombFromSintralPrint = new RegionizedConfigurationItemViewModel<bool>(ConfigurationProperties.CombBySintralPrint)
            {
                GetRegionInfo = (regionKey) =>
                {
                    return new RegionItemInfo<bool>()
                    {
                        RegionKey = regionKey,
                        IsActiveRegion = regionKey.Key == singlePatternKey.Key,
                        ConfigurationProperty = ConfigurationProperties.CombBySintralPrint,
                        RegionValue = GetConfig(regionKey).UseCombFromSintralPrint
                    };
                },
                GetValue = () =>
                {
                    return GetSinglePatternCurrentConfig().UseCombFromSintralPrint;
                },
                SetValue = (value) =>
                {
                    IConfigurationData configData = GetSinglePatternCurrentConfig();
                    // Returning false on an unchanged value lets the caller tell a real edit from
                    // a repeated selection.
                    if (configData.UseCombFromSintralPrint != value)
                    {
                        configData.UseCombFromSintralPrint = value;
                        return true;
                    }

                    return false;
                }
            };

            if (sectionViewModel != null && UseCombFromSintralPrint.SectionViewModelBase == null)
            {
                UseCombFromSintralPrint.SectionViewModelBase = sectionViewModel;
            }

            UseCombFromSintralPrint.ResetValue = ResetValue;
            UseCombFromSintralPrint.GetIsRegionized = IsRegionized;

            return UseCombFromSintralPrint;
        }

        /// <summary>
        /// Key16-valued setting. Besides the region value, each region entry carries TableRef set
        /// to the project's Sintral print table, pairing every region's key with that table.
        /// </summary>
        public IRegionizedConfigurationItemViewModel InitSintralPrintKeyRs17Vm(SectionViewModelBase sectionViewModel)
        {
            SintralPrintKeyRs17 = new RegionizedConfigurationItemViewModel<Key16>(ConfigurationProperties.SintralPrintKeyRs17)
            {
                GetRegionInfo = (regionKey) =>
                {
                    // TableRef is read from patternProjectData each time this callback runs, so
                    // entries point at the table held at that moment.
                    return new RegionItemInfo<Key16>()
                    {
                        RegionKey = regionKey,
                        IsActiveRegion = regionKey.Key == singlePatternKey.Key,
                        ConfigurationProperty = ConfigurationProperties.SintralPrintKeyRs17,
                        TableRef = patternProjectData.TableSintralPrint,
                        RegionValue = GetConfig(regionKey).SintralPrintKeyRs17
                    };
                },
                GetValue = () =>
                {
                    return GetSinglePatternCurrentConfig().SintralPrintKeyRs17;
                },
                SetValue = (value) =>
                {
                    IConfigurationData configData = GetSinglePatternCurrentConfig();
                    // Change detection compares only the Key members. A new Key16 whose Key equals
                    // the stored one returns false and is not written, even if the two instances
                    // differ in another member.
                    if (configData.SintralPrintKeyRs17.Key != value.Key)
                    {
                        // On a change the whole incoming Key16 is stored, not just its Key.
                        configData.SintralPrintKeyRs17 = value;
                        return true;
                    }

                    return false;
                }
            };

            if (sectionViewModel != null && SintralPrintKeyRs17.SectionViewModelBase == null)
            {
                SintralPrintKeyRs17.SectionViewModelBase = sectionViewModel;
            }

            SintralPrintKeyRs17.ResetValue = ResetValue;
            SintralPrintKeyRs17.GetIsRegionized = IsRegionized;

            return SintralPrintKeyRs17;
        }

        /// <summary>
        /// Boolean setting keyed as ReducedCombHooks but backed by the CanReducedCombHooks member
        /// of the configuration.
        /// </summary>
        public IRegionizedConfigurationItemViewModel InitCanReducedCombHooksVm(SectionViewModelBase sectionViewModel)
        {
            CanReducedCombHooks = new RegionizedConfigurationItemViewModel<bool>(ConfigurationProperties.ReducedCombHooks)
            {
                GetRegionInfo = (regionKey) =>
                {
                    return new RegionItemInfo<bool>()
                    {
                        RegionKey = regionKey,
                        IsActiveRegion = regionKey.Key == singlePatternKey.Key,
                        ConfigurationProperty = ConfigurationProperties.ReducedCombHooks,
                        RegionValue = GetConfig(regionKey).CanReducedCombHooks
                    };
                },
                GetValue = () =>
                {
                    return GetSinglePatternCurrentConfig().CanReducedCombHooks;
                },
                SetValue = (value) =>
                {
                    IConfigurationData configData = GetSinglePatternCurrentConfig();
                    // Equal values return false without touching the configuration, as in the
                    // other typed setters.
                    if (configData.CanReducedCombHooks != value)
                    {
                        configData.CanReducedCombHooks = value;
                        return true;
                    }

                    return false;
                }
            };

            if (sectionViewModel != null && CanReducedCombHooks.SectionViewModelBase == null)
            {
                CanReducedCombHooks.SectionViewModelBase = sectionViewModel;
            }

            CanReducedCombHooks.ResetValue = ResetValue;
            CanReducedCombHooks.GetIsRegionized = IsRegionized;

            return CanReducedCombHooks;
        }

        /// <summary>
        /// This builder sets no GetValue or SetValue, only region info, reset and the regionization
        /// check.
        /// </summary>
        public IRegionizedConfigurationItemViewModel InitIsCombthreadModuleVm(SectionViewModelBase sectionViewModel)
        {
            IsCombthreadModule = new RegionizedConfigurationItemViewModel<bool>(ConfigurationProperties.IsCombthreadModule)
            {
                GetRegionInfo = (regionKey) =>
                {
                    return new RegionItemInfo<bool>()
                    {
                        RegionKey = regionKey,
                        IsActiveRegion = regionKey.Key == singlePatternKey.Key,
                        ConfigurationProperty = ConfigurationProperties.IsCombthreadModule,
                        RegionValue = false // other version: GetConfig(regionKey).UsedCombThreadType == CombThreadType.Combthread (no such comb thread type here)
                    };
                }
            };

            // The section is attached by the same condition used for every setting above.
            if (sectionViewModel != null && IsCombthreadModule.SectionViewModelBase == null)
            {
                IsCombthreadModule.SectionViewModelBase = sectionViewModel;
            }

            IsCombthreadModule.ResetValue = ResetValue;
            IsCombthreadModule.GetIsRegionized = IsRegionized;

            return IsCombthreadModule;
        }


        /// <summary>
        /// Builds the knitting piece transition module flag. Like the comb thread module flag, it
        /// gets no GetValue or SetValue, and its region value comes from
        /// IsKnittingPieceTransitionModule in each region's configuration.
        /// </summary>
        public IRegionizedConfigurationItemViewModel InIsKnittingPieceTransitionModuleVm(SectionViewModelBase sectionViewModel)
        {
            IsKnittingPieceTransitionModule = new RegionizedConfigurationItemViewModel<bool>(ConfigurationProperties.IsKnittingPieceTransitionModule)
            {
                GetRegionInfo = (regionKey) =>
                {
                    // IsActiveRegion uses the same Key comparison as every other builder, so
                    // exactly the regions sharing singlePatternKey's Key are marked active.
                    return new RegionItemInfo<bool>()
                    {
                        RegionKey = regionKey,
                        IsActiveRegion = regionKey.Key == singlePatternKey.Key,
                        ConfigurationProperty = ConfigurationProperties.IsKnittingPieceTransitionModule,
                        RegionValue = GetConfig(regionKey).IsKnittingPieceTransitionModule
                    };
                }
            };

            if (sectionViewModel != null && IsKnittingPieceTransitionModule.SectionViewModelBase == null)
            {
                IsKnittingPieceTransitionModule.SectionViewModelBase = sectionViewModel;
            }

            // Both shared delegates are assigned before the instance is returned, so the caller
            // never receives a view-model missing them.
            IsKnittingPieceTransitionModule.ResetValue = ResetValue;
            IsKnittingPieceTransitionModule.GetIsRegionized = IsRegionized;

            return IsKnittingPieceTransitionModule;
        }
    }
}
