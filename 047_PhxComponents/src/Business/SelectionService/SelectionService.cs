/*
 * Keeps the current selection of the shape editor in sixteen selection containers, one per kind of
 * item, and from them derives which ribbon commands may run. The constructor attaches a handler to
 * ten of these containers. Each such change calls UpdateCanExecuteFunctions, which rewrites the
 * private flags that the commands' can-execute lambdas read. Navigation commands step the
 * selection forward, backward or to the mirrored item through the active shaping business, which
 * is found by casting ShapeService.ShapingBase to IShapingGrading or IShapingLineShape. Copy
 * commands pass the selected line or mark to that business inside a TransactionUnit. Batch changes
 * set ignoreUpdate so that the flags are recomputed once at the end instead of once per container.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.GraphicalKnittingStructureRenderer;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.ControlDimensioning;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Dimensioning;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Formula;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Measurement;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FormBorderColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FormPieceRef;

namespace Phx.Components.Business.SelectionService
{
    public class SelectionService : ISelectionService, ICleanup
    {
        /// <summary>
        /// Each selection container below is created once and starts with an empty selection. The
        /// properties are getter-only, so callers change a selection through its container and
        /// never replace the container itself.
        /// </summary>
        public ISelectedElements<ITableItemShapeMarkViewModel> SelectedOriginOrFreeShapeMarkViewModels { get; } = new SelectedElements<ITableItemShapeMarkViewModel>(Enumerable.Empty<ITableItemShapeMarkViewModel>());
        /// <summary>
        /// Main shape lines. The line commands read this container first and fall back to
        /// SelectedShapeSubLineViewModels only when it is empty.
        /// </summary>
        public ISelectedElements<ITableItemShapeLineViewModel> SelectedShapeLineViewModels { get; } = new SelectedElements<ITableItemShapeLineViewModel>(Enumerable.Empty<ITableItemShapeLineViewModel>(), "SelectedShapeLineViewModels");
        public ISelectedElements<ITableItemFormBorderColorViewModel> SelectedFormBorderColorViewModels { get; } = new SelectedElements<ITableItemFormBorderColorViewModel>(Enumerable.Empty<ITableItemFormBorderColorViewModel>(), "SelectedFormBorderColorViewModels");
        public ISelectedElements<ITableItemFormPieceViewModel> SelectedFormPieceViewModels { get; } = new SelectedElements<ITableItemFormPieceViewModel>(Enumerable.Empty<ITableItemFormPieceViewModel>(), "SelectedFormPieceViewModels");
        /// <summary>
        /// No change handler is attached to this container, so changing it does not recompute the
        /// command flags. In this class it is only cleared by PublishClearSelectionOfShapeObjects.
        /// </summary>
        public ISelectedElements<FormPiecePositionInfo> SelectedFormPiecePositionInfos { get; } = new SelectedElements<FormPiecePositionInfo>(Enumerable.Empty<FormPiecePositionInfo>(), "SelectedFormPiecePositionInfos");
        public ISelectedElements<ITableItemShapeLineViewModel> SelectedShapeSubLineViewModels { get; } = new SelectedElements<ITableItemShapeLineViewModel>(Enumerable.Empty<ITableItemShapeLineViewModel>(), "SelectedShapeSubLineViewModels");
        /// <summary>
        /// No change handler is attached here either. The container is not counted in
        /// IsOnlyOneItemSelected and is only cleared by PublishClearSelectionOfShapeObjects.
        /// </summary>
        public ISelectedElements<ITableItemGradingPointGroupingViewModel> SelectedGradingPointsGroupsViewModels { get; } = new SelectedElements<ITableItemGradingPointGroupingViewModel>(Enumerable.Empty<ITableItemGradingPointGroupingViewModel>());
        /// <summary>
        /// Resolved from the dependency injection factory on every read, not cached. Each command
        /// handler and each flag computation therefore uses whatever instance the container returns
        /// at that moment.
        /// </summary>
        public IApplicationService ApplicationService
        {
            get { return DependencyInjectionFactory.GetInstance<IApplicationService>(); }
        }

        /// <summary>
        /// Counted in IsOnlyOneItemSelected but has no change handler. A change here alone leaves
        /// the flags as they were until another subscribed container changes.
        /// </summary>
        public ISelectedElements<ITableItemMeasurementViewModel> SelectedMeasurementViewModels { get; } =
            new SelectedElements<ITableItemMeasurementViewModel>(Enumerable.Empty<ITableItemMeasurementViewModel>());

        /// <summary>
        /// Has a change handler, but it is not counted in IsOnlyOneItemSelected and has no
        /// navigation. It only affects the flags by triggering a recompute.
        /// </summary>
        public ISelectedElements<IGksShapeElementAnchorViewModel> SelectedShapeElementAnchorViewModels { get; } =
            new SelectedElements<IGksShapeElementAnchorViewModel>(Enumerable.Empty<IGksShapeElementAnchorViewModel>());

        /// <summary>
        /// Like measurements: counted in IsOnlyOneItemSelected, but no handler is attached.
        /// </summary>
        public ISelectedElements<ITableItemFormulaViewModel> SelectedFormulaViewModels { get; } =
            new SelectedElements<ITableItemFormulaViewModel>(Enumerable.Empty<ITableItemFormulaViewModel>());
        /// <summary>
        /// Marks owned by a shape line, which are reached through their
        /// TableItemShapeLineViewModel. Free and origin marks are held separately in
        /// SelectedOriginOrFreeShapeMarkViewModels.
        /// </summary>
        public ISelectedElements<ITableItemShapeMarkViewModel> SelectedLineDependentShapeMarkViewModels { get; } = new SelectedElements<ITableItemShapeMarkViewModel>(Enumerable.Empty<ITableItemShapeMarkViewModel>());

        /// <summary>
        /// Has a handler and is counted in the single-item check, but no command acts on it here.
        /// </summary>
        public ISelectedElements<IConcreteDimensioningViewModel> SelectedConcreteDimensioningViewModels { get; } = new SelectedElements<IConcreteDimensioningViewModel>(Enumerable.Empty<IConcreteDimensioningViewModel>());
        /// <summary>
        /// Has a handler but is not counted in IsOnlyOneItemSelected, so selecting a control
        /// dimensioning never enables backward or forward navigation by itself.
        /// </summary>
        public ISelectedElements<ITableItemControlDimensioningViewModel> SelectedControlDimensioningViewModels { get; } = new SelectedElements<ITableItemControlDimensioningViewModel>(Enumerable.Empty<ITableItemControlDimensioningViewModel>());
        /// <summary>
        /// Holds shape line view models, not marks. Its navigation goes through the data-level
        /// GetPreviewOrNextMainShapeLine overload and maps the result back to a view model.
        /// </summary>
        public ISelectedElements<ITableItemShapeLineViewModel> SelectedShapeLinePointViewModels { get; } = new SelectedElements<ITableItemShapeLineViewModel>(Enumerable.Empty<ITableItemShapeLineViewModel>());
        public ISelectedElements<IKnittingRangePlacementDataViewModel> SelectedKnittingRangePlacementDataViewModels { get; } = new SelectedElements<IKnittingRangePlacementDataViewModel>(Enumerable.Empty<IKnittingRangePlacementDataViewModel>());
        /// <summary>
        /// Shape elements are navigated in NavigatePreviousOrNext but are not counted in
        /// IsOnlyOneItemSelected.
        /// </summary>
        public ISelectedElements<IShapeElementDataViewModel> SelectedShapeElementViewModels { get; } = new SelectedElements<IShapeElementDataViewModel>(Enumerable.Empty<IShapeElementDataViewModel>());

        /// <summary>
        /// Attaches the change handlers first and then builds the ribbon commands. Every
        /// can-execute lambda reads one private flag, and these flags start as false. So all
        /// commands report that they cannot run until UpdateCanExecuteFunctions has run at least
        /// once.
        /// </summary>
        public SelectionService()
        {
            SelectedShapeLineViewModels.SelectedItemsChanged += OnSelectedShapeLinesChanged;
            SelectedShapeSubLineViewModels.SelectedItemsChanged += OnSelectedShapeSubLinesChanged;
            SelectedShapeLinePointViewModels.SelectedItemsChanged += OnSelectedShapeLinePointsChanged;
            SelectedLineDependentShapeMarkViewModels.SelectedItemsChanged += OnSelectedShapeMarksOfLinesChanged;
            SelectedOriginOrFreeShapeMarkViewModels.SelectedItemsChanged += OnSelectedOriginOrFreeShapeMarksChanged;
            SelectedShapeElementViewModels.SelectedItemsChanged += OnSelectedShapeElementViewModelsChanged;
            
            SelectedConcreteDimensioningViewModels.SelectedItemsChanged += OnSelectedConcreteDimensioningViewModelsChanged;
            SelectedControlDimensioningViewModels.SelectedItemsChanged += OnSelectedControlDimensioningViewModelsChanged;
            SelectedKnittingRangePlacementDataViewModels.SelectedItemsChanged += OnSelectedKnittingRangePlacementDataViewModelsChanged;
            SelectedShapeElementAnchorViewModels.SelectedItemsChanged += OnSelectedShapeElementAnchorViewModelsChanged;

            // Backward and forward share one rule: exactly one item is selected across the counted
            // containers. Both large and small images are rendered from the same 16-pixel drawing
            // brush, at 32 and 16 pixels.
            NavigateBackwardCommand = new ActionRibbonCommand(OnNavigateBackwardCommandExecute, _ => canNavigateBackward, true)
            {
                ImageSourceLarge = ImageLibrary.LoadDrawingBrush("NavigateBackward16").CreateBitmap(32, 32, true),
                ImageSourceSmall = ImageLibrary.LoadDrawingBrush("NavigateBackward16").CreateBitmap(16, 16, true),
                ImageSourceSmallKey = "NavigateBackward16",
                ImageSourceLargeKey = "NavigateBackward16",
                LabelTranslationKey = "NavigateBackward",
                ScreenTipHeaderTranslationKey = "NavigateBackwardTooltipHeader",
                ScreenTipDescriptionTranslationKey = "NavigateBackwardTooltip"
            };

            NavigateForwardCommand = new ActionRibbonCommand(OnNavigateForwardCommandExecute, _ => canNavigateForward, true)
            {
                ImageSourceLarge = ImageLibrary.LoadDrawingBrush("NavigateForward16").CreateBitmap(32, 32, true),
                ImageSourceSmall = ImageLibrary.LoadDrawingBrush("NavigateForward16").CreateBitmap(16, 16, true),
                ImageSourceSmallKey = "NavigateForward16",
                ImageSourceLargeKey = "NavigateForward16",
                LabelTranslationKey = "NavigateForward",
                ScreenTipHeaderTranslationKey = "NavigateForwardTooltipHeader",
                ScreenTipDescriptionTranslationKey = "NavigateForwardTooltip"
            };

            // Unlike the two commands above, mirrored navigation loads separate 32- and 16-pixel
            // brushes.
            NavigateMirroredCommand = new ActionRibbonCommand(OnNavigateMirroredCommandExecute, _ => canNavigateMirrored, true)
            {
                ImageSourceLarge = ImageLibrary.LoadDrawingBrush("NavigateMirrored32").CreateBitmap(32, 32, true),
                ImageSourceSmall = ImageLibrary.LoadDrawingBrush("NavigateMirrored16").CreateBitmap(16, 16, true),
                ImageSourceSmallKey = "NavigateMirrored16",
                ImageSourceLargeKey = "NavigateMirrored32",
                LabelTranslationKey = "NavigateMirrored",
                ScreenTipHeaderTranslationKey = "NavigateMirroredTooltipHeader",
                ScreenTipDescriptionTranslationKey = "NavigateMirroredTooltip"
            };

            // This command and the curve-properties command below share
            // canCopyShapeLineAttributesToAllSizes. That flag is true only when one main line or
            // one sub line is selected and its shape collection has more than one size.
            ApplyShapeLineAttributesInOtherSizesCommand = new ActionRibbonCommand(OnApplyShapeLineAttributesInOtherSizesCommandExecute, _ => canCopyShapeLineAttributesToAllSizes, true)
            {
                ScreenTipHeaderTranslationKey = "ApplyAttributesInOtherSizesTooltipHeader",
                LabelTranslationKey = "ApplyAttributesInOtherSizes",
                ScreenTipDescriptionTranslationKey = "ApplyAttributesInOtherSizesTooltip"
            };

            ApplyShapeLineCurvePropertiesInOtherSizesCommand = new ActionRibbonCommand(OnApplyShapeLineCurvePropertiesInOtherSizesCommandExecute, _ => canCopyShapeLineAttributesToAllSizes, true)
            {
                ScreenTipHeaderTranslationKey = "ApplyCurveTypeInOtherSizesTooltipHeader",
                LabelTranslationKey = "ApplyCurveTypeInOtherSizes",
                ScreenTipDescriptionTranslationKey = "ApplyCurveTypeInOtherSizesTooltip"
            };

            // Enabled by canCopyShapeMarkLineDependedToAllSizes. The line, sub-line and
            // line-dependent-mark blocks of UpdateCanExecuteFunctions can each set this flag.
            ApplyShapeMarkLineDependedInOtherSizesCommand = new ActionRibbonCommand(OnApplyShapeMarkLineDependedInOtherSizesCommandExecute, _ => canCopyShapeMarkLineDependedToAllSizes, true)
            {
                ScreenTipHeaderTranslationKey = "ApplyShapeMarksInOtherSizesTooltipHeader",
                LabelTranslationKey = "ApplyShapeMarksInOtherSizes",
                ScreenTipDescriptionTranslationKey = "ApplyShapeMarksInOtherSizesTooltip"
            };

            // Enabled only through the origin/free mark block, which checks the size count of the
            // pattern project's shape collection.
            ApplyShapeMarkFreeInOtherSizesCommand = new ActionRibbonCommand(OnApplyShapeMarkFreeInOtherSizesCommandExecute, _ => canCopyShapeMarkFreeToAllSizes, true)
            {
                ScreenTipHeaderTranslationKey = "ApplyShapeMarkPointsInOtherSizesTooltipHeader",
                LabelTranslationKey = "ApplyShapeMarkPointsInOtherSizes",
                ScreenTipDescriptionTranslationKey = "ApplyShapeMarkPointsInOtherSizesTooltip"
            };

            // Enabled when the single selected main line or sub line has a mirrored counterpart.
            CopyShapeLineAttributesToMirroredShapeLineCommand = new ActionRibbonCommand(OnCopyShapeLineAttributesToMirroredShapeLineCommandExecute, _ => canCopyAttributesToMirroredLine, true)
            {
                ScreenTipHeaderTranslationKey = "CopyShapeLineAttributesToMirroredShapeLineTooltipHeader",
                LabelTranslationKey = "CopyShapeLineAttributesToMirroredShapeLine",
                ScreenTipDescriptionTranslationKey = "CopyShapeLineAttributesToMirroredShapeLineTooltip"
            };

            // Only the main-line block can set this flag to true. The sub-line block forces it
            // back to false.
            CopyShapeMarkLineDependedToMirroredShapeLineCommand = new ActionRibbonCommand(OnCopyShapeMarkLineDependedToMirroredShapeLineCommandExecute, _ => canCopyShapeMarkLineDependedToMirroredLine, true)
            {
                ScreenTipHeaderTranslationKey = "CopyShapeMarksToMirroredShapeLineTooltipHeader",
                LabelTranslationKey = "CopyShapeMarksToMirroredShapeLine",
                ScreenTipDescriptionTranslationKey = "CopyShapeMarksToMirroredShapeLineTooltip"
            };

            // Set by both the origin/free mark block and the line-dependent mark block, so a
            // single selected line-dependent mark also enables this command.
            CopyShapeMarkFreeAttributesToMirroredShapeMarkCommand = new ActionRibbonCommand(OnCopyShapeMarkFreeAttributesToMirroredShapeMarkCommandExecute, _ => canCopyAttributesToMirroredMark, true)
            {
                ScreenTipHeaderTranslationKey = "CopyShapeMarkPointToMirroredShapeMarkPointTooltipHeader",
                LabelTranslationKey = "CopyShapeMarkPointToMirroredShapeMarkPoint",
                ScreenTipDescriptionTranslationKey = "CopyShapeMarkPointToMirroredShapeMarkPointTooltip"
            };
        }

        /// <summary>
        /// The seven copy and apply commands are assigned once in the constructor and exposed only
        /// as ICommand.
        /// </summary>
        public ICommand ApplyShapeLineAttributesInOtherSizesCommand { get; }
        public ICommand ApplyShapeLineCurvePropertiesInOtherSizesCommand { get; }
        public ICommand ApplyShapeMarkFreeInOtherSizesCommand { get; }
        public ICommand ApplyShapeMarkLineDependedInOtherSizesCommand { get; }
        public ICommand CopyShapeLineAttributesToMirroredShapeLineCommand { get; }
        public ICommand CopyShapeMarkFreeAttributesToMirroredShapeMarkCommand { get; }
        public ICommand CopyShapeMarkLineDependedToMirroredShapeLineCommand { get; }

        /// <summary>
        /// Only removes this service from the EventAggregator. The selection change handlers
        /// attached in the constructor stay on the containers.
        /// </summary>
        public void Cleanup()
        {
            EventAggregator.Unsubscribe(this);
        }
        /// <summary>
        /// Empties every one of the sixteen containers. Setting ignoreUpdate first makes each
        /// change handler's call to UpdateCanExecuteFunctions return at once, so sixteen recomputes
        /// become one at the end.
        /// </summary>
        public void PublishClearSelectionOfShapeObjects()
        {
            ignoreUpdate = true;
            SelectedShapeLineViewModels.SetSelectedItems(Enumerable.Empty<ITableItemShapeLineViewModel>());
            SelectedShapeSubLineViewModels.SetSelectedItems(Enumerable.Empty<ITableItemShapeLineViewModel>());
            SelectedShapeLinePointViewModels.SelectedItems = Enumerable.Empty<ITableItemShapeLineViewModel>();
            SelectedOriginOrFreeShapeMarkViewModels.SelectedItems = Enumerable.Empty<ITableItemShapeMarkViewModel>();
            SelectedLineDependentShapeMarkViewModels.SelectedItems = Enumerable.Empty<ITableItemShapeMarkViewModel>();
            SelectedShapeElementViewModels.SelectedItems = Enumerable.Empty<IShapeElementDataViewModel>();
            SelectedShapeElementAnchorViewModels.SelectedItems = Enumerable.Empty<IGksShapeElementAnchorViewModel>();
            SelectedConcreteDimensioningViewModels.SelectedItems = Enumerable.Empty<IConcreteDimensioningViewModel>();
            SelectedControlDimensioningViewModels.SelectedItems = Enumerable.Empty<ITableItemControlDimensioningViewModel>();
            SelectedKnittingRangePlacementDataViewModels.SelectedItems = Enumerable.Empty<IKnittingRangePlacementDataViewModel>();
            SelectedMeasurementViewModels.SelectedItems = Enumerable.Empty<ITableItemMeasurementViewModel>();
            SelectedFormulaViewModels.SelectedItems = Enumerable.Empty<ITableItemFormulaViewModel>();
            SelectedGradingPointsGroupsViewModels.SelectedItems = Enumerable.Empty<ITableItemGradingPointGroupingViewModel>();
            SelectedFormBorderColorViewModels.SelectedItems = Enumerable.Empty<ITableItemFormBorderColorViewModel>();
            SelectedFormPieceViewModels.SelectedItems = Enumerable.Empty<ITableItemFormPieceViewModel>();
            SelectedFormPiecePositionInfos.SelectedItems = Enumerable.Empty<FormPiecePositionInfo>();
            // Must be reset before the final call, otherwise UpdateCanExecuteFunctions would
            // return early and all flags would keep their stale values.
            ignoreUpdate = false;
            UpdateCanExecuteFunctions();
        }

        /// <summary>
        /// Takes the first selected main line, or else the first selected sub line. It then runs
        /// two copies in order, geometry and then attributes, within one TransactionUnit scope.
        /// </summary>
        private void OnApplyShapeLineAttributesInOtherSizesCommandExecute()
        {
            ITableItemShapeLineViewModel selectedShapineLine = SelectedShapeLineViewModels.SelectedItems.FirstOrDefault();
            if (selectedShapineLine == null)
                selectedShapineLine = SelectedShapeSubLineViewModels.SelectedItems.FirstOrDefault();

            // With nothing selected, no transaction is opened.
            if (selectedShapineLine != null)
            {
                using (TransactionUnit unitOfWork = new TransactionUnit(TransactionId.Table_ShapeLine_GksItemChanged))
                {
                    // When ShapingBase is not an IShapingGrading, the null-conditional calls skip
                    // both copies, but the TransactionUnit is still created and disposed.
                    IShapingGrading shapingGrading = ApplicationService.ShapeService.ShapingBase as IShapingGrading;
                    shapingGrading?.SingleShapeBusiness.CopyShapeLineDataToMirrorredSideOrToAllSizes(CopyShapeLineDataKind.CopyShapeLineGeometryToAllSizes, selectedShapineLine);
                    shapingGrading?.SingleShapeBusiness.CopyShapeLineDataToMirrorredSideOrToAllSizes(CopyShapeLineDataKind.CopyShapeLineAttributesToAllSizes, selectedShapineLine);
                }
            }
        }
        /// <summary>
        /// Same line choice as the attributes command, but it copies only the geometry kind. The
        /// transaction is opened only when grading shaping is active.
        /// </summary>
        private void OnApplyShapeLineCurvePropertiesInOtherSizesCommandExecute()
        {
            ITableItemShapeLineViewModel selectedShapineLine = SelectedShapeLineViewModels.SelectedItems.FirstOrDefault();
            if (selectedShapineLine == null)
                selectedShapineLine = SelectedShapeSubLineViewModels.SelectedItems.FirstOrDefault();

            if (selectedShapineLine != null)
            {
                IShapingGrading shapingGrading = ApplicationService.ShapeService.ShapingBase as IShapingGrading;
                if (shapingGrading != null)
                {
                    using (TransactionUnit unitOfWork = new TransactionUnit(TransactionId.Table_ShapeLine_GksItemChanged))
                    {
                        shapingGrading.SingleShapeBusiness.CopyShapeLineDataToMirrorredSideOrToAllSizes(CopyShapeLineDataKind.CopyShapeLineGeometryToAllSizes, selectedShapineLine);
                    }
                }
            }
        }
        /// <summary>
        /// Works on the first selected origin or free mark and uses the mark-level copy with the
        /// point-attributes kind.
        /// </summary>
        private void OnApplyShapeMarkFreeInOtherSizesCommandExecute()
        {
            ITableItemShapeMarkViewModel selectedShapineMark = SelectedOriginOrFreeShapeMarkViewModels.SelectedItems.FirstOrDefault();
            if (selectedShapineMark != null)
            {
                IShapingGrading shapingGrading = ApplicationService.ShapeService.ShapingBase as IShapingGrading;
                if (shapingGrading != null)
                {
                    using (TransactionUnit unitOfWork = new TransactionUnit(TransactionId.Table_ShapeMark_GksItemChanged))
                    {
                        shapingGrading.SingleShapeBusiness.CopyShapeMarkDataToMirrorredSideOrToAllSizes(CopyShapeMarkDataKind.CopyShapeMarkPointAttributesToAllSizes, selectedShapineMark);
                    }
                }
            }
        }
        /// <summary>
        /// Reads only the main-line container, with no fallback to sub lines. It copies the line's
        /// marks through the line-level copy call under the shape-mark transaction id.
        /// </summary>
        private void OnApplyShapeMarkLineDependedInOtherSizesCommandExecute()
        {
            ITableItemShapeLineViewModel selectedShapineLine = SelectedShapeLineViewModels.SelectedItems.FirstOrDefault();
            if (selectedShapineLine != null)
            {
                IShapingGrading shapingGrading = ApplicationService.ShapeService.ShapingBase as IShapingGrading;
                if (shapingGrading != null)
                {
                    using (TransactionUnit unitOfWork = new TransactionUnit(TransactionId.Table_ShapeMark_GksItemChanged))
                    {
                        shapingGrading.SingleShapeBusiness.CopyShapeLineDataToMirrorredSideOrToAllSizes(CopyShapeLineDataKind.CopyShapeMarkLinePointsToAllSizes, selectedShapineLine);
                    }
                }
            }
        }
        /// <summary>
        /// Same selection fallback as the other line commands. It runs under the copy-properties
        /// transaction id instead of the item-changed one.
        /// </summary>
        private void OnCopyShapeLineAttributesToMirroredShapeLineCommandExecute()
        {
            ITableItemShapeLineViewModel selectedShapineLine = SelectedShapeLineViewModels.SelectedItems.FirstOrDefault();
            if (selectedShapineLine == null)
                selectedShapineLine = SelectedShapeSubLineViewModels.SelectedItems.FirstOrDefault();

            if (selectedShapineLine != null)
            {
                IShapingGrading shapingGrading = ApplicationService.ShapeService.ShapingBase as IShapingGrading;
                if (shapingGrading != null)
                {
                    using (TransactionUnit unitOfWork = new TransactionUnit(TransactionId.Table_ShapeLine_GksCopyProperties))
                    {
                        shapingGrading.SingleShapeBusiness.CopyShapeLineDataToMirrorredSideOrToAllSizes(CopyShapeLineDataKind.CopyShapeLineAttributesToMirroredLine, selectedShapineLine);
                    }
                }
            }
        }
        /// <summary>
        /// Mirrors a free or origin mark's point attributes. It uses the shape-mark item-changed
        /// id, not the copy-properties id used for lines.
        /// </summary>
        private void OnCopyShapeMarkFreeAttributesToMirroredShapeMarkCommandExecute()
        {
            ITableItemShapeMarkViewModel selectedShapineMark = SelectedOriginOrFreeShapeMarkViewModels.SelectedItems.FirstOrDefault();
            if (selectedShapineMark != null)
            {
                IShapingGrading shapingGrading = ApplicationService.ShapeService.ShapingBase as IShapingGrading;
                if (shapingGrading != null)
                {
                    using (TransactionUnit unitOfWork = new TransactionUnit(TransactionId.Table_ShapeMark_GksItemChanged))
                    {
                        shapingGrading.SingleShapeBusiness.CopyShapeMarkDataToMirrorredSideOrToAllSizes(CopyShapeMarkDataKind.CopyShapeMarkPointAttributesToMirroredShapeMarkPoint, selectedShapineMark);
                    }
                }
            }
        }
        /// <summary>
        /// Unlike the other copy handlers, this one checks both shaping interfaces independently.
        /// If ShapingBase implemented both, both copies would run, each in its own TransactionUnit.
        /// </summary>
        private void OnCopyShapeMarkLineDependedToMirroredShapeLineCommandExecute()
        {
            ITableItemShapeLineViewModel selectedShapineLine = SelectedShapeLineViewModels.SelectedItems.FirstOrDefault();
            if (selectedShapineLine == null)
                return;

            IShapingGrading shapingGrading = ApplicationService.ShapeService.ShapingBase as IShapingGrading;
            IShapingLineShape shapingLineShape = ApplicationService.ShapeService.ShapingBase as IShapingLineShape;
            if (shapingGrading != null)
            {
                using (TransactionUnit unitOfWork = new TransactionUnit(TransactionId.Table_ShapeLine_GksCopyProperties))
                {
                    shapingGrading.SingleShapeBusiness.CopyShapeLineDataToMirrorredSideOrToAllSizes(CopyShapeLineDataKind.CopyShapeMarkLinePointsToMirroredShapeLine, selectedShapineLine);
                }
            }
            if (shapingLineShape != null)
            {
                using (TransactionUnit unitOfWork = new TransactionUnit(TransactionId.Table_ShapeLine_GksCopyProperties))
                {
                    shapingLineShape.SingleShapeBusiness.CopyLineDependendShapeMarksToMirroredShapeLine(selectedShapineLine);
                }
            }
        }

        /// <summary>
        /// Recomputes every command flag from the current selections. Backward and forward are
        /// enabled when exactly one item is selected in total. All other flags are reset to false
        /// and then set by one block per category that has exactly one selection, in this order:
        /// main lines, sub lines, origin/free marks, line-dependent marks. A later block overwrites
        /// shared flags such as canNavigateMirrored. For example, with one main line and one free
        /// mark selected, the free-mark block decides mirrored navigation while backward and
        /// forward stay disabled.
        /// </summary>
        public void UpdateCanExecuteFunctions()
        {
            if (ignoreUpdate)
                return;

            canNavigateBackward = IsOnlyOneItemSelected();
            canNavigateForward = canNavigateBackward;
            canNavigateMirrored = false;
            canCopyAttributesToMirroredLine = false;
            canCopyShapeMarkLineDependedToAllSizes = false;
            canCopyAttributesToMirroredMark = false;
            canCopyShapeLineAttributesToAllSizes = false;
            canCopyShapeMarkFreeToAllSizes = false;
            canCopyShapeMarkLineDependedToMirroredLine = false;

            if (SelectedShapeLineViewModels.SelectedItems.Count() == 1)
            {
                ITableItemShapeLineViewModel selectedShapeLineVisionViewModel = SelectedShapeLineViewModels.SelectedItems.First();
                ISingleShapeDataViewModel singleShapeDataViewModel = selectedShapeLineVisionViewModel.ShapeElementDataViewModel.SingleShapeDataViewModel;
                ITableItemShapeLineViewModel mirroredShapeLineVisionViewModel = null;
                // Looks up the mirror through grading first and then through line shape. If
                // ShapingBase implemented both interfaces, the line-shape result would win. Only
                // ApplicationService is null-checked here, not ShapeService.
                var shapingGrading = ApplicationService?.ShapeService.ShapingBase as IShapingGrading;
                if (shapingGrading != null)
                    mirroredShapeLineVisionViewModel = shapingGrading.SingleShapeBusiness.GetMirroredOverOriginShapeLine(selectedShapeLineVisionViewModel);

                var shapingLineShape = ApplicationService?.ShapeService.ShapingBase as IShapingLineShape;
                if (shapingLineShape != null)
                    mirroredShapeLineVisionViewModel = shapingLineShape.SingleShapeBusiness.GetMirroredOverOriginShapeLineLis(selectedShapeLineVisionViewModel);

                canNavigateMirrored = mirroredShapeLineVisionViewModel != null;
                canCopyAttributesToMirroredLine = canNavigateMirrored;
                IShapeCollectionViewModel shapeCollectionViewModel = singleShapeDataViewModel.ShapeCollectionViewModel;
                // Requires more than one size. With a single size in the collection, the flag
                // stays false because there is nowhere to copy to.
                canCopyShapeLineAttributesToAllSizes = shapeCollectionViewModel.ShapeSizeCollection.Count > 1;
                canCopyShapeMarkLineDependedToMirroredLine = canNavigateMirrored;
                canCopyShapeMarkLineDependedToAllSizes = shapeCollectionViewModel.ShapeSizeCollection.Count > 1;
            }
            // Repeats the main-line logic for a single sub line, but forces the mark-to-mirrored
            // flag to false. Any values the main-line block set are overwritten here.
            if (SelectedShapeSubLineViewModels.SelectedItems.Count() == 1)
            {
                ITableItemShapeLineViewModel selectedShapeLineVisionViewModel = SelectedShapeSubLineViewModels.SelectedItems.First();
                ISingleShapeDataViewModel singleShapeDataViewModel = selectedShapeLineVisionViewModel.ShapeElementDataViewModel.SingleShapeDataViewModel;
                ITableItemShapeLineViewModel mirroredShapeLineVisionViewModel = null;
                var shapingGrading = ApplicationService?.ShapeService.ShapingBase as IShapingGrading;
                if (shapingGrading != null)
                    mirroredShapeLineVisionViewModel = shapingGrading.SingleShapeBusiness.GetMirroredOverOriginShapeLine(selectedShapeLineVisionViewModel);

                var shapingLineShape = ApplicationService?.ShapeService.ShapingBase as IShapingLineShape;
                if (shapingLineShape != null)
                    mirroredShapeLineVisionViewModel = shapingLineShape.SingleShapeBusiness.GetMirroredOverOriginShapeLineLis(selectedShapeLineVisionViewModel);

                canNavigateMirrored = mirroredShapeLineVisionViewModel != null;
                canCopyAttributesToMirroredLine = canNavigateMirrored;
                IShapeCollectionViewModel shapeCollectionViewModel = singleShapeDataViewModel.ShapeCollectionViewModel;
                canCopyShapeLineAttributesToAllSizes = shapeCollectionViewModel.ShapeSizeCollection.Count > 1;
                canCopyShapeMarkLineDependedToMirroredLine = false;
                canCopyShapeMarkLineDependedToAllSizes = shapeCollectionViewModel.ShapeSizeCollection.Count > 1;
            }
            // For a free or origin mark, the size count comes from the pattern project's view
            // model, obtained through the Factory, rather than from the single shape's own
            // collection.
            if (SelectedOriginOrFreeShapeMarkViewModels.SelectedItems.Count() == 1)
            {
                ITableItemShapeMarkViewModel selectedShapeMarkVisionViewModel = SelectedOriginOrFreeShapeMarkViewModels.SelectedItems.First();
                ISingleShapeDataViewModel singleShapeDataViewModel = selectedShapeMarkVisionViewModel.SingleShapeDataViewModel;
                ITableItemShapeMarkViewModel mirroredShapeMarkVisionViewModel = null;
                var shapingGrading = ApplicationService?.ShapeService.ShapingBase as IShapingGrading;
                if (shapingGrading != null)
                    mirroredShapeMarkVisionViewModel = shapingGrading.SingleShapeBusiness.GetMirroredOverOriginShapeMarkVm(selectedShapeMarkVisionViewModel);

                var shapingLineShape = ApplicationService?.ShapeService.ShapingBase as IShapingLineShape;
                if (shapingLineShape != null)
                    mirroredShapeMarkVisionViewModel = shapingLineShape.SingleShapeBusiness.GetMirroredOverOriginShapeMarkVm(selectedShapeMarkVisionViewModel);

                canNavigateMirrored = mirroredShapeMarkVisionViewModel != null;
                canCopyAttributesToMirroredMark = canNavigateMirrored;
                // This value is used only to count sizes for canCopyShapeMarkFreeToAllSizes.
                IPatternProjectDataViewModel patternProjectDataViewModel = Phx.Components.ViewModelFactory.ViewModel.Factory.GetPatternProjectDataViewModel(singleShapeDataViewModel.ShapeData.PatternProject);
                canCopyShapeMarkFreeToAllSizes = patternProjectDataViewModel.ShapeCollectionViewModel.ShapeSizeCollection.Count > 1;
            }
            // For a line-dependent mark, the mirror is looked up through its owning line. The
            // result sets the mirrored-mark flag and the all-sizes flag for line-dependent marks.
            if (SelectedLineDependentShapeMarkViewModels.SelectedItems.Count() == 1)
            {
                ITableItemShapeMarkViewModel selectedShapeMarkVisionViewModel = SelectedLineDependentShapeMarkViewModels.SelectedItems.First();
                ISingleShapeDataViewModel singleShapeDataViewModel = selectedShapeMarkVisionViewModel.SingleShapeDataViewModel;
                ITableItemShapeLineViewModel shapeLineVisionViewModel = selectedShapeMarkVisionViewModel.TableItemShapeLineViewModel;
                // Returning here ends the whole method, so flags already set by the earlier blocks
                // are kept as they are.
                if (shapeLineVisionViewModel == null)
                    return;
                ITableItemShapeLineViewModel mirroredShapeLineVisionViewModel = null;
                var shapingGrading = ApplicationService?.ShapeService.ShapingBase as IShapingGrading;
                if (shapingGrading != null)
                    mirroredShapeLineVisionViewModel = shapingGrading.SingleShapeBusiness.GetMirroredOverOriginShapeLine(shapeLineVisionViewModel);

                var shapingLineShape = ApplicationService?.ShapeService.ShapingBase as IShapingLineShape;
                if (shapingLineShape != null)
                    mirroredShapeLineVisionViewModel = shapingLineShape.SingleShapeBusiness.GetMirroredOverOriginShapeLineLis(shapeLineVisionViewModel);

                canNavigateMirrored = mirroredShapeLineVisionViewModel != null;
                canCopyAttributesToMirroredMark = mirroredShapeLineVisionViewModel != null;
                IShapeCollectionViewModel shapeCollectionViewModel = singleShapeDataViewModel.ShapeCollectionViewModel;
                canCopyShapeMarkLineDependedToAllSizes = shapeCollectionViewModel.ShapeSizeCollection.Count > 1;
            }
        }

        /// <summary>
        /// Keeps, in their original order, only the items for which compareFunction returns true.
        /// It writes the result back through SetSelectedItems even when nothing was removed.
        /// </summary>
        private static void RemoveUnpassableShapeElementsPart<T>(ISelectedElements<T> selectedElements, Func<T, bool> compareFunction)
        {
            List<T> newList = new List<T>();
            foreach (T item in selectedElements.SelectedItems)
            {
                if (compareFunction.Invoke(item))
                    newList.Add(item);
            }
            selectedElements.SetSelectedItems(newList);
        }
        /// <summary>
        /// Drops every selected shape item that does not belong to the given single shape, compared
        /// by reference identity, so an equal but distinct view model also counts as foreign. Only
        /// the eight shape-related containers are filtered. Dimensioning, measurement, formula and
        /// form selections are left as they are.
        /// </summary>
        public void RemoveUnpassableShapeElements(ISingleShapeDataViewModel singleShapeDataViewModel)
        {
            ignoreUpdate = true;

            RemoveUnpassableShapeElementsPart(SelectedShapeLineViewModels, itm => ReferenceEquals(itm.SingleShapeDataViewModel, singleShapeDataViewModel));
            RemoveUnpassableShapeElementsPart(SelectedShapeSubLineViewModels, itm => ReferenceEquals(itm.SingleShapeDataViewModel, singleShapeDataViewModel));
            RemoveUnpassableShapeElementsPart(SelectedShapeLinePointViewModels, itm => ReferenceEquals(itm.SingleShapeDataViewModel, singleShapeDataViewModel));
            RemoveUnpassableShapeElementsPart(SelectedOriginOrFreeShapeMarkViewModels, itm => ReferenceEquals(itm.SingleShapeDataViewModel, singleShapeDataViewModel));
            RemoveUnpassableShapeElementsPart(SelectedLineDependentShapeMarkViewModels, itm => ReferenceEquals(itm.SingleShapeDataViewModel, singleShapeDataViewModel));
            RemoveUnpassableShapeElementsPart(SelectedShapeElementViewModels, itm => ReferenceEquals(itm.SingleShapeDataViewModel, singleShapeDataViewModel));
            // Anchors reach their single shape through the anchor view model's shape element.
            RemoveUnpassableShapeElementsPart(SelectedShapeElementAnchorViewModels, itm => ReferenceEquals(itm.ShapeElementAnchorViewModel.ShapeElementDataViewModel.SingleShapeDataViewModel, singleShapeDataViewModel));
            // Knitting range placements reach their single shape through their position-info view
            // model.
            RemoveUnpassableShapeElementsPart(SelectedKnittingRangePlacementDataViewModels, itm => ReferenceEquals(itm.TableItemPositionInfoBaseViewModel.SingleShapeDataViewModel, singleShapeDataViewModel));
            // Re-enabled before the single recompute, as in PublishClearSelectionOfShapeObjects.
            ignoreUpdate = false;
            UpdateCanExecuteFunctions();
        }

        /// <summary>
        /// Sums the selection counts of nine containers and tests the total against 1. For example,
        /// one main line plus one free mark gives 2, which is false. Shape elements, anchors,
        /// control dimensioning, grading point groups and the form containers do not add to the
        /// sum.
        /// </summary>
        private bool IsOnlyOneItemSelected()
        {
            return (SelectedShapeLineViewModels.SelectedItems.Count() +
                    SelectedShapeSubLineViewModels.SelectedItems.Count() +
                    SelectedShapeLinePointViewModels.SelectedItems.Count() +
                    SelectedOriginOrFreeShapeMarkViewModels.SelectedItems.Count() +
                    SelectedLineDependentShapeMarkViewModels.SelectedItems.Count() +
                    SelectedKnittingRangePlacementDataViewModels.SelectedItems.Count() +
                    SelectedConcreteDimensioningViewModels.SelectedItems.Count() +
                    SelectedFormulaViewModels.SelectedItems.Count() +
                    SelectedMeasurementViewModels.SelectedItems.Count()) == 1;
        }

        /// <summary>
        /// This handler and the ones below ignore their arguments and only trigger a full recompute
        /// of the flags.
        /// </summary>
        private void OnSelectedConcreteDimensioningViewModelsChanged(object sender, EventArgs<IEnumerable<IConcreteDimensioningViewModel>> e)
        {
            UpdateCanExecuteFunctions();
        }
        private void OnSelectedControlDimensioningViewModelsChanged(object sender, EventArgs<IEnumerable<ITableItemControlDimensioningViewModel>> e)
        {
            UpdateCanExecuteFunctions();
        }
        private void OnSelectedOriginOrFreeShapeMarksChanged(object sender, EventArgs<IEnumerable<ITableItemShapeMarkViewModel>> e)
        {
            UpdateCanExecuteFunctions();
        }

        private void OnSelectedKnittingRangePlacementDataViewModelsChanged(object sender, EventArgs<IEnumerable<IKnittingRangePlacementDataViewModel>> e)
        {
            UpdateCanExecuteFunctions();
        }
        private void OnSelectedShapeElementAnchorViewModelsChanged(object sender, EventArgs<IEnumerable<IGksShapeElementAnchorViewModel>> e)
        {
            UpdateCanExecuteFunctions();
        }
        private void OnSelectedShapeElementViewModelsChanged(object sender, EventArgs<IEnumerable<IShapeElementDataViewModel>> e)
        {
            UpdateCanExecuteFunctions();
        }

        private void OnSelectedShapeLinePointsChanged(object sender, EventArgs<IEnumerable<ITableItemShapeLineViewModel>> e)
        {
            UpdateCanExecuteFunctions();
        }

        private void OnSelectedShapeLinesChanged(object sender, EventArgs<IEnumerable<ITableItemShapeLineViewModel>> e)
        {
            UpdateCanExecuteFunctions();
        }

        private void OnSelectedShapeSubLinesChanged(object sender, EventArgs<IEnumerable<ITableItemShapeLineViewModel>> e)
        {
            UpdateCanExecuteFunctions();
        }

        private void OnSelectedShapeMarksOfLinesChanged(object sender, EventArgs<IEnumerable<ITableItemShapeMarkViewModel>> e)
        {
            UpdateCanExecuteFunctions();
        }

        /// <summary>
        /// Assigned in the constructor. Their enable state comes from canNavigateBackward,
        /// canNavigateForward and canNavigateMirrored.
        /// </summary>
        public ICommand NavigateBackwardCommand { get; }
        public ICommand NavigateForwardCommand { get; }
        public ICommand NavigateMirroredCommand { get; }
        /// <summary>
        /// Tests every category in a fixed order and navigates each one that has a selection, not
        /// just the first. Main and sub lines both use NavigateToPreviousOrNextShapeLine. That
        /// method prefers the main-line selection and uses a sub line's main line only when no main
        /// line is selected.
        /// </summary>
        private void NavigatePreviousOrNext(bool navigateToPrevious)
        {
            if (SelectedShapeLineViewModels.SelectedItems.Any())
            {
                NavigateToPreviousOrNextShapeLine(navigateToPrevious);
            }

            if (SelectedShapeSubLineViewModels.SelectedItems.Any())
            {
                NavigateToPreviousOrNextShapeLine(navigateToPrevious);
            }

            if (SelectedOriginOrFreeShapeMarkViewModels.SelectedItems.Any())
            {
                NavigateToPreviousOrNextFreeShapeMark(navigateToPrevious);
            }

            if (SelectedLineDependentShapeMarkViewModels.SelectedItems.Any())
            {
                NavigateToPreviousOrNextShapeMarkOfLine(navigateToPrevious);
            }

            if (SelectedShapeLinePointViewModels.SelectedItems.Any())
            {
                NavigateToPreviousOrNextShapeLinePoint(navigateToPrevious);
            }


            if (SelectedShapeElementViewModels.SelectedItems.Any())
            {
                NavigateToPreviousOrNextShapeElement(navigateToPrevious);
            }

            if (SelectedKnittingRangePlacementDataViewModels.SelectedItems.Any())
            {
                NavigateToPreviousOrNextKnittingRangePlacementPresenter(navigateToPrevious);
            }
        }

        /// <summary>
        /// Steps through the single shape's free marks and wraps at both ends. With three marks,
        /// previous from index 0 gives the last mark and next from index 2 gives the first. If the
        /// current mark is not in the list, IndexOf returns -1: previous then gives the last mark
        /// and next gives the first.
        /// </summary>
        private void NavigateToPreviousOrNextFreeShapeMark(bool navigateToPrevious)
        {
            // First() is safe from an empty sequence here because NavigatePreviousOrNext calls
            // this only after Any(). The null check covers a null entry.
            var currentObject = SelectedOriginOrFreeShapeMarkViewModels.SelectedItems.First();
            if (currentObject == null)
                return;

            var sourceList = currentObject.SingleShapeDataViewModel.FreeTableItemShapeMarkCollection.ToList();

            if (!sourceList.Any())
                return;

            ITableItemShapeMarkViewModel newItem;
            if (navigateToPrevious)
            {
                int newIndex = sourceList.IndexOf(currentObject) - 1;
                newItem = newIndex < 0 ? sourceList.Last() : sourceList[newIndex];
            }
            else
            {
                int newIndex = sourceList.IndexOf(currentObject) + 1;
                newItem = newIndex >= sourceList.Count ? sourceList.First() : sourceList[newIndex];
            }
            SelectedOriginOrFreeShapeMarkViewModels.SelectedItems = new[] { newItem };
        }

        /// <summary>
        /// Builds one flat list: the placements of every line in the shape's line table come first,
        /// then those of every free mark. It then steps through that list with wrap-around.
        /// </summary>
        private void NavigateToPreviousOrNextKnittingRangePlacementPresenter(bool navigateToPrevious)
        {
            var currentObject = SelectedKnittingRangePlacementDataViewModels.SelectedItems.First();
            if (currentObject == null)
                return;

            var sourceList = currentObject.TableItemPositionInfoBaseViewModel.SingleShapeDataViewModel.TableShapeLineViewModel.Items.SelectMany(a => a.KnittingRangePlacementCollection).ToList();
            sourceList.AddRange(currentObject.TableItemPositionInfoBaseViewModel.SingleShapeDataViewModel.FreeTableItemShapeMarkCollection.SelectMany(a => a.KnittingRangePlacementCollection));

            // With four placements and the current one at index 3, next gives 4, which wraps to 0.
            // Previous from index 0 gives -1, which wraps to 3.
            int newIndex = sourceList.IndexOf(currentObject);
            if (navigateToPrevious)
                newIndex--;
            else
                newIndex++;

            if (newIndex >= sourceList.Count)
                newIndex = 0;
            if (newIndex < 0)
                newIndex = sourceList.Count - 1;

            SelectedKnittingRangePlacementDataViewModels.SelectedItems = new[] { sourceList[newIndex] };
        }

        /// <summary>
        /// Cycles through all shape elements of the current element's single shape and wraps at
        /// both ends. It does nothing when the collection is empty.
        /// </summary>
        private void NavigateToPreviousOrNextShapeElement(bool navigateToPrevious)
        {
            var currentElement = SelectedShapeElementViewModels.SelectedItems.First();
            var sourceList = currentElement.SingleShapeDataViewModel.ShapeElementCollection.Where(itm => true /* itm.ShapeElementType != ShapeElementType.None: other version */).ToList();

            if (!sourceList.Any() || false /* currentElement.ShapeElementType == ShapeElementType.None: other version */)
                return;

            int newElementIndex = sourceList.IndexOf(currentElement);
            if (navigateToPrevious)
            {
                newElementIndex--;
                if (newElementIndex < 0)
                    newElementIndex = sourceList.Count - 1;
            }
            else
            {
                newElementIndex++;
                if (newElementIndex >= sourceList.Count)
                    newElementIndex = 0;
            }
            IShapeElementDataViewModel newElementViewModel = sourceList[newElementIndex];

            // Guards against a null entry stored in the element collection.
            if (newElementViewModel == null)
                return;

            SelectedShapeElementViewModels.SelectedItems = new List<IShapeElementDataViewModel>() { newElementViewModel };
        }


        /// <summary>
        /// Always writes the result to the main-line container. When the start point came from a
        /// sub line, the sub-line selection is left unchanged. Lines without marks are not skipped
        /// here.
        /// </summary>
        private void NavigateToPreviousOrNextShapeLine(bool navigateToPrevious)
        {
            ITableItemShapeLineViewModel selectedShapeLineVisionViewModel = SelectedShapeLineViewModels.SelectedItems.FirstOrDefault();
            if (selectedShapeLineVisionViewModel == null)
            {
                selectedShapeLineVisionViewModel = SelectedShapeSubLineViewModels.SelectedItems.FirstOrDefault();
                selectedShapeLineVisionViewModel = selectedShapeLineVisionViewModel?.GetMainLine();
                if (selectedShapeLineVisionViewModel == null)
                    return;
            }

            IShapeElementDataViewModel shapeElementViewModel = selectedShapeLineVisionViewModel.ShapeElementDataViewModel;
            ITableItemShapeLineViewModel shapeLineVisionViewModel = GetPreviewOrNextMainShapeLine(shapeElementViewModel, selectedShapeLineVisionViewModel, navigateToPrevious, false);

            SelectedShapeLineViewModels.SelectedItems = new[] { shapeLineVisionViewModel };
        }

        /// <summary>
        /// Works on the data level: it finds the neighbouring line reference for the selected
        /// line's DataItem, then picks the view model in the same shape element whose DataItem
        /// equals that reference.
        /// </summary>
        private void NavigateToPreviousOrNextShapeLinePoint(bool navigateToPrevious)
        {
            var shapeMarkVisionViewModel = SelectedShapeLinePointViewModels.SelectedItems.First();
            if (shapeMarkVisionViewModel == null)
                return;

            ISingleShapeData singleShape = shapeMarkVisionViewModel.ShapeElementDataViewModel.SingleShapeDataViewModel.SingleShape;
            ITableItemRefShapeLine shapeLineNew = GetPreviewOrNextMainShapeLine(singleShape, shapeMarkVisionViewModel.DataItem, navigateToPrevious);

            ITableItemShapeLineViewModel newItem = shapeMarkVisionViewModel.ShapeElementDataViewModel.TableItemShapeLineCollection.FirstOrDefault(a => a.DataItem.Equals(shapeLineNew));
            SelectedShapeLinePointViewModels.SelectedItems = new[] { newItem };
        }

        /// <summary>
        /// Within a line, moves to the adjacent mark, and previous from the first mark wraps to the
        /// last. From the last mark, both directions instead jump to the first mark of the
        /// neighbouring line, counting only lines that have marks. With marks m0, m1, m2: next from
        /// m1 gives m2, and previous from m0 gives m2. From m2, either direction gives the first
        /// mark of the adjacent line.
        /// </summary>
        private void NavigateToPreviousOrNextShapeMarkOfLine(bool navigateToPrevious)
        {
            ITableItemShapeMarkViewModel shapeMarkVisionViewModel = SelectedLineDependentShapeMarkViewModels.SelectedItems.First();
            if (shapeMarkVisionViewModel == null)
                return;

            IShapeElementDataViewModel shapeElementViewModel = shapeMarkVisionViewModel.TableItemShapeLineViewModel.ShapeElementDataViewModel;
            ITableItemShapeLineViewModel shapeLineVisionViewModel = shapeMarkVisionViewModel.TableItemShapeLineViewModel;
            ITableItemShapeMarkViewModel newItem;
            // Checked before the direction is looked at, so the last mark always leaves its line,
            // whichever way the user navigates.
            if (shapeLineVisionViewModel.TableItemShapeMarkCollection.Last() == shapeMarkVisionViewModel)
            {
                newItem = GetPreviewOrNextMainShapeLine(shapeElementViewModel, shapeLineVisionViewModel, navigateToPrevious, true).TableItemShapeMarkCollection.First();
            }
            else
            {
                if (navigateToPrevious)
                {
                    int indexNew = shapeLineVisionViewModel.TableItemShapeMarkCollection.IndexOf(shapeMarkVisionViewModel) - 1;
                    newItem = indexNew < 0 ? shapeLineVisionViewModel.TableItemShapeMarkCollection.Last() : shapeLineVisionViewModel.TableItemShapeMarkCollection[indexNew];
                }
                else
                {
                    int indexNew = shapeLineVisionViewModel.TableItemShapeMarkCollection.IndexOf(shapeMarkVisionViewModel) + 1;
                    newItem = indexNew >= shapeLineVisionViewModel.TableItemShapeMarkCollection.Count ? shapeLineVisionViewModel.TableItemShapeMarkCollection.First() : shapeLineVisionViewModel.TableItemShapeMarkCollection[indexNew];
                }
            }

            SelectedLineDependentShapeMarkViewModels.SelectedItems = new[] { newItem };
        }

        /// <summary>
        /// Treats the main, non-sub lines of a shape element as one loop: the left half in
        /// ascending list order, then the right half in descending order. For example, with left
        /// [L0, L1] and right [R0, R1], next runs L0, L1, R1, R0, L0 and previous runs the reverse.
        /// When the other half is empty, the move wraps within the current half by index.
        /// </summary>
        public ITableItemRefShapeLine GetPreviewOrNextMainShapeLine(ISingleShapeData singleShape, ITableItemRefShapeLine currentShapeLine, bool getPrevious)
        {
            // Finds the shape element that owns the current line by key. The method returns null
            // when no element contains it.
            IShapeElementData shapeElement = singleShape.AllShapeElements.FirstOrDefault(element => element.ShapeLineKeys.Contains(currentShapeLine.Key));
            if (shapeElement == null)
                return null;

            // Both lists keep the order of ShapeLinesRef. Sub items are excluded, so navigation
            // never lands on a sub line.
            List<Key16> shapeLinesLeft = shapeElement.ShapeLinesRef.Where(item => !item.IsSubItem && item.LineLocationForMainLine == LineLocation.LeftHalf).Select(item => item.Key).ToList();
            List<Key16> shapeLinesRight = shapeElement.ShapeLinesRef.Where(item => !item.IsSubItem && item.LineLocationForMainLine == LineLocation.RightHalf).Select(item => item.Key).ToList();

            Key16 newKey = Key16.Empty;
            if (currentShapeLine.LineLocationForMainLine == LineLocation.LeftHalf)
            {
                int index = shapeLinesLeft.IndexOf(currentShapeLine.Key);
                if (shapeLinesRight.Count > 0)
                {
                    if (getPrevious)
                    {
                        newKey = index > 0 ? shapeLinesLeft[index - 1] : shapeLinesRight[0];
                    }
                    else
                    {
                        newKey = index == shapeLinesLeft.Count - 1 ? shapeLinesRight[shapeLinesRight.Count - 1] : shapeLinesLeft[index + 1];
                    }
                }
                else
                {
                    if (getPrevious)
                    {
                        newKey = index > 0 ? shapeLinesLeft[index - 1] : shapeLinesLeft[shapeLinesLeft.Count - 1];
                    }
                    else
                    {
                        newKey = index == shapeLinesLeft.Count - 1 ? shapeLinesLeft[0] : shapeLinesLeft[index + 1];
                    }
                }
            }
            else if (currentShapeLine.LineLocationForMainLine == LineLocation.RightHalf)
            {
                int index = shapeLinesRight.IndexOf(currentShapeLine.Key);
                if (shapeLinesLeft.Count > 0)
                {
                    if (getPrevious)
                    {
                        newKey = index == shapeLinesRight.Count - 1 ? shapeLinesLeft[shapeLinesLeft.Count - 1] : shapeLinesRight[index + 1];
                    }
                    else
                    {
                        newKey = index > 0 ? shapeLinesRight[index - 1] : shapeLinesLeft[0];
                    }
                }
                else
                {
                    if (getPrevious)
                    {
                        newKey = index > 0 ? shapeLinesRight[index - 1] : shapeLinesRight[shapeLinesRight.Count - 1];
                    }
                    else
                    {
                        newKey = index == shapeLinesRight.Count - 1 ? shapeLinesRight[0] : shapeLinesRight[index + 1];
                    }
                }
            }

            // Matches on the inner Key value of the key computed above. The result is null when no
            // reference in the element has that key.
            return shapeElement.ShapeLinesRef.FirstOrDefault(item => item.Key.Key == newKey.Key);
        }

        /// <summary>
        /// View-model counterpart of the data-level overload, using the same loop rules. Lines are
        /// filtered by IsMainLine and ordered by SortIndex. With onlyLinesWithShapeMarks, lines
        /// that have no marks drop out before the neighbour is chosen. If the current line lies in
        /// neither half, the method returns null.
        /// </summary>
        private ITableItemShapeLineViewModel GetPreviewOrNextMainShapeLine(IShapeElementDataViewModel shapeElementDataViewModel, ITableItemShapeLineViewModel currentShapeLine, bool navigateToPrevious, bool onlyLinesWithShapeMarks)
        {
            List<ITableItemShapeLineViewModel> shapeLinesLeft = shapeElementDataViewModel.TableItemShapeLineCollection.Where(itm => itm.IsMainLine && itm.LineLocationForMainLine == LineLocation.LeftHalf).OrderBy(itm => itm.SortIndex).ToList();
            List<ITableItemShapeLineViewModel> shapeLinesRight = shapeElementDataViewModel.TableItemShapeLineCollection.Where(itm => itm.IsMainLine && itm.LineLocationForMainLine == LineLocation.RightHalf).OrderBy(itm => itm.SortIndex).ToList();
            if (onlyLinesWithShapeMarks == true)
            {
                shapeLinesLeft = shapeLinesLeft.Where(itm => itm.TableItemShapeMarkCollection.Count > 0).ToList();
                shapeLinesRight = shapeLinesRight.Where(itm => itm.TableItemShapeMarkCollection.Count > 0).ToList();
            }

            ITableItemShapeLineViewModel newItem = null;
            // Left half: previous moves to a lower index and, at index 0, crosses to the first
            // right line. Next moves to a higher index and, at the end, crosses to the last right
            // line.
            if (currentShapeLine.LineLocationForMainLine == LineLocation.LeftHalf)
            {
                int index = shapeLinesLeft.IndexOf(currentShapeLine);

                if (shapeLinesRight.Count > 0)
                {
                    if (navigateToPrevious)
                    {
                        newItem = index > 0 ? shapeLinesLeft[index - 1] : shapeLinesRight[0];
                    }
                    else
                    {
                        newItem = index == shapeLinesLeft.Count - 1 ?  shapeLinesRight[shapeLinesRight.Count - 1] : shapeLinesLeft[index + 1] ;
                    }
                }
                else
                {
                    if (navigateToPrevious)
                    {
                        newItem = index > 0 ? shapeLinesLeft[index - 1] : shapeLinesLeft.Last();
                    }
                    else
                    {
                        newItem = index == shapeLinesLeft.Count - 1 ? shapeLinesLeft.First() : shapeLinesLeft[index + 1];
                    }
                }


            }
            else if (currentShapeLine.LineLocationForMainLine == LineLocation.RightHalf)
            {
                int index = shapeLinesRight.IndexOf(currentShapeLine);

                if (shapeLinesLeft.Count > 0)
                {
                    if (navigateToPrevious)
                    {
                        newItem = index == shapeLinesRight.Count- 1 ? shapeLinesLeft[shapeLinesLeft.Count - 1] : shapeLinesRight[index + 1];
                    }
                    else
                    {
                        newItem = index > 0 ? shapeLinesRight[index - 1] : shapeLinesLeft[0];
                    }
                }
                else
                {
                    if (navigateToPrevious)
                    {
                        newItem = index > 0 ? shapeLinesRight[index - 1] : shapeLinesRight.Last();
                    }
                    else
                    {
                        newItem = index == shapeLinesRight.Count - 1 ? shapeLinesRight.First() : shapeLinesRight[index + 1];
                    }
                }

                
            }
            return newItem;
        }

        /// <summary>
        /// Backward means previous, so true is passed.
        /// </summary>
        private void OnNavigateBackwardCommandExecute()
        {
            NavigatePreviousOrNext(true);
        }

        /// <summary>
        /// Forward means next, so false is passed.
        /// </summary>
        private void OnNavigateForwardCommandExecute()
        {
            NavigatePreviousOrNext(false);
        }

        /// <summary>
        /// For each category with exactly one selection, replaces that selection with its mirrored
        /// counterpart, taken from the active shaping business. When both interfaces match, the
        /// line-shape lookup runs second and its result is the one kept.
        /// </summary>
        private void OnNavigateMirroredCommandExecute()
        {
            if (SelectedShapeLineViewModels.SelectedItems.Count() == 1)
            {
                ITableItemShapeLineViewModel selectedShapeLineVisionViewModel = SelectedShapeLineViewModels.SelectedItems.FirstOrDefault();
                if (selectedShapeLineVisionViewModel != null)
                {
                    var shapingGrading = ApplicationService.ShapeService.ShapingBase as IShapingGrading;
                    if (shapingGrading != null)
                    {
                        ITableItemShapeLineViewModel mirroredShapeLineVisionViewModel = shapingGrading.SingleShapeBusiness.GetMirroredOverOriginShapeLine(selectedShapeLineVisionViewModel);
                        SelectedShapeLineViewModels.SelectedItems = new[] { mirroredShapeLineVisionViewModel };
                    }
                    var shapingLineShape = ApplicationService.ShapeService.ShapingBase as IShapingLineShape;
                    if (shapingLineShape != null)
                    {
                        ITableItemShapeLineViewModel mirroredShapeLineVisionViewModel = shapingLineShape.SingleShapeBusiness.GetMirroredOverOriginShapeLineLis(selectedShapeLineVisionViewModel);
                        SelectedShapeLineViewModels.SelectedItems = new[] { mirroredShapeLineVisionViewModel };
                    }
                }
            }
            // A selected sub line is mirrored through its main line. The sub-line container is
            // emptied before the main-line container is set, so the result ends up as a main-line
            // selection.
            if (SelectedShapeSubLineViewModels.SelectedItems.Count() == 1)
            {
                ITableItemShapeLineViewModel selectedShapeLineVisionViewModel = SelectedShapeSubLineViewModels.SelectedItems.FirstOrDefault();
                selectedShapeLineVisionViewModel = selectedShapeLineVisionViewModel?.GetMainLine();
                if (selectedShapeLineVisionViewModel != null)
                {
                    var shapingGrading = ApplicationService.ShapeService.ShapingBase as IShapingGrading;
                    if (shapingGrading != null)
                    {
                        ITableItemShapeLineViewModel mirroredShapeLineVisionViewModel = shapingGrading.SingleShapeBusiness.GetMirroredOverOriginShapeLine(selectedShapeLineVisionViewModel);
                        SelectedShapeSubLineViewModels.SelectedItems = Enumerable.Empty<ITableItemShapeLineViewModel>();
                        SelectedShapeLineViewModels.SelectedItems = new[] { mirroredShapeLineVisionViewModel };
                    }
                    var shapingLineShape = ApplicationService.ShapeService.ShapingBase as IShapingLineShape;
                    if (shapingLineShape != null)
                    {
                        ITableItemShapeLineViewModel mirroredShapeLineVisionViewModel = shapingLineShape.SingleShapeBusiness.GetMirroredOverOriginShapeLineLis(selectedShapeLineVisionViewModel);
                        SelectedShapeSubLineViewModels.SelectedItems = Enumerable.Empty<ITableItemShapeLineViewModel>();
                        SelectedShapeLineViewModels.SelectedItems = new[] { mirroredShapeLineVisionViewModel };
                    }
                }
            }
            // Free or origin marks are mirrored directly with the mark-level lookup, not through a
            // line.
            if (SelectedOriginOrFreeShapeMarkViewModels.SelectedItems.Count() == 1)
            {
                ITableItemShapeMarkViewModel selectedShapeMarkVisionViewModel = SelectedOriginOrFreeShapeMarkViewModels.SelectedItems.FirstOrDefault();
                if (selectedShapeMarkVisionViewModel != null)
                {
                    var shapingGrading = ApplicationService.ShapeService.ShapingBase as IShapingGrading;
                    if (shapingGrading != null)
                    {
                        ITableItemShapeMarkViewModel mirroredShapeMarkVisionViewModel = shapingGrading.SingleShapeBusiness.GetMirroredOverOriginShapeMarkVm(selectedShapeMarkVisionViewModel);
                        SelectedOriginOrFreeShapeMarkViewModels.SelectedItems = new[] { mirroredShapeMarkVisionViewModel };
                    }
                    var shapingLineShape = ApplicationService.ShapeService.ShapingBase as IShapingLineShape;
                    if (shapingLineShape != null)
                    {
                        ITableItemShapeMarkViewModel mirroredShapeMarkVisionViewModel = shapingLineShape.SingleShapeBusiness.GetMirroredOverOriginShapeMarkVm(selectedShapeMarkVisionViewModel);
                        SelectedOriginOrFreeShapeMarkViewModels.SelectedItems = new[] { mirroredShapeMarkVisionViewModel };
                    }
                }
            }
            // For a line-dependent mark, the mirror is taken through its owning line, and the
            // first mark of the mirrored line is selected. If that line has no marks, the
            // selection is left empty.
            if (SelectedLineDependentShapeMarkViewModels.SelectedItems.Count() == 1)
            {
                ITableItemShapeLineViewModel selectedShapeLineVisionViewModel = SelectedLineDependentShapeMarkViewModels.SelectedItems.First().TableItemShapeLineViewModel;
                if (selectedShapeLineVisionViewModel != null)
                {
                    var shapingGrading = ApplicationService.ShapeService.ShapingBase as IShapingGrading;
                    if (shapingGrading != null)
                    {
                        ITableItemShapeLineViewModel mirroredShapeLineVisionViewModel = shapingGrading.SingleShapeBusiness.GetMirroredOverOriginShapeLine(selectedShapeLineVisionViewModel);
                        SelectedLineDependentShapeMarkViewModels.SelectedItems = mirroredShapeLineVisionViewModel.TableItemShapeMarkCollection.Take(1).ToList();
                    }
                    var shapingLineShape = ApplicationService.ShapeService.ShapingBase as IShapingLineShape;
                    if (shapingLineShape != null)
                    {
                        ITableItemShapeLineViewModel mirroredShapeLineVisionViewModel = shapingLineShape.SingleShapeBusiness.GetMirroredOverOriginShapeLineLis(selectedShapeLineVisionViewModel);
                        SelectedLineDependentShapeMarkViewModels.SelectedItems = mirroredShapeLineVisionViewModel.TableItemShapeMarkCollection.Take(1).ToList();
                    }
                }
            }
        }

        /// <summary>
        /// The flags below are read by the command lambdas and written only in
        /// UpdateCanExecuteFunctions.
        /// </summary>
        private bool canCopyAttributesToMirroredLine;
        private bool canCopyAttributesToMirroredMark;
        private bool canCopyShapeLineAttributesToAllSizes;
        private bool canCopyShapeMarkFreeToAllSizes;
        private bool canCopyShapeMarkLineDependedToAllSizes;
        private bool canCopyShapeMarkLineDependedToMirroredLine;
        private bool canNavigateBackward;
        private bool canNavigateForward;
        private bool canNavigateMirrored;
        /// <summary>
        /// True while a batch of selection changes is being applied. It makes
        /// UpdateCanExecuteFunctions return without touching any flag.
        /// </summary>
        private bool ignoreUpdate;
    }
}
