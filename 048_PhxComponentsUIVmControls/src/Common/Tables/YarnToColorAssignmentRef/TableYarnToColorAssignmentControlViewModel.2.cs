/*
 * This view model runs a grid table that assigns a yarn and a thread count to each color row. Each
 * table item is wrapped in a wrapper view model and shown through a ListCollectionView sorted by
 * main index, then sub index, and filtered on the wrapper's IsVisible. The constructor sets things
 * up in a fixed order: commands and view first, then YarnItems (a mirror of the yarn table, kept
 * in step by collection-changed events), then the initial load of existing rows, then the columns.
 * Adding sub items writes new rows to the underlying table inside one transaction, and a change to
 * a row's yarn reference key re-evaluates column visibility. Cleanup detaches the handlers the
 * constructor attached.
 */
using System.Collections;
using System.Collections.Immutable;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Controls.DataGrid;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.Dialogs.YarnElement.YarnElementProperties;
using Phx.Components.UI.Dialogs.YarnElement.YarnTextureProperties;
using Phx.Components.UI.Dialogs.YarnElement.YarnTypeProperties;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.UI.VmControls.Resources;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.DefaultItems;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YarnRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YarnToColorAssignmentRef;
using Phx.Components.ViewModelFactory.PatternProject.YarnCollection;
using Phx.Extensions;

namespace Phx.Components.UI.VmControls.Common.Tables.YarnToColorAssignmentRef;

/// <summary>
/// Yarn to color assignment table.
/// Maps colors to yarns.
/// </summary>
public class TableYarnToColorAssignmentControlViewModel : TableBaseControlViewModel<ITableRefYarnToColorAssignment,ITableItemRefYarnToColorAssignment,ITableItemYarnToColorAssignmentViewModel,TableItemYarnToColorAssignmentWrapperViewModel>
{
	#region [CLASSES] 
	
	/// <summary>
	/// Identifies each column. Every column wrapper is created with one of these values, and
	/// UpdateColumnVisibility finds columns by casting ColumnIdentification back to this type.
	/// </summary>
	private enum YarnToColorAssignmentColumns
	{
		Key,
		Yarn,
		YarnColor,
		ThreadCount,
		IsShownSubItems,
		YarnReferenceKey,
		Description
	}

	#endregion [CLASSES] 

	#region [CONSTRUCTOR]

