/*
 * Builds the context-menu entries for front or rear second stitch length control data, chosen by
 * the generic type argument, and caches them per kind. Entries from the stitch-length-second table
 * come first, in groups ordered by SortIndex, followed by the shared default entries, a separator
 * and the open-table entry.
 */
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.Native;
using Phx.Components.UI.RasterViews.ViewModels;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;

namespace Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu
{
	public partial class CdAreaContextMenuManager : ICleanup
	{
		private void CreateContextMenuStitchLengthSecond<T>() where T : IControlDataBaseRw
		{
			var cdKind = (ControlDataKind)0; // ControlDataKind.ControlDataKindUnknown (other version; 0 is "no control data kind" here)
			// The comparison is exact, so only these two interfaces match; any other T returns
			// before the cache is touched.
			if (typeof(T) == typeof(IControlDataStitchLengthSecondFrontRw))
				cdKind = ControlDataKind.StitchLengthSecondFront;
			else if (typeof(T) == typeof(IControlDataStitchLengthSecondRearRw))
				cdKind = ControlDataKind.StitchLengthSecondRear;
			else return;

			var list = new List<ContextMenuItemBaseViewModel>();
			var viewModel = DrawingViewViewModelBase.PatternProjectDataViewModel.TableStitchLengthSecondViewModel;

			// Without a table view model, the menu still gets the default entries, separator and
			// open-table entry.
			if (viewModel != null)
			{
				AddParameterTableRefByItems<T>(viewModel.DataTable,
					viewModel.Items.Where(d =>
						false /* d.ItemType == TableItemStitchLengthSecondType.HardwareParameter (other version) */ &&
						(d.IsUsed || d.IsFavorite))
					.OrderBy(d => d.SortIndex), list, false);

				// Union concatenates the three sorted groups and drops repeats, so an item
				// matching several groups appears once, at its first position.
				var items = viewModel.Items
				.Where(d =>
					false /* d.ItemType == TableItemStitchLengthSecondType.FunctionSingle (other version) */ && d.IsFirmware &&
					(d.IsUsed || d.IsFavorite))
				.OrderBy(d => d.SortIndex)
				.Union(viewModel.Items.Where(d =>
					false /* d.ItemType == TableItemStitchLengthSecondType.FunctionSingle (other version) */ && d.IsUsedInSintralFunction)
				.OrderBy(d => d.SortIndex))
				.Union(viewModel.Items.Where(d =>
					false /* d.ItemType == TableItemStitchLengthSecondType.FunctionSingle (other version) */ &&
					d is { IsFirmware: false, IsUsedInSintralFunction: false } && (d.IsUsed || d.IsFavorite))
				.OrderBy(d => d.SortIndex));

				AddParameterTableRefByItems<T>(viewModel.DataTable, items, list, true);

				items = viewModel.Items
				.Where(d => false /* d.ItemType == TableItemStitchLengthSecondType.Function (other version) */ && d.IsFirmware &&
					(d.IsUsed || d.IsFavorite))
				.OrderBy(d => d.SortIndex)
				.Union(viewModel.Items.Where(d => false /* d.ItemType == TableItemStitchLengthSecondType.Function (other version) */ && d.IsUsedInSintralFunction)
				.OrderBy(d => d.SortIndex))
				.Union(viewModel.Items.Where(d => false /* d.ItemType == TableItemStitchLengthSecondType.Function (other version) */ &&
					d is { IsFirmware: false, IsUsedInSintralFunction: false } && (d.IsUsed || d.IsFavorite))
				.OrderBy(d => d.SortIndex));

				AddParameterTableRefByItems<T>(viewModel.DataTable, items, list, true);
			}

			// The list is passed by ref, so the callee may replace it as well as append to it.
			Add_Transparent_Default_Delete_MenuItems(cdKind, ref list);

			list.Add(new ContextMenuItemSeparatorViewModel());
			// The same OpenTableInteractionViewModel instance is added to the list each time this
			// menu is built.
			list.Add(OpenTableInteractionViewModel);
			
			// The kind is converted by numeric value, and assigning through the indexer replaces
			// any list cached earlier for that kind.
			controlDataKindContextMenuItemsCache[(RasterImageControlDataKind)cdKind] = list;
		}
	}
}
