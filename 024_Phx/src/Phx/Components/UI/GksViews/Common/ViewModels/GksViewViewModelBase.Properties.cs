using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.GksViews.Common.Selection;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts;
using Phx.Components.UI.GksViews.Views.ViewSettings;
using Phx.Components.ViewModelFactory.Option.ViewOption.Shape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
using Phx.Extensions;

namespace Phx.Components.UI.GksViews.Common.ViewModels;

/// <summary>
/// The properties over the fields of GksViewViewModelBase.cs, which no piece declared, the view
/// options the view is made with, and the shaping business and selections it works with.
/// </summary>
public abstract partial class GksViewViewModelBase
{
    private IShapingBase shapingBusiness;

    /// <summary>
    /// The view is made with its view options: the grading view with grading shape options, the
    /// line shape view with line shape options.
    /// </summary>
    protected GksViewViewModelBase(IShapeViewOptionViewModel shapeViewOptionViewModel)
    {
        ShapeViewOptionViewModel = shapeViewOptionViewModel;
        // Transaction start and close bracket the updates the items collect in
        // UpdateKindAfterTransaction (as the single shape view models do).
        ITransactionManager transactionManager = DependencyInjectionFactory.GetInstance<ITransactionManager>();
        transactionManager.TransactionStarted += OnTransactionStarted;
        transactionManager.TransactionClosed += OnTransactionClosed;
        // The shape element list follows the selected fabric piece and the selected element; the
        // length summary follows the selected shape lines.
        MixedItemSelectionService.SelectionChanged += MixedItemSelectionServiceOnSelectionChanged;
        GlobalStatusSelectionService.SelectedShapeElementViewModels.SelectedItemsChanged += SelectedShapeElementViewModelsOnSelectedItemsChanged;
        GlobalStatusSelectionService.SelectedShapeLineViewModels.SelectedItemsChanged += SelectedTableItemShapeLineViewModelsOnSelectedItemsChanged;
    }

    /// <summary>Detaches the view from the transaction manager.</summary>
    public override void Cleanup()
    {
        base.Cleanup();
        ITransactionManager transactionManager = DependencyInjectionFactory.GetInstance<ITransactionManager>();
        transactionManager.TransactionStarted -= OnTransactionStarted;
        transactionManager.TransactionClosed -= OnTransactionClosed;
        MixedItemSelectionService.SelectionChanged -= MixedItemSelectionServiceOnSelectionChanged;
        GlobalStatusSelectionService.SelectedShapeElementViewModels.SelectedItemsChanged -= SelectedShapeElementViewModelsOnSelectedItemsChanged;
        GlobalStatusSelectionService.SelectedShapeLineViewModels.SelectedItemsChanged -= SelectedTableItemShapeLineViewModelsOnSelectedItemsChanged;
        DetachShapeCollectionViewModelEvents();
    }

    /// <summary>
    /// Hooks the change handlers of the pieces to the shown collection: its sizes, fabric pieces,
    /// grading data and properties, knitting ranges and stitch densities (and each of their items),
    /// and the yarns and yarn assignments of its project.
    /// </summary>
    private void AttachShapeCollectionViewModelEvents()
    {
        if (shapeCollectionViewModel?.GradingDataViewModel is not { } gradingDataViewModel)
        {
            return;
        }

        shapeCollectionViewModel.ShapeSizeCollection.AddCollectionChanged(ShapeSizeCollectionChanged);
        gradingDataViewModel.ItemChanged += GradingDataViewModelOnItemChanged;
        gradingDataViewModel.GradingPropertiesDataViewModel.ItemChanged += GradingPropertiesDataViewModelOnItemChanged;
        gradingDataViewModel.TableFabricPieceViewModel.Items.AddCollectionChanged(FabricPieceCollectionChanged);
        gradingDataViewModel.TableKnittingRangeViewModel.Items.AddCollectionChanged(TableKnittingRangeViewModelCollectionChanged);
        gradingDataViewModel.TableKnittingRangeViewModel.Items.ForEach(item => item.PropertyChanged += AnyKnittingRangeItemChanged);
        gradingDataViewModel.TableStitchDensityViewModel.Items.AddCollectionChanged(TableStitchDensityViewModelCollectionChanged);
        gradingDataViewModel.TableStitchDensityViewModel.Items.ForEach(item => item.PropertyChanged += AnyStitchDensityItemChanged);
        var patternProjectDataViewModel = shapeCollectionViewModel.PatternProjectDataViewModel;
        patternProjectDataViewModel.TableYarnViewModel.Items.AddCollectionChanged(TableYarnColorViewModelCollectionChanged);
        patternProjectDataViewModel.TableYarnViewModel.Items.ForEach(item => item.ItemChanged += AnyYarnColorOrYarnAssignmentChanged);
        patternProjectDataViewModel.TableYarnToColorAssignmentViewModel.Items.AddCollectionChanged(TableYarnToColorAssignmentViewModelCollectionChanged);
        patternProjectDataViewModel.TableYarnToColorAssignmentViewModel.Items.ForEach(item => item.ItemChanged += AnyYarnColorOrYarnAssignmentChanged);
    }

