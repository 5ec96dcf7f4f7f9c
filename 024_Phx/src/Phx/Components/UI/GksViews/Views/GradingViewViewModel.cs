/*
 * Rebuilds and drives the grading view, where fabric pieces from the grading data of the selected
 * shape size are shown as mixed items beside reference images. The constructor stores the shape
 * collection, builds the items, subscribes to option changes and then restores view options and
 * the per-pattern zoom and scroll offset. Fabric pieces request repositioning by setting a flag in
 * UpdateKindAfterTransaction. When a transaction closes, each set flag picks which parts are
 * rebuilt. Hotkeys map to selection, deletion, visibility toggles, drawing tools and help. Cleanup
 * removes the handlers added at construction and at each rebuild.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using ActiproSoftware.Windows.Extensions;
using Phx.Components.Business;
using Phx.Components.Common;
using Phx.Components.Common.PrintWithSilhouette;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Types.Labels;
using Phx.Components.Infrastructure;
using Phx.Components.Infrastructure.Selectable;
using Phx.Components.Infrastructure.ShapeDataSerializer;
using Phx.Components.UI.BasicControls.AttachedProperty;
using Phx.Components.UI.BasicControls.Controls.Common.Layout.Helpers;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.GksViews.Common.Controls.DrawingTools.Helpers;
using Phx.Components.UI.GksViews.Common.Controls.ShapeViewLayoutPanels;
using Phx.Components.UI.GksViews.Common.Controls.ShapeViewLayoutPanels.FabricPieceHeader;
using Phx.Components.UI.GksViews.Common.Controls.ShapeViewLayoutPanels.SingleShapeOutlineParts;
using Phx.Components.UI.GksViews.Common.Controls.ShapeViewLayoutPanels.SingleShapeOutlineParts.SingleShapeMarkLines;
using Phx.Components.UI.GksViews.Common.Controls.ShapeViewLayoutPanels.SingleShapeOutlineParts.SingleShapeParts;
using Phx.Components.UI.GksViews.Common.Controls.ShapeViewLayoutPanels.SingleShapeSideMarkings;
using Phx.Components.UI.GksViews.Common.Helpers;
using Phx.Components.UI.GksViews.Common.ViewModels;
using Phx.Components.UI.GksViews.Common.ViewModels.FabricPiece;
using Phx.Components.UI.GksViews.Common.ViewModels.References;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShape;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts;
using Phx.Components.UI.GksViews.Views.ViewSettings;
using Phx.Components.ViewModelFactory.Option.ViewOption.Shape;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.FabricPieceHeaderReferenceData;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.BackgroundImageRef;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FabricPiece;
using Phx.Extensions.UI;

namespace Phx.Components.UI.GksViews.Views
{
    public partial class GradingViewViewModel : GksViewViewModelBase
    {
        /// <summary>
        /// The as-cast yields null when the base's option view model is not a grading one; the
        /// constructor, Cleanup and the option load and save methods dereference this property
        /// without a null check.
        /// </summary>
        public IGradingShapeViewOptionViewModel GradingShapeViewOptionViewModel => ShapeViewOptionViewModel as IGradingShapeViewOptionViewModel;

        public GradingViewViewModel(IShapeCollection shapeCollection, IGradingShapeViewOptionViewModel gradingShapeViewOptionViewModel) : base(gradingShapeViewOptionViewModel)
        {
            // Items are built before LoadLastOptions runs, so the first build uses the
            // IsAllSizesVisible and Zoom values held at that moment rather than the restored ones.
            ShapeCollection = shapeCollection;
            UpdateMixedItems();
            GradingShapeViewOptionViewModel.Changed += GradingShapeViewOptionViewModelOnChanged;
            LoadLastOptions();
            LoadLastShapeDataSettings();
        }

        public override void Cleanup()
        {
            base.Cleanup();
            // Removes the reposition handler from each fabric piece still in MixedItems, matching
            // the subscription made in CreateGksFabricPieceViewModels.
            foreach (GksFabricPieceViewModel fabricPieceViewModel in MixedItems.OfType<GksFabricPieceViewModel>())
            {
                fabricPieceViewModel.RepositionRequestHandler -= GksFabricPieceViewModelOnRepositionRequestEventHandler;
            }
            GradingShapeViewOptionViewModel.Changed -= GradingShapeViewOptionViewModelOnChanged;
        }

        public override bool HandleHotKey(KeyEventArgs e)
        {
            // Returns true when the key was handled here or by the base class, and false
            // otherwise.
            HotkeyActions hotkeyAction = HotkeyConfiguration.GetHotKeyAction(this, e);
            switch (hotkeyAction)
            {
                case HotkeyActions.SelectAll:
                    SelectAll();
                    return true;
                case HotkeyActions.DeselectAll:
                    DeselectAll();
                    return true;
                case HotkeyActions.ToggleGradingDimensionVisible:
                    IsGradingDimensionVisible = !IsGradingDimensionVisible;
                    return true;
                case HotkeyActions.ToggleBorderVisibility:
                    ToggleFabricPieceItemBorderVisibility();
                    return true;
                case HotkeyActions.Delete:
                    DeleteItems();
                    return true;
                case HotkeyActions.ActivateDimensionDrawingTool:
                    DrawingToolsController.ActivateOrToggleDimensionDrawingTool();
                    return true;
                case HotkeyActions.ActivateGroupPoints:
                    // The key is consumed even when the command cannot execute, so the base never
                    // sees it.
                    if (GroupGradingPointsDrawingToolCommand.CanExecute())
                    {
                        GroupGradingPointsDrawingToolCommand.Execute();
                    }
                    return true;
                case HotkeyActions.RenamePlacard:
                    // Renaming starts here, and the key is still passed to the base handler, whose
                    // result is returned.
                    RenameSelectedFabricPiece();
                    return base.HandleHotKey(e);
                case HotkeyActions.Help:
                    var focusElement = Mouse.DirectlyOver;
                    // Opens the grading view help topic when the mouse is not over a
                    // FrameworkElement, or is over one bound to a GradingViewViewModel. Otherwise
                    // the base decides, for example when the mouse is over a child element with
                    // another data context.
                    if (focusElement is not FrameworkElement frameworkElement || frameworkElement.DataContext is GradingViewViewModel)
                    {
                        ProcessStarter.StartBrowser(HelpUriBuilder.ToTopic(HelpTopicId.GradingView));
                        return true;
                    }
                    return base.HandleHotKey(e);
                default:
                    if (base.HandleHotKey(e))
                    {
                        return true;
                    }
                    return false;
            }
        }

        /// <summary>
        /// Rebuilds reference images, then fabric pieces, then resets the active drawing tool so it
        /// starts over against the rebuilt items.
        /// </summary>
        public override void UpdateMixedItems()
        {
            UpdateReferenceImages();
            UpdateFabricPieces();
            DrawingToolsController.CurrentActiveDrawingTool.Reset();
        }

        protected override IEnumerable<SingleShapePartViewModel> FindRelatedViewModels(FreeShapeMarkViewModel freeShapeMarkViewModel)
        {
            // Gathers every single shape view model from all fabric pieces, which includes other
            // sizes when all sizes are shown. The search itself is done by the base overload that
            // takes this list.
            List<GksSingleShapeViewModel> singleShapeViewModels = MixedItems.OfType<GksFabricPieceViewModel>().SelectMany(m => m.GksSingleShapeViewModels).ToList();
            return FindRelatedViewModels(freeShapeMarkViewModel, singleShapeViewModels);
        }

        protected override IEnumerable<SingleShapePartViewModel> FindRelatedViewModels(MainShapeLineViewModel mainShapeLineViewModel)
        {
            List<GksSingleShapeViewModel> singleShapeViewModels = MixedItems.OfType<GksFabricPieceViewModel>().SelectMany(m => m.GksSingleShapeViewModels).ToList();
            return FindRelatedViewModels(mainShapeLineViewModel, singleShapeViewModels);
        }

        protected override IEnumerable<SingleShapePartViewModel> FindRelatedViewModels(MainShapeLinePointViewModel mainShapeLinePointViewModel)
        {
            List<GksSingleShapeViewModel> singleShapeViewModels = MixedItems.OfType<GksFabricPieceViewModel>().SelectMany(m => m.GksSingleShapeViewModels).ToList();
            return FindRelatedViewModels(mainShapeLinePointViewModel, singleShapeViewModels);
        }

        protected override void LoadLastOptions()
        {
            // The first block restores options shared by all shape views. The second block
            // restores grading-only options; the stored offset is turned into a WPF point.
            IsSymmetryAxisVisible = ShapeViewOptionViewModel.ShowSymmetryAxis;
            IsStitchRasterVisible = ShapeViewOptionViewModel.ShowStitchRaster;
            IsControlDimensionVisible = ShapeViewOptionViewModel.ShowControlDimension;
            IsMarkPointImagesVisible = ShapeViewOptionViewModel.ShowMarkPointImages;
            Zoom = ShapeViewOptionViewModel.Zoom;
            ScrollViewerCurrentOffset = ShapeViewOptionViewModel.ScrollViewerOrNeedlePositionOffset.ToPoint();

            IsAllSizesVisible = GradingShapeViewOptionViewModel.ShowAllSizes;
            IsGradingDimensionVisible = GradingShapeViewOptionViewModel.ShowGradingDimension;
            IsGradingDimensionCorrectionValueVisible = GradingShapeViewOptionViewModel.ShowGradingDimensionCorrectionValue;
            IsGradingDimensionMastersVisible = GradingShapeViewOptionViewModel.ShowGradingDimensionMasters;
            IsMixedItemBorderAlwaysVisible = GradingShapeViewOptionViewModel.ShowMixedItemBorderAlways;
            IsMixedItemHeaderAlwaysVisible = GradingShapeViewOptionViewModel.ShowMixedItemHeaderAlways;
            IsSteppingInfoVisible = GradingShapeViewOptionViewModel.ShowSteppingInfo;
        }

        protected override void OnTransactionClosed(object sender, EventArgs<TransactionId> e)
        {
            // The flags are checked in a fixed order and are not cleared here. If both
            // FabricPieces and ShapeSizes are set, fabric pieces are rebuilt twice: once directly
            // and once through UpdateMixedItems.
            if (UpdateKindAfterTransaction.HasFlag(UpdateKindAfterTransaction.FabricPieces))
            {
                UpdateFabricPieces();
                UpdateReferenceImages();
                // Tells bindings that the fabric piece table list may have changed.
                OnPropertyChanged(() => TableItemFabricPieceViewModels);
            }

            if (UpdateKindAfterTransaction.HasFlag(UpdateKindAfterTransaction.ShapeSizes))
            {
                // Detaches BackgroundImageItemsChanged from the previous size's background image
                // table before switching. The null-conditional covers the case where no size was
                // selected before.
                CurrentSelectedShapeSizeDataViewModel?.TableBackgroundImageViewModel.Items.RemoveCollectionChanged(BackgroundImageItemsChanged);
                CurrentSelectedShapeSizeDataViewModel = ShapeCollectionViewModel.GradingDataViewModel.SelectedShapeSizeDataViewModel;
                // No null check is made here, so the newly selected size data view model must
                // exist when the ShapeSizes flag is set.
                CurrentSelectedShapeSizeDataViewModel.TableBackgroundImageViewModel.Items.AddCollectionChanged(BackgroundImageItemsChanged);
                UpdateMixedItems();
            }

            if (UpdateKindAfterTransaction.HasFlag(UpdateKindAfterTransaction.BackgroundImages))
            {
                UpdateReferenceImages();
                // Only the active single shape of each fabric piece gets a new background image
                // view model. ToList takes a snapshot of the pieces before iterating.
                MixedItems.OfType<GksFabricPieceViewModel>().ToList().ForEach(m =>
                {
                    m.ActiveGksSingleShapeViewModel.CreateBackgroundImageViewModel();
                });
            }

            if (UpdateKindAfterTransaction.HasFlag(UpdateKindAfterTransaction.GradingPointsGroups))
            {
                foreach (GksFabricPieceViewModel fabricPieceViewModel in MixedItems.OfType<GksFabricPieceViewModel>().ToList())
                {
                    // As with background images, grading point groups are recreated only for the
                    // active single shape of each piece.
                    fabricPieceViewModel.ActiveGksSingleShapeViewModel.CreateGradingPointGroupViewModels();
                }
            }
        }

        protected override void SaveLastOptions()
        {
            // Mirrors LoadLastOptions, so every restored option has a matching write here.
            ShapeViewOptionViewModel.ShowSymmetryAxis = IsSymmetryAxisVisible;
            ShapeViewOptionViewModel.ShowStitchRaster = IsStitchRasterVisible;
            ShapeViewOptionViewModel.ShowControlDimension = IsControlDimensionVisible;
            ShapeViewOptionViewModel.ShowMarkPointImages = IsMarkPointImagesVisible;
            ShapeViewOptionViewModel.Zoom = Zoom;
            ShapeViewOptionViewModel.ScrollViewerOrNeedlePositionOffset = ScrollViewerCurrentOffset.ToPosition();

            GradingShapeViewOptionViewModel.ShowAllSizes = IsAllSizesVisible;
            GradingShapeViewOptionViewModel.ShowGradingDimension = IsGradingDimensionVisible;
            GradingShapeViewOptionViewModel.ShowGradingDimensionCorrectionValue = IsGradingDimensionCorrectionValueVisible;
            GradingShapeViewOptionViewModel.ShowGradingDimensionMasters = IsGradingDimensionMastersVisible;
            GradingShapeViewOptionViewModel.ShowMixedItemBorderAlways = IsMixedItemBorderAlwaysVisible;
            GradingShapeViewOptionViewModel.ShowMixedItemHeaderAlways = IsMixedItemHeaderAlwaysVisible;
            GradingShapeViewOptionViewModel.ShowSteppingInfo = IsSteppingInfoVisible;
        }

        protected override void SaveLastShapeDataSettings()
        {
            // Settings are keyed by the pattern's file path, so each pattern file keeps its own
            // zoom and scroll offset.
            string patternPath = ShapeCollection.MetaData.FilePath;
            GradingViewSettings gradingViewSettings = new GradingViewSettings() { Zoom = Zoom, ScrollViewerOffset = ScrollViewerCurrentOffset, LastOpened = DateTime.Now };
            // Eviction happens only when a new path is added and more than 10 entries exist; it
            // drops the entry with the oldest LastOpened. Trace: at 10 entries a new path is
            // added, giving 11; at 11, a new path first evicts one (10) and then adds (11). The
            // dictionary therefore holds at most 11 entries.
            if (!RecentGradingViewSettings.ContainsKey(patternPath) && RecentGradingViewSettings.Count > 10)
            {
                RecentGradingViewSettings.Remove(RecentGradingViewSettings.OrderBy(p => p.Value.LastOpened).First().Key);
            }
            RecentGradingViewSettings[patternPath] = gradingViewSettings;
        }

        protected void UpdateFabricPieces()
        {
            // For line shapes nothing is rebuilt, and the existing fabric piece items stay as they
            // are.
            if (ShapingBusiness is IShapingLineShape)
            {
                return;
            }

            // Before the old pieces are discarded, their view settings are captured by table item.
            // The current selection state is written into those settings so it carries over to the
            // new pieces.
            List<GksFabricPieceViewModel> actualFabricPieceViewModels = MixedItems.OfType<GksFabricPieceViewModel>().ToList();
            Dictionary<ITableItemFabricPieceViewModel, GksFabricPieceViewSettingsViewModel> dictionaryOfFabricPieceViewSettings = new Dictionary<ITableItemFabricPieceViewModel, GksFabricPieceViewSettingsViewModel>();
            // Created empty and handed on to ApplyFabricPieceViewSettings.
            Dictionary<ITableItemFabricPieceViewModel, string> dictionaryOfFabricPieceNames = new Dictionary<ITableItemFabricPieceViewModel, string>();
            foreach (GksFabricPieceViewModel actualGksFabricPieceViewModel in actualFabricPieceViewModels)
            {
                actualGksFabricPieceViewModel.RepositionRequestHandler -= GksFabricPieceViewModelOnRepositionRequestEventHandler;
                dictionaryOfFabricPieceViewSettings[actualGksFabricPieceViewModel.TableItemFabricPieceViewModel] = actualGksFabricPieceViewModel.GksFabricPieceViewSettings;
                dictionaryOfFabricPieceViewSettings[actualGksFabricPieceViewModel.TableItemFabricPieceViewModel].IsSelected = MixedItemSelectionService.SelectedItems.Contains(actualGksFabricPieceViewModel);

                // Each old piece is cleaned up and removed after its handler is detached and its
                // settings are saved.
                actualGksFabricPieceViewModel.Cleanup();
                MixedItems.Remove(actualGksFabricPieceViewModel);
            }

            // With no selected size, the old pieces have already been removed, so the view is left
            // without fabric pieces.
            if (CurrentSelectedShapeSizeDataViewModel is null)
            {
                return;
            }

            // New pieces receive the captured settings, matched by table item, before they enter
            // MixedItems.
            List<GksFabricPieceViewModel> newGksFabricPieceViewModels = CreateGksFabricPieceViewModels();
            ApplyFabricPieceViewSettings(newGksFabricPieceViewModels, dictionaryOfFabricPieceViewSettings, dictionaryOfFabricPieceNames);
            MixedItems.AddRange(newGksFabricPieceViewModels);
        }

        private List<GksFabricPieceViewModel> CreateGksFabricPieceViewModels()
        {
            List<GksFabricPieceViewModel> gksFabricPieceViewModels = new List<GksFabricPieceViewModel>();
            // Creates one piece per row of the fabric piece table, in table order, using the
            // current Zoom and the shared selection service.
            foreach (ITableItemFabricPieceViewModel tableItemFabricPieceViewModel in ShapeCollectionViewModel.GradingDataViewModel.TableFabricPieceViewModel.Items)
            {
                GksFabricPieceViewModel newGksFabricPieceViewModel = new GksFabricPieceViewModel(tableItemFabricPieceViewModel, Zoom, MixedItemSelectionService, IsDebugShowDebugOutput);
                gksFabricPieceViewModels.Add(newGksFabricPieceViewModel);
                newGksFabricPieceViewModel.RepositionRequestHandler += GksFabricPieceViewModelOnRepositionRequestEventHandler;

                // These are the shapes of this piece in the selected size. They form the visible
                // list unless all sizes are shown, and they also mark which visible shapes belong
                // to the active size.
                List<ISingleShapeDataViewModel> singleShapeViewModelsInActiveSizeForThisFabricPiece =
                    CurrentSelectedShapeSizeDataViewModel.SingleShapeCollection.Where(m => m.FabricPieceViewModel.Equals(tableItemFabricPieceViewModel)).ToList();
                // With all sizes shown, shapes for this piece are taken from every size in
                // ShapeSizeCollection order; otherwise only the selected size's shapes are used.
                IEnumerable<ISingleShapeDataViewModel> currentlyVisibleSingleShapeViewModels = IsAllSizesVisible
                                                                                                   ? ShapeCollectionViewModel.ShapeSizeCollection.SelectMany(m => m.SingleShapeCollection.Where(singleShapeViewModel => singleShapeViewModel.FabricPieceViewModel.Equals(tableItemFabricPieceViewModel)))
                                                                                                   : singleShapeViewModelsInActiveSizeForThisFabricPiece;
                // The last constructor argument is true only for shapes that belong to the
                // selected size.
                List<GksSingleShapeViewModel> gksSingleShapeViewModels = currentlyVisibleSingleShapeViewModels.Select(singleShapeViewModel => new GksSingleShapeViewModel(this, newGksFabricPieceViewModel, singleShapeViewModel, singleShapeViewModelsInActiveSizeForThisFabricPiece.Contains(singleShapeViewModel))).ToList();
                // The list is passed in the order built above, so with all sizes shown its last
                // entry comes from the last size listed.
                SingleShapeHelper.SetActiveSingleShapeToLastEntryInList(gksSingleShapeViewModels);
                newGksFabricPieceViewModel.GksSingleShapeViewModels = gksSingleShapeViewModels;
            }

            return gksFabricPieceViewModels;
        }

        /// <summary>
        /// Deletes the selected and visible parts of the active shape when there are any. Otherwise
        /// it falls back to deleting fabric pieces and reference images.
        /// </summary>
        private void DeleteItems()
        {
            // Only pieces whose table item has IsShowAndUseShape set contribute parts, and only
            // from their active single shape.
            List<SingleShapePartViewModel> currentSelectedOrVisibleSingleShapePartViewModels = MixedItems.OfType<GksFabricPieceViewModel>()
                                                                                                         .Where(item => item.TableItemFabricPieceViewModel.IsShowAndUseShape)
                                                                                                         .Select(m => m.ActiveGksSingleShapeViewModel)
                                                                                                         .SelectMany(SingleShapeHelper.GetCurrentSelectedAndVisibleSingleShapePartViewModels)
                                                                                                         .ToList();
            if (currentSelectedOrVisibleSingleShapePartViewModels.Any())
            {
                ViewModelCommandHelper.DeleteSingleShapeParts(currentSelectedOrVisibleSingleShapePartViewModels);
            }
            else
            {
                // Both commands run without a CanExecute check at this level.
                DeleteFabricPieceCommand.Execute();
                DeleteReferenceImageCommand.Execute();
            }
        }

        private void DeselectAll()
        {
            // Takes every fabric piece, selected or not, and removes them all from the selection;
            // reference images are not affected.
            List<GksFabricPieceViewModel> selectedFabricPieceViewModels = MixedItems.OfType<GksFabricPieceViewModel>().ToList();
            MixedItemSelectionService.RemoveFromSelection(selectedFabricPieceViewModels);
            // Single shape part selection is cleared separately from the mixed item selection.
            ClearSingleShapePartSelection();
        }

        private void GksFabricPieceViewModelOnRepositionRequestEventHandler(object sender, EventArgs eventArgs)
        {
            // Only sets a flag, which defers the rebuild until OnTransactionClosed runs.
            UpdateKindAfterTransaction |= UpdateKindAfterTransaction.FabricPieces;
        }

        private void GradingShapeViewOptionViewModelOnChanged(object sender, EventArgs<GradingShapeViewOptionProperties> e)
        {
            // Of the option changes, only ShowMixedItemBorderAlways triggers a recalculation of
            // offsets and sizes.
            if (e.Argument == GradingShapeViewOptionProperties.ShowMixedItemBorderAlways)
            {
                CalculateOffsetsAndSizes();
            }
        }

        private void RenameSelectedFabricPiece()
        {
            // Renaming starts only when exactly one fabric piece is selected; with none or
            // several, nothing happens.
            List<GksFabricPieceViewModel> selectedFabricPieces = MixedItems.OfType<GksFabricPieceViewModel>().Where(m => m.IsSelected).ToList();
            if (selectedFabricPieces.Count == 1)
            {
                selectedFabricPieces.First().IsRenamingTextBlockInEditMode = true;
            }
        }

        private void SelectAll()
        {
            // Selects all fabric pieces; reference images are not added.
            List<GksFabricPieceViewModel> fabricPieceViewModels = MixedItems.OfType<GksFabricPieceViewModel>().ToList();
            MixedItemSelectionService.AddToSelection(fabricPieceViewModels);
        }

        /// <summary>
        /// Cycles through four states of border and header visibility (border, header): off/off,
        /// on/off, on/on, off/on, then back to off/off. Each call changes exactly one flag.
        /// </summary>
        private void ToggleFabricPieceItemBorderVisibility()
        {
            if (IsMixedItemBorderAlwaysVisible == false && IsMixedItemHeaderAlwaysVisible == false)
            {
                IsMixedItemBorderAlwaysVisible = true;
            }
            else if (IsMixedItemBorderAlwaysVisible == true && IsMixedItemHeaderAlwaysVisible == false)
            {
                IsMixedItemHeaderAlwaysVisible = true;
            }
            else if (IsMixedItemBorderAlwaysVisible == true && IsMixedItemHeaderAlwaysVisible == true)
            {
                IsMixedItemBorderAlwaysVisible = false;
            }
            else if (IsMixedItemBorderAlwaysVisible == false && IsMixedItemHeaderAlwaysVisible == true)
            {
                IsMixedItemHeaderAlwaysVisible = false;
            }
        }
    }
}
