/*
 * Adds a second raster image, the search area, to the base raster view model and keeps it in step
 * with the primary RasterImage. Init creates the search-area image before base initialisation
 * runs. InitRasterImage copies modes, offsets, width and rear-bar settings onto it and subscribes
 * to its bitmap-changed events, and Cleanup unsubscribes, disposes and clears it. Most overrides
 * run the base logic first and then mirror the result onto the search-area image. Mouse positions
 * over the search area become hover cells and state coordinates, which feed the cursor echo, the
 * tooltip and the selection hotspot. Bitmaps raised by the search-area image are republished as
 * bindable properties.
 */
using Phx.Extensions.UI;
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using Phx.Components.Data;
using Phx.Components.Native;
using Phx.Components.UI.Base.Interfaces.ViewModels;
using Phx.Components.UI.RasterViews.ViewModels.DrawingBusinessManagement;
using Phx.Components.UI.RasterViews.ViewModels.EvidenceMessages;
using Phx.Components.ViewModelFactory.Base.State;
using IStateSelection=Phx.Components.Business.IStateSelection;

namespace Phx.Components.UI.RasterViews.ViewModels
{
    /// <summary>
    /// Serves as the host for evidence messages that span two raster images, exposing the
    /// search-area image as the secondary one through CreateEvidenceMessageViewModel.
    /// </summary>
    public abstract class CaMaViewViewModel : CaMaKeViewViewModel, IEvidenceMessageHostWithSecondaryRasterImage, IEvidenceMessageHostWithControlData
    {
        private double calculatedRemainingAreaHeight;
        private double mouseNdSearchAreaX;
        private double mouseNdSearchAreaY;
        private double needleAreaExecutionAndSearchViewportHeight;
        private WriteableBitmap searchAreaControlDataSymbolsImageSource;
        /// <summary>
        /// These three bitmap fields are filled only by the ND-area bitmap handler at the end of
        /// the class, which copies them from the search-area image.
        /// </summary>
        private WriteableBitmap searchAreaNeedleDataBackgroundImageSource;
        private WriteableBitmap searchAreaNeedleDataSelectionImageSource;
        private WriteableBitmap searchAreaNeedleDataSymbolsImageSource;
        /// <summary>
        /// Created in Init, configured in InitRasterImage, and disposed and set to null in Cleanup;
        /// several members below dereference it without a null check, so they require it to exist.
        /// </summary>
        private IRasterImage searchAreaRasterImage;
        private double searchAreaScrollViewerActualHeight;
        private Rect selectionBoundingRectNdSearchArea;
        private Size virtualPanelSizeOfNdSearchArea;

        protected CaMaViewViewModel(IStateBaseViewModel stateDataBaseViewModel,
            Phx.Components.ViewModelFactory.Option.ViewOption.Raster.Common.IVmfRasterViewBaseOptionsViewModel rasterViewKnittingElementOptionViewModel) : base(stateDataBaseViewModel, rasterViewKnittingElementOptionViewModel)
        {
        }

        public double CalculatedRemainingAreaHeight
        {
            get => calculatedRemainingAreaHeight;
            set
            {
                // A change smaller than 0.001 counts as no change and raises no notification, so
                // 120.0 to 120.0005 is dropped while 120.0 to 120.002 is stored.
                if (Math.Abs(calculatedRemainingAreaHeight - value) < 0.001) return;
                calculatedRemainingAreaHeight = value;
                OnAutoPropertyChanged();
            }
        }

        public CursorEcho.CursorEchoCaMaViewModel CursorEchoCaMaViewModel
        {
            // Uses a direct cast, so it throws InvalidCastException if CursorEchoViewModel holds
            // any other cursor echo type; every hover setter below depends on this cast.
            get => (CursorEcho.CursorEchoCaMaViewModel) CursorEchoViewModel;
        }

        public EvidenceMessagesWithTwoRasterImagesViewModel EvidenceMessagesWithTwoRasterImagesViewModel
        {
            get => (EvidenceMessagesWithTwoRasterImagesViewModel) EvidenceMessagesViewModel;
        }

