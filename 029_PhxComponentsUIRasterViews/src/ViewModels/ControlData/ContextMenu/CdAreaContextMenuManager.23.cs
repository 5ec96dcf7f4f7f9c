/*
 * Part of the context-menu manager that finds a free color-arrangement name, records which tables'
 * IsUsed flags changed, marks the menu entry matching the current global drawing attribute, and
 * gives region-node repository items the active single-pattern key. The twelve IsUsedChanged
 * handlers only raise per-table flags, and nothing in this file clears them. UpdateGlobalStateFlag
 * and UpdateRegionNodes both read controlDataKindContextMenuItemsCache, keyed by raster-image
 * control-data kind. Both do nothing when the kind has no cached items. UpdateGlobalStateFlag
 * clears every active item's global flag before setting the matching one, so an older highlight
 * never survives.
 */
using IDrawingAttribute = Phx.Components.Business.IDrawingAttribute;
namespace Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu
{
	using Phx.Components.Business;
	using Phx.Components.Data;
	using Phx.Components.Data.PatternData;
	using Phx.Components.Data.PatternData.Config;
	using Phx.Components.Data.PatternData.Pattern;
	using Phx.Components.Data.PatternData.State;
	using Phx.Components.Data.PatternData.Tables;
	using Phx.Components.Infrastructure;
	using Phx.Components.Native;
	using Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.Base;
	using Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.TableItems;
	using Phx.Components.ViewModelFactory.Base;
	using Phx.Components.ViewModelFactory.PatternProject;
	using Phx.Components.ViewModelFactory.PatternProject.ColorArrangeElementCollection;
	using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order;
	using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
	using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.CarriageSpeedRef;
	using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.CycleRef;
	using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.PresserFootCorrection;
	using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.RackingCorrectionRef;
	using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ReclaimingRef;
	using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthRef;
	using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthSecondRef;
	using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.TakeDownAuxiliaryRef;
	using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.TakeDownMainRef;
	using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YciRef;
	using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YdiRef;
	using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YpiRef;
	using Phx.Extensions;
	using System;
	using System.Collections.Generic;
	using System.Linq;

	public partial class CdAreaContextMenuManager : ICleanup
	{
		/// <summary>
		/// Returns sourceName + postfix if no color arrangement has that name, else appends " (n)"
		/// with the lowest free n from 1 up. Example: source "Red", postfix " copy", with "Red
		/// copy" and "Red copy (1)" taken, gives "Red copy (2)". The compare is the default
		/// case-sensitive string equality, and each probe scans the whole list.
		/// </summary>
		string DetermineNewColorArrangementName(IPatternProjectDataViewModel patternProjectDataViewModel, string sourceName, string postfix = "")
		{
			// The names are read once. A collection change made while the loop runs is not seen.
			List<string> existingColorArrangementNames = patternProjectDataViewModel.ColorArrangementCollectionViewModel.Collection.Select(itm => itm.Name).ToList();
			string name = sourceName + postfix;

			if (existingColorArrangementNames.Contains(name))
			{
				// n starts at 0 and is raised before use, so the first suffix is " (1)" and " (0)"
				// is never made.
				int n = 0;

				do
				{
					n++;
					name = sourceName + postfix + " (" + n.ToString() + ")";
				} while (existingColorArrangementNames.Contains(name));
			}

			return name;
		}

		/// <summary>
		/// The event arguments are ignored. Any IsUsed change, on or off, only sets this table's
		/// flag to true; the other eleven handlers below do the same for their own tables.
		/// </summary>
		void TableCarriageSpeedViewModel_IsUsedChanged(object sender, EventArgs<ITableItemCarriageSpeedViewModel, bool> e)
		{
			hasCarriageSpeedTableItemsFavoriteChangedAfterLastMenuBuild = true;
		}
		void TableCycleViewModel_IsUsedChanged(object sender, EventArgs<ITableItemCycleViewModel, bool> e)
		{
			hasCycleTableItemsFavoriteChangedAfterLastMenuBuild = true;
		}
		void TablePresserFootCorrectionViewModel_IsUsedChanged(object sender, EventArgs<ITableItemPresserFootCorrectionViewModel, bool> e)
		{
			hasPresserFootCorrectionTableItemsFavoriteChangedAfterLastMenuBuild = true;
		}
		void TableRackingCorrectionViewModelViewModel_IsUsedChanged(object sender, EventArgs<ITableItemRackingCorrectionViewModel, bool> e)
		{
			hasRackingCorrectionTableItemsFavoriteChangedAfterLastMenuBuild = true;
		}
		void TableReclaimingViewModel_IsUsedChanged(object sender, EventArgs<ITableItemReclaimingViewModel, bool> e)
		{
			hasReclaimingTableItemsFavoriteChangedAfterLastMenuBuild = true;
		}
		void TableStitchLengthSecondViewModel_IsUsedChanged(object sender, EventArgs<ITableItemStitchLengthSecondViewModel, bool> e)
		{
			hasStitchLengthSecondTableItemsFavoriteChangedAfterLastMenuBuild = true;
		}
		void TableStitchLengthViewModel_IsUsedChanged(object sender, EventArgs<ITableItemStitchLengthViewModel, bool> e)
		{
			hasStitchLengthTableItemsFavoriteChangedAfterLastMenuBuild = true;
		}
		void TableTakeDownAuxiliaryViewModel_IsUsedChanged(object sender, EventArgs<ITableItemTakeDownAuxiliaryViewModel, bool> e)
		{
			hasTakeDownAuxiliaryTableItemsFavoriteChangedAfterLastMenuBuild = true;
		}
		void TableTakeDownMainViewModel_IsUsedChanged(object sender, EventArgs<ITableItemTakeDownMainViewModel, bool> e)
		{
			hasTakeDownMainTableItemsFavoriteChangedAfterLastMenuBuild = true;
		}
		void TableYciViewModel_IsUsedChanged(object sender, EventArgs<ITableItemYciViewModel, bool> e)
		{
			hasYciTableItemsFavoriteChangedAfterLastMenuBuild = true;
		}
		void TableYdiViewModel_IsUsedChanged(object sender, EventArgs<ITableItemYdiViewModel, bool> e)
		{
			hasYdiTableItemsFavoriteChangedAfterLastMenuBuild = true;
		}
		void TableYpiViewModel_IsUsedChanged(object sender, EventArgs<ITableItemYpiViewModel, bool> e)
		{
			hasYpiTableItemsFavoriteChangedAfterLastMenuBuild = true;
		}

