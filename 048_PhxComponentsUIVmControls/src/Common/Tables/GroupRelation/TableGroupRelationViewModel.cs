/*
 * Builds and maintains the rows of the yarn carrier to group relation table. Rows are fetched from
 * the IFournisseur business service, and each is wrapped in a TableGroupRelationItemViewModel that
 * points back to this view model. They are kept in GroupRelationCollection and shown through
 * ListCollectionView, sorted by the selected group's FournisseurKey. Column definitions are
 * created once in ColumnsSource, and after every load the Order and SinglePattern columns are
 * switched depending on whether rows carry order names. The view hands its grid in through
 * SetInitialDataGrid, and the reset-sort command and language changes then work on that grid.
 */
using Phx.Components.Business;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.UI.VmControls.Resources;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FournisseurGroupRef;
using Phx.Extensions;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Markup;

namespace Phx.Components.UI.VmControls.Common.Tables.GroupRelation
{
    /// <summary>
    /// Links this view model to its help topic so help can be opened for the table.
    /// </summary>
    [HelpTopicAttribute(HelpTopicId.TableGroupRelation)]
    public class TableGroupRelationViewModel : ViewModelBase
    {
        #region Private Members
        /// <summary>
        /// Backing field for DataGridControl; it stays null until SetInitialDataGrid is called.
        /// </summary>
        private TableDataGridBase dataGridControl;

        /// <summary>
        /// Each value is given to one column wrapper as its identification. UpdateColumnVisibility
        /// casts ColumnIdentification back to this enum to find the Order and SinglePattern
        /// columns.
        /// </summary>
        private enum GroupRelationColumns
        {
            #region [Definition]
            YarnCarrier,

            SinglePattern,

            Order,

            Group,

            Type,

            Comment
            #endregion
        }

        #endregion

        #region Public Members
        /// <summary>
        /// TableGroupRelationViewModel item collection
        /// </summary>
        public ObservableCollection<TableGroupRelationItemViewModel> GroupRelationCollection { get; set; } =
            new ObservableCollection<TableGroupRelationItemViewModel>();
        #endregion
        /// <summary>
        /// Constructor of <see cref="TableGroupRelationViewModel"/>.
        /// </summary>
        public TableGroupRelationViewModel(IPatternProjectDataViewModel patternProjectDataViewModel)
        {
            #region [Definition]
            // Must be assigned before UpdateTable runs, because UpdateTable passes its
            // PatternProjectData to the business layer.
            PatternProjectDataViewModel = patternProjectDataViewModel;
            foreach (YcFournisseurGroupAssignement ycGroupRelation in UpdateTable())
            {
                var tableItemViewModel = new TableGroupRelationItemViewModel(
                    this,
                    ycGroupRelation);

                GroupRelationCollection.Add(tableItemViewModel);
            }

            // This null, typed item only supplies a typed variable for the Property.NameOf
            // lambdas, which produce the property path strings used for sorting.
            var dummyItem = default(TableGroupRelationItemViewModel);

            // The view sorts on top of GroupRelationCollection, so the collection itself keeps its
            // insertion order while the grid shows the sorted order.
            ListCollectionView = new ListCollectionView(GroupRelationCollection);

            //Set the fix Sort for the DataGrid
            ListCollectionView.SortDescriptions.Add(new SortDescription(Property.NameOf(() => dummyItem.SelectedTableItemFournisseurGroupViewModel.FournisseurKey), ListSortDirection.Ascending));
            // Live sorting is used only where the view supports it. With it, a row moves to its
            // sorted place as soon as its selected group's FournisseurKey changes, for example
            // after the user picks another group in the Group column.
            if (ListCollectionView.CanChangeLiveSorting)
            {
                //Fix the SortKey for sorting the complete List
                ListCollectionView.LiveSortingProperties.Add(Property.NameOf(() => dummyItem.SelectedTableItemFournisseurGroupViewModel.FournisseurKey));
                ListCollectionView.IsLiveSorting = true;
            }

            #endregion

            // Subscribed only after the initial rows are added, so those adds reach no handler.
            GroupRelationCollection.CollectionChanged += OnCollectionChanged;

            ColumnsSource = new ObservableCollection<ColumnPropertyWrapper>();
            // Columns must exist before UpdateColumnVisibility, because that method looks up the
            // Order and SinglePattern columns in ColumnsSource.
            CreateColumns();

            RefreshTableCommand = new ActionCommand(OnRefreshTableCommandExecute); // Rename refresh, because same name is used for providing the table it self in workspace!
            ResetSortCommand = new ActionCommand(OnResetSortCommandExecute);

            UpdateColumnVisibility();
        }

