/*
 * Presents the end point of a main shape line as a grading point and supplies the ribbon commands
 * offered for it. The constructor places the point at the last rasterized position of its line and
 * binds it to the line's table item. The deviation, curve type, key and element data properties
 * all read through that table item. Two command sets are built lazily, one for GKS mode and one
 * for NLS mode. Their execute handlers pass this view model, its grading point or the owning
 * single-shape view model on to helper classes or the single-shape view model. The non-constant
 * can-execute handlers query the shaping business, the current selection or flags of the point and
 * its line.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.GksViews.Common.Helpers;
using Phx.Components.UI.GksViews.Common.Interfaces;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShape;
using Phx.Components.UI.IGksViews.DrawingTools;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Extensions.UI;

namespace Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts;

public sealed class MainShapeLinePointViewModel : GksGradingPointViewModel
{
    /// <summary>
    /// The base constructor receives the grading point taken from the line's table item, so the
    /// line view model must be non-null before the body runs.
    /// </summary>
    public MainShapeLinePointViewModel(GksSingleShapeViewModel gksSingleShapeViewModel, MainShapeLineViewModel mainShapeLineViewModel) : base(gksSingleShapeViewModel, mainShapeLineViewModel.TableItemShapeLineViewModel.TableItemGradingPointViewModel)
    {
        // The point sits at the end of its line. With infos at (0,0), (4,2) and (7,5) it takes
        // (7,5); with no infos, the position the base class set is left unchanged.
        var lastRasterizedSubShapeLineInfo = mainShapeLineViewModel.RasterizedInfos.LastOrDefault();
        if (lastRasterizedSubShapeLineInfo != null)
            AbsolutePositionInCmOrStitches = lastRasterizedSubShapeLineInfo.Position;

        // Must be assigned before the next call, because TableItemShapeLineViewModel and every
        // property that reads through it dereference MainShapeLineViewModel and would throw while
        // it is still null.
        MainShapeLineViewModel = mainShapeLineViewModel;
        GradingPointHelper.InitGradingPoint(this, TableItemShapeLineViewModel.TableItemGradingPointViewModel);
    }

    /// <summary>
    /// Read from the table item on each access, like the other pass-through properties below, so
    /// nothing is cached in this class.
    /// </summary>
    internal Point DeviationOffsetInStitches => TableItemShapeLineViewModel.DeviationPositionInStitches.ToPoint();

    internal Point DeviationPointInCm => TableItemShapeLineViewModel.TargetPositionInCm;

    internal bool IsPointDeviation => TableItemShapeLineViewModel.IsMonitoringDistanceExceed;

    internal MainShapeLineViewModel MainShapeLineViewModel { get; }

    /// <summary>
    /// The only property of this class with a setter; nothing here assigns it, so it stays null
    /// until other code sets it.
    /// </summary>
    internal MainShapeLineViewModelBase NextMainShapeLineViewModel { get; set; }

    internal IShapeElementDataViewModel ShapeElementDataViewModel => TableItemShapeLineViewModel.ShapeElementDataViewModel;

    internal ShapeCurveType ShapeCurveTypeForMainLine => TableItemShapeLineViewModel.ShapeCurveTypeForMainLine;

    /// <summary>
    /// Falls back to the default Key16 instead of throwing when the line has no table item.
    /// </summary>
    internal Key16 TableItemShapeLineKey => TableItemShapeLineViewModel?.Key ?? default;

    internal ITableItemShapeLineViewModel TableItemShapeLineViewModel => MainShapeLineViewModel.TableItemShapeLineViewModel;

    /// <summary>
    /// Iterator method: the commands are built only when the sequence is enumerated, and each
    /// enumeration creates fresh command instances in the order shown.
    /// </summary>
    protected override IEnumerable<ActionRibbonCommand> CreateActionCommands_GKS()
    {
        var newHorizontalDimension = new ActionRibbonCommand(NewHorizontalDimension_Executed, NewtHorizontalDimension_CanExecute);
        ActionRibbonCommandInitializer.InitAsNewHorizontalDimensioningCommand(newHorizontalDimension);
        yield return newHorizontalDimension;

        var newVerticalDimension = new ActionRibbonCommand(NewVerticalDimension_Executed, NewVerticalDimension_CanExecute);
        ActionRibbonCommandInitializer.InitAsNewVerticalDimensioningCommand(newVerticalDimension);
        yield return newVerticalDimension;

        // Null entries are yielded between groups of commands, so any consumer of this sequence
        // must cope with null items.
        yield return null;

        var newHorizontalControlDimension = new ActionRibbonCommand(NewHorizontalControlDimension_Executed, NewHorizontalControlDimension_CanExecute);
        ActionRibbonCommandInitializer.InitAsNewHorizontalControlDimensioningCommand(newHorizontalControlDimension);
        yield return newHorizontalControlDimension;

        var newVerticalControlDimension = new ActionRibbonCommand(NewVerticalControlDimension_Executed, NewVerticalControlDimension_CanExecute);
        ActionRibbonCommandInitializer.InitAsNewVerticalControlDimensioningCommand(newVerticalControlDimension);
        yield return newVerticalControlDimension;

        yield return null;

        var makeSymmetricalCommand = new ActionRibbonCommand(MakeSymmetricalCommand_Executed, MakeSymmetricalCommand_CanExecute);
        ActionRibbonCommandInitializer.InitAsMakeSymmetricalCommand(makeSymmetricalCommand);
        yield return makeSymmetricalCommand;

        var makeTwoPointsSymmetricalCommand = new ActionRibbonCommand(MakeTwoPointsSymmetricalCommand_Executed, MakeTwoPointsSymmetricalCommand_CanExecute);
        ActionRibbonCommandInitializer.InitAsMakeTwoGradingPointsSymmetricalCommand(makeTwoPointsSymmetricalCommand);
        yield return makeTwoPointsSymmetricalCommand;

        var removeSymmetry = new ActionRibbonCommand(RemoveSymmetryCommand_GKS_Executed, RemoveSymmetryCommand_CanExecute);
        ActionRibbonCommandInitializer.InitAsRemoveSymmetryCommand(removeSymmetry);
        yield return removeSymmetry;

        var removeJoinOfPointsCommand = new ActionRibbonCommand(RemoveJoinOfPointsCommand_GKS_Executed, RemoveJoinOfPointsCommand_CanExecute);
        ActionRibbonCommandInitializer.InitAsRemoveJoinOfPointsDrawingToolCommand(removeJoinOfPointsCommand);
        yield return removeJoinOfPointsCommand;

        yield return null;

        // Unlike the other commands, this one gets no ActionRibbonCommandInitializer setup. Its
        // label comes from the translation key set inline, and it can always execute.
        var setYPositionCommands = new ActionRibbonCommand(AllSizesSetYPosition_Executed, canExecuteHandler: _ => AllSizesSetYPosition_CanExecute())
        {
            LabelTranslationKey = "SingleShapeBox_Y_Position_Setzen"
        };

        yield return setYPositionCommands;

        yield return null;

        var deleteCommand = new ActionRibbonCommand(DeleteCommand_Executed, DeleteCommand_CanExecute);
        ActionRibbonCommandInitializer.InitAsEraserCommand(deleteCommand);
        yield return deleteCommand;
    }

    /// <summary>
    /// The NLS set offers only control dimensions, point joins, shape line insertion and deletion,
    /// and its control dimension handlers pass the _NLS drawing tool kinds.
    /// </summary>
    protected override IEnumerable<ActionRibbonCommand> CreateActionCommands_NLS()
    {
        // x dimension
        var newHorizontalControlDimension = new ActionRibbonCommand(NewHorizontalControlDimension_NLS_Executed, NewHorizontalControlDimension_CanExecute);
        ActionRibbonCommandInitializer.InitAsNewHorizontalControlDimensioningCommand(newHorizontalControlDimension);
        yield return newHorizontalControlDimension;

        // y dimension
        var newVerticalControlDimension = new ActionRibbonCommand(NewVerticalControlDimension_NLS_Executed, NewVerticalControlDimension_CanExecute);
        ActionRibbonCommandInitializer.InitAsNewVerticalControlDimensioningCommand(newVerticalControlDimension);
        yield return newVerticalControlDimension;

        yield return null;

        // The two join commands get no can-execute handler, unlike the rest of this set.
        var newJoinPointsHorizontalCommand = new ActionRibbonCommand(NewJoinPointsHorizontal_NLS_DrawingToolCommand_Executed);
        ActionRibbonCommandInitializer.InitAsJoinPointsHorizontalCommand(newJoinPointsHorizontalCommand);
        yield return newJoinPointsHorizontalCommand;

        var newJoinPointsVerticalCommand = new ActionRibbonCommand(NewJoinPointsVertical_NLS_DrawingToolCommand_Executed);
        ActionRibbonCommandInitializer.InitAsJoinPointsVerticalCommand(newJoinPointsVerticalCommand);
        yield return newJoinPointsVerticalCommand;

        yield return null;

        var removeJoinOfPointsCommand = new ActionRibbonCommand(RemoveJoinOfPointsCommand_NLS_Executed, RemoveJoinOfPointsCommand_CanExecute);
        ActionRibbonCommandInitializer.InitAsRemoveJoinOfPointsDrawingToolCommand(removeJoinOfPointsCommand);
        yield return removeJoinOfPointsCommand;

        yield return null;

        // Disabled for the completion line; the same flag also decides below whether a delete
        // command is produced at all.
        var insertShapeLineCommand = new ActionRibbonCommand(InsertShapeLine_Executed, canExecuteHandler: _ => !TableItemShapeLineViewModel.IsCompletionLine);
        ActionRibbonCommandInitializer.InitAsInsertShapeLineCommand(insertShapeLineCommand);
        yield return insertShapeLineCommand;

        yield return null;

        // Checked once per enumeration, so if the line later becomes a completion line, the
        // sequence must be enumerated again to drop the command. This delete command has no
        // removability check, unlike DeleteCommand_CanExecute in GKS mode.
        if (!TableItemShapeLineViewModel.IsCompletionLine)
        {
            var deleteCommand = new ActionRibbonCommand(() => ViewModelCommandHelper.DeleteSelectedSingleShapePartsCommandHandler(GksSingleShapeViewModel));
            ActionRibbonCommandInitializer.InitAsEraserCommand(deleteCommand);
            yield return deleteCommand;
        }
    }

    private bool AllSizesSetYPosition_CanExecute() => true;

    private void AllSizesSetYPosition_Executed()
    {
        // Acts on the table item's grading point rather than on this view model.
        GradingPointHelper.SetVerticalReferencePosition(TableItemGradingPointViewModel);
    }

    private bool DeleteCommand_CanExecute(object commandParameter)
    {
        // Null when no shaping business is available, and the next line turns that into false,
        // which keeps the eraser disabled.
        var isRemovable = GksSingleShapeViewModel.GksViewViewModelBase.ShapingBusiness?.GradingPointBusiness.IsRemovable(TableItemGradingPointViewModel);
        return isRemovable ?? false;
    }

    private void DeleteCommand_Executed()
    {
        ViewModelCommandHelper.DeleteSelectedSingleShapePartsCommandHandler(GksSingleShapeViewModel);
    }

    private void InsertShapeLine_Executed()
    {
        GksSingleShapeViewModel.InsertShapeLine(TableItemShapeLineViewModel);
    }

    private bool MakeSymmetricalCommand_CanExecute(object commandParameter)
    {
        // A missing shaping business makes the command unavailable rather than throwing.
        var canBeMirrored = GksSingleShapeViewModel.GksViewViewModelBase
            .ShapingBusiness?.GradingPointBusiness
            .CanBeMirrored(TableItemGradingPointViewModel);

        return canBeMirrored ?? false;
    }

    private void MakeSymmetricalCommand_Executed()
    {
        ViewModelCommandHelper.MakeSymmetricalCommandHandler(GksSingleShapeViewModel.GksViewViewModelBase.DrawingToolsController, TableItemGradingPointViewModel);
    }

    /// <summary>
    /// Offered only while the grading point is not already mirrored on the vertical origin axis.
    /// </summary>
    private bool MakeTwoPointsSymmetricalCommand_CanExecute(object commandParameter) => !TableItemGradingPointViewModel.IsMirroredOnVerticalOriginAxis;

    private void MakeTwoPointsSymmetricalCommand_Executed()
    {
        // Passes this view model rather than its grading point, unlike the single-point symmetry
        // command.
        ViewModelCommandHelper.MakeTwoPointSymmetricalCommandHandler(GksSingleShapeViewModel.GksViewViewModelBase.DrawingToolsController, this);
    }

    private bool NewHorizontalControlDimension_CanExecute(object commandParameter) => true;

    private void NewHorizontalControlDimension_Executed()
    {
        // This and the other dimension handlers differ only in the DrawingToolKind passed along
        // with this point; GKS and NLS modes use separate kinds.
        ViewModelCommandHelper.SetNewDimensionCommandHandler(
            GksSingleShapeViewModel.GksViewViewModelBase.DrawingToolsController,
            this,
            DrawingToolKind.NewHorizontalControlDimension_GKS);
    }

    private void NewHorizontalControlDimension_NLS_Executed()
    {
        ViewModelCommandHelper.SetNewDimensionCommandHandler(
            GksSingleShapeViewModel.GksViewViewModelBase.DrawingToolsController,
            this,
            DrawingToolKind.NewHorizontalControlDimension_NLS);
    }

    private void NewHorizontalDimension_Executed()
    {
        ViewModelCommandHelper.SetNewDimensionCommandHandler(
            GksSingleShapeViewModel.GksViewViewModelBase.DrawingToolsController,
            this,
            DrawingToolKind.NewHorizontalDimension);
    }

    private void NewJoinPointsHorizontal_NLS_DrawingToolCommand_Executed()
    {
        ViewModelCommandHelper.SetNewJoinPoints_NLS(
            GksSingleShapeViewModel.GksViewViewModelBase.DrawingToolsController,
            this,
            DrawingToolKind.JoinPointsHorizontal_NLS);
    }

    private void NewJoinPointsVertical_NLS_DrawingToolCommand_Executed()
    {
        ViewModelCommandHelper.SetNewJoinPoints_NLS(
            GksSingleShapeViewModel.GksViewViewModelBase.DrawingToolsController,
            this,
            DrawingToolKind.JoinPointsVertical_NLS);
    }

    private bool NewtHorizontalDimension_CanExecute(object commandParameter) => true;

    private bool NewVerticalControlDimension_CanExecute(object commandParameter) => true;

    private void NewVerticalControlDimension_Executed()
    {
        ViewModelCommandHelper.SetNewDimensionCommandHandler(
            GksSingleShapeViewModel.GksViewViewModelBase.DrawingToolsController,
            this,
            DrawingToolKind.NewVerticalControlDimension_GKS);
    }

    private void NewVerticalControlDimension_NLS_Executed()
    {
        ViewModelCommandHelper.SetNewDimensionCommandHandler(
            GksSingleShapeViewModel.GksViewViewModelBase.DrawingToolsController,
            this,
            DrawingToolKind.NewVerticalControlDimension_NLS);
    }

    private bool NewVerticalDimension_CanExecute(object commandParameter) => true;

    private void NewVerticalDimension_Executed()
    {
        ViewModelCommandHelper.SetNewDimensionCommandHandler(
            GksSingleShapeViewModel.GksViewViewModelBase.DrawingToolsController,
            this,
            DrawingToolKind.NewVerticalDimension);
    }

    private bool RemoveJoinOfPointsCommand_CanExecute(object commandParameter)
    {
        // The selection is materialized once so it can be counted and then searched.
        var selectedGradingPointViewModels = ViewModelCommandHelper.GetSelectedGradingPointsOfSingleShape(GksSingleShapeViewModel).ToList();


        // With zero or one selected point, the answer comes from this point alone. For example,
        // when only this point is selected, the command is enabled if it has a position
        // dependency.
        if (selectedGradingPointViewModels.Count <= 1)
            return TableItemGradingPointViewModel.HasPositionDependency;

        //return all points are no longer position dependend and there's no sense in trying to remove the join that isn't possible
        return selectedGradingPointViewModels.Any(p => p.HasPositionDependency);
    }

    private void RemoveJoinOfPointsCommand_GKS_Executed()
    {
        ViewModelCommandHelper.RemoveJoinOfSelectedGradingPointsInSingleShape_GKS(GksSingleShapeViewModel);
    }

    private void RemoveJoinOfPointsCommand_NLS_Executed()
    {
        // NLS mode uses the same removal handler as GKS mode.
        ViewModelCommandHelper.RemoveJoinOfSelectedGradingPointsInSingleShape_GKS(GksSingleShapeViewModel);
    }

    private bool RemoveSymmetryCommand_CanExecute(object commandParameter)
    {
        var selectedGradingPointViewModels = ViewModelCommandHelper.GetSelectedGradingPointsOfSingleShape(GksSingleShapeViewModel).ToList();
        // An empty selection disables the command. Otherwise one point mirrored on either axis is
        // enough; for example, three selected points with one on the optional axis enable it.
        if (!selectedGradingPointViewModels.Any())
            return false;

        return selectedGradingPointViewModels.Any(gradingPoint => gradingPoint.IsMirroredOnOptionalAxis || gradingPoint.IsMirroredOnVerticalOriginAxis);
    }

    private void RemoveSymmetryCommand_GKS_Executed()
    {
        ViewModelCommandHelper.RemoveSymmetryOfSelectedGradingPointsInSingleShape(GksSingleShapeViewModel);
    }
}
