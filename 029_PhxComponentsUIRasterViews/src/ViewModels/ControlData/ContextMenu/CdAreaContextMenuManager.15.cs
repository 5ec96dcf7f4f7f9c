/*
 * Builds the context-menu item lists for two kinds of raster control data, Ydi and Ypi, and caches
 * them. Each method starts a fresh list and fills it with entries taken from the pattern project's
 * table view models. It then appends the shared transparent, default and delete items through
 * Add_Transparent_Default_Delete_MenuItems and stores the list in
 * controlDataKindContextMenuItemsCache under its kind. What the Ypi menu holds depends on whether
 * the drawing view is a CaMaKeViewViewModel, whether the machine system is ADF, and whether the
 * QType feature is enabled. Both methods read DrawingViewViewModelBase, so it must be set before
 * either runs.
 */
using System.Collections.Generic;
using System.Linq;
using Phx.Components.UI.Lib.Resources.Icons;
using Phx.Extensions;
using System.Resources;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.Native;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.Base;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.YdiAdditional;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.YpiAdditional;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.RowSintralFunctionCallRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YdiRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YpiRef;
using Phx.Framework;


namespace Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu
{
	#region Class CdAreaContextMenuManager

	public partial class CdAreaContextMenuManager : ICleanup
	{
		#region Members

		#endregion

		#region Methods

		/// <summary>
		/// When the Ydi table view model is null, the menu still gets the shared items and the
		/// table-open entry, only without instruction entries.
		/// </summary>
		private void CreateContextMenuYdi()
		{
			var menuItems = new List<ContextMenuItemBaseViewModel>();
			var tableYdiViewModel = DrawingViewViewModelBase.PatternProjectDataViewModel.TableYdiViewModel;
			if (tableYdiViewModel != null)
			{
				// Three groups are joined in this order, each sorted by SortIndex: firmware items
				// that are used or favourite, then items used in a Sintral function, then the
				// remaining used or favourite non-firmware items. Union drops an item already
				// yielded by an earlier group, as judged by the default equality comparer. For
				// example, a used firmware item that is also used in a Sintral function appears
				// once, in the first group.
				var instructions = tableYdiViewModel.Items.Where(d => d.IsFirmware && (d.IsUsed || d.IsFavorite))
				                                    .OrderBy(d => d.SortIndex)
				                                    .Union(tableYdiViewModel.Items.Where(d => d.IsUsedInSintralFunction).OrderBy(d => d.SortIndex))
				                                    .Union(tableYdiViewModel.Items.Where(d => !d.IsFirmware && !d.IsUsedInSintralFunction && (d.IsUsed || d.IsFavorite))
				                                                            .OrderBy(d => d.SortIndex));
				AddParameterTableRefByItems<IControlDataYdiRw>(tableYdiViewModel.DataTable, instructions, menuItems);
			}
			// menuItems is passed by ref, so the method may replace the list; the additions below
			// go to whichever list it leaves in the variable.
			Add_Transparent_Default_Delete_MenuItems(ControlDataKind.Ydi, ref menuItems);

			menuItems.Add(OpenTableInteractionViewModel);
			// The cached list is the one handed out for Ydi until this method runs again.
			controlDataKindContextMenuItemsCache[RasterImageControlDataKind.Ydi] = menuItems;
		}

