/*
 * Backs the yarn feeding table grid. It wraps each table item for display, defines the grid's
 * columns, and keeps a yarn choice list in step with the yarn table. The constructor wires these
 * up in a fixed order: it replays the current items to the base as an Add, fills the yarn list and
 * subscribes to it, then builds the columns. Copy and paste go through the base class, and
 * CopyDataItemToItem writes the editable fields onto an existing row. ReloadYcData runs on the
 * table view model only after the user confirms a message box.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Base;
using Phx.Components.UI.BasicControls.Controls.DataGrid;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.ViewModelFactory.Base.StaticRepositories;
using Phx.Components.ViewModelFactory.DefaultItems;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.YarnFeeding;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YarnRef;
using Phx.Components.ViewModelFactory.StaticRepositories.YarnFeedingDirection;

namespace Phx.Components.UI.VmControls.Common.Tables.YarnFeeding;

[HelpTopic( HelpTopicId.TableYarnFeedingReport )]
public class TableYarnFeedingControlViewModel : TableBaseControlViewModel<ITableRefYarnFeeding, ITableItemRefYarnFeeding, ITableItemYarnFeedingViewModel, TableItemYarnFeedingWrapperViewModel>
{
	#region Constructor

	/// <summary>
	/// Order matters here. ListCollectionView must wrap InternalItems before the items are
	/// replayed, and TableYarnViewModel must be set before InitYarnItems reads it.
	/// </summary>
	public TableYarnFeedingControlViewModel( ITableYarnFeedingViewModel tableBaseViewModel, IOrderDataViewModel orderDataViewModel ) : base( tableBaseViewModel )
	{
		OrderDataViewModel = orderDataViewModel;

		TableYarnFeedingViewModel = tableBaseViewModel;

		ListCollectionView = new( InternalItems );

		// Sends every item already in the table to the base handler as a single Add, so existing
		// rows get wrappers in the same way as rows added later.
		OnTableBaseItemsChanged( this, new( NotifyCollectionChangedAction.Add, ( System.Collections.IList ) TableBaseViewModel.Items ) );

		TableYarnViewModel = tableBaseViewModel.PatternProjectDataViewModel.TableYarnViewModel;

		InitYarnItems();

		CreateColumns();

		ReloadYcDataCommand = new( OnReloadYcDataExecute );
	}

	#endregion Constructor

	#region ViewModel Properties

	public ActionCommand ReloadYcDataCommand { get; }

	public IOrderDataViewModel OrderDataViewModel { get; }

	public ITableYarnFeedingViewModel TableYarnFeedingViewModel { get; }

	public ListCollectionView ListCollectionView { get; }

	public ObservableCollection<ITableItemYarnViewModel> YarnItems { get; set; }

	public ITableYarnViewModel TableYarnViewModel { get; }

	#endregion ViewModel Properties

	#region Protected Methods

	internal override TableKind GetTableKind()
	{
		return TableKind.YarnFeeding;
	}

	/// <summary>
	/// Copies only the free-entry fields. Key, SelectedYarnCarrier and YarnKey are not assigned, so
	/// a pasted row keeps its own values for these.
	/// </summary>
	protected override void CopyDataItemToItem( ITableItemRefYarnFeeding clipboardItem, TableItemYarnFeedingWrapperViewModel wrapperItem )
	{
		wrapperItem.ItemViewModel.FeedWheelFirstName = clipboardItem.FeedWheelFirstName;
		wrapperItem.ItemViewModel.FeedWheelSecondName = clipboardItem.FeedWheelSecondName;
		wrapperItem.ItemViewModel.ByPass = clipboardItem.ByPass;
		wrapperItem.ItemViewModel.Direction = clipboardItem.Direction;
		wrapperItem.ItemViewModel.FKENumber = clipboardItem.FKENumber;
		wrapperItem.ItemViewModel.FKEBrake = clipboardItem.FKEBrake;
		wrapperItem.ItemViewModel.FKEBackStrength = clipboardItem.FKEBackStrength;
		wrapperItem.ItemViewModel.BrakeValue = clipboardItem.BrakeValue;
		wrapperItem.ItemViewModel.BrakeBackStrength = clipboardItem.BrakeBackStrength;
		wrapperItem.ItemViewModel.BrakeBackWay = clipboardItem.BrakeBackWay;
		wrapperItem.ItemViewModel.Comment = clipboardItem.Comment;
	}

	/// <summary>
	/// The base class uses this format name to tag rows this table copies.
	/// </summary>
	protected override string GetCopyPasteFormat()
	{
		return "TableYcReportIndex";
	}

	/// <summary>
	/// Returns a copy of the list, so sorting does not run over the live InternalItems collection.
	/// </summary>
	protected override IList<TableItemYarnFeedingWrapperViewModel> GetItemsForSorting()
	{
		return InternalItems.ToList();
	}

	/// <summary>
	/// Each new item is wrapped together with this view model, which the wrapper receives through
	/// its constructor.
	/// </summary>
	protected override TableItemYarnFeedingWrapperViewModel OnItemAdded( ITableItemYarnFeedingViewModel newItem )
	{
		return new TableItemYarnFeedingWrapperViewModel( this, newItem );
	}

	/// <summary>
	/// Nothing is set here, because OnItemAdded already passes this view model to each wrapper's
	/// constructor.
	/// </summary>
	protected override void SetParentToItem( TableItemYarnFeedingWrapperViewModel newWrapper )
	{
	}

	#endregion Protected Methods

	/// <summary>
	/// These identify the columns. CreateColumns adds YarnFeeding before FeedWheelFirstName, so the
	/// order of the enum is not the order in which columns are added.
	/// </summary>
	private enum YcReportColumns
	{
		Key,
		YarnCarrier,
		Yarn,
		FeedWheelFirstName,
		YarnFeeding,
		FKENumber,
		FKEBrake,
		FKEBackStrength,
		FeedWheelSecondName,
		BrakeValue,
		BrakeBackWay,
		BrakeBackStrength,
		ByPass,
		Comment
	}

	internal sealed override void CreateColumns()
	{
		// The null dummy items appear only inside the lambdas given to Property.NameOf, which turn
		// property paths into binding path strings.
		TableItemYarnFeedingWrapperViewModel dummyItem = null;

		// The key column is read-only and left out of the header context menu. IsKeyColumnShown
		// decides whether it is visible.
		ColumnsSource.Add( new TextColumnPropertyWrapper( YcReportColumns.Key ) { Binding = Property.NameOf( () => dummyItem.ItemViewModel.Key ), CellProperties = { CanUserEdit = false }, ColumnProperties = { LocalizedName = "KEY", TranslationToolTipKey = "Key", IsAvailableInHeaderContextMenu = false, IsVisible = IsKeyColumnShown } } );

		// The yarn carrier must always have a value (CanBeNull is false), and the column cannot be
		// resized.
		ColumnsSource.Add( new ComboBoxColumnPropertyWrapper( YcReportColumns.YarnCarrier ) { Binding = Property.NameOf( () => dummyItem.ItemViewModel.SelectedYarnCarrier ), ComboBoxItemTemplateSelector = Resources.ComboBoxSelectorResource.DataGridYarnCarrierTemplateSelector, ItemsSourceBindingPath = Property.NameOf( () => dummyItem.ItemViewModel.YarnCarrierCollection ), CanBeNull = false, CellProperties = { CanUserEdit = true }, ColumnProperties = { IsAvailableInHeaderContextMenu = false, CanUserResize = false, CanUserSort = true, HeaderIconResource = "YarnCarrier16", CopyPasteBindingPath = Property.NameOf( () => dummyItem.ItemViewModel.SelectedYarnCarrier ), TranslationToolTipKey = "Tables_YcReport_Column_YarnCarrier_Tooltip" } } );

		ITableItemYarnViewModel dummyItem2 = null;
		// SelectedValuePath is Key, so the cell writes the chosen yarn's Key into YarnKey rather
		// than storing the item itself. The choices come from the wrapper's
		// ParentViewModel.YarnItems.
		ColumnsSource.Add(
			new ComboBoxColumnPropertyWrapper( YcReportColumns.Yarn )
			{
				Binding = Property.NameOf( () => this.DummyItem.ItemViewModel.YarnKey ),
				ComboBoxItemTemplateSelector = Resources.ComboBoxSelectorResource.YarnTemplateSelector,
				ItemsSourceBindingPath = Property.NameOf( () => this.DummyItem.ParentViewModel.YarnItems ),
				SelectedValuePath = Property.NameOf( () => dummyItem2.Key ),
				ColumnProperties =
				{
					TranslationKey = "Tables_YarnFeedingReport_Column_Yarn",
					TranslationToolTipKey = "Tables_YarnFeedingReport_Column_Yarn_ToolTip"
				}
			} );
		
		IYarnFeedingDirectionItemViewModel dummyItem3 = null;
		// The chosen direction item's Value is written into Direction. The choices come from the
		// wrapper's YarnFeedingDirectionViewModel.
		ColumnsSource.Add(
			new ComboBoxColumnPropertyWrapper( YcReportColumns.YarnFeeding )
			{
				Binding = Property.NameOf( () => dummyItem.ItemViewModel.Direction ),
				SelectedValuePath = Property.NameOf( () => dummyItem3.Value ),
				ComboBoxItemTemplateSelector = Resources.ComboBoxSelectorResource.DataGridYarnFeedingTemplateSelector,
				ItemsSourceBindingPath = Property.NameOf(() => this.DummyItem.YarnFeedingDirectionViewModel.Items),
				ColumnProperties =
				{
					TranslationKey = "Tables_YcReport_Column_YarnFeeding",
					CopyPasteBindingPath = Property.NameOf( () => dummyItem.ItemViewModel.Direction ),
					TranslationToolTipKey = "Tables_YcReport_Column_YarnFeeding_ToolTip"
				}
			} );
		ColumnsSource.Add(
			new TextColumnPropertyWrapper( YcReportColumns.FeedWheelFirstName )
			{
				Binding = Property.NameOf( () => dummyItem.ItemViewModel.FeedWheelFirstName ),
				ColumnProperties =
				{
					TranslationKey = "Tables_YcReport_Column_FeedWheel",
					TranslationToolTipKey = "Tables_YcReport_Column_FeedWheel_ToolTip"
				}
			} );
		ColumnsSource.Add(
			new TextColumnPropertyWrapper( YcReportColumns.FKENumber )
			{
				Binding = Property.NameOf( () => dummyItem.ItemViewModel.FKENumber ),
				ColumnProperties =
				{
					TranslationKey = "Tables_YarnFeedingReport_Column_FKENumber",
					TranslationToolTipKey = "Tables_YarnFeedingReport_Column_FKENumber_ToolTip"
				}
			} );
		ColumnsSource.Add(
			new TextColumnPropertyWrapper( YcReportColumns.FKEBrake )
			{
				Binding = Property.NameOf( () => dummyItem.ItemViewModel.FKEBrake ),
				ColumnProperties =
				{
					TranslationKey = "Tables_YarnFeedingReport_Column_FKEBrake",
					TranslationToolTipKey = "Tables_YarnFeedingReport_Column_FKEBrake_ToolTip"
				}
			} );
		// Accepts whole numbers from 1 to 4 in steps of 1 and may be left empty. For example,
		// stepping up from 4 stays at the maximum of 4.
		ColumnsSource.Add(
			new NumberColumnPropertyWrapper( YcReportColumns.FKEBackStrength )
			{
				Binding = Property.NameOf( () => dummyItem.ItemViewModel.FKEBackStrength ),
				DecimalPlaces = 0,
				CanBeNull = true,
				MaxValue = 4,
				MinValue = 1,
				StepSize = 1,
				StringFormat = "0",
				CellProperties = { HorizontalAlignment = System.Windows.HorizontalAlignment.Right },
				ColumnProperties =
				{
					TranslationKey = "Tables_YarnFeedingReport_Column_FKEBackStrength",
					TranslationToolTipKey = "Tables_YarnFeedingReport_Column_FKEBackStrength_ToolTip"
				}
			} );
		ColumnsSource.Add(
			new TextColumnPropertyWrapper( YcReportColumns.FeedWheelSecondName )
			{
				Binding = Property.NameOf( () => dummyItem.ItemViewModel.FeedWheelSecondName ),
				ColumnProperties =
				{
					TranslationKey = "Tables_YarnFeedingReport_Column_FeedWheelSecondName",
					TranslationToolTipKey = "Tables_YarnFeedingReport_Column_FeedWheelSecondName_ToolTip"
				}
			} );
		ColumnsSource.Add(
			new TextColumnPropertyWrapper( YcReportColumns.BrakeValue )
			{
				Binding = Property.NameOf( () => dummyItem.ItemViewModel.BrakeValue ),
				ColumnProperties =
				{
					TranslationKey = "Tables_YarnFeedingReport_Column_BrakeValue",
					TranslationToolTipKey = "Tables_YarnFeedingReport_Column_BrakeValue_ToolTip"
				}
			} );
		// Uses the same rules as FKEBackStrength: empty, or a whole number from 1 to 4.
		ColumnsSource.Add(
			new NumberColumnPropertyWrapper( YcReportColumns.BrakeBackWay )
			{
				Binding = Property.NameOf( () => dummyItem.ItemViewModel.BrakeBackWay ),
				DecimalPlaces = 0,
				CanBeNull = true,
				MaxValue = 4,
				MinValue = 1,
				StepSize = 1,
				StringFormat = "0",
				CellProperties = { HorizontalAlignment = System.Windows.HorizontalAlignment.Right },
				ColumnProperties =
				{
					TranslationKey = "Tables_YarnFeedingReport_Column_BrakeBackWay",
					TranslationToolTipKey = "Tables_YarnFeedingReport_Column_BrakeBackWay_ToolTip"
				}
			} );
		// Accepts 0 to 5 in steps of 0.5 and shows two decimals, so 2.5 is displayed as "2.50".
		// The cell may be empty.
		ColumnsSource.Add(
			new NumberColumnPropertyWrapper( YcReportColumns.BrakeBackStrength )
			{
				Binding = Property.NameOf( () => dummyItem.ItemViewModel.BrakeBackStrength ),
				DecimalPlaces = 2,
				CanBeNull = true,
				MaxValue = 5d,
				MinValue = 0,
				StepSize = 0.5,
				StringFormat = "0.00",
				CellProperties = { HorizontalAlignment = System.Windows.HorizontalAlignment.Right },
				ColumnProperties =
				{
					TranslationKey = "Tables_YarnFeedingReport_Column_BrakeBackStrength",
					TranslationToolTipKey = "Tables_YarnFeedingReport_Column_BrakeBackStrength_ToolTip"
				}
			} );
		ColumnsSource.Add(
			new TextColumnPropertyWrapper( YcReportColumns.ByPass )
			{
				Binding = Property.NameOf( () => dummyItem.ItemViewModel.ByPass ),
				ColumnProperties =
				{
					TranslationKey = "Tables_YarnFeedingReport_Column_ByPass",
					TranslationToolTipKey = "Tables_YarnFeedingReport_Column_ByPass_ToolTip"
				}
			} );
		ColumnsSource.Add(
			new TextColumnPropertyWrapper( YcReportColumns.Comment )
			{
				Binding = Property.NameOf( () => dummyItem.ItemViewModel.Comment ),
				ColumnProperties =
				{
					TranslationKey = "Tables_YarnFeedingReport_Column_Comment",
					TranslationToolTipKey = "Tables_YarnFeedingReport_Column_Comment_ToolTip"
				}
			} );
	}

	/// <summary>
	/// Only OK starts the reload. Cancel, or closing the box, leaves the data unchanged.
	/// </summary>
	private void OnReloadYcDataExecute()
	{
		// Message Box before reloading the data
		if ( PhxMessageBox.Show(
			    Translation[ "YarnFeedingTable_ReloadYcDataCommand_MessageBoxText" ].ToString(),
			    Translation[ "YarnFeedingTable_ReloadYcDataCommand_MessageBoxTitle" ].ToString(),
			    MessageBoxButton.OKCancel )
		    == MessageBoxResult.OK )
		{
			TableYarnFeedingViewModel.ReloadYcData();
		}
	}

	/// <summary>
	/// Builds a fresh list whose first entry is an empty yarn, so the yarn combo box always has a
	/// blank choice.
	/// </summary>
	private void InitYarnItems()
	{
		YarnItems = new ObservableCollection<ITableItemYarnViewModel>();

		// The blank choice has Key16.Empty as its key and an empty description.
		DefaultTableItemYarnViewModel emptyYarnItem = new()
													  {
															  Key          = Key16.Empty,
															  Description = string.Empty
														  };
		YarnItems.Add( emptyYarnItem );

		// The subscription handles later changes to the yarn table. The replay on the next line
		// then appends the yarns present now, after the blank entry, so the blank entry stays
		// first.
		TableYarnViewModel.Items.AddCollectionChanged( OnYarnItemsChanged );
		OnYarnItemsChanged( TableYarnViewModel, new( NotifyCollectionChangedAction.Add, ( IList ) TableYarnViewModel.Items ) );
	}

	private void OnYarnItemsChanged( object sender, NotifyCollectionChangedEventArgs e )
	{
		SyncCollection( YarnItems, e );
	}

	/// <summary>
	/// Mirrors a change notification into the target collection, but only for Add and Remove.
	/// Replace, Move and Reset, or an Add or Remove whose item list is null, change nothing.
	/// </summary>
	private static void SyncCollection<T>( ICollection<T> observableCollection, NotifyCollectionChangedEventArgs e )
	{
		switch ( e.Action )
		{
			case NotifyCollectionChangedAction.Add when e.NewItems is not null:
				// New items are always appended at the end, and e.NewStartingIndex is ignored.
				// Entries that are not of type T are skipped by OfType.
				foreach ( T newItem in e.NewItems.OfType<T>() )
				{
					observableCollection.Add( newItem );
				}

				return;
			case NotifyCollectionChangedAction.Remove when e.OldItems is not null:
				// Each old item removes at most one entry: the first one equal to it. If an equal
				// entry appears twice, one copy stays.
				foreach ( T item in e.OldItems.OfType<T>() )
				{
					// Needs to be a call by reference
					T itemToRemove = observableCollection.FirstOrDefault( itm => itm is not null && itm.Equals( item ) );
					// An old item with no match in the collection is skipped without error.
					if ( itemToRemove is not null )
					{
						observableCollection.Remove( itemToRemove );
					}
				}

				return;
		}
	}
}