    private void DetachShapeCollectionViewModelEvents()
    {
        if (shapeCollectionViewModel?.GradingDataViewModel is not { } gradingDataViewModel)
        {
            return;
        }

        shapeCollectionViewModel.ShapeSizeCollection.RemoveCollectionChanged(ShapeSizeCollectionChanged);
        gradingDataViewModel.ItemChanged -= GradingDataViewModelOnItemChanged;
        gradingDataViewModel.GradingPropertiesDataViewModel.ItemChanged -= GradingPropertiesDataViewModelOnItemChanged;
        gradingDataViewModel.TableFabricPieceViewModel.Items.RemoveCollectionChanged(FabricPieceCollectionChanged);
        gradingDataViewModel.TableKnittingRangeViewModel.Items.RemoveCollectionChanged(TableKnittingRangeViewModelCollectionChanged);
        gradingDataViewModel.TableKnittingRangeViewModel.Items.ForEach(item => item.PropertyChanged -= AnyKnittingRangeItemChanged);
        gradingDataViewModel.TableStitchDensityViewModel.Items.RemoveCollectionChanged(TableStitchDensityViewModelCollectionChanged);
        gradingDataViewModel.TableStitchDensityViewModel.Items.ForEach(item => item.PropertyChanged -= AnyStitchDensityItemChanged);
        var patternProjectDataViewModel = shapeCollectionViewModel.PatternProjectDataViewModel;
        patternProjectDataViewModel.TableYarnViewModel.Items.RemoveCollectionChanged(TableYarnColorViewModelCollectionChanged);
        patternProjectDataViewModel.TableYarnViewModel.Items.ForEach(item => item.ItemChanged -= AnyYarnColorOrYarnAssignmentChanged);
        patternProjectDataViewModel.TableYarnToColorAssignmentViewModel.Items.RemoveCollectionChanged(TableYarnToColorAssignmentViewModelCollectionChanged);
        patternProjectDataViewModel.TableYarnToColorAssignmentViewModel.Items.ForEach(item => item.ItemChanged -= AnyYarnColorOrYarnAssignmentChanged);
    }

    /// <summary>The view options of the view.</summary>
    public IShapeViewOptionViewModel ShapeViewOptionViewModel { get; }

    /// <summary>
    /// The shaping business of the view: the line shape business in the line shape view (line
    /// shape options), else the grading business.
    /// </summary>
    public IShapingBase ShapingBusiness => shapingBusiness ??= ShapeViewOptionViewModel is ILineShapeViewOptionViewModel
        ? DependencyInjectionFactory.GetInstance<IShapingLineShape>()
        : DependencyInjectionFactory.GetInstance<IShapingGrading>();

    /// <summary>The shaping business as the grading one, else null.</summary>
    public IShapingGrading ShapingGrading => ShapingBusiness as IShapingGrading;

    /// <summary>The shaping business as the line shape one, else null.</summary>
    public IShapingLineShape ShapingLineShape => ShapingBusiness as IShapingLineShape;

    /// <summary>The selection of the mixed items (fabric pieces, reference images) of the view.</summary>
    public SelectionService MixedItemSelectionService { get; } = new SelectionService();

    /// <summary>The global status (its selections of shape objects, grading point groups).</summary>
    public IGlobalStatus GlobalStatus => DependencyInjectionFactory.GetInstance<IGlobalStatus>();

    /// <summary>The selection service of the global status (shape objects, grading point groups).</summary>
    public ISelectionService GlobalStatusSelectionService => GlobalStatus.SelectionService;

    /// <summary>Whether the grading properties take lengths in cm (else in inches).</summary>
    public bool IsInputInCm => ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.IsInputInCm;

    /// <summary>How often the debug multi refresh command refreshes the view's items.</summary>
    public int MultiRefreshCommandSteps { get; set; }

    /// <summary>
    /// The key of the knitting range selected in the ribbon (the grading ribbon sets it); the new
    /// knitting range tool places this range, else the first one of the table.
    /// </summary>
    public Key16 SelectedKnittingRangeKey { get; set; }

