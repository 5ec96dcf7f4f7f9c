/*
 * Implements the command handlers of the pattern view model: loading a reference image, mirroring,
 * repositioning and adding fabric pieces, reordering shape sizes and choosing the base one,
 * removing grading points from groups, opening dialogs and views, and toggling display flags. Most
 * handlers read the current selection from MixedItems or the selection service, then apply the
 * change through the shaping business layer or an application service. Data changes are wrapped in
 * a TransactionUnit, so the whole change belongs to one transaction. Toggle CanExecute handlers do
 * not disable anything; they copy a display flag into the command parameter so the button shows
 * its checked state. Services and dialogs are resolved from DependencyInjectionFactory on each
 * call.
 */
using ActiproSoftware.Windows.Controls.Ribbon.Input;
using GongSolutions.Wpf.DragDrop;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Picture;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.Tables.Segment;
using Phx.Components.Data.PatternData.Tables.Segment.ShapeElementSegment;
using Phx.Components.Data.PatternData.Tables.Segment.ShapeLineSegment;
using Phx.Components.Infrastructure;
using Phx.Components.Infrastructure.Selectable;
using Phx.Components.Infrastructure.Selectable.Interfaces;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Buttons;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.Dialogs.Shape.ImportImage;
using Phx.Components.UI.Dialogs.Shape.RegradingSize;
using Phx.Components.UI.GksViews.Common.DrawingTools;
using Phx.Components.UI.GksViews.Common.Interfaces;
using Phx.Components.UI.GksViews.Common.Selection;
using Phx.Components.UI.GksViews.Common.ViewModels.FabricPiece;
using Phx.Components.UI.GksViews.Common.ViewModels.ReferenceImage;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.PictureCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Components.ViewModelFactory.ShapeSizeDisplay;
using Phx.Extensions;
using Phx.Extensions.ClassicTypes;
using Phx.Extensions.Data.PatternData.ShapeCollection;
using Phx.Extensions.Data.PatternData.UI.Dialogs.Shape.ImportImage;
using Phx.Extensions.Data.PatternData.UI.TransferService.PasteSize;
using Phx.Extensions.EnumExtension;
using Phx.Extensions.UI;
using Phx.Extensions.ViewModelFactory.Base.Table.TableViewModel.TableItem;
using Phx.Extensions.Wpf;
using Phx.Extensions.Wpf.UI.Interfaces;
using System;
using System.Linq;
using System.Windows;

namespace Phx.Components.UI.GksViews.Common.ViewModels;

public abstract partial class GksViewViewModelBase : ViewModelBase, IEventAggregatorConsumer<GksTemplateChangeMessage>, IEventAggregatorConsumer<TransactionChangedMessage>, IFocuslessKeyboardEventReceiver, IHotkeyConfigurationGksViewViewModel, IHotKeyMouseOverClient
{
    /// <summary>
    /// Adds a background image to the selected shape size in four stages: pick a file, let the
    /// import dialog collect settings, register the file in the image pool, then add a table row.
    /// It returns early with nothing added when no file is chosen, the dialog is cancelled, or the
    /// pool does not accept the file.
    /// </summary>
    private void LoadReferenceImageCommand_Executed()
    {
        if (!LoadImageFileDialog(out var fileName))
        {
            return;
        }

        var importImageDialog = DependencyInjectionFactory.GetInstance<IImportImageDialog>();
        importImageDialog.Init(ShapeCollectionViewModel.PatternProjectDataViewModel, fileName);
        importImageDialog.DoModal(Application.Current.MainWindow, false);
        if (importImageDialog.ExitState == DialogExitState.Cancel)
        {
            return;
        }

        var result = importImageDialog.GetDialogResult();

        // The new row stores only the pool key, so the file must be in the pool before the row is
        // built.
        if (!ShapeCollection.ImagePool.AddImage(fileName, out var imagePoolKey))
        {
            return;
        }

        // First throws if no shape size has the selected id. The image goes only to the currently
        // selected size, not to every size.
        var shapeSize = ShapeCollection.ShapeSizes.First(s => s.Id.Equals(ShapeCollection.Grading.SelectedShapeSizeId));

        var newRef = shapeSize.TableBackgroundImage.CreateItem();
        // The row gets a main key not yet used in this size's background image table.
        newRef.Key = shapeSize.TableBackgroundImage.GetNextFreeMainKey();
        newRef.ImageKey = imagePoolKey;
        // The image is placed where the last mouse button action happened in the single shape
        // host.
        newRef.Position = DrawingToolsController.SingleShapeVisualHostPositionMouseButtonActioned.ToPosition();
        if (result.UseStitchDensity)
        {
            if (result.CreateNewStitchDensity)
            {
                var newStitchDensity =
                    ShapeCollectionViewModel.GradingDataViewModel.TableStitchDensityViewModel.CreateItem();
                newStitchDensity.Description = result.NewStitchDensityDescription;
                newStitchDensity.Needles = result.NewStitchDensityWidth;
                newStitchDensity.Rows = result.NewStitchDensityHeight;
                ShapeCollectionViewModel.GradingDataViewModel.TableStitchDensityViewModel.AddItem(newStitchDensity);
                result.StitchDensityKey = newStitchDensity.Key;
            }

            newRef.StitchDensityKey = result.StitchDensityKey;
        }

        // Only adding the image row runs inside this transaction. A stitch density created above
        // was added before the transaction was opened.
        using (new TransactionUnit(TransactionId.GlobalTransaction, true))
        {
            shapeSize.TableBackgroundImage.Add(newRef);
        }

        // Background images are switched on so the new reference image is visible right away.
        IsBackgroundImageVisible = true;
    }

