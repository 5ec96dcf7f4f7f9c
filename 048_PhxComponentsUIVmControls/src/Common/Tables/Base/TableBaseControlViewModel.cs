/*
 * Abstract view model for table tool windows. It tracks which data grid is current and mirrors
 * that grid's selection and cell commands. A grid's selection change runs SelectionChangedCommand,
 * which copies the grid's selected cells, items and copy, paste, delete and reset commands. It may
 * clear the selection on the previous grid, then makes the new grid current and calls the
 * SelectionChanged hook. SetInitialDataGrid seeds the current grid before any selection arrives.
 * The class also holds the active table filter with before/after hooks, routes pick hotkeys to the
 * data grid, and offers helpers for scrolling, custom sorting and committing edits.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using JetBrains.Annotations;
using Phx.Components.Infrastructure;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Base.ViewModel;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.BasicControls.Controls.DataGrid;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Framework;

namespace Phx.Components.UI.VmControls.Common.Tables.Base
{
    public abstract class TableBaseControlViewModel : ToolWindowContentViewModelBase, IHotkeyConfigurationTableControlBase, IHotKeyMouseOverClient
    {
        private TableFilter activeTableFilter;

        /// <summary>
        /// Starts as an empty list so derived code can read it before any grid reports a selection.
        /// After a selection change it holds what the grid's SelectedCells returns.
        /// </summary>
        [NotNull]
        protected IList<DataGridCellInfo> SelectedDataGridCells { get; private set; } = Enumerable.Empty<DataGridCellInfo>().ToList();

        [NotNull]
        protected IList SelectedDataGridItems { get; private set; } = Enumerable.Empty<object>().ToList();

        /// <summary>
        /// When true, moving to another grid clears the selection left on the previously current
        /// grid.
        /// </summary>
        public bool ClearSelectionOnCurrentDataGridChange { get; set; } = true;

        protected TableBaseControlViewModel(IPatternProjectDataViewModel patternProjectDataViewModel)
        {
            SelectionChangedCommand = new ActionCommand<TableDataGridBase>(this.OnSelectionChangedCommandExecute);
            PatternProjectDataViewModel = patternProjectDataViewModel;
        }

        public IPatternProjectDataViewModel PatternProjectDataViewModel { get; }

        protected virtual void BeforeActiveTableFilterChanged()
        {
        }

        protected virtual void AfterActiveTableFilterChanged()
        {
        }

        #region Properties

        public TableFilter ActiveTableFilter
        {
            get => activeTableFilter;
            set
            {
                // Assigning the same filter does nothing. Otherwise the before-hook runs, the
                // field changes, the after-hook runs, and then notifications follow, including
                // CanAddItemsActiveTableFilter, which depends on the filter.
                if (this.ActiveTableFilter != value)
                {
                    BeforeActiveTableFilterChanged();
                    this.activeTableFilter = value;
                    AfterActiveTableFilterChanged();
                    base.OnAutoPropertyChanged();
                    base.OnPropertyChanged(() => CanAddItemsActiveTableFilter);
                }
            }
        }

        /// <summary>
        /// Adding is allowed only under ShowAll and ShowSintralFunctionsOnly. Both used-in-project
        /// filters and any unknown value return false.
        /// </summary>
        public bool CanAddItemsActiveTableFilter
        {
            get
            {
                switch (activeTableFilter)
                {
                    case TableFilter.ShowAll:
                        return true;
                    case TableFilter.ShowSintralFunctionsOnly:
                        return true;
                    case TableFilter.ShowUsedInProjectOnly:
                        return false;
                    case TableFilter.ShowNotUsedInProjectOnly:
                        return false;
                    default:
                        return false;
                }
            }
        }
        public bool IsKeyColumnShown => AccessSecurity.IsRightGranted(SecurityRights.ShowKeysInTable);
        public static bool IsTemplateEditor => ApplicationSettings.ApplicationKind == ApplicationKind.TemplateEditor;
        public bool IsKwEnabled => Features.IsFeatureEnabled(FeatureKind.KeywayByte);
        public static IApplicationService ApplicationService =>
            DependencyInjectionFactory.GetInstance<IApplicationService>();

        [CanBeNull]
        public TableDataGridBase CurrentDataGrid { get; private set; }
        #endregion


        #region internal Methods
        /// <summary>
        /// Makes the given grid current and resets both selection lists to empty, leaving the cell
        /// commands untouched.
        /// </summary>
        internal void SetInitialDataGrid(TableDataGridBase dataGridControl)
        {
            CurrentDataGrid = dataGridControl;
            SelectedDataGridCells = Enumerable.Empty<DataGridCellInfo>().ToList();
            SelectedDataGridItems = Enumerable.Empty<object>().ToList();
        }
        #endregion

        #region overrides
        public override void OnLanguageChanged()
        {
            // The current grid refreshes its translated texts before the base class handles the
            // language change.
            CurrentDataGrid?.TranslationChanged();
            base.OnLanguageChanged();
        }
        #endregion

        #region Commands

        /// <summary>
        /// These command properties stay null until the first selection change copies them from a
        /// grid.
        /// </summary>
        public ActionRibbonCommand CopyCellCommand { get; private set; }

        public ActionRibbonCommand PasteCellCommand { get; private set; }

        public ActionRibbonCommand DeleteCellCommand { get; private set; }

        public ActionRibbonCommand ResetCellIfPossibleCommand { get; private set; }
        public ActionRibbonCommand ResetCellCommand { get; private set; }

        public ActionCommand<TableDataGridBase> SelectionChangedCommand { get; }
        #endregion

        #region Methods
		public override bool HandleHotKey(KeyEventArgs e)
		{
			// The configured hotkey action picks which position or the pattern type
			// DataGridBase.HandlePick handles. Other keys raised from a DataGridCell return false,
			// which leaves them to the cell, and all remaining keys go to the base handler.
			var action = HotkeyConfiguration.GetHotKeyAction(this, e);
			switch (action)
			{
				case HotkeyActions.Position1: return DataGridBase.HandlePick(PickUpType.Position1);
				case HotkeyActions.Position2: return DataGridBase.HandlePick(PickUpType.Position2);
				case HotkeyActions.Position3: return DataGridBase.HandlePick(PickUpType.Position3);
				case HotkeyActions.Position4: return DataGridBase.HandlePick(PickUpType.Position4);
				case HotkeyActions.PatternType: return DataGridBase.HandlePick(PickUpType.PatternType);
				default:
					if (e.OriginalSource is DataGridCell)
						return false;
					return base.HandleHotKey(e);
			}
		}
		/// <summary>
		/// Does nothing when there is no current grid or no item. Otherwise it selects the item
		/// before scrolling it into view.
		/// </summary>
		internal void SelectAndScrollToItem(object wrapperItem)
		{
			if (CurrentDataGrid != null && wrapperItem != null)
			{
				CurrentDataGrid.SelectedItem = wrapperItem;
				CurrentDataGrid.ScrollIntoView(wrapperItem);
			}
		}
		internal void ScrollToItem(object wrapperItem)
		{
			if (CurrentDataGrid != null && wrapperItem != null)
			{
				CurrentDataGrid.ScrollIntoView(wrapperItem);
			}
		}
		protected virtual void SelectionChanged()
	    {

	    }
        /// <summary>
        /// ListCollectionView refuses a sort change during an add or edit transaction, so any open
        /// transaction is closed first. A pending new row is cancelled when no grid is given, or
        /// committed through the grid otherwise. A pending item edit is cancelled.
        /// </summary>
        protected static void SetCustomSort(ListCollectionView listCollectionView,IComparer comparer, [CanBeNull] DataGridBase dataGridBase)
        {
            if (listCollectionView.IsAddingNew)
            {
                if (dataGridBase == null)
                {
                    listCollectionView.CancelNew();
                }
                else
                {
                    dataGridBase.CommitEdit(DataGridEditingUnit.Row, true);
                }
            }

            if (listCollectionView.IsEditingItem)
            {
                listCollectionView.CancelEdit();
            }

            listCollectionView.CustomSort = comparer;
        }

        private void OnSelectionChangedCommandExecute(TableDataGridBase tableDataGridBase)
        {
            if (tableDataGridBase == null)
                return;

            this.SelectedDataGridCells = tableDataGridBase.SelectedCells;
            this.SelectedDataGridItems = tableDataGridBase.SelectedItems;
            this.CopyCellCommand = tableDataGridBase.CopyCommand;
            this.PasteCellCommand = tableDataGridBase.PasteCommand;
            this.DeleteCellCommand = tableDataGridBase.DeleteCellCommand;
            this.ResetCellCommand = tableDataGridBase.ResetCellCommand;
            this.ResetCellIfPossibleCommand = tableDataGridBase.ResetCellIfPossibleCommand;
            // The old selection is cleared only when the option is on, the grid actually changes,
            // and the previous grid is still loaded.
            if (ClearSelectionOnCurrentDataGridChange && !Equals(tableDataGridBase, CurrentDataGrid) && CurrentDataGrid != null && CurrentDataGrid.IsLoaded)
            {
                CurrentDataGrid.ClearSelection();
            }
            this.CurrentDataGrid = tableDataGridBase;
            // The hook runs after CurrentDataGrid and the command properties are updated, so
            // overrides see the new state.
            this.SelectionChanged();
        }

        /// <summary>
        /// Commits the current grid's pending row edit so typed cell input is kept when the window
        /// closes; does nothing without a current grid.
        /// </summary>
        public void CommitTableEditBeforeClose()
        {
            CurrentDataGrid?.CommitEdit(DataGridEditingUnit.Row, true);
        }

        #endregion
    }
}
