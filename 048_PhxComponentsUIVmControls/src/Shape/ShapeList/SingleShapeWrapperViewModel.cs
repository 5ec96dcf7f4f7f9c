using System.Linq;
using System.Windows;
using Phx.Components.Business;
using Phx.Components.Infrastructure;
using Phx.Components.Infrastructure.Selectable;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.UI.Dialogs.Pattern.NewSinglePattern;
using Phx.Components.UI.VmControls.Pattern;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.UI.BasicControls.Validation.Rules;

namespace Phx.Components.UI.VmControls.Shape.ShapeList;

/// <summary>
/// ViewModel for a single shape (wrapper around existing ISingleShapeDataViewModel for reuse)
/// </summary>
public class SingleShapeWrapperViewModel : BindingBase, ISelectable
{
    #region Fields
    private bool isRenamingActive;
    private bool isSelected;
    #endregion

    #region ctor
    /// <summary>
    /// Initializes a new instance of the SingleShapeWrapperViewModel class
    /// </summary>
    /// <param name="parentViewModel"></param>
    /// <param name="singleShapeDataViewModel"></param>
    public SingleShapeWrapperViewModel(ShapeSizeWrapperViewModel parentViewModel, ISingleShapeDataViewModel singleShapeDataViewModel)
    {
        ShapeSizeWrapperViewModel = parentViewModel;
        ParentViewModel = parentViewModel.ParentViewModel;
        SingleShapeDataViewModel = singleShapeDataViewModel;
        ShapeGoesRegionCommand = new(OnShapeGoesRegionCommandExecute, OnShapeGoesRegionCommandCanExecute);
        CreateNewPatternForOrderCommand = new(OnCreateNewPatternForOrderCommandExecute) { LabelTranslationKey = "SinglePatternManagement_ShapeGoesToNewPattern" };
        // The label depends on the project kind, in line with OnCreateNewPatternCommandExecute,
        // which opens the design pattern dialog for PatternProcessProcessing projects.
        CreateNewPatternCommand = new(OnCreateNewPatternCommandExecute)
        {
            LabelTranslationKey = false /* other version: singleShapeDataViewModel.SingleShape.PatternProject.ProjectKind == PatternProjectKind.PatternProcessProcessing (no such kind here) */ ? "SinglePatternManagement_ShapeGoesToNewDesignPattern" : "SinglePatternManagement_ShapeGoesToNewPattern"
        };
        RemoveSingleShapeFromSinglePatternCommand = new(OnRemoveSingleShapeFromSinglePatternCommandExecute, OnRemoveSingleShapeFromSinglePatternCommandCanExecute) { LabelTranslationKey = "ShapeListControl_RemoveFromDesignState" };
        RemoveSingleShapeFromFirstSinglePatternCommand = new(OnRemoveSingleShapeFromFirstSinglePatternCommandExecute, OnRemoveSingleShapeFromFirstSinglePatternCommandCanExecute) { LabelTranslationKey = "ShapeListControl_RemovePendingForm" };
    }
    #endregion

    #region RemoveSingleShapeFromSinglePatternCommand
    /// <summary>
    /// The command can run only when there is at least one pending form, so First() in the execute
    /// handler always finds one.
    /// </summary>
    private bool OnRemoveSingleShapeFromFirstSinglePatternCommandCanExecute(object obj)
    {
        return SingleShapeDataViewModel.PendingFormCollection.Any();
    }

    private bool OnRemoveSingleShapeFromSinglePatternCommandCanExecute(ISinglePatternDataViewModel singlePatternDataViewModel)
    {
        return SingleShapeDataViewModel.PendingFormCollection.Any(itm => itm.SinglePatternDataViewModel == singlePatternDataViewModel);
    }

    private void OnRemoveSingleShapeFromFirstSinglePatternCommandExecute()
    {
        RemovePendingFormForSinglePattern(SingleShapeDataViewModel.PendingFormCollection.First().SinglePatternDataViewModel);
    }

