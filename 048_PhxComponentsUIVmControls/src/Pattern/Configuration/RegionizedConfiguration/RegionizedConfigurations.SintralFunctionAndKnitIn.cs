/*
 * Builds the regionized configuration items for Sintral function calls, knitting-piece transitions
 * and knit-in settings. Each item is stored in its own property of RegionizedConfigurations and
 * also returned, so calling an Init method again replaces the stored item. Every item gets a
 * GetRegionInfo callback that, for a region key, marks the region active when its key equals
 * singlePatternKey and reads that region's value through GetConfig. Each item is wired to the
 * shared ResetValue and IsRegionized members. The Sintral function items also refer to
 * TableGlobalSintralFunctionCall, and the two knit-in items add GetValue and SetValue that work on
 * the current single-pattern configuration.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Infrastructure;
using Phx.Components.UI.VmControls.Pattern.Configuration.Helper;
using Phx.Components.UI.VmControls.Pattern.Configuration.Interfaces;
using Phx.Components.UI.VmControls.Pattern.Configuration.Sections;
using System;

namespace Phx.Components.UI.VmControls.Pattern.Configuration.RegionizedConfiguration
{
	public partial class RegionizedConfigurations : ICleanup
	{
		/// <summary>
		/// Builds the item for the one-part comb-thread function call and stores it in
		/// SintralFunctionCombThread, replacing any item an earlier call stored there.
		/// </summary>
		public IRegionizedConfigurationItemViewModel InitSintralFunctionCombThreadVm(SectionViewModelBase sectionViewModel)
		{
			SintralFunctionCombThread = new RegionizedConfigurationItemViewModel<Key16>(ConfigurationProperties.SintralFunctionCombTheadKey)
			{
				GetRegionInfo = (Key16 regionKey) =>
					{
						// Evaluated on each call, not at init, so IsActiveRegion and RegionValue
						// follow whatever singlePatternKey and region config hold when the item
						// asks.
						return new RegionItemInfo<Key16>
						{
							RegionKey = regionKey,
							IsActiveRegion = regionKey.Key == singlePatternKey.Key,
							ConfigurationProperty = ConfigurationProperties.SintralFunctionCombTheadKey,
							TableRef = patternProjectData.TableGlobalSintralFunctionCall,
							RegionValue = GetConfig(regionKey).SintralFunctionCombTheadKey
						};
					}
			};

			// A null section leaves the item without a section, and a section already set on the
			// item is kept.
			if (sectionViewModel is not null && SintralFunctionCombThread.SectionViewModelBase is null)
			{
				SintralFunctionCombThread.SectionViewModelBase = sectionViewModel;
			}

			// Wired before returning so the caller never receives an item that cannot reset or
			// report regionizing.
			SintralFunctionCombThread.ResetValue = ResetValue;
			// Both delegates are members of this class, so every item built here resets and
			// reports regionizing through the same code.
			SintralFunctionCombThread.GetIsRegionized = IsRegionized;
			return SintralFunctionCombThread;
		}

		/// <summary>
		/// Builds the two-piece comb-thread function item the same way and stores it in
		/// SintralFunctionCombThread2Piece, replacing any earlier one.
		/// </summary>
		public IRegionizedConfigurationItemViewModel InitSintralFunctionCombThread2PieceVm(SectionViewModelBase sectionViewModel)
		{
			SintralFunctionCombThread2Piece = new RegionizedConfigurationItemViewModel<Key16>(ConfigurationProperties.SintralFunctionCombThead2PieceKey)
			{
				GetRegionInfo = (Key16 regionKey) =>
					{
						// The region value is read from SintralFunctionCombThead2PieceKey of each
						// region's configuration, and TableRef names the global Sintral function
						// call table.
						return new RegionItemInfo<Key16>
						{
							RegionKey = regionKey,
							IsActiveRegion = regionKey.Key == singlePatternKey.Key,
							ConfigurationProperty = ConfigurationProperties.SintralFunctionCombThead2PieceKey,
							TableRef = patternProjectData.TableGlobalSintralFunctionCall,
							RegionValue = GetConfig(regionKey).SintralFunctionCombThead2PieceKey
						};
					}
			};

			// The given section is used only when it is not null and the item has none yet.
			if (sectionViewModel is not null && SintralFunctionCombThread2Piece.SectionViewModelBase is null)
			{
				SintralFunctionCombThread2Piece.SectionViewModelBase = sectionViewModel;
			}

			SintralFunctionCombThread2Piece.ResetValue = ResetValue;
			SintralFunctionCombThread2Piece.GetIsRegionized = IsRegionized;
			return SintralFunctionCombThread2Piece;
		}

		public IRegionizedConfigurationItemViewModel InitSintralFunctionKnittingPieceTransitionVm(SectionViewModelBase sectionViewModel)
		{
			// Builds the one-piece knitting-piece transition function item and stores it in
			// SintralFunctionKnittingPieceTransition.
			SintralFunctionKnittingPieceTransition = new RegionizedConfigurationItemViewModel<Key16>(ConfigurationProperties.SintralFunctionKnittingPieceTransition)
			{
				GetRegionInfo = (Key16 regionKey) =>
					{
						return new RegionItemInfo<Key16>
						{
							RegionKey = regionKey,
							IsActiveRegion = regionKey.Key == singlePatternKey.Key,
							ConfigurationProperty = ConfigurationProperties.SintralFunctionKnittingPieceTransition,
							TableRef = patternProjectData.TableGlobalSintralFunctionCall,
							RegionValue = GetConfig(regionKey).SintralFunctionKnittingPieceTransition
						};
					}
			};

			if (sectionViewModel is not null && SintralFunctionKnittingPieceTransition.SectionViewModelBase is null)
			{
				SintralFunctionKnittingPieceTransition.SectionViewModelBase = sectionViewModel;
			}

			SintralFunctionKnittingPieceTransition.ResetValue = ResetValue;
			SintralFunctionKnittingPieceTransition.GetIsRegionized = IsRegionized;
			return SintralFunctionKnittingPieceTransition;
		}

		/// <summary>
		/// ResetValue and GetIsRegionized are set in the initializer here, before the section
		/// check, which leaves the item wired the same way.
		/// </summary>
		public RegionizedConfigurationItemViewModel InitKnittingPieceTransitionKePropertiesVm(SectionViewModelBase sectionViewModel)
		{
			// Unlike the other items, this one is built from a SubstituteProperty and returned as
			// the concrete type, while its region info reports KnittingPieceTransitionKeKey.
			KnittingPieceTransitionKeProperties = new RegionizedConfigurationItemViewModel(SubstituteProperty.KnittingPieceTransitionKeProperties)
			{
				GetIsRegionized = IsRegionized,
				ResetValue = ResetValue,
				GetRegionInfo = (Key16 regionKey) =>
				{
					// Region values are UnionKeKeyOrId taken from KnittingPieceTransitionKe and
					// carry no TableRef, unlike the Sintral function items.
					return new RegionItemInfo<UnionKeKeyOrId>
					{
						RegionKey = regionKey,
						IsActiveRegion = regionKey.Key == singlePatternKey.Key,
						ConfigurationProperty = ConfigurationProperties.KnittingPieceTransitionKe,
						RegionValue = GetConfig(regionKey).KnittingPieceTransitionKe
					};
				}
			};

			if (sectionViewModel is not null && KnittingPieceTransitionKeProperties.SectionViewModelBase is null)
			{
				KnittingPieceTransitionKeProperties.SectionViewModelBase = sectionViewModel;
			}

			return KnittingPieceTransitionKeProperties;
		}

		public IRegionizedConfigurationItemViewModel InitSintralFunctionKnittingPieceTransition2PiecesVm(SectionViewModelBase sectionViewModel)
		{
			// Builds the two-piece transition function item like the one-piece one and stores it
			// in SintralFunctionKnittingPieceTransition2Pieces.
			SintralFunctionKnittingPieceTransition2Pieces = new RegionizedConfigurationItemViewModel<Key16>(ConfigurationProperties.SintralFunctionKnittingPieceTransition2Pieces)
			{
				GetRegionInfo = (Key16 regionKey) =>
					{
						return new RegionItemInfo<Key16>
						{
							RegionKey = regionKey,
							IsActiveRegion = regionKey.Key == singlePatternKey.Key,
							ConfigurationProperty = ConfigurationProperties.SintralFunctionKnittingPieceTransition2Pieces,
							TableRef = patternProjectData.TableGlobalSintralFunctionCall,
							RegionValue = GetConfig(regionKey).SintralFunctionKnittingPieceTransition2Pieces
						};
					}
			};

			if (sectionViewModel is not null && SintralFunctionKnittingPieceTransition2Pieces.SectionViewModelBase is null)
			{
				SintralFunctionKnittingPieceTransition2Pieces.SectionViewModelBase = sectionViewModel;
			}

			SintralFunctionKnittingPieceTransition2Pieces.ResetValue = ResetValue;
			SintralFunctionKnittingPieceTransition2Pieces.GetIsRegionized = IsRegionized;
			return SintralFunctionKnittingPieceTransition2Pieces;
		}

		public IRegionizedConfigurationItemViewModel InitKnitInOnePartKeVm(SectionViewModelBase sectionViewModel)
		{
			// Besides region info, this item reads and writes KnitInOnePartKe of the current
			// single-pattern configuration, so edits go to that configuration only.
			KnitInOnePartKe = new RegionizedConfigurationItemViewModel<UnionKeKeyOrId>(ConfigurationProperties.KnitInOnePartKe)
			{
				GetRegionInfo = (Key16 regionKey) =>
				{
					return new RegionItemInfo<UnionKeKeyOrId>
					{
						RegionKey = regionKey,
						IsActiveRegion = regionKey.Key == singlePatternKey.Key,
						ConfigurationProperty = ConfigurationProperties.KnitInOnePartKe,
						RegionValue = GetConfig(regionKey).KnitInOnePartKe
					};
				},
				GetValue = () => GetSinglePatternCurrentConfig().KnitInOnePartKe,
				SetValue = (UnionKeKeyOrId value) =>
				{
					// Fetched on each write, so the value lands in whatever configuration is
					// current at that moment.
					IConfigurationData itemConfigs = GetSinglePatternCurrentConfig();

					// Returns true only on a real change, so writing the current value again
					// reports nothing changed.
					if (itemConfigs.KnitInOnePartKe != value)
					{
						itemConfigs.KnitInOnePartKe = value;
						return true;
					}

					// Example: if KnitInOnePartKe already equals value, nothing is written and the
					// result is false.
					return false;
				}
			};

			if (sectionViewModel is not null && KnitInOnePartKe.SectionViewModelBase is null)
			{
				KnitInOnePartKe.SectionViewModelBase = sectionViewModel;
			}

			// Wired after the section check, as for the Sintral function items.
			KnitInOnePartKe.ResetValue = ResetValue;
			KnitInOnePartKe.GetIsRegionized = IsRegionized;
			return KnitInOnePartKe;
		}

		public IRegionizedConfigurationItemViewModel InitKnitInTwoPartsKeVm(SectionViewModelBase sectionViewModel)
		{
			// Two-part counterpart of the one-part knit-in item, stored in KnitInTwoPartsKe and
			// bound to KnitInTwoPartsKe in each region's configuration and in the current
			// single-pattern configuration.
			KnitInTwoPartsKe = new RegionizedConfigurationItemViewModel<UnionKeKeyOrId>(ConfigurationProperties.KnitInTwoPartsKe)
			{
				GetRegionInfo = (Key16 regionKey) =>
				{
					return new RegionItemInfo<UnionKeKeyOrId>
					{
						RegionKey = regionKey,
						IsActiveRegion = regionKey.Key == singlePatternKey.Key,
						ConfigurationProperty = ConfigurationProperties.KnitInTwoPartsKe,
						RegionValue = GetConfig(regionKey).KnitInTwoPartsKe
					};
				},
				GetValue = () => GetSinglePatternCurrentConfig().KnitInTwoPartsKe,
				SetValue = (UnionKeKeyOrId value) =>
				{
					// Read fresh on every write, as in the one-part setter.
					IConfigurationData itemConfigs = GetSinglePatternCurrentConfig();

					// Same rule as the one-part item: true only when the stored value actually
					// differs.
					if (itemConfigs.KnitInTwoPartsKe != value)
					{
						itemConfigs.KnitInTwoPartsKe = value;
						return true;
					}

					return false;
				}
			};

			if (sectionViewModel is not null && KnitInTwoPartsKe.SectionViewModelBase is null)
			{
				KnitInTwoPartsKe.SectionViewModelBase = sectionViewModel;
			}

			KnitInTwoPartsKe.ResetValue = ResetValue;
			KnitInTwoPartsKe.GetIsRegionized = IsRegionized;
			return KnitInTwoPartsKe;
		}

		/// <summary>
		/// Visible only inside this assembly; it is a plain EventHandler with no argument type of
		/// its own.
		/// </summary>
		internal event EventHandler RegionInfoChanged;
	}
}
