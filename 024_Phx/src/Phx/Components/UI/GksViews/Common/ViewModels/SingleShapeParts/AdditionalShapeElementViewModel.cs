/*
 * Represents one additional shape element of a single-shape view as a selectable part: it holds
 * the element's data view model and the main shape line points, and offers ribbon commands for
 * them. The constructor stores both inputs, subscribes to the data view model's change events and
 * then works out MovingFixedDirectionType, the axes along which the element is held when moved;
 * Cleanup removes those subscriptions. Two command lists are built, one for GKS mode and a longer
 * one for NLS mode that adds mirrored duplication, locking and control dimensions. Most command
 * handlers open a TransactionUnit and then call the fabric piece business of the current shaping
 * business, choosing the method by whether that business is IShapingLineShape or IShapingGrading.
 */
using System.Windows;
using ActiproSoftware.Windows.Controls.Ribbon.Input;
using Phx.Components.Business;
using Phx.Components.Business.SelectionService;
using Phx.Components.Business.UndoRedo;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.GksViews.Common.Interfaces;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement.ShapeElementAnchor;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FabricPiece;
using Phx.DependencyInjection;

namespace Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts;

/// <summary>
/// Provides the Viewmodel interface for Gks single shape elements.
/// </summary>
public class AdditionalShapeElementViewModel : SingleShapePartViewModel
{
    #region public Constructor

    /// <summary>
    /// Initializes a new instance of the <see cref="AdditionalShapeElementViewModel"/> class.
    /// </summary>
    public AdditionalShapeElementViewModel(GksSingleShapeViewModel gksSingleShapeViewModel, IEnumerable<MainShapeLinePointViewModel> mainShapeLinePointViewModels, IShapeElementDataViewModel shapeElementDataViewModel)
        : base(gksSingleShapeViewModel)
    {
        // Both properties must be set before the two calls below, since AttachEvents and
        // RefreshMovingFixedDirectionType read them.
        MainShapeLinePointViewModels = mainShapeLinePointViewModels;
        ShapeElementDataViewModel    = shapeElementDataViewModel;

        AttachEvents();
        // Within this class the direction type is computed here; the IsLocked change handler sets
        // an update flag on the single shape view model instead of calling this again.
        RefreshMovingFixedDirectionType();
    }

    #endregion public Constructor

    #region public properties

    /// <summary>Gets the shape element viewmodel data.</summary>
    /// <value>The shape element viewmodel data.</value>
    public IShapeElementDataViewModel ShapeElementDataViewModel { get; }

    /// <summary>Gets the index of the z.</summary>
    /// <value>The index of the z.</value>
    public int ZIndex
    {
        // Read through on each access, so it follows the data view model's current ZIndex rather
        // than a stored copy.
        get { return ShapeElementDataViewModel.ZIndex; }
    }

    #endregion public properties

    #region internal properties

    /// <summary>Gets the main shape line point viewmodels.</summary>
    /// <value>The main shape line point viewmodels.</value>
    internal IEnumerable<MainShapeLinePointViewModel> MainShapeLinePointViewModels { get; }

    /// <summary>Gets or sets the fixed direction type of the moving.</summary>
    internal FixedDirectionType MovingFixedDirectionType { get; set; }

    /// <summary>Gets the tool window manager manager service.</summary>
    /// <value>The tool window manager manager service.</value>
    internal IToolWindowManagerService ToolWindowManagerService
    {
        // Resolved from the dependency injection container on every access rather than stored, so
        // whichever application service is registered at that moment is used.
        get { return DependencyInjectionFactory.GetInstance<IApplicationService>().ToolWindowManagerService; }
    }
    #endregion internal properties

    #region public methods

    /// <summary>Cleanups this instance.</summary>
    public override void Cleanup()
    {
        // Detaches the same two handlers added in AttachEvents, so the data view models stop
        // calling into this instance; base cleanup runs afterwards.
        ShapeElementDataViewModel.ShapeElementFillOptionsViewModel.ItemChanged -= FillOptionsViewModelOnItemChanged;
        ShapeElementDataViewModel.ItemChanged                                  -= ShapeElementDataViewModelOnItemChanged;

        base.Cleanup();
    }

    #endregion public methods

    #region internal methods

