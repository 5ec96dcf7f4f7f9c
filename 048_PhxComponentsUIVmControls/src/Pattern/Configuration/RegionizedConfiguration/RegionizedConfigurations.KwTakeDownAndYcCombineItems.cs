/*
 * Builds eight view models for regionized configuration settings, each bound to one field of the
 * config record through delegates on this partial class. Each Init method creates the item and
 * gives it GetRegionInfo, which reads that field for any region key and marks the region whose key
 * matches singlePatternKey. It also gives GetValue and SetValue, which go through
 * GetSinglePatternCurrentConfig. It then attaches the section view model if one is given, routes
 * reset and the regionized check back to this class, stores the item in its property and returns
 * it. The lambdas read state when they run, so later changes to singlePatternKey or the current
 * config reach the items without rebuilding them.
 */
using Phx.Components.Base.Extensions;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base.Pattern.Configuration;
using Phx.Widgets.Localization;
using System.Windows;
using Phx.Components.DataStore.Utils;
using Phx.Components.UI.VmControls.Pattern.Configuration.Interfaces;
using Phx.Components.UI.VmControls.Pattern.Configuration.Sections;
using UnionKeOrId = Phx.Components.Data.PatternData.UnionKeKeyOrId;

namespace Phx.Components.UI.VmControls.Pattern.Configuration.RegionizedConfiguration
{
	/// <summary>
	/// This class needs to be passed in to a UserControl via <see cref="FrameworkElement.DataContext"/>
	/// </summary>
	public partial class RegionizedConfigurations : ICleanup
	{
		/// <summary>
		/// With this methods a new <see cref="IConfigurationItem{UnionKeyOrId}"/> is created that supports aggregation and
		/// working with regionized configurations.
		/// </summary>
		/// <param name="sectionViewModel">The corresponding <see cref="SectionViewModel"/>. <c>null</c> for process documents.</param>
		/// <returns></returns>
		public IRegionizedConfigurationItemViewModel InitBorderFixationRightAndLeftKnittingElementVm(SectionViewModelBase sectionViewModel)
		{
			// Each call builds a new instance and overwrites the property. Unlike the combo
			// variants used below for enum and number settings, this is the plain item type with
			// UnionKeOrId values.
			this.BorderFixationRightAndLeftKnittingElement = new RegionizedConfigurationItemViewModel<UnionKeOrId>(
				ConfigurationProperties.BorderFixationRightAndLeftKnittingElement)
			{
				GetRegionInfo = (regionKey) =>
				{
					// Runs once per region key and builds a fresh snapshot each time, so the value
					// reported is whatever GetConfig holds for that region at the moment of the
					// call. Only the Key parts are compared: a region whose Key equals
					// singlePatternKey.Key is flagged active, and every other region is not.
					return new RegionItemInfo<UnionKeOrId>()
					{
						RegionKey = regionKey,
						IsActiveRegion = regionKey.Key == singlePatternKey.Key,
						ConfigurationProperty = ConfigurationProperties.BorderFixationRightAndLeftKnittingElement,
						RegionValue = this.GetConfig(regionKey).BorderFixationRightAndLeftKnittingElement
					};
				},
				GetValue = () => { return this.GetSinglePatternCurrentConfig().BorderFixationRightAndLeftKnittingElement; },
				SetValue = (value) =>
				{
					// The current config is fetched on every set instead of being cached, so the
					// value is written to whichever config is current when the user makes the
					// change.
					var cfg = this.GetSinglePatternCurrentConfig();
					// Returns true only when the stored value actually changes. Writing the value
					// already stored leaves the config untouched and returns false, so the bool
					// tells the caller whether anything was written.
					if (cfg.BorderFixationRightAndLeftKnittingElement != value)
					{
						cfg.BorderFixationRightAndLeftKnittingElement = value;
						return true;
					}
					return false;
				}
			};

			// The second condition keeps a section view model already on the item from being
			// overwritten. A null argument skips this step, and the hooks below are attached
			// either way.
			if (sectionViewModel != null && this.BorderFixationRightAndLeftKnittingElement.SectionViewModelBase == null)
			{
				this.BorderFixationRightAndLeftKnittingElement.SectionViewModelBase = sectionViewModel;
			}
			// The item's reset request is passed to this class, which handles the reset for the
			// property the item gives it. Every item built in this file shares that handling.
			this.BorderFixationRightAndLeftKnittingElement.ResetValue = (property) => { this.ResetValue(property); };
			// Whether the property is regionized is decided by this class, not by the item, so all
			// items here answer the same way for the same property.
			this.BorderFixationRightAndLeftKnittingElement.GetIsRegionized = (property) => { return this.IsRegionized(property); };
			// The same instance is stored and returned, so the caller and this class hold one
			// shared item.
			return this.BorderFixationRightAndLeftKnittingElement;
		}

