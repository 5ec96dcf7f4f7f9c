/*
 * Keeps one pattern group's list of wrapped single patterns in step with the patterns of every
 * order, and numbers them for sorting. The constructor subscribes to each order's pattern
 * collection, to the order collection and to pattern-level changes, then replays each order's
 * current patterns as an Add. Patterns whose group key matches this group are wrapped into
 * SinglePatternManagementItems, which SinglePatternView shows live-sorted by SortIndexInGroup.
 * Drag-and-drop edits arrive on SinglePatternManagementItems itself and are handled separately
 * from order-driven edits, keyed on DragDrop.IsModifyCollectionWhileDrop. Cleanup must be called
 * to detach these subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Data;
using DragDrop = GongSolutions.Wpf.DragDrop.DragDrop;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Infrastructure;
using Phx.Components.Infrastructure.Selectable;
using Phx.Components.UI.BasicControls.BaseClasses;
using BindingBase = Phx.Components.UI.BasicControls.BaseClasses.BindingBase;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.UI.BasicControls.Validation.Rules;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.SinglePatternGroupRef;

namespace Phx.Components.UI.VmControls.Pattern.SinglePatternGroupManagement
{
    public class GroupWrapperViewModel : BindingBase, ICleanup, ISelectable
    {
        #region Fields

        /// <summary>
        /// Holds only this group's patterns; its order is kept equal to SortIndexInGroup by
        /// renumbering after each change.
        /// </summary>
        public ObservableCollection<SinglePatternGroupWrapperViewModel> SinglePatternManagementItems { get; } = new();
        private bool isRenamingActive;
        private bool isSelected;
        private bool isExpanded = true;
        /// <summary>
        /// True only while the constructor runs, so patterns loaded from orders keep their stored
        /// SortIndexInGroup instead of being appended at the end.
        /// </summary>
        private readonly bool isInitializing;

        #endregion

        #region Constructors

        public GroupWrapperViewModel(SinglePatternGroupManagementViewModel parentViewModel, ITableItemSinglePatternGroupViewModel tableItemSinglePatternGroupViewModel)
        {
            isInitializing = true;
            {
                ParentViewModel = parentViewModel;
                TableItemSinglePatternGroupViewModel = tableItemSinglePatternGroupViewModel;
                ParentViewModel.PatternCollectionViewModel.SinglePatternCollectionChanged += OnSinglePatternDataCollectionChanged;
                foreach (var order in ParentViewModel.PatternCollectionViewModel.OrderCollection)
                {
                    order.SinglePatternCollection.AddCollectionChanged(OnSinglePatternCollectionChanged);
                    // The order's current collection is passed as the added items, so existing
                    // patterns go through the same path as later additions.
                    OnSinglePatternCollectionChanged(order, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, order.SinglePatternCollection));
                }
                // Initial adds were sorted by stored index, so this renumbers them densely; stored
                // indices 5, 2, 9 become 1, 2, 3 after sorting.
                SetAllSortIndex();
                ParentViewModel.PatternCollectionViewModel.OrderCollection.AddCollectionChanged(OnOrderCollectionChanged);
                SinglePatternGroupWrapperViewModel dummyItem = null;
                SinglePatternView = new ListCollectionView(SinglePatternManagementItems);
                SinglePatternManagementItems.CollectionChanged += OnMySinglePatternCollectionChanged;
                // dummyItem is never dereferenced; the expression only yields the property path
                // name.
                SinglePatternView.SortDescriptions.Add(new SortDescription(Property.NameOf(() => dummyItem.SinglePatternDataViewModel.SortIndexInGroup), ListSortDirection.Ascending));
                // Live sorting re-sorts the view when SortIndexInGroup changes on an item, not
                // only when items are added.
                if (SinglePatternView.CanChangeLiveSorting)
                {
                    SinglePatternView.LiveSortingProperties.Add(Property.NameOf(() => dummyItem.SinglePatternDataViewModel.SortIndexInGroup));
                    SinglePatternView.IsLiveSorting = true;
                }
            }
            isInitializing = false;
        }
        #endregion

        #region Properties

        public ITableItemSinglePatternGroupViewModel TableItemSinglePatternGroupViewModel { get; }

        public bool IsRenamingActive
        {
            get => isRenamingActive;
            set
            {
                if (IsRenamingActive == value) return;

                isRenamingActive = value;
                // Raises change notifications for every property, not just this one.
                OnAllPropertiesChanged();
            }
        }

        /// <summary>
        /// A new validator is built on each read, so the denied names reflect the current group
        /// table. This group's own current name is removed from the denied list, so confirming an
        /// unchanged name passes. Empty values and the listed characters are rejected too.
        /// </summary>
        public Validator GroupNameValidation
        {
            get
            {
                var validator = new Validator();
                validator.AddRule(new DenyEmptyValueRule());

                var bannedStringRule = new BannedStringRule
                {
                    BannedChars = "*/%&()[]={}!(\"\\§$`´@<>|;:'?µ@~^°"
                };
                validator.AddRule(bannedStringRule);
                var bannedSinglePatternNames = new DenyValuesRule();
                var bannedGroups = ParentViewModel.PatternCollectionViewModel.PatternProjectDataViewModel.TableSinglePatternGroupViewModel.Items.Select(itm => itm.Name).ToList();
                bannedGroups.Remove(TableItemSinglePatternGroupViewModel.Name);
                bannedSinglePatternNames.DeniedValues = bannedGroups;
                validator.AddRule(bannedSinglePatternNames);

                return validator;
            }
        }

        public bool IsSelected
        {
            get => isSelected;
            // Selecting notifies the parent and turns off order selection one level up;
            // deselecting only raises the change.
            set
            {
                if (IsSelected == value) return;

                isSelected = value;

                if (isSelected)
                {
                    ParentViewModel.SetIsSelected(this);
                    ParentViewModel.ShowSelection = true;
                    ParentViewModel.ParentViewModel.DeactivateOrderSelection();
                }

                OnAutoPropertyChanged();
            }
        }

        public bool IsGroupShown => ParentViewModel.PatternCollectionViewModel.PatternCollection.IsWorkingWithGroups;

        /// <summary>
        /// Differs from IsGroupShown by also requiring at least one pattern in the group.
        /// </summary>
        public bool IsGroupShownInRibbon => ParentViewModel.PatternCollectionViewModel.PatternCollection.IsWorkingWithGroups && SinglePatternManagementItems.Any();

        public SinglePatternGroupManagementViewModel ParentViewModel { get; }

        public bool IsContextMenuGroupEntryVisible => !IsStandardGroup;

        public IEnumerable<IOrderDataViewModel> AllOrders => ParentViewModel.PatternCollectionViewModel.OrderCollection;

        public bool IsItemInGroup => SinglePatternManagementItems.Any();

        public Visibility IsExpanderVisible => IsGroupShown == false ? Visibility.Hidden : Visibility.Visible;

        public Visibility IsBorderVisible => ParentViewModel.PatternCollectionViewModel.PatternCollection.IsWorkingWithGroups == false ? Visibility.Hidden : Visibility.Visible;

        public bool IsStandardGroup => ParentViewModel.IsWorkingWithGroups && TableItemSinglePatternGroupViewModel.Key.Key == Data.Key16.Empty.Key;

        public FontStyle FontStyleGroup => FontStyles.Normal;

        public ListCollectionView SinglePatternView { get; }

        public bool IsExpanded
        {
            get => isExpanded;
            set
            {
                if (IsExpanded == value) return;
                if (!value)
                {
                    if (ParentViewModel.IsWorkingWithoutGroupsAndOrders || IsStandardGroup) return;
                }
                isExpanded = value;
                OnAutoPropertyChanged();
            }
        }

        #endregion

        #region ICleanup members

        /// <summary>
        /// Detaches from every order and replays a Remove for each one so their patterns leave this
        /// group. The pattern collection and order collection events are detached too, so a
        /// discarded group neither stays alive nor picks up orders added later.
        /// </summary>
        public void Cleanup()
        {
            ParentViewModel.PatternCollectionViewModel.SinglePatternCollectionChanged -= OnSinglePatternDataCollectionChanged;
            ParentViewModel.PatternCollectionViewModel.OrderCollection.RemoveCollectionChanged(OnOrderCollectionChanged);
            foreach (var order in ParentViewModel.PatternCollectionViewModel.OrderCollection)
            {
                order.SinglePatternCollection.RemoveCollectionChanged(OnSinglePatternCollectionChanged);
                OnSinglePatternCollectionChanged(order, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, order.SinglePatternCollection));
            }
            // Unhooked last, after the Remove replay above has emptied the list.
            SinglePatternManagementItems.CollectionChanged -= OnMySinglePatternCollectionChanged;
        }

        #endregion

        #region Event Handling

        /// <summary>
        /// Refreshes every grouping-dependent property after the grouping mode or membership
        /// changes. When groups are hidden it forces the group expanded and deselected; setting
        /// IsExpanded to true is never blocked by its setter. Each item then refreshes its display
        /// name.
        /// </summary>
        public void GroupVisibilityChanged()
        {
            OnPropertyChanged(() => IsGroupShown);
            OnPropertyChanged(() => IsItemInGroup);
            OnPropertyChanged(() => IsGroupShownInRibbon);
            OnPropertyChanged(() => IsExpanderVisible);
            OnPropertyChanged(() => IsBorderVisible);
            OnPropertyChanged(() => IsStandardGroup);
            OnPropertyChanged(() => FontStyleGroup);
            if (IsGroupShown == false)
            {
                IsExpanded = true;
                IsSelected = false;
            }
            foreach (var item in SinglePatternManagementItems)
            {
                item.UpdateDisplayName();
            }
        }

        /// <summary>
        /// Each group instance runs this search over all groups; on an Added pattern, the first
        /// wrapper found for its view model is told to refresh its parent group.
        /// </summary>
        private void OnSinglePatternDataCollectionChanged(object sender, EventArgs<SinglePatternsChangeType, ISinglePatternData> e)
        {
            if (e.FirstArgument == SinglePatternsChangeType.Added)
            {
                var movedItem = ParentViewModel.PatternCollectionViewModel.GetSinglePatternViewModel(e.SecondArgument);
                // Patterns without a view model in the pattern collection are ignored.
                if (movedItem == null) return;
                SinglePatternGroupWrapperViewModel itemfound = null;
                foreach (var group in ParentViewModel.GroupItems)
                {
                    itemfound = group.SinglePatternManagementItems.FirstOrDefault(itm => itm.SinglePatternDataViewModel == movedItem);
                    if (itemfound != null) break;
                }
                itemfound?.UpdateParentGroup();
            }
        }

        private void OnMySinglePatternCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (DragDrop.IsModifyCollectionWhileDrop == false) return;
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems != null)
                    {
                        foreach (var itm in e.NewItems.OfType<SinglePatternGroupWrapperViewModel>())
                        {
                            // A dropped wrapper still pointing at another group was dragged in
                            // from there, so the pattern is moved to this group's key through
                            // order management and the wrapper re-parented.
                            if (itm.ParentViewModel != this)
                            {
                                DependencyInjectionFactory.GetInstance<Business.IOrderManagement>().MovePatternBetweenGroups(ParentViewModel.PatternCollectionViewModel.PatternCollection, itm.SinglePatternDataViewModel.SinglePattern, TableItemSinglePatternGroupViewModel.Key);
                                itm.UpdateParentGroup();
                            }
                        }
                    }
                    // After handling an add, falls through to renumber and refresh like every
                    // other action.
                    goto default;
                case NotifyCollectionChangedAction.Remove:
                case NotifyCollectionChangedAction.Move:
                case NotifyCollectionChangedAction.Reset:
                default:
                    SetAllSortIndex();
                    GroupVisibilityChanged();
                    break;
            }
        }

        private void OnSinglePatternCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (DragDrop.IsModifyCollectionWhileDrop) return;
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems != null)
                    {
                        foreach (var itm in e.NewItems.OfType<ISinglePatternDataViewModel>())
                        {
                            // Every pattern is subscribed, not only this group's, so a later
                            // group-key change can pull it into this group.
                            itm.Changed += SinglePatternDataViewModelChanged;
                            if (itm.GroupKey.Key == TableItemSinglePatternGroupViewModel.Key.Key)
                            {
                                // Outside construction a new pattern goes last; with three items
                                // it gets index 4.
                                if (!isInitializing) itm.SortIndexInGroup = SinglePatternManagementItems.Count + 1;
                                SinglePatternManagementItems.Add(new SinglePatternGroupWrapperViewModel(this, itm));
                                OnPropertyChanged(() => IsExpanderVisible);
                                // Reorders the list by SortIndexInGroup so it matches the index
                                // each item carries.
                                SortSinglePatternItems();
                            }
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    if (e.OldItems != null)
                    {
                        foreach (var oldItem in e.OldItems.OfType<ISinglePatternDataViewModel>())
                        {
                            oldItem.Changed -= SinglePatternDataViewModelChanged;
                            var item = SinglePatternManagementItems.FirstOrDefault(itm => itm.SinglePatternDataViewModel == oldItem);
                            if (item != null)
                            {
                                SinglePatternManagementItems.Remove(item);
                                OnPropertyChanged(() => IsExpanderVisible);
                            }
                        }
                    }
                    break;
            }
            // Runs for every action outside construction, so the indices become 1..n again after any change.
            if (!isInitializing) SetAllSortIndex();
        }

        /// <summary>
        /// Renumbers in the current list order starting at 1, so after a removal indices 1, 3, 4
        /// become 1, 2, 3.
        /// </summary>
        private void SetAllSortIndex()
        {
            ushort counter = 1;

            foreach (var itm in SinglePatternManagementItems)
            {
                itm.SinglePatternDataViewModel.SortIndexInGroup = counter;
                counter++;
            }
        }

        private void SortSinglePatternItems()
        {
            // The Any check skips sorting an empty list.
            if (SinglePatternManagementItems.Any())
                SinglePatternManagementItems.Sort(x => x.SinglePatternDataViewModel.SortIndexInGroup);
        }

        /// <summary>
        /// Reacts only to group-key changes. If the new key is this group's and the pattern is not
        /// yet listed (matched by key), it is appended with index Count + 1. Otherwise any wrapper
        /// for it is removed, so the pattern leaves the group it moved out of.
        /// </summary>
        private void SinglePatternDataViewModelChanged(object sender, EventArgs<SinglePatternProperties> e)
        {
            if (sender is not ISinglePatternDataViewModel singlePatternDataViewModel) return;
            if (e.Argument != SinglePatternProperties.GroupKey) return;
            if (singlePatternDataViewModel.GroupKey.Key == TableItemSinglePatternGroupViewModel.Key.Key)
            {
                // we have to add the item because the grouping have changed
                if (SinglePatternManagementItems.FirstOrDefault(x => x.SinglePatternDataViewModel.Key.Key == singlePatternDataViewModel.Key.Key) == null)
                {
                    singlePatternDataViewModel.SortIndexInGroup = SinglePatternManagementItems.Count + 1;
                    SinglePatternManagementItems.Add(new SinglePatternGroupWrapperViewModel(this, singlePatternDataViewModel));
                    GroupVisibilityChanged();
                    SortSinglePatternItems();
                }
            }
            else
            {
                var itemfound = SinglePatternManagementItems.FirstOrDefault(x => x.SinglePatternDataViewModel.Key.Key == singlePatternDataViewModel.Key.Key);
                if (itemfound != null)
                {
                    SinglePatternManagementItems.Remove(itemfound);
                    GroupVisibilityChanged();
                }
            }
        }

        /// <summary>
        /// Only added orders are handled: each is subscribed and its existing patterns replayed as
        /// an Add, as the constructor does.
        /// </summary>
        private void OnOrderCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action != NotifyCollectionChangedAction.Add) return;
            if (e.NewItems != null)
            {
                foreach (var itm in e.NewItems.OfType<IOrderDataViewModel>())
                {
                    itm.SinglePatternCollection.AddCollectionChanged(OnSinglePatternCollectionChanged);
                    OnSinglePatternCollectionChanged(itm, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, itm.SinglePatternCollection));
                }
            }
        }

        #endregion
    }
}