    /// <summary>
    /// Mirrors every selected fabric piece inside one transaction. The selection is copied with
    /// ToList before any piece changes. If ShapingBusiness is not an IShapingGrading, business is
    /// null and the loop does nothing.
    /// </summary>
    private void MirrorFabricPieceCommand_Executed()
    {
        using (new TransactionUnit(TransactionId.MirrorFabricPieceCommand, true))
        {
            var vms = MixedItems.OfType<GksFabricPieceViewModel>().Where(m => m.IsSelected).ToList();
            var business = ShapingBusiness as IShapingGrading;
            foreach (var gksFabricPieceViewModel in vms)
            {
                business?.FabricPieceBusiness.Mirror(gksFabricPieceViewModel.TableItemFabricPieceViewModel);
            }
        }
    }

    /// <summary>
    /// Disables moving down for null and for the size whose SortIndex equals Count - 1. Example:
    /// with SortIndex values 0, 1 and 2, only the size at 2 is disabled.
    /// </summary>
    private bool MoveShapeSizeDownCommand_CanExecute(IShapeSizeDataViewModel shapeSizeDataViewModel)
    {
        if (shapeSizeDataViewModel is null)
        {
            return false;
        }

        if (shapeSizeDataViewModel.SortIndex ==
            shapeSizeDataViewModel.ShapeCollectionViewModel.ShapeSizeCollection.Count - 1)
        {
            return false;
        }

        return true;
    }

    private void MoveShapeSizeDownCommand_Executed(IShapeSizeDataViewModel shapeSizeDataViewModel)
    {
        if (shapeSizeDataViewModel is null)
        {
            return;
        }

        // The pre-increment makes sortIndex1 and upperIndex the same value, SortIndex + 1.
        // Example: a size at index 1 looks for the size at index 2.
        var sortIndex1 = shapeSizeDataViewModel.SortIndex;
        var upperIndex = ++sortIndex1;
        if (upperIndex > shapeSizeDataViewModel.ShapeCollectionViewModel.ShapeSizeCollection.Count)
        {
            return;
        }

        var shapeSize2 =
            shapeSizeDataViewModel.ShapeCollectionViewModel.ShapeSizeCollection.FirstOrDefault(
                m => m.SortIndex.Equals(upperIndex));
        // If no size has the target index, nothing is moved and no transaction is opened.
        if (shapeSize2 != null)
        {
            using (new TransactionUnit(TransactionId.MoveShapeSizeDown, true))
            {
                // Hands the size and its neighbour with the next higher SortIndex to
                // MoveShapeSizeAfter.
                ShapingBusiness.ShapeSizeBusiness.MoveShapeSizeAfter(shapeSizeDataViewModel, shapeSize2);
            }
        }
    }