        #region Public properties and fields.
        /// <summary>
        /// Source of the project data sent to the business layer, and of
        /// PatternCollectionViewModel, which decides column visibility and the reset sort order.
        /// </summary>
        public IPatternProjectDataViewModel PatternProjectDataViewModel { get; }

        /// <summary>
        /// Command to refresh the <see cref="GroupRelationCollection"/>
        /// </summary>
        public ActionCommand RefreshTableCommand { get; }

        /// <summary>
        /// Restores the default sort of the table; see OnResetSortCommandExecute.
        /// </summary>
        public ActionCommand ResetSortCommand { get; }

        public ListCollectionView ListCollectionView { get; set; }

        #region View Singleton stuff

        public ObservableCollection<ColumnPropertyWrapper> ColumnsSource { get; }
        #endregion
        /// <summary>
        /// Grid the view registers through SetInitialDataGrid. The setter assigns only a different
        /// instance and raises no change notification.
        /// </summary>
        public TableDataGridBase DataGridControl
        {
            get => dataGridControl;
            set
            {
                if (!Equals(
                        DataGridControl,
                        value))
                {
                    dataGridControl = value;
                }
            }
        }
        #endregion

        #region Public methods
        /// <inheritdoc />
        public override void Cleanup()
        {
            // Unsubscribes first, then cleans up every current row so none stays attached after
            // the table is released.
            GroupRelationCollection.CollectionChanged -= OnCollectionChanged;
            GroupRelationCollection.ForEach(itm => itm.Cleanup());

            base.Cleanup();
        }

        /// <inheritdoc />
        public override void OnLanguageChanged()
        {
            // Raises the change for Translation so bindings to it refresh.
            OnPropertyChanged(() => Translation);

            // Each row retranslates itself, and then the grid updates its column texts if a grid
            // has been registered.
            GroupRelationCollection.ForEach(itm => itm.OnLanguageChanged());

            this.DataGridControl?.TranslationChanged();

            base.OnLanguageChanged();
        }

        /// <summary>
        /// Execution Block for executing the <see cref="ResetSortCommand"/>.
        /// Method resets the Sort for the <see cref="DataGridControl"/> and <see cref="ListCollectionView"/>
        /// </summary>
        public void OnResetSortCommandExecute()
        {
            // A null PatternCollectionViewModel counts as not working with orders, so the
            // group-based comparer is used.
            if (PatternProjectDataViewModel.PatternCollectionViewModel?.IsWorkingWithOrders ?? false)
            {
                // Setting CustomSort replaces the FournisseurKey sort description added in the
                // constructor, so the chosen comparer alone decides the order.
                ListCollectionView.CustomSort = new TableGroupRelationWorkWithOrdersCustomSort();
            }
            else
            {
                ListCollectionView.CustomSort = new TableGroupRelationWorkWithGroupsCustomSort();
            }

            // Clears the sort arrows of every column so the grid no longer shows a user-chosen
            // sort. This needs DataGridControl to have been set through SetInitialDataGrid.
            foreach (var columns in DataGridControl.Columns)
            {
                columns.SortDirection = null;
            }
        }

        /// <summary>
        /// Called by the view with its grid so that reset sort and translation updates can reach
        /// it.
        /// </summary>
        public void SetInitialDataGrid(TableDataGridBase tableDataGridBase)
        {
            DataGridControl = tableDataGridBase;
        }