    /// <summary>Creates the action commands when in GKS mode.</summary>
    /// <returns></returns>
    protected override IEnumerable<ActionRibbonCommand> CreateActionCommands_GKS()
    {
        // ShapeElement
        var shapeElementCommand = new ActionRibbonCommand(DuplicateShapeElement_Executed);
        // Each command is created with its execute handler and then configured by the initializer
        // before being yielded; the sequence is an iterator, so commands are built only when a
        // caller enumerates it.
        ActionRibbonCommandInitializer.InitAsDuplicateShapeElementCommand(shapeElementCommand);
        yield return shapeElementCommand;

        shapeElementCommand = new ActionRibbonCommand(CopyShapeElement_Executed);
        ActionRibbonCommandInitializer.InitAsCopyShapeElementCommand(shapeElementCommand);
        yield return shapeElementCommand;

        // Null entries are yielded between groups of commands, so callers of this sequence must
        // accept null items.
        yield return null;

        shapeElementCommand = new ActionRibbonCommand(MirrorShapeElementHorizontal_Executed);
        ActionRibbonCommandInitializer.InitAsMirrorShapeElementHorizontalCommand(shapeElementCommand);
        yield return shapeElementCommand;

        shapeElementCommand = new ActionRibbonCommand(MirrorShapeElementVertical_Executed);
        ActionRibbonCommandInitializer.InitAsMirrorShapeElementVerticalCommand(shapeElementCommand);
        yield return shapeElementCommand;

        shapeElementCommand = new ActionRibbonCommand(RemoveShapeElement_Executed);
        ActionRibbonCommandInitializer.InitAsRemoveShapeElementCommand(shapeElementCommand);
        yield return shapeElementCommand;

        yield return null;

        // The properties command is the one in this list with a can-execute callback, which also
        // reports whether the property tool window is open.
        var itemPropertiesViewCommand = new ActionRibbonCommand(ShapeElementProperties_Executed, ShapeElementProperties_CanExecute);
        ActionRibbonCommandInitializer.InitAsShapeElementPropertiesCommand(itemPropertiesViewCommand);
        yield return itemPropertiesViewCommand;
    }

    /// <summary>Creates the action commands when in NLS mode.</summary>
    /// <returns></returns>
    protected override IEnumerable<ActionRibbonCommand> CreateActionCommands_NLS()
    {
        // ShapeElement
        var shapeElementCommand = new ActionRibbonCommand(DuplicateShapeElement_Executed);
        ActionRibbonCommandInitializer.InitAsDuplicateShapeElementCommand(shapeElementCommand);
        yield return shapeElementCommand;

        shapeElementCommand = new ActionRibbonCommand(DuplicateMirroredModeShapeElement_Executed);
        // Present in NLS mode alone: duplicates through the line-shape business's mirrored
        // variant.
        ActionRibbonCommandInitializer.InitAsDuplicateMirroredModeShapeElementCommand(shapeElementCommand);
        yield return shapeElementCommand;

        shapeElementCommand = new ActionRibbonCommand(CopyShapeElement_Executed);
        ActionRibbonCommandInitializer.InitAsCopyShapeElementCommand(shapeElementCommand);
        yield return shapeElementCommand;

        yield return null;

        shapeElementCommand = new ActionRibbonCommand(MirrorShapeElementHorizontal_Executed);
        ActionRibbonCommandInitializer.InitAsMirrorShapeElementHorizontalCommand(shapeElementCommand);
        yield return shapeElementCommand;

        shapeElementCommand = new ActionRibbonCommand(MirrorShapeElementVertical_Executed);
        ActionRibbonCommandInitializer.InitAsMirrorShapeElementVerticalCommand(shapeElementCommand);
        yield return shapeElementCommand;

        // Toggles the lock flag directly on the data view model, with no TransactionUnit; the
        // can-execute callback copies IsLocked into the checkable command parameter.
        shapeElementCommand = new ActionRibbonCommand(() => { ShapeElementDataViewModel.IsLocked = !ShapeElementDataViewModel.IsLocked; }, ShapeElementIsLocked_CanExecute);
        ActionRibbonCommandInitializer.InitAsIsLockedShapeElementCommand(shapeElementCommand);
        yield return shapeElementCommand;

        shapeElementCommand = new ActionRibbonCommand(RemoveShapeElement_Executed);
        ActionRibbonCommandInitializer.InitAsRemoveShapeElementCommand(shapeElementCommand);
        yield return shapeElementCommand;

        yield return null;

        // control dimensions
        shapeElementCommand = new ActionRibbonCommand(CreateVerticalControlDimensionsOfShapeElement_Executed);
        // The control dimension commands pass the main shape line points and the origin mark's
        // grading point to the single shape view model, which builds the dimensions.
        ActionRibbonCommandInitializer.InitAsCreateVerticalControlDimensionsOfShapeElementCommand(shapeElementCommand);
        yield return shapeElementCommand;

        shapeElementCommand = new ActionRibbonCommand(CreateHorizontalControlDimensionsOfShapeElement_Executed);
        ActionRibbonCommandInitializer.InitAsCreateHorizontalControlDimensionsOfShapeElementCommand(shapeElementCommand);
        yield return shapeElementCommand;

        // Deleting control dimensions uses a handler of the single shape view model itself rather
        // than one of this class.
        shapeElementCommand = new ActionRibbonCommand(GksSingleShapeViewModel.DeleteAllControlDimensionsOfThisShapeElement_Executed);
        ActionRibbonCommandInitializer.InitAsDeleteAllControlDimensionsOfThisShapeElementCommand(shapeElementCommand);
        yield return shapeElementCommand;

        yield return null;

        var itemPropertiesViewCommand = new ActionRibbonCommand(ShapeElementProperties_Executed, ShapeElementProperties_CanExecute);
        ActionRibbonCommandInitializer.InitAsShapeElementPropertiesCommand(itemPropertiesViewCommand);
        yield return itemPropertiesViewCommand;
    }

