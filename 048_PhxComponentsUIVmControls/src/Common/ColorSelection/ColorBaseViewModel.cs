using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;
using Phx.Extensions;

namespace Phx.Components.UI.VmControls.Common.ColorSelection
{
    /// <summary>
    /// Base of a colour group of the colour selection (yarn, magazine, technical, plating, yarn
    /// carrier, multi system, definition and placeholder colours). The colour selection hands
    /// every group its overview commands and sub colour flags, so that a click inside a group is
    /// routed back to it.
    /// </summary>
    public abstract class ColorBaseViewModel : ViewModelBase
    {
        private bool canCreateSubColors;
        private bool canSelectSubColors;

        /// <summary>
        /// Selects the clicked colour of this group.
        /// </summary>
        public ActionCommand<ColorElementItem> SelectColorCommand { get; protected set; }

        /// <summary>
        /// Opens the colour dialog for a colour and writes the chosen colour.
        /// </summary>
        public ActionCommand<ITableItemColorViewModel> ChangeColorCommand { get; protected set; }

        /// <summary>
        /// The colour selection's command that shows or hides the sub colours of a tile.
        /// </summary>
        public ActionCommand<ColorElementItem> OpenDetailsCommand { get; set; }

        /// <summary>
        /// The colour selection's command that selects a colour of any group.
        /// </summary>
        public ActionCommand<ColorElementItem> OverviewSelectColorCommand { get; set; }

        public bool CanCreateSubColors
        {
            get => canCreateSubColors;
            set
            {
                canCreateSubColors = value;
                OnAutoPropertyChanged();
            }
        }