        /// <summary>
        /// Public entry point for callers that changed the underlying data; it reloads every row.
        /// </summary>
        public void UpdateTableAfterChange()
        {
            OnRefreshTableCommandExecute();
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Leaves visibility unchanged when there are no columns, no PatternCollectionViewModel, or
        /// no rows.
        /// </summary>
        private void UpdateColumnVisibility()
        {
            if (this.ColumnsSource.Any())
            {
                // Both lookups succeed because CreateColumns adds one Order and one SinglePattern
                // column before this method first runs.
                var orderColumn =
                    this.ColumnsSource.First(itm => (GroupRelationColumns)itm.ColumnIdentification == GroupRelationColumns.Order);

                var singlePatternColumn =
                    this.ColumnsSource.First(itm => (GroupRelationColumns)itm.ColumnIdentification == GroupRelationColumns.SinglePattern);

                if (PatternProjectDataViewModel.PatternCollectionViewModel != null)
                {
                    // A single row with an empty OrderName hides Order and shows SinglePattern,
                    // and the loop stops there. If every row has an order name, the last
                    // assignment leaves Order shown and SinglePattern hidden. Example: rows with
                    // order names "A" and "" first show Order, then the second row hides it and
                    // breaks.
                    foreach (var groupRelation in GroupRelationCollection)
                    {
                        if (groupRelation.OrderName == string.Empty)
                        {
                            orderColumn.ColumnProperties.IsVisible = false;
                            singlePatternColumn.ColumnProperties.IsVisible = true;
                            break;
                        }
                        else
                        {
                            orderColumn.ColumnProperties.IsVisible = true;
                            singlePatternColumn.ColumnProperties.IsVisible = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates columns necessary to initialize <see cref="TableDataGridBase"/>
        /// </summary>
        private void CreateColumns()
        {
            var dummyItem = default(TableGroupRelationItemViewModel);

            #region [Column YarnCarrier Number]

            // Read-only column showing the yarn carrier color description, reached through each
            // row's TableItemYcViewModel.
            this.ColumnsSource.Add(
                new TextColumnPropertyWrapper(GroupRelationColumns.YarnCarrier)
                {
                    Binding = Property.NameOf(
                        () => dummyItem.TableItemYcViewModel.YarnCarrierColorViewModel.Description),
                    CellProperties =
                            {
                                CanUserEdit = false
                            },
                    ColumnProperties =
                            {
                                TranslationKey = "TableGroupRelation_Column_Yc",
                                TranslationToolTipKey = "TableGroupRelation_Column_Yc_Tooltip"
                            }
                });
            #endregion [Column YarnCarrier Number]

            #region [Column SinglePattern]
            // Read-only column that renders the row's SinglePatternDataViewModel with a custom
            // cell template. It is shown only when some row has no order name.
            this.ColumnsSource.Add(
                new CustomTemplateColumnPropertyWrapper(GroupRelationColumns.SinglePattern)
                {
                    Binding = Property.NameOf(
                    () => dummyItem.SinglePatternDataViewModel),
                    CustomDataTemplate = DataGridCellDataTemplateResource.TableGroupRelationDesignRegionDataTemplate,
                    CellProperties =
                            {
                                CanUserEdit = false
                            },
                    ColumnProperties =
                            {
                                TranslationKey = "TableGroupRelation_Column_SinglePattern",
                                TranslationToolTipKey = "TableGroupRelation_Column_SinglePattern_Tooltip"
                            }
                });
            #endregion [Column SinglePattern]

            #region [Column OrderNumber/ Yc Allocation]

            // Read-only column with the row's order name. Its visibility is the reverse of the
            // SinglePattern column.
            this.ColumnsSource.Add(
                new TextColumnPropertyWrapper(GroupRelationColumns.Order)
                {
                    Binding = Property.NameOf(
                        () => dummyItem.OrderName),
                    CellProperties =
                        {
                            CanUserEdit = false
                        },
                    ColumnProperties =
                        {
                            TranslationKey = "TableGroupRelation_Column_Order",
                            TranslationToolTipKey = "TableGroupRelation_Column_Order_Tooltip"
                        }
                });
            #endregion [Column OrderNumber/ Yc Allocation]

            #region [Column Group]

            // Editable combo box column. Each row offers its own PossibleGroupsViewModels and may
            // be left empty. The selected group's FournisseurKey is also the live sort key.
            this.ColumnsSource.Add(
                new ComboBoxColumnPropertyWrapper(GroupRelationColumns.Group)
                {
                    Binding = Property.NameOf(
                        () => dummyItem.SelectedTableItemFournisseurGroupViewModel),
                    ComboBoxItemTemplateSelector = ComboBoxSelectorResource
                .FournisseurGroupGroupRelationComboBoxDataTemplateSelector,
                    ItemsSourceBindingPath = Property.NameOf(
                        () => dummyItem.PossibleGroupsViewModels),
                    CanBeNull = true,
                    CellProperties =
                        {
                            CanUserEdit = true
                        },
                    ColumnProperties =
                        {
                            TranslationKey = "TableSfo_Column_Group",
                            TranslationToolTipKey = "TableSfo_Column_Group_Tooltip"
                        }
                });
            #endregion [Column Group]

            #region [Column Type]
            // Editable combo box column choosing from each row's PossibleFournisseurModels. Unlike
            // Group, an empty selection is not allowed.
            this.ColumnsSource.Add(
                new ComboBoxColumnPropertyWrapper(GroupRelationColumns.Type)
                {
                    Binding = Property.NameOf(
                        () => dummyItem.SelectedFournisseurModel),
                    ComboBoxItemTemplateSelector = ComboBoxSelectorResource
                        .FournisseurTypeGroupRelationComboBoxDataTemplateSelector,
                    ItemsSourceBindingPath = Property.NameOf(
                        () => dummyItem.PossibleFournisseurModels),
                    CanBeNull = false,
                    CellProperties =
                        {
                            CanUserEdit = true
                        },
                    ColumnProperties =
                        {
                            TranslationKey = "TableGroupRelation_Column_Type",
                            TranslationToolTipKey = "TableGroupRelation_Column_Type_Tooltip"
                        }
                });
            #endregion [Column Type]

            #region [Column Description]
            // Free-text comment column that uses the generic description header and tooltip
            // translation keys.
            this.ColumnsSource.Add(
                new TextColumnPropertyWrapper(GroupRelationColumns.Comment)
                {
                    Binding = Property.NameOf(
                        () => dummyItem.Comment),
                    ColumnProperties =
                        {
                            TranslationKey = "DescriptionHeaderTables",
                            TranslationToolTipKey = "DescriptionTooltipTables"
                        }
                });
            #endregion [Column Description]
        }

        /// <summary>
        /// New data is fetched before the old rows are touched, so if the fetch throws the current
        /// rows stay in place.
        /// </summary>
        private void OnRefreshTableCommandExecute()
        {
            var items = UpdateTable();

            foreach (TableGroupRelationItemViewModel itm in this.GroupRelationCollection)
            {
                // Every old row is cleaned up before being dropped, and Clear then lets the view
                // rebuild from scratch.
                itm.Cleanup();
            }

            this.GroupRelationCollection.Clear();

            // The rebuild mirrors the constructor. Because ListCollectionView wraps the same
            // collection, the new rows are sorted by its current sort settings without creating a
            // new view.
            foreach (YcFournisseurGroupAssignement ycGroupRelation in items)
            {
                var tableItemViewModel = new TableGroupRelationItemViewModel(
                    this,
                    ycGroupRelation);

                this.GroupRelationCollection.Add(tableItemViewModel);
            }

            // Reapplies the Order and SinglePattern switch, since the reloaded rows may differ in
            // whether they carry order names.
            UpdateColumnVisibility();
        }

        /// <summary>
        /// Gets the group relation data for the <see cref="GroupRelationCollection"/> from the business layer.
        /// </summary>
        private IList<YcFournisseurGroupAssignement> UpdateTable()
        {
            // call business layer
            return DependencyInjectionFactory.GetInstance<IFournisseur>().GetYcToGroupRelation(
                PatternProjectDataViewModel.PatternProjectData,
                false);
        }

        /// <summary>
        /// Subscribed in the constructor and removed in Cleanup; every collection change action
        /// passes through this switch.
        /// </summary>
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
                default:
                    break;
            }
        }
        #endregion
    }
}