    /// <summary>What the view renews after the running transaction (flags).</summary>
    internal UpdateKindAfterTransaction UpdateKindAfterTransaction { get; set; }

    /// <summary>
    /// The zoom and scroll settings of the grading views last opened, by pattern path (at most 11);
    /// made on the first load.
    /// </summary>
    protected static Dictionary<string, GradingViewSettings> RecentGradingViewSettings { get; set; }

    /// <summary>
    /// The items laid over the shapes, in drawing order: the fabric pieces and the reference
    /// images (the mixed item borders hold them as view models).
    /// </summary>
    public ObservableCollection<BasicControls.BaseClasses.ViewModelBase> MixedItems { get; } = new();

    /// <summary>The lowest zoom factor the view allows.</summary>
    public double MinZoomFactor { get; protected set; }

    /// <summary>The shape size shown by the view.</summary>
    public IShapeSizeDataViewModel CurrentSelectedShapeSizeDataViewModel
    {
        get => currentSelectedShapeSizeDataViewModel;
        set
        {
            if (Equals(currentSelectedShapeSizeDataViewModel, value))
            {
                return;
            }

            currentSelectedShapeSizeDataViewModel = value;
            OnAutoPropertyChanged();
        }
    }

    /// <summary>The debug text of the view (debug output command).</summary>
    public string DebugOutput
    {
        get => debugOutput;
        set
        {
            if (Equals(debugOutput, value))
            {
                return;
            }

            debugOutput = value;
            OnAutoPropertyChanged();
        }
    }

    /// <summary>The cursor the active drawing tool shows over the view.</summary>
    public Cursor DrawingToolCursor
    {
        get => drawingToolCursor;
        set
        {
            if (Equals(drawingToolCursor, value))
            {
                return;
            }

            drawingToolCursor = value;
            OnAutoPropertyChanged();
        }
    }

    /// <summary>Whether the view shows all sizes.</summary>
    public bool IsAllSizesVisible
    {
        get => isAllSizesVisible;
        set
        {
            if (Equals(isAllSizesVisible, value))
            {
                return;
            }

            isAllSizesVisible = value;
            OnAutoPropertyChanged();
        }
    }

    /// <summary>Whether the view shows background image.</summary>
    public bool IsBackgroundImageVisible
    {
        get => isBackgroundImageVisible;
        set
        {
            if (Equals(isBackgroundImageVisible, value))
            {
                return;
            }

            isBackgroundImageVisible = value;
            OnAutoPropertyChanged();
        }
    }

    /// <summary>Whether the view shows control dimension.</summary>
    public bool IsControlDimensionVisible
    {
        get => isControlDimensionVisible;
        set
        {
            if (Equals(isControlDimensionVisible, value))
            {
                return;
            }

            isControlDimensionVisible = value;
            OnAutoPropertyChanged();
        }
    }

    /// <summary>Whether the view shows diagram axis.</summary>
    public bool IsDiagramAxisVisible
    {
        get => isDiagramAxisVisible;
        set
        {
            if (Equals(isDiagramAxisVisible, value))
            {
                return;
            }

            isDiagramAxisVisible = value;
            OnAutoPropertyChanged();
        }
    }

    /// <summary>Whether the view shows grading dimension correction value.</summary>
    public bool IsGradingDimensionCorrectionValueVisible
    {
        get => isGradingDimensionCorrectionValueVisible;
        set
        {
            if (Equals(isGradingDimensionCorrectionValueVisible, value))
            {
                return;
            }

            isGradingDimensionCorrectionValueVisible = value;
            OnAutoPropertyChanged();
        }
    }

    /// <summary>Whether the view shows grading dimension masters.</summary>
    public bool IsGradingDimensionMastersVisible
    {
        get => isGradingDimensionMastersVisible;
        set
        {
            if (Equals(isGradingDimensionMastersVisible, value))
            {
                return;
            }

            isGradingDimensionMastersVisible = value;
            OnAutoPropertyChanged();
        }
    }

    /// <summary>Whether the view shows grading dimension.</summary>
    public bool IsGradingDimensionVisible
    {
        get => isGradingDimensionVisible;
        set
        {
            if (Equals(isGradingDimensionVisible, value))
            {
                return;
            }

            isGradingDimensionVisible = value;
            OnAutoPropertyChanged();
        }
    }

    /// <summary>Whether the view shows main lines in sub colors.</summary>
    public bool IsMainLinesInSubColorsVisible
    {
        get => isMainLinesInSubColorsVisible;
        set
        {
            if (Equals(isMainLinesInSubColorsVisible, value))
            {
                return;
            }

            isMainLinesInSubColorsVisible = value;
            OnAutoPropertyChanged();
        }
    }