        public ExternalDrawingComponentsManagementForCaMaViewModel ExternalDrawingComponentsManagementForCaMaViewModel
        {
            // Uses "as", so it yields null instead of throwing when another type is assigned;
            // CreateDrawingBusinessRespondingViewModel assigns this type.
            get => ExternalDrawingComponentsManagementViewModel as ExternalDrawingComponentsManagementForCaMaViewModel;
        }
        
        public override double HorizontalOffsetNdArea
        {
            get => horizontalOffsetNdArea;
            set
            {
                // The base setter applies the value first; the search-area image then takes the
                // primary image's resulting offset rather than the raw value, so both images
                // scroll identically.
                base.HorizontalOffsetNdArea = value;

                // Without a primary image there is nothing to mirror, but a notification is still
                // raised.
                if (RasterImage is { } rasterImage)
                {
                    SearchAreaRasterImage.HorizontalOffset = rasterImage.HorizontalOffset;
                }

                OnAutoPropertyChanged();
            }
        }

        public override Rect MouseHoverCellRectNdArea
        {
            get => base.MouseHoverCellRectNdArea;
            set
            {
                // Any change to the ND-area hover cell updates the search-area cursor echo, so the
                // echo follows the mouse even when it is outside the search area.
                if (base.MouseHoverCellRectNdArea == value) return;
                base.MouseHoverCellRectNdArea = value;
                CursorEchoCaMaViewModel.RecalculateCursorEchoRectNdSearchArea();
            }
        }

        public override Rect MouseHoverCellRectNdBarArea
        {
            get => base.MouseHoverCellRectNdBarArea;
            set
            {
                if (base.MouseHoverCellRectNdBarArea == value) return;
                base.MouseHoverCellRectNdBarArea = value;
                CursorEchoCaMaViewModel.RecalculateCursorEchoRectNdSearchArea();
            }
        }

        /// <summary>
        ///     Die MouseHoverCell im NdSearchArea in absoluter Skalierung
        /// </summary>
        public override Rect MouseHoverCellRectNdSearchArea
        {
            get => base.MouseHoverCellRectNdSearchArea;
            set
            {
                // A change in the search area updates the echoes of all three areas, because the
                // hover position here has to be shown in the ND and bar areas too.
                if (base.MouseHoverCellRectNdSearchArea == value) return;
                base.MouseHoverCellRectNdSearchArea = value;
                CursorEchoCaMaViewModel.RecalculateCursorEchoRectNdSearchArea();
                CursorEchoViewModel.RecalculateCursorEchoRectNdArea();
                CursorEchoViewModel.RecalculateCursorEchoRectNdBarArea();
            }
        }

        public double MouseNdSearchAreaX
        {
            get => mouseNdSearchAreaX;
            set
            {
                if (Math.Abs(mouseNdSearchAreaX - value) < 0.001) return;

                mouseNdSearchAreaX = value;

                // The X value is also written into the ND area's viewport-relative position, so
                // both areas share the horizontal mouse position; Y has no such counterpart.
                MousePosRelativeToViewportNdAreaX = value;
                OnAutoPropertyChanged();
            }
        }

        public double MouseNdSearchAreaY
        {
            get => mouseNdSearchAreaY;
            set
            {
                if (Math.Abs(mouseNdSearchAreaY - value) < 0.001) return;
                mouseNdSearchAreaY = value;
                OnAutoPropertyChanged();
            }
        }

        public double NeedleAreaExecutionAndSearchViewportHeight
        {
            get => needleAreaExecutionAndSearchViewportHeight;
            set
            {
                if (Math.Abs(needleAreaExecutionAndSearchViewportHeight - value) < 0.001) return;
                needleAreaExecutionAndSearchViewportHeight = value;
                OnAutoPropertyChanged();
            }
        }

        public WriteableBitmap SearchAreaControlDataSymbolsImageSource
        {
            get => searchAreaControlDataSymbolsImageSource;
            set
            {
                if (searchAreaControlDataSymbolsImageSource == value) return;
                searchAreaControlDataSymbolsImageSource = value;
                OnAutoPropertyChanged();
            }
        }

        public WriteableBitmap SearchAreaNeedleDataBackgroundImageSource
        {
            get => searchAreaNeedleDataBackgroundImageSource;
            set
            {
                if (searchAreaNeedleDataBackgroundImageSource == value) return;
                searchAreaNeedleDataBackgroundImageSource = value;
                OnAutoPropertyChanged();
            }
        }