    #endregion internal methods

    #region private methods

    /// <summary>Attaches the events.</summary>
    private void AttachEvents()
    {
        // With no data view model, no handlers are attached.
        if (ShapeElementDataViewModel is null)
        {
            return;
        }

        ShapeElementDataViewModel.ShapeElementFillOptionsViewModel.ItemChanged += FillOptionsViewModelOnItemChanged;
        ShapeElementDataViewModel.ItemChanged                                  += ShapeElementDataViewModelOnItemChanged;
    }

    /// <summary>Copies the shape element.</summary>
    private void CopyShapeElement_Executed()
    {
        // Copying needs the fabric piece key as well as the element key; without a fabric piece
        // nothing is placed on the clipboard.
        var fabricPieceViewModel = GksSingleShapeViewModel.SingleShapeDataViewModel.FabricPieceViewModel;
        if (fabricPieceViewModel is not null)
        {
            new ClipboardDataShapeElement()
                {
                    FabricPieceKey  = fabricPieceViewModel.Key,
                    ShapeElementKey = ShapeElementDataViewModel.Key
                }.CopyToClipboard();
        }
    }

    /// <summary>Creates the horizontal control dimensions Executed.</summary>
    private void CreateHorizontalControlDimensionsOfShapeElement_Executed()
    {
        // The line points are turned into a list before being handed over, together with the
        // grading point of the element's origin mark.
        GksSingleShapeViewModel.CreateHorizontalControlDimensionsOfShapeElement(MainShapeLinePointViewModels.ToList(),
                                                                                ShapeElementDataViewModel.OriginShapeMarkPointViewModel.TableItemGradingPointViewModel);
    }

    /// <summary>Creates the vertical control dimensions Executed.</summary>
    private void CreateVerticalControlDimensionsOfShapeElement_Executed()
    {
        GksSingleShapeViewModel.CreateVerticalControlDimensionsOfShapeElement(MainShapeLinePointViewModels.ToList(),
                                                                              ShapeElementDataViewModel.OriginShapeMarkPointViewModel.TableItemGradingPointViewModel);
    }

    /// <summary>Duplicates the mirrored mode shape element.</summary>
    private void DuplicateMirroredModeShapeElement_Executed()
    {
        // The using declaration keeps the transaction open until the method returns, so the
        // business call below runs inside it.
        using var transaction = new TransactionUnit(TransactionId.FabricPieceDuplicateShapeElement, true);

        // If the shaping business is not a line-shape business, the transaction is opened and
        // disposed with no change made.
        if (GksSingleShapeViewModel.GksViewViewModelBase.ShapingBusiness is IShapingLineShape shapingLineShapeBusiness)
        {
            shapingLineShapeBusiness.FabricPieceBusiness.DuplicateShapeElementMirrored(ShapeElementDataViewModel);
        }
    }