    /// <summary>
    /// Disables moving up for null and for the size at SortIndex 0.
    /// </summary>
    private bool MoveShapeSizeUpCommand_CanExecute(IShapeSizeDataViewModel shapeSizeDataViewModel)
    {
        if (shapeSizeDataViewModel is null)
        {
            return false;
        }

        if (shapeSizeDataViewModel.SortIndex == 0)
        {
            return false;
        }

        return true;
    }

    private void MoveShapeSizeUpCommand_Executed(IShapeSizeDataViewModel shapeSizeDataViewModel)
    {
        if (shapeSizeDataViewModel is null)
        {
            return;
        }

        // The neighbour is the size at SortIndex - 1. Example: a size at index 2 pairs with the
        // size at index 1, and index 0 stops at the negative check.
        var sortIndex = shapeSizeDataViewModel.SortIndex;
        var upperIndex = --sortIndex;
        if (upperIndex < 0)
        {
            return;
        }

        var shapeSizeUpper =
            shapeSizeDataViewModel.ShapeCollectionViewModel.ShapeSizeCollection.FirstOrDefault(m =>
                m.SortIndex.Equals(upperIndex));
        using (new TransactionUnit(TransactionId.MoveShapeSizeDown, true))
        {
            // Passes the size and its lower-index neighbour to MoveShapeSizeAfter within one
            // transaction.
            ShapingBusiness.ShapeSizeBusiness.MoveShapeSizeAfter(shapeSizeDataViewModel, shapeSizeUpper);
        }
    }

    /// <summary>
    /// Rebuilds the mixed items MultiRefreshCommandSteps times in a row. A value of zero or less
    /// runs no refresh.
    /// </summary>
    private void MultiRefreshCommand_Executed()
    {
        var range = MultiRefreshCommandSteps;
        for (var i = 0; i < range; i++)
        {
            RefreshCommand_Executed();
        }
    }

    private void NewFabricPieceCommand_Executed()
    {
        // Returning from inside the using block still disposes the TransactionUnit.
        using (new TransactionUnit(TransactionId.GksView_NewFabricPieceCommand, true))
        {
            var business = ShapingBusiness as IShapingGrading;
            if (business is null)
            {
                return;
            }

            // The new fabric piece is placed at the position of the last mouse button action, in
            // scale units.
            business.FabricPieceBusiness.AddNewFabricPiece(ShapeCollectionViewModel, true,
                MouseButtonActionPositionInScaleUnit.ToPosition());
        }
    }

    /// <summary>
    /// Opens the regrading dialog modally for one shape size and cleans it up once DoModal returns.
    /// The direct cast requires the resolved dialog to implement ICleanup.
    /// </summary>
    private void OpenRegradingShapeSizeDialogCommand_Executed(IShapeSizeDataViewModel shapeSizeDataViewModel)
    {
        if (shapeSizeDataViewModel is null)
        {
            return;
        }

        var dialog = DependencyInjectionFactory.GetInstance<IRegradingSizeDialog>();
        dialog.Init(ShapeCollectionViewModel, shapeSizeDataViewModel);
        dialog.DoModal(Application.Current.MainWindow, true);
        ((ICleanup)dialog).Cleanup();
    }

    /// <summary>
    /// Refreshing rebuilds the mixed items collection.
    /// </summary>
    private void RefreshCommand_Executed() => UpdateMixedItems();

    /// <summary>
    /// Enabled when any of three conditions holds: a selected grading point is grouped, a selected
    /// shape element has a line whose grading point is grouped, or at least one grading point group
    /// is selected. The group selection is checked only when the first two conditions fail.
    /// </summary>
    private bool RemoveGradingPointsFromGroupsDrawingToolCommand_CanExecute(object commandParameter)
    {
        var slsvms = GetSelectedShapeElementViewModels().ToList();
        var gpvms = GetSelectedGradingPointViewModels();
        if (!gpvms.Any(m => m.IsGrouped))
        {
            if (!slsvms.Any(m => m.TableItemShapeLineCollection.Any(sl =>
                    sl.TableItemGradingPointViewModel != null && sl.TableItemGradingPointViewModel.IsGrouped)))
            {
                return GlobalStatus.SelectionService.SelectedGradingPointsGroupsViewModels.SelectedItems.Any();
            }
        }

        return true;
    }