		/// <summary>
		/// Marks the menu entry that matches the global drawing attribute stored for this kind.
		/// Default and Delete attributes pick the entry by menu item type, and an options attribute
		/// picks the options entry holding that same object. Other attributes flag repository items
		/// by table-item key.
		/// </summary>
		void UpdateGlobalStateFlag(RasterImageControlDataKind rasterImageControlDataKind)
		{
			if (controlDataKindContextMenuItemsCache.ContainsKey(rasterImageControlDataKind))
			{
				// Clearing first means that when nothing matches below, for example with no stored
				// attribute, no active item stays highlighted.
				controlDataKindContextMenuItemsCache[rasterImageControlDataKind].OfType<ContextMenuActiveItemViewModel>().ForEach(it => it.IsGlobalState = false);
				// This is a plain enum cast by numeric value, so the two enums must share values
				// for this kind. UpdateRegionNodes uses ControlDataKindHelper to convert the other
				// way.
				ControlDataKind controlDataKind = (ControlDataKind)rasterImageControlDataKind;
				DrawingAttributeKind drawingAttributeKind = GlobalStatus.DrawingAttributes.GetDrawingAttributeKind(controlDataKind);

				IDrawingAttribute.IDictionaryDrawingAttributes drawingAttributes = GlobalStatus.DrawingAttributes;
				// If the attribute dictionary is null or has no entry for this kind, the method
				// ends with every active item cleared.
				if (drawingAttributes != null && drawingAttributes.TryGetValue(drawingAttributeKind, out object drawingAttribute))
				{
					ContextMenuActiveItemViewModel? vmItem = null;

					if (drawingAttribute is IDrawingAttribute.IDrawingAttributeDefault)
					{
						vmItem = controlDataKindContextMenuItemsCache[rasterImageControlDataKind].OfType<ContextMenuActiveItemViewModel>().FirstOrDefault(it => it.ContextMenuItemType == ContextMenuItemType.Default);
					}
					else if (drawingAttribute is IDrawingAttribute.IDrawingAttributeDelete)
					{
						vmItem = controlDataKindContextMenuItemsCache[rasterImageControlDataKind].OfType<ContextMenuActiveItemViewModel>().FirstOrDefault(it => it.ContextMenuItemType == ContextMenuItemType.Delete);
					}
					else if (drawingAttribute is IDrawingAttribute.IDrawingAttributeCdOptions)
					{
						// drawingAttribute is typed object, so == here compares references. Only
						// the options entry built with this very attribute instance matches.
						vmItem = controlDataKindContextMenuItemsCache[rasterImageControlDataKind].OfType<DrawingAttributeCdOptionsViewModel>().FirstOrDefault(it => it.DrawingAttribute == drawingAttribute);
					}
					else
					{
						// An item is flagged only when its repository's table item has the key of
						// the attribute's table item (the other version's keyed repository items:
						// the key is read through the table item here); every other repository item
						// of the scanned kind is cleared by the same call.
						void setGlobalFlagOnContextMenuRepositoryItemViewModel(ContextMenuRepositoryItemViewModel vmItemDef) => vmItemDef.IsGlobalState = vmItemDef.Repository is Phx.Components.ViewModelFactory.Base.Table.TableItem.ITableItemRefBaseViewModel { DataItem: { } repositoryDataItem } && drawingAttribute is ITableItemRefBase drawingAttributeItem && repositoryDataItem.Key == drawingAttributeItem.Key;

						// A control-data attribute scans the cache entry for its own Kind, which
						// can differ from the requested kind. That entry is indexed without a
						// ContainsKey check. vmItem is still null here, so the fallback below
						// always runs on this path.
						if (drawingAttribute is IControlDataBaseRw controlDataBaseRw)
						{
							controlDataKindContextMenuItemsCache[(RasterImageControlDataKind)controlDataBaseRw.Kind].OfType<ContextMenuRepositoryItemViewModel>().ForEach(setGlobalFlagOnContextMenuRepositoryItemViewModel);

							if (vmItem is null)
							{
								// Falls back to the options entry without options (built with null) so that a
								// plain control-data attribute still highlights one options entry.
								vmItem = controlDataKindContextMenuItemsCache[(RasterImageControlDataKind)controlDataBaseRw.Kind].OfType<DrawingAttributeCdOptionsViewModel>().FirstOrDefault(it => it.DrawingAttribute == null);
							}
						}
						else
						{
							// A single table-item reference scans the requested kind's repository
							// items. Each item whose table item has the same Key is flagged, and
							// the rest are cleared.
							if (drawingAttribute is ITableItemRefBase gsTableItemRefBase)
							{
								controlDataKindContextMenuItemsCache[(RasterImageControlDataKind)controlDataKind].OfType<ContextMenuRepositoryItemViewModel>().ForEach(setGlobalFlagOnContextMenuRepositoryItemViewModel);
							}
							else if (drawingAttribute is IEnumerable<ITableItemRefBase> gsTableItemRefBaseCollection)
							{
								controlDataKindContextMenuItemsCache[(RasterImageControlDataKind)controlDataKind].OfType<ContextMenuRepositoryItemViewModel>().ForEach(setGlobalFlagOnContextMenuRepositoryItemViewModel);
							}
						}
					}

					// vmItem stays null for a table-item attribute, so only the repository flags
					// set above mark the current state.
					if (vmItem != null)
					{
						vmItem.IsGlobalState = true;
					}
				}
			}
		}