    /// <summary>Whether the view shows mark point images.</summary>
    public bool IsMarkPointImagesVisible
    {
        get => isMarkPointImagesVisible;
        set
        {
            if (Equals(isMarkPointImagesVisible, value))
            {
                return;
            }

            isMarkPointImagesVisible = value;
            OnAutoPropertyChanged();
        }
    }

    /// <summary>Whether the view shows mixed item border always.</summary>
    public bool IsMixedItemBorderAlwaysVisible
    {
        get => isMixedItemBorderAlwaysVisible;
        set
        {
            if (Equals(isMixedItemBorderAlwaysVisible, value))
            {
                return;
            }

            isMixedItemBorderAlwaysVisible = value;
            OnAutoPropertyChanged();
        }
    }

    /// <summary>Whether the view shows mixed item header always.</summary>
    public bool IsMixedItemHeaderAlwaysVisible
    {
        get => isMixedItemHeaderAlwaysVisible;
        set
        {
            if (Equals(isMixedItemHeaderAlwaysVisible, value))
            {
                return;
            }

            isMixedItemHeaderAlwaysVisible = value;
            OnAutoPropertyChanged();
        }
    }

    /// <summary>Whether the view shows stepping info.</summary>
    public bool IsSteppingInfoVisible
    {
        get => isSteppingInfoVisible;
        set
        {
            if (Equals(isSteppingInfoVisible, value))
            {
                return;
            }

            isSteppingInfoVisible = value;
            OnAutoPropertyChanged();
        }
    }

    /// <summary>Whether the view shows stitch raster.</summary>
    public bool IsStitchRasterVisible
    {
        get => isStitchRasterVisible;
        set
        {
            if (Equals(isStitchRasterVisible, value))
            {
                return;
            }

            isStitchRasterVisible = value;
            OnAutoPropertyChanged();
        }
    }

    /// <summary>Whether the view shows symmetry axis.</summary>
    public bool IsSymmetryAxisVisible
    {
        get => isSymmetryAxisVisible;
        set
        {
            if (Equals(isSymmetryAxisVisible, value))
            {
                return;
            }

            isSymmetryAxisVisible = value;
            OnAutoPropertyChanged();
        }
    }

    /// <summary>Whether the view shows tool tip.</summary>
    public bool IsToolTipVisible
    {
        get => isToolTipVisible;
        set
        {
            if (Equals(isToolTipVisible, value))
            {
                return;
            }

            isToolTipVisible = value;
            OnAutoPropertyChanged();
        }
    }

    /// <summary>Whether the view measures in stitches instead of length units.</summary>
    public bool IsViewInStitchUnit
    {
        get => isViewInStitchUnit;
        set
        {
            if (Equals(isViewInStitchUnit, value))
            {
                return;
            }

            isViewInStitchUnit = value;
            OnAutoPropertyChanged();
        }
    }

    /// <summary>Whether a panning of the view is requested (the offsets above give its distance).</summary>
    public bool IsViewPanningRequest
    {
        get => isViewPanningRequest;
        set
        {
            if (Equals(isViewPanningRequest, value))
            {
                return;
            }

            isViewPanningRequest = value;
            OnAutoPropertyChanged();
        }
    }

    /// <summary>The mouse-down position in scale units.</summary>
    public Point MouseButtonActionPositionInScaleUnit
    {
        get => mouseButtonActionPositionInScaleUnit;
        set
        {
            if (Equals(mouseButtonActionPositionInScaleUnit, value))
            {
                return;
            }

            mouseButtonActionPositionInScaleUnit = value;
            OnAutoPropertyChanged();
        }
    }

    /// <summary>The mouse-down position in screen coordinates.</summary>
    public Point MouseButtonActionPositionInScreenCoordinates
    {
        get => mouseButtonActionPositionInScreenCoordinates;
        set
        {
            if (Equals(mouseButtonActionPositionInScreenCoordinates, value))
            {
                return;
            }

            mouseButtonActionPositionInScreenCoordinates = value;
            OnAutoPropertyChanged();
        }
    }

    /// <summary>The description line of the drawing tool notification (step help); null hides it.</summary>
    public string NotificationDescriptionMessage
    {
        get => notificationDescriptionMessage;
        set
        {
            if (Equals(notificationDescriptionMessage, value))
            {
                return;
            }

            notificationDescriptionMessage = value;
            OnAutoPropertyChanged();
        }
    }