        public WriteableBitmap SearchAreaNeedleDataSelectionImageSource
        {
            get => searchAreaNeedleDataSelectionImageSource;
            set
            {
                if (searchAreaNeedleDataSelectionImageSource == value) return;
                searchAreaNeedleDataSelectionImageSource = value;
                OnAutoPropertyChanged();
            }
        }

        public WriteableBitmap SearchAreaNeedleDataSymbolsImageSource
        {
            get => searchAreaNeedleDataSymbolsImageSource;
            set
            {
                if (searchAreaNeedleDataSymbolsImageSource == value) return;
                searchAreaNeedleDataSymbolsImageSource = value;
                OnAutoPropertyChanged();
            }
        }

        public IRasterImage SearchAreaRasterImage
        {
            get => searchAreaRasterImage;
            // Private setter without notification; only Init and Cleanup change it.
            private set => searchAreaRasterImage = value;
        }

        public double SearchAreaScrollViewerActualHeight
        {
            get => searchAreaScrollViewerActualHeight;
            set
            {
                // Uses a coarser 0.01 tolerance than the other double properties, so changes such
                // as 300.0 to 300.005 are ignored.
                if (Math.Abs(searchAreaScrollViewerActualHeight - value) < 0.01) return;
                searchAreaScrollViewerActualHeight = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        ///     Das BoundingRect aller selekierten Dataset in Feinheit NdSearchArea
        /// </summary>
        public Rect SelectionBoundingRectNdSearchArea
        {
            get => selectionBoundingRectNdSearchArea;
            set
            {
                if (selectionBoundingRectNdSearchArea == value) return;
                selectionBoundingRectNdSearchArea = value;
                OnAutoPropertyChanged();
            }
        }

        public override double ViewportWidthNdArea
        {
            get => viewportWidthNdArea;
            set
            {
                // No equality guard: every set runs the base setter and then writes the same value
                // to the search-area image's width, which requires the image to exist.
                base.ViewportWidthNdArea = value;
                SearchAreaRasterImage.Width = value;
            }
        }

        public Size VirtualPanelSizeOfNdSearchArea
        {
            get => virtualPanelSizeOfNdSearchArea;
            set
            {
                if (value == virtualPanelSizeOfNdSearchArea) return;
                virtualPanelSizeOfNdSearchArea = value;
                OnAutoPropertyChanged();
            }
        }

        public Position<int>? GetVirtualPositionByStateIndexesBySecondaryRasterImage(int stateColIndex,
            int stateRowIndex)
        {
            // Null-conditional, so it returns null when the search-area image is absent, for
            // example after Cleanup.
            return SearchAreaRasterImage?.GetVirtualPositionByStateIndexes(stateColIndex, stateRowIndex);
        }

        public Position<int>? GetVirtualPositionByUniqueStatePositionBySecondaryRasterImage(
            Position<uint> uidPosition)
        {
            return SearchAreaRasterImage?.GetVirtualPositionByUniqueStatePosition(uidPosition);
        }

        
        /// <summary>
        /// Null when the search-area image is absent or has no filter; the selection bounding-rect
        /// lookups below pass this value on as it is.
        /// </summary>
        public Phx.Components.Data.Filters.IStateFilter NeedleSearchAreaFilter => SearchAreaRasterImage?.Filter;

        public override void Cleanup()
        {
            // Unregister Bitmap Changed event handlers
            SearchAreaRasterImage.NdAreaBitmapInstancesChanged -= SearchAreaAreRasterImageOnNdAreaBitmapInstancesChanged;
            SearchAreaRasterImage.CdAreaBitmapInstancesChanged -= SearchAreaAreRasterImageOnCdAreaBitmapInstancesChanged;
            SearchAreaRasterImage.Dispose();
            // Once null, the null-conditional members return null and RecalculateVirtualPanelSizes
            // returns early. The drawing-components model and the base class are cleaned up after
            // this.
            SearchAreaRasterImage = null;
            ExternalDrawingComponentsManagementViewModel.Cleanup();
            base.Cleanup();
        }

        public override void ClearStateDataSelection()
        {
            base.ClearStateDataSelection();
            ClearStateDataSelectionInSearchArea();
        }

        public void ClearStateDataSelectionInSearchArea()
        {
            // Without a filter on the search-area image there is no selection to clear, so the
            // call is skipped.
            if (SearchAreaRasterImage.Filter != null)
            {
                Phx.DependencyInjectionFactory.GetInstance<IStateSelection>().ClearSelection(SearchAreaRasterImage.Filter, true,
                    TransactionGroupId, true);
            }
        }

        public override void SetRasterImageStateOrFilter(Phx.Components.Data.Filters.IStateFilter stateFilter)
        {
            base.SetRasterImageStateOrFilter(stateFilter);


            // The active ND drawing tool is reset after the base switches state or filter, so no
            // tool state carries over to the new data.
            DrawingToolsControllerViewModel.CurrentActiveDrawingToolNdArea.Reset();

            // wichtig neue Computation der ControlElements, die WriteableBitmaps, die im NdArea auf den niedriegeren Einheiten updated werden
            UpdateVisibleRows(StateData);
            SetGlobalStatusCurrentActiveDrawingStateAndFilter(stateFilter, false);
        }

        public override void SetRasterImageZoom(out double srcZoomValue, int kvZoomValue)
        {
            // The base computes srcZoomValue from kvZoomValue; the same value is applied to the
            // search-area image and also returned to the caller, keeping both images at one zoom.
            base.SetRasterImageZoom(out srcZoomValue, kvZoomValue);
            SearchAreaRasterImage.Zoom = srcZoomValue;
        }

        public override void SetVisibleControlData(
            System.Collections.Generic.IReadOnlyList<Phx.Components.Native.RasterImageControlDataKind>
                rasterImageControlDataKinds)
        {
            base.SetVisibleControlData(rasterImageControlDataKinds);

            if (RasterImage is { } rasterImage)
            {
                // Copies the primary image's resulting setting rather than the argument list, so
                // the search area shows whatever the base applied.
                SearchAreaRasterImage.VisibleControlData = rasterImage.VisibleControlData;
            }
        }

        /// <summary>
        /// Converts a mouse point over the search area into hover cell, row bounds, virtual and
        /// state indexes, state coordinates and tooltip text, using two lookups on the search-area
        /// image at the same integer point.
        /// </summary>
        public void UpdateCurrentMousePositionPropertiesInCaMaSearchArea(Point currentMousePosition)
        {
            // In ND-field coordinate space zoomed
            var currMousePos = currentMousePosition;
            // Removes the smooth-scrolling offset and clamps at zero; with X = 5 and Left = 12 the
            // lookup uses X = 0 instead of -7.
            currMousePos.X -= SmoothScrollingOffsetForRasterImageInNdArea.Left;
            if (currMousePos.X < 0) currMousePos.X = 0;

            // Ermitteln der ndMouseHoverCell
            var (ndMouseHoverCell, ndCellKind, virtualNdRowIndex, virtualNdColumnIndex) =
                SearchAreaRasterImage.GetNdAreaInfoAtMousePosition((int) currMousePos.X, (int) currMousePos.Y);

            var (ndStateRowIndex, ndStateColumnIndex, uidState, stateX, stateY) =
                SearchAreaRasterImage.GetNdAreaStateInfoAtMousePosition((int) currMousePos.X, (int) currMousePos.Y);

           
            // An empty cell means the point hits no cell. The hover rect becomes a zero-size rect
            // at the origin rather than Rect.Empty, the row bounds get the sentinel -10, and the
            // index and coordinate properties keep their previous values.
            if (ndMouseHoverCell == Rect.Empty)
            {
                MouseHoverCellRectNdSearchArea = new Rect();
                CurrentMousePositionRowIndexTop = -10;
                CurrentMousePositionRowIndexBottom = -10;
                ToolTipText = $"Invalid NdSearchArea position";

                return;
            }

            // Adds the scrolling offset back so the rect matches the incoming mouse coordinates; a
            // cell at X = 40 with Left = 12 is published at X = 52.
            ndMouseHoverCell.Location = ndMouseHoverCell.Location.AdditionX(SmoothScrollingOffsetForRasterImageInNdArea.Left);
            MouseHoverCellRectNdSearchArea = ndMouseHoverCell;

            // Top and bottom are pixel values taken from the hover cell, for example Y = 30 and
            // height 10 give 30 and 40.
            CurrentMousePositionRowIndexTop = ndMouseHoverCell.Location.Y;
            CurrentMousePositionRowIndexBottom = ndMouseHoverCell.Location.Y + ndMouseHoverCell.Height;
            CurrentMousePositionInVirtualRowColumnIndex_NotValidated = new Position<int>(virtualNdRowIndex,
                virtualNdColumnIndex);
            CurrentMousePositionInFormStateCoordinatesX_Validated = stateX;
            CurrentMousePositionInFormStateCoordinatesY_Validated = stateY;
            CurrentMousePositionInStateRowColumnIndex_NotValidated =
                new Position<int>(ndStateRowIndex, ndStateColumnIndex);
            // The tooltip is built from properties the base exposes, which the assignments just
            // above are expected to have updated.
            ToolTipText = $">{CurrentMousePositionInStateColumnIndex_NotValidated} ^{CurrentMousePositionInStateRowIndex_Validated}";
        }

        protected override void CreateDrawingBusinessRespondingViewModel()
        {
            // Passes this view model as owner, initialises the new component, and only then asks
            // the cursor echo to refresh its drawing-dependent elements.
            ExternalDrawingComponentsManagementViewModel =
                new ExternalDrawingComponentsManagementForCaMaViewModel(this);
            ExternalDrawingComponentsManagementViewModel.Init();
            CursorEchoViewModel.UpdateGlobalStatusDrawingDependentElements();
        }

        protected override void CreateEvidenceMessageViewModel(RasterViewViewModel rasterViewViewModel)
        {
            // Captures the current SearchAreaRasterImage as the secondary image; it must already
            // be set, which Init ensures before base initialisation runs.
            EvidenceMessagesViewModel =
                new EvidenceMessagesWithTwoRasterImagesViewModel(this)
                {
                    SecondaryRasterImage =
                        SearchAreaRasterImage
                };
        }

        protected override void Init(double initialZoomValue)
        {
            // Initialisieren RasterImageSearchArea
            SearchAreaRasterImage = Phx.DependencyInjectionFactory.GetInstance<Phx.Components.Native.IRasterImage>();

            // Setting Zoom,  VisibleRows, ...
            base.Init(initialZoomValue);
        }

        protected override void InitRasterImage()
        {
            base.InitRasterImage();
            // Row separators are hidden for this view after the base has set up the primary image.
            IsRasterImageRowSeparatorVisible = false;

            // The settings below are applied between BeginInit and EndInit on the search-area
            // image, and the event handlers are attached first so the first bitmap change is not
            // missed.
            SearchAreaRasterImage.BeginInit();

            // Register Bitmap Changed event handlers
            SearchAreaRasterImage.NdAreaBitmapInstancesChanged +=
                SearchAreaAreRasterImageOnNdAreaBitmapInstancesChanged;
            SearchAreaRasterImage.CdAreaBitmapInstancesChanged +=
                SearchAreaAreRasterImageOnCdAreaBitmapInstancesChanged;

            if (RasterImage is { } rasterImage)
            {
                SearchAreaRasterImage.SymbolMode = rasterImage.SymbolMode;

                // Offsets and width come from this view model's ND-area properties, while the
                // modes and control data are copied from the primary image.
                SearchAreaRasterImage.HorizontalOffset = HorizontalOffsetNdArea;
                SearchAreaRasterImage.VerticalOffset = VerticalOffsetNdArea;
                SearchAreaRasterImage.Width = ViewportWidthNdArea;
                SearchAreaRasterImage.VisibleControlData = rasterImage.VisibleControlData;

                SearchAreaRasterImage.BackgroundMode = rasterImage.BackgroundMode;
                SearchAreaRasterImage.ForegroundMode = rasterImage.ForegroundMode;
                SearchAreaRasterImage.ShapeSymbolMode = rasterImage.ShapeSymbolMode;

                // Auto height is enabled, so the search-area image takes its height from its own
                // content rather than from a set value.
                SearchAreaRasterImage.IsAutoHeight = true;

                SearchAreaRasterImage.EndInit();

                // Rear-bar color and heights are copied inside their own BeginInit/EndInit pair.
                SearchAreaRasterImage.RearBars.BeginInit();

                SearchAreaRasterImage.RearBars.SolidColor.FillColor = rasterImage.RearBars.SolidColor.FillColor;
                SearchAreaRasterImage.RearBars.SolidColor.Height = rasterImage.RearBars.SolidColor.Height;
                SearchAreaRasterImage.RearBars.RowColor.Height = rasterImage.RearBars.RowColor.Height;
            }

            SearchAreaRasterImage.RearBars.EndInit();
        }

        protected override void RecalculateVirtualPanelSizes()
        {
            base.RecalculateVirtualPanelSizes();

            // Skips the search area before Init or after Cleanup, when no image exists; the base
            // sizes are still recalculated.
            if (SearchAreaRasterImage == null) return;

            // The virtual panel size is the search-area image's computed virtual state width and
            // height.
            var size = new Size(SearchAreaRasterImage.CalculateVirtualStateWidth(), SearchAreaRasterImage.CalculateVirtualStateHeight());

            VirtualPanelSizeOfNdSearchArea = size;
        }

        protected override void SetCursorEchoHotspotToMousePositionInSelectedArea()
        {
            // Setting the CursorEcho Hotspot to a MousePos in a selection
            base.SetCursorEchoHotspotToMousePositionInSelectedArea();

            // Only when the mouse is over the search area does the hotspot get an offset relative
            // to the selection there, on top of the base behaviour.
            if(IsMouseOverNdSearchArea)
            {
                // is relative to the Selection
                var hotspotOffsetInRowColumnIndex = Position<int>.Empty;

                // Setting Hotspot to the MousePosition in NdSearchArea
                var boundingRectOfSelectionInState = SelectionBoundingRectBusiness.GetBoundingRectOfSelectionInState(
                    NeedleSearchAreaFilter);


                // If the mouse lies inside the selection's bounding rect, the hotspot offset is
                // the mouse index minus the rect origin; mouse (7,5) and origin (4,2) give (3,3).
                // Outside the rect it stays Empty.
                if (boundingRectOfSelectionInState.Contains(
                        CurrentMousePositionInVirtualRowColumnIndex_NotValidated.X,
                        CurrentMousePositionInVirtualRowColumnIndex_NotValidated.Y))
                {
                    hotspotOffsetInRowColumnIndex =
                        CurrentMousePositionInVirtualRowColumnIndex_NotValidated.Subtract(
                            new Position<int>(boundingRectOfSelectionInState.X,
                                boundingRectOfSelectionInState.Y));
                }

                DrawingToolsControllerViewModel.HotspotOffsetInRowColumnIndex = hotspotOffsetInRowColumnIndex;
                // The search-area echo is recalculated right away so it reflects the new hotspot
                // offset.
                CursorEchoCaMaViewModel.RecalculateCursorEchoRectNdSearchArea();
            }
        }
        protected override void SetSelectionBoundingRectNdArea()
        {
            base.SetSelectionBoundingRectNdArea();

            var boundingRectOfSelectionInState = SelectionBoundingRectBusiness.GetBoundingRectOfSelectionInState(
                NeedleSearchAreaFilter);

            // The integer bounding rect of the selection in the search-area filter is converted to
            // a WPF Rect with the same origin and size.
            SelectionBoundingRectNdSearchArea = new Rect(
                new Point(boundingRectOfSelectionInState.X, boundingRectOfSelectionInState.Y),
                new Size(boundingRectOfSelectionInState.Width, boundingRectOfSelectionInState.Height));
        }

        /// <summary>
        /// Has no body: control-data bitmap changes from the search-area image are received but
        /// change nothing here.
        /// </summary>
        private void SearchAreaAreRasterImageOnCdAreaBitmapInstancesChanged(object sender, EventArgs e)
        {
        }

        private void SearchAreaAreRasterImageOnNdAreaBitmapInstancesChanged(object sender, EventArgs eventArgs)
        {
            // Republishes the three ND bitmaps so bindings pick up the new instances, then
            // recomputes the virtual panel size from the image's current state dimensions.
            SearchAreaNeedleDataSymbolsImageSource = SearchAreaRasterImage.NdAreaSymbolsBitmap;
            SearchAreaNeedleDataBackgroundImageSource = SearchAreaRasterImage.NdAreaBackgroundBitmap;
            SearchAreaNeedleDataSelectionImageSource = SearchAreaRasterImage.NdAreaSelectionBitmap;

            RecalculateVirtualPanelSizes();
        }
    }
}
