/*
 * Mirrors the yarn carrier values of one selected YCI table row into a grid of wrapper rows and
 * lets the user add, delete, copy and paste those values. UpdateDataSource switches the mirrored
 * row: it detaches from the old row's YarnCarrierCollection, replays its contents as removals,
 * then replays the new row's contents as additions and subscribes to further changes through
 * OnDataSourceChanged. Edits go the other way through the model node (CreateValue, RemoveValue,
 * CopyTo) inside transactions, and the grid is refilled only from collection change events. Rows
 * added or removed in InternalItems by the grid are turned into add-dialog or delete actions by
 * OnItemsCollectionChanged. Copy and paste store the values as XML text on the clipboard under a
 * custom format name.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Xml.Linq;
using Phx;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.Dialogs.Common.ItemSelection;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.YcRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YciRef;
using Phx.Translation;

namespace Phx.Components.UI.VmControls.Common.Tables.Yci.DetailView
{
	///<summary>
	/// Anzeige der aktuell ausgewählten Yarn-Carrier-Zeile. Alle UI-Items auf dieser Seite sind dieser 
	/// Zeile zugeordnet. Wenn keine Zeile ausgewählt ist, sind die meisten UI-Items deaktiviert.
	///</summary>
	public class YciDetailViewControlViewModel 
		: Phx.Components.UI.VmControls.Common.Tables.Base.TableBaseControlViewModel
	{
		#pragma warning disable 169, 414 // marks fields as used for compiler ==> naming convention reasons 

		#region Fields

		/// <summary>
		/// The selected table row whose node's YarnCarrierCollection is mirrored into
		/// InternalItems; null while no row is selected.
		/// </summary>
		private TableItemYciWrapperViewModel currentItemSource;

		/// <summary>
		/// Backing value for IsEnabled, which is also the can-execute condition of
		/// GenerateUsedYcCommand.
		/// </summary>
		private bool isEnabled = true;

		#endregion

		#region Properties

		/// <summary>
		/// Only have a single column. The YarnCarrier-Number as a string.
		/// </summary>
		public ObservableCollection<Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition.ColumnPropertyWrapper> ColumnsSource { get; } 
			= new ObservableCollection<Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition.ColumnPropertyWrapper>();

		/// <summary>
		/// This is the internal collection containing all items.
		/// </summary>
		public ObservableCollection<YciDetailViewWrapperViewModel> InternalItems { get; } 
			= new ObservableCollection<YciDetailViewWrapperViewModel>();

		#endregion

		#region .ctor

		/// <summary>
		/// Setup order matters: the columns must exist before UpdateColumnVisibility looks them up
		/// with First, and InternalItems is filled by UpdateDataSource before the sorted view is
		/// built on top of it.
		/// </summary>
		public YciDetailViewControlViewModel(TableYciControlViewModel parentViewModel, TableItemYciWrapperViewModel source)
			: base(parentViewModel.PatternProjectDataViewModel)
		{
			ParentViewModel = parentViewModel;

			// Lets rows added or deleted by the grid reach the model; UpdateDataSource briefly
			// detaches this handler while it refills the list.
			this.InternalItems.CollectionChanged += this.OnItemsCollectionChanged;

			this.AddItemCommand = new ActionCommand(this.OnAddItemCommandExecute);
			this.RemoveItemCommand = new ActionCommand<System.Collections.IList>(this.OnRemoveItemCommandExecute);
			this.CopyCommand = new ActionCommand<System.Collections.IList>(OnCopyCommandExecute, OnCopyCommandCanExecute);
			this.PasteCommand = new ActionCommand<System.Collections.IList>(OnPasteCommandExecute, OnPasteCommandCanExecute);
			// The command can run only while IsEnabled is true.
			this.GenerateUsedYcCommand = new ActionCommand(this.OnGenerateUsedYcCommandExecute, _=>IsEnabled);

			// Disable the automatic clear of the items selection of the other detail views
			this.ClearSelectionOnCurrentDataGridChange = false;

			this.CreateColumns();
			this.UpdateColumnVisibility();

			this.UpdateDataSource(source);

			// The grid works on this view, so rows appear sorted by carrier number no matter in
			// which order the collection events added them.
			this.ListCollectionView = new System.Windows.Data.ListCollectionView(this.InternalItems);

			YciDetailViewWrapperViewModel dummyItem = null;
			// The dummy variable is never dereferenced; the lambda only supplies the property path
			// text for the sort.
			this.ListCollectionView.SortDescriptions.Add(new System.ComponentModel.SortDescription(Property.NameOf(() => dummyItem.ItemViewModel.YarnCarrierNumber), System.ComponentModel.ListSortDirection.Ascending));
		}

		#endregion

		#region Commands

		public ActionCommand AddItemCommand { get; }

		public ActionCommand<System.Collections.IList> CopyCommand { get; }

		/// <summary>
		/// Set only by UpdateDataSource, so the subscription to the row's collection always matches
		/// the current value; change notification fires only when the reference differs.
		/// </summary>
		public TableItemYciWrapperViewModel CurrentItemSource
		{
			get => currentItemSource;

			private set
			{
				if (this.CurrentItemSource != value)
				{
					currentItemSource = value;
					OnAutoPropertyChanged();
				}
			}
		}

		public ActionCommand GenerateUsedYcCommand { get; }

		/// <summary>
		/// Raises a change notification only when the value actually changes.
		/// </summary>
		public bool IsEnabled
		{
			get => isEnabled;
			set
			{
				if (IsEnabled != value)
				{
					isEnabled = value;
					OnAutoPropertyChanged();
				}
			}
		}

		public ListCollectionView ListCollectionView { get; }

		public TableYciControlViewModel ParentViewModel { get; }

		public ActionCommand<System.Collections.IList> PasteCommand { get; }

		/// <summary>
		/// Delegate for deletion of selected items in BaseTableDataGrid
		/// </summary>
		public Func<System.Collections.IList, bool, System.Collections.IList> PreviewDeleteItemsProperty =>
			(inputItemsToDelete, b) =>
			{
				// Only wrapper rows of this view are kept; other objects in the grid's list are
				// dropped.
				var items = inputItemsToDelete.OfType<YciDetailViewWrapperViewModel>().ToList();

				var result = items.ToList();

				result.AddRange(items);

				return result;
			};

		/// <summary>
		/// Saves the new current item data
		/// </summary>
		public void UpdateCurrentItem(TableItemYciWrapperViewModel tableItemYciWrapperViewModel)
		{
			// Switching the shown row goes through the same detach and attach logic as the
			// constructor.
			UpdateDataSource(tableItemYciWrapperViewModel);
		}

		public ActionCommand<System.Collections.IList> RemoveItemCommand { get; }

		#endregion

		#region Methods

		/// <summary>
		/// Columns are found by their YciDetailColumns identifier; First throws if CreateColumns
		/// has not run. The local variable names do not match the identifiers they select, but
		/// every branch sets all five columns to the same value, so the pairing has no effect.
		/// </summary>
		internal void UpdateColumnVisibility()
		{
			var engagingWidthColumn = this.ColumnsSource.First(itm => (YciDetailColumns)itm.ColumnIdentification == YciDetailColumns.CarriageSpeedAutarkic);
			var correctionValueRaisedColumn = this.ColumnsSource.First(itm => (YciDetailColumns)itm.ColumnIdentification == YciDetailColumns.CorrectionValueRaised);
			var correctionValueLoweredColumn = this.ColumnsSource.First(itm => (YciDetailColumns)itm.ColumnIdentification == YciDetailColumns.CorrectionValueLowered);
			var heightOffsetColumn = this.ColumnsSource.First(itm => (YciDetailColumns)itm.ColumnIdentification == YciDetailColumns.EngagingWidth);
			var carriageSpeedAutarkicColumn = this.ColumnsSource.First(itm => (YciDetailColumns)itm.ColumnIdentification == YciDetailColumns.HeightOffset);

			// Template editing shows all five columns.
			if (TableBaseControlViewModel.IsTemplateEditor)
			{
				engagingWidthColumn.ColumnProperties.IsVisible = true;
				correctionValueRaisedColumn.ColumnProperties.IsVisible = true;
				correctionValueLoweredColumn.ColumnProperties.IsVisible = true;
				heightOffsetColumn.ColumnProperties.IsVisible = true;
				carriageSpeedAutarkicColumn.ColumnProperties.IsVisible = true;
			}
			else
			{
				if (false /* other version: ParentViewModel.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.ProductionPattern ||
					 ParentViewModel.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.ProductionPmpFile */)
				{
					if (ParentViewModel.PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineSupportedYcViewModel.IsYcTypeAutarc)
					{
						engagingWidthColumn.ColumnProperties.IsVisible = true;
						correctionValueRaisedColumn.ColumnProperties.IsVisible = true;
						correctionValueLoweredColumn.ColumnProperties.IsVisible = true;
						heightOffsetColumn.ColumnProperties.IsVisible = true;
						carriageSpeedAutarkicColumn.ColumnProperties.IsVisible = true;
					}
					else
					{
						engagingWidthColumn.ColumnProperties.IsVisible = false;
						correctionValueRaisedColumn.ColumnProperties.IsVisible = false;
						correctionValueLoweredColumn.ColumnProperties.IsVisible = false;
						heightOffsetColumn.ColumnProperties.IsVisible = false;
						carriageSpeedAutarkicColumn.ColumnProperties.IsVisible = false;
					}
				}
				else
				{
					// Projects outside the template editor take this branch, so they show all five
					// columns as well.
					engagingWidthColumn.ColumnProperties.IsVisible = true;
					correctionValueRaisedColumn.ColumnProperties.IsVisible = true;
					correctionValueLoweredColumn.ColumnProperties.IsVisible = true;
					heightOffsetColumn.ColumnProperties.IsVisible = true;
					carriageSpeedAutarkicColumn.ColumnProperties.IsVisible = true;
				}
			}
		}
		/// <summary>
		/// The items handler is detached during the switch: without that, removing the old wrappers
		/// would run OnRemoveItemCommandExecute and delete the values from the model, and an added
		/// wrapper without an ItemViewModel would open the add dialog.
		/// </summary>
		internal void UpdateDataSource(TableItemYciWrapperViewModel source)
		{
			this.InternalItems.CollectionChanged -= this.OnItemsCollectionChanged;

			// Replaying the old collection as one Remove event takes out each wrapper whose
			// ItemViewModel is in it and cleans it up, before the handler on that collection is
			// dropped.
			if (this.CurrentItemSource != null)
			{
				// Remove a possible event handler from the old source.
				this.CurrentItemSource.CurrentNodeViewModel.YarnCarrierCollection.RemoveCollectionChanged(this.OnDataSourceChanged);
				// Force to remove all items from the data source.
				this.OnDataSourceChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, (System.Collections.IList)this.CurrentItemSource.CurrentNodeViewModel.YarnCarrierCollection));

				// Clears any wrappers the replay did not match, for the case where no new row
				// follows; when a new row does follow, the list is left as the replay left it.
				if (source == null && this.InternalItems.Any())
				{
					this.InternalItems.Clear();
				}

				// Index rows belong to the normal items table and all other types to the special
				// items table; the selection of the matching table is cleared.
				if (CurrentItemSource.ItemViewModel.ItemType == TableItemYciType.Index)
					CurrentItemSource.ParentViewModel.TableNormalItems?.ClearSelection();
				else
					CurrentItemSource.ParentViewModel.TableSpecialItems?.ClearSelection();
			}

			CurrentItemSource = source;

			// The new row's collection is replayed as one Add event, so wrappers are created for
			// every existing value before live changes are followed.
			if (this.CurrentItemSource != null)
			{
				// Force to add all available items to the data source.
				this.OnDataSourceChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, (System.Collections.IList)this.CurrentItemSource.CurrentNodeViewModel.YarnCarrierCollection));
				// Add the the event handler to the data source
				this.CurrentItemSource.CurrentNodeViewModel.YarnCarrierCollection.AddCollectionChanged(this.OnDataSourceChanged);

				if (CurrentItemSource.ItemViewModel.ItemType == TableItemYciType.Index)
					CurrentItemSource.ParentViewModel.TableNormalItems?.ClearSelection();
				else
					CurrentItemSource.ParentViewModel.TableSpecialItems?.ClearSelection();
			}

			// Reattached last, so only changes made by the user after the switch write back to the
			// model.
			this.InternalItems.CollectionChanged += this.OnItemsCollectionChanged;
		}

		/// <summary>
		/// Builds a list of carrier names from the machine's track configuration, shows it in a
		/// multi-select dialog, and creates one model value for each chosen name in a single
		/// transaction. InternalItems is not changed here; new rows arrive through
		/// OnDataSourceChanged.
		/// </summary>
		protected virtual void OnAddItemCommandExecute()
		{
			var isSinglePatternItem = CurrentItemSource.IsSinglePatternItem;

			IItemSelectionDialog dialog = DependencyInjectionFactory.GetInstance<IItemSelectionDialog>();

			Dictionary<string, byte> itemList = new Dictionary<string, byte>();
			var machineTrackYcConfigViewModel = ParentViewModel.PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineTrackYcConfigViewModel;
			// Each track owns a block of four numbers: track 1 with YcCountPerTrack 3 yields 4, 5
			// and 6, and each number is cast to YarnCarrierNames to get its dictionary key.
			for (byte trackIndex = 0; trackIndex < machineTrackYcConfigViewModel.TrackCount; trackIndex++)
			{
				var yarnCarrierOffset = trackIndex * 4;

				for (byte ycIndex = 0; ycIndex < machineTrackYcConfigViewModel.YcCountPerTrack; ycIndex++)
				{
					var yarnCarrierNumber = (byte)(yarnCarrierOffset + ycIndex);
					YarnCarrierNames yarnCarrierName = (YarnCarrierNames)yarnCarrierNumber;
					itemList.Add(yarnCarrierName.ToString(), yarnCarrierNumber);
				}
			}

			dialog.SelectableItems = itemList;
			dialog.Title = TranslationManager.Translation["AddYarnCarrier_ListTitle"].ToString();
			dialog.SelectionMode = SelectionMode.Extended;
			dialog.DoModal(Application.Current.MainWindow);

			// On cancel no value is created, but the dialog is still cleaned up below.
			if (dialog.ExitState == DialogExitState.OK)
			{
				TransactionManagerHelper.UseTransaction(
					  TransactionId.YciTable_AddYarnCarrier,
					  () =>
					  {
						  foreach (var itemText in dialog.SelectedItems.OfType<string>())
						  {
							  // Names that do not parse back into YarnCarrierNames are skipped.
							  var isParse = Enum.TryParse(itemText, out YarnCarrierNames result);

							  if (isParse == true)
							  {
								  // The model number is one higher than the enum value, so the
								  // name listed for 6 creates value number 7.
								  IYciYarnCarrierValue genericData = CurrentItemSource.CurrentNodeViewModel.NodeItem.CreateValue((byte)(result + 1));

								  // Only Direct rows get explicit defaults; for other row types
								  // the values stay as CreateValue returns them.
								  if (CurrentItemSource.ItemViewModel.ItemType == TableItemYciType.Direct)
								  {
									  // Outside a single pattern item the values start at zero
									  // with speed 200; inside one they start as null.
									  if (!isSinglePatternItem)
									  {
										  genericData.CorrectionValueRaised = 0;
										  genericData.CorrectionValueLowered = 0;
										  genericData.EngagingWidth = 0;
										  genericData.HeightOffset = 0;
										  // The inline note gives the unit: 200 stands for 2.0
										  // m/s.
										  genericData.CarriageSpeedAutarkic = 200 /* 2.0 m/s */;
										  genericData.IsAutomaticAdjust = false;
									  }
									  else
									  {
										  genericData.CorrectionValueRaised = null;
										  genericData.CorrectionValueLowered = null;
										  genericData.EngagingWidth = null;
										  genericData.HeightOffset = null;
										  genericData.CarriageSpeedAutarkic = null;
										  genericData.IsAutomaticAdjust = false;
									  }
								  }
							  }
						  }

						  // Any successful add inside the transaction clears IsOverwritable on the
						  // row, even when no name was parsed.
						  CurrentItemSource.ItemViewModel.IsOverwritable = false;
					  });
			}

			dialog.Cleanup();
		}

		/// <summary>
		/// Overwrites the row's existing value object in place rather than replacing it, so the
		/// wrapper and its bindings stay attached.
		/// </summary>
		private static void CopyDataItemToItem(IYciYarnCarrierValue clipboardItem, YciDetailViewWrapperViewModel wrapperItem)
		{
			clipboardItem.CopyTo(wrapperItem.ItemViewModel.YciYarnCarrierValue);
		}

		/// <summary>
		/// Column order in the grid follows the order of the Add calls below, not the order of
		/// YciDetailColumns.
		/// </summary>
		private void CreateColumns()
		{
			// Two-section format: positives and zero use the first section and negatives the
			// second, both with one decimal.
			const string kabFormat = "0.0;-0.0";
			// Three-section format: positives and zero show two decimals, while negatives show
			// only the literal "-".
			const string commonFormat = "0.00;-;0.00";

			YciDetailViewWrapperViewModel dummyItem = null;

			// The name is read-only and sorts by carrier number, so clicking the header orders
			// rows numerically, not alphabetically.
			this.ColumnsSource.Add(new TextColumnPropertyWrapper(YciDetailColumns.Name)
			{
				Binding = Property.NameOf(() => dummyItem.ItemViewModel.Name),
				CellProperties = { CanUserEdit = false },
				ColumnProperties =
				{
					TranslationKey = "Table_Yc_Column_YarnCarrierSintralName_Header",
					TranslationToolTipKey = "Table_Yc_Column_YarnCarrierSintralName_ToolTip",
					SortMemberPath = Property.NameOf(() => dummyItem.ItemViewModel.YarnCarrierNumber)
				}
			});

			// Whether a cell may be empty is bound per row to CanBeNull; the autarkic columns
			// below bind to CanBeNullInSinglePatternItem instead.
			this.ColumnsSource.Add(new NumberColumnPropertyWrapper(YciDetailColumns.CorrectionValueLeft)
			{
				Binding = Property.NameOf(() => dummyItem.ItemViewModel.CorrectionValueLeft),
				MinValue = ValueRanges.Table_Yci_Ka_MinValue,
				MaxValue = ValueRanges.Table_Yci_Ka_MaxValue,
				DecimalPlaces = 1,
				StepSize = 0.5,
				CanBeNullBinding = new Binding(Property.NameOf(() => dummyItem.CanBeNull)),
				StringFormat = kabFormat,
				CellProperties = { HorizontalAlignment = System.Windows.HorizontalAlignment.Right },
				ColumnProperties =
				{
					TranslationKey = "KAHeaderSubtables",
					TranslationToolTipKey = "KATooltipSubtables"
				}
			});

			this.ColumnsSource.Add(new NumberColumnPropertyWrapper(YciDetailColumns.CorrectionValueRight)
			{
				Binding = Property.NameOf(() => dummyItem.ItemViewModel.CorrectionValueRight),
				MinValue = ValueRanges.Table_Yci_Kb_MinValue,
				MaxValue = ValueRanges.Table_Yci_Kb_MaxValue,
				DecimalPlaces = 1,
				StepSize = 0.5,
				CanBeNullBinding = new Binding(Property.NameOf(() => dummyItem.CanBeNull)),
				StringFormat = kabFormat,
				CellProperties = { HorizontalAlignment = System.Windows.HorizontalAlignment.Right },
				ColumnProperties =
				{
					TranslationKey = "KBHeaderSubtables",
					TranslationToolTipKey = "KBTooltipSubtables"
				}
			});

			this.ColumnsSource.Add(new NumberColumnPropertyWrapper(YciDetailColumns.IntarsiaCorrectionValueLeft)
			{
				Binding = Property.NameOf(() => dummyItem.ItemViewModel.IntarsiaCorrectionValueLeft),
				MinValue = ValueRanges.Table_Yci_Kia_MinValue,
				MaxValue = ValueRanges.Table_Yci_Kia_MaxValue,
				DecimalPlaces = 1,
				StepSize = 0.5,
				CanBeNullBinding = new Binding(Property.NameOf(() => dummyItem.CanBeNull)),
				StringFormat = kabFormat,
				CellProperties = { HorizontalAlignment = System.Windows.HorizontalAlignment.Right },
				ColumnProperties =
				{
					TranslationKey = "KIAHeaderSubtables",
					TranslationToolTipKey = "KIATooltipSubtables"
				}
			});

			this.ColumnsSource.Add(new NumberColumnPropertyWrapper(YciDetailColumns.IntarsiaCorrectionValueRight)
			{
				Binding = Property.NameOf(() => dummyItem.ItemViewModel.IntarsiaCorrectionValueRight),
				MinValue = ValueRanges.Table_Yci_Kib_MinValue,
				MaxValue = ValueRanges.Table_Yci_Kib_MaxValue,
				DecimalPlaces = 1,
				StepSize = 0.5,
				CanBeNullBinding = new Binding(Property.NameOf(() => dummyItem.CanBeNull)),
				StringFormat = kabFormat,
				CellProperties = { HorizontalAlignment = System.Windows.HorizontalAlignment.Right },
				ColumnProperties =
				{
					TranslationKey = "KIBHeaderSubtables",
					TranslationToolTipKey = "KIBTooltipSubtables"
				}
			});


			// This column takes its bounds from the Ypi mesh width range constants.
			this.ColumnsSource.Add(new NumberColumnPropertyWrapper(YciDetailColumns.EngagingWidth)
			{
				Binding = Property.NameOf(() => dummyItem.ItemViewModel.EngagingWidth),
				MinValue = ValueRanges.Table_Ypi_MeshWidthToLeft_MinValue,
				MaxValue = ValueRanges.Table_Ypi_MeshWidthToLeft_MaxValue,
				DecimalPlaces = 1,
				StepSize = 0.1,
				CanBeNullBinding = new Binding(Property.NameOf(() => dummyItem.CanBeNullInSinglePatternItem)),
				StringFormat = kabFormat,
				CellProperties = { HorizontalAlignment = System.Windows.HorizontalAlignment.Right },
				ColumnProperties =
				{
					TranslationKey = "YCI_Column_EngagingWidth",
					TranslationToolTipKey = "YCI_Column_EngagingWidth_ToolTip"
				}
			});

			// The limits are bound per row to the autarc lowest and highest positions instead of
			// fixed constants; the raised and lowered correction columns do the same.
			this.ColumnsSource.Add(new NumberColumnPropertyWrapper(YciDetailColumns.HeightOffset)
			{
				Binding = Property.NameOf(() => dummyItem.ItemViewModel.HeightOffset),
				MinValueBindingPath = Property.NameOf(() => dummyItem.ItemViewModel.AutarcLowestPosition),
				MaxValueBindingPath = Property.NameOf(() => dummyItem.ItemViewModel.AutarcHighestPosition),
				DecimalPlaces = 1,
				StepSize = 0.1,
				CanBeNullBinding = new Binding(Property.NameOf(() => dummyItem.CanBeNullInSinglePatternItem)),
				StringFormat = kabFormat,
				CellProperties = { HorizontalAlignment = System.Windows.HorizontalAlignment.Right },
				ColumnProperties =
				{
					TranslationKey = "YCI_Column_HeightOffset",
					TranslationToolTipKey = "YCI_Column_HeightOffset_ToolTip"
				}
			});

			// Two decimals in steps of 0.05, shown with the three-section format.
			this.ColumnsSource.Add(new NumberColumnPropertyWrapper(YciDetailColumns.CarriageSpeed)
			{
				Binding = Property.NameOf(() => dummyItem.ItemViewModel.CarriageSpeed),
				MinValue = ValueRanges.Table_Yci_Msec_MinValue,
				MaxValue = ValueRanges.Table_Yci_Msec_MaxValue,
				DecimalPlaces = 2,
				StepSize = 0.05,
				CanBeNullBinding = new Binding(Property.NameOf(() => dummyItem.CanBeNull)),
				StringFormat = commonFormat,
				CellProperties = { HorizontalAlignment = System.Windows.HorizontalAlignment.Right },
				ColumnProperties =
				{
					TranslationKey = "MSECHeaderSubtables",
					TranslationToolTipKey = "MSECTooltipSubtables"
				}
			});

			// Whole numbers only; no StringFormat is set for this column.
			this.ColumnsSource.Add(new NumberColumnPropertyWrapper(YciDetailColumns.CarriageSpeedReduction)
			{
				Binding = Property.NameOf(() => dummyItem.ItemViewModel.CarriageSpeedReduction),
				MinValue = ValueRanges.Table_Yci_V_MinValue,
				MaxValue = ValueRanges.Table_Yci_V_MaxValue,
				DecimalPlaces = 0,
				StepSize = 1,
				CanBeNullBinding = new Binding(Property.NameOf(() => dummyItem.CanBeNull)),
				CellProperties = { HorizontalAlignment = System.Windows.HorizontalAlignment.Right },
				ColumnProperties =
				{
					TranslationKey = "VHeaderSubtables",
					TranslationToolTipKey = "VTooltipSubtables"
				}
			});

			this.ColumnsSource.Add(new NumberColumnPropertyWrapper(YciDetailColumns.CorrectionValueRaised)
			{
				Binding = Property.NameOf(() => dummyItem.ItemViewModel.CorrectionValueRaised),
				MinValueBindingPath = Property.NameOf(() => dummyItem.ItemViewModel.AutarcLowestPosition),
				MaxValueBindingPath = Property.NameOf(() => dummyItem.ItemViewModel.AutarcHighestPosition),
				DecimalPlaces = 1,
				StepSize = 0.1,
				CanBeNullBinding = new Binding(Property.NameOf(() => dummyItem.CanBeNullInSinglePatternItem)),
				StringFormat = kabFormat,
				CellProperties = { HorizontalAlignment = System.Windows.HorizontalAlignment.Right },
				ColumnProperties =
				{
					TranslationKey = "TableYci_Column_CorrectionValueRaised",
					TranslationToolTipKey = "TableYci_Column_CorrectionValueRaised_ToolTip"
				}
			});

			this.ColumnsSource.Add(new NumberColumnPropertyWrapper(YciDetailColumns.CorrectionValueLowered)
			{
				Binding = Property.NameOf(() => dummyItem.ItemViewModel.CorrectionValueLowered),
				MinValueBindingPath = Property.NameOf(() => dummyItem.ItemViewModel.AutarcLowestPosition),
				MaxValueBindingPath = Property.NameOf(() => dummyItem.ItemViewModel.AutarcHighestPosition),
				DecimalPlaces = 1,
				StepSize = 0.1,
				CanBeNullBinding = new Binding(Property.NameOf(() => dummyItem.CanBeNullInSinglePatternItem)),
				StringFormat = kabFormat,
				CellProperties = { HorizontalAlignment = System.Windows.HorizontalAlignment.Right },
				ColumnProperties =
				{
					TranslationKey = "TableYci_Column_CorrectionValueLowered",
					TranslationToolTipKey = "TableYci_Column_CorrectionValueLowered_ToolTip"
				}
			});

			this.ColumnsSource.Add(new NumberColumnPropertyWrapper(YciDetailColumns.CarriageSpeedAutarkic)
			{
				Binding = Property.NameOf(() => dummyItem.ItemViewModel.CarriageSpeedAutarkic),
				MinValue = ValueRanges.Table_Yci_CarriageSpeedAutarkic_MinValue,
				MaxValue = ValueRanges.Table_Yci_CarriageSpeedAutarkic_MaxValue,
				DecimalPlaces = 2,
				StepSize = 0.05,
				CanBeNullBinding = new Binding(Property.NameOf(() => dummyItem.CanBeNullInSinglePatternItem)),
				StringFormat = commonFormat,
				CellProperties = { HorizontalAlignment = System.Windows.HorizontalAlignment.Right },
				ColumnProperties =
				{
					TranslationKey = "TableYci_Column_CarriageSpeedAutarkic",
					TranslationToolTipKey = "TableYci_Column_CarriageSpeedAutarkic_ToolTip"
				}
			});

			// A check box column with only a binding and header texts; no null or range settings
			// apply.
			this.ColumnsSource.Add(new CheckBoxColumnPropertyWrapper(YciDetailColumns.IsAutomaticAdjust)
			{
				Binding = Property.NameOf(() => dummyItem.ItemViewModel.IsAutomaticAdjust),
				ColumnProperties =
				{
					TranslationKey = "TableYci_Column_IsAutomaticAdjust",
					TranslationToolTipKey = "TableYci_Column_IsAutomaticAdjust_ToolTip",
				},
			});
		}

		/// <summary>
		/// The same custom clipboard format name is used for writing in copy and for the check and
		/// read in paste.
		/// </summary>
		private static string GetCopyPasteFormat()
		{
			return "TableYciYarnCarrier";
		}

		/// <summary>
		/// True only when the selection holds at least one wrapper row of this view.
		/// </summary>
		private static bool OnCopyCommandCanExecute(System.Collections.IList parameter)
		{
			if (parameter != null)
			{
				var items = parameter.OfType<YciDetailViewWrapperViewModel>().ToList();

				if (items.Count == 0)
					return false;

				return true;
			}

			return false;
		}

		/// <summary>
		/// Each selected row contributes its underlying value object; the list is serialized to XML
		/// and stored as a string.
		/// </summary>
		private static void OnCopyCommandExecute(System.Collections.IList parameter)
		{
			var items = parameter.OfType<YciDetailViewWrapperViewModel>().ToList();
			CopyPasteFormat data = new CopyPasteFormat()
			{
				Items = items.Select(itm => itm.ItemViewModel.YciYarnCarrierValue).ToList()
			};

			var xml = data.Save();

			try
			{
				// Errors while setting the clipboard are ignored, so a failed copy leaves no data
				// and raises no error.
				Clipboard.SetData(GetCopyPasteFormat(), xml.ToString());
			}
			catch { }
		}

		/// <summary>
		/// Keeps InternalItems in step with the mirrored collection; only Add and Remove are
		/// handled, and other actions such as Reset change nothing.
		/// </summary>
		private void OnDataSourceChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
					if (e.NewItems != null)
					{
						// Elements of another type in the event are skipped.
						foreach (var newItem in e.NewItems.OfType<ITableItemNodeYciYarnCarrierValueViewModel>())
						{
							// Needed by value change events
							YciDetailViewWrapperViewModel itemToAdd = new YciDetailViewWrapperViewModel(this, newItem);

							// The wrapper is created on the calling thread, but the collection the
							// grid shows is changed only on the UI thread.
							ThreadingHelper.SyncToUiThread(() => this.InternalItems.Add(itemToAdd));
						}
					}
					break;

				case NotifyCollectionChangedAction.Remove:
					if (e.OldItems != null)
					{
						foreach (var oldItem in e.OldItems.OfType<ITableItemNodeYciYarnCarrierValueViewModel>())
						{
							// Wrappers are matched to removed values by reference; a value without
							// a wrapper is skipped.
							var existingWrapper = this.InternalItems.FirstOrDefault(itm => itm.ItemViewModel == oldItem);

							if (null != existingWrapper)
							{
								InternalItems.Remove(existingWrapper);
								// Cleanup runs only after the wrapper has left the list.
								existingWrapper.Cleanup();
							}
						}
					}
					break;
			}
		}

		/// <summary>
		/// Reads the single pattern flag of the current row; the branch below has a constant false
		/// condition, so the command creates no values.
		/// </summary>
		private void OnGenerateUsedYcCommandExecute()
		{
			bool isSinglePatternItem = CurrentItemSource.IsSinglePatternItem;

			if (false /* other version: ParentViewModel.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.ProductionPattern ||
				ParentViewModel.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.ProductionPmpFile */)
			{
				var usedYarnCarriers = new List<YarnCarrierNames>();

				foreach (var orderViewModel in ParentViewModel.PatternProjectDataViewModel.PatternCollectionViewModel.OrderCollection)
				{
					if (CurrentItemSource.IsSinglePatternItem && orderViewModel != CurrentItemSource.CurrentNodeViewModel.SinglePatternDataViewModel.OrderDataViewModel)
						continue;
                   
                    var allUsedYcs = new List<ITableItemYcViewModel>();
                    foreach (var orderYcItemRefParamViewModel in orderViewModel.TableYcViewModel.Items)
					{
						if (!orderYcItemRefParamViewModel.IsUsed)
							continue;

						allUsedYcs.Add(orderYcItemRefParamViewModel);
					}

					allUsedYcs = allUsedYcs.Distinct().ToList();

					if (!allUsedYcs.Any())
						continue;

					var trackGroups = allUsedYcs.GroupBy(itm => itm.Track);

					foreach (var trackGroup in trackGroups)
					{
						var trackNumber = (byte)(trackGroup.Key - 1);
						int ycs = trackGroup.Count();

						for (byte ycIndex = 0; ycIndex < ycs; ycIndex++)
						{
							var yarnCarrierNumber = (byte)((trackNumber * 4) + ycIndex);
							usedYarnCarriers.Add((YarnCarrierNames)yarnCarrierNumber);
						}
					}
				}

				if (usedYarnCarriers.Any())
				{
					usedYarnCarriers = usedYarnCarriers.Distinct().ToList();

					using (TransactionUnit transactionUnit =
						new TransactionUnit(TransactionId.ProjectMachineYciImportDialog_ImportTableItems))
					{
						foreach (var usedYarnCarrier in usedYarnCarriers)
						{
							var usedYarnCarrierNumber = (byte)usedYarnCarrier;

							var exitingItem = this.InternalItems.FirstOrDefault(itm => itm.ItemViewModel.YarnCarrierNumber == usedYarnCarrierNumber + 1);

							if (exitingItem == null)
							{
								IYciYarnCarrierValue genericData = CurrentItemSource.CurrentNodeViewModel.NodeItem.CreateValue((byte)(usedYarnCarrierNumber + 1));

								if (CurrentItemSource.ItemViewModel.ItemType == TableItemYciType.Direct)
								{
									if (!isSinglePatternItem)
									{
										genericData.CorrectionValueRaised = 0;
										genericData.CorrectionValueLowered = 0;
										genericData.EngagingWidth = 0;
										genericData.HeightOffset = 0;
										genericData.CarriageSpeedAutarkic = 200 /* 2.0 m/s */;
										genericData.IsAutomaticAdjust = false;
									}
									else
									{
										genericData.CorrectionValueRaised = null;
										genericData.CorrectionValueLowered = null;
										genericData.EngagingWidth = null;
										genericData.HeightOffset = null;
										genericData.CarriageSpeedAutarkic = null;
										genericData.IsAutomaticAdjust = false;
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Turns grid edits of InternalItems into model changes; UpdateDataSource detaches this
		/// handler while it refills the list, so the refill does not come back here.
		/// </summary>
		private void OnItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
					if (e.NewItems != null)
					{
						foreach (var yciDetailViewWrapperViewModel in e.NewItems.OfType<YciDetailViewWrapperViewModel>())
						{
							// A wrapper without a value model means the grid appended an empty
							// row, which opens the add dialog.
							if (yciDetailViewWrapperViewModel.ItemViewModel == null)
							{
								OnAddItemCommandExecute();
							}
						}
					}
					break;
				case NotifyCollectionChangedAction.Remove:
					// Rows removed from the list by the grid are deleted from the model node.
					OnRemoveItemCommandExecute(e.OldItems);
					break;
			}
		}

		/// <summary>
		/// Paste needs at least one selected wrapper row and data under the custom format on the
		/// clipboard.
		/// </summary>
		private static bool OnPasteCommandCanExecute(System.Collections.IList parameter)
		{
			if (parameter == null)
				return false;

			var items = parameter.OfType<YciDetailViewWrapperViewModel>().ToList();

			if (items.Count == 0)
				return false;

			return Clipboard.ContainsData(GetCopyPasteFormat());
		}

		private static void OnPasteCommandExecute(System.Collections.IList parameter)
		{
			var items = parameter.OfType<YciDetailViewWrapperViewModel>().ToList();
			var data = new CopyPasteFormat();
			// The clipboard text is parsed back into XML; only if CopyPasteFormat can load it is
			// anything written.
			var xml = YElement.Parse((string)Clipboard.GetData(GetCopyPasteFormat()));

			if (data.Load(xml))
			{
				using (TransactionUnit transactionUnit = new TransactionUnit(TransactionId.YciTable_PasteYarnCarrier))
				{
					int index = 0;
					// Clipboard values are reused cyclically over the selected rows: three rows
					// and two copied values give rows the values 0, 1 and then 0 again.
					foreach (var wrapperItem in items)
					{
						var item = data.Items[index];

						index = index + 1 < data.Items.Count ? index + 1 : 0;

						CopyDataItemToItem(item, wrapperItem);
					}
				}
			}
		}

		/// <summary>
		/// Deletes the values behind the given rows from the model node by carrier number, then
		/// clears IsOverwritable, all in one transaction. The wrappers leave InternalItems only
		/// through collection events.
		/// </summary>
		private void OnRemoveItemCommandExecute(System.Collections.IList items)
		{
			using (TransactionUnit transactionUnit =
				new TransactionUnit(TransactionId.YciTable_DeleteYarnCarrier))
			{
				// The selection is first copied to a list, so the loop does not depend on the
				// passed list staying unchanged during removal.
				foreach (var itm in items.OfType<YciDetailViewWrapperViewModel>().ToList())
				{
					// Remove from table
					CurrentItemSource.CurrentNodeViewModel.NodeItem.RemoveValue(itm.ItemViewModel.YarnCarrierNumber);
				}

				// Clear IsOverwritable.
				CurrentItemSource.ItemViewModel.IsOverwritable = false;
			}
		}

		#endregion

		#region Nested Types

		/// <summary>
		/// Identifies each column through ColumnIdentification, which lets UpdateColumnVisibility
		/// find columns regardless of their position.
		/// </summary>
		private enum YciDetailColumns
		{
			Name,
			CorrectionValueLeft,
			CorrectionValueRight,
			CorrectionValueRaised,
			CorrectionValueLowered,
			IntarsiaCorrectionValueLeft,
			IntarsiaCorrectionValueRight,
			EngagingWidth,
			HeightOffset,
			CarriageSpeed,
			CarriageSpeedReduction,
			CarriageSpeedAutarkic,
			IsAutomaticAdjust,
		}
		#endregion
	}
}
#pragma warning restore 169, 414 // marks fields as used for compiler ==> naming convention reasons 
