/*
 * Builds the yarn measure wheel table: one row view model per single pattern of the project, held
 * in an observable collection and shown through a ListCollectionView sorted by pattern name. The
 * constructor fills the rows, listens to the pattern collection so that added and removed patterns
 * add or drop rows, and defines the five columns in ColumnsSource. The view hands over its data
 * grid through SetInitialDataGrid. That must happen before the reset sort command runs, because
 * the command walks the grid's columns. Refresh rebuilds every row, and Cleanup releases the row
 * subscriptions and the pattern collection subscription.
 */
namespace Phx.Components.UI.VmControls.Common.Tables.YarnMeasureWheelOverview
{
    #region Using Directives

    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Data;

    using Phx.Components.Data.PatternData.Pattern;
    using Phx.Components.UI.BasicControls.ActionCommands;
    using Phx.Components.UI.BasicControls.BaseClasses;
    using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
    using Phx.Components.UI.BasicControls.Converter;
    using Phx.Components.UI.BasicControls.Helpers;
    using Phx.Components.UI.VmControls.Common.Tables.Base;
    using Phx.Components.UI.VmControls.Pattern.Configuration.Sections;
    using Phx.Components.UI.VmControls.Resources;
    using Phx.Components.ViewModelFactory.PatternProject;
    using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
    using Phx.Extensions;

    #endregion

    public class TableYarnMeasureWheelOverviewViewModel : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// Null until SetInitialDataGrid is called; OnLanguageChanged checks it for null, but
        /// OnResetSortCommandExecute reads its columns directly.
        /// </summary>
        private TableDataGridBase dataGridControl;

        #endregion

        #region Constructors and Destructors