		private void CreateContextMenuYpi()
		{
			var menuItems = new List<ContextMenuItemBaseViewModel>();
			// ToList enumerates the editable items once, so every Q-type factory call below
			// receives the same list.
			var items = DrawingViewViewModelBase.PatternProjectDataViewModel.ControlDataYpiAdditionalViewModel.CreateNewEditableItems().ToList();
			var patCollectionViewModel = DrawingViewViewModelBase.PatternProjectDataViewModel.PatternCollectionViewModel;
			// In the CaMaKe view the parameter table references come first, followed by the Q-type
			// entries.
			if (DrawingViewViewModelBase is CaMaKeViewViewModel)
			{
				AddParameterTableRefByItems<IControlDataYpiRw>(DrawingViewViewModelBase.PatternProjectDataViewModel.TableYpiViewModel.DataTable, GetYpiTableItemRefParameterBaseViewModels(), menuItems);
				if (patCollectionViewModel != null)
				{
					// An ADF machine gets only the Q entry here. Other machines get Q only when
					// the QType feature is enabled, and always get QwShot and Qt1 to Qt3.
					if (patCollectionViewModel.MachineDataViewModel.MachineData.Attrib.System.IsADF)
					{
						menuItems.Add(CreateQTypeContextMenuRepositoryItemViewModel(items, YpiInstructionKind.Q));
					}
					else
					{
						if (Features.IsFeatureEnabled(FeatureKind.QType))
						{
							menuItems.Add(CreateQTypeContextMenuRepositoryItemViewModel(items, YpiInstructionKind.Q));
						}
						menuItems.Add(CreateQwShotContextMenuRepositoryItemViewModel(items));
						menuItems.Add(CreateQTypeContextMenuRepositoryItemViewModel(items, YpiInstructionKind.Qt1));
						menuItems.Add(CreateQTypeContextMenuRepositoryItemViewModel(items, YpiInstructionKind.Qt2));
						menuItems.Add(CreateQTypeContextMenuRepositoryItemViewModel(items, YpiInstructionKind.Qt3));
					}
				}
				else
				{
					// Without a pattern collection, the machine cannot be checked, so the full set
					// is added, including Q, whatever the feature flag says.
					menuItems.Add(CreateQTypeContextMenuRepositoryItemViewModel(items, YpiInstructionKind.Q));
					menuItems.Add(CreateQwShotContextMenuRepositoryItemViewModel(items));
					menuItems.Add(CreateQTypeContextMenuRepositoryItemViewModel(items, YpiInstructionKind.Qt1));
					menuItems.Add(CreateQTypeContextMenuRepositoryItemViewModel(items, YpiInstructionKind.Qt2));
					menuItems.Add(CreateQTypeContextMenuRepositoryItemViewModel(items, YpiInstructionKind.Qt3));
				}
				menuItems.Add(new ContextMenuItemSeparatorViewModel());
				Add_Transparent_Default_Delete_MenuItems(ControlDataKind.Ypi, ref menuItems);
				menuItems.Add(new ContextMenuItemSeparatorViewModel());
				menuItems.Add(OpenTableInteractionViewModel);
			}
			else
			{
				// Outside the CaMaKe view, an ADF machine gets the table references, the Q entry
				// and the table-open item.
				if (patCollectionViewModel != null && patCollectionViewModel.MachineDataViewModel.MachineData.Attrib.System.IsADF)
				{
					AddParameterTableRefByItems<IControlDataYpiRw>(DrawingViewViewModelBase.PatternProjectDataViewModel.TableYpiViewModel.DataTable, GetYpiTableItemRefParameterBaseViewModels(), menuItems);
					menuItems.Add(CreateQTypeContextMenuRepositoryItemViewModel(items, YpiInstructionKind.Q));
					menuItems.Add(new ContextMenuItemSeparatorViewModel());
					Add_Transparent_Default_Delete_MenuItems(ControlDataKind.Ypi, ref menuItems);
					menuItems.Add(new ContextMenuItemSeparatorViewModel());
					menuItems.Add(OpenTableInteractionViewModel);
				}
				else
				{
					// Other machines outside the CaMaKe view get no table references and no
					// table-open item, only the Q-type entries and the shared items.
					if (Features.IsFeatureEnabled(FeatureKind.QType))
					{
						menuItems.Add(CreateQTypeContextMenuRepositoryItemViewModel(items, YpiInstructionKind.Q));
					}
					menuItems.Add(CreateQwShotContextMenuRepositoryItemViewModel(items));
					menuItems.Add(CreateQTypeContextMenuRepositoryItemViewModel(items, YpiInstructionKind.Qt1));
					menuItems.Add(CreateQTypeContextMenuRepositoryItemViewModel(items, YpiInstructionKind.Qt2));
					menuItems.Add(CreateQTypeContextMenuRepositoryItemViewModel(items, YpiInstructionKind.Qt3));
					menuItems.Add(new ContextMenuItemSeparatorViewModel());
					Add_Transparent_Default_Delete_MenuItems(ControlDataKind.Ypi, ref menuItems);
				}
			}
			// Every path ends with this separator, so the CaMaKe and ADF menus finish with the
			// table-open item followed by a separator.
			menuItems.Add(new ContextMenuItemSeparatorViewModel());
			controlDataKindContextMenuItemsCache[RasterImageControlDataKind.Ypi] = menuItems;
		}

		// (other version: the row Sintral function call menu of another version - TableKind.Ycl, YclSintralFunctionCall; its case in the menu dispatch is commented out too)
		// private void CreateContextRowSintralFunctionCall()
		// {
		// 	var menuItems = new List<ContextMenuItemBaseViewModel>();
		// 	var tableRowSintralFunctionCallVm = DrawingViewViewModelBase.PatternProjectDataViewModel.TableRowSintralFunctionCallViewModel;
		// 	// When the table view model is null nothing is cached for this kind, so any earlier
		// 	// cached menu for YclSintralFunctionCall is kept.
		// 	if (tableRowSintralFunctionCallVm != null)
		// 	{
		// 		menuItems.Add(new ContextMenuTableHeaderItemViewModel(TableKind.Ycl));
		// 		// Firmware calls are listed only when used or favourite, while every non-firmware
		// 		// call is listed; Union drops any item already taken by the first group.
		// 		var functionCalls = tableRowSintralFunctionCallVm.Items.Where(d => d.IsFirmware && (d.IsUsed || d.IsFavorite))
		// 		                                                 .OrderBy(d => d.SortIndex)
		// 		                                                 .Union(tableRowSintralFunctionCallVm.Items.Where(d => !d.IsFirmware).OrderBy(d => d.SortIndex));
		// 		var items = menuItems;
		// 		// Collects into the local copy of menuItems; menuItems itself is passed by ref to
		// 		// Add_Transparent_Default_Delete_MenuItems below, and a by-ref variable cannot be
		// 		// captured by a lambda.
		// 		functionCalls.ForEach(d => items.Add(CreateContextMenuRepositoryItemViewModel(d, tableRowSintralFunctionCallVm.DataTable, d.DataItem)));
		//
		// 		menuItems.Add(new ContextMenuItemSeparatorViewModel());
		// 		Add_Transparent_Default_Delete_MenuItems(ControlDataKind.YclSintralFunctionCall, ref menuItems);
		// 		menuItems.Add(new ContextMenuItemSeparatorViewModel());
		// 		menuItems.Add(OpenTableInteractionViewModel);
		//
		// 		controlDataKindContextMenuItemsCache[RasterImageControlDataKind.YclSintralFunctionCall] = menuItems;
		// 	}
		// }
		#endregion
	}

	#endregion
}
