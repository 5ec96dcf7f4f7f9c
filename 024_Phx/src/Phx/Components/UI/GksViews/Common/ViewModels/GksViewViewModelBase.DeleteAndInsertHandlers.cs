/*
 * Handles the view's delete, insert, divide, duplicate, hide and group commands, and reports the
 * state of its toggle commands. The Executed handlers read the current selection either from
 * MixedItems, through each item's IsSelected flag, or from the global selection service. They hand
 * the changes to the shaping business objects, and most of them wrap those changes in a
 * TransactionUnit that stays open until the method returns. Shape size insertion and bulk removal
 * are delegated to modal dialogs resolved from the dependency container and shown over the main
 * window. The checkable CanExecute handlers copy a view flag into the command parameter and always
 * return true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using ActiproSoftware.Windows.Controls.Ribbon.Input;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.Dialogs.Shape.NewShapeSize;
using Phx.Components.UI.Dialogs.Shape.NewShapeSizes;
using Phx.Components.UI.Dialogs.Shape.ShapeSizesRemove;
using Phx.Components.UI.GksViews.Common.Interfaces;
using Phx.Components.UI.GksViews.Common.ViewModels.FabricPiece;
using Phx.Components.UI.GksViews.Common.ViewModels.ReferenceImage;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShape;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
using Phx.Components.Data.PatternData.Shape;

namespace Phx.Components.UI.GksViews.Common.ViewModels
{
    public abstract partial class GksViewViewModelBase : ViewModelBase,
        IEventAggregatorConsumer<GksTemplateChangeMessage>,
        IEventAggregatorConsumer<TransactionChangedMessage>,
        IFocuslessKeyboardEventReceiver,
        IHotkeyConfigurationGksViewViewModel,
        IHotKeyMouseOverClient
    {
        #region METHODS

        /// <summary>
        /// Removes each selected reference image from both the collection's image pool and the
        /// current shape size's background image table, all inside one unnamed transaction.
        /// </summary>
        private void DeleteReferenceImageCommand_Executed()
        {
            // While background images are hidden the command does nothing, even if reference
            // images are still marked selected.
            if (!IsBackgroundImageVisible)
            {
                return;
            }

            // ToList fixes the selection before any removal, so the loop works on a stable list.
            List<ReferenceImageViewModel> referenceImageViewModels = MixedItems
                .OfType<ReferenceImageViewModel>()
                .Where(m => m.IsSelected)
                .ToList();
            if (!referenceImageViewModels.Any())
            {
                return;
            }

            // With `using var`, the transaction is disposed at the end of the method, so every
            // removal in the loop belongs to a single unit.
            using var tu = new TransactionUnit(TransactionId.UnNamed);
            foreach (ReferenceImageViewModel referenceImageViewModel in referenceImageViewModels)
            {
                // The pool entry is removed by its key and the table entry by its view model, so
                // both stores drop the image.
                ShapeCollection.ImagePool.RemoveImage(referenceImageViewModel.TableItemBackgroundImageKey);
                CurrentSelectedShapeSizeDataViewModel.TableBackgroundImageViewModel.RemoveItem(
                    referenceImageViewModel.TableItemBackgroundImageViewModel);
            }
        }

        /// <summary>
        /// Enabled only when a shape size is given and its collection holds more than one size. For
        /// example, with sizes [S, M] deleting M is allowed; the remaining [S] has count 1, which
        /// disables any further deletion.
        /// </summary>
        private bool DeleteShapeSizeCommand_CanExecute(IShapeSizeDataViewModel shapeSizeDataViewModel)
        {
            if (shapeSizeDataViewModel == null)
            {
                return false;
            }
            if (shapeSizeDataViewModel.ShapeCollectionViewModel.ShapeSizeCollection.Count == 1)
            {
                return false; // only one ShapeSize left - do not allow to remove this one
            }

            return true;
        }

        /// <summary>
        /// Executed repeats the null check because a command can be executed without CanExecute
        /// being consulted first.
        /// </summary>
        private void DeleteShapeSizeCommand_Executed(IShapeSizeDataViewModel shapeSizeDataViewModel)
        {
            if (shapeSizeDataViewModel == null)
            {
                return;
            }

            using var tu = new TransactionUnit(TransactionId.DeleteShapeSize);
            ShapingBusiness.ShapeSizeBusiness.RemoveShapeSize(shapeSizeDataViewModel);
            // After the removal, command availability is re-evaluated through the selection
            // service, so checks such as the one-size rule above reflect the new count.
            DependencyInjectionFactory.GetInstance<IGlobalStatus>().SelectionService.UpdateCanExecuteFunctions();
        }

        /// <summary>
        /// Opens the bulk removal dialog for the view's whole shape size collection; the parameter
        /// is checked for null but not otherwise used, and this method removes nothing itself.
        /// </summary>
        private void DeleteShapeSizesCommand_Executed(IShapeSizeDataViewModel shapeSizeDataViewModel)
        {
            if (shapeSizeDataViewModel == null)
            {
                return;
            }
            var shapeSizesRemoveDialog = DependencyInjectionFactory.GetInstance<IShapeSizesRemoveDialog>();
            // If the container yields no dialog, the command ends without showing anything.
            if (shapeSizesRemoveDialog is null)
            {
                return;
            }
            shapeSizesRemoveDialog.Init(ShapeCollectionViewModel.ShapeSizeCollection);
            shapeSizesRemoveDialog.DoModal(Application.Current.MainWindow, false);
        }

        /// <summary>
        /// Looks only at the first selected fabric piece. Its active single shape needs at least
        /// three main lines in the left half and three in the right half, counting body and startup
        /// lines together. Example: body 2 left and 3 right, startup 1 left and 0 right, gives 3
        /// and 3, so the command is enabled; with 2 left lines in total it is disabled.
        /// </summary>
        private bool DivideFabricPieceCommand_CanExecute(object obj)
        {
            var fabricPieceViewModel = MixedItems.OfType<GksFabricPieceViewModel>().FirstOrDefault(m => m.IsSelected);
            if (fabricPieceViewModel != null)
            {
                // Left-half lines of body and startup are summed here, and right-half lines in the
                // next statement.
                int anzahl = fabricPieceViewModel.ActiveGksSingleShapeViewModel.MainShapeLineViewModelsOfBody.Count(m => m.IsLineLocationLeftHalf) +
                              fabricPieceViewModel.ActiveGksSingleShapeViewModel.MainShapeLineViewModelsOfStartup.Count(m => m.IsLineLocationLeftHalf);

                int anzahl2 = fabricPieceViewModel.ActiveGksSingleShapeViewModel.MainShapeLineViewModelsOfBody.Count(m => m.IsLineLocationRightHalf) +
                              fabricPieceViewModel.ActiveGksSingleShapeViewModel.MainShapeLineViewModelsOfStartup.Count(m => m.IsLineLocationRightHalf);

                if (anzahl >= 3 &&
                    anzahl2 >= 3)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Divides every selected fabric piece in one transaction, although CanExecute checked only
        /// the first one.
        /// </summary>
        private void DivideFabricPieceCommand_Executed()
        {
            using var tu = new TransactionUnit(TransactionId.DivideFabricPieceConsole);
            List<GksFabricPieceViewModel> fabricPieceViewModels = MixedItems.OfType<GksFabricPieceViewModel>().Where(m => m.IsSelected).ToList();
            // If ShapingBusiness does not implement IShapingGrading, the null-conditional call
            // skips every division, and the transaction opens with nothing changed.
            var shapingGrading = ShapingBusiness as IShapingGrading;
            foreach (GksFabricPieceViewModel fabricPieceViewModel in fabricPieceViewModels)
            {
                shapingGrading?.FabricPieceBusiness.DivideFabricPiece(fabricPieceViewModel.TableItemFabricPieceViewModel);
            }
        }

        /// <summary>
        /// The selection is captured before the transaction opens, so items added by duplication
        /// are not part of the loop.
        /// </summary>
        private void DuplicateFabricPieceCommand_Executed()
        {
            List<GksFabricPieceViewModel> fabricPieceViewModels = MixedItems.OfType<GksFabricPieceViewModel>().Where(m => m.IsSelected).ToList();
            using var tu = new TransactionUnit(TransactionId.DuplicateFabricPieceCpsGraded);
            fabricPieceViewModels.ForEach(fabricPieceViewModel => ShapingBusiness.FabricPieceBusiness.Duplicate(fabricPieceViewModel.TableItemFabricPieceViewModel));
        }

        /// <summary>
        /// Collects grading point view models from the selected shape line points first, then from
        /// the selected origin or free shape marks, skipping entries that have none. The result
        /// keeps that order and does not remove duplicates.
        /// </summary>
        private IReadOnlyList<ITableItemGradingPointViewModel> GetSelectedGradingPointViewModels()
        {
            List<ITableItemGradingPointViewModel> gradingPointViewModels = GlobalStatus.SelectionService.SelectedShapeLinePointViewModels.SelectedItems
                .Select(m => m.TableItemGradingPointViewModel)
                .Where(m => m != null)
                .ToList();

            gradingPointViewModels.AddRange(GlobalStatus.SelectionService.SelectedOriginOrFreeShapeMarkViewModels.SelectedItems
                .Select(m => m.TableItemGradingPointViewModel)
                .Where(m => m != null)
                .ToList());

            return gradingPointViewModels;
        }

        /// <summary>
        /// Gathers the shape element data of the selected additional shape elements across every
        /// single shape of every fabric piece in MixedItems, whether or not the piece itself is
        /// selected. Cast throws InvalidCastException if any selected element is not an
        /// AdditionalShapeElementViewModel.
        /// </summary>
        private IReadOnlyList<IShapeElementDataViewModel> GetSelectedShapeElementViewModels()
        {
            return MixedItems.OfType<GksFabricPieceViewModel>()
                .SelectMany(m => m.GksSingleShapeViewModels)
                .ToList()
                .SelectMany(m => m.SelectedAdditionalShapeElementViewModels)
                .ToList()
                .Cast<AdditionalShapeElementViewModel>()
                .ToList()
                .Select(m => m.ShapeElementDataViewModel)
                .ToList();
        }

        private bool GroupGradingPointsDrawingToolCommand_CanExecute(object obj)
        {
            IReadOnlyList<ITableItemGradingPointViewModel> gradingPointViewModels = GetSelectedGradingPointViewModels();
            IReadOnlyList<IShapeElementDataViewModel> shapeElementViewModels = GetSelectedShapeElementViewModels();
            // When ShapingGrading is null the null-conditional yields null, and the next line
            // turns that into false, disabling the command.
            var canGradingPointsBeGrouped = ShapingGrading?.GradingPointGroupingBusiness.CanGradingPointsBeGrouped(gradingPointViewModels, shapeElementViewModels);

            return canGradingPointsBeGrouped ?? false;
        }

        /// <summary>
        /// Recomputes both selections instead of reusing the CanExecute result, so grouping acts on
        /// the selection at the moment of execution.
        /// </summary>
        private void GroupGradingPointsDrawingToolCommand_Executed()
        {
            IReadOnlyList<ITableItemGradingPointViewModel> gradingPointViewModels = GetSelectedGradingPointViewModels();
            IReadOnlyList<IShapeElementDataViewModel> shapeElementViewModels = GetSelectedShapeElementViewModels();

            using var tu = new TransactionUnit(TransactionId.GroupGradingPoints);
            ShapingGrading?.GradingPointGroupingBusiness.GroupGradingPoints(gradingPointViewModels, shapeElementViewModels);
        }

        /// <summary>
        /// Hides each selected piece by clearing its show-and-use flag, then takes it out of the
        /// mixed-item selection. No transaction unit wraps these changes.
        /// </summary>
        private void HideFabricPieceCommand_Executed()
        {
            foreach (var fabricPieceViewModel in MixedItems.OfType<GksFabricPieceViewModel>().Where(fabricPieceViewModel => fabricPieceViewModel.IsSelected))
            {
                fabricPieceViewModel.TableItemFabricPieceViewModel.IsShowAndUseShape = false;
                MixedItemSelectionService.RemoveFromSelection(fabricPieceViewModel);
            }
        }

        /// <summary>
        /// Opens the single-size dialog anchored on the given size; the third Init argument is
        /// false here and true in the "before" handler, which is the only difference between the
        /// two.
        /// </summary>
        private void InsertNewShapeSizeAfterCommand_Executed(IShapeSizeDataViewModel shapeSizeDataViewModel)
        {
            if (shapeSizeDataViewModel == null)
            {
                return;
            }
            var newShapeSizeDialog = DependencyInjectionFactory.GetInstance<INewShapeSizeDialog>();
            newShapeSizeDialog.Init(ShapeCollectionViewModel, shapeSizeDataViewModel, false);
            newShapeSizeDialog.DoModal(Application.Current.MainWindow, true);
            // Cleanup is called once the modal dialog has returned, however the user closed it.
            newShapeSizeDialog.Cleanup();
        }

        private void InsertNewShapeSizeBeforesCommand_Executed(IShapeSizeDataViewModel shapeSizeDataViewModel)
        {
            if (shapeSizeDataViewModel == null)
            {
                return;
            }
            var newShapeSizeDialog = DependencyInjectionFactory.GetInstance<INewShapeSizeDialog>();
            newShapeSizeDialog.Init(ShapeCollectionViewModel, shapeSizeDataViewModel, true);
            newShapeSizeDialog.DoModal(Application.Current.MainWindow, true);
            newShapeSizeDialog.Cleanup();
        }

        /// <summary>
        /// Opens the multi-size insertion dialog for the whole collection; unlike the single-size
        /// handlers it needs no anchor size and has no null gate.
        /// </summary>
        private void InsertShapeSizesCommand_Executed()
        {
            var newShapeSizesDialog = DependencyInjectionFactory.GetInstance<INewShapeSizesDialog>();
            newShapeSizesDialog.Init(ShapeCollectionViewModel);
            newShapeSizesDialog.DoModal(Application.Current.MainWindow, true);
            newShapeSizesDialog.Cleanup();
        }

        /// <summary>
        /// Pattern shared by the checkable handlers below: a checkable parameter receives the
        /// current flag as its check state and is marked Handled. The handler returns true for any
        /// parameter, so the command stays enabled.
        /// </summary>
        private bool IsDebugMoveShapeLinePointsViaCursorKeys_CanExecute(object commandParameter)
        {
            if (commandParameter is ICheckableCommandParameter checkableCommandParameter)
            {
                checkableCommandParameter.IsChecked = IsMoveShapeLinePointsViaCursorKeys;
                checkableCommandParameter.Handled = true;
            }
            return true;
        }

        /// <summary>
        /// Mirrors IsDebugShowDebugOutput into the check state.
        /// </summary>
        private bool IsDebugShowDebugOutput_CanExecute(object commandParameter)
        {
            if (commandParameter is ICheckableCommandParameter checkableCommandParameter)
            {
                checkableCommandParameter.IsChecked = IsDebugShowDebugOutput;
                checkableCommandParameter.Handled = true;
            }
            return true;
        }

        /// <summary>
        /// Mirrors IsDebugShowGradingPointInfo into the check state.
        /// </summary>
        private bool IsDebugShowGradingPointInfo_CanExecute(object commandParameter)
        {
            if (commandParameter is ICheckableCommandParameter checkableCommandParameter)
            {
                checkableCommandParameter.IsChecked = IsDebugShowGradingPointInfo;
                checkableCommandParameter.Handled = true;
            }
            return true;
        }

        /// <summary>
        /// Mirrors IsDebugShowLineInfo into the check state.
        /// </summary>
        private bool IsDebugShowLineInfo_CanExecute(object commandParameter)
        {
            if (commandParameter is ICheckableCommandParameter checkableCommandParameter)
            {
                checkableCommandParameter.IsChecked = IsDebugShowLineInfo;
                checkableCommandParameter.Handled = true;
            }
            return true;
        }

        /// <summary>
        /// Mirrors IsDebugShowLineSteppingInfo into the check state.
        /// </summary>
        private bool IsDebugShowLineSteppingInfo_CanExecute(object commandParameter)
        {
            if (commandParameter is ICheckableCommandParameter checkableCommandParameter)
            {
                checkableCommandParameter.IsChecked = IsDebugShowLineSteppingInfo;
                checkableCommandParameter.Handled = true;
            }
            return true;
        }

        /// <summary>
        /// Mirrors IsDebugShowPatternElementRasterImage into the check state.
        /// </summary>
        private bool IsDebugShowPatternElementRasterImage_CanExecute(object commandParameter)
        {
            if (commandParameter is ICheckableCommandParameter checkableCommandParameter)
            {
                checkableCommandParameter.IsChecked = IsDebugShowPatternElementRasterImage;
                checkableCommandParameter.Handled = true;
            }
            return true;
        }

        /// <summary>
        /// The check state comes from IsDebugShowZLayerInfo.
        /// </summary>
        private bool IsDebugShowZInfo_CanExecute(object commandParameter)
        {
            if (commandParameter is ICheckableCommandParameter checkableCommandParameter)
            {
                checkableCommandParameter.IsChecked = IsDebugShowZLayerInfo;
                checkableCommandParameter.Handled = true;
            }
            return true;
        }

        /// <summary>
        /// The check state comes from IsStitchRasterVisible, which the Executed handler below
        /// flips.
        /// </summary>
        private bool IsStichRasterVisible_CanExecute(object o)
        {
            if (o is ICheckableCommandParameter checkableCommandParameter)
            {
                checkableCommandParameter.IsChecked = IsStitchRasterVisible;
                checkableCommandParameter.Handled = true;
            }
            return true;
        }

        private void IsStitchRasterVisible_Executed()
        {
            // Flips the flag; the next CanExecute pass reports the new value, so the check mark
            // follows the toggle.
            IsStitchRasterVisible = !IsStitchRasterVisible;
        }

        /// <summary>
        /// Mirrors IsViewInStitchUnit into the check state; a parameter that is not checkable is
        /// ignored and the command stays enabled.
        /// </summary>
        private bool IsViewInStitchUnit_CanExecute(object commandParameter)
        {
            if (commandParameter is ICheckableCommandParameter checkableCommandParameter)
            {
                checkableCommandParameter.IsChecked = IsViewInStitchUnit;
                checkableCommandParameter.Handled = true;
            }

            return true;
        }

        #endregion
    }
}