		/// <summary>
		/// With this methods a new <see cref="IConfigurationItem{UnionKeyOrId}"/> is created that supports aggregation and
		/// working with regionized configurations.
		/// </summary>
		/// <param name="sectionViewModel">The corresponding <see cref="SectionViewModel"/>. <c>null</c> for process documents.</param>
		/// <returns></returns>
		public IRegionizedConfigurationItemViewModel InitKwOpenMainTakeDownMethodVm(SectionViewModelBase sectionViewModel)
		{
			// Enum setting, so it uses the combo variant of the item view model. Apart from the
			// type argument and the field it reads, the wiring matches the border fixation item
			// above.
			this.KwOpenMainTakeDownMethod = new RegionizedConfigurationComboItemViewModel<KwOpenMainTakeDownKind>(
				ConfigurationProperties.KwOpenMainTakeDownMethod)
			{
				GetRegionInfo = (regionKey) =>
				{
					// Reports the KwOpenMainTakeDownKind value that GetConfig stores for this
					// region.
					return new RegionItemInfo<KwOpenMainTakeDownKind>()
					{
						RegionKey = regionKey,
						IsActiveRegion = regionKey.Key == singlePatternKey.Key,
						ConfigurationProperty = ConfigurationProperties.KwOpenMainTakeDownMethod,
						RegionValue = this.GetConfig(regionKey).KwOpenMainTakeDownMethod
					};
				},
				GetValue = () => { return GetSinglePatternCurrentConfig().KwOpenMainTakeDownMethod; },
				SetValue = (value) =>
				{
					var cfg = this.GetSinglePatternCurrentConfig();
					// Enum values are compared by value, so choosing the same kind again returns
					// false and writes nothing.
					if (cfg.KwOpenMainTakeDownMethod != value)
					{
						cfg.KwOpenMainTakeDownMethod = value;
						return true;
					}
					return false;
				}
			};

			if (sectionViewModel != null && this.KwOpenMainTakeDownMethod.SectionViewModelBase == null)
			{
				this.KwOpenMainTakeDownMethod.SectionViewModelBase = sectionViewModel;
			}
			this.KwOpenMainTakeDownMethod.ResetValue = (property) => { this.ResetValue(property); };
			this.KwOpenMainTakeDownMethod.GetIsRegionized = (property) => { return this.IsRegionized(property); };
			return this.KwOpenMainTakeDownMethod;
		}

