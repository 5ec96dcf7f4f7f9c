/*
 * Keeps a list of filter items, one for each single pattern in the pattern collection plus a
 * leading "all" item, and tracks which of them is selected. The constructor fills the list by
 * replaying the existing AllSinglePatternCollection as an Add event, then subscribes to later adds
 * and removes so the list stays in step. A ListCollectionView over the list orders items by each
 * pattern's AllSinglePatternSortIndex, and re-sorts live when the view supports it. Selection goes
 * through SetSelectionCommand or SelectAllItem; both mark one item selected, clear the others and
 * raise SelectedItemChanged.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;

using JetBrains.Annotations;

using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.DefaultItems;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using BindingBase = Phx.Components.UI.BasicControls.BaseClasses.BindingBase;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Extensions;

namespace Phx.Components.UI.VmControls.Pattern.SinglePatternFilterSelection
{
    /// <summary>
    /// Pairs one single-pattern data view model with a selection flag; the parent's selection
    /// handler clears the flag on every other item.
    /// </summary>
    public class SinglePatternFilterItemViewModel : BindingBase
    {
        private bool isSelected;

        public SinglePatternFilterItemViewModel([NotNull] SinglePatternFilterSelectionViewModel parentViewModel, [NotNull] ISinglePatternDataViewModel singlePatternDataViewModel)
        {
            ParentViewModel = parentViewModel;
            SinglePatternDataViewModel = singlePatternDataViewModel;
        }

        public SinglePatternFilterSelectionViewModel ParentViewModel { get; }

        public ISinglePatternDataViewModel SinglePatternDataViewModel { get; }

        public bool IsSelected
        {
            get => this.isSelected;
            set
            {
                // Unchanged values raise no property notification.
                if (value == this.isSelected) return;
                this.isSelected = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public class SinglePatternFilterSelectionViewModel : BindingBase
    {
        private readonly UiWeakEvent selectedSinglePatternChangedWeakEvent = new UiWeakEvent();
        private readonly ObservableCollection<SinglePatternFilterItemViewModel> singlePatternItems = new ObservableCollection<SinglePatternFilterItemViewModel>();

        public SinglePatternFilterSelectionViewModel([NotNull] IPatternCollectionViewModel patternCollectionViewModel)
        {
            #region Add AllSinglePatterns and Default-Item

            {
                PatternCollectionViewModel = patternCollectionViewModel;
                // Passing the whole collection as NewItems lets the same handler that processes
                // later additions build the initial items.
                OnSinglePatternCollectionChanged(this,
                    new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Add, PatternCollectionViewModel.AllSinglePatternCollection));
                PatternCollectionViewModel.AllSinglePatternCollection.AddCollectionChanged(this.OnSinglePatternCollectionChanged);

                // The "all" entry has an empty key and is given the project's whole color
                // arrangement, module arrangement and module collections; it is added after the
                // seeded patterns, but the view's sort decides where it is shown.
                var defaultSinglePatternDataViewModel = new DefaultSinglePatternDataViewModel
                {
                    Key = Key16.Empty,
                    Name = Translation[@"ToolWindow_KnittingElement_Filter_All"].ToString(),
                    SortIndexInGroup = -1,
                    SortIndexInOrder = 0,
                    UsedColorArrangementCollection = PatternCollectionViewModel.PatternProjectDataViewModel.ColorArrangementCollectionViewModel.Collection,
                    UsedModuleArrangementCollection = PatternCollectionViewModel.PatternProjectDataViewModel.ModuleArrangementCollectionViewModel.Collection,
                    UsedKnittingElementCollection = PatternCollectionViewModel.PatternProjectDataViewModel.ModuleCollectionViewModel.Collection
                };
                this.singlePatternItems.Add(new SinglePatternFilterItemViewModel(this, defaultSinglePatternDataViewModel));

                // dummyItem is never assigned; it only gives the lambdas a typed target from which
                // the property path is named.
                SinglePatternFilterItemViewModel dummyItem = null;
                ListCollectionView = new ListCollectionView(this.singlePatternItems);
                ListCollectionView.SortDescriptions.Add(new SortDescription(Property.NameOf(() => dummyItem.SinglePatternDataViewModel.AllSinglePatternSortIndex), ListSortDirection.Ascending));

                // Without live sorting, a changed sort index does not move an item until the view
                // is refreshed.
                if (ListCollectionView.CanChangeLiveSorting)
                {
                    ListCollectionView.LiveSortingProperties.Add(Property.NameOf(() => dummyItem.SinglePatternDataViewModel.AllSinglePatternSortIndex));
                    ListCollectionView.IsLiveSorting = true;
                }
            }

            #endregion

            SetSelectionCommand = new ActionCommand<SinglePatternFilterItemViewModel>(this.OnSetSelectedCommandExecute);
        }

        /// <summary>
        /// Returns the first selected item, or null when nothing has been selected yet or the
        /// selected item was removed.
        /// </summary>
        [CanBeNull]
        public SinglePatternFilterItemViewModel SelectedSinglePatternFilter =>
            this.singlePatternItems.FirstOrDefault(itm => itm.IsSelected is true);

        public event EventHandler<EventArgs<SinglePatternFilterItemViewModel>> SelectedItemChanged
        {
            add => this.selectedSinglePatternChangedWeakEvent.Add(value);
            remove => this.selectedSinglePatternChangedWeakEvent.Remove(value);
        }

        public ActionCommand<SinglePatternFilterItemViewModel> SetSelectionCommand { get; }

        public ListCollectionView ListCollectionView { get; }

        public IPatternCollectionViewModel PatternCollectionViewModel { get; }

        /// <summary>
        /// A command invoked without a parameter, or SelectAllItem finding no default item, ends
        /// here with no event.
        /// </summary>
        private void OnSetSelectedCommandExecute(SinglePatternFilterItemViewModel singlePatternFilter)
        {
            if (singlePatternFilter == null) return;

            #region Set IsSelected for SinglePatternFilter

            singlePatternFilter.IsSelected = true;
            if (singlePatternFilter.IsSelected is true)
            {
                // Clearing every other item keeps at most one selection made through this handler.
                this.singlePatternItems.Where(itm => itm != singlePatternFilter)
                    .ForEach(itm => itm.IsSelected = false);
            }

            #endregion

            // Fires on every call, including when the same item is selected again.
            this.selectedSinglePatternChangedWeakEvent.FireEvent(this, new EventArgs<SinglePatternFilterItemViewModel>(singlePatternFilter));
        }

        /// <summary>
        /// Only Add and Remove are handled; Reset, Replace and Move leave the list unchanged.
        /// Removal matches items by reference to their data view model, and a removed selected item
        /// leaves no selection without raising SelectedItemChanged.
        /// </summary>
        private void OnSinglePatternCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    if (e.NewItems == null) return;
                    foreach (var newItem in e.NewItems.OfType<ISinglePatternDataViewModel>())
                    {
                        this.singlePatternItems.Add(new SinglePatternFilterItemViewModel(this, newItem));
                    }
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    if (e.OldItems == null) return;
                    foreach (var oldItem in e.OldItems.OfType<ISinglePatternDataViewModel>())
                    {
                        var controlItm = this.singlePatternItems.FirstOrDefault(itm =>
                            itm.SinglePatternDataViewModel == oldItem);
                        if (controlItm != null) this.singlePatternItems.Remove(controlItm);
                    }
                    break;
            }
        }

        public void SelectAllItem()
        {
            // The "all" item is found by its data type, not by its key.
            var singlePatternFilter = this.singlePatternItems.FirstOrDefault(itm => itm.SinglePatternDataViewModel is DefaultSinglePatternDataViewModel);
            OnSetSelectedCommandExecute(singlePatternFilter);
        }
    }
}
