/*
 * Builds the view-model items that expose per-region pattern configuration values for the
 * protection-row, start-position, shaping and multi-fabric-pieces settings. Each Init method
 * creates one item bound to a ConfigurationProperties entry and wires it with delegates instead of
 * copied values. GetValue and SetValue act on whatever GetSinglePatternCurrentConfig returns when
 * they run. GetRegionInfo reads any region's stored value through GetConfig and marks whether that
 * region is the active one. After construction, each item gets the owning section, if one is
 * given, plus the class's shared ResetValue and IsRegionized handlers, and is then stored in its
 * property and returned.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Common;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Sizes;
using Phx.Components.Infrastructure;
using Phx.Components.UI.VmControls.Pattern.Configuration.Interfaces;
using Phx.Components.UI.VmControls.Pattern.Configuration.Sections;

namespace Phx.Components.UI.VmControls.Pattern.Configuration.RegionizedConfiguration
{
    public partial class RegionizedConfigurations : ICleanup
    {
        /// <summary>
        /// The start-position item follows the pattern every Init method below repeats: build the
        /// item, attach the section, attach the shared handlers, return it. Only the value type,
        /// the ConfigurationProperties entry and the config member differ. Changing one of these
        /// methods usually means changing its siblings in the same way.
        /// </summary>
        public IRegionizedConfigurationItemViewModel InitSen1StartPositionVm(SectionViewModelBase sectionViewModel)
        {
            // The lambdas read singlePatternKey and the configs when they are invoked, not when
            // Init runs. A region's active flag and value therefore follow later changes without
            // rebuilding the item. For example, if singlePatternKey moves to another region, the
            // next GetRegionInfo call marks that region as active instead.
            Sen1StartPosition = new RegionizedConfigurationItemViewModel<Sen1StartPosition>(ConfigurationProperties.Sen1StartPosition)
            {
                GetRegionInfo = (regionKey) => new RegionItemInfo<Sen1StartPosition>()
                {
                    RegionKey = regionKey,
                    IsActiveRegion = regionKey.Key == singlePatternKey.Key,
                    ConfigurationProperty = ConfigurationProperties.Sen1StartPosition,
                    RegionValue = GetConfig(regionKey).Sen1StartPosition,
                },
                GetValue = () => GetSinglePatternCurrentConfig().Sen1StartPosition,
                SetValue = (value) =>
                {
                    // The config is fetched at write time, so the value lands in whichever config
                    // is current when the user edits, not in the one that was current at Init.
                    var config = GetSinglePatternCurrentConfig();
                    // Writing only on inequality makes SetValue report whether anything really
                    // changed. Setting the value it already holds leaves the config untouched and
                    // yields false.
                    if (config.Sen1StartPosition != value)
                    {
                        config.Sen1StartPosition = value;
                        return true;
                    }

                    // False means the stored value already matched, so a caller can tell a real
                    // edit from a repeated one.
                    return false;
                }
            };

            // The section is attached only when one is passed and the new item carries none. With
            // a null argument, the item keeps whatever section its constructor gave it.
            if (sectionViewModel != null && Sen1StartPosition.SectionViewModelBase == null)
            {
                Sen1StartPosition.SectionViewModelBase = sectionViewModel;
            }

            // Both handlers are method groups of this class. Every item built in this file shares
            // the same reset and regionized logic, which receives its context through the item
            // rather than through per-item code.
            Sen1StartPosition.ResetValue = ResetValue;
            Sen1StartPosition.GetIsRegionized = IsRegionized;

            // The returned object is the same instance now held in the property, so the caller and
            // this class see the same item and the same delegates.
            return Sen1StartPosition;
        }

        public IRegionizedConfigurationItemViewModel InitUseProtectionRowVm(SectionViewModelBase sectionViewModel)
        {
            // This boolean item is bound to ConfigurationProperties.ProtectionRowsUsed, while the
            // config member it edits is UseProtectionRow. Search by both names when tracing it.
            UseProtectionRow = new RegionizedConfigurationItemViewModel<bool>(ConfigurationProperties.ProtectionRowsUsed)
            {
                GetRegionInfo = (regionKey) => new RegionItemInfo<bool>()
                {
                    RegionKey = regionKey,
                    IsActiveRegion = regionKey.Key == singlePatternKey.Key,
                    ConfigurationProperty = ConfigurationProperties.ProtectionRowsUsed,
                    RegionValue = GetConfig(regionKey).UseProtectionRow,
                },
                GetValue = () => GetSinglePatternCurrentConfig().UseProtectionRow,

                SetValue = (value) =>
                {
                    var config = GetSinglePatternCurrentConfig();
                    // For a bool the test is a plain value comparison. Setting true over true
                    // returns false and writes nothing.
                    if (config.UseProtectionRow != value)
                    {
                        config.UseProtectionRow = value;
                        return true;
                    }

                    return false;
                }
            };

            if (sectionViewModel != null && UseProtectionRow.SectionViewModelBase == null)
            {
                UseProtectionRow.SectionViewModelBase = sectionViewModel;
            }

            UseProtectionRow.ResetValue = ResetValue;
            UseProtectionRow.GetIsRegionized = IsRegionized;

            return UseProtectionRow;
        }

        public IRegionizedConfigurationItemViewModel InitProtectionRowWithCombKeVm(SectionViewModelBase sectionViewModel)
        {
            // This item and the next both hold UnionKeKeyOrId values, one for rows with a comb Ke
            // and one for rows without it. Each is bound to its own config member and
            // ConfigurationProperties entry, so the two must not be cross-wired when editing.
            ProtectionRowWithCombKe = new RegionizedConfigurationItemViewModel<UnionKeKeyOrId>(ConfigurationProperties.ProtectionRowWithCombKe)
            {
                GetRegionInfo = (regionKey) => new RegionItemInfo<UnionKeKeyOrId>()
                {
                    RegionKey = regionKey,
                    IsActiveRegion = regionKey.Key == singlePatternKey.Key,
                    ConfigurationProperty = ConfigurationProperties.ProtectionRowWithCombKe,
                    RegionValue = GetConfig(regionKey).ProtectionRowWithCombKe,
                },
                GetValue = () => GetSinglePatternCurrentConfig().ProtectionRowWithCombKe,
                SetValue = (value) =>
                {
                    var config = GetSinglePatternCurrentConfig();
                    // The change test uses UnionKeKeyOrId's own != operator, so what counts as a
                    // change depends on how that type defines equality.
                    if (config.ProtectionRowWithCombKe != value)
                    {
                        config.ProtectionRowWithCombKe = value;
                        return true;
                    }

                    return false;
                }
            };

            if (sectionViewModel != null && ProtectionRowWithCombKe.SectionViewModelBase == null)
            {
                ProtectionRowWithCombKe.SectionViewModelBase = sectionViewModel;
            }

            ProtectionRowWithCombKe.ResetValue = ResetValue;
            ProtectionRowWithCombKe.GetIsRegionized = IsRegionized;

            return ProtectionRowWithCombKe;
        }

        public IRegionizedConfigurationItemViewModel InitProtectionRowWithoutCombKeVm(SectionViewModelBase sectionViewModel)
        {
            // This item mirrors the comb variant above but reads and writes
            // ProtectionRowWithoutCombKe in every delegate. A copy-paste slip in any one of the
            // lambdas would mix the two settings.
            ProtectionRowWithoutCombKe = new RegionizedConfigurationItemViewModel<UnionKeKeyOrId>(ConfigurationProperties.ProtectionRowWithoutCombKe)
            {
                GetRegionInfo = (regionKey) => new RegionItemInfo<UnionKeKeyOrId>()
                {
                    RegionKey = regionKey,
                    IsActiveRegion = regionKey.Key == singlePatternKey.Key,
                    ConfigurationProperty = ConfigurationProperties.ProtectionRowWithoutCombKe,
                    RegionValue = GetConfig(regionKey).ProtectionRowWithoutCombKe,
                },
                GetValue = () => GetSinglePatternCurrentConfig().ProtectionRowWithoutCombKe,
                SetValue = (value) =>
                {
                    var config = GetSinglePatternCurrentConfig();
                    if (config.ProtectionRowWithoutCombKe != value)
                    {
                        config.ProtectionRowWithoutCombKe = value;
                        return true;
                    }

                    return false;
                }
            };

            if (sectionViewModel != null && ProtectionRowWithoutCombKe.SectionViewModelBase == null)
            {
                ProtectionRowWithoutCombKe.SectionViewModelBase = sectionViewModel;
            }

            ProtectionRowWithoutCombKe.ResetValue = ResetValue;
            ProtectionRowWithoutCombKe.GetIsRegionized = IsRegionized;

            return ProtectionRowWithoutCombKe;
        }

        public IRegionizedConfigurationItemViewModel InitProtectionRowColorKeyVm(SectionViewModelBase sectionViewModel)
        {
            // The two color-key items are the only ones here that set TableRef, attaching the
            // project's color table to each region's info along with its Key16 value.
            ProtectionRowColorKey = new RegionizedConfigurationItemViewModel<Key16>(ConfigurationProperties.ProtectionRowColorKey)
            {
                GetRegionInfo = (regionKey) => new RegionItemInfo<Key16>()
                {
                    RegionKey = regionKey,
                    IsActiveRegion = regionKey.Key == singlePatternKey.Key,
                    ConfigurationProperty = ConfigurationProperties.ProtectionRowColorKey,
                    TableRef = patternProjectData.TableColor,
                    RegionValue = GetConfig(regionKey).ProtectionRowColorKey,
                },
                GetValue = () => GetSinglePatternCurrentConfig().ProtectionRowColorKey,
                SetValue = (value) =>
                {
                    var config = GetSinglePatternCurrentConfig();
                    // The change test compares the Key members rather than the Key16 objects. A
                    // new Key16 instance with the same Key counts as unchanged and is not stored,
                    // even if it differs in other members.
                    if (config.ProtectionRowColorKey.Key != value.Key)
                    {
                        config.ProtectionRowColorKey = value;
                        return true;
                    }

                    return false;
                }
            };

            if (sectionViewModel != null && ProtectionRowColorKey.SectionViewModelBase == null)
            {
                ProtectionRowColorKey.SectionViewModelBase = sectionViewModel;
            }

            ProtectionRowColorKey.ResetValue = ResetValue;
            ProtectionRowColorKey.GetIsRegionized = IsRegionized;

            return ProtectionRowColorKey;
        }

        public IRegionizedConfigurationItemViewModel InitProtectionRowColorKey2Vm(SectionViewModelBase sectionViewModel)
        {
            // The property is named ProtectionRowColorKey2, but both the ConfigurationProperties
            // entry and the config member are ProtectionRowColor2Key. Search for both spellings
            // when tracing this setting.
            ProtectionRowColorKey2 = new RegionizedConfigurationItemViewModel<Key16>(ConfigurationProperties.ProtectionRowColor2Key)
            {
                GetRegionInfo = (regionKey) => new RegionItemInfo<Key16>()
                {
                    RegionKey = regionKey,
                    IsActiveRegion = regionKey.Key == singlePatternKey.Key,
                    ConfigurationProperty = ConfigurationProperties.ProtectionRowColor2Key,
                    TableRef = patternProjectData.TableColor,
                    RegionValue = GetConfig(regionKey).ProtectionRowColor2Key,
                },
                GetValue = () => GetSinglePatternCurrentConfig().ProtectionRowColor2Key,
                SetValue = (value) =>
                {
                    var config = GetSinglePatternCurrentConfig();
                    // As with the first color key, only a different Key value triggers the write
                    // and a true result.
                    if (config.ProtectionRowColor2Key.Key != value.Key)
                    {
                        config.ProtectionRowColor2Key = value;
                        return true;
                    }

                    return false;
                }
            };

            if (sectionViewModel != null && ProtectionRowColorKey2.SectionViewModelBase == null)
            {
                ProtectionRowColorKey2.SectionViewModelBase = sectionViewModel;
            }

            ProtectionRowColorKey2.ResetValue = ResetValue;
            ProtectionRowColorKey2.GetIsRegionized = IsRegionized;

            return ProtectionRowColorKey2;
        }

        public IRegionizedConfigurationItemViewModel InitProtectionRowKnotKeVm(SectionViewModelBase sectionViewModel)
        {
            // This item follows the same UnionKeKeyOrId pattern as the comb variants, bound to
            // ProtectionRowKnotKe. Its change test likewise depends on that type's != operator.
            ProtectionRowKnotKe = new RegionizedConfigurationItemViewModel<UnionKeKeyOrId>(ConfigurationProperties.ProtectionRowKnotKe)
            {
                GetRegionInfo = (regionKey) => new RegionItemInfo<UnionKeKeyOrId>()
                {
                    RegionKey = regionKey,
                    IsActiveRegion = regionKey.Key == singlePatternKey.Key,
                    ConfigurationProperty = ConfigurationProperties.ProtectionRowKnotKe,
                    RegionValue = GetConfig(regionKey).ProtectionRowKnotKe,
                },
                GetValue = () => GetSinglePatternCurrentConfig().ProtectionRowKnotKe,
                SetValue = (value) =>
                {
                    var config = GetSinglePatternCurrentConfig();
                    if (config.ProtectionRowKnotKe != value)
                    {
                        config.ProtectionRowKnotKe = value;
                        return true;
                    }

                    return false;
                }
            };

            if (sectionViewModel != null && ProtectionRowKnotKe.SectionViewModelBase == null)
            {
                ProtectionRowKnotKe.SectionViewModelBase = sectionViewModel;
            }

            ProtectionRowKnotKe.ResetValue = ResetValue;
            ProtectionRowKnotKe.GetIsRegionized = IsRegionized;

            return ProtectionRowKnotKe;
        }

        public IRegionizedConfigurationItemViewModel InitKwShapeCuttingOutKindVm(SectionViewModelBase sectionViewModel)
        {
            // This is the only item in the file built as a
            // RegionizedConfigurationComboItemViewModel. The property and ConfigurationProperties
            // entry are named KwShapeCuttingOutKind, while the config member is KwShapeCuttingOut.
            KwShapeCuttingOutKind = new RegionizedConfigurationComboItemViewModel<KwShapeCuttingOutKind>(ConfigurationProperties.KwShapeCuttingOutKind)
            {
                GetRegionInfo = (regionKey) => new RegionItemInfo<KwShapeCuttingOutKind>()
                {
                    RegionKey = regionKey,
                    IsActiveRegion = regionKey.Key == singlePatternKey.Key,
                    ConfigurationProperty = ConfigurationProperties.KwShapeCuttingOutKind,
                    RegionValue = GetConfig(regionKey).KwShapeCuttingOut,
                },
                GetValue = () => GetSinglePatternCurrentConfig().KwShapeCuttingOut,
                SetValue = (value) =>
                {
                    var config = GetSinglePatternCurrentConfig();
                    // The enum values are compared directly, so reselecting the current entry
                    // returns false without touching the config.
                    if (config.KwShapeCuttingOut != value)
                    {
                        config.KwShapeCuttingOut = value;
                        return true;
                    }

                    return false;
                }
            };

            if (sectionViewModel != null && KwShapeCuttingOutKind.SectionViewModelBase == null)
            {
                KwShapeCuttingOutKind.SectionViewModelBase = sectionViewModel;
            }

            KwShapeCuttingOutKind.ResetValue = ResetValue;
            KwShapeCuttingOutKind.GetIsRegionized = IsRegionized;

            return KwShapeCuttingOutKind;
        }

        public IRegionizedConfigurationItemViewModel InitKwDistanceSleeveBodyVm(SectionViewModelBase sectionViewModel)
        {
            // The value type is byte, so this distance can only hold 0 to 255. Wider values cannot
            // reach the config through SetValue, because the delegate's parameter is a byte.
            KwDistanceSleeveBody = new RegionizedConfigurationItemViewModel<byte>(ConfigurationProperties.KwDistanceSleeveBody)
            {
                GetRegionInfo = (regionKey) => new RegionItemInfo<byte>()
                {
                    RegionKey = regionKey,
                    IsActiveRegion = regionKey.Key == singlePatternKey.Key,
                    ConfigurationProperty = ConfigurationProperties.KwDistanceSleeveBody,
                    RegionValue = GetConfig(regionKey).KwDistanceSleeveBody,
                },
                GetValue = () => GetSinglePatternCurrentConfig().KwDistanceSleeveBody,
                SetValue = (value) =>
                {
                    var config = GetSinglePatternCurrentConfig();
                    // Byte comparison is by value. Writing 12 over 12 is reported as no change.
                    if (config.KwDistanceSleeveBody != value)
                    {
                        config.KwDistanceSleeveBody = value;
                        return true;
                    }

                    return false;
                }
            };

            if (sectionViewModel != null && KwDistanceSleeveBody.SectionViewModelBase == null)
            {
                KwDistanceSleeveBody.SectionViewModelBase = sectionViewModel;
            }

            KwDistanceSleeveBody.ResetValue = ResetValue;
            KwDistanceSleeveBody.GetIsRegionized = IsRegionized;

            return KwDistanceSleeveBody;
        }

        public IRegionizedConfigurationItemViewModel InitProtectionRowColorModeVm(SectionViewModelBase sectionViewModel)
        {
            // This item holds an enum value but is built as the plain item type, unlike the combo
            // item used for KwShapeCuttingOutKind above.
            ProtectionRowColorMode = new RegionizedConfigurationItemViewModel<ProtectionRowColorModeKind>(ConfigurationProperties.ProtectionRowColorMode)
            {
                GetRegionInfo = (regionKey) => new RegionItemInfo<ProtectionRowColorModeKind>()
                {
                    RegionKey = regionKey,
                    IsActiveRegion = regionKey.Key == singlePatternKey.Key,
                    ConfigurationProperty = ConfigurationProperties.ProtectionRowColorMode,
                    RegionValue = GetConfig(regionKey).ProtectionRowColorMode,
                },
                GetValue = () => GetSinglePatternCurrentConfig().ProtectionRowColorMode,
                SetValue = (value) =>
                {
                    var config = GetSinglePatternCurrentConfig();
                    if (config.ProtectionRowColorMode != value)
                    {
                        config.ProtectionRowColorMode = value;
                        return true;
                    }

                    return false;
                }
            };

            if (sectionViewModel != null && ProtectionRowColorMode.SectionViewModelBase == null)
            {
                ProtectionRowColorMode.SectionViewModelBase = sectionViewModel;
            }

            ProtectionRowColorMode.ResetValue = ResetValue;
            ProtectionRowColorMode.GetIsRegionized = IsRegionized;

            return ProtectionRowColorMode;
        }        

        /// <summary>
        /// These multi-fabric-pieces items have private setters, so only this class can replace
        /// them. Outside code receives them through these getters or through the value an Init
        /// method returns.
        /// </summary>
        public IRegionizedConfigurationItemViewModel IsMultiFabricPiecesActive { get; private set; }
        public IRegionizedConfigurationItemViewModel MultiFabricPiecesNumberOfRepeats { get; private set; }
        public IRegionizedConfigurationItemViewModel MultiFabricPiecesDistanceFromMiddleNeedles { get; private set; }
        public IRegionizedConfigurationItemViewModel MultiFabricPiecesDistanceBetweenBordersNeedles { get; private set; }
        public IRegionizedConfigurationItemViewModel MultiFabricPiecesByDesignDistanceFromMiddleNeedles { get; private set; }
        public IRegionizedConfigurationItemViewModel MultiFabricPiecesByDesignDistanceBetweenBordersNeedles { get; private set; }
        public IRegionizedConfigurationItemViewModel MultiFabricPiecesByDesignDistanceMode { get; private set; }
        public IRegionizedConfigurationItemViewModel MultiFabricPiecesDistanceMode { get; private set; }

        /// <summary>
        /// The on/off switch for multi-fabric pieces is a boolean item like UseProtectionRow.
        /// Writing the same flag again leaves the config untouched and returns false.
        /// </summary>
        public IRegionizedConfigurationItemViewModel InitIsMultiFabricPiecesActiveVm(SectionViewModelBase sectionViewModel)
        {
            IsMultiFabricPiecesActive = new RegionizedConfigurationItemViewModel<bool>(ConfigurationProperties.IsMultiFabricPiecesActive)
            {
                GetRegionInfo = (regionKey) => new RegionItemInfo<bool>()
                {
                    RegionKey = regionKey,
                    IsActiveRegion = regionKey.Key == singlePatternKey.Key,
                    ConfigurationProperty = ConfigurationProperties.IsMultiFabricPiecesActive,
                    RegionValue = GetConfig(regionKey).IsMultiFabricPiecesActive,
                },
                GetValue = () => GetSinglePatternCurrentConfig().IsMultiFabricPiecesActive,
                SetValue = (value) =>
                {
                    var config = GetSinglePatternCurrentConfig();
                    if (config.IsMultiFabricPiecesActive != value)
                    {
                        config.IsMultiFabricPiecesActive = value;
                        return true;
                    }

                    return false;
                }
            };

            if (sectionViewModel != null && IsMultiFabricPiecesActive.SectionViewModelBase == null)
            {
                IsMultiFabricPiecesActive.SectionViewModelBase = sectionViewModel;
            }

            IsMultiFabricPiecesActive.ResetValue = ResetValue;
            IsMultiFabricPiecesActive.GetIsRegionized = IsRegionized;

            return IsMultiFabricPiecesActive;
        }

        public IRegionizedConfigurationItemViewModel InitMultiFabricPiecesNumberOfRepeatsVm(SectionViewModelBase sectionViewModel)
        {
            // The repeat count is a ushort, so it ranges from 0 to 65535. The item itself sets no
            // lower or upper bound beyond that type.
            MultiFabricPiecesNumberOfRepeats = new RegionizedConfigurationItemViewModel<ushort>(ConfigurationProperties.MultiFabricPiecesNumberOfRepeats)
            {
                GetRegionInfo = (regionKey) => new RegionItemInfo<ushort>()
                {
                    RegionKey = regionKey,
                    IsActiveRegion = regionKey.Key == singlePatternKey.Key,
                    ConfigurationProperty = ConfigurationProperties.MultiFabricPiecesNumberOfRepeats,
                    RegionValue = GetConfig(regionKey).MultiFabricPiecesNumberOfRepeats,
                },
                GetValue = () => GetSinglePatternCurrentConfig().MultiFabricPiecesNumberOfRepeats,
                SetValue = (value) =>
                {
                    var config = GetSinglePatternCurrentConfig();
                    if (config.MultiFabricPiecesNumberOfRepeats != value)
                    {
                        config.MultiFabricPiecesNumberOfRepeats = value;
                        return true;
                    }

                    return false;
                }
            };

            if (sectionViewModel != null && MultiFabricPiecesNumberOfRepeats.SectionViewModelBase == null)
            {
                MultiFabricPiecesNumberOfRepeats.SectionViewModelBase = sectionViewModel;
            }

            MultiFabricPiecesNumberOfRepeats.ResetValue = ResetValue;
            MultiFabricPiecesNumberOfRepeats.GetIsRegionized = IsRegionized;

            return MultiFabricPiecesNumberOfRepeats;
        }

        public IRegionizedConfigurationItemViewModel InitMultiFabricPiecesDistanceFromMiddleNeedlesVm(SectionViewModelBase sectionViewModel)
        {
            // This needle distance is also a ushort, read and written on the current config like
            // the repeat count. Its region info carries no table reference, unlike the color keys.
            MultiFabricPiecesDistanceFromMiddleNeedles = new RegionizedConfigurationItemViewModel<ushort>(ConfigurationProperties.MultiFabricPiecesDistanceFromMiddleNeedles)
            {
                GetRegionInfo = (regionKey) => new RegionItemInfo<ushort>()
                {
                    RegionKey = regionKey,
                    IsActiveRegion = regionKey.Key == singlePatternKey.Key,
                    ConfigurationProperty = ConfigurationProperties.MultiFabricPiecesDistanceFromMiddleNeedles,
                    RegionValue = GetConfig(regionKey).MultiFabricPiecesDistanceFromMiddleNeedles,
                },
                GetValue = () => GetSinglePatternCurrentConfig().MultiFabricPiecesDistanceFromMiddleNeedles,
                SetValue = (value) =>
                {
                    var config = GetSinglePatternCurrentConfig();
                    // Only a differing ushort is stored. For example, 40 over 40 returns false,
                    // and 41 over 40 writes and returns true.
                    if (config.MultiFabricPiecesDistanceFromMiddleNeedles != value)
                    {
                        config.MultiFabricPiecesDistanceFromMiddleNeedles = value;
                        return true;
                    }

                    return false;
                }
            };

            if (sectionViewModel != null && MultiFabricPiecesDistanceFromMiddleNeedles.SectionViewModelBase == null)
            {
                MultiFabricPiecesDistanceFromMiddleNeedles.SectionViewModelBase = sectionViewModel;
            }

            MultiFabricPiecesDistanceFromMiddleNeedles.ResetValue = ResetValue;
            MultiFabricPiecesDistanceFromMiddleNeedles.GetIsRegionized = IsRegionized;

            // As in every Init method here, the returned item is the one just stored in the
            // property, with its section and shared handlers already attached.
            return MultiFabricPiecesDistanceFromMiddleNeedles;
        }
    }
}