    /// <summary>Duplicates the shape element.</summary>
    private void DuplicateShapeElement_Executed()
    {
        using var transaction = new TransactionUnit(TransactionId.FabricPieceDuplicateShapeElement, true);

        // Both type checks run independently: a grading business duplicates with a
        // Position<double>.Empty offset, a line-shape business with Position<int>.Empty, and a
        // business implementing both interfaces gets both calls.
        if (GksSingleShapeViewModel.GksViewViewModelBase.ShapingBusiness is IShapingGrading shapingGradingBusiness)
        {
            _ = shapingGradingBusiness.FabricPieceBusiness.DuplicateShapeElement(ShapeElementDataViewModel, Position<double>.Empty, ShapeElementDataViewModel.SingleShapeDataViewModel.FabricPieceViewModel);
        }

        if (GksSingleShapeViewModel.GksViewViewModelBase.ShapingBusiness is IShapingLineShape shapingLineShapeBusiness)
        {
            _ = shapingLineShapeBusiness.FabricPieceBusiness.DuplicateShapeElement(ShapeElementDataViewModel, Position<int>.Empty, ShapeElementDataViewModel.SingleShapeDataViewModel.FabricPieceViewModel);
        }
    }

    /// <summary>Fills the options viewmodel on item changed.</summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="EventArgs{ShapeElementFillOptionsRefProperties}"/> instance containing the event data.</param>
    private void FillOptionsViewModelOnItemChanged(object sender, EventArgs<ShapeElementFillOptionsRefProperties> e)
    {
        if (false /* other version: e.Argument == ShapeElementFillOptionsRefProperties.MirrorMode (ShapeElementFillOptionsRefProperties holds no MirrorMode) */)
        {
            GksSingleShapeViewModel.CreateAdditionalShapeElementViewModels();
        }
    }

    /// <summary>Gets the origin point dependency to origin point of base shape element.</summary>
    /// <returns></returns>
    private GradingPointDependencyOrientation? GetOriginPointDependencyToOriginPointOfBaseShapeElement()
    {
        // Starts from the origin mark's grading point; without a position dependency the method
        // returns null.
        var tableItemGradingPointViewModel = ShapeElementDataViewModel.OriginShapeMarkPointViewModel.TableItemGradingPointViewModel;

        if (tableItemGradingPointViewModel.HasPositionDependency)
        {
            // The base element's origin mark is the first
            // OriginShapeMarkViewModelOfBaseShapeElement among the single shape's origin marks; if
            // there is none the result is null.
            var originBaseElementShapeMarkViewModel = GksSingleShapeViewModel.OriginShapeMarkViewModels.OfType<OriginShapeMarkViewModelOfBaseShapeElement>().FirstOrDefault();
            if (originBaseElementShapeMarkViewModel is not null)
            {
                // Keeps the dependencies whose KindPositionGradingPoint equals the key of the base
                // origin mark's grading point, that is, those linking this origin to the base
                // origin.
                var dependencies = tableItemGradingPointViewModel.GradingPointDependenciesCollection.Where(m => m.KindPositionGradingPoint.Equals(originBaseElementShapeMarkViewModel
                                                                                                                                                      .TableItemGradingPointViewModel.Key))
                                                                  .ToList();

                // Merges the matched orientations: any OnBothAxis wins at once, otherwise a
                // horizontal and a vertical entry combine to OnBothAxis. Example: entries
                // {OnHorizontalAxis, OnVerticalAxis} return OnBothAxis, while {OnVerticalAxis}
                // alone returns OnVerticalAxis.
                if (dependencies.Any())
                {
                    // direction point has a combination with horizontal and vertical (or both)
                    if (dependencies.Any(m => m.Orientation == GradingPointDependencyOrientation.OnBothAxis))
                    {
                        return GradingPointDependencyOrientation.OnBothAxis;
                    }

                    // Horizontal and vertical are collected separately so the two can be combined
                    // below.
                    var hasVertical = dependencies.Any(m => m.Orientation == GradingPointDependencyOrientation.OnVerticalAxis);
                    var hasHorizontal = dependencies.Any(m => m.Orientation == GradingPointDependencyOrientation.OnHorizontalAxis);

                    if (hasHorizontal && hasVertical)
                    {
                        return GradingPointDependencyOrientation.OnBothAxis;
                    }

                    if (hasHorizontal)
                    {
                        return GradingPointDependencyOrientation.OnHorizontalAxis;
                    }

                    if (hasVertical)
                    {
                        return GradingPointDependencyOrientation.OnVerticalAxis;
                    }
                }
            }
        }

        // Reached when there is no dependency, no base origin mark, no matching entry, or only
        // matches with some other orientation.
        return null;
    }