        public TableYarnMeasureWheelOverviewViewModel(IPatternProjectDataViewModel patternProjectDataViewModel)
        {
            this.PatternProjectDataViewModel = patternProjectDataViewModel;

            // Subscribed before the initial fill; the handler turns Added and Removed
            // notifications into row changes.
            this.PatternProjectDataViewModel.PatternCollectionViewModel.SinglePatternCollectionChanged += PatternCollectionViewModelOnSinglePatternCollectionChanged;

            // Every pattern in AllSinglePatternCollection gets one row, and each row subscribes to
            // its pattern's configuration events.
            foreach (var singlePatternViewModel in this.PatternProjectDataViewModel.PatternCollectionViewModel.AllSinglePatternCollection)
            {
                var tollerance = new TableYarnMeasureWheelOverviewItemViewModel(this, singlePatternViewModel);
                YarnDataMeasureWheelCollection.Add(tollerance);
            }

            // The null dummyItem only gives the lambdas passed to Property.NameOf a typed target;
            // it is never assigned.
            TableYarnMeasureWheelOverviewItemViewModel? dummyItem = null;
            // The view wraps this same collection instance, so later Add, Remove and Clear calls
            // on it show up in the view.
            this.ListCollectionView = new ListCollectionView(this.YarnDataMeasureWheelCollection);
            this.ListCollectionView.SortDescriptions.Add(new SortDescription(Property.NameOf(() => dummyItem!.SinglePatternDataViewModel.Name), ListSortDirection.Ascending));
            // Live sorting is turned on only where the view supports it; with it, a row whose
            // pattern name changes moves to its new place without a refresh.
            if (this.ListCollectionView.CanChangeLiveSorting)
            {
                this.ListCollectionView.LiveSortingProperties.Add(Property.NameOf(() => dummyItem!.SinglePatternDataViewModel.Name));
                this.ListCollectionView.IsLiveSorting = true;
            }

            // Attached after the initial fill, so the rows added above do not reach this handler.
            YarnDataMeasureWheelCollection.CollectionChanged += OnCollectionChanged;


            // ColumnsSource must exist before CreateColumns adds to it.
            this.ColumnsSource = new ObservableCollection<ColumnPropertyWrapper>();
            this.CreateColumns();
            this.RefreshTableCommand = new ActionCommand(this.OnRefreshTableCommandExecute);
            this.ResetSortCommand = new ActionCommand(this.OnResetSortCommandExecute);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the pattern project data view model.
        /// </summary>
        public IPatternProjectDataViewModel PatternProjectDataViewModel { get; private set; }

        /// <summary>
        ///     Gets the refresh table command.
        /// </summary>
        public ActionCommand RefreshTableCommand { get; private set; }

        /// <summary>
        ///     Gets the reset sort command.
        /// </summary>
        public ActionCommand ResetSortCommand { get; private set; }

        /// <summary>
        ///     Gets or sets the yarn data measure wheel collection.
        /// </summary>
        public ObservableCollection<TableYarnMeasureWheelOverviewItemViewModel> YarnDataMeasureWheelCollection { get; set; } = new();

        /// <summary>
        ///     Gets or sets the list collection view.
        /// </summary>
        public ListCollectionView ListCollectionView { get; set; }

        /// <summary>
        ///     Gets the columns source.
        /// </summary>
        public ObservableCollection<ColumnPropertyWrapper> ColumnsSource { get; private set; }

        /// <summary>
        /// The setter assigns only on a change and raises no property notification, so bindings to
        /// this property are not updated.
        /// </summary>
        public TableDataGridBase DataGridControl
        {
            get => this.dataGridControl;
            set
            {
                if (!Equals(this.DataGridControl, value))
                {
                    this.dataGridControl = value;
                }
            }
        }

        #endregion

        #region Public Methods and Protected Override

        /// <summary>
        /// Unhooks the collection handler first, then cleans up each row so its configuration
        /// subscription ends, then leaves the pattern collection event; the rows themselves stay in
        /// the collection.
        /// </summary>
        public override void Cleanup()
        {
            this.YarnDataMeasureWheelCollection.CollectionChanged -= this.OnCollectionChanged;
            this.YarnDataMeasureWheelCollection.ForEach(itm => itm.Cleanup());
            this.PatternProjectDataViewModel.PatternCollectionViewModel.SinglePatternCollectionChanged -= this.PatternCollectionViewModelOnSinglePatternCollectionChanged;
            base.Cleanup();
        }

        public override void OnLanguageChanged()
        {
            this.OnPropertyChanged(() => this.Translation);
            // Each row raises changes for its translation and working mode list, and the grid, if
            // already set, gets TranslationChanged.
            this.YarnDataMeasureWheelCollection.ForEach(itm => itm.OnLanguageChanged());
            this.DataGridControl?.TranslationChanged();
            base.OnLanguageChanged();
        }

        /// <summary>
        /// The on reset sort command execute.
        /// </summary>
        public void OnResetSortCommandExecute()
        {
            IComparer? customSort;
            var patternCollectionViewModel = this.PatternProjectDataViewModel.PatternCollectionViewModel;
            // A missing pattern collection view model is treated like the group mode.
            if (patternCollectionViewModel != null && patternCollectionViewModel.IsWorkingWithOrders)
            {
                customSort = new TableYarnMeasureWheelOverviewWorkWithOrdersCustomSort();
            }
            else
            {
                customSort = new TableYarnMeasureWheelOverviewWorkWithGroupsCustomSort();
            }

            // Assigning CustomSort on a ListCollectionView clears its SortDescriptions, so the
            // name sort from the constructor is replaced by the order or group comparer.
            this.ListCollectionView.CustomSort = customSort;
            // Clearing each column's SortDirection removes any sort arrow left by a header click,
            // so no header still claims a column sort.
            foreach (var column in this.DataGridControl.Columns)
            {
                column.SortDirection = null;
            }
        }

        public void SetInitialDataGrid(TableDataGridBase tableDataGridBase)
        {
            this.DataGridControl = tableDataGridBase;
        }

        /// <summary>
        /// Performs the same full rebuild as the refresh command.
        /// </summary>
        public void UpdateTableAfterChange()
        {
            this.OnRefreshTableCommandExecute();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Adds five columns in the order of YarnMeasureWheelOverviewColumns. Only the working mode
        /// cell is marked editable, and the pattern column cannot be sorted by the user.
        /// </summary>
        private void CreateColumns()
        {
            TableYarnMeasureWheelOverviewItemViewModel? dummyItem = null;
            this.ColumnsSource.Add(new CustomTemplateColumnPropertyWrapper(YarnMeasureWheelOverviewColumns.SinglePattern)
            {
                Binding = Property.NameOf(() => dummyItem!.SinglePatternDataViewModel),
                CustomDataTemplate = DataGridCellDataTemplateResource.TableGroupRelationDesignRegionDataTemplate,
                CellProperties = { CanUserEdit = false },
                ColumnProperties = { TranslationKey = "TableGroupRelation_Column_SinglePattern", TranslationToolTipKey = "TableGroupRelation_Column_SinglePattern_Tooltip", CanUserSort = false },
            });
            // dummyItem2 only types the lambda that yields the name of ComboItem.Value, which
            // becomes the selected value path of the working mode combo box.
            SectionViewModelBase.ComboItem<Data.PatternData.Config.YarnLengthControlWorkingMode>? dummyItem2 = null;
            // The items source is bound per row to that row's PossibleWorkingModes, the list that
            // is rebuilt when the language changes.
            this.ColumnsSource.Add(
                new ComboBoxColumnPropertyWrapper(YarnMeasureWheelOverviewColumns.WorkingMode)
                {
                    Binding = Property.NameOf(() => dummyItem!.WorkingMode),
                    ComboBoxItemTemplateSelector = ComboBoxSelectorResource.WorkingModeYarnLengthComboBoxDataTemplateSelector,
                    ItemsSourceBindingPath = Property.NameOf<List<SectionViewModelBase.ComboItem<Data.PatternData.Config.YarnLengthControlWorkingMode>>>(() => dummyItem!.PossibleWorkingModes),
                    SelectedValuePath = Property.NameOf<Data.PatternData.Config.YarnLengthControlWorkingMode>(() => dummyItem2!.Value),
                    CanBeNull = false,
                    CellProperties = { CanUserEdit = true },
                    ColumnProperties = { TranslationKey = "ConfigurationControl_Label_YlcTabWorkingMode" },
                });
            // No CellProperties are set for the comment column, so its editability is the
            // wrapper's default.
            this.ColumnsSource.Add(
                new TextColumnPropertyWrapper(YarnMeasureWheelOverviewColumns.Comment)
                {
                    Binding = Property.NameOf(() => dummyItem!.Comment),
                    ColumnProperties =
                    {
                        TranslationKey = "DescriptionHeaderTables",
                        TranslationToolTipKey = "DescriptionTooltipTables",
                    },
                });

            // Both check box columns bind to row flags read from the knit program and cannot be
            // edited.
            this.ColumnsSource.Add(
                new CheckBoxColumnPropertyWrapper(YarnMeasureWheelOverviewColumns.IsCorrection)
                {
                    Binding = Property.NameOf(() => dummyItem!.IsCorrection),
                    CellProperties = { CanUserEdit = false },
                    ColumnProperties = { TranslationKey = "TableGroupRelation_Column_Correction" },
                });

            this.ColumnsSource.Add(
                new CheckBoxColumnPropertyWrapper(YarnMeasureWheelOverviewColumns.IsMasterPiece)
                {
                    Binding = Property.NameOf(() => dummyItem!.IsMasterpiece),
                    CellProperties = { CanUserEdit = false },
                    ColumnProperties = { TranslationKey = "TableGroupRelation_Column_Masterpiece" },
                });
        }

        /// <summary>
        /// Change types other than Added and Removed pass through the switch without effect.
        /// </summary>
        private void PatternCollectionViewModelOnSinglePatternCollectionChanged(object sender, EventArgs<SinglePatternsChangeType, Data.PatternData.Pattern.ISinglePatternData> e)
        {
            var type = e.FirstArgument;

            switch (type)
            {
                case SinglePatternsChangeType.Added:
                    {
                        // A pattern for which GetSinglePatternViewModel returns null gets no row.
                        var viewModel = this.PatternProjectDataViewModel.PatternCollectionViewModel.GetSinglePatternViewModel(e.SecondArgument);
                        if (viewModel is not null)
                        {
                            var tollerance = new TableYarnMeasureWheelOverviewItemViewModel(this, viewModel);
                            YarnDataMeasureWheelCollection.Add(tollerance);
                        }

                        break;
                    }
                case SinglePatternsChangeType.Removed:
                    {
                        var singlePatternData = e.SecondArgument;
                        if (singlePatternData != null)
                        {
                            // Rows are matched by the inner Key value of the pattern key, not by
                            // reference, and only the first match is removed.
                            var foundViewModel = YarnDataMeasureWheelCollection.FirstOrDefault(x => x.SinglePatternDataViewModel.Key.Key == singlePatternData.Key.Key);
                            if (foundViewModel != default)
                            {
                                // The row is removed before Cleanup, so it leaves the view first
                                // and then drops its configuration subscription.
                                YarnDataMeasureWheelCollection.Remove(foundViewModel);
                                foundViewModel.Cleanup();
                            }
                        }

                        break;
                    }
            }
        }

        /// <summary>
        /// Rebuilds the table from scratch. Every row is cleaned up before Clear so that no
        /// discarded row keeps its configuration subscription. Then one new row is added per
        /// current pattern, and the view sorts the new rows.
        /// </summary>
        private void OnRefreshTableCommandExecute()
        {
            foreach(var item in YarnDataMeasureWheelCollection)
            {
                item.Cleanup();
            }
            YarnDataMeasureWheelCollection.Clear();
            // lade alle muster aus Projekt integriert): 
            foreach (var singlePatternViewModel in this.PatternProjectDataViewModel.PatternCollectionViewModel.AllSinglePatternCollection)
            {
                var tollerance = new TableYarnMeasureWheelOverviewItemViewModel(this, singlePatternViewModel);
                YarnDataMeasureWheelCollection.Add(tollerance);
            }
        }

        /// <summary>
        /// The on collection changed.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            { 
                case NotifyCollectionChangedAction.Add:
                    break;
                case NotifyCollectionChangedAction.Remove:
                    break;
                case NotifyCollectionChangedAction.Replace:
                    break;
                case NotifyCollectionChangedAction.Move:
                    break;
                case NotifyCollectionChangedAction.Reset:
                    break;
            }
        }