    private void RemoveGradingPointsFromGroupsDrawingToolCommand_Executed()
    {
        // Achtung: Sinn ist, dass über die Selektion einzelne Grading Points aus einer Gruppe entfernt werden können, aber auch
        // dass durch selektieren von gruppierten ShapeElementen alle gruppierten Points aus einer Gruppe entfernt werden können
        var gpvmsToRemove = GetSelectedGradingPointViewModels().Where(m => m.IsGrouped).ToList();
        // A shape element is passed as a whole when at least one of its lines carries a grouped
        // grading point. It is not split into single points here.
        var gsvmsToRemove = GetSelectedShapeElementViewModels().Where(m => m.TableItemShapeLineCollection.Any(sl =>
            sl.TableItemGradingPointViewModel != null && sl.TableItemGradingPointViewModel.IsGrouped)).ToList();
        // Adds every point of every selected group, and Contains keeps each point from being added
        // twice. The selected groups are copied first, because the group collections may change
        // while the points are collected.
        foreach (var gpgvm in GlobalStatus.SelectionService.SelectedGradingPointsGroupsViewModels.SelectedItems
                     .ToList())
        {
            foreach (var gpvm in gpgvm.GradingPointCollection)
            {
                if (!gpvmsToRemove.Contains(gpvm))
                {
                    gpvmsToRemove.Add(gpvm);
                }
            }
        }

        // With nothing to remove, the handler returns before any transaction is opened.
        if ((gpvmsToRemove.Count + gsvmsToRemove.Count) < 1)
        {
            return;
        }

        using (new TransactionUnit(TransactionId.GlobalTransaction, true))
        {
            // If ShapingGrading is null, the transaction opens and closes without a change.
            ShapingGrading?.GradingPointGroupingBusiness.RemoveGradingPointsFromGroup(gpvmsToRemove, gsvmsToRemove);
        }
    }

    private void RepositionFabricPiecesCommand_Executed()
    {
        // Repositions all fabric pieces in the view, not just the selected ones.
        RepositionFabricPieces(MixedItems.OfType<GksFabricPieceViewModel>().ToList(), true);
    }

    /// <summary>
    /// Disables the command for null and for the size that is already the base.
    /// </summary>
    private bool SetAsBaseShapeSizeCommand_CanExecute(IShapeSizeDataViewModel shapeSizeDataViewModel)
    {
        if (shapeSizeDataViewModel is null)
        {
            return false;
        }

        if (shapeSizeDataViewModel.IsBase)
        {
            return false;
        }

        return true;
    }

    private void SetAsBaseShapeSizeCommand_Executed(IShapeSizeDataViewModel shapeSizeDataViewModel)
    {
        if (shapeSizeDataViewModel is null)
        {
            return;
        }

        using (new TransactionUnit(TransactionId.GlobalTransaction, true))
        {
            // Every flag is cleared before one is set, which leaves exactly one base size. Both
            // steps run in one transaction, so the moment with no base size stays inside the same
            // change.
            shapeSizeDataViewModel.ShapeCollectionViewModel.ShapeSizeCollection.ForEach(m => { m.IsBase = false; });
            shapeSizeDataViewModel.IsBase = true;
        }
    }

    private void ShapeGoesSinglePattern_Executed(ISinglePatternDataViewModel singlePatternDataViewModel)
    {
        // Only the first selected fabric piece is used, even when several are selected. With no
        // selection the handler does nothing.
        var gvm = MixedItems.OfType<GksFabricPieceViewModel>().Where(m => m.IsSelected).ToList().FirstOrDefault();
        if (gvm is null)
        {
            return;
        }

        var applicationService = DependencyInjectionFactory.GetInstance<IApplicationService>();
        // Adds the active single shape of that piece to the given single pattern through the
        // application service.
        applicationService.SinglePatternService.AddSingleShapeToSinglePattern(
            gvm.ActiveGksSingleShapeViewModel.SingleShapeDataViewModel, singlePatternDataViewModel, false);
    }