		/// <summary>
		/// With this methods a new <see cref="IConfigurationItem{UnionKeyOrId}"/> is created that supports aggregation and
		/// working with regionized configurations.
		/// </summary>
		/// <param name="sectionViewModel">The corresponding <see cref="SectionViewModel"/>. <c>null</c> for process documents.</param>
		/// <returns></returns>
		public IRegionizedConfigurationItemViewModel InitKwOpenMainTakeDownWaitingTimeSecondsVm(SectionViewModelBase sectionViewModel)
		{
			// A byte-typed setting in a combo item, so its values can only range from 0 to 255.
			this.KwOpenMainTakeDownWaitingTimeSeconds = new RegionizedConfigurationComboItemViewModel<byte>(
				ConfigurationProperties.KwOpenMainTakeDownWaitingTimeSeconds)
			{
				GetRegionInfo = (regionKey) =>
				{
					return new RegionItemInfo<byte>()
					{
						RegionKey = regionKey,
						IsActiveRegion = regionKey.Key == singlePatternKey.Key,
						ConfigurationProperty = ConfigurationProperties.KwOpenMainTakeDownWaitingTimeSeconds,
						RegionValue = this.GetConfig(regionKey).KwOpenMainTakeDownWaitingTimeSeconds
					};
				},
				GetValue = () => { return GetSinglePatternCurrentConfig().KwOpenMainTakeDownWaitingTimeSeconds; },
				SetValue = (value) =>
				{
					var cfg = this.GetSinglePatternCurrentConfig();
					// No clamping happens here: any byte the combo supplies is stored if it
					// differs from the current one.
					if (cfg.KwOpenMainTakeDownWaitingTimeSeconds != value)
					{
						cfg.KwOpenMainTakeDownWaitingTimeSeconds = value;
						return true;
					}
					return false;
				}
			};

			if (sectionViewModel != null && this.KwOpenMainTakeDownWaitingTimeSeconds.SectionViewModelBase == null)
			{
				this.KwOpenMainTakeDownWaitingTimeSeconds.SectionViewModelBase = sectionViewModel;
			}
			this.KwOpenMainTakeDownWaitingTimeSeconds.ResetValue = (property) => { this.ResetValue(property); };
			this.KwOpenMainTakeDownWaitingTimeSeconds.GetIsRegionized = (property) => { return this.IsRegionized(property); };
			return this.KwOpenMainTakeDownWaitingTimeSeconds;
		}

		/// <summary>
		/// With this methods a new <see cref="IConfigurationItem{UnionKeyOrId}"/> is created that supports aggregation and
		/// working with regionized configurations.
		/// </summary>
		/// <param name="sectionViewModel">The corresponding <see cref="SectionViewModel"/>. <c>null</c> for process documents.</param>
		/// <returns></returns>
		public IRegionizedConfigurationItemViewModel InitKwOpenMainTakeDownAfterNarrowingCountVm(SectionViewModelBase sectionViewModel)
		{
			// A ushort count, ranging from 0 to 65535, also shown through the combo variant.
			this.KwOpenMainTakeDownAfterNarrowingCount = new RegionizedConfigurationComboItemViewModel<ushort>(
				ConfigurationProperties.KwOpenMainTakeDownAfterNarrowingCount)
			{
				GetRegionInfo = (regionKey) =>
				{
					return new RegionItemInfo<ushort>()
					{
						RegionKey = regionKey,
						IsActiveRegion = regionKey.Key == singlePatternKey.Key,
						ConfigurationProperty = ConfigurationProperties.KwOpenMainTakeDownAfterNarrowingCount,
						RegionValue = this.GetConfig(regionKey).KwOpenMainTakeDownAfterNarrowingCount
					};
				},
				GetValue = () => { return GetSinglePatternCurrentConfig().KwOpenMainTakeDownAfterNarrowingCount; },
				SetValue = (value) =>
				{
					var cfg = this.GetSinglePatternCurrentConfig();
					// Same change check as above: an equal count is not rewritten and returns
					// false.
					if (cfg.KwOpenMainTakeDownAfterNarrowingCount != value)
					{
						cfg.KwOpenMainTakeDownAfterNarrowingCount = value;
						return true;
					}
					return false;
				}
			};

			if (sectionViewModel != null && this.KwOpenMainTakeDownAfterNarrowingCount.SectionViewModelBase == null)
			{
				this.KwOpenMainTakeDownAfterNarrowingCount.SectionViewModelBase = sectionViewModel;
			}
			this.KwOpenMainTakeDownAfterNarrowingCount.ResetValue = (property) => { this.ResetValue(property); };
			this.KwOpenMainTakeDownAfterNarrowingCount.GetIsRegionized = (property) => { return this.IsRegionized(property); };
			return this.KwOpenMainTakeDownAfterNarrowingCount;
		}

