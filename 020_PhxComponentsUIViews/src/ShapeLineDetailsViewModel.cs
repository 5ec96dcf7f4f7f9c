/*
 * Draws the currently selected main shape line in a zoomable tool window. It follows the global
 * selection service and settles on a single main line. It then rebuilds that line's coloured
 * sub-line segments from the rasterized stepping data and adds start/end points, shape marks and
 * preset stepping points. Finally it shifts everything so the drawing sits a margin away from the
 * canvas origin and sizes the drawing panel to fit. Rebuilds run on zoom changes, on selection
 * changes and on mark collection or mark item events. They also run when a transaction closes, if
 * a main-line property change during it set UpdateKindAfterTransaction. The abs* fields carry
 * unshifted geometry from CreateShapeComponents into MoveElementsToRelativePositionInCanvas, and
 * the bound lists are swapped for new instances so bindings see each rebuild.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using ActiproSoftware.Windows.Controls.Ribbon.Input;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.Controls.EditorsAndViewer.ShapeLineViews;
using Phx.Components.UI.Views.Helpers;
using Phx.Components.UI.Views.ShapeLineItems;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.DI;
using Phx.Extensions;
using Phx.Extensions.UI;

namespace Phx.Components.UI.Views
{
    /// <summary>
    /// Call Cleanup to detach the three selection-event handlers that the constructor attaches and
    /// to clean up the current sub-line view models.
    /// </summary>
    public class ShapeLineDetailsViewModel : ToolWindowContentViewModelBase
    {
        /// <summary>
        /// Visible size of the drawing area as reported by the view; AutoFitContentCommand_Executed
        /// divides these by the drawing panel size.
        /// </summary>
        private double viewportHeightNdArea;
        private double viewportWidthNdArea;
        private ActionRibbonCommand newPredefinedPointCommand;
        private ActionRibbonCommand showGridCommand;
        private ActionRibbonCommand zoomInCommand;
        private ActionRibbonCommand zoomOutCommand;
        private ActionRibbonCommand autoFitContentCommand;
        private ITableItemShapeLineViewModel mainTableItemShapeLineViewModel;
        private IList<ShapeSubLineViewModel> shapeSubLines;
        private IList<ShapeLinePointViewModel> startEndPoints;
        private IList<ShapeLineMark> shapeLineMarks;
        private Brush stitchRasterBrush;
        private bool showGrid;
        /// <summary>
        /// Unshifted geometry from the latest build: positions are stitch coordinates multiplied by
        /// Zoom, before MoveElementsToRelativePositionInCanvas subtracts the offset and publishes
        /// them through the bound properties.
        /// </summary>
        private List<PredefinedStepPointViewModel> absPredefinedStepPoints;
        /// <summary>
        /// UI units per stitch; every stitch position and offset is multiplied by it, and the grid
        /// tile cell size equals it.
        /// </summary>
        private double zoom;
        private List<ShapeLineMark> absShapeLineMarks;
        private List<ShapeSubLineViewModel> absShapeLineSegments;
        private List<ShapeLinePointViewModel> absStartEndPoints;
        private Point currentMousePosition;
        private Point currentStitchRasterPosition;
        private double drawingPanelHeight;
        private double drawingPanelWidth;
        private Polyline predefinedConnectionLine;
        private IList<PredefinedStepPointViewModel> predefinedStepPoints;

        /// <summary>
        /// Sets the zoom first because the geometry and the grid brush are both built from it.
        /// </summary>
        public ShapeLineDetailsViewModel(ICommand closeCommand)
        {
            CloseCommand = closeCommand;
            // Assigns the field directly, so the Zoom setter's clamping, notification and rebuild
            // do not run here.
            zoom = ShapeLineDetailsHelper.InitialZoom;
            // No main line is set yet at this point, so this returns at its first check; the real
            // build happens through SynchronizeWithGlobalStatus below.
            CreateShapeComponents();
            UpdateStitchRasterBrush();

            DependencyInjectionFactory.GetInstance<IGlobalStatus>().SelectionService.SelectedShapeLineViewModels.SelectedItemsChanged
                                      += SelectedShapeLineViewModelsOnSelectedItemsChanged;
            DependencyInjectionFactory.GetInstance<IGlobalStatus>().SelectionService.SelectedShapeSubLineViewModels.SelectedItemsChanged
                                      += SelectedShapeSubLineViewModelsOnSelectedItemsChanged;
            DependencyInjectionFactory.GetInstance<IGlobalStatus>().SelectionService.SelectedShapeLinePointViewModels.SelectedItemsChanged
                                      += SelectedShapeLinePointViewModelsOnSelectedItemsChanged;

            // Picks up whatever is already selected, so the view shows it without waiting for the
            // next selection-changed event.
            SynchronizeWithGlobalStatus();

            // Started resets the pending update flags; closed performs a full rebuild when a
            // main-line change during the transaction set the ShapeLines flag.
            var transactionManager = DependencyInjectionFactory.GetInstance<ITransactionManager>();
            transactionManager.TransactionStarted += OnTransactionStarted;
            transactionManager.TransactionClosed += OnTransactionClosed;
        }

        /// <summary>
        /// Created on first access and cached; executing it rescales Zoom so the drawing fits the
        /// viewport.
        /// </summary>
        public ActionRibbonCommand AutoFitContentCommand
        {
            get
            {
                return autoFitContentCommand ?? (autoFitContentCommand = new ActionRibbonCommand(AutoFitContentCommand_Executed)
                    {
                        LabelTranslationKey = "ShapeLineDetailsView_AutoFitContent",
                        ImageSourceSmall =
                            ImageLibrary.LoadDrawingBrush("AutoFit16_White").CreateBitmap(16, 16),
                        ScreenTipHeaderTranslationKey = "ShapeLineDetailsView_AutoFitContent",
                    });
            }
        }

        /// <summary>
        /// Set by MoveElementsToRelativePositionInCanvas: the largest X and Y of a two-point
        /// bind-off sub-line after shifting, otherwise (0,0); LeftHalf step points are offset by
        /// its X.
        /// </summary>
        public Point BindOffDimension { get; set; }

        public ICommand CloseCommand { get; }

        /// <summary>
        /// Mouse position on the drawing panel; NewPredefinedPointCommand_Executed uses it as the
        /// UI position of a newly added step point.
        /// </summary>
        public Point CurrentMousePosition
        {
            get { return currentMousePosition; }
            set
            {
                if (currentMousePosition == value)
                    return;
                currentMousePosition = value;
                OnAutoPropertyChanged();
            }
        }

        public Point CurrentStitchRasterPosition
        {
            get { return currentStitchRasterPosition; }
            set
            {
                if (currentStitchRasterPosition == value)
                    return;
                currentStitchRasterPosition = value;
                OnAutoPropertyChanged();
            }
        }

        public double DrawingPanelHeight
        {
            get { return drawingPanelHeight; }
            set
            {
                if (drawingPanelHeight.Equals(value))
                    return;
                drawingPanelHeight = value;
                OnAutoPropertyChanged();
            }
        }

        public double DrawingPanelWidth
        {
            get { return drawingPanelWidth; }
            set
            {
                if (drawingPanelWidth.Equals(value))
                    return;
                drawingPanelWidth = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// True when the main line's curve type is PresetStepping; it has no setter, so
        /// CreateShapeComponents raises its change notification after each build.
        /// </summary>
        public bool IsLineInPredefinedMode
        {
            get
            {
                return MainTableItemShapeLineViewModel.ShapeCurveTypeForMainLine
                    .Equals(ShapeCurveType.PresetStepping);
            }
        }

        /// <summary>
        /// The main line being drawn; the setter moves the event subscriptions from the old line to
        /// the new one but does not rebuild, so callers follow it with CreateShapeComponents.
        /// </summary>
        public ITableItemShapeLineViewModel MainTableItemShapeLineViewModel
        {
            get { return mainTableItemShapeLineViewModel; }
            set
            {
                if (ReferenceEquals(mainTableItemShapeLineViewModel, value))
                    return;
                // Detaches from every mark of the outgoing line; marks of the incoming line are
                // subscribed in CreateLineMarks during the next build.
                mainTableItemShapeLineViewModel?.TableItemShapeMarkCollection.ForEach(
                    m => m.ItemChanged -= TableItemShapeMarkViewModelOnItemChanged);

                mainTableItemShapeLineViewModel?.TableItemShapeMarkCollection.RemoveCollectionChanged(
                    TableItemShapeMarkCollectionChangedEventHandler);
                if (mainTableItemShapeLineViewModel != null)
                    mainTableItemShapeLineViewModel.ItemChanged -= MainTableItemShapeLineViewModelOnItemChanged;
                mainTableItemShapeLineViewModel = value;
                // Adding or removing marks on the new line triggers a rebuild through
                // TableItemShapeMarkCollectionChangedEventHandler.
                mainTableItemShapeLineViewModel?.TableItemShapeMarkCollection.AddCollectionChanged(
                    TableItemShapeMarkCollectionChangedEventHandler);
                if (mainTableItemShapeLineViewModel != null)
                    mainTableItemShapeLineViewModel.ItemChanged += MainTableItemShapeLineViewModelOnItemChanged;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Width and height spanned by all non-bind-off sub-line points and mark points; step point
        /// ratios are mapped onto this extent.
        /// </summary>
        public Point MaxXYWithoutBindOff { get; set; }

        /// <summary>
        /// The three navigation commands are read from the selection service on every access, not
        /// cached.
        /// </summary>
        public ICommand NavigateBackwardCommand
        {
            get { return DependencyInjectionFactory.GetInstance<IGlobalStatus>().SelectionService.NavigateBackwardCommand; }
        }

        public ICommand NavigateForwardCommand
        {
            get { return DependencyInjectionFactory.GetInstance<IGlobalStatus>().SelectionService.NavigateForwardCommand; }
        }

        public ICommand NavigateMirroredCommand
        {
            get { return DependencyInjectionFactory.GetInstance<IGlobalStatus>().SelectionService.NavigateMirroredCommand; }
        }

        /// <summary>
        /// Created on first access; adds a step point at the current mouse position and writes all
        /// step positions back to the curve parameter.
        /// </summary>
        public ActionRibbonCommand NewPredefinedPointCommand
        {
            get
            {
                return newPredefinedPointCommand ?? (newPredefinedPointCommand =
                        new ActionRibbonCommand(NewPredefinedPointCommand_Executed)
                        { LabelTranslationKey = "ShapeMainLineDetailViewModel_AddPredefinedStep" });
            }
        }

        /// <summary>
        /// Polyline running from one end of the drawn line through the step points to the other
        /// end; it is empty unless the curve type is PresetStepping.
        /// </summary>
        public Polyline PredefinedConnectionLine
        {
            get { return predefinedConnectionLine; }
            set
            {
                if (ReferenceEquals(predefinedConnectionLine, value))
                    return;
                predefinedConnectionLine = value;
                OnAutoPropertyChanged();
            }
        }

        public IList<PredefinedStepPointViewModel> PredefinedStepPoints
        {
            get { return predefinedStepPoints; }
            set
            {
                if (ReferenceEquals(predefinedStepPoints, value))
                    return;
                predefinedStepPoints = value;
                OnAutoPropertyChanged();
            }
        }

        public IList<ShapeLineMark> ShapeLineMarks
        {
            get { return shapeLineMarks; }
            set
            {
                if (ReferenceEquals(shapeLineMarks, value))
                    return;

                shapeLineMarks = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Replacing the list calls Cleanup on every sub-line of the previous list, so a list that
        /// is still in use must not be assigned here and then replaced.
        /// </summary>
        public IList<ShapeSubLineViewModel> ShapeSubLines
        {
            get { return shapeSubLines; }
            set
            {
                if (ReferenceEquals(shapeSubLines, value))
                    return;

                shapeSubLines?.ForEach(m => m.Cleanup());

                shapeSubLines = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Changing the flag regenerates StitchRasterBrush, which is transparent while the grid is
        /// off.
        /// </summary>
        public bool ShowGrid
        {
            get { return showGrid; }
            set
            {
                if (showGrid == value)
                    return;
                showGrid = value;
                OnAutoPropertyChanged();
                UpdateStitchRasterBrush();
            }
        }

        /// <summary>
        /// Toggles ShowGrid; the can-execute callback also reports the current state to the ribbon
        /// as the checked state.
        /// </summary>
        public ActionRibbonCommand ShowGridCommand
        {
            get
            {
                return showGridCommand ?? (showGridCommand = new ActionRibbonCommand(() =>
                    {
                        ShowGrid = !ShowGrid;
                    }, ShowGridCommand_CanExecute)
                    {
                        LabelTranslationKey = "ShapeGradingYarnView_ShowStitchDensity",
                        ImageSourceSmall =
                            ImageLibrary.LoadDrawingBrush("ShowGrid16_White").CreateBitmap(16, 16),
                        ScreenTipHeaderTranslationKey = "ShapeGradingYarnView_ShowStitchDensity",
                    });
            }
        }

        public IList<ShapeLinePointViewModel> StartEndPoints
        {
            get { return startEndPoints; }
            set
            {
                if (ReferenceEquals(startEndPoints, value))
                    return;

                startEndPoints = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Tiled grid brush for the drawing background, rebuilt whenever the zoom or the grid flag
        /// changes.
        /// </summary>
        public Brush StitchRasterBrush
        {
            get { return stitchRasterBrush; }
            set
            {
                if (ReferenceEquals(value, stitchRasterBrush))
                    return;

                stitchRasterBrush = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Flags collected while a transaction runs; OnTransactionStarted and OnTransactionClosed
        /// reset it to Ignore, and the ShapeLines flag makes the close handler rebuild.
        /// </summary>
        public UpdateKindAfterTransaction UpdateKindAfterTransaction { get; set; }

        /// <summary>
        /// Changes smaller than 0.001 are ignored, so no notification is raised for them.
        /// </summary>
        public double ViewportHeightNdArea
        {
            get { return viewportHeightNdArea; }
            set
            {
                if (Math.Abs(viewportHeightNdArea - value) < 0.001)
                    return;
                viewportHeightNdArea = value;
                OnAutoPropertyChanged();
            }
        }

        public double ViewportWidthNdArea
        {
            get { return viewportWidthNdArea; }
            set
            {
                if (Math.Abs(viewportWidthNdArea - value) < 0.001)
                    return;
                viewportWidthNdArea = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Every accepted change rebuilds both the grid brush and all geometry, because both are
        /// expressed in zoomed units.
        /// </summary>
        public double Zoom
        {
            get { return zoom; }
            set
            {
                // The 0.1 check runs before clamping. A NaN value passes it, because any
                // comparison with NaN is false, and is then replaced by InitialZoom.
                if (Math.Abs(zoom - value) < 0.1)
                    return;
                if (value > ShapeLineDetailsHelper.MaxZoom)
                    value = ShapeLineDetailsHelper.MaxZoom;
                if (double.IsNaN(value))
                    value = ShapeLineDetailsHelper.InitialZoom;
                zoom = value;
                OnAutoPropertyChanged();
                UpdateStitchRasterBrush();
                CreateShapeComponents();
            }
        }

        /// <summary>
        /// Created on first access; always executable, and multiplies Zoom by ZoomChangeFactor.
        /// </summary>
        public ActionRibbonCommand ZoomInCommand
        {
            get
            {
                return zoomInCommand ?? (zoomInCommand = new ActionRibbonCommand(ZoomInCommand_Executed,
                                                                                 ZoomInCommand_CanExecute)
                                                       {
                                                           ImageSourceSmall =
                                                               ImageLibrary.LoadDrawingBrush("ZoomPlus16_White")
                                                                           .CreateBitmap(16, 16),
                                                           ScreenTipHeaderTranslationKey = "ShapeLineProperty_DetailView_ZoomIn",
                                                       });
            }
        }

        /// <summary>
        /// Created on first access; always executable, and divides Zoom by ZoomChangeFactor.
        /// </summary>
        public ActionRibbonCommand ZoomOutCommand
        {
            get
            {
                return zoomOutCommand ?? (zoomOutCommand = new ActionRibbonCommand(ZoomOutCommand_Executed,
                                                                                   ZoomOutCommand_CanExecute)
                    {
                        ImageSourceSmall =
                            ImageLibrary.LoadDrawingBrush("ZoomMinus16_White").CreateBitmap(16, 16),
                        ScreenTipHeaderTranslationKey = "ShapeLineProperty_DetailView_ZoomOut",
                    });
            }
        }

        /// <inheritdoc />
        public override void Cleanup()
        {
            // Detaches the same three selection handlers the constructor attached, then cleans up
            // the sub-line view models currently published.
            DependencyInjectionFactory.GetInstance<IGlobalStatus>().SelectionService.SelectedShapeLineViewModels.SelectedItemsChanged
                                      -= SelectedShapeLineViewModelsOnSelectedItemsChanged;
            DependencyInjectionFactory.GetInstance<IGlobalStatus>().SelectionService.SelectedShapeSubLineViewModels.SelectedItemsChanged
                                      -= SelectedShapeSubLineViewModelsOnSelectedItemsChanged;
            DependencyInjectionFactory.GetInstance<IGlobalStatus>().SelectionService.SelectedShapeLinePointViewModels.SelectedItemsChanged
                                      -= SelectedShapeLinePointViewModelsOnSelectedItemsChanged;

            ShapeSubLines.ForEach(m => m.Cleanup());

            base.Cleanup();
        }

        /// <summary>
        /// Point order is: the free end of the last sub-line, then the step points in list order,
        /// then the free end of the first sub-line. For a sub-line inserted by bind-off, the
        /// opposite end of its point list is used.
        /// </summary>
        public void CreatePredefinedConnectionLine(IList<PredefinedStepPointViewModel> predefinedStepPointsForLine)
        {
            // A new empty polyline is assigned before any check, so the early return below still
            // leaves an empty line rather than the previous one.
            PredefinedConnectionLine = new Polyline();
            var sortedPoints = new List<Point>();

            // With the list built by CreateShapeLineSegmentsFromRasterizedData, the last sub-line
            // holds the point reached after all steppings were subtracted, that is, the start of
            // the line.
            var lastSegment = ShapeSubLines.Last();
            if (lastSegment.TableItemShapeLineViewModel == null)
                return;

            sortedPoints.Add(lastSegment.TableItemShapeLineViewModel.IsInsertedByBindOffForSubLine
                                 ? lastSegment.Points.First()
                                 : lastSegment.Points.Last());
            sortedPoints.AddRange(predefinedStepPointsForLine.Select(m => m.UiCenterPoint));

            // The first sub-line begins at the rasterized end position, which closes the polyline
            // at the other end of the line.
            var firstLine = ShapeSubLines.FirstOrDefault();
            if (firstLine?.TableItemShapeLineViewModel != null)
            {
                sortedPoints.Add(firstLine.TableItemShapeLineViewModel.IsInsertedByBindOffForSubLine
                                     ? firstLine.Points.Last()
                                     : firstLine.Points.First());
            }

            foreach (var point in sortedPoints)
            {
                PredefinedConnectionLine.Points.Add(point);
            }
        }

        /// <summary>
        /// Scales the current zoom so the drawing fills 90% of the tighter viewport dimension.
        /// Example: viewport 900x600, panel 450x600, zoom 10 gives scaleX 1.8 and scaleY 0.9, so
        /// Zoom becomes 9. This works because the panel size grows in proportion to Zoom.
        /// </summary>
        private void AutoFitContentCommand_Executed()
        {
            double scaleX = ViewportWidthNdArea / DrawingPanelWidth * 0.9;
            double scaleY = ViewportHeightNdArea / DrawingPanelHeight * 0.9;

            double scaleMin = Zoom * Math.Min(scaleX, scaleY);
            // Any result not greater than zero, including NaN from a zero-sized panel and
            // viewport, falls back to a zoom of 10.
            Zoom = scaleMin > 0 ? scaleMin : 10;
        }

        /// <summary>
        /// Drops all geometry and publishes empty lists so the view shows nothing. Setting the main
        /// line to null also unsubscribes its events, and the panel falls back to 20x20.
        /// </summary>
        private void ClearAll()
        {
            absShapeLineSegments = null;
            absPredefinedStepPoints = null;
            absShapeLineMarks = null;
            absStartEndPoints = null;

            StartEndPoints = new List<ShapeLinePointViewModel>();
            ShapeLineMarks = new List<ShapeLineMark>();
            ShapeSubLines = new List<ShapeSubLineViewModel>();
            PredefinedStepPoints = new List<PredefinedStepPointViewModel>();
            PredefinedConnectionLine = null;
            MainTableItemShapeLineViewModel = null;
            DrawingPanelWidth = 20;
            DrawingPanelHeight = 20;
        }

        /// <summary>
        /// Builds one mark per shape mark of the main line, anchored at the first given point when
        /// the mark is AtStartPosition and otherwise at the last. Its stitch offset is converted
        /// like the stepping data (InvertY, then Multiply by Zoom) and added to that anchor.
        /// </summary>
        private List<ShapeLineMark> CreateLineMarks(IEnumerable<ShapeLinePointViewModel> startAndEndPoint)
        {
            var shapeLineMarks = new List<ShapeLineMark>();
            var shapeMarksOfCurrentMainShapeLine = MainTableItemShapeLineViewModel.TableItemShapeMarkCollection;

            if (shapeMarksOfCurrentMainShapeLine.Any())
            {
                foreach (var tableItemShapeMarkViewModel in shapeMarksOfCurrentMainShapeLine)
                {
                    // Removing before adding keeps exactly one subscription per mark, however
                    // often the line is rebuilt.
                    tableItemShapeMarkViewModel.ItemChanged -= TableItemShapeMarkViewModelOnItemChanged;
                    tableItemShapeMarkViewModel.ItemChanged += TableItemShapeMarkViewModelOnItemChanged;

                    shapeLineMarks.Add(tableItemShapeMarkViewModel.PositionAtShapeLine.Equals(ShapeMarkLinePos.AtStartPosition)
                        ? new ShapeLineMark(
                            startAndEndPoint.First()
                                .UiCenterPoint.Addition(
                                    tableItemShapeMarkViewModel.OffsetInStitchesAtShapeLine.InvertY().Multiply(Zoom)),
                            Zoom)
                        : new ShapeLineMark(
                            startAndEndPoint.Last()
                                .UiCenterPoint.Addition(
                                    tableItemShapeMarkViewModel.OffsetInStitchesAtShapeLine.InvertY().Multiply(Zoom)),
                            Zoom));
                }
            }
            return shapeLineMarks;
        }

        /// <summary>
        /// Colours the sub-line with its table item's colour; Magenta is used only when there is no
        /// table item for the segment.
        /// </summary>
        private ShapeSubLineViewModel CreateNewSubLine(ITableItemShapeLineViewModel tableItemShapeLineViewModel, List<Point> subLinePoints)
        {
            var brush = tableItemShapeLineViewModel?.Color != null
                ? new SolidColorBrush(tableItemShapeLineViewModel.Color)
                : Brushes.Magenta;
            return new ShapeSubLineViewModel(tableItemShapeLineViewModel, subLinePoints, brush);
        }

        /// <summary>
        /// Yields lazily and yields nothing for a null array. The UI position starts at the default
        /// point and is computed later from RatioPoint in MoveElementsToRelativePositionInCanvas.
        /// </summary>
        private IEnumerable<PredefinedStepPointViewModel> CreatePredefinedStepPoints(Position<int>[] predefinedStepsBasePoints)
        {
            if (predefinedStepsBasePoints == null)
                yield break;
            foreach (var predefinedStepsBasePoint in predefinedStepsBasePoints)
            {
                yield return new PredefinedStepPointViewModel(this, default, Zoom)
                {
                    RatioPoint = predefinedStepsBasePoint.ToPoint()
                };
            }
        }

        /// <summary>
        /// Build order matters. Segments come first, the start/end points are taken from them, and
        /// the marks are anchored on those points. The step points are created next, and only then
        /// is everything shifted together.
        /// </summary>
        private void CreateShapeComponents()
        {
            if (MainTableItemShapeLineViewModel == null)
            {
                return;
            }

            CreateShapeLineSegmentsFromRasterizedData();
            // When the rasterized data is missing, ClearAll has already nulled the segments and
            // the main line, so nothing more is built.
            if (absShapeLineSegments == null)
                return;

            // Element 0 is the start of the line (last point of the last segment) and element 1 is
            // its end (first point of the first segment); CreateLineMarks relies on this order.
            absStartEndPoints = new List<ShapeLinePointViewModel>(2)
                               {
                                   new ShapeLinePointViewModel(absShapeLineSegments.Last().Points.Last(), Zoom),
                                   new ShapeLinePointViewModel(absShapeLineSegments.First().Points.First(), Zoom)
                               };

            absShapeLineMarks = CreateLineMarks(absStartEndPoints);

            // ToList forces the lazy sequence so the same instances get positioned and later
            // published.
            absPredefinedStepPoints =
                CreatePredefinedStepPoints(MainTableItemShapeLineViewModel.CurveParameterForMainLineViewModel
                                                                          .PredefinedStepsBasePoints).ToList();

            MoveElementsToRelativePositionInCanvas();
            OnPropertyChanged(() => IsLineInPredefinedMode);
        }

        /// <summary>
        /// Rebuilds the line by walking backwards from the rasterized end position and subtracting
        /// each stepping. In stitches, end (10,5) with steppings [(2,1),(3,2)] gives positions
        /// (10,5), (7,3), (5,2) in that order; each is converted with Multiply(Zoom) and InvertY.
        /// </summary>
        private void CreateShapeLineSegmentsFromRasterizedData()
        {
            if (MainTableItemShapeLineViewModel == null)
                return;
            var shapeLineKeyArray = MainTableItemShapeLineViewModel.DataItem.RasterizeInformation.ShapeLineKeys;
            var shapeLineKeys = shapeLineKeyArray?.ToList();
            var steppingsInStitches = MainTableItemShapeLineViewModel.DataItem.RasterizeInformation.SteppingsInStitches;

            // Missing keys, missing steppings or an empty key list clear the whole view, including
            // the main line selection.
            if ((shapeLineKeys == null) || (steppingsInStitches == null) || (shapeLineKeys.Any() == false))
            {
                ClearAll();
                return;
            }

            //initialize absolut values
            var startPoint = MainTableItemShapeLineViewModel.DataItem.RasterizeInformation.EndPosInStitches.ToPoint()
                                                            .Multiply(Zoom)
                                                            .InvertY();

            // The end position belongs to the line owning the last key;
            // GetTableItemShapeLineViewModelOfKey may return null for it, which later yields a
            // Magenta segment.
            var absLinePositionInfos =
                new List<ShapeLineAbsolutePositionInfo>
                {
                    new ShapeLineAbsolutePositionInfo
                    {
                        AbsPosition = startPoint,
                        TableItemShapeLineViewModel = GetTableItemShapeLineViewModelOfKey(shapeLineKeys.Last())
                    }
                };


            //calc absolut values
            for (var iPointIndex = steppingsInStitches.Length - 1; iPointIndex >= 0; iPointIndex--)
            {
                // The point reached after subtracting stepping i is attributed to key i. Keys
                // whose line cannot be found are skipped, but the subtraction still happens, so
                // later positions stay correct.
                startPoint = startPoint.Subtract(steppingsInStitches[iPointIndex]
                                                .ToPoint()
                                                .Multiply(Zoom)
                                                .InvertY());

                var tableItemShapeLineViewModel = GetTableItemShapeLineViewModelOfKey(shapeLineKeys[iPointIndex]);

                if (tableItemShapeLineViewModel != null)
                {
                    var shapeLineAbsolutePositionInfo = new ShapeLineAbsolutePositionInfo
                                                        {
                                                            AbsPosition = startPoint,
                                                            TableItemShapeLineViewModel = tableItemShapeLineViewModel
                                                        };

                    absLinePositionInfos.Add(shapeLineAbsolutePositionInfo);
                }
            }

            // Splits the position list into sub-lines wherever the owning table item changes.
            // Owners A,A,B,B over p0..p3 give segment A [p0,p1] and segment B [p1,p2,p3].
            var lastShapeLineViewModel = absLinePositionInfos.First().TableItemShapeLineViewModel;
            var pointsOfShapeSegment = new List<Point>();
            absShapeLineSegments = new List<ShapeSubLineViewModel>();

            foreach (var absLinePositionInfo in absLinePositionInfos)
            {
                if (!ReferenceEquals(lastShapeLineViewModel, absLinePositionInfo.TableItemShapeLineViewModel))
                {
                    absShapeLineSegments.Add(CreateNewSubLine(lastShapeLineViewModel, pointsOfShapeSegment));

                    lastShapeLineViewModel = absLinePositionInfo.TableItemShapeLineViewModel;
                    // The last point of the closed segment seeds the next one, so adjacent
                    // sub-lines share their joint point and the drawn line has no gap.
                    var lastPoint = pointsOfShapeSegment.Last();
                    pointsOfShapeSegment.Clear();
                    pointsOfShapeSegment.Add(lastPoint);
                }

                pointsOfShapeSegment.Add(absLinePositionInfo.AbsPosition);
            }

            // The remaining points always form one final segment, owned by the last position's
            // line.
            absShapeLineSegments.Add(CreateNewSubLine(absLinePositionInfos.Last().TableItemShapeLineViewModel,
                                                      pointsOfShapeSegment));
        }

        /// <summary>
        /// Returns a transparent brush while the grid is off. Otherwise it returns a frozen tile of
        /// Zoom*10 units square that repeats across the panel in absolute units, so one cell is one
        /// stitch. Freezing makes the brush unmodifiable.
        /// </summary>
        private Brush CreateStitchRasterBrush(SolidColorBrush gridBrush)
        {
            if (ShowGrid == false)
            {
                return Brushes.Transparent;
            }

            var brushTemp = Brushes.Red;
            var gap = Zoom;
            var rows = 10;
            var rectWidth = Zoom * rows;
            var borderThickness = 0.8;
            var startingPoint = new Point(0, 0);

            var drawingBrush = new DrawingBrush();
            // A null grid brush falls back to a red pen.
            var pen = new Pen(gridBrush ?? brushTemp, 0.2);

            var drawingGroup = new DrawingGroup();
            // Above zoom 5, cells are outlined in a checkerboard: even rows at x 0,2,4,6,8 and odd
            // rows at x 1,3,5,7,9, five cells per row and 50 per tile. At zoom 8 the tile is 80x80
            // with 8x8 cells.
            if (Zoom > 5)
            {
                for (var y = 0; y < rows; y++)
                {
                    for (var x = 0; x < rows; x += 2)
                    {
                        if (x == 0 && y % 2 != 0)
                        {
                            x++;
                        }

                        drawingGroup.Children.Add(new GeometryDrawing(Brushes.Transparent, pen,
                            new RectangleGeometry(new Rect(x * gap, y * gap, gap, gap))));
                    }
                }
            }
            else
            {
                // At zoom 5 or below no cells are drawn, only a thinner tile border.
                borderThickness = 0.3;
            }
            var borderColor = new SolidColorBrush(Color.FromArgb(128, 240, 240, 240));
            var border = new GeometryDrawing(Brushes.Transparent,
                                                        new Pen(borderColor, borderThickness),
                                                        new RectangleGeometry(new Rect(0, 0, rectWidth, rectWidth)));
            drawingGroup.Children.Add(border);

            drawingBrush.Drawing = drawingGroup;
            drawingBrush.Viewport = new Rect(startingPoint, startingPoint.Addition(rectWidth, rectWidth));
            drawingBrush.ViewportUnits = BrushMappingMode.Absolute;
            drawingBrush.TileMode = TileMode.Tile;
            drawingBrush.Freeze();

            return drawingBrush;
        }

        /// <summary>
        /// Returns the main line for its own key. Otherwise it returns the matching sub-line, or
        /// null when there is no sub-line collection or no match.
        /// </summary>
        private ITableItemShapeLineViewModel GetTableItemShapeLineViewModelOfKey(Key16 currentShapeLineKey)
        {
            if (!currentShapeLineKey.Equals(MainTableItemShapeLineViewModel.Key))
            {
                return MainTableItemShapeLineViewModel
                    .SubTableItemShapeLineCollection?.FirstOrDefault(m =>
                                                                         m.Key
                                                                          .Equals(currentShapeLineKey));
            }

            return MainTableItemShapeLineViewModel;
        }

        /// <summary>
        /// Only marks the ShapeLines flag; the rebuild is deferred to OnTransactionClosed so that
        /// several changes in one transaction cause a single rebuild.
        /// </summary>
        private void MainTableItemShapeLineViewModelOnItemChanged(object sender,
            EventArgs<TableItemShapeLineViewModelProperties> eventArgs)
        {
            switch (eventArgs.Argument)
            {
                // case BoardHeight, AlignmentParameter2, AlignmentParameter3, MaximumLengthOfSegment,
                // FactorOfSegment, Precision, Weighting, RandomSeed, RandomPattern: (other version)
                // BindOffWidth, PredefinedStepsBasePoints: a changed curve parameter is reported as
                // the curve parameter sub view model here.
                case TableItemShapeLineViewModelProperties.CurveParameterForMainLine:
                case TableItemShapeLineViewModelProperties.ItemColor: // was Color
                case TableItemShapeLineViewModelProperties.ShapeCurveTypeForMainLine: // was ShapeCurveType
                    UpdateKindAfterTransaction |= UpdateKindAfterTransaction.ShapeLines;
                    break;
            }
        }

        /// <summary>
        /// Shifts all geometry so the smallest X and Y sit MarginFactor*Zoom from the origin, and
        /// sizes the panel to the extent plus that margin on both sides. Example: points spanning
        /// (-50,-200) to (150,0) give a panel 200+2m by 200+2m, where m is MarginFactor*Zoom.
        /// </summary>
        private void MoveElementsToRelativePositionInCanvas()
        {
            var shapeSubLineViewModelsCache = absShapeLineSegments.ToArray();
            var allLineIndicatingPoints = shapeSubLineViewModelsCache
                                         .SelectMany(m => m.Points).ToList();

            var shapeLineStartEndPointsCache = absStartEndPoints.ToArray();
            var shapeLineMarksCache = absShapeLineMarks.ToArray();
            var allLineMarkIndicatingPoints = shapeLineMarksCache.Select(mark => mark.UiCenterPoint).ToList();

            // Start/end points lie on segment points and need no separate entry; step points are
            // left out because they are positioned from ratios afterwards.
            var allPoints = allLineIndicatingPoints.Concat(allLineMarkIndicatingPoints).ToList();

            var minPoint = allPoints.MinXY();
            var moveBy = minPoint.Subtract(ShapeLineDetailsHelper.MarginFactor * Zoom);
            var size = allPoints.MaxXY().Subtract(minPoint).Addition(2 * ShapeLineDetailsHelper.MarginFactor * Zoom);

            foreach (var line in shapeSubLineViewModelsCache)
            {
                // Point is a struct, so each shifted value must be written back by index; changing
                // the copy would leave the list unchanged.
                for (var index = 0; index < line.Points.Count; index++)
                {
                    var absUiLinePoint = line.Points[index];
                    line.Points[index] = absUiLinePoint.Subtract(moveBy);
                }
            }

            foreach (var absLinePoint in shapeLineStartEndPointsCache)
            {
                absLinePoint.UiCenterPoint = absLinePoint.UiCenterPoint.Subtract(moveBy);
            }

            foreach (var linePoint in shapeLineMarksCache)
            {
                linePoint.UiCenterPoint = linePoint.UiCenterPoint.Subtract(moveBy);
            }

            // Only sub-lines with a table item that is not inserted by bind-off count here, plus
            // the mark positions.
            var allLineIndicatingPointsWithoutBindOff = shapeSubLineViewModelsCache.Where(line =>
                                                                     {
                                                                         var tableItemShapeLineViewModel =
                                                                             line.TableItemShapeLineViewModel;
                                                                         return tableItemShapeLineViewModel != null
                                                                             && tableItemShapeLineViewModel
                                                                                .IsInsertedByBindOffForSubLine
                                                                             == false;
                                                                     })
                                                                    .SelectMany(
                                                                         filteredLine => filteredLine.Points)
                                                                    .Concat(allLineMarkIndicatingPoints).ToList();

            var minPointWithoutBindOff = allLineIndicatingPointsWithoutBindOff.MinXY();
            MaxXYWithoutBindOff =
                allLineIndicatingPointsWithoutBindOff.MaxXY().Subtract(minPointWithoutBindOff);

            //Calculate BindOff dimension
            var shapeSubLineViewModel =
                shapeSubLineViewModelsCache.FirstOrDefault(line => line.TableItemShapeLineViewModel?
                                                                      .IsInsertedByBindOffForSubLine == true);
            // Reset on every build, so a previous bind-off size never survives; it is set only
            // when the bind-off sub-line has exactly two points.
            BindOffDimension = default(Point);
            if (shapeSubLineViewModel != null)
            {
                if (shapeSubLineViewModel.Points.Count == 2)
                {
                    BindOffDimension = shapeSubLineViewModel.Points.MaxXY();
                }
            }

            // RatioPoint holds percentages of MaxXYWithoutBindOff, with Y measured upward. With
            // extent 200x100 and ratio (25,40), LeftHalf with bind-off X 0 gives (50,60). The
            // other side mirrors X and gives (150,60). The margin is added in both cases.
            var cacheOfpredefinedStepPoints = absPredefinedStepPoints.ToArray();
            foreach (var predefinedStepPointViewModel in cacheOfpredefinedStepPoints)
            {
                if (MainTableItemShapeLineViewModel.LineLocationForMainLine.Equals(LineLocation.LeftHalf))
                {
                    predefinedStepPointViewModel.UiCenterPoint = new Point(BindOffDimension.X +
                                                                           (predefinedStepPointViewModel.RatioPoint.X *
                                                                            MaxXYWithoutBindOff.X / 100),
                                                                           MaxXYWithoutBindOff.Y -
                                                                           (predefinedStepPointViewModel.RatioPoint.Y *
                                                                            MaxXYWithoutBindOff.Y / 100)).Addition(
                                                         ShapeLineDetailsHelper.MarginFactor * Zoom);
                }
                else
                {
                    predefinedStepPointViewModel.UiCenterPoint = new Point(
                                                         ((100 - predefinedStepPointViewModel.RatioPoint.X) *
                                                          MaxXYWithoutBindOff.X / 100),
                                                         MaxXYWithoutBindOff.Y -
                                                         (predefinedStepPointViewModel.RatioPoint.Y *
                                                          MaxXYWithoutBindOff.Y / 100)).Addition(
                                                         ShapeLineDetailsHelper.MarginFactor * Zoom);
                }
            }

            // New array instances are assigned, so each setter raises its notification;
            // ShapeSubLines also cleans up the previous sub-lines.
            ShapeSubLines = shapeSubLineViewModelsCache;
            StartEndPoints = shapeLineStartEndPointsCache;
            ShapeLineMarks = shapeLineMarksCache;
            PredefinedConnectionLine = new Polyline();
            // Step points and the connection line are shown only for the PresetStepping curve
            // type.
            if (MainTableItemShapeLineViewModel.ShapeCurveTypeForMainLine.Equals(ShapeCurveType.PresetStepping))
            {
                PredefinedStepPoints = cacheOfpredefinedStepPoints.ToList();
                CreatePredefinedConnectionLine(PredefinedStepPoints);
            }
            else
            {
                PredefinedConnectionLine = new Polyline();
                PredefinedStepPoints = new List<PredefinedStepPointViewModel>();
            }
            // Set last, after all positions are final, because auto-fit and the view use these
            // sizes.
            DrawingPanelHeight = size.Y;
            DrawingPanelWidth = size.X;
        }

        /// <summary>
        /// Adds a step point at the mouse position, nothing happens when
        /// ShapeLineDetailsHelper.GetRatio fails. Its ratio is inserted at the index chosen by the
        /// helper, and all ratios are written back as integer positions inside a transaction.
        /// </summary>
        private void NewPredefinedPointCommand_Executed()
        {
            if (!ShapeLineDetailsHelper.GetRatio(this, out var xValue, out var yValue)) return;

            var newPredefinedStepPointViewModel = new PredefinedStepPointViewModel(this, CurrentMousePosition, Zoom)
            {
                RatioPoint = new Point(xValue, yValue)
            };

            // Finding where to insert the new point
            var indexOfNewPoint =
                ShapeLineDetailsHelper.GetInsertIndexForPredefinedSteps(this, newPredefinedStepPointViewModel.RatioPoint);
            // Inserts into the published list in place, which raises no property notification for
            // PredefinedStepPoints.
            PredefinedStepPoints.Insert(indexOfNewPoint, newPredefinedStepPointViewModel);

            var points = PredefinedStepPoints.Select(predefinedStepPointViewModel =>
                                          predefinedStepPointViewModel.RatioPoint.ToPositionInt())
                                             .ToArray();

            // If assigning the base points raises CurveParameterForMainLine on the main line, the
            // flag is set and the view is rebuilt when this transaction closes.
            using (var t = new TransactionUnit(TransactionId.SetPredefinedStepsPosition))
            {
                MainTableItemShapeLineViewModel.CurveParameterForMainLine.PredefinedStepsBasePoints = points;

                if (false /* MainTableItemShapeLineViewModel.SingleShapeDataViewModel.ShapeInputType.Equals(ShapeInputType.Graphically) (other version) */)
                {
                    DependencyInjectionFactory.GetInstance<IShapingGrading>()
                                              .SingleShapeBusiness.UpdateShapeLineGeometry(
                                                  MainTableItemShapeLineViewModel, false /* continueCalculation: true - other version's option */,
                                                  TableItemShapeLineViewModelProperties.CurveParameterForMainLine);
                }
                else
                {
                    // Recomputes the curve for the main line's curve type; the null-conditional
                    // skips this when no IShapingLineShape instance is returned.
                    DependencyInjectionFactory.GetInstance<IShapingLineShape>()?.ShapeLineBusiness.CalculateCurve(
                        MainTableItemShapeLineViewModel,
                        MainTableItemShapeLineViewModel.ShapeCurveTypeForMainLine);
                }
            }
        }

        /// <summary>
        /// A flagged transaction triggers a full rebuild from the current selection, and the flags
        /// are reset afterwards in every case so they never carry over to the next transaction.
        /// </summary>
        private void OnTransactionClosed(object sender, EventArgs<TransactionId> e)
        {
            if (UpdateKindAfterTransaction.HasFlag(UpdateKindAfterTransaction.ShapeLines))
            {
                ClearAll();
                SynchronizeWithGlobalStatus();
            }

            UpdateKindAfterTransaction = UpdateKindAfterTransaction.Ignore;
        }

        /// <summary>
        /// Starts each transaction with no pending update.
        /// </summary>
        private void OnTransactionStarted(object sender, EventArgs<TransactionId> eventArgs)
        {
            UpdateKindAfterTransaction = UpdateKindAfterTransaction.Ignore;
        }

        /// <summary>
        /// SelectedShapeLinePointViewModelsOnSelectedItemsChanged
        /// </summary>
        private void SelectedShapeLinePointViewModelsOnSelectedItemsChanged(object sender,
            EventArgs<IEnumerable<ITableItemShapeLineViewModel>> e)
        {
            // All three selection handlers re-evaluate the complete selection rather than using
            // the event arguments.
            SynchronizeWithGlobalStatus();
        }

        /// <summary>
        /// SelectedShapeLineViewModelsOnSelectedItemsChanged
        /// </summary>
        private void SelectedShapeLineViewModelsOnSelectedItemsChanged(object sender,
            EventArgs<IEnumerable<ITableItemShapeLineViewModel>> eventArgs)
        {
            SynchronizeWithGlobalStatus();
        }

        /// <summary>
        /// SelectedShapeSubLineViewModelsOnSelectedItemsChanged
        /// </summary>
        private void SelectedShapeSubLineViewModelsOnSelectedItemsChanged(object sender,
            EventArgs<IEnumerable<ITableItemShapeLineViewModel>> eventArgs)
        {
            SynchronizeWithGlobalStatus();
        }


        /// <summary>
        /// Collects the selected main lines plus the main lines of any selected sub-lines, without
        /// duplicates. Only exactly one result is drawn. Selecting main line A and its sub-line A1
        /// shows A, while sub-lines of two different main lines clear the view.
        /// </summary>
        private void SetCurrentShapeLineViewModel(IList<ITableItemShapeLineViewModel> shapeLineViewModels)
        {
            var mainLines = shapeLineViewModels.Where(m => m.IsMainLine).ToList();
            // Grouping by GetMainLine and taking the keys yields each distinct main line once.
            var foundMainLines = shapeLineViewModels.Where(m => m.IsMainLine == false)
                                                    .GroupBy(m => m.GetMainLine(), item => item)
                                                    .Select(group => group.Key).ToList();

            // add shapeline main line and ShapeSubLine main line if both are selected
            foreach (var tableItemShapeLineViewModel in foundMainLines)
            {
                if (!mainLines.Contains(tableItemShapeLineViewModel))
                    mainLines.Add(tableItemShapeLineViewModel);
            }

            if (mainLines.Count == 1)
            {
                // The setter ignores the same instance, but CreateShapeComponents still runs, so
                // reselecting the current line refreshes it.
                MainTableItemShapeLineViewModel = mainLines.FirstOrDefault();
                CreateShapeComponents();
                return;
            }

            ClearAll();
        }

        /// <summary>
        /// Always executable; when the ribbon passes a checkable parameter, it is marked handled
        /// and shows ShowGrid as its checked state.
        /// </summary>
        private bool ShowGridCommand_CanExecute(object obj)
        {
            if (obj is CheckableCommandParameter checkableCommandParameter)
            {
                checkableCommandParameter.Handled = true;
                checkableCommandParameter.IsChecked = ShowGrid;
            }

            return true;
        }

        /// <summary>
        /// Uses the selected lines and sub-lines. Only when both are empty and exactly one shape
        /// line point item is selected is that item used instead.
        /// </summary>
        private void SynchronizeWithGlobalStatus()
        {
            var selectlionService = DependencyInjectionFactory.GetInstance<IGlobalStatus>().SelectionService;
            var shapeLineViewModels = selectlionService.SelectedShapeLineViewModels.SelectedItems.ToList();
            shapeLineViewModels.AddRange(selectlionService.SelectedShapeSubLineViewModels.SelectedItems.ToList());

            if (!shapeLineViewModels.Any() && selectlionService.SelectedShapeLinePointViewModels.SelectedItems.Count() == 1)
            {
                shapeLineViewModels.Add(
                    selectlionService.SelectedShapeLinePointViewModels.SelectedItems.FirstOrDefault());
            }

            SetCurrentShapeLineViewModel(shapeLineViewModels);
        }

        /// <summary>
        /// Only Add and Remove rebuild; other collection actions leave the drawing unchanged.
        /// </summary>
        private void TableItemShapeMarkCollectionChangedEventHandler(object sender,
            NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            switch (notifyCollectionChangedEventArgs.Action)
            {
                case NotifyCollectionChangedAction.Add:
                case NotifyCollectionChangedAction.Remove:
                    CreateShapeComponents();
                    break;
            }
        }

        /// <summary>
        /// Only a change of a mark's offset or anchor position moves it, so only these rebuild.
        /// </summary>
        private void TableItemShapeMarkViewModelOnItemChanged(object sender,
            EventArgs<TableItemRefShapeMarkProperties> eventArgs)
        {
            switch (eventArgs.Argument)
            {
                case TableItemRefShapeMarkProperties.OffsetInStitchesAtShapeLine:
                case TableItemRefShapeMarkProperties.PositionAtShapeLine:
                    CreateShapeComponents();
                    break;
            }
        }

        /// <summary>
        /// The grid pen uses WhiteSmoke; CreateStitchRasterBrush returns a transparent brush while
        /// the grid is off.
        /// </summary>
        private void UpdateStitchRasterBrush()
        {
            StitchRasterBrush = CreateStitchRasterBrush(Brushes.WhiteSmoke);
        }

        private bool ZoomInCommand_CanExecute(object obj)
        {
            return true;
        }

        /// <summary>
        /// The Zoom setter caps the result at ShapeLineDetailsHelper.MaxZoom.
        /// </summary>
        private void ZoomInCommand_Executed()
        {
            Zoom *= ShapeLineDetailsHelper.ZoomChangeFactor;
        }

        private bool ZoomOutCommand_CanExecute(object obj)
        {
            return true;
        }

        private void ZoomOutCommand_Executed()
        {
            Zoom /= ShapeLineDetailsHelper.ZoomChangeFactor;
        }
    }
}