    private void RemovePendingFormForSinglePattern(ISinglePatternDataViewModel singlePatternDataViewModel)
    {
        using (var transactionUnit = new TransactionUnit(TransactionId.KeySinglePatternManagementCanChangeSinglePatternsOnAll))
        {
            // Key could change due to sorting, thats why key is set before  removing
            var shapeKey = SingleShapeDataViewModel.Key;
            // Uses ToList() because removing a pending form changes the collection that is being
            // enumerated.
            foreach (var removePendingFormDataViewModel in singlePatternDataViewModel.PendingFormCollection.Where(x => x.SingleShapeKey.Key == shapeKey.Key).ToList())
            {
                ShapeListViewModel.ApplicationService.SinglePatternService.RemoveSingleShapeFromSinglePattern(removePendingFormDataViewModel);
            }
        }
    }

    private void OnRemoveSingleShapeFromSinglePatternCommandExecute(ISinglePatternDataViewModel singlePatternDataViewModel)
    {
        RemovePendingFormForSinglePattern(singlePatternDataViewModel);
    }

    /// <summary>
    /// Gets the remove shape from single shape command which removes single pattern at all
    /// </summary>
    public ActionRibbonCommand RemoveSingleShapeFromFirstSinglePatternCommand { get; }

    /// <summary>
    /// Gets the remove shape from single shape command which removes single pattern at all
    /// </summary>
    public ActionRibbonCommand<ISinglePatternDataViewModel> RemoveSingleShapeFromSinglePatternCommand { get; }
    #endregion

    #region CreateNewPatternCommand
    private void OnCreateNewPatternCommandExecute()
    {
        IOrderDataViewModel order;
        // When the project works with orders, the pattern goes into the first existing order, and
        // that order is never removed.
        if (ParentViewModel.ShapeCollectionViewModel.PatternProjectDataViewModel.PatternCollectionViewModel.PatternCollection.IsWorkingWithOrders)
        {
            order = ParentViewModel.ShapeCollectionViewModel.PatternProjectDataViewModel.PatternCollectionViewModel.OrderCollection.First();
            CreateNewPattern(order);
        }
        else
        {
            // Otherwise a new order is created. It is assumed to be added at the end of
            // OrderCollection, which is why Last() is read right after.
            DependencyInjectionFactory.GetInstance<IApplicationService>().OrderService.CreateNewOrder(ParentViewModel.ShapeCollectionViewModel.PatternProjectDataViewModel.PatternCollectionViewModel);
            order = ParentViewModel.ShapeCollectionViewModel.PatternProjectDataViewModel.PatternCollectionViewModel.OrderCollection.Last();
            if (false /* other version: SingleShapeDataViewModel.SingleShape.PatternProject.ProjectKind == PatternProjectKind.PatternProcessProcessing (no such kind here) */)
            {
                // With true, the new order is removed again if the dialog creates no pattern, so
                // cancelling leaves no empty order behind.
                CreateNewDesignPattern(order, true);
            }
            else
            {
                CreateNewPattern(order, true);
            }

        }
    }

    private void CreateNewPattern(IOrderDataViewModel order, bool removeOrderIfNoPatternWasCreated = false)
    {
        var dialog = DependencyInjectionFactory.GetInstance<INewSinglePatternDialog>();
        dialog.InitForSingleShapePlacement(order, SingleShapeDataViewModel);
        dialog.DoModal(Application.Current.MainWindow);
        // A pattern created in the dialog receives this shape straight away.
        if (dialog.ResultSinglePatternViewModel != null)
        {
            OnShapeGoesRegionCommandExecute(dialog.ResultSinglePatternViewModel);
        }
        else if (dialog.ResultSinglePatternViewModel is null && removeOrderIfNoPatternWasCreated)
        {
            ParentViewModel.ShapeCollectionViewModel.PatternProjectDataViewModel.PatternCollectionViewModel.PatternCollection.RemoveOrder(order.OrderData);
        }
        // Cleanup runs on both outcomes, but not if DoModal or the code before it throws.
        dialog.Cleanup();
    }

    private void CreateNewDesignPattern(IOrderDataViewModel order, bool removeOrderIfNoPatternWasCreated = false)
    {
        var dialog = DependencyInjectionFactory.GetInstance<INewDesignSinglePatternDialog>();
        dialog.InitForSingleShapePlacement(order, SingleShapeDataViewModel);
        dialog.DoModal(Application.Current.MainWindow);
        if (dialog.ResultSinglePatternViewModel != null)
        {
            OnShapeGoesRegionCommandExecute(dialog.ResultSinglePatternViewModel);
        }
        else if (dialog.ResultSinglePatternViewModel is null && removeOrderIfNoPatternWasCreated)
        {
            ParentViewModel.ShapeCollectionViewModel.PatternProjectDataViewModel.PatternCollectionViewModel.PatternCollection.RemoveOrder(order.OrderData);
        }
        dialog.Cleanup();
    }