		/// <summary>
		/// With this methods a new <see cref="IConfigurationItem{UnionKeyOrId}"/> is created that supports aggregation and
		/// working with regionized configurations.
		/// </summary>
		/// <param name="sectionViewModel">The corresponding <see cref="SectionViewModel"/>. <c>null</c> for process documents.</param>
		/// <returns></returns>
		public IRegionizedConfigurationItemViewModel InitIsKwWideningCorrection(SectionViewModelBase sectionViewModel)
		{
			// The names differ here: the item property is IsKwWideningCorrection, but it reads and
			// writes the config field KwWideningCorrection under the
			// ConfigurationProperties.KwWideningCorrection key.
			this.IsKwWideningCorrection = new RegionizedConfigurationItemViewModel<bool>(
				ConfigurationProperties.KwWideningCorrection)
			{
				GetRegionInfo = (regionKey) =>
				{
					return new RegionItemInfo<bool>()
					{
						RegionKey = regionKey,
						IsActiveRegion = regionKey.Key == singlePatternKey.Key,
						ConfigurationProperty = ConfigurationProperties.KwWideningCorrection,
						RegionValue = this.GetConfig(regionKey).KwWideningCorrection
					};
				},
				GetValue = () => { return GetSinglePatternCurrentConfig().KwWideningCorrection; },
				SetValue = (value) =>
				{
					var cfg = this.GetSinglePatternCurrentConfig();
					// For bool settings, SetValue returns true only on an actual toggle, for
					// example false to true.
					if (cfg.KwWideningCorrection != value)
					{
						cfg.KwWideningCorrection = value;
						return true;
					}
					return false;
				}
			};

			if (sectionViewModel != null && this.IsKwWideningCorrection.SectionViewModelBase == null)
			{
				this.IsKwWideningCorrection.SectionViewModelBase = sectionViewModel;
			}
			this.IsKwWideningCorrection.ResetValue = (property) => { this.ResetValue(property); };
			this.IsKwWideningCorrection.GetIsRegionized = (property) => { return this.IsRegionized(property); };
			return this.IsKwWideningCorrection;
		}

		/// <summary>
		/// With this methods a new <see cref="IConfigurationItem{UnionKeyOrId}"/> is created that supports aggregation and
		/// working with regionized configurations.
		/// </summary>
		/// <param name="sectionViewModel">The corresponding <see cref="SectionViewModel"/>. <c>null</c> for process documents.</param>
		/// <returns></returns>
		public IRegionizedConfigurationItemViewModel InitIsNPJCombineYarnCarriersVm(SectionViewModelBase sectionViewModel)
		{
			// Here the item, the config field and the ConfigurationProperties key all share one
			// name, unlike the widening correction item above.
			this.IsNPJCombineYarnCarriers = new RegionizedConfigurationItemViewModel<bool>(
				ConfigurationProperties.IsNPJCombineYarnCarriers)
			{
				GetRegionInfo = (regionKey) =>
				{
					return new RegionItemInfo<bool>()
					{
						RegionKey = regionKey,
						IsActiveRegion = regionKey.Key == singlePatternKey.Key,
						ConfigurationProperty = ConfigurationProperties.IsNPJCombineYarnCarriers,
						RegionValue = this.GetConfig(regionKey).IsNPJCombineYarnCarriers
					};
				},
				GetValue = () => { return GetSinglePatternCurrentConfig().IsNPJCombineYarnCarriers; },
				SetValue = (value) =>
				{
					var cfg = this.GetSinglePatternCurrentConfig();
					if (cfg.IsNPJCombineYarnCarriers != value)
					{
						cfg.IsNPJCombineYarnCarriers = value;
						return true;
					}
					return false;
				}
			};

			// Skipped when sectionViewModel is null, as for every item in this file.
			if (sectionViewModel != null && this.IsNPJCombineYarnCarriers.SectionViewModelBase == null)
			{
				this.IsNPJCombineYarnCarriers.SectionViewModelBase = sectionViewModel;
			}
			this.IsNPJCombineYarnCarriers.ResetValue = (property) => { this.ResetValue(property); };
			this.IsNPJCombineYarnCarriers.GetIsRegionized = (property) => { return this.IsRegionized(property); };
			return this.IsNPJCombineYarnCarriers;
		}