    /// <summary>Mirrors the 1 shape element horizontal Executed.</summary>
    private void MirrorShapeElementHorizontal_Executed()
    {
        // Same dispatch as duplication: the line-shape business uses its ForLineShape variant and
        // the grading business the plain one, each inside this transaction.
        using var transaction = new TransactionUnit(TransactionId.FabricPieceMirrorShapeElementHorizontal, true);

        if (GksSingleShapeViewModel.GksViewViewModelBase.ShapingBusiness is IShapingLineShape shapingLineShapeBusiness)
        {
            shapingLineShapeBusiness.FabricPieceBusiness.MirrorShapeElementHorizontalForLineShape(ShapeElementDataViewModel);
        }

        if (GksSingleShapeViewModel.GksViewViewModelBase.ShapingBusiness is IShapingGrading shapingGradingBusiness)
        {
            shapingGradingBusiness.FabricPieceBusiness.MirrorShapeElementHorizontal(ShapeElementDataViewModel);
        }
    }

    /// <summary>Mirrors the 1 shape element vertical Executed.</summary>
    private void MirrorShapeElementVertical_Executed()
    {
        // Vertical counterpart of the horizontal mirror, with its own transaction id.
        using var transaction = new TransactionUnit(TransactionId.FabricPieceMirrorShapeElementVertical, true);

        if (GksSingleShapeViewModel.GksViewViewModelBase.ShapingBusiness is IShapingLineShape shapingLineShapeBusiness)
        {
            shapingLineShapeBusiness.FabricPieceBusiness.MirrorShapeElementVerticalForLineShape(ShapeElementDataViewModel);
        }

        if (GksSingleShapeViewModel.GksViewViewModelBase.ShapingBusiness is IShapingGrading shapingGradingBusiness)
        {
            shapingGradingBusiness.FabricPieceBusiness.MirrorShapeElementVertical(ShapeElementDataViewModel);
        }
    }


    /// <summary>Refreshes the fixed direction type of the moving.</summary>
    private void RefreshMovingFixedDirectionType()
    {
        // A locked element is held in both axes and nothing else is checked.
        if (ShapeElementDataViewModel.IsLocked)
        {
            MovingFixedDirectionType = FixedDirectionType.Xy;
            return;
        }

        // Free movement is the default; it remains for a line-shape business and whenever no rule
        // below applies.
        MovingFixedDirectionType = FixedDirectionType.None;

        // The rules about grouping, point directions and origin dependencies below are skipped for
        // a line-shape business.
        if (GksSingleShapeViewModel.GksViewViewModelBase.ShapingBusiness is IShapingLineShape)
        {
            return;
        }

        var mainShapeLinePoints = MainShapeLinePointViewModels.ToList();
        // If any main line point's grading point is grouped, the element is held in both axes.
        if (mainShapeLinePoints.Any(m => m.TableItemGradingPointViewModel.IsGrouped))
        {
            MovingFixedDirectionType = FixedDirectionType.Xy;
            return;
        }

        // Likewise when any main line point is itself fixed in both axes.
        if (mainShapeLinePoints.Any(mainShapeLineViewModel => mainShapeLineViewModel.FixedDirectionTypeOfPoint.Equals(FixedDirectionType.Xy)))
        {
            MovingFixedDirectionType = FixedDirectionType.Xy;
            return;
        }

        // The origin dependency is computed once and reused by the checks below.
        var originDependencyOrientation = GetOriginPointDependencyToOriginPointOfBaseShapeElement();
        if (originDependencyOrientation is not null && originDependencyOrientation.Equals(GradingPointDependencyOrientation.OnBothAxis))
        {
            MovingFixedDirectionType = FixedDirectionType.Xy;
            return;
        }

        var fixedDirectionHorizontal = mainShapeLinePoints.Any(gradingPoint => gradingPoint.FixedDirectionTypeOfPoint.Equals(FixedDirectionType.X));
        // A dependency on the vertical axis counts as fixing the horizontal direction; further
        // down, one on the horizontal axis fixes the vertical direction.
        if (!fixedDirectionHorizontal && originDependencyOrientation is not null && originDependencyOrientation.Equals(GradingPointDependencyOrientation.OnVerticalAxis))
        {
            fixedDirectionHorizontal = true;
        }

        var fixedDirectionVertical = false;
        foreach (var mainShapeLinePointViewModel in mainShapeLinePoints)
        {
            if (mainShapeLinePointViewModel.FixedDirectionTypeOfPoint.Equals(FixedDirectionType.Y))
            {
                fixedDirectionVertical = true;
                break;
            }
        }

        if (!fixedDirectionVertical && originDependencyOrientation is not null && originDependencyOrientation.Equals(GradingPointDependencyOrientation.OnHorizontalAxis))
        {
            fixedDirectionVertical = true;
        }

        // Combines the two flags: both give Xy, horizontal alone gives X, vertical alone gives Y,
        // neither leaves None. Example: a point fixed in X plus an OnHorizontalAxis origin
        // dependency set both flags, giving Xy; no fixed points and an OnVerticalAxis dependency
        // set only the horizontal flag, giving X.
        if (fixedDirectionHorizontal)
        {
            MovingFixedDirectionType = fixedDirectionVertical ? FixedDirectionType.Xy : FixedDirectionType.X;
        }
        else if (fixedDirectionVertical)
        {
            MovingFixedDirectionType = FixedDirectionType.Y;
        }
    }

