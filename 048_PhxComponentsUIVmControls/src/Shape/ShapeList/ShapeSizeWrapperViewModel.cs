/*
 * Wraps one shape-size data view model for the shape tree and mirrors its single-shape collection
 * into SingleShapeItems, a list of SingleShapeWrapperViewModel. A ListCollectionView shows that
 * list sorted by SortIndex. Two handlers work in opposite directions.
 * OnSingleShapeCollectionChanged copies data-side adds and removes into the wrappers, except while
 * a drag-and-drop drop is modifying a collection. OnMySingleShapeCollectionChanged acts only
 * during such a drop: it moves dropped shapes between sizes through the line-shaping service and
 * then renumbers SortIndex. Cleanup detaches both handlers and empties the wrapper list, and
 * selection is reported up to the owning ShapeListViewModel.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using GongSolutions.Wpf.DragDrop;
using JetBrains.Annotations;
using Phx.Components.Business;
using Phx.Components.Infrastructure;
using Phx.Components.Infrastructure.Selectable;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls.BaseClasses;
using BindingBase = Phx.Components.UI.BasicControls.BaseClasses.BindingBase;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.UI.Dialogs.Pattern.NewSinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.UI.BasicControls.Validation.Rules;

namespace Phx.Components.UI.VmControls.Shape.ShapeList;

/// <summary>
/// ViewModel for a ShapeSize group in the unified shape list.
/// Wraps an existing IShapeSizeDataViewModel and provides UI state handling.
/// </summary>
public class ShapeSizeWrapperViewModel : BindingBase, ICleanup, ISelectable
{
    #region Fields
    private bool isRenamingActive;
    private bool isSelected;
    /// <summary>
    /// Starts true, so a newly created size node is shown expanded.
    /// </summary>
    private bool isExpanded = true;
    #endregion

    #region ctor
    /// <summary>
    /// Initializes a new instance of the ShapeSizeWrapperViewModel class
    /// </summary>
    /// <param name="parentViewModel"></param>
    /// <param name="shapeSizeDataViewModel"></param>
    public ShapeSizeWrapperViewModel(ShapeListViewModel parentViewModel, IShapeSizeDataViewModel shapeSizeDataViewModel)
    {
        ShapeSizeDataViewModel = shapeSizeDataViewModel;
        ParentViewModel = parentViewModel;
        
        // SingleShapeWrapperViewModels will initially added as well
        SingleShapeListCollectionView = new(SingleShapeItems);
        // This null local only gives the lambdas below a typed root, so Property.NameOf can
        // produce the nested sort property path.
        SingleShapeWrapperViewModel dummyItem = null;
        SingleShapeListCollectionView.SortDescriptions.Add(new SortDescription(Property.NameOf(() => dummyItem!.SingleShapeDataViewModel.SortIndex), ListSortDirection.Ascending));
        // With live sorting, a change to an item's SortIndex re-sorts the view, not just an add.
        // It is guarded because not every view supports live sorting.
        if (SingleShapeListCollectionView.CanChangeLiveSorting)
        {
            SingleShapeListCollectionView.LiveSortingProperties.Add(Property.NameOf(() => dummyItem!.SingleShapeDataViewModel.SortIndex));
            SingleShapeListCollectionView.IsLiveSorting = true;
        }
        // Subscribe first and then replay the existing shapes as one Add, so the list starts
        // filled and later data changes are still caught.
        ShapeSizeDataViewModel.SingleShapeCollection.AddCollectionChanged(OnSingleShapeCollectionChanged);
        OnSingleShapeCollectionChanged(null, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, ShapeSizeDataViewModel.SingleShapeCollection));
        // Attached last, so the initial fill above never reaches the drop handler.
        SingleShapeItems.CollectionChanged += OnMySingleShapeCollectionChanged;
    }
    #endregion

    /// <summary>
    /// Gets the wrapped single shapes of this shape size
    /// </summary>
    public ObservableCollection<SingleShapeWrapperViewModel> SingleShapeItems { get; } = new();
    /// <summary>
    /// Gets the list collection view which takes care of the sorting
    /// </summary>
    public ListCollectionView SingleShapeListCollectionView { get; }

    /// <summary>
    /// Gets or sets a values indicating whether the treeviewitem is expanded or not
    /// </summary>
    public bool IsExpanded
    {
        get => isExpanded;
        set
        {
            if (IsExpanded != value)
            {
                isExpanded = value;
                OnAutoPropertyChanged();
            }
        }
    }

    #region Private methods
    private void OnMySingleShapeCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        // Only changes made by a drag-and-drop drop are handled here. Changes that come from
        // mirroring the data are ignored.
        if (!GongSolutions.Wpf.DragDrop.DragDrop.IsModifyCollectionWhileDrop)
        {
            return;
        }
        // The data move and the renumbering run inside one transaction unit.
        using (var transactionUnit = new TransactionUnit(TransactionId.KeyPropertyChanged))
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add when e.NewItems != null:
                    foreach (var item in e.NewItems.OfType<SingleShapeWrapperViewModel>())
                    {
                        // A wrapper whose parent is another size was dragged in from that size. A
                        // wrapper reordered within this size keeps this parent and is only
                        // renumbered.
                        if (item.ShapeSizeWrapperViewModel != this)
                        {
                            var oldShapeSizeDataViewModel = item.ShapeSizeWrapperViewModel.ShapeSizeDataViewModel;
                            var newShapeSizeDataViewModel = ShapeSizeDataViewModel;
                            var shapeSingleShape = item.SingleShapeDataViewModel;
                            // A data move happens only when the current shaping is a line shape.
                            // Otherwise the wrapper keeps its old parent reference.
                            if (ShapeListViewModel.ApplicationService.ShapeService.ShapingBase is IShapingLineShape lineShape)
                            {
                                lineShape.MoveSingleShape(oldShapeSizeDataViewModel, newShapeSizeDataViewModel, shapeSingleShape);
                                // The wrapper is re-parented only after its data has moved to this
                                // size.
                                item.UpdateShapeSizeAfterMoveAction(this);
                            }
                        }
                    }
                    break;
            }
            // Runs after every drop-time change, including moves within the list, so SortIndex
            // follows the new list order.
            SetSingleShapeOrderToSortIndex();
        }
    }

    /// <summary>
    /// Numbers the items in SingleShapeItems order, not view order, starting at 1. For example,
    /// after a drop leaves items A, C, B, their SortIndex values become 1, 2, 3, and live sorting
    /// then keeps the view in that order.
    /// </summary>
    private void SetSingleShapeOrderToSortIndex()
    {
        ushort i = 1;
        foreach (var item in SingleShapeItems)
        {
            item.SingleShapeDataViewModel.SortIndex = i;
            i++;
        }
    }
    #endregion


    #region ISelectable Members
    /// <summary>
    /// Gets or sets a values indicating whether the element is currently renamed
    /// </summary>
    public bool IsRenamingActive
    {
        get => isRenamingActive;
        set
        {
            if (IsRenamingActive != value)
            {
                isRenamingActive = value;
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Gets or sets a values indicating whether the TreViewItem is selected
    /// </summary>
    public bool IsSelected
    {
        get => isSelected;
        set
        {
            if (isSelected != value)
            {
                isSelected = value;
                if (isSelected)
                {
                    // Only gaining selection is reported to the parent; losing it is not.
                    ParentViewModel.SetIsSelected(this);
                }
                OnAutoPropertyChanged();
            }
        }
    }
    /// <summary>
    /// Gets the View-ViewModel
    /// </summary>
    public ShapeListViewModel ParentViewModel { get; }
    #endregion

    #region Public properties
    /// <summary>
    /// Gets the corresponding ShapeSize data ViewModel
    /// </summary>
    [NotNull]
    public IShapeSizeDataViewModel ShapeSizeDataViewModel { get; }
    #endregion
    #region Public properties for binding

    /// <summary>
    /// Gets or sets the name of the shape size
    /// </summary>
    public string Name
    {
        get => ShapeSizeDataViewModel.Name;
        set
        {
            // Empty or whitespace names are silently ignored and the old name stays.
            // GroupNameValidation flags empty input in the UI.
            if (Name != value && !string.IsNullOrWhiteSpace(value))
            {
                ShapeSizeDataViewModel.Name = value;
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Gets the validator for group name validation
    /// </summary>
    public Validator GroupNameValidation
    {
        get
        {
            // A new validator is built on every get.
            var validator = new Validator();
            validator.AddRule(new DenyEmptyValueRule());
            return validator;
        }
    }
    #endregion

    #region ICleanup members

    /// <summary>
    /// Stops bindings and frees ressources
    /// </summary>
    public void Cleanup()
    {
        // Detach the UI handler first, so the removals below cannot start drop logic.
        SingleShapeItems.CollectionChanged -= OnMySingleShapeCollectionChanged;
        // Replaying the whole data collection as a Remove drops every wrapper whose data view
        // model is in it.
        ShapeSizeDataViewModel.SingleShapeCollection.RemoveCollectionChanged(OnSingleShapeCollectionChanged);
        OnSingleShapeCollectionChanged(null, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, ShapeSizeDataViewModel.SingleShapeCollection));
    }

    #endregion


    private void OnSingleShapeCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        // The reverse guard: while a drop is modifying SingleShapeItems, data-side changes are not
        // mirrored back into it.
        if (GongSolutions.Wpf.DragDrop.DragDrop.IsModifyCollectionWhileDrop)
        {
            return;
        }
        // Only Add and Remove events that carry item lists are handled. Reset, Replace and Move
        // events leave SingleShapeItems unchanged.
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add when e.NewItems != null:
                foreach (var singleShapeViewModel in e.NewItems.OfType<ISingleShapeDataViewModel>())
                {
                    // Skips shapes that already have a wrapper, so a repeated Add for the same
                    // data view model creates no duplicate.
                    if (!SingleShapeItems.Any(itm => itm.SingleShapeDataViewModel == singleShapeViewModel))
                    {
                        var newItem = new SingleShapeWrapperViewModel(this, singleShapeViewModel);
                        // A SortIndex of 0 is treated as unset and placed after the current items.
                        // For example, with 2 wrappers present it becomes 3.
                        if (newItem.SingleShapeDataViewModel.SortIndex == 0)
                        {
                            newItem.SingleShapeDataViewModel.SortIndex = SingleShapeItems.Count + 1;
                        }
                        SingleShapeItems.Add(newItem);
                    }
                }
                break;
            case NotifyCollectionChangedAction.Remove when e.OldItems != null:
                foreach (var singleShapeViewModel in e.OldItems.OfType<ISingleShapeDataViewModel>())
                {
                    // Removing a shape that has no wrapper is ignored.
                    var toRemove = SingleShapeItems.FirstOrDefault(itm => itm.SingleShapeDataViewModel == singleShapeViewModel);
                    if (toRemove != null)
                    {
                        SingleShapeItems.Remove(toRemove);
                    }
                }
                break;
        }
    }
}
