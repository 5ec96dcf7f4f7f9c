using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.Dialogs.Shape.ImportShape;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;

namespace Phx.Components.UI.Dialogs.Pattern.SinglePatternSelection
{
    /// <summary>
    /// View model of the core's single pattern selection dialogs (written here: no core file declared
    /// it; the SinglePatternSelection program has its own over pattern file entries, in the namespace
    /// Phx.ViewModel.SinglePatternSelection that these dialogs imported: declared in the core, that
    /// namespace would hide the view-model factory's ViewModel class from the core's files). It offers the
    /// single patterns of a pattern project by order (when the collection works with orders), else
    /// by group (one container per group, shown as a plain list when the collection works without
    /// groups); patterns the availability function refuses cannot be checked.
    /// </summary>
    public class SinglePatternSelectionDialogViewModel : DialogViewModelBase
    {
        private bool isExtract;

        public SinglePatternSelectionDialogViewModel(
            IPatternProjectDataViewModel patternProjectDataViewModel,
            string title,
            Func<ISinglePatternDataViewModel, bool> isSinglePatternAvailableFunction)
        {
            PatternProjectDataViewModel = patternProjectDataViewModel;
            IsSinglePatternAvailableFunction = isSinglePatternAvailableFunction;
            Title = title;

            var patternCollectionViewModel = patternProjectDataViewModel.PatternCollectionViewModel;
            if (patternCollectionViewModel != null)
            {
                ShowOrders = patternCollectionViewModel.IsWorkingWithOrders;
                ShowGroups = !ShowOrders && patternCollectionViewModel.IsWorkingWithGroups;

                foreach (var orderDataViewModel in patternCollectionViewModel.OrderCollection.OrderBy(order => order.SortIndex))
                {
                    OrderCollection.Add(new SinglePatternSelectionOrderItemViewModel(this, orderDataViewModel));
                }

                foreach (var group in patternCollectionViewModel.AllSinglePatternCollection
                             .GroupBy(singlePattern => singlePattern.TableItemSinglePatternGroupViewModel)
                             .OrderBy(group => group.Key?.SortIndex ?? int.MinValue))
                {
                    GroupCollection.Add(new SinglePatternSelectionGroupItemViewModel(this, group.Key, group));
                }
            }
        }

        public IPatternProjectDataViewModel PatternProjectDataViewModel { get; }

        public Func<ISinglePatternDataViewModel, bool> IsSinglePatternAvailableFunction { get; }

        public List<SinglePatternSelectionOrderItemViewModel> OrderCollection { get; } = new();

        public List<SinglePatternSelectionGroupItemViewModel> GroupCollection { get; } = new();

        public bool ShowOrders { get; }

        public bool ShowGroups { get; }

        public bool OnlySinglePatternShown => !ShowOrders && !ShowGroups;

        /// <summary>
        /// The extract mode (multiple extract, and the complete workflow's export step).
        /// </summary>
        public bool IsExtract
        {
            get => isExtract;
            set
            {
                if (isExtract != value)
                {
                    isExtract = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// The checked patterns of the shown containers, each once; setting checks exactly the given
        /// patterns (as far as they are available).
        /// </summary>
        public IList<ISinglePatternDataViewModel> SelectedSinglePatternDataViewModels
        {
            get => ShownItems.Where(item => item.IsChecked == true).Select(item => item.SinglePatternDataViewModel).Distinct().ToList();
            set
            {
                foreach (var item in OrderCollection.Concat<SinglePatternSelectionContainerItemViewModelBase>(GroupCollection).SelectMany(container => container.SinglePatternCollection))
                {
                    item.IsChecked = value != null && value.Contains(item.SinglePatternDataViewModel);
                }
                IsAllOrdersCheckedPropertyChanged();
            }
        }

        /// <summary>
        /// The "select all" box over the shown patterns: true, false, or null when mixed.
        /// </summary>
        public bool? IsAllOrdersChecked
        {
            get => ImportShapeDialogHelper.CheckIfAllAreSelected(ShownItems.Cast<ICheckable>().ToList());
            set
            {
                foreach (var container in ShownContainers)
                {
                    container.IsChecked = value;
                }
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// The "all extended content" box over the shown patterns: true, false, or null when mixed.
        /// </summary>
        public bool? IsAllExtendedContentChecked
        {
            get => CheckIfAllExtendedContentAreSelected(ShownItems.ToList());
            set
            {
                CheckAllExtendedContentItems(ShownItems.ToList(), value);
                OnAutoPropertyChanged();
            }
        }

        private IEnumerable<SinglePatternSelectionContainerItemViewModelBase> ShownContainers =>
            ShowOrders ? OrderCollection : GroupCollection;

        private IEnumerable<SinglePatternSelectionItemViewModelBase> ShownItems =>
            ShownContainers.SelectMany(container => container.SinglePatternCollection);

        public virtual void IsAllOrdersCheckedPropertyChanged()
        {
            OnPropertyChanged(() => IsAllOrdersChecked);
        }

        public void IsAllExtendedContentCheckedPropertyChanged()
        {
            OnPropertyChanged(() => IsAllExtendedContentChecked);
        }

        /// <summary>
        /// Tri-state of the items' extended content flags, as ImportShapeDialogHelper gives it for
        /// check boxes: true, false, or null when mixed.
        /// </summary>
        public bool? CheckIfAllExtendedContentAreSelected(List<SinglePatternSelectionItemViewModelBase> items)
        {
            bool hasTrue = items.Any(item => item.IsExtendedContent);
            bool hasFalse = items.Any(item => !item.IsExtendedContent);
            if (hasTrue && hasFalse)
            {
                return null;
            }
            return !hasFalse;
        }

        /// <summary>
        /// A value sets every item's extended content flag to it; null toggles each.
        /// </summary>
        public void CheckAllExtendedContentItems(List<SinglePatternSelectionItemViewModelBase> items, bool? value)
        {
            foreach (var item in items)
            {
                item.IsExtendedContent = value ?? !item.IsExtendedContent;
            }
        }

        protected override bool OnOkCommandCanExecute(object obj)
        {
            return SelectedSinglePatternDataViewModels.Any();
        }
    }
}
