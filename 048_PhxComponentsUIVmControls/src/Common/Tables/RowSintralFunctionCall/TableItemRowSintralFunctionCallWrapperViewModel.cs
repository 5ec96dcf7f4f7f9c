using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.RowSintralFunctionCallRef;

namespace Phx.Components.UI.VmControls.Common.Tables.RowSintralFunctionCall
{
    /// <summary>
    /// Wraps one row function call item for the data grid. It forwards color, sort index and global
    /// status to the item view model and answers drag and drop queries for the table.
    /// </summary>
    public class TableItemRowSintralFunctionCallWrapperViewModel : TableItemBaseWrapperViewModel<ITableItemRefRowSintralFunctionCall,
                                                                                              ITableItemRowSintralFunctionCallViewModel>,
                                                                IDataGridDragDropItem
    {
        #region Properties

        public TableRowSintralFunctionCallControlViewModel ParentViewModel { get; private set; }

        #region IDataGridDragDropItem

        public bool CanDrag
        {
            // Built-in items are locked only while the parent shows the user's own items. In every
            // other view any item can be dragged.
            get { return !(ParentViewModel.ShowOwnItems && ItemViewModel.IsFirmware); }
        }

        #endregion

        #region IDataGridDropItem

        public bool CanDrop
        {
            get { return true; }
        }

        #endregion

        #endregion

        #region Public Methods

        /// <summary>
        /// Call this when the parent switches ShowOwnItems, because CanDrag depends on that flag
        /// and does not raise a change by itself.
        /// </summary>
        public void UpdateDragDrop()
        {
            OnPropertyChanged(() => CanDrag);
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="TableItemRowSintralFunctionCallWrapperViewModel"/> class.
        /// </summary>
        /// <param name="parentViewModel">Das RowSintralFunctionCallViewModel, zu dem der ViewModel-Eintrag in der Tabelle gehört.</param>
        /// <param name="itemViewModel">The item view model.</param>
        public TableItemRowSintralFunctionCallWrapperViewModel(
            TableRowSintralFunctionCallControlViewModel parentViewModel,
            ITableItemRowSintralFunctionCallViewModel itemViewModel)
            : base(itemViewModel, true)
        {
            this.ParentViewModel = parentViewModel;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TableItemRowSintralFunctionCallWrapperViewModel"/> class.
        /// </summary>
        public TableItemRowSintralFunctionCallWrapperViewModel()
        {
        }

        #endregion

        internal override void InitItemViewModel()
        {
            // The wrapper only learns about color and sort index changes made on the item through
            // this subscription.
            ItemViewModel.ItemChanged += OnItemChanged;
        }

        private void OnItemChanged(object sender, System.EventArgs<TableItemRefRowSintralFunctionCallProperties> e)
        {
            // Only color and sort index are relayed to the view. Other item properties raise
            // nothing here.
            switch (e.Argument)
            {
                case TableItemRefRowSintralFunctionCallProperties.ItemColor:
                    OnPropertyChanged(() => ItemColor);
                    break;
                case TableItemRefRowSintralFunctionCallProperties.SortIndex:
                    OnPropertyChanged(() => SortIndex);
                    break;
            }
        }

        protected override System.Collections.Generic.IEnumerable<TableItemBaseWrapperViewModel<ITableItemRefRowSintralFunctionCall, ITableItemRowSintralFunctionCallViewModel>> GetInternalItems()
        {
            // Sort index handling in the base works over the parent's full internal list, not just
            // the rows currently visible.
            return ParentViewModel.InternalItems;
        }

        protected override int GetMaxSortIndex()
        {
            return ParentViewModel.GetMaxSortIndex();
        }

        /// <summary>
        /// Gets or sets a value indicating whether [is in global status].
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [is in global status]; otherwise, <c>false</c>.
        /// </value>
        public override bool IsInGlobalStatus
        {
            get { return base.IsInGlobalStatus; }
            set
            {
                // The parent is notified only on a real change, so setting the same value twice
                // does not call SetItemToGlobalStatus again.
                if (IsInGlobalStatus != value)
                {
                    base.IsInGlobalStatus = value;
                    // The base value is stored before the parent is told, so the parent sees the
                    // new status when it reacts.
                    ParentViewModel.SetItemToGlobalStatus(this);
                }
            }
        }

        /// <summary>
        /// Gets or sets the color of the item.
        /// </summary>
        /// <value>
        /// The color of the item.
        /// </value>
        public override Data.DataColor ItemColor
        {
            get
            {
                return this.ItemViewModel.ItemColor;
            }
            set
            {
                // Writes go to the item view model. The change event then comes back through
                // OnItemChanged, which raises the property change here.
                if (ItemColor != value)
                {
                    this.ItemViewModel.ItemColor = value;
                }
            }
        }

        #region IDataGridDragDropItem

        /// <summary>
        /// Gets the index of the sort.
        /// </summary>
        /// <value>
        /// The index of the sort.
        /// </value>
        public override ushort SortIndex
        {
            get
            {
                return this.ItemViewModel.SortIndex;
            }
            set
            {
                // As with ItemColor, the refresh reaches the view only through the item's
                // SortIndex change event.
                if (SortIndex != value)
                {
                    this.ItemViewModel.SortIndex = value;
                }
            }
        }

        /// <summary>
        /// Determines whether this instance [can drop item] the specified data grid drag drop item.
        /// </summary>
        /// <param name="dataGridDragDropItem">The data grid drag drop item.</param>
        /// <returns>
        /// 	<c>true</c> if this instance [can drop item] the specified data grid drag drop item; otherwise, <c>false</c>.
        /// </returns>
        public bool CanDropItem(IDataGridDragDropItem dataGridDragDropItem)
        {
            var wrapperViewModel1 = dataGridDragDropItem as TableItemRowSintralFunctionCallWrapperViewModel;
            // A row may be dropped only onto a row of the same kind, built-in onto built-in and
            // own onto own. Drops from items that are not of this wrapper type are not blocked
            // here.
            return wrapperViewModel1 == null || (this.ItemViewModel.IsFirmware == wrapperViewModel1.ItemViewModel.IsFirmware);
        }
        #endregion

        /// <summary>
        /// Used when the wrapper was made with the parameterless constructor. ParentViewModel must
        /// be set before CanDrag, IsInGlobalStatus or the sort helpers are used.
        /// </summary>
        public void SetParent(TableRowSintralFunctionCallControlViewModel tableRowSintralFunctionCallControlViewModel)
        {
            this.ParentViewModel = tableRowSintralFunctionCallControlViewModel;
        }

        #region Properties

        public System.Collections.Generic.IEnumerable<Phx.Components.ViewModelFactory.StaticRepositories.SintralExecutionDefinitionType.ISintralExecutionDefinitionTypeItemViewModel> ExecutionDefinitionItems
        {
            get { return Phx.Components.ViewModelFactory.ViewModel.Factory.GetSintralExecutionDefinitionTypeViewModel().Items; }
        }
        #endregion
    }
}