		/// <summary>
		/// Gives every cached repository item of this kind whose repository is a region node the
		/// ActiveSinglePatternKey. Unlike UpdateGlobalStateFlag, the kind is converted through
		/// ControlDataKindHelper rather than cast. If the converted kind has no cache entry,
		/// nothing changes.
		/// </summary>
		void UpdateRegionNodes(ControlDataKind controlDataKind)
		{
			var controlDataKindX = ControlDataKindHelper.ToRasterImageControlDataKind(controlDataKind);

			if (controlDataKindContextMenuItemsCache.ContainsKey(controlDataKindX))
			{
				// All region-node repositories of the kind get the same key. Repository items of
				// other types, and non-repository menu items, are left untouched.
				controlDataKindContextMenuItemsCache[controlDataKindX].OfType<ContextMenuRepositoryItemViewModel>().Where(d => d.Repository is ITableItemViewModelRegionNode).ForEach(d => ((ITableItemViewModelRegionNode)d.Repository).RegionNodeKey = ActiveSinglePatternKey);

				if (false /* controlDataKindX == RasterImageControlDataKind.Stitch (other version) */ || false /* controlDataKindX == RasterImageControlDataKind.Punch1 (other version) */)
				{
					if (this.DrawingViewViewModelBase.PatternProjectDataViewModel.PatternCollectionViewModel != null)
					{
						// Takes the first order that holds a single pattern with the active key;
						// if no order has one, this is null and both headers stay hidden.
						ISinglePatternData singlePatternData = this.DrawingViewViewModelBase.PatternProjectDataViewModel.PatternCollectionViewModel.OrderCollection
							.Select(d => d.SinglePatterns.FirstOrDefault(__ => __.Key.Key == ActiveSinglePatternKey.Key))
							.FirstOrDefault(sp => sp != null);
						GaugeElement? settingConfigElement = GaugeDefinitionForOwnModulesAndTemplates.FindGaugeElement(this.DrawingViewViewModelBase.PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineData.Attrib.Gauges.GaugeId);
						foreach (ContextMenuTableHeaderStitchLengthItemViewModel routedEventArgs in controlDataKindContextMenuItemsCache[controlDataKindX].OfType<ContextMenuTableHeaderStitchLengthItemViewModel>())
						{
							routedEventArgs.ShowNpValueHeader = singlePatternData?.Configuration.IsStitchLengthInMM ?? false;
							routedEventArgs.ShowMmValueHeader = singlePatternData?.Configuration.IsStitchLengthInMM ?? false;

							routedEventArgs.MmValueHeader = "E " + (settingConfigElement?.Gauge ?? string.Empty) + " mm";
							routedEventArgs.NpValueHeader = "E " + (settingConfigElement?.Gauge ?? string.Empty);
						}

						foreach (ContextMenuRepositoryItemViewModel routedEventArgs in controlDataKindContextMenuItemsCache[controlDataKindX].OfType<ContextMenuRepositoryItemViewModel>().Where(d => d.Repository is TableItemStitchLengthViewModelRegionNode))
						{
							var tableItemStitchLengthViewModelRegionNode = ((TableItemStitchLengthViewModelRegionNode)routedEventArgs.Repository);
							tableItemStitchLengthViewModelRegionNode.ShowNpInMm = singlePatternData?.Configuration.IsStitchLengthInMM;
						}
					}
				}
			}
		}
	}
}