	/// <summary>
	/// Initializes a new instance of the <see cref="TableYarnToColorAssignmentControlViewModel"/> class.
	/// </summary>
	/// <param name="tableBaseViewModel">The table base view model.</param>
	public TableYarnToColorAssignmentControlViewModel(ITableYarnToColorAssignmentViewModel tableBaseViewModel) : base(tableBaseViewModel)
	{
		AddSubItemCommand = new ActionCommand<IList>(OnAddSubItemCommandExecute);
		// The filter hides wrappers whose IsVisible is false, and it drops any object that is not
		// a wrapper (see ItemsFilter).
		ListCollectionView = new ListCollectionView(InternalItems)
		{
			Filter = ItemsFilter
		};
		// The two sort keys keep each row's sub rows directly under it, e.g. (MainIndex, SubIndex)
		// pairs order as (3,0), (3,1), (3,2), (4,0).
		ListCollectionView.SortDescriptions.Add(new SortDescription(Property.NameOf(() => DummyItem.ItemViewModel.MainIndex), ListSortDirection.Ascending));
		ListCollectionView.SortDescriptions.Add(new SortDescription(Property.NameOf(() => DummyItem.ItemViewModel.SubIndex), ListSortDirection.Ascending));
		// Live filtering is turned on only when the view supports it. When it is on, a change to a
		// wrapper's IsVisible re-applies the filter without an explicit Refresh.
		if (ListCollectionView.CanChangeLiveFiltering)
		{
			ListCollectionView.LiveFilteringProperties.Add(Property.NameOf(() => DummyItem.IsVisible));
			ListCollectionView.IsLiveFiltering = true;
		}
		// This is attached before the initial load call below, so any InternalItems change that
		// call causes already runs UpdateCanEdit.
		InternalItems.CollectionChanged += OnInternalItemsCollectionChanged;
		// This must be assigned before InitYarnItems, which subscribes to
		// TableYarnViewModel.Items.
		TableYarnViewModel = tableBaseViewModel.PatternProjectDataViewModel.TableYarnViewModel;
		InitYarnItems();
		// Replays every item already in the table as a single Add notification, so rows present at
		// construction go through the same handler as rows added later.
		OnTableBaseItemsChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, TableBaseViewModel.Items));

		// Columns are built after the rows are loaded because the UpdateColumnVisibility call at
		// the end of CreateColumns inspects InternalItems.
		CreateColumns();

		// Cleanup detaches this handler after matching TableBaseViewModel back to this same
		// interface type.
		tableBaseViewModel.ItemChanged += OnTableYarnViewModelItemChanged;

		OpenYarnPropertiesCommand = new ActionCommand<IYarnElementViewModel>(OnOpenYarnPropertiesCommandExecute);
	}

	#endregion [CONSTRUCTOR]

	#region [OVERRIDED METHODS]

	/// <summary>Cleans the up.</summary>
	public override void Cleanup()
	{
		InternalItems.CollectionChanged -= OnInternalItemsCollectionChanged;
		// Removes the handler that InitYarnItems attached with AddCollectionChanged.
		TableYarnViewModel.Items.RemoveCollectionChanged(OnYarnItemsChanged);
		// TableBaseViewModel is typed to the base interface, so the cast is needed here to reach
		// ItemChanged.
		if (TableBaseViewModel is ITableYarnToColorAssignmentViewModel vm)
		{
			vm.ItemChanged -= OnTableYarnViewModelItemChanged;
		}
		base.Cleanup();
	}

	/// <summary>Handles the hot key.</summary>
	/// <param name="e">The <see cref="KeyEventArgs"/> instance containing the event data.</param>
	public override bool HandleHotKey(KeyEventArgs e)
	{
		// Only the VisualizationHelp action is handled here; every other key goes to the base
		// class.
		switch (HotkeyConfiguration.GetHotKeyAction(this, e))
		{
			case HotkeyActions.VisualizationHelp:
				OnShowToolWindowHelpCommandExecute();
				return true;
		}
		return base.HandleHotKey(e);
	}

	/// <summary>Creates the columns.</summary>
	internal sealed override void CreateColumns()
	{
		// Expander column bound to IsShownSubItems, with IsMainItem passed as a separate binding
		// path. It is excluded from the header menu, resizing and sorting.
		ColumnsSource.Add(new ShowSubItemsColumnPropertyWrapper(YarnToColorAssignmentColumns.IsShownSubItems)
		{
			Binding = Property.NameOf(() => DummyItem.IsShownSubItems),
			IsMainItemBindingPath = Property.NameOf(() => DummyItem.IsMainItem),
			ColumnProperties =
			{
				IsAvailableInHeaderContextMenu = false,
				CanUserResize = false,
				CanUserSort = false,
				TranslationToolTipKey = "TableBaseControlViewModel_ShowHideRegionColumn_ToolTip"
			}
		});
		ColumnsSource.Add(new TextColumnPropertyWrapper(YarnToColorAssignmentColumns.Key)
		{
			Binding = Property.NameOf(() => DummyItem.ItemViewModel.Key),
			CellProperties =
			{
				CanUserEdit = false
			},
			ColumnProperties =
			{
				LocalizedName = "KEY",
				TranslationToolTipKey = "Key",
				IsAvailableInHeaderContextMenu = false,
				IsVisible = IsKeyColumnShown
			}
		});
		ColumnsSource.Add(new CustomTemplateColumnPropertyWrapper(YarnToColorAssignmentColumns.YarnColor)
		{
			CustomDataTemplate = DataGridCellDataTemplateResource.TableItemYarnToColorAssignmentColorDataTemplate,
			CellProperties =
			{
				CanUserEdit = false
			},
			ColumnProperties =
			{
				CanUserResize = false,
				CanCopyContent = false,
				TranslationKey = "Tables_YarnToColorAssignment_Column_Color",
				TranslationToolTipKey = "Tables_YarnToColorAssignment_Column_Color_ToolTip",
				IsAvailableInHeaderContextMenu = false
			}
		});
		// Serves only as a typed target for the Property.NameOf expression that supplies the combo
		// box's selected-value path.
		ITableItemYarnViewModel dummyItem = null;
		// The combo box lists the parent's YarnItems, which includes the empty-key entry, and
		// writes the chosen yarn's Key into YarnKey. Both enabling and visibility of the cell
		// follow CanEdit.
		ColumnsSource.Add(new ComboBoxColumnPropertyWrapper(YarnToColorAssignmentColumns.Yarn)
		{
			Binding = Property.NameOf(() => DummyItem.ItemViewModel.YarnKey),
			ComboBoxItemTemplateSelector = ComboBoxSelectorResource.YarnTemplateSelector,
			ItemsSourceBindingPath = Property.NameOf(() => DummyItem.ParentViewModel.YarnItems),
			SelectedValuePath = Property.NameOf(() => dummyItem.Key),
			CanBeNull = false,
			CellProperties =
			{
				IsEnabledBindingPath = Property.NameOf(() => DummyItem.CanEdit),
				IsVisibleBindingPath = Property.NameOf(() => DummyItem.CanEdit)
			},
			ColumnProperties =
			{
				TranslationKey = "Tables_YarnToColorAssignment_Column_Yarn",
				TranslationToolTipKey = "Tables_YarnToColorAssignment_Column_Yarn_ToolTip"
			}
		});
		// Thread count must be non-null and lie within the min and max values from ValueRanges.
		// Like the yarn cell, it is enabled and visible only when CanEdit is true.
		ColumnsSource.Add(new NumberColumnPropertyWrapper(YarnToColorAssignmentColumns.ThreadCount)
		{
			Binding = Property.NameOf(() => DummyItem.ItemViewModel.ThreadCount),
			CanBeNull = false,
			MaxValue = ValueRanges.Table_YarnToColorAssignment_ThreadCount_MaxValue,
			MinValue = ValueRanges.Table_YarnToColorAssignment_ThreadCount_MinValue,
			CellProperties =
			{
				HorizontalAlignment = HorizontalAlignment.Right,
				IsEnabledBindingPath = Property.NameOf(() => DummyItem.CanEdit),
				IsVisibleBindingPath = Property.NameOf(() => DummyItem.CanEdit)
			},
			ColumnProperties =
			{
				TranslationKey = "Tables_YarnToColorAssignment_Column_ThreadCount",
				TranslationToolTipKey = "Tables_YarnToColorAssignment_Column_ThreadCount_ToolTip"
			}
		});
		// The yarn reference column is read-only and template-rendered. Whether it is visible is
		// decided in UpdateColumnVisibility, not here.
		ColumnsSource.Add(new CustomTemplateColumnPropertyWrapper(YarnToColorAssignmentColumns.YarnReferenceKey)
		{
			CustomDataTemplate = DataGridCellDataTemplateResource.YarnToColorAssignmentYarnElementDataTemplate,
			CellProperties =
			{
				CanUserEdit = false
			},
			ColumnProperties =
			{
				TranslationKey = "Tables_YarnToColorAssignment_Column_YarnId",
				TranslationToolTipKey = "Tables_YarnToColorAssignment_Column_YarnId_ToolTip"
			}
		});
		ColumnsSource.Add(new TextColumnPropertyWrapper(YarnToColorAssignmentColumns.Description)
		{
			Binding = Property.NameOf(() => DummyItem.ItemViewModel.Description),
			ColumnProperties =
			{
				TranslationKey = "DescriptionHeaderTables",
				TranslationToolTipKey = "DescriptionTooltipTables"
			}
		});
		// Runs once after all columns exist, so the initial visibility reflects the rows already
		// loaded.
		UpdateColumnVisibility();
	}

	/// <summary>Updates the column visibility.</summary>
	protected override void UpdateColumnVisibility()
	{
		// Guards the First calls below, which would throw on an empty ColumnsSource, for example
		// if this runs before CreateColumns.
		if (ColumnsSource.Any())
		{
			// First throws if a column is missing. CreateColumns adds all three, so the lookups
			// succeed once it has run.
			var ySpecifierColumn = ColumnsSource.First(itm => (YarnToColorAssignmentColumns) itm.ColumnIdentification == YarnToColorAssignmentColumns.YarnReferenceKey);
			var yarnColumn = ColumnsSource.First(itm => (YarnToColorAssignmentColumns)itm.ColumnIdentification == YarnToColorAssignmentColumns.Yarn);
			var threadCountColumn = ColumnsSource.First(itm => (YarnToColorAssignmentColumns)itm.ColumnIdentification == YarnToColorAssignmentColumns.ThreadCount);
			// The yarn and thread count columns are shown (right-hand link projects, which hid them,
			// are another product line's).
			if (false /* PatternProjectDataViewModel.ProjectKind == PatternProjectKind.RightHandLinkV9 - other product line: no such project kind here */)
			{
				yarnColumn.ColumnProperties.IsVisible = false;
				threadCountColumn.ColumnProperties.IsVisible = false;
			}
			else
			{
				yarnColumn.ColumnProperties.IsVisible = true;
				threadCountColumn.ColumnProperties.IsVisible = true;
			}

			// The yarn reference column is shown only if at least one row has a reference kind
			// other than Empty, so an empty table hides it. OnTableYarnViewModelItemChanged
			// re-runs this check.
			ySpecifierColumn.ColumnProperties.IsVisible = InternalItems.Any(itm => itm.ItemViewModel.YarnReferenceKey.Kind != Phx.Components.Data.PatternData.Yarn.YarnElementKind.Empty);
		}
	}
	/// <summary>Copies the data item to item.</summary>
	/// <param name="clipboardItem">The clipboard item.</param>
	/// <param name="wrapperItem">The wrapper item.</param>
	protected override void CopyDataItemToItem(ITableItemRefYarnToColorAssignment clipboardItem, TableItemYarnToColorAssignmentWrapperViewModel wrapperItem)
	{
		// Pasting copies only ThreadCount and YarnKey; the target row's key and description are
		// left as they were.
		wrapperItem.ItemViewModel.ThreadCount = clipboardItem.ThreadCount;
		wrapperItem.ItemViewModel.YarnKey = clipboardItem.YarnKey;
	}

	/// <summary>Gets the copy paste format.</summary>
	protected override string GetCopyPasteFormat()
	{
		// Copy and paste only match between tables that use this same format string.
		return "TableYarnToColorAssignmentIndex";
	}

	/// <summary>Gets the items for sorting.</summary>
	protected override IList<TableItemYarnToColorAssignmentWrapperViewModel> GetItemsForSorting()
	{
		// Returns a copy of InternalItems, so the returned list does not change when the
		// collection does.
		return InternalItems.ToList();
	}

	/// <summary>Called when [table item added].</summary>
	/// <param name="newItem">The new item.</param>
	protected override TableItemYarnToColorAssignmentWrapperViewModel OnItemAdded(ITableItemYarnToColorAssignmentViewModel newItem)
	{
		// The wrapper gets this view model as its parent, which is how its cells reach YarnItems
		// through ParentViewModel.
		return new TableItemYarnToColorAssignmentWrapperViewModel(this, newItem);
	}

	/// <summary>Sets the parent to item.</summary>
	/// <param name="newWrapper">The new wrapper.</param>
	protected override void SetParentToItem(TableItemYarnToColorAssignmentWrapperViewModel newWrapper)
	{
		newWrapper.SetParent(this);
	}

	#endregion [OVERRIDED METHODS] 

	#region [EVENT HANDLING]

	private void InitYarnItems()
	{
		// Creates a new collection and puts an entry with an empty key and description ahead of
		// the real yarns.
		YarnItems = new ObservableCollection<ITableItemYarnViewModel>();
		var item = new DefaultTableItemYarnViewModel
		{
			Key = Key16.Empty,
			Description = String.Empty
		};
		YarnItems.Add(item);
		// Subscribes first, then replays the yarn table's current items as one Add, so YarnItems
		// ends up holding the placeholder plus every existing yarn.
		TableYarnViewModel.Items.AddCollectionChanged(OnYarnItemsChanged);
		OnYarnItemsChanged(TableYarnViewModel, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, TableYarnViewModel.Items));
		// The view is created only after YarnItems has been filled.
		YarnListCollectionView = new ListCollectionView(YarnItems);
	}

	private bool ItemsFilter(object o)
	{
		return o is TableItemYarnToColorAssignmentWrapperViewModel item && item.IsVisible;
	}

	/// <summary>
	/// All sub rows created by one command run share a single TransactionUnit. Selected entries
	/// that are not wrappers are skipped, and ToList fixes the selection before any rows are added.
	/// </summary>
	private void OnAddSubItemCommandExecute(IList items)
	{
		using var transactionUnit = new TransactionUnit(TransactionId.StdAdd, true);
		foreach (TableItemYarnToColorAssignmentWrapperViewModel wrapperItem in items.OfType<TableItemYarnToColorAssignmentWrapperViewModel>().ToList())
		{
			// Finds the highest SubIndex among every table item that shares the selected row's
			// MainIndex.
			var maxSubIndex = TableBaseViewModel.Items.Where(itm => itm.MainIndex == wrapperItem.ItemViewModel.MainIndex).Max(itm => itm.SubIndex);
			// A maximum of 0 means the main row has no sub rows yet, so two are created. For main
			// index 5 that gives keys (5,1) and (5,2): sub 1 takes over the main row's thread
			// count and yarn, and sub 2 gets thread count 1.
			if (maxSubIndex == 0)
			{
				ITableItemRefYarnToColorAssignment newItemSub1 = TableBaseViewModel.CreateItem();
				ITableItemRefYarnToColorAssignment newItemSub2 = TableBaseViewModel.CreateItem();
				newItemSub1.Key = YarnTableToColorAssignmentKeyExtension.CreateYarnToColorAssignmentKey(Key16.Empty, wrapperItem.ItemViewModel.MainIndex, 1);
				newItemSub2.Key = YarnTableToColorAssignmentKeyExtension.CreateYarnToColorAssignmentKey(Key16.Empty, wrapperItem.ItemViewModel.MainIndex, 2);
				newItemSub1.ThreadCount = wrapperItem.ItemViewModel.ThreadCount;
				newItemSub1.YarnKey = wrapperItem.ItemViewModel.YarnKey;
				newItemSub2.ThreadCount = 1;
				TableBaseViewModel.AddItem(newItemSub1);
				TableBaseViewModel.AddItem(newItemSub2);
			}
			else
			{
				ITableItemRefYarnToColorAssignment newItemSub = TableBaseViewModel.CreateItem();
				// Otherwise a single sub row is appended after the last one, e.g. with subs up to
				// 3 under main index 5 the new key is (5,4), with thread count 1.
				newItemSub.Key = YarnTableToColorAssignmentKeyExtension.CreateYarnToColorAssignmentKey(Key16.Empty, wrapperItem.ItemViewModel.MainIndex, (ushort)(maxSubIndex + 1));
				newItemSub.ThreadCount = 1;
				TableBaseViewModel.AddItem(newItemSub);
			}
		}
	}

	private void OnTableYarnViewModelItemChanged(object sender, EventArgs<ITableItemYarnToColorAssignmentViewModel, TableItemRefYarnToColorAssignmentProperties> e)
	{
		// Only changes to YarnReferenceKey can affect column visibility, so other property changes
		// are ignored.
		if (e.SecondArgument == TableItemRefYarnToColorAssignmentProperties.YarnReferenceKey)
		{
			UpdateColumnVisibility();
		}
	}

	private void OnOpenYarnPropertiesCommandExecute(IYarnElementViewModel yarnElementViewModel)
	{
		// Dispatches on the element's runtime type, and the first matching case wins. Plating
		// elements and any unmatched type open no dialog.
		switch (yarnElementViewModel)
		{
			case IYarnCarrierViewModel yarnCarrierTableRef:
				ApplicationService.DialogContainerService.YarnCarrierPropertiesDialogService.OpenDialog(yarnCarrierTableRef);
				break;
			case IYarnPlatingViewModel:
				break;
			case IYarnTypeViewModel yarnTypeTableRef:
				ApplicationService.DialogContainerService.YarnTypePropertiesDialogService.OpenDialog(yarnTypeTableRef);
				break;
			case IYarnTextureViewModel yarnTextureTableRef:
				ApplicationService.DialogContainerService.YarnTexturePropertiesDialogService.OpenDialog(yarnTextureTableRef);
				break;
		}
	}

	private void OnInternalItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
	{
		// Any change to InternalItems re-evaluates CanEdit on every wrapper, not only on the added
		// or removed ones.
		InternalItems.ForEach(itm => itm.UpdateCanEdit());
	}

	private void OnYarnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
	{
		// Mirrors the yarn table's Add and Remove changes into YarnItems.
		SyncCollection(YarnItems, e);
	}

	private void OnShowToolWindowHelpCommandExecute()
	{
		// Local help is prepared before any browser is started.
		DependencyInjectionFactory.GetInstance<IHelpSystem>().PrepareLocalHelp();
		try
		{
			// The garment topic opens (accessories projects, which opened the pattern topic, are
			// another product line's).
			if (false /* PatternProjectDataViewModel.ProjectKind == PatternProjectKind.Accessories - other product line: no such project kind here */)
			{
				ProcessStarter.StartBrowser(HelpUriBuilder.ToTopic(HelpTopicId.Table_YarnToColorAssignment_Pattern));
			}
			else
			{
				// Opens the garment help topic for this table.
				ProcessStarter.StartBrowser(HelpUriBuilder.ToTopic(HelpTopicId.Table_YarnToColorAssignment_Garment));
			}
		}
		catch
		{
			// If opening the topic throws, the help start page opens instead; this fallback call
			// is not itself guarded.
			ProcessStarter.StartBrowser(HelpUriBuilder.ToTopic(HelpTopicId.HelpFileStartpage));
		}
	}

	/// <summary>
	/// Only Add and Remove notifications are mirrored; Replace, Move and Reset leave the target
	/// collection unchanged. Entries in the event lists that are not of type T are skipped.
	/// </summary>
	private static void SyncCollection<T>(ICollection<T> observableCollection, NotifyCollectionChangedEventArgs e)
	{
		switch (e.Action)
		{
			case NotifyCollectionChangedAction.Add:
				if (e.NewItems != null)
				{
					foreach (T td in e.NewItems.OfType<T>())
					{
						observableCollection.Add(td);
					}
				}
				break;
			case NotifyCollectionChangedAction.Remove:
				if (e.OldItems != null)
				{
					foreach (T td in e.OldItems.OfType<T>())
					{
						T item = td;
						// Removes the first element that Equals the old item, one removal per old
						// item. If no element matches, nothing is removed.
						T? yarn = observableCollection.FirstOrDefault(itm => itm != null && itm.Equals(item));
						if (yarn != null)
						{
							observableCollection.Remove(yarn);
						}
					}
				}
				break;
		}
	}
	#endregion [EVENT HANDLING]

	#region [PROPERTIES]

	/// <summary>Gets the open yarn properties command.</summary>
	/// <value>The open yarn properties command.</value>
	public ActionCommand<IYarnElementViewModel> OpenYarnPropertiesCommand { get; }

	/// <summary>Gets the add sub item command.</summary>
	/// <value>The add sub item command.</value>
	public ActionCommand<IList> AddSubItemCommand { get; }

	/// <summary>
	/// Refernce to the collection view
	/// sorted by main and sub index.
	/// </summary>
	public ListCollectionView ListCollectionView { get; }

	/// <summary>Gets the table yarn view model.</summary>
	/// <value>The table yarn view model.</value>
	public ITableYarnViewModel TableYarnViewModel { get; }
	
	/// <summary>Gets or sets the yarn items.</summary>
	/// <value>The yarn items.</value>
	public ObservableCollection<ITableItemYarnViewModel> YarnItems { get; set; }

	/// <summary>Gets or sets the yarn list collection view.</summary>
	/// <value>The yarn list collection view.</value>
	public ListCollectionView YarnListCollectionView { get; set; }

	#endregion [PROPERTIES]
}