    /// <summary>
    /// Shared pattern for toggle buttons: when the parameter is an ICheckableCommandParameter, the
    /// flag goes into IsChecked and Handled is set. The method returns true in every case, so the
    /// command is never disabled.
    /// </summary>
    private bool ShowFabricPieceHeaderCommand_CanExecute(object commandParameter)
    {
        var checkableParameter = commandParameter as ICheckableCommandParameter;
        if (checkableParameter != null)
        {
            checkableParameter.IsChecked = IsMixedItemHeaderAlwaysVisible;
            checkableParameter.Handled = true;
        }

        return true;
    }

    /// <summary>
    /// Same toggle pattern, reporting whether main lines are drawn in sub-line colours.
    /// </summary>
    private bool ShowMainLinesInSubLineColors_CanExecute(object commandParameter)
    {
        var checkableParameter = commandParameter as ICheckableCommandParameter;
        if (checkableParameter != null)
        {
            checkableParameter.IsChecked = IsMainLinesInSubColorsVisible;
            checkableParameter.Handled = true;
        }

        return true;
    }

    /// <summary>
    /// Same toggle pattern, reporting whether mark point images are visible.
    /// </summary>
    private bool ShowMarkPointImages_CanExecute(object commandParameter)
    {
        var checkableParameter = commandParameter as ICheckableCommandParameter;
        if (checkableParameter != null)
        {
            checkableParameter.IsChecked = IsMarkPointImagesVisible;
            checkableParameter.Handled = true;
        }

        return true;
    }

    /// <summary>
    /// Same toggle pattern, reporting whether the mixed item border is always shown.
    /// </summary>
    private bool ShowMixedItemBorderCommand_CanExecute(object commandParameter)
    {
        var checkableParameter = commandParameter as ICheckableCommandParameter;
        if (checkableParameter != null)
        {
            checkableParameter.IsChecked = IsMixedItemBorderAlwaysVisible;
            checkableParameter.Handled = true;
        }

        return true;
    }

    /// <summary>
    /// Same toggle pattern, reporting whether background images are visible.
    /// </summary>
    private bool ShowPictureMode_CanExecute(object commandParameter)
    {
        var checkableParameter = commandParameter as ICheckableCommandParameter;
        if (checkableParameter != null)
        {
            checkableParameter.IsChecked = IsBackgroundImageVisible;
            checkableParameter.Handled = true;
        }

        return true;
    }

    private void ShowPictureModeCommand_Executed()
    {
        IsBackgroundImageVisible = !IsBackgroundImageVisible;

        // When background images are hidden, reference images are removed from the selection so
        // hidden items do not stay selected.
        if (!IsBackgroundImageVisible)
        {
            MixedItems.OfType<ReferenceImageViewModel>().ForEach(vm =>
                MixedItemSelectionService.RemoveFromSelection(vm));
        }
    }

    /// <summary>
    /// Opens one raster preview for the active single shape of each selected fabric piece.
    /// </summary>
    private void ShowRasterViewCommand_Executed()
    {
        foreach (var fabricPiece in MixedItems.OfType<GksFabricPieceViewModel>().Where(m => m.IsSelected).ToList())
        {
            DependencyInjectionFactory.GetInstance<IApplicationService>().ShapeService
                .OpenSingleShapeRasterFormPreview(fabricPiece.ActiveGksSingleShapeViewModel.SingleShapeDataViewModel);
        }
    }

    /// <summary>
    /// Opens one floating line shape view for each selected fabric piece, all through one
    /// application service instance.
    /// </summary>
    private void ShowShapeLineEditorCommand_Executed()
    {
        var vms = MixedItems.OfType<GksFabricPieceViewModel>().Where(m => m.IsSelected).ToList();

        var applicationService = DependencyInjectionFactory.GetInstance<IApplicationService>();
        foreach (var fabricPiece in vms)
        {
            applicationService.ViewManagerService.OpenView(new OpenLineShapeViewParameter
            {
                SingleShapeData = fabricPiece.ActiveGksSingleShapeViewModel.SingleShape, OpenFloating = true
            });
        }
    }
}