    private void OnCreateNewPatternForOrderCommandExecute(IOrderDataViewModel order)
    {
        CreateNewPattern(order);
    }

    /// <summary>
    /// Gets the create-new-pattern command
    /// </summary>
    public ActionRibbonCommand<IOrderDataViewModel> CreateNewPatternForOrderCommand { get; }

    /// <summary>
    /// Gets the create-new-pattern command
    /// </summary>
    public ActionRibbonCommand CreateNewPatternCommand { get; }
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
            if (IsSelected != value)
            {
                isSelected = value;
                if (isSelected)
                {
                    // Only selecting a shape updates the parent; deselecting a shape does not
                    // refresh the multi-selection state.
                    ParentViewModel.UpdateMultipleSingleShapesSelected();
                    ParentViewModel.SetIsUnselected();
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
    /// Gets the command which places the single shape on a single pattern
    /// </summary>
    public ActionCommand<ISinglePatternDataViewModel> ShapeGoesRegionCommand { get; }

    /// <summary>
    /// Gets the parent shape size viewmodel
    /// </summary>
    public ShapeSizeWrapperViewModel ShapeSizeWrapperViewModel { get; private set; }

    /// <summary>
    /// Gets the reference to the corresponding SingleShapeDataViewModel
    /// </summary>
    public ISingleShapeDataViewModel SingleShapeDataViewModel { get; }
    #endregion
    #region Public properties for binding
    /// <summary>
    /// Gets a value indicating whether this single shape can be placed on any e.g. empty all over size single pattern
    /// </summary>
    public bool CanPlaceSingleShapeOnAnySinglePattern => ParentViewModel.AllSinglePattern.Any(OnShapeGoesRegionCommandCanExecute);

    /// <summary>
    /// Gets or sets the name of the fabric piece
    /// </summary>
    public string Name
    {
        get => SingleShapeDataViewModel.FabricPieceViewModel.Name;
        set
        {
            // Blank or unchanged names are ignored. Unlike the group name, this setter raises no
            // change notification of its own.
            if (Name != value && !string.IsNullOrWhiteSpace(value))
            {
                var singleShapeDataViewModel = SingleShapeDataViewModel;
                if (singleShapeDataViewModel != null)
                {
                    singleShapeDataViewModel.FabricPieceViewModel.Name = value;
                }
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
            var validator = new Validator();
            validator.AddRule(new DenyEmptyValueRule());
            return validator;
        }
    }

    /// <summary>
    /// Informs WPF that this ViewModel has property changes
    /// </summary>
    public void CallPropertyChanged()
    {
        // CanPlaceSingleShapeOnAnySinglePattern is computed from the parent's pattern list, so
        // callers have to raise this when that list or a pattern's state changes.
        OnPropertyChanged(() => CanPlaceSingleShapeOnAnySinglePattern);
    }

        /// <summary>
        /// Called after a drop has moved the shape into another group, so that later drops compare
        /// against the new group.
        /// </summary>
        public void UpdateShapeSizeAfterMoveAction(ShapeSizeWrapperViewModel shapeSizeWrapperViewModel)
    {
        ShapeSizeWrapperViewModel = shapeSizeWrapperViewModel;
        OnPropertyChanged(() => ShapeSizeWrapperViewModel);
    }

        #endregion

        private bool OnShapeGoesRegionCommandCanExecute(ISinglePatternDataViewModel singlePatternDataViewModel)
    {
        // Placement is blocked while the order's YC view is open, as well as when the pattern
        // refuses placement.
        if (singlePatternDataViewModel.OrderDataViewModel.IsYcViewOpen)
        {
            // in "YC-view"? Placing a shape on a pattern is only possible in "order view" - therefore we need this check to avoid crashes
            return false;
        }
        if (!singlePatternDataViewModel.CanPlaceSingleShapeOnSinglePattern)
        {
            return false;
        }
        return true;
    }

    private void OnShapeGoesRegionCommandExecute(ISinglePatternDataViewModel singlePatternDataViewModel)
    {
       ShapeListViewModel.AddSingleShapeToSinglePattern(SingleShapeDataViewModel, singlePatternDataViewModel);
    }
}
