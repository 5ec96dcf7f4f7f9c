/*
 * Wraps one single pattern within a group, exposing its name and whether it has pending forms for
 * binding. The constructor subscribes to the pattern's PendingFormCollection and Cleanup removes
 * that subscription, so Cleanup has to be called when the wrapper is discarded. Selecting the
 * wrapper reaches two and three parent levels up to show the selection, deactivate order
 * selection, refresh the multiple-selection state and unselect groups. UpdateParentGroup moves the
 * wrapper under the group whose key matches the pattern's GroupKey.
 */
using System.Linq;

using JetBrains.Annotations;

using Phx.Components.Infrastructure;
using Phx.Components.Infrastructure.Selectable;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.BasicControls.Helpers;

namespace Phx.Components.UI.VmControls.Pattern.SinglePatternGroupManagement
{
    public class SinglePatternGroupWrapperViewModel : BindingBase, ISelectable, ICleanup
    {
        private bool isSelected;

        public SinglePatternGroupWrapperViewModel(GroupWrapperViewModel parentViewModel, [NotNull] ISinglePatternDataViewModel singlePatternDataViewModel)
        {
            ParentViewModel = parentViewModel;
            SinglePatternDataViewModel = singlePatternDataViewModel;
            this.SinglePatternDataViewModel.PendingFormCollection.AddCollectionChanged(this.OnPendingFormCollectionChanged);
        }

        public bool IsSelected
        {
            get => this.isSelected;
            set
            {
                if (this.IsSelected == value) return;
                this.isSelected = value;
                // The parent side effects run only on selection, not on deselection, and finish
                // before this property's change is announced.
                if (this.isSelected)
                {
                    this.ParentViewModel.ParentViewModel.ShowSelection = true;
                    this.ParentViewModel.ParentViewModel.ParentViewModel.DeactivateOrderSelection();
                    this.ParentViewModel.ParentViewModel.UpdateMultipleSinglePatternsSelected();
                    this.ParentViewModel.ParentViewModel.SetGroupsUnselected();
                }
                OnAutoPropertyChanged();
            }
        }

        public GroupWrapperViewModel ParentViewModel { get; private set; }
        public ISinglePatternDataViewModel SinglePatternDataViewModel { get; }

        public string DisplayNameWithGroup => this.SinglePatternDataViewModel.Name;

        public bool AnyPendingForm => this.SinglePatternDataViewModel.PendingFormCollection.Any();

        #region ICleanup

        public void Cleanup()
        {
            this.SinglePatternDataViewModel.PendingFormCollection.RemoveCollectionChanged(this.OnPendingFormCollectionChanged);
        }

        #endregion

        public void UpdateParentGroup()
        {
            // Groups are matched on Key.Key against the pattern's GroupKey.Key; with no match the
            // current parent is kept and no notification is raised.
            var parentVm = this.ParentViewModel.ParentViewModel.GroupItems.FirstOrDefault(itm =>
                itm.TableItemSinglePatternGroupViewModel.Key.Key == this.SinglePatternDataViewModel.GroupKey.Key);
            if (parentVm != null)
            {
                ParentViewModel = parentVm;
                OnPropertyChanged(() => ParentViewModel);
            }
        }

        /// <summary>
        /// DisplayNameWithGroup just reads the pattern name and announces no change of its own, so
        /// this is called to refresh bindings after a rename.
        /// </summary>
        public void UpdateDisplayName()
        {
            OnPropertyChanged(() => DisplayNameWithGroup);
        }

        private void OnPendingFormCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Any change to the pending forms, whatever its kind, makes bindings re-read
            // AnyPendingForm.
            OnPropertyChanged(() => AnyPendingForm);
        }
    }
}
