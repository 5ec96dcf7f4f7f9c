/*
 * Base view model for a container row (an order or a group) in the single-pattern selection list,
 * holding its child pattern items and two three-state checkboxes. Each checkbox getter recomputes
 * its value from the children and each setter pushes the value down to them. Both then tell the
 * parent dialog view model to refresh its matching all-items checkbox.
 */
using System.Collections.Generic;
using System.Linq;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.Dialogs.Shape.ImportShape;

namespace Phx.Components.UI.Dialogs.Pattern.SinglePatternSelection;

public abstract class SinglePatternSelectionContainerItemViewModelBase: BindingBase, ICheckable
{
    private bool?                     isChecked = false;
    private bool?                     isExtendedContent = false;

    protected SinglePatternSelectionContainerItemViewModelBase(SinglePatternSelectionDialogViewModel parentViewModel)
    {
        ParentViewModel = parentViewModel;
        SinglePatternCollection = new List<SinglePatternSelectionItemViewModelBase>();
    }

    public System.Windows.Data.ListCollectionView      SinglePatternCollectionView { get; protected set; }
    public List<SinglePatternSelectionItemViewModelBase> SinglePatternCollection     { get; }
    public SinglePatternSelectionDialogViewModel           ParentViewModel              { get; }

    public bool? IsChecked
    {
        get
        {
            // Recomputed on every read from the children, so the field only holds the last
            // computed value.
            var listOfSelections = SinglePatternCollection.OfType<ICheckable>()
                                                          .ToList();
            isChecked = ImportShapeDialogHelper.CheckIfAllAreSelected(listOfSelections);

            var isAllOrderSelected = ParentViewModel.IsAllOrdersChecked;

            // Reading IsChecked therefore also raises the parent's all-orders change notification,
            // so a rebinding of this row makes the parent's checkbox re-read too.
            ParentViewModel.IsAllOrdersCheckedPropertyChanged();
            return isChecked;
        }
        set
        {
            isChecked = value;
            // Every child is changed before the notifications, so the parent's recount below
            // already sees the new child states.
            ImportShapeDialogHelper.CheckAllItems(SinglePatternCollection, value);
            OnAutoPropertyChanged();

            var isAllOrderSelected = ParentViewModel.IsAllOrdersChecked;

            ParentViewModel.IsAllOrdersCheckedPropertyChanged();
        }
    }

    public bool? IsExtendedContent
    {
        get
        {
            isExtendedContent = ParentViewModel.CheckIfAllExtendedContentAreSelected(SinglePatternCollection);

            ParentViewModel.IsAllExtendedContentCheckedPropertyChanged();

            return isExtendedContent;
        }
        set
        {
            isExtendedContent = value;
            ParentViewModel.CheckAllExtendedContentItems(SinglePatternCollection, value);
            OnAutoPropertyChanged();

            ParentViewModel.IsAllExtendedContentCheckedPropertyChanged();
        }
    }

    /// <summary>
    /// Raising the change makes bindings re-run the getter, which is how a change in a child
    /// reaches this row's checkbox.
    /// </summary>
    public void UpdateIsChecked()
    {
        OnPropertyChanged(() => IsChecked);
    }

    public void IsExtendedContentChecked()
    {
        OnPropertyChanged(() => IsExtendedContent);
    }
}