        public bool CanSelectSubColors
        {
            get => canSelectSubColors;
            set
            {
                canSelectSubColors = value;
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// A colour group built from the colour table: the table's items of the group's colour type
    /// become tiles (OnItemAdded decides which), their sub colours are added to the tile of their
    /// main colour. Selecting a colour sets it as the drawing attribute of the global status when
    /// the group is synchronized with it, and a change of that attribute selects the matching tile.
    /// </summary>
    /// <typeparam name="TItem">The tile type of the group.</typeparam>
    public abstract class ColorBaseViewModel<TItem> : ColorBaseViewModel where TItem : ColorElementItem
    {
        private readonly UiWeakEvent colorSelectedWeakEvent = new UiWeakEvent("ColorSelected");
        private bool isWithGlobalStatusSynchronized;

        /// <summary>
        /// A group on the colour table of the project.
        /// </summary>
        protected ColorBaseViewModel(IPatternProjectDataViewModel patternProjectDataViewModel, bool isWithGlobalStatusSynchronized, DrawingAttributeKind drawingAttributeKindInGlobalStatus)
            : this(patternProjectDataViewModel, patternProjectDataViewModel.TableColorViewModel, isWithGlobalStatusSynchronized, drawingAttributeKindInGlobalStatus)
        {
        }

        /// <summary>
        /// A group on a single colour table, without a project.
        /// </summary>
        protected ColorBaseViewModel(ITableColorViewModel tableColor, bool isWithGlobalStatusSynchronized, DrawingAttributeKind drawingAttributeKindInGlobalStatus)
            : this(null, tableColor, isWithGlobalStatusSynchronized, drawingAttributeKindInGlobalStatus)
        {
        }

        private ColorBaseViewModel(IPatternProjectDataViewModel patternProjectDataViewModel, ITableColorViewModel tableColor, bool isWithGlobalStatusSynchronized, DrawingAttributeKind drawingAttributeKindInGlobalStatus)
        {
            GlobalStatus = DependencyInjectionFactory.GetInstance<IGlobalStatus>();
            // Set through the property so the global status handler is attached once.
            IsWithGlobalStatusSynchronized = isWithGlobalStatusSynchronized;
            DrawingAttributeKindInGlobalStatus = drawingAttributeKindInGlobalStatus;

            Items = new ObservableCollection<TItem>();
            PatternProjectDataViewModel = patternProjectDataViewModel;
            TableColorViewModel = tableColor;

            SelectColorCommand = new ActionCommand<ColorElementItem>(OnSelectColorCommandExecute);
            SelectMainColorCommand = new ActionCommand<ColorElementItem>(OnSelectMainColorCommandExecute);
            SelectSubColorCommand = new ActionCommand<ColorElementItem>(OnSelectSubColorCommandExecute);
            CreateAndSelectSubColorCommand = new ActionCommand<ColorElementItem>(OnCreateAndSelectSubColorCommandExecute, OnCreateAndSelectSubColorCommandCanExecute);
            ChangeColorCommand = new ActionCommand<ITableItemColorViewModel>(OnChangeColorCommandExecute);

            // The group sets up what its OnItemAdded needs before the table's items are replayed.
            Init();

            TableColorViewModel.Items.AddCollectionChanged(OnColorViewModelItemsChanged);
            // The items already in the table are replayed as one Add, main colours before their
            // sub colours, so every sub colour finds the tile of its main colour.
            OnColorViewModelItemsChanged(null, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add,
                TableColorViewModel.Items.OrderBy(itm => itm.IsSubItem).ToList()));

            ItemsView = new ListCollectionView(Items);
            // Only named inside the expression, never dereferenced.
            TItem dummyItem = null;
            ItemsView.SortDescriptions.Add(new SortDescription(Property.NameOf(() => dummyItem.MainItem), ListSortDirection.Ascending));
        }

        public DrawingAttributeKind DrawingAttributeKindInGlobalStatus { get; }

        public IGlobalStatus GlobalStatus { get; }

        public bool IsWithGlobalStatusSynchronized
        {
            get => isWithGlobalStatusSynchronized;
            set
            {
                if (isWithGlobalStatusSynchronized != value)
                {
                    isWithGlobalStatusSynchronized = value;
                    if (isWithGlobalStatusSynchronized)
                    {
                        GlobalStatus.DrawingAttributes.Changed += OnGlobalStateChange;
                    }
                    else
                    {
                        GlobalStatus.DrawingAttributes.Changed -= OnGlobalStateChange;
                    }
                }
            }
        }

        /// <summary>
        /// The tiles of the group, one per main colour.
        /// </summary>
        public ObservableCollection<TItem> Items { get; }

        /// <summary>
        /// The colour selection hands a language change on to its groups: the group's texts and
        /// its tiles' tool tips.
        /// </summary>
        public void ChangeLanguage()
        {
            OnLanguageChanged();
            foreach (var item in Items)
            {
                item.ChangeLanguage();
            }
        }

        public ListCollectionView ItemsView { get; }

        /// <summary>
        /// The project, or null for a group on a single colour table.
        /// </summary>
        public IPatternProjectDataViewModel PatternProjectDataViewModel { get; }

        public ITableColorViewModel TableColorViewModel { get; }

        /// <summary>
        /// Makes the main colour of a tile its active colour and selects it.
        /// </summary>
        public ActionCommand<ColorElementItem> SelectMainColorCommand { get; }

        /// <summary>
        /// Makes a sub colour the active colour of its tile and selects it.
        /// </summary>
        public ActionCommand<ColorElementItem> SelectSubColorCommand { get; }

        /// <summary>
        /// Adds the next free sub colour of a tile's main colour to the table and selects it.
        /// </summary>
        public ActionCommand<ColorElementItem> CreateAndSelectSubColorCommand { get; }

        public event EventHandler<ColorElementItem> ColorSelected
        {
            add => colorSelectedWeakEvent.Add(value);
            remove => colorSelectedWeakEvent.Remove(value);
        }

        /// <summary>
        /// Cleans the tiles and detaches from the table and the global status.
        /// </summary>
        public override void Cleanup()
        {
            Items.ForEach(itm => itm.Cleanup());
            Items.Clear();
            TableColorViewModel?.Items.RemoveCollectionChanged(OnColorViewModelItemsChanged);
            IsWithGlobalStatusSynchronized = false;
            base.Cleanup();
        }

        /// <summary>
        /// Sets up the group before the table's items are added.
        /// </summary>
        protected abstract void Init();

        /// <summary>
        /// Adds a table item to the group if it is of the group's colour type: a main colour as a
        /// new tile, a sub colour to the tile of its main colour.
        /// </summary>
        protected abstract void OnItemAdded(ITableItemColorViewModel newItem);

        /// <summary>
        /// Removes a table item from the group: a sub colour from the tile of its main colour, a
        /// main colour with its tile.
        /// </summary>
        protected virtual void OnItemRemoved(ITableItemColorViewModel colorItemToRemove)
        {
            if (colorItemToRemove == null)
            {
                return;
            }

            if (colorItemToRemove.IsSubItem)
            {
                Items.FirstOrDefault(itm => itm.MainItem.MainIndex == colorItemToRemove.MainIndex)?.RemoveSubItem(colorItemToRemove);
                return;
            }

            var foundItem = Items.FirstOrDefault(itm => itm.MainItem.Key.Equals(colorItemToRemove.Key));
            if (foundItem != null)
            {
                foundItem.Cleanup();
                Items.Remove(foundItem);
            }
        }

        protected ITableItemColorViewModel GetColorItemViewModelByKey(Key16 key)
        {
            return TableColorViewModel.Items.FirstOrDefault(itm => itm.Key.Equals(key));
        }

        protected void OnColorSelected(ColorElementItem colorElementItem)
        {
            colorSelectedWeakEvent.FireEvent(this, colorElementItem);
        }

        private static bool IsItemInList(IEnumerable<TItem> list, Key16 key)
        {
            // A selected sub colour counts as present in the group too.
            return list.Any(item => item.MainItem.Key.Equals(key) || item.SubItems.Any(itm => itm.Key.Equals(key)));
        }

        private static void OnChangeColorCommandExecute(ITableItemColorViewModel colorItem)
        {
            var colorSelectionDialog = DependencyInjectionFactory.GetInstance<UI.Dialogs.Common.ColorSelection.IColorSelectionDialog>();
            if (colorItem != null)
            {
                colorSelectionDialog.SelectedColor = colorItem.ItemColor.Color;
                colorSelectionDialog.DoModal(System.Windows.Application.Current.MainWindow);
                if (colorSelectionDialog.ExitState == UI.BasicControls.Enums.DialogExitState.Ok)
                {
                    // The colour table is the active data contract only for this transaction.
                    var transactionManager = DependencyInjectionFactory.GetInstance<ITransactionManager>();
                    var activeDataContract = transactionManager.ActiveDataContract;
                    transactionManager.ActiveDataContract = colorItem.TableColorViewModel.DataTable;
                    using (new TransactionUnit(TransactionId.Table_Color_ColorChanged))
                    {
                        colorItem.ItemColor = new DataColor(colorSelectionDialog.SelectedColor);
                    }

                    transactionManager.ActiveDataContract = activeDataContract;
                }
            }

            colorSelectionDialog.Cleanup();
        }

        private void OnColorViewModelItemsChanged(object sender, NotifyCollectionChangedEventArgs eventArgs)
        {
            // Only Add and Remove change the tiles.
            switch (eventArgs.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (eventArgs.NewItems != null)
                    {
                        foreach (var newItem in eventArgs.NewItems.OfType<ITableItemColorViewModel>())
                        {
                            OnItemAdded(newItem);
                        }
                    }

                    break;
                case NotifyCollectionChangedAction.Remove:
                    if (eventArgs.OldItems != null)
                    {
                        foreach (var oldItem in eventArgs.OldItems.OfType<ITableItemColorViewModel>())
                        {
                            OnItemRemoved(oldItem);
                        }
                    }

                    break;
            }
        }

        private void OnGlobalStateChange(object sender, EventArgs<DrawingAttributeKind> e)
        {
            if (e.Argument != DrawingAttributeKindInGlobalStatus)
            {
                return;
            }

            GlobalStatus.DrawingAttributes.TryGetValue(DrawingAttributeKindInGlobalStatus, out var associatedDataItem);

            // A colour of another group, or none, clears this group's selection, so only one group
            // shows a selection.
            if (associatedDataItem is ITableItemRefColor item && IsItemInList(Items, item.Key))
            {
                SelectTile(item.Key);
            }
            else
            {
                foreach (var selected in Items.Where(itm => itm.IsSelected))
                {
                    selected.IsSelected = false;
                    selected.UnSelectSubItems();
                }
            }
        }

        private void OnSelectColorCommandExecute(ColorElementItem colorElementItem)
        {
            // The active item may be a sub colour of the tile.
            SelectColor(colorElementItem.ActiveItem.Key);
            OnColorSelected(colorElementItem);
        }

        private void OnSelectMainColorCommandExecute(ColorElementItem colorElementItem)
        {
            colorElementItem.SetMainItemToActiveItem();
            colorElementItem.UnSelectSubItems();
            SelectColor(colorElementItem.MainItem.Key);
            OnColorSelected(colorElementItem);
        }

        /// <summary>
        /// The clicked sub colour is a child tile; its parent tile takes it as its active colour
        /// and is the one reported as selected.
        /// </summary>
        private void OnSelectSubColorCommandExecute(ColorElementItem subColorElementItem)
        {
            var parent = subColorElementItem.ParentViewModel;
            if (parent == null)
            {
                return;
            }

            parent.UpdateActiveItem(subColorElementItem.MainItem);
            subColorElementItem.IsSelected = true;
            SelectColor(subColorElementItem.MainItem.Key);
            OnColorSelected(parent);
        }

        private bool OnCreateAndSelectSubColorCommandCanExecute(ColorElementItem colorElementItem)
        {
            return colorElementItem != null && CanCreateSubColors && !TableColorViewModel.DataTable.GetNextFreeSubKey(colorElementItem.MainItem.Key).Equals(Key16.Empty);
        }

        /// <summary>
        /// The new sub colour gets the colour derived from its main colour; the table's change
        /// adds it to the tile, which then takes it as its active colour.
        /// </summary>
        private void OnCreateAndSelectSubColorCommandExecute(ColorElementItem colorElementItem)
        {
            var newKey = TableColorViewModel.DataTable.GetNextFreeSubKey(colorElementItem.MainItem.Key);
            if (newKey.Equals(Key16.Empty))
            {
                return;
            }

            newKey.GetColorKeyMainAndSubNumber(out _, out var subNumber);
            var newColorItem = TableColorViewModel.DataTable.CreateItem();
            newColorItem.Key = newKey;
            newColorItem.ItemColor = DataColor.GetRgbColorForSubColor(colorElementItem.MainItem.ItemColor, subNumber);
            TransactionManagerHelper.UseTransaction(TransactionId.Table_Color_AddSubColor, () => TableColorViewModel.AddItem(newColorItem));

            var newItemViewModel = GetColorItemViewModelByKey(newKey);
            if (newItemViewModel != null)
            {
                colorElementItem.UpdateActiveItem(newItemViewModel);
                SelectColor(newKey);
                OnColorSelected(colorElementItem);
            }
        }

        /// <summary>
        /// Sets the colour as the group's drawing attribute in the global status (toggling it
        /// off when it is already set) and marks its tile.
        /// </summary>
        private void SelectColor(Key16 key)
        {
            var colorViewModel = GetColorItemViewModelByKey(key);
            if (IsWithGlobalStatusSynchronized)
            {
                if (colorViewModel != null)
                {
                    GlobalStatus.DrawingAttributes.Toggle(DrawingAttributeKindInGlobalStatus, colorViewModel.DataItem);
                }
                else
                {
                    // The key is no longer in the table: a stale attribute is removed.
                    GlobalStatus.DrawingAttributes.Remove(DrawingAttributeKindInGlobalStatus);
                }
            }

            SelectTile(key);
        }

        private void SelectTile(Key16 key)
        {
            // At most one tile stays selected.
            foreach (var item in Items.Where(itm => itm.IsSelected))
            {
                item.IsSelected = false;
            }

            var tile = Items.FirstOrDefault(item => item.MainItem.Key.Equals(key) || item.SubItems.Any(itm => itm.Key.Equals(key)));
            if (tile != null)
            {
                tile.IsSelected = true;
            }
        }
    }
}