		/// <summary>
		/// With this methods a new <see cref="IConfigurationItem{UnionKeyOrId}"/> is created that supports aggregation and
		/// working with regionized configurations.
		/// </summary>
		/// <param name="sectionViewModel">The corresponding <see cref="SectionViewModel"/>. <c>null</c> for process documents.</param>
		/// <returns></returns>
		public IRegionizedConfigurationItemViewModel InitIsYcCombineIncludeRowsWithCAVm(SectionViewModelBase sectionViewModel)
		{
			// The config field and the ConfigurationProperties key are named
			// YcCombineIncludeRowsWithCA, while the item property has an Is prefix.
			this.IsYcCombineIncludeRowsWithCA = new RegionizedConfigurationItemViewModel<bool>(
				ConfigurationProperties.YcCombineIncludeRowsWithCA)
			{
				GetRegionInfo = (regionKey) =>
				{
					return new RegionItemInfo<bool>()
					{
						RegionKey = regionKey,
						IsActiveRegion = regionKey.Key == singlePatternKey.Key,
						ConfigurationProperty = ConfigurationProperties.YcCombineIncludeRowsWithCA,
						RegionValue = this.GetConfig(regionKey).YcCombineIncludeRowsWithCA
					};
				},
				GetValue = () => { return GetSinglePatternCurrentConfig().YcCombineIncludeRowsWithCA; },
				SetValue = (value) =>
				{
					var cfg = this.GetSinglePatternCurrentConfig();
					if (cfg.YcCombineIncludeRowsWithCA != value)
					{
						cfg.YcCombineIncludeRowsWithCA = value;
						return true;
					}
					return false;
				}
			};

			if (sectionViewModel != null && this.IsYcCombineIncludeRowsWithCA.SectionViewModelBase == null)
			{
				this.IsYcCombineIncludeRowsWithCA.SectionViewModelBase = sectionViewModel;
			}
			this.IsYcCombineIncludeRowsWithCA.ResetValue = (property) => { this.ResetValue(property); };
			this.IsYcCombineIncludeRowsWithCA.GetIsRegionized = (property) => { return this.IsRegionized(property); };
			return this.IsYcCombineIncludeRowsWithCA;
		}


		/// <summary>
		/// With this methods a new <see cref="IConfigurationItem{UnionKeyOrId}"/> is created that supports aggregation and
		/// working with regionized configurations.
		/// </summary>
		/// <param name="sectionViewModel">The corresponding <see cref="SectionViewModel"/>. <c>null</c> for process documents.</param>
		/// <returns></returns>
		public IRegionizedConfigurationItemViewModel InitCanShiftNeedleActionWhileKnitInRackingVm(SectionViewModelBase sectionViewModel)
		{
			// The ConfigurationProperties key KnittingInRackingShiftNeedleAction differs from the
			// config field CanShiftNeedleActionWhileKnitInRacking. The region info reports the
			// key, not the field name.
			this.CanShiftNeedleActionWhileKnitInRacking = new RegionizedConfigurationItemViewModel<bool>(
				ConfigurationProperties.KnittingInRackingShiftNeedleAction)
			{
				GetRegionInfo = (regionKey) =>
				{
					return new RegionItemInfo<bool>()
					{
						RegionKey = regionKey,
						IsActiveRegion = regionKey.Key == singlePatternKey.Key,
						ConfigurationProperty = ConfigurationProperties.KnittingInRackingShiftNeedleAction,
						RegionValue = this.GetConfig(regionKey).CanShiftNeedleActionWhileKnitInRacking
					};
				},
				GetValue = () => { return GetSinglePatternCurrentConfig().CanShiftNeedleActionWhileKnitInRacking; },
				SetValue = (value) =>
				{
					var cfg = this.GetSinglePatternCurrentConfig();
					if (cfg.CanShiftNeedleActionWhileKnitInRacking != value)
					{
						cfg.CanShiftNeedleActionWhileKnitInRacking = value;
						return true;
					}
					return false;
				}
			};

			if (sectionViewModel != null && this.CanShiftNeedleActionWhileKnitInRacking.SectionViewModelBase == null)
			{
				this.CanShiftNeedleActionWhileKnitInRacking.SectionViewModelBase = sectionViewModel;
			}
			this.CanShiftNeedleActionWhileKnitInRacking.ResetValue = (property) => { this.ResetValue(property); };
			this.CanShiftNeedleActionWhileKnitInRacking.GetIsRegionized = (property) => { return this.IsRegionized(property); };
			// Returned through the interface type, so callers need not know that the item holds
			// bool values.
			return this.CanShiftNeedleActionWhileKnitInRacking;
		}
	}
}
