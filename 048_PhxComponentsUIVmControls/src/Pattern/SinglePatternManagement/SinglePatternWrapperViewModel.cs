/*
 * Wraps one single pattern for the order-based management list, tracking selection, the owning
 * order wrapper and whether the pattern has pending forms. Selecting it turns off group and order
 * selection in the view models above. UpdateParentOrder re-parents the wrapper after its pattern
 * moves to another order, and Cleanup detaches the pending-form subscription.
 */
using System.Collections.Specialized;
using System.Linq;
using System.Linq.Expressions;
using Phx.Components.Infrastructure;
using Phx.Components.Infrastructure.Selectable;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern.PendingForm;

namespace Phx.Components.UI.VmControls.Pattern.SinglePatternManagement
{
    public class SinglePatternWrapperViewModel : BindingBase, ISelectable, ICleanup
    {
        private bool isSelected;

        public SinglePatternWrapperViewModel(OrderWrapperViewModel parentViewModel, ISinglePatternDataViewModel singlePatternDataViewModel)
        {
            ParentViewModel = parentViewModel;
            SinglePatternDataViewModel = singlePatternDataViewModel;

            // Keeps AnyPendingForm current; Cleanup removes this handler.
            SinglePatternDataViewModel.PendingFormCollection.AddCollectionChanged(OnPendingFormCollectionChanged);
        }

        public bool IsSelected
        {
            get => isSelected;
            set
            {
                if (IsSelected == value) return;

                isSelected = value;

                // Selecting shows the selection, turns off group selection, updates the
                // multiple-selection flag and deselects orders; deselecting only raises the
                // change.
                if (isSelected)
                {
                    ParentViewModel.ParentViewModel.ShowSelection = true;
                    ParentViewModel.ParentViewModel.ParentViewModel.DeactivateGroupSelection();
                    ParentViewModel.ParentViewModel.UpdateMultipleSinglePatternsSelected();
                    ParentViewModel.ParentViewModel.SetOrdersUnselected();
                }

                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Settable only inside the class; UpdateParentOrder replaces it when the pattern changes
        /// order.
        /// </summary>
        public OrderWrapperViewModel ParentViewModel { get; private set; }

        public ISinglePatternDataViewModel SinglePatternDataViewModel { get; }

        public bool AnyPendingForm => SinglePatternDataViewModel.PendingFormCollection.Any();

        public void Cleanup()
        {
            SinglePatternDataViewModel.PendingFormCollection.RemoveCollectionChanged(OnPendingFormCollectionChanged);
        }

        #region Event Handling

        /// <summary>
        /// Searches the sibling order wrappers for the one holding the pattern's current order. If
        /// none matches, the existing parent is kept and no change is raised.
        /// </summary>
        public void UpdateParentOrder()
        {
            var newOrder = ParentViewModel.ParentViewModel.OrderItems.FirstOrDefault(itm => itm.OrderDataViewModel == SinglePatternDataViewModel.OrderDataViewModel);
            if (newOrder != null)
            {
                ParentViewModel = newOrder;
                OnPropertyChanged(() => ParentViewModel);
            }
        }

        private void OnPendingFormCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(() => AnyPendingForm);
        }

        #endregion
    }
}
