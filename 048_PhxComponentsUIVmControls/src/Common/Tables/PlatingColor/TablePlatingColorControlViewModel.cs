namespace Phx.Components.UI.VmControls.Common.Tables.PlatingColor
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Collections.Specialized;
	using System.ComponentModel;
	using System.Linq;
	using System.Windows.Data;
	using System.Windows.Input;
	using System.Windows.Media;
	using Phx.Components.Business;
	using Phx.Components.Data;
	using Phx.Components.Data.PatternData.Base.Enums;
	using Phx.Components.Data.PatternData.Machine;
	using Phx.Components.Data.PatternData.PatternProject;
	using Phx.Components.Data.PatternData.Tables;
	using Phx.Components.Data.PatternData.Tables.WeftYarns;
	using Phx.Components.UI.BasicControls.ActionCommands;
	using Phx.Components.UI.BasicControls.Contracts;
	using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
	using Phx.Components.UI.BasicControls.Extensions;
	using Phx.Components.UI.BasicControls.Helpers;
	using Phx.Components.UI.BasicControls.Rules;
	using Phx.Components.UI.Dialogs.Common.NewColorSelectionDialog;
	using Phx.Components.UI.Dialogs.Common.UsedInformation;
	using Phx.Components.UI.Dialogs.Common.UsedInformation.Helper;
	using Phx.Components.UI.VmControls.Common.GlobalStatusTableControl;
	using Phx.Components.UI.VmControls.Common.NewColorSelection;
	using Phx.Components.UI.VmControls.Common.Tables.Base;
	using Phx.Components.ViewModelFactory.Base;
	using Phx.Components.ViewModelFactory.PatternProject;
	using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.PlatingColorRef;
	using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YpiRef;
	using Phx.Components.ViewModelFactory.StaticRepositories.WeftYarnFlags;
	using Phx.Extensions;

	/// <summary>
	/// The plating color control view model.
	/// </summary>
	public partial class TablePlatingColorControlViewModel : TableBaseControlViewModel<ITableItemRefColor>
	{
		#region Fields
		/// <summary>
		/// The supports global status.
		/// </summary>
		private readonly bool supportGlobalStatus;

		/// <summary>
		/// The current color selection item.
		/// </summary>
		private TableItemPlatingColorWrapperViewModel currentColorSelectionItem;

		/// <summary>
		/// The current color selection slot.
		/// </summary>
		private uint currentColorSelectionSlot;

		/// <summary>
		/// The supports Ypi.
		/// </summary>
		private bool supportYpi;

		/// <summary>
		/// The supports PresserFoot.
		/// </summary>
		private bool supportPresserFoot;

		/// <summary>
		/// The supports Weft Yarn.
		/// </summary>
		private bool supportWeftYarn;

		/// <summary>
		/// The ypi items.
		/// </summary>
		private readonly ObservableCollection<ITableItemYpiViewModel> ypiItems = new ObservableCollection<ITableItemYpiViewModel>();

		/// <summary>
		/// The reset table selection.
		/// </summary>
		private bool resetTableSelection = true;

		private Cursor drawingCursor = Cursors.Arrow;

		#endregion Fields

		#region Constructor
		/// <summary>
		/// Initializes a new instance of the <see cref="TablePlatingColorControlViewModel" /> class.
		/// </summary>
		/// <param name="patternProjectDataViewModel">
		/// The pattern project data view model.
		/// </param>
		/// <param name="supportGlobalStatus">
		/// The supports global status.
		/// </param>
		public TablePlatingColorControlViewModel(IPatternProjectDataViewModel patternProjectDataViewModel, bool supportGlobalStatus)
			: base(patternProjectDataViewModel)
		{
			this.TablePlatingColorViewModel = this.PatternProjectDataViewModel.TablePlatingColorViewModel;
			this.supportGlobalStatus = supportGlobalStatus;
			var prjKind = this.PatternProjectDataViewModel.ProjectKind;
			if (prjKind == PatternProjectKind.Style || prjKind == PatternProjectKind.Fabric)
			{
				// Support only available for Style and Fabric
				this.PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineExchanged += this.OnMachineChanged;
				this.SupportYpi = this.PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineSupportedYcViewModel.IsYcTypeAutarc;
				// Weft yarn is offered exactly when Ypi is not, so on Style and Fabric projects
				// the two options are mutually exclusive.
				this.SupportWeftYarn = !this.SupportYpi;
				// A presser foot counts as supported only when the machine lists at least one
				// mountable type other than None; an empty list yields None and disables it.
				var containsPFootDrawID = this.PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineData.Attrib.PresserFoot.PossibleMountedTypeIDs().FirstOrDefault(x => x != PresserFootTypeId.None);
				this.SupportPresserFoot = containsPFootDrawID != PresserFootTypeId.None;
			}
			else
			{
				// Support for Ypi because its a Library or Template
				this.SupportYpi = true;
				this.SupportWeftYarn = true;
			}

			this.ChangeColorCommand = new ActionCommand<IChangeableColor>(this.OnChangeColorCommandExecute);

			// These plating colour attributes are passed as disabled to the global status control,
			// and weft yarn flags are filtered to plating colour allocation.
			var disabledAttributes = new List<DrawingAttributeKind> { DrawingAttributeKind.PlattingColorIndex, DrawingAttributeKind.PlatingColorYarnIdx, DrawingAttributeKind.PlatingColorWaleCountIdx };
			var filterOptions = new List<Enum> { WeftYarnFlags.PlatingColorAllocation };
			this.GlobalStatusTableControlViewModel = new GlobalStatusTableControlViewModel(DependencyInjectionFactory.GetInstance<IGlobalStatus>(), disabledAttributes, filterOptions, this.PatternProjectDataViewModel, IDrawingAttribute.TableSpecificDrawingAttribute.Colors);

			this.ColorSelectionViewModel = new ColorSelectionViewModel { ShowYarnColor = true, ShowMagazineColor = true, ShowTechnicalColor = true, ShowEmptyColor = true, ShowYarnCarrierColor = true, ShowAllYarnCarrier = true, ShowColorPaletteCommands = false };
			this.ColorSelectionViewModel.Init(this.PatternProjectDataViewModel);
			this.ColorSelectionViewModel.SelectedColorChanged += this.OnSelectedColorChanged;

			this.ShowUsagesCommand = new ActionRibbonCommand<IList>(this.OnShowUsagesCommandExecute, OnShowUsagesCommandCanExecute, true) { LabelTranslationKey = "Open_ShowUsages_Dialog" };

			this.InternalItems = new ObservableCollection<TableItemPlatingColorWrapperViewModel>();
			this.InternalItems.CollectionChanged += this.OnItemsCollectionChanged;

			this.TablePlatingColorViewModel.Items.AddCollectionChanged(this.OnTablePlatingColorItemsChanged);
			// The table's current items are replayed as one Add event so the wrapper list is
			// filled at construction; Cleanup replays them as a Remove event after unsubscribing,
			// so both sides must stay symmetric.
			this.OnTablePlatingColorItemsChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, this.TablePlatingColorViewModel.Items));

			// Only used inside the expression to get the property path name; it is never
			// dereferenced.
			TableItemPlatingColorWrapperViewModel dummyItem = null;
			// Sorting by the wrapped item's Index keeps the grid ordered by table index regardless
			// of the order in which wrappers are added.
			this.ListCollectionView = new ListCollectionView(this.InternalItems);
			this.ListCollectionView.SortDescriptions.Add(new SortDescription(Property.NameOf(() => dummyItem.ItemViewModel.Index), ListSortDirection.Ascending));

			this.InitYpiCollection();
			this.InitWeftYarnCollection();
			this.CreateColumns();
			this.InitCommands();
		}
		#endregion Constructors

		/// <summary>
		/// The scroll to item.
		/// </summary>
		/// <param name="itemViewModel">
		/// The item view model.
		/// </param>
		public void ScrollAndSelectedItem(ITableItemPlatingColorViewModel itemViewModel)
		{
			// Matching uses Equals on the item view model, so a wrapper whose item is not in the
			// list is silently ignored.
			var itemToSelect = this.InternalItems.FirstOrDefault(itm => itm.ItemViewModel.Equals(itemViewModel));
			if (itemToSelect != null)
			{
				this.RequestBringIntoView(itemToSelect);
			}
		}

		public Cursor DrawingCursor
		{
			get
			{
				return this.drawingCursor;
			}

			set
			{
				// The change notice is raised only for a different cursor, so repeated Alt
				// key-down repeats do not flood bindings.
				if (this.DrawingCursor != value)
				{
					this.drawingCursor = value;
					this.OnAutoPropertyChanged(nameof(this.DrawingCursor));
				}
			}
		}

		/// <summary>
		/// The scroll to item.
		/// </summary>
		/// <param name="itemViewModel">
		/// The item view model.
		/// </param>
		public void ScrollAndSelectedItem(List<TableItemPlatingColorWrapperViewModel> itemViewModel)
		{
			// All rows are unselected first so only the given wrappers end up selected; an empty
			// list unselects everything and scrolls to null.
			this.InternalItems.ForEach(itm => itm.UnSelect());
			this.ScrollToItem(itemViewModel.FirstOrDefault());
			itemViewModel.ForEach(itm => itm.SetIsSelected());
		}

		/// <summary>
		/// The request bring into view.
		/// </summary>
		/// <param name="itemToSelect">
		/// The item to select.
		/// </param>
		protected virtual void RequestBringIntoView(TableItemPlatingColorWrapperViewModel itemToSelect)
		{
			// Clearing every selection first makes this a single selection on the requested item.
			this.InternalItems.ForEach(itm => itm.UnSelect());
			this.ScrollToItem(itemToSelect);
			itemToSelect.SetIsSelected();
		}

		#region Properties

		/// <summary>
		/// Gets the show usages command.
		/// </summary>
		/// <value>
		/// The show usages command.
		/// </value>
		public ActionRibbonCommand<IList> ShowUsagesCommand { get; }

		/// <summary>
		/// Gets the columns source.
		/// </summary>
		/// <value>
		/// The columns source.
		/// </value>
		public ObservableCollection<ColumnPropertyWrapper> ColumnsSource { get; } = new ObservableCollection<ColumnPropertyWrapper>();

		/// <summary>
		/// Gets the global status table control view model.
		/// </summary>
		/// <value>
		/// The global status table control view model.
		/// </value>
		public GlobalStatusTableControlViewModel GlobalStatusTableControlViewModel { get; set; }

		/// <summary>
		/// The on show usages command execute.
		/// </summary>
		/// <param name="parameter">
		/// The parameter.
		/// </param>
		private void OnShowUsagesCommandExecute(IList parameter)
		{
			// Non-wrapper entries in the parameter are dropped, and each selected colour gets its
			// own dialog entry even when it has no references.
			var selectedItems = parameter.OfType<TableItemPlatingColorWrapperViewModel>().ToList();

			var modelWithUsages = new Dictionary<UsedInformationDialogHelper, IEnumerable<IRepositoryBindingBase>>();
			foreach (var colorItem in selectedItems)
			{
				var helper = new UsedInformationDialogHelper
							 {
								 IndicatorColor = colorItem.Color,
								 IndicatorText = colorItem.ItemViewModel.PlatingColorName,
								 IconResource = "PlatingColorBase16",
							 };
				var references = this.PatternProjectDataViewModel.StatusViewModel.UsedInformationViewModel.GetUsedReferences(colorItem.ItemViewModel.TableItemColorViewModel).ToList();
				modelWithUsages.Add(helper, references);
			}

			// The dialog is opened only when at least one wrapper was selected.
			if (modelWithUsages.Any())
			{
				var usedInformationDialog = DependencyInjectionFactory.GetInstance<IUsedInformationDialog>();
				usedInformationDialog.Init(modelWithUsages);
				usedInformationDialog.DoModal(System.Windows.Application.Current.MainWindow, true);
			}
		}

		/// <summary>
		/// The on show usages command can execute.
		/// </summary>
		/// <param name="parameter">
		/// The parameter.
		/// </param>
		/// <returns>
		/// The <see cref="bool"/>.
		/// </returns>
		private static bool OnShowUsagesCommandCanExecute(IList parameter)
		{
			if (parameter != null)
			{
				var selectedItems = parameter.OfType<TableItemPlatingColorWrapperViewModel>().ToList();
				// Enabled only when at least one selected entry is referenced somewhere; a null or
				// empty selection disables the command.
				if (selectedItems.Count == 0)
				{
					return false;
				}

				return selectedItems.Any(itm => itm.ItemViewModel.TableItemColorViewModel.IsReferenced);
			}

			return false;
		}

		/// <summary>
		/// Gets the add item command.
		/// </summary>
		/// <value>
		/// The add item command.
		/// </value>
		public ActionCommand AddItemCommand { get; private set; }

		/// <summary>
		/// Gets the add multiple items command.
		/// </summary>
		/// <value>
		/// The add multiple items command.
		/// </value>
		public ActionCommand AddMultipleItemsCommand { get; private set; }

		/// <summary>
		/// Gets the assign ypi command.
		/// </summary>
		/// <value>
		/// The assign ypi command.
		/// </value>
		public ActionCommand<Tuple<ITableItemYpiViewModel, int>> AssignYpiCommand { get; private set; }

		/// <summary>
		/// Gets the assign weft yarn command.
		/// </summary>
		/// <value>
		/// The assign weft yarn command.
		/// </value>
		public ActionCommand<Tuple<IWeftYarnFlagsItemViewModel, int>> AssignWeftYarnCommand { get; private set; }

		/// <summary>
		/// Gets the change color command.
		/// </summary>
		/// <value>
		/// The change color command.
		/// </value>
		public ActionCommand<IChangeableColor> ChangeColorCommand { get; }

		/// <summary>
		/// Gets the delete ypi allocation command.
		/// </summary>
		/// <value>
		/// The delete ypi allocation command.
		/// </value>
		public ActionCommand<int> DeleteYpiAllocationCommand { get; private set; }

		/// <summary>
		/// Gets the internal items.
		/// </summary>
		/// <value>
		/// The internal items.
		/// </value>
		public ObservableCollection<TableItemPlatingColorWrapperViewModel> InternalItems { get; }

		/// <summary>
		/// Gets the list collection view.
		/// </summary>
		public ListCollectionView ListCollectionView { get; }

		/// <summary>
		/// Gets the function that filters the items which may be deleted.
		/// </summary>
		/// <value>
		/// The preview delete items function.
		/// </value>
		public Func<IList, bool, IList> PreviewDeleteItemsProperty
		{
			get
			{
				// Only items the table allows to remove are kept, so the returned list may be
				// shorter than the input; the bool argument is not used.
				return (inputItemsToDelete, b) => inputItemsToDelete.OfType<TableItemPlatingColorWrapperViewModel>().ToList().Where(itm => this.TablePlatingColorViewModel.CanRemoveItem(itm.ItemViewModel)).ToList();
			}
		}

		/// <summary>
		/// Gets the remove content all unused items command.
		/// </summary>
		/// <value>
		/// The remove content all unused items command.
		/// </value>
		public ActionRibbonCommand RemoveContentAllUnusedItemsCommand { get; private set; }

		/// <summary>
		/// Gets the remove content command.
		/// </summary>
		/// <value>
		/// The remove content command.
		/// </value>
		public ActionRibbonCommand<IEnumerable> RemoveContentCommand { get; private set; }

		/// <summary>
		/// Gets the remove cell content command.
		/// </summary>
		/// <value>
		/// The remove cell content command.
		/// </value>
		public ActionRibbonCommand RemoveCellContentCommand { get; private set; }

		/// <summary>
		/// Gets the remove item command.
		/// </summary>
		/// <value>
		/// The remove item command.
		/// </value>
		public ActionRibbonCommand<IEnumerable> RemoveItemCommand { get; private set; }

		/// <summary>
		/// Gets or sets a value indicating whether reset table selection.
		/// </summary>
		public bool ResetTableSelection
		{
			get
			{
				return this.resetTableSelection;
			}

			set
			{
				// Unlike the other setters, this always raises a change notice, even when the
				// value is unchanged.
				this.resetTableSelection = value;
				this.OnAutoPropertyChanged(nameof(this.ResetTableSelection));
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether supports ypi.
		/// </summary>
		public bool SupportYpi
		{
			get
			{
				return this.supportYpi;
			}

			set
			{
				if (this.SupportYpi != value)
				{
					this.supportYpi = value;
					this.OnAutoPropertyChanged(nameof(this.SupportYpi));
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether presser foot is supported.
		/// </summary>
		public bool SupportPresserFoot
		{
			get
			{
				return this.supportPresserFoot;
			}

			set
			{
				if (this.SupportPresserFoot != value)
				{
					this.supportPresserFoot = value;
					this.OnAutoPropertyChanged(nameof(this.SupportPresserFoot));
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether supports weft yarn.
		/// </summary>
		public bool SupportWeftYarn
		{
			get
			{
				return this.supportWeftYarn;
			}

			set
			{
				if (this.SupportWeftYarn != value)
				{
					this.supportWeftYarn = value;
					this.OnAutoPropertyChanged(nameof(this.SupportWeftYarn));
				}
			}
		}

		/// <summary>
		/// Gets the table plating color view model.
		/// </summary>
		/// <value>
		/// The table plating color view model.
		/// </value>
		public ITablePlatingColorViewModel TablePlatingColorViewModel { get; }

		/// <summary>
		/// Gets the ypi collection.
		/// </summary>
		public ListCollectionView YpiCollection { get; private set; }

		/// <summary>
		/// Gets the weft yarn collection.
		/// </summary>
		public ListCollectionView WeftYarnCollection { get; private set; }

		/// <summary>
		/// Gets the color selection view model.
		/// </summary>
		/// <value>
		/// The color selection view model.
		/// </value>
		private ColorSelectionViewModel ColorSelectionViewModel { get; }

		#endregion Properties

		#region Public Methods
		/// <summary>
		/// The cleanup.
		/// </summary>
		public override void Cleanup()
		{
			// The same project-kind test as the constructor decides the unsubscribe, so the
			// handler is only removed where it was added.
			var prjKind = this.PatternProjectDataViewModel.ProjectKind;
			if (prjKind == PatternProjectKind.Style || prjKind == PatternProjectKind.Fabric)
			{
				this.PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineExchanged -= this.OnMachineChanged;
			}

			this.GlobalStatusTableControlViewModel.Cleanup();
			this.ColorSelectionViewModel.SelectedColorChanged -= this.OnSelectedColorChanged;
			this.ColorSelectionViewModel.Cleanup();
			this.PatternProjectDataViewModel.TableYpiViewModel.Items.RemoveCollectionChanged(this.OnTableYpiItemsChanged);
			this.InternalItems.CollectionChanged -= this.OnItemsCollectionChanged;
			this.TablePlatingColorViewModel.Items.RemoveCollectionChanged(this.OnTablePlatingColorItemsChanged);
			// Sent after the table subscription is removed so no further table changes reach the
			// wrapper list while it is torn down.
			this.OnTablePlatingColorItemsChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, this.TablePlatingColorViewModel.Items));
			base.Cleanup();
		}

		/// <summary>
		/// The get selected item color selection view model.
		/// </summary>
		/// <returns>
		/// The <see cref="ColorSelectionViewModel"/>.
		/// </returns>
		public ColorSelectionViewModel GetColorSelectionViewModel(TableItemPlatingColorWrapperViewModel tableItemPlatingColorWrapperViewModel, uint slot)
		{
			// Item and slot are remembered for the selection handler; slots outside 1 to 8 match
			// no case and leave the previous SelectedKey in place.
			this.currentColorSelectionItem = tableItemPlatingColorWrapperViewModel;
			this.currentColorSelectionSlot = slot;
			// The handler is detached while SelectedKey is set so loading the slot's existing key
			// is not treated as a user pick and written back to the item.
			this.ColorSelectionViewModel.SelectedColorChanged -= this.OnSelectedColorChanged;
			switch (slot)
			{
				case 1:
					this.ColorSelectionViewModel.SelectedKey = tableItemPlatingColorWrapperViewModel.ItemViewModel.Color1Key;
					break;
				case 2:
					this.ColorSelectionViewModel.SelectedKey = tableItemPlatingColorWrapperViewModel.ItemViewModel.Color2Key;
					break;
				case 3:
					this.ColorSelectionViewModel.SelectedKey = tableItemPlatingColorWrapperViewModel.ItemViewModel.Color3Key;
					break;
				case 4:
					this.ColorSelectionViewModel.SelectedKey = tableItemPlatingColorWrapperViewModel.ItemViewModel.Color4Key;
					break;
				case 5:
					this.ColorSelectionViewModel.SelectedKey = tableItemPlatingColorWrapperViewModel.ItemViewModel.Color5Key;
					break;
				case 6:
					this.ColorSelectionViewModel.SelectedKey = tableItemPlatingColorWrapperViewModel.ItemViewModel.Color6Key;
					break;
				case 7:
					this.ColorSelectionViewModel.SelectedKey = tableItemPlatingColorWrapperViewModel.ItemViewModel.Color7Key;
					break;
				case 8:
					this.ColorSelectionViewModel.SelectedKey = tableItemPlatingColorWrapperViewModel.ItemViewModel.Color8Key;
					break;
			}

			// Reattached only after the key is loaded, so later changes in the picker apply to the
			// item and slot stored above.
			this.ColorSelectionViewModel.SelectedColorChanged += this.OnSelectedColorChanged;
			// A picker left open from another cell is closed so it reopens with the slot just
			// loaded.
			if (this.ColorSelectionViewModel.IsDropDownOpen)
			{
				this.ColorSelectionViewModel.IsDropDownOpen = false;
			}

			return this.ColorSelectionViewModel;
		}

		#endregion Public Methods

		#region Internal Methods

		/// <summary>
		/// The get table kind.
		/// </summary>
		/// <returns>
		/// The <see cref="TableKind"/>.
		/// </returns>
		internal override TableKind GetTableKind()
		{
			return TableKind.Color;
		}

		/// <summary>
		/// The set item to global status.
		/// </summary>
		/// <param name="wrapperItem">
		/// The wrapper item.
		/// </param>
		internal void SetItemToGlobalStatus(TableItemPlatingColorWrapperViewModel wrapperItem)
		{
			// Suppresses the reaction to the global status change this method causes itself, so
			// the sync below is not run twice or looped back.
			this.IgnoreGlobalStatusChange = true;
			if (wrapperItem.ItemViewModel != null)
			{
				// A null item view model only resyncs the markers and leaves the drawing attribute
				// unchanged.
				GlobalStatus.DrawingAttributes.Add(DrawingAttributeKind.PlattingColorIndex, wrapperItem.ItemViewModel.TableItemColorViewModel.DataItem);
			}

			// Runs while changes are still ignored so item markers follow the new drawing
			// attribute without reentering this path.
			this.SyncGlobalStatusToItems();
			this.IgnoreGlobalStatusChange = false;
		}

		public override void HandlePreviewKeyDown(KeyEventArgs e)
		{
			// Holding Alt switches the cursor to a pen to show the drawing mode; the event is
			// marked handled so Alt does not reach the menu.
			if (e.SystemKey == Key.LeftAlt || e.SystemKey == Key.RightAlt)
			{
				this.DrawingCursor = Cursors.Pen;
				e.Handled = true;
			}

			base.HandlePreviewKeyDown(e);
		}

		public override void HandlePreviewKeyUp(KeyEventArgs e)
		{
			// Key state is read directly because a KeyUp of another key may arrive after Alt was
			// released without an Alt KeyUp reaching this control.
			var leftAltIsPressed = Keyboard.IsKeyDown(Key.LeftAlt);
			var rightAltIsPressed = Keyboard.IsKeyDown(Key.RightAlt);

			// The arrow cursor is restored when Alt itself is released or when neither Alt key is
			// still down.
			if (e.SystemKey == Key.LeftAlt || e.SystemKey == Key.RightAlt || (!leftAltIsPressed && !rightAltIsPressed))
			{
				this.DrawingCursor = Cursors.Arrow;
				e.Handled = true;
			}

			base.HandlePreviewKeyUp(e);
		}

		#endregion Internal Methods
	}
}