    /// <summary>The header line of the drawing tool notification (step help); null hides it.</summary>
    public string NotificationHeaderMessage
    {
        get => notificationHeaderMessage;
        set
        {
            if (Equals(notificationHeaderMessage, value))
            {
                return;
            }

            notificationHeaderMessage = value;
            OnAutoPropertyChanged();
        }
    }

    /// <summary>The current scroll offset of the view.</summary>
    public Point ScrollViewerCurrentOffset
    {
        get => scrollViewerCurrentOffset;
        set
        {
            if (Equals(scrollViewerCurrentOffset, value))
            {
                return;
            }

            scrollViewerCurrentOffset = value;
            OnAutoPropertyChanged();
        }
    }

    /// <summary>The scroll offset the view starts with (stored view options).</summary>
    public Point ScrollViewerInitialOffset
    {
        get => scrollViewerInitialOffset;
        set
        {
            if (Equals(scrollViewerInitialOffset, value))
            {
                return;
            }

            scrollViewerInitialOffset = value;
            OnAutoPropertyChanged();
        }
    }

    /// <summary>The summed effective length (cm) of the selected shape lines.</summary>
    public double SelectedShapeLineLengthSummary
    {
        get => selectedShapeLineLengthSummary;
        set
        {
            if (Equals(selectedShapeLineLengthSummary, value))
            {
                return;
            }

            selectedShapeLineLengthSummary = value;
            OnAutoPropertyChanged();
        }
    }

    /// <summary>The view model of the shown shape collection.</summary>
    public IShapeCollectionViewModel ShapeCollectionViewModel
    {
        get => shapeCollectionViewModel;
        set
        {
            if (Equals(shapeCollectionViewModel, value))
            {
                return;
            }

            DetachShapeCollectionViewModelEvents();
            shapeCollectionViewModel = value;
            // The view starts on the size the grading data has selected (as a change of the shape
            // sizes brings it after a transaction).
            CurrentSelectedShapeSizeDataViewModel = value?.GradingDataViewModel?.SelectedShapeSizeDataViewModel;
            AttachShapeCollectionViewModelEvents();
            OnAutoPropertyChanged();
        }
    }

    /// <summary>The shown shape collection.</summary>
    public IShapeCollection ShapeCollection
    {
        get => shapeCollection;
        set
        {
            if (Equals(shapeCollection, value))
            {
                return;
            }

            shapeCollection = value;
            // Its view model is the one of its project's view model (as the knit explorer finds a
            // grading shape's).
            ShapeCollectionViewModel = value is null ? null : Phx.Components.ViewModelFactory.ViewModel.Factory.GetPatternProjectDataViewModel(value.PatternProject).ShapeCollectionViewModel;
            OnAutoPropertyChanged();
        }
    }

    /// <summary>The single shape parts related to the active drawing.</summary>
    public IReadOnlyCollection<SingleShapePartViewModel> SingleShapePartDrawingRelations
    {
        get => singleShapePartDrawingRelations;
        set
        {
            if (Equals(singleShapePartDrawingRelations, value))
            {
                return;
            }

            singleShapePartDrawingRelations = value;
            OnAutoPropertyChanged();
        }
    }

    /// <summary>The single shape parts the active drawing tool may target; null when there are none.</summary>
    public IReadOnlyCollection<SingleShapePartViewModel> SingleShapePartDrawingTargets
    {
        get => singleShapePartDrawingTargets;
        set
        {
            if (Equals(singleShapePartDrawingTargets, value))
            {
                return;
            }

            singleShapePartDrawingTargets = value;
            OnAutoPropertyChanged();
        }
    }

    /// <summary>The single shape part under the mouse.</summary>
    public SingleShapePartViewModel SingleShapePartUnderMouse
    {
        get => singleShapePartUnderMouse;
        set
        {
            if (Equals(singleShapePartUnderMouse, value))
            {
                return;
            }

            singleShapePartUnderMouse = value;
            OnAutoPropertyChanged();
        }
    }

    /// <summary>The movement of the current drag, shown in the status info.</summary>
    public Point StatusInfoDeltaMovement
    {
        get => statusInfoDeltaMovement;
        set
        {
            if (Equals(statusInfoDeltaMovement, value))
            {
                return;
            }

            statusInfoDeltaMovement = value;
            OnAutoPropertyChanged();
        }
    }

    /// <summary>The zoom factor linking scale-unit and screen-coordinate positions.</summary>
    public double Zoom
    {
        get => zoom;
        set
        {
            if (Equals(zoom, value))
            {
                return;
            }

            zoom = value;
            OnAutoPropertyChanged();
        }
    }
}