    /// <summary>Removes the shape element viewmodel.</summary>
    private void RemoveShapeElement_Executed()
    {
        using var transaction = new TransactionUnit(TransactionId.FabricPieceRemoveShapeElement, true);

        // Unlike the other handlers, this calls FabricPieceBusiness on the shaping business
        // without first testing which interface it implements.
        GksSingleShapeViewModel.GksViewViewModelBase.ShapingBusiness.FabricPieceBusiness.RemoveShapeElement(ShapeElementDataViewModel);
    }

    /// <summary>Shapes the element data viewmodel on item changed.</summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="EventArgs{ShapeElementProperties}"/> instance containing the event data.</param>
    private void ShapeElementDataViewModelOnItemChanged(object sender, EventArgs<ShapeElementProperties> e)
    {
        switch (e.Argument)
        {
            case ShapeElementProperties.IsLocked:
                // Adds the ShapeElements flag with a bitwise OR, keeping any update kinds already
                // requested on the single shape view model.
                GksSingleShapeViewModel.UpdateKindAfterTransaction |= UpdateKindAfterTransaction.ShapeElements;
                break;

            // case ShapeElementProperties.AllPoints: (other version: ShapeElementProperties holds no AllPoints)
                // RefreshMovingFixedDirectionType();
                // break;
        }
    }

    /// <summary>Determines whether the lock state command can be executed and updates its checked state.</summary>
    /// <param name="obj">The object.</param>
    /// <returns>
    ///   Always <c>true</c>.
    /// </returns>
    private bool ShapeElementIsLocked_CanExecute(object obj)
    {
        // Without a checkable parameter the command is just reported as executable.
        if (obj is not ICheckableCommandParameter commandParameter)
        {
            return true;
        }

        // The checked state is cleared and then set from IsLocked, and the parameter is marked
        // handled; the command stays executable either way.
        commandParameter.IsChecked = false;
        commandParameter.IsChecked = ShapeElementDataViewModel.IsLocked;
        commandParameter.Handled   = true;
        return true;
    }

    /// <summary>Determines whether this instance [can execute shape element properties] the specified object.</summary>
    /// <param name="obj">The object.</param>
    /// <returns>
    ///   <c>true</c> if this instance [can execute shape element properties] the specified object; otherwise, <c>false</c>.
    /// </returns>
    private bool ShapeElementProperties_CanExecute(object obj)
    {
        if (obj is not ICheckableCommandParameter commandParameter)
        {
            return true;
        }

        commandParameter.IsChecked = false;
        // A missing property tool window view model compares unequal to true through the
        // null-conditional access, so the button shows unchecked.
        commandParameter.IsChecked = ToolWindowManagerService.ToolWindowShapeElementPropertyViewModel?.IsOpen == true;
        commandParameter.Handled   = true;
        return true;
    }

    private void ShapeElementProperties_Executed()
    {
        // Opens the shape element property tool window; the can-execute callback above reports its
        // open state back to the ribbon.
        ToolWindowManagerService.ToolWindowShapeElementPropertyViewModel.Show();
    }

    #endregion private methods
}
