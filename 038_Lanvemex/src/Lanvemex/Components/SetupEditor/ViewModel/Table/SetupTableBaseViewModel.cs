using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Data;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.SetupEditor.SetupProject.Tables;
using Phx.Components.UI;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using BindingBase = Phx.Components.UI.BasicControls.BaseClasses.BindingBase;

namespace Phx.Components.SetupEditor.ViewModel.Table
{
    /// <summary>
    /// View model of <see cref="SetupTable{TData}"/>.
    /// </summary>
    /// <typeparam name="TData">Kind of <see cref="SetupTableItemBase"/>.</typeparam>
    public abstract class SetupTableBaseViewModel<TData> : BindingBase where TData : SetupTableItemBase, new()
    {
        /// <summary>
        /// Shared instance used only to name the Index property for sorting below. It is never
        /// added to a table, and it is the reason TData needs a new() constraint.
        /// </summary>
        internal static readonly TData DummyItem = new();

        internal string stringFormatOneDigit = "0.0;-0.0";
        internal string stringFormatTwoDigits = "0.00;-0.00";

        #region InitializeTableItems

        /// <summary>
        /// Constructor of <see cref="SetupTableBaseViewModel{TData}"/>.
        /// </summary>
        /// <param name="setupTable">Setup table to work within this view model.</param>
        protected SetupTableBaseViewModel(SetupTable<TData> setupTable)
        {
            Items = new ObservableCollection<TData>();
            Items.CollectionChanged += OnItemsCollectionChanged;

            ColumnsSource = new ObservableCollection<ColumnPropertyWrapper>();

            SetupTable = setupTable;
            ListCollectionView = new ListCollectionView(Items)
            {
                IsLiveSorting = true
            };

            // Live sorting makes an edit to an item's Index re-sort the list at once. Without this
            // line, the sort applies only when the view refreshes.
            ListCollectionView.LiveSortingProperties.Add(Property.NameOf<ushort>(() => DummyItem.Index));
            // Ascending sort by Index, so rows always appear in index order, whatever order Items
            // has.
            ListCollectionView.SortDescriptions.Add(new System.ComponentModel.SortDescription(Property.NameOf<ushort>(() => DummyItem.Index), System.ComponentModel.ListSortDirection.Ascending));

            //Command to add an item to table
            AddItemCommand = new ActionCommand(OnAddItemCommandExecute);

            //Command to remove an item from table
            RemoveItemCommand = new ActionRibbonCommand<IList>(OnRemoveItemCommandExecute)
            {
                LabelTranslationKey = "RemoveTableControlContextMenu",
                HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.RemoveSetupTableItem,
                    typeof(IHotkeyConfigurationTableControlBase)),
                ImageSourceSmallKey = "Delete16"
            };
        }

        private void OnItemsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
            {
                // Removals from any source go through the same path, so SetupTable stays in step
                // with Items.
                var oldItems = e.OldItems as IList;
                // Necessary, because this is possible that the delete command was not executed
                OnRemoveItemCommandExecute(oldItems);
            }
        }

        /// <summary>
        /// Is executed, when removing an item from table.
        /// </summary>
        /// <param name="parameter">Items to be removed.</param>
        protected virtual void OnRemoveItemCommandExecute(IList parameter)
        {
            // Copies the matching items first, because the passed list may be the grid selection,
            // which shrinks while rows are removed. Items.Remove below raises Remove again and
            // re-enters here with that one item. That nested Items.Remove finds nothing, so the
            // recursion ends.
            foreach (var itemToRemove in parameter?.OfType<TData>().ToList() ?? Enumerable.Empty<TData>())
            {
                //Remove item from SetupTable
                SetupTable.RemoveItem(itemToRemove);

                //Remove item from Items
                Items.Remove(itemToRemove);
            }
        }

        /// <summary>
        /// Is executed, when adding an item to table.
        /// </summary>
        protected virtual void OnAddItemCommandExecute()
        {
            //Create a new item
            TData newItem = SetupTable.CreateNewItem();

            //Get the minimum index
            ushort minIndex = 1;
            // Finds the lowest free index starting at 1. Items with Index 1, 2, 4 give 3, and an
            // empty table gives 1. Index 0 is never chosen and never matched. Duplicates count
            // once: 1, 1, 2 gives 3.
            foreach (TData item in Items.OrderBy(x => x.Index))
            {
                if (item.Index == minIndex)
                {
                    // This works only because the walk is in ascending order. An unsorted walk
                    // could step past a gap it had already passed.
                    minIndex++;
                }
            }

            //Set the index of the new item
            newItem.Index = minIndex;

            //Add item to SetupTable
            SetupTable.AddItem(newItem);

            //Add item to ViewModel
            if (!Items.Contains(newItem))
            {
                // The check stops the same instance from being listed twice if it is already in
                // Items.
                Items.Add(newItem);
            }
        }

        #endregion

        #region PublicMember

        #region Commands

        /// <summary>
        /// Command to remove an item from the table.
        /// </summary>
        public ActionRibbonCommand<IList> RemoveItemCommand { get; }

        /// <summary>
        /// Command to add an item to the table.
        /// </summary>
        public ActionCommand AddItemCommand { get; }

        #endregion

        /// <summary>
        /// Setup table item
        /// </summary>
        public SetupTable<TData> SetupTable { get; }

        /// <summary>
        /// Items
        /// </summary>
        public ObservableCollection<TData> Items { get; }

        /// <summary>
        /// List collection view of items
        /// </summary>
        public ListCollectionView ListCollectionView { get; }

        /// <summary>
        /// The columns sources for a datagrid.
        /// </summary>
        public ObservableCollection<ColumnPropertyWrapper> ColumnsSource { get; set; }

        #endregion
    }
}