        #endregion

        /// <summary>
        /// Identifies each column that is passed to a column wrapper in CreateColumns.
        /// </summary>
        private enum YarnMeasureWheelOverviewColumns
        {
            SinglePattern,
            WorkingMode,
            Comment,
            IsCorrection,
            IsMasterPiece,
        }
    }

     /// <summary>
     /// Comparer set by the reset sort command when the pattern collection works with orders. Rows
     /// are ordered by order key, then by sort index within the order, then by name.
     /// </summary>
     internal class TableYarnMeasureWheelOverviewWorkWithOrdersCustomSort : IComparer
    {
        #region Constants

        /// <summary>
        /// A return of 1 puts x after y; -1 puts x first.
        /// </summary>
        private const int LeftItemToUpper = 1;

        private const int LeftItemToLower = -1;

        #endregion

        #region Implemented Interfaces

        #region IComparer

        /// <summary>
        /// The compare.
        /// </summary>
        /// <param name="x">
        /// The x.
        /// </param>
        /// <param name="y">
        /// The y.
        /// </param>
        /// <returns>
        /// The <see cref="int"/>.
        /// </returns>
        public int Compare(object? x, object? y)
        {
            if (x is TableYarnMeasureWheelOverviewItemViewModel leftItem && y is TableYarnMeasureWheelOverviewItemViewModel rightItem)
            {
                // Example: if the left order key is not greater and both order keys share one Key
                // value, indexes 2 and 1 give 1, and indexes 1 and 2 with different names give -1.
                var singlePatternLeftItem = leftItem.SinglePatternDataViewModel;
                var singlePatternRightItem = rightItem.SinglePatternDataViewModel;
                {
                    // Any other outcome falls through to -1; equal indexes with different names
                    // are ordered by name.
                    if (singlePatternLeftItem.OrderDataViewModel.Key > singlePatternRightItem.OrderDataViewModel.Key)
                    {
                        return LeftItemToUpper;
                    }

                    // Order keys are compared with the > operator in the first test, but the
                    // equality test uses their inner Key values.
                    if (singlePatternLeftItem.OrderDataViewModel.Key.Key == singlePatternRightItem.OrderDataViewModel.Key.Key)
                    {
                        if (singlePatternLeftItem.SortIndexInOrder > singlePatternRightItem.SortIndexInOrder)
                        {
                            return LeftItemToUpper;
                        }

                        if (singlePatternLeftItem.SortIndexInOrder == singlePatternRightItem.SortIndexInOrder && singlePatternLeftItem.Name != singlePatternRightItem.Name)
                        {
                            // Ordinal comparison ranks by UTF-16 code units, so case and culture
                            // play no part: "B" sorts before "a".
                            return string.CompareOrdinal(singlePatternLeftItem.Name, singlePatternRightItem.Name);
                        }

                        if (singlePatternLeftItem.Name == singlePatternRightItem.Name)
                        {
                            // Reached only when the names match. The indexes are multiplied by
                            // TableCustomSort.SubSubPower and truncated to int before subtracting,
                            // and equal indexes give 0.
                            var leftItemOrderIndex = (int)(singlePatternLeftItem.SortIndexInOrder * TableCustomSort.SubSubPower);
                            var rightItemOrderIndex = (int)(singlePatternRightItem.SortIndexInOrder * TableCustomSort.SubSubPower);
                            return leftItemOrderIndex - rightItemOrderIndex;
                        }
                    }

                    return LeftItemToLower;
                }
            }

            // Reached when either argument is not a row of this table; such pairs compare as
            // equal.
            return 0;
        }

        #endregion

        #endregion
    }

     /// <summary>
     /// Performs the same comparison as the orders comparer, but on the group key and the sort
     /// index within the group. The reset sort command uses it when the collection does not work
     /// with orders or is missing.
     /// </summary>
     internal class TableYarnMeasureWheelOverviewWorkWithGroupsCustomSort : IComparer
    {
        #region Constants

        private const int LeftItemToUpper = 1;

        private const int LeftItemToLower = -1;

        #endregion

        #region Implemented Interfaces

        #region IComparer

        /// <summary>
        /// The compare.
        /// </summary>
        /// <param name="x">
        /// The x.
        /// </param>
        /// <param name="y">
        /// The y.
        /// </param>
        /// <returns>
        /// The <see cref="int"/>.
        /// </returns>
        public int Compare(object? x, object? y)
        {
            if (x is TableYarnMeasureWheelOverviewItemViewModel leftItem && y is TableYarnMeasureWheelOverviewItemViewModel rightItem)
            {
                var singlePatternLeftItem = leftItem.SinglePatternDataViewModel;
                var singlePatternRightItem = rightItem.SinglePatternDataViewModel;
                {
                    if (singlePatternLeftItem.GroupKey > singlePatternRightItem.GroupKey)
                    {
                        return LeftItemToUpper;
                    }

                    // As in the orders comparer, GroupKey uses > for the first test and equality
                    // of its inner Key values for the second.
                    if (singlePatternLeftItem.GroupKey.Key == singlePatternRightItem.GroupKey.Key)
                    {
                        if (singlePatternLeftItem.SortIndexInGroup > singlePatternRightItem.SortIndexInGroup)
                        {
                            return LeftItemToUpper;
                        }

                        // Equal group indexes with different names fall back to ordinal name
                        // order.
                        if (singlePatternLeftItem.SortIndexInGroup == singlePatternRightItem.SortIndexInGroup && singlePatternLeftItem.Name != singlePatternRightItem.Name)
                        {
                            return string.CompareOrdinal(singlePatternLeftItem.Name, singlePatternRightItem.Name);
                        }

                        if (singlePatternLeftItem.Name == singlePatternRightItem.Name)
                        {
                            // Rows with the same name are ranked by the scaled, truncated
                            // difference of their group indexes.
                            var leftItemOrderIndex = (int)(singlePatternLeftItem.SortIndexInGroup * TableCustomSort.SubSubPower);
                            var rightItemOrderIndex = (int)(singlePatternRightItem.SortIndexInGroup * TableCustomSort.SubSubPower);
                            return leftItemOrderIndex - rightItemOrderIndex;
                        }
                    }

                    // Any pair not caught above, including a left group key that is neither
                    // greater nor equal by Key, puts the left row first.
                    return LeftItemToLower;
                }
            }

            // Non-row arguments compare as equal.
            return 0;
        }

        #endregion

        #endregion
    }
}
