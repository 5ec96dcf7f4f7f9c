/*
 * Presents a single shape from a shape collection as exactly one GksSingleShapeViewModel, built
 * from the ISingleShapeData given to the constructor. The constructor sets display defaults,
 * builds that shape view model through UpdateMixedItems, and then loads the view state from the
 * line-shape view option view model. Overridden base members for offset calculation, cleanup,
 * selection clearing and related-part lookup all delegate to that one shape view model. Cursor
 * keys move the selected shape parts through the line-shape shaping business, with each kind of
 * part wrapped in its own transaction unit inside a merged transaction. Ribbon commands reset,
 * load or save the user view defaults, going through LoadLastOptions and SaveLastOptions so the
 * view and the option view model stay in step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using GongSolutions.Wpf.DragDrop;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.Dialogs.Shape.SingleShapeProperties;
using Phx.Components.UI.GksViews.Common.Helpers;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShape;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts;
using Phx.Extensions.UI;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Option.ViewOption.Shape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using static Phx.Components.ViewModelFactory.ViewModel;
using Phx.Components.UI.GksViews.Common.ViewModels;
using Phx.Components.Business;
using Phx.Components.ViewModelFactory.Option.ViewOption;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;

namespace Phx.Components.UI.GksViews.Views.LineShapeView
{
    /// <summary>
    /// Holds one shape instead of a list of shapes; the base class supplies the option view model,
    /// the drawing tools controller and the hot-key fallback used below.
    /// </summary>
    public sealed class LineShapeViewViewModel : GksViewViewModelBase, IDropTarget
    {
        #region private members

        private bool isAutoFitContent;

        /// <summary>
        /// Stored outside the option view model: LoadLastOptions reads it from InterProcessData and
        /// SaveLastOptions writes it back there.
        /// </summary>
        private bool isExpanded;

        /// <summary>
        /// Replaced on every UpdateMixedItems call; stays null when no ShapeCollectionViewModel was
        /// available at creation time.
        /// </summary>
        private GksSingleShapeViewModel theOneAndOnlyGksSingleShapeViewModel;

        #endregion

        #region constructor and destructor

        public LineShapeViewViewModel(ISingleShapeData singleShapeData, ILineShapeViewOptionViewModel lineShapeViewOptionViewModel)
            : base(lineShapeViewOptionViewModel)
        {

            #region Set properties

            // The lowest zoom this view allows.
            MinZoomFactor = 0.2;
            IsViewInStitchUnit = true;
            IsMarkPointImagesVisible = true;
            // Must be set before UpdateMixedItems runs, because UpdateMixedItems returns at once
            // while SingleShapeData is null.
            this.SingleShapeData = singleShapeData;
            ShapeCollection = singleShapeData.ShapeCollection;

            #endregion

            // The shape view model is built first; LoadLastOptions then overwrites defaults set
            // above, such as IsMarkPointImagesVisible, with the stored option values.
            UpdateMixedItems();
            LoadLastOptions();
            LoadLastShapeDataSettings();
        }


        #endregion

        #region notified properties

        public bool IsAutoFitContent
        {
            get => this.isAutoFitContent;

            set
            {
                // An unchanged value returns early, so bindings get no change notification.
                if (this.isAutoFitContent == value)
                {
                    return;
                }
                this.isAutoFitContent = value;
                this.OnAutoPropertyChanged();
            }
        }

        public bool IsExpanded
        {
            get => this.isExpanded;

            set
            {
                if (this.isExpanded == value)
                {
                    return;
                }
                this.isExpanded = value;
                this.OnAutoPropertyChanged();
            }
        }

        public ISingleShapeData SingleShapeData { get; }

        /// <summary>
        /// the one and only gks single shape
        /// not indexable
        /// </summary>
        public GksSingleShapeViewModel TheOneAndOnlyGksSingleShapeViewModel
        {
            get => this.theOneAndOnlyGksSingleShapeViewModel;

            set
            {
                // Compares by reference, so assigning the instance already held neither
                // re-initialises the visualization nor raises a notification.
                if (ReferenceEquals(this.theOneAndOnlyGksSingleShapeViewModel, value))
                {
                    return;
                }
                this.theOneAndOnlyGksSingleShapeViewModel = value;

                // Assigning null skips the visualization setup, but the change is still announced.
                if (TheOneAndOnlyGksSingleShapeViewModel != null)
                {
                    InitShapeElementsVisualizationThings(TheOneAndOnlyGksSingleShapeViewModel.SingleShapeDataViewModel);
                }

                OnAutoPropertyChanged();
            }
        }

        #endregion

        #region ActionCommand

        /// <summary>
        /// Created lazily on first access through ??=, so every later read returns the same command
        /// instance; the other ribbon commands below work the same way.
        /// </summary>
        public ActionRibbonCommand OpenSingleShapePropertiesDialogCommand => openSingleShapePropertiesDialogCommand ??= new ActionRibbonCommand(OpenSingleShapePropertiesDialogCommand_Executed) { LabelTranslationKey = "SingleShapeBox_OpenLineProperties" };

        /// <summary>
        /// The base keeps the constructor's option view model as ShapeViewOptionViewModel; this
        /// as-cast exposes the line-specific members used by the option methods.
        /// </summary>
        public ILineShapeViewOptionViewModel LineShapeViewOptionsViewModel => this.ShapeViewOptionViewModel as ILineShapeViewOptionViewModel;

        public ActionRibbonCommand ResetUserViewSettingsCommand => resetUserViewSettingsCommand ??= new ActionRibbonCommand(OnResetUserViewSettingsCommandExecute) { LabelTranslationKey = "ViewOptionsCommand_Reset" };

        public ActionRibbonCommand RestoreUserViewSettingsCommand => restoreUserViewSettingsCommand ??= new ActionRibbonCommand(OnLoadUserViewSettingsCommandExecute) { LabelTranslationKey = "ViewOptionsCommand_Load" };

        public ActionRibbonCommand SaveUserViewSettingsCommand => saveUserViewSettingsCommand ??= new ActionRibbonCommand(OnSaveUserViewSettingsCommandExecute) { LabelTranslationKey = "ViewOptionsCommand_Save" };

        private ActionRibbonCommand openSingleShapePropertiesDialogCommand;

        private ActionRibbonCommand resetUserViewSettingsCommand;

        private ActionRibbonCommand restoreUserViewSettingsCommand;

        private ActionRibbonCommand saveUserViewSettingsCommand;

        #endregion

        #region public methods

        public override void CalculateOffsetsAndSizes()
        {
            TheOneAndOnlyGksSingleShapeViewModel?.CalculateOffsetAndSize();
        }

        /// <summary>
        /// Recalculates only when the given view model equals the held one; any other shape view
        /// model is ignored.
        /// </summary>
        public override void CalculateOffsetsAndSizes(GksSingleShapeViewModel gksSingleShapeViewModel)
        {
            if (gksSingleShapeViewModel.Equals(TheOneAndOnlyGksSingleShapeViewModel))
            {
                TheOneAndOnlyGksSingleShapeViewModel.CalculateOffsetAndSize();
            }
        }

        /// <summary>
        /// The base cleanup runs before the held shape view model is cleaned up.
        /// </summary>
        public override void Cleanup()
        {
            base.Cleanup();
            TheOneAndOnlyGksSingleShapeViewModel.Cleanup();
        }

        public override void ClearSingleShapePartSelection()
        {
            base.ClearSingleShapePartSelection();
            TheOneAndOnlyGksSingleShapeViewModel.ClearSingleShapePartSelectionNotInGlobalStatus();
        }

        /// <summary>
        /// Checks run in a fixed order: arrow keys first, then configured hot-key actions, then
        /// line-point insertion, then the selected shape element wrapper, and last the base class.
        /// Screen Up maps to +1 on Y and Down to -1, so Y grows upward.
        /// </summary>
        public override bool HandleHotKey(KeyEventArgs e)
        {
            var movedVector = new Point();

            switch (e.Key)
            {
                case Key.Right: movedVector.X = 1; break;
                case Key.Left: movedVector.X = -1; break;
                case Key.Down: movedVector.Y = -1; break;
                case Key.Up: movedVector.Y = 1; break;
            }

            // Only the four arrow keys change the vector from its default of (0,0); any arrow key
            // is reported as handled even when nothing is selected to move.
            if (movedVector != default(Point))
            {
                // Control modifier multiplies the move
                if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
                {
                    // Control scales each axis by ten, so Control+Left gives (-10, 0).
                    movedVector = movedVector.Multiply(10);
                }

                MoveSelectedShapeParts(movedVector);
                return true;
            }

            // Resolves the configured action for this view and key event.
            var hotKey = HotkeyConfiguration.GetHotKeyAction(this, e);
            switch (hotKey)
            {
                case HotkeyActions.FabricPiece_DeleteShapePointsAndShapeMarks: ViewModelCommandHelper.DeleteSelectedSingleShapePartsCommandHandler(theOneAndOnlyGksSingleShapeViewModel); return true;
                case HotkeyActions.FabricPiece_CancelShapePartSelection: ClearSingleShapePartSelection(); return true;
            }

            if (hotKey == HotkeyActions.LineComponent_InsertLinePointAfterFixedPose)
            {
                TheOneAndOnlyGksSingleShapeViewModel.InsertShapeLine();
                return true;
            }

            // try to avoid taking care about case of KniteditRangePlacementViewModel, because we can get an unclean list here with SingleShapeParts viewmodels and use only one for execution
            bool? tryForKnittingRangePlacement = CurrentSelectedShapeElementDataWrapperViewModel?.HandleHotKey(e);
            // A null result means no shape element wrapper is selected, so the key falls through
            // to the base class.
            if (tryForKnittingRangePlacement != null && (bool)tryForKnittingRangePlacement)
            {
                return true;
            }

            return base.HandleHotKey(e);
        }

        /// <summary>
        /// The old shape view model is cleaned up before its replacement is created, and the active
        /// drawing tool is reset so it does not keep state from the old instance.
        /// </summary>
        public override void UpdateMixedItems()
        {
            if (SingleShapeData == null) { return; }

            theOneAndOnlyGksSingleShapeViewModel?.Cleanup();
            CreateGksSingleShapeViewModel(SingleShapeData);
            this.DrawingToolsController.CurrentActiveDrawingTool.Reset();
        }

        public override void UpdateAllStitchRasterContours()
        {
            TheOneAndOnlyGksSingleShapeViewModel?.CreateStitchRasterContoursForBody();
        }

        #endregion

        #region protected methods

        /// <summary>
        /// Wraps the single shape in a one-element array so the base overload can search it like a
        /// list of shapes; the next two overloads do the same.
        /// </summary>
        protected override IEnumerable<SingleShapePartViewModel> FindRelatedViewModels(FreeShapeMarkViewModel freeShapeMarkViewModel) => FindRelatedViewModels(freeShapeMarkViewModel, new[] { TheOneAndOnlyGksSingleShapeViewModel });

        protected override IEnumerable<SingleShapePartViewModel> FindRelatedViewModels(MainShapeLineViewModel mainShapeLineViewModel) => FindRelatedViewModels(mainShapeLineViewModel, new[] { TheOneAndOnlyGksSingleShapeViewModel });

        protected override IEnumerable<SingleShapePartViewModel> FindRelatedViewModels(MainShapeLinePointViewModel mainShapeLinePointViewModel) => FindRelatedViewModels(mainShapeLinePointViewModel, new[] { TheOneAndOnlyGksSingleShapeViewModel });

        /// <summary>
        /// Mirrors SaveLastOptions field for field. The casts to IShapeViewOptionViewModel and
        /// IViewOptionBaseViewModel pick those interfaces' members on the line option view model,
        /// and the stored offset becomes the initial scroll position.
        /// </summary>
        protected override void LoadLastOptions()
        {
            this.IsExpanded = this.InterProcessData.GetLineShapeShapeElementsExpanded();     
            this.IsSymmetryAxisVisible                    = ((IShapeViewOptionViewModel)          LineShapeViewOptionsViewModel).ShowSymmetryAxis;
            this.IsStitchRasterVisible                    = ((IShapeViewOptionViewModel)          LineShapeViewOptionsViewModel).ShowStitchRaster;
            this.IsDiagramAxisVisible                     = LineShapeViewOptionsViewModel.ShowDiagramAxis;
            this.IsControlDimensionVisible                = ShapeViewOptionViewModel.ShowControlDimension;
            this.IsMarkPointImagesVisible                 = ((IShapeViewOptionViewModel)          LineShapeViewOptionsViewModel).ShowMarkPointImages;
            this.IsMoveShapeLinePointsViaCursorKeys       = LineShapeViewOptionsViewModel.IsMoveShapeLinePointsViaCursorKeys;
            this.Zoom              = ((IViewOptionBaseViewModel)           LineShapeViewOptionsViewModel).Zoom;
            this.ScrollViewerInitialOffset                = ((IViewOptionBaseViewModel)           LineShapeViewOptionsViewModel).ScrollViewerOrNeedlePositionOffset.ToPoint();
        }

        /// <summary>
        /// Writes the current view state into the option view model; the current scroll offset is
        /// converted back to a position.
        /// </summary>
        protected override void SaveLastOptions()
        {
            this.InterProcessData.SetLineShapeShapeElementsExpanded(IsExpanded);
            this.ShapeViewOptionViewModel.ShowSymmetryAxis                                    =          IsSymmetryAxisVisible;
            this.ShapeViewOptionViewModel.ShowStitchRaster                                    =          IsStitchRasterVisible;
            LineShapeViewOptionsViewModel.ShowDiagramAxis                                     =          IsDiagramAxisVisible;
            this.ShapeViewOptionViewModel.ShowControlDimension                                =          IsControlDimensionVisible;
            this.ShapeViewOptionViewModel.ShowMarkPointImages                                 =          IsMarkPointImagesVisible;
            LineShapeViewOptionsViewModel.IsMoveShapeLinePointsViaCursorKeys                  =          IsMoveShapeLinePointsViaCursorKeys;
            this.ShapeViewOptionViewModel.           Zoom                                     =          Zoom;
            this.ShapeViewOptionViewModel.           ScrollViewerOrNeedlePositionOffset       =          ScrollViewerCurrentOffset.ToPosition();
        }

        #endregion

        #region private methods

        /// <summary>
        /// Returns without changes when nothing is selected or the shaping business is not a
        /// line-shape business. Grading points, line-dependent marks, additional elements and
        /// knitting range placements move only when IsMoveShapeLinePointsViaCursorKeys is set;
        /// control dimensions move in every case.
        /// </summary>
        private void MoveSelectedShapeParts(Point moveDelta)
        {
            var selectedSingleShapePartViewModels = SingleShapeHelper.GetCurrentSelectedSingleShapePartViewModels(TheOneAndOnlyGksSingleShapeViewModel).ToList();
            if (!selectedSingleShapePartViewModels.Any() || ShapingBusiness is not IShapingLineShape shapingLineShapeBusiness)
            {
                return;
            }

            // Groups the per-kind transaction units below; it is closed at the end of the method.
            var transactionUnit = new MergedTransaction();
            #region shape layout

            if (IsMoveShapeLinePointsViaCursorKeys)
            {
                // if setting changed to move shape line points via cursor keys
                var selectedGradingPointViewModels = selectedSingleShapePartViewModels.OfType<GksGradingPointViewModel>().Where(m => m.FixedDirectionTypeOfPoint != FixedDirectionType.FixedPosition || false /* other version: m.TableItemGradingPointViewModel.OriginKind == OriginKind.FitsPattern (OriginKind holds no FitsPattern) */).ToList();

                var gradingPoints = selectedGradingPointViewModels.OfType<MainShapeLinePointViewModel>().Select(m => m.TableItemGradingPointViewModel).ToList();
                // Grading points are gathered from both selected line points and selected shape
                // marks, so one business call moves them together.
                gradingPoints.AddRange(selectedGradingPointViewModels.OfType<ShapeMarkViewModelBase>().Select(x => x.TableItemGradingPointViewModel));
                if (gradingPoints.Any())
                {
                    // The using declaration disposes the unit at the end of this if-block, after
                    // the move call.
                    using var transactionUnitShapeLayout = new TransactionUnit(TransactionId.TransactionLineEditorGradingPointMoveLineShape);
                    // Deltas are rounded to whole stitches; a Control+Right move passes 10 and 0.
                    shapingLineShapeBusiness.SingleShapeBusiness.MoveGradingPointsForLineShape(TheOneAndOnlyGksSingleShapeViewModel.SingleShapeDataViewModel, gradingPoints, (int)Math.Round(moveDelta.X), (int)Math.Round(moveDelta.Y));
                }

                // Marks whose line grading point is already in the moved set are left out, so they
                // are not moved a second time on top of their point.
                var relatedShapeMarkViewModels = selectedSingleShapePartViewModels
                                                .OfType<LineDependentShapeMarkViewModel>()
                                                .Where(m => !gradingPoints.Contains(m.TableItemShapeLineViewModel.TableItemGradingPointViewModel))
                                                .ToList();
                if (relatedShapeMarkViewModels.Any())
                {
                    using var transactionUnitShapeLayout = new TransactionUnit(TransactionId.TransactionLineEditorGradingPointMoveLineShape);
                    foreach (var shapeMarkViewModel in relatedShapeMarkViewModels)
                    {
                        shapeMarkViewModel.TableItemShapeMarkViewModel.OffsetXInStitchesAtShapeLine += (int)Math.Round(moveDelta.X);
                        shapeMarkViewModel.TableItemShapeMarkViewModel.OffsetYInStitchesAtShapeLine += (int)Math.Round(moveDelta.Y);
                        // After the stitch offsets change, the mark's absolute position is
                        // recomputed from its line.
                        shapingLineShapeBusiness.ShapeMarkBusiness.UpdateLineDependentAbsolutePosition(shapeMarkViewModel.TableItemShapeMarkViewModel);
                    }
                }
            #endregion

            #region AdditionalShapeElementViewModel
                // Locked or hidden shape elements are skipped.
                var additionalShapeElementViewModels = selectedSingleShapePartViewModels.OfType<AdditionalShapeElementViewModel>().Where(m => !m.ShapeElementDataViewModel.IsLocked && m.ShapeElementDataViewModel.IsVisible).ToList();
                if (additionalShapeElementViewModels.Any())
                {
                    using var transactionUnitShapeLayout = new TransactionUnit(TransactionId.TransactionLineEditorShapeElementMoveShapeElement);
                    foreach (var shapeElementViewModel in additionalShapeElementViewModels)
                    {
                        // The first call passes true with the horizontal offset plus the X delta,
                        // the second passes false with the vertical offset plus the Y delta.
                        shapingLineShapeBusiness.FabricPieceBusiness.SetAnchorOffsetOfShapeElement(shapeElementViewModel.ShapeElementDataViewModel, true, shapeElementViewModel.ShapeElementDataViewModel.ShapeElementAnchorViewModel.HorizontalOffsetInStitches + (int)Math.Round(moveDelta.X));
                        shapingLineShapeBusiness.FabricPieceBusiness.SetAnchorOffsetOfShapeElement(shapeElementViewModel.ShapeElementDataViewModel, false, shapeElementViewModel.ShapeElementDataViewModel.ShapeElementAnchorViewModel.VerticalOffsetInStitches + (int)Math.Round(moveDelta.Y));
                    }
                }
            #endregion

            #region KnittingRangePlacementViewModel
                var knittingRangePlacementViewModels = selectedSingleShapePartViewModels.OfType<KnittingRangePlacementViewModel>().ToList();
                if (knittingRangePlacementViewModels.Any())
                {
                    foreach (var knittingRangePlacementViewModel in knittingRangePlacementViewModels)
                    {
                        // Each placement gets its own transaction unit, disposed at the end of
                        // each loop pass.
                        using var transactionUnitPanels = new TransactionUnit(TransactionId.TransactionLineEditorKnittingRangePlacement3dmoving);

                        var yCoordinateForCalculateOffsetToReferencePoint = knittingRangePlacementViewModel.GksSingleShapeViewModel.SingleShapeDataViewModel.StitchDensityTo;
                        var panelRowsForCalculateOffsetToReferencePoint = knittingRangePlacementViewModel.GksSingleShapeViewModel.SingleShapeDataViewModel.FabricPieceViewModel.StitchDensityPatternViewModel.Rows;

                        // Only the Y delta applies, scaled by StitchDensityTo divided by Rows;
                        // with Rows 20 and StitchDensityTo 10 the divisor is 2, so a Control+Up
                        // move of 10 adds 5 to the offset.
                        var displayDeltaOffset = moveDelta.Y / (panelRowsForCalculateOffsetToReferencePoint / yCoordinateForCalculateOffsetToReferencePoint);

                        knittingRangePlacementViewModel.KnittingRangePlacementDataViewModel.OffsetToReferencePoint += displayDeltaOffset;
                        // Tells the business which property changed so it can update the
                        // placement.
                        shapingLineShapeBusiness.KnittingRangePlacementBusiness.UpdateKnittingRangePlacement(knittingRangePlacementViewModel.KnittingRangePlacementDataViewModel, KnittingRangePlacementDataProperties.OffsetToReferencePoint);
                    }
                }
            }
            #endregion

            #region ControlDimensionViewModel
            var controlDimensionViewModels = selectedSingleShapePartViewModels.OfType<ControlDimensionViewModel>().ToList();
            if (controlDimensionViewModels.Any())
            {
                using var transactionUnitControlDimension = new TransactionUnit(TransactionId.TransactionLineEditorControlDimensionSetTextPosition);
                foreach (var controlDimensionViewModel in controlDimensionViewModels)
                {
                    // A horizontal dimension moves its offset with the Y delta and a vertical one
                    // with the X delta, so the offset always changes across the dimension line.
                    if (controlDimensionViewModel.IsHorizontal)
                    {
                        // horizontal
                        controlDimensionViewModel.OffsetToStartPoint += moveDelta.Y;
                    }
                    else
                    {
                        // vertical
                        controlDimensionViewModel.OffsetToStartPoint += moveDelta.X;
                    }
                }
            }
            #endregion
            transactionUnit.Close();
        }

        private void OnResetUserViewSettingsCommandExecute()
        {
            // The defaults are applied to the option view model first; LoadLastOptions then copies
            // them into the view.
            ViewModelFactory.ViewModel.Factory.GetOptionManagementViewModel().DefaultViewSettingsViewModel.ResetLineShapeViewOptionDefault(LineShapeViewOptionsViewModel);
            LoadLastOptions();
        }

        private void OnLoadUserViewSettingsCommandExecute()
        {
            // Same order as reset: apply the stored defaults, then refresh the view from them.
            ViewModelFactory.ViewModel.Factory.GetOptionManagementViewModel().DefaultViewSettingsViewModel.UseLineShapeViewOptionDefault(LineShapeViewOptionsViewModel);
            LoadLastOptions();
        }

        private void OnSaveUserViewSettingsCommandExecute()
        {
            // The view state is copied into the option view model before it is stored as the
            // default; swapping these steps would store the values from before the user's changes.
            SaveLastOptions();
            ViewModelFactory.ViewModel.Factory.GetOptionManagementViewModel().DefaultViewSettingsViewModel.SetLineShapeViewOptionDefault(LineShapeViewOptionsViewModel);
        }

        private void CreateGksSingleShapeViewModel(ISingleShapeData singleShape)
        {
            // Returns without creating a view model; the previous one has already been cleaned up
            // by UpdateMixedItems.
            if (ShapeCollectionViewModel == null) { return; }
            // Searches every shape size for the first entry whose SingleShape equals the given
            // data; with no match, null is passed on.
            var singleShapeViewModel = this.ShapeCollectionViewModel.ShapeSizeCollection.SelectMany(m => m.SingleShapeCollection).FirstOrDefault(item => item.SingleShape.Equals(singleShape));
            // Assigning through the property runs InitShapeElementsVisualizationThings for the new
            // instance.
            TheOneAndOnlyGksSingleShapeViewModel = new GksSingleShapeViewModel(this, null, singleShapeViewModel, true);

            // Offsets and sizes are computed only after the new instance is in place.
            CalculateOffsetsAndSizes();
        }

        private void OpenSingleShapePropertiesDialogCommand_Executed()
        {
            // Opens the properties dialog on the data view model of the held shape.
            DependencyInjectionFactory.GetInstance<IApplicationService>().DialogContainerService.SingleShapePropertiesDialogService.OpenDialog(this.TheOneAndOnlyGksSingleShapeViewModel.SingleShapeDataViewModel);
        }
        #endregion
    }
}
