/*
 * Keeps grasper models and hit-point bounding rectangles for a calibration view that has two
 * raster images: the main ND execution area and a separate search area. Each update compares the
 * active ND drawing's current state data with this view's state data, then compares the drawing's
 * current state filter with each raster image's filter. The first raster whose filter matches gets
 * the freshly built graspers and rectangles, and the other area is cleared. The echo update runs
 * the base echo first and then builds or resets the echo of the search-area raster. Property
 * setters raise change notifications only when the stored value actually changes.
 */
using Phx.Components.Data;
using Phx.Components.Native.Drawing;
using Phx.Components.UI.RasterViews.ViewModels.Models;

using System.Collections.Generic;
using System.Linq;
using Phx.Components.UI.RasterViews.ViewModels.GrasperVisualization;
using System.Windows;

namespace Phx.Components.UI.RasterViews.ViewModels.DrawingBusinessManagement
{
    public class ExternalDrawingComponentsManagementForCaMaViewModel : ExternalDrawingComponentsManagementViewModel
    {
        #region Fields
        /// <summary>
        /// Stays null until UpdateGraspers first runs; after that it holds either the search-area
        /// graspers or an empty sequence.
        /// </summary>
        private IEnumerable<GrasperModel>? grasperModelsCaSearchArea;

        /// <summary>
        /// Holds the default (empty) Rect unless the active drawing's filter matches the
        /// search-area raster.
        /// </summary>
        private Rect hitPointsBoundingRectCaSearchArea;
        #endregion Fields


        #region Constructor(s)

        /// <summary>
        /// Takes only a CaMaViewViewModel, which the private CaMaViewViewModel property later casts
        /// DrawingViewViewModelBase back to.
        /// </summary>
        public ExternalDrawingComponentsManagementForCaMaViewModel(CaMaViewViewModel drawingViewViewModelBase) : base(drawingViewViewModelBase)
        {
        }

        #endregion Constructor(s)


        #region Properties

        public IEnumerable<GrasperModel>? GrasperModelsCaSearchArea
        {
            get => grasperModelsCaSearchArea;
            set
            {
                // Compares by reference, so assigning a new but equal collection still raises a
                // notification, while reassigning the same instance does not.
                if (ReferenceEquals(grasperModelsCaSearchArea, value))
                    return;
                grasperModelsCaSearchArea = value;
                OnAutoPropertyChanged();
            }
        }


        public Rect HitPointsBoundingRectCaSearchArea
        {
            get => hitPointsBoundingRectCaSearchArea;
            set
            {
                // Rect is a value type, so this compares coordinates and size, and an unchanged
                // rectangle raises no notification.
                if (hitPointsBoundingRectCaSearchArea == value)
                    return;
                hitPointsBoundingRectCaSearchArea = value;
                OnAutoPropertyChanged();
            }
        }


        /// <summary>
        /// The cast throws if DrawingViewViewModelBase is not a CaMaViewViewModel.
        /// </summary>
        private CaMaViewViewModel CaMaViewViewModel => (CaMaViewViewModel)DrawingViewViewModelBase;
        #endregion Properties


        #region Public Methods

        /// <summary>
        /// After the base builds the ND and NdBar echoes, this computes an echo for the search-area
        /// raster, or resets that raster when no echo applies.
        /// </summary>
        protected internal override void CreateNdAreaDrawingHitPointRasterAndUpdateRasterImageDrawingEcho(bool doResetRasterImageEcho = true)
        {

            // Create hit point grasper rasters for NdArea and NdBarArea:
            base.CreateNdAreaDrawingHitPointRasterAndUpdateRasterImageDrawingEcho(doResetRasterImageEcho);

            // Create ndArea inside raster for calibration
            if (DrawingViewViewModelBase is CaMaViewViewModel caMaViewVm)
            {
                // The search-area raster is a second image beside
                // DrawingViewViewModelBase.RasterImage, and its echo is handled separately.
                var searchAreaRasterImage = caMaViewVm.SearchAreaRasterImage;

                // An echo is built only while the drawing is not idle, has points, and works on
                // exactly the same state and filter objects as the search-area raster.
                if (GlobalStatus.CurrentActiveDrawingNdAreaViewModel.WorkingMode != WorkingModeKind.Idle &&
                    !GlobalStatus.CurrentActiveDrawingNdAreaViewModel.CloudOfPoints.IsEmpty &&
                    ReferenceEquals(searchAreaRasterImage.State, GlobalStatus.CurrentActiveDrawingNdAreaViewModel.CurrentActiveStateData) &&
                    ReferenceEquals(GlobalStatus.CurrentActiveDrawingNdAreaViewModel.CurrentStateFilter, searchAreaRasterImage.Filter)
                    )
                {
                    // The using declaration disposes the proxy when the block ends, including on
                    // the early return after UpdateEcho.
                    using var rasterImageEchoProxy = RasterImageEchoBusinessNdArea.CalculateEchoForRasterImage(Get3rdPartyInsertExtensionMode(), GlobalStatus.DrawingAttributeInsertMode, DrawingViewViewModelBase.RasterImage.HorizontalStateOffset);

                    if (rasterImageEchoProxy != null)
                    {
                        searchAreaRasterImage.UpdateEcho(rasterImageEchoProxy);
                        // Returning here skips the reset below, so the new echo stays in place.
                        return;
                    }
                }

                // Do not reset it first, because in the same loop will implicitly follow initialization of Echo for NdExecutionArea as main RICv, 
                // and this also can lead to the reinitialization.
                if (doResetRasterImageEcho)
                    searchAreaRasterImage.ResetEcho();
            }
        }


        /// <summary>
        /// At most one of the two grasper collections ends up non-empty. The ND filter is tested
        /// first, so if both rasters share the same filter object, the ND execution area wins.
        /// </summary>
        internal override void UpdateGraspers()
        {
            // if CurrentActiveStateData isn't DevelopmentView or it is different from the DrawingViewViewModelBase.StateData return
            if (GlobalStatus.CurrentActiveDrawingNdAreaViewModel?.CurrentActiveStateData == null ||
                !ReferenceEquals(GlobalStatus.CurrentActiveDrawingNdAreaViewModel.CurrentActiveStateData, DrawingViewViewModelBase.StateData))
            {
                // A missing or different state clears both areas, so no graspers from another view
                // stay visible.
                GrasperModelsNdArea = [];
                GrasperModelsCaSearchArea = Enumerable.Empty<GrasperModel>();
                return;
            }

            // Update graspers in NdArea if its filters match
            if (ReferenceEquals(GlobalStatus.CurrentActiveDrawingNdAreaViewModel.CurrentStateFilter, DrawingViewViewModelBase.RasterImage?.Filter))
            {
                GrasperModelsCaSearchArea = [];
                GrasperModelsNdArea = CreateGrasperModels(CaMaViewViewModel, CaMaViewViewModel.VirtualPanelSizeOfNdExecutionArea);
            }

            // Update graspers in SearchArea if its filters match
            else if (ReferenceEquals(GlobalStatus.CurrentActiveDrawingNdAreaViewModel.CurrentStateFilter, CaMaViewViewModel.SearchAreaRasterImage.Filter))
            {
                GrasperModelsNdArea = [];
                GrasperModelsCaSearchArea = CreateGrasperModels(CaMaViewViewModel, CaMaViewViewModel.VirtualPanelSizeOfNdSearchArea);
            }
            else
            {
                GrasperModelsNdArea = [];
                GrasperModelsCaSearchArea = Enumerable.Empty<GrasperModel>();
            }
        }


        /// <summary>
        /// Follows the same state and filter checks as UpdateGraspers. The ND, NdBar and CD
        /// rectangles belong to the main raster, and only the search-area rectangle belongs to the
        /// second raster.
        /// </summary>
        internal override void UpdateHitPointsBoundingRectsOnNdAreaChanged()
        {
            // Reset hit raster for ND and CD area if CurrentActiveStateData is empty
            if (GlobalStatus.CurrentActiveDrawingNdAreaViewModel?.CurrentActiveStateData == null)
            {
                // Covers both a missing active ND view model and missing state data; every
                // rectangle falls back to the empty default.
                HitPointsBoundingRectNdArea = default;
                HitPointsBoundingRectNdBarArea = default;
                HitPointsBoundingRectCdArea = default;
                HitPointsBoundingRectCaSearchArea = default;
                return;
            }

            // if CurrentActiveStateData isn't DevelopmentView or it is different from the DrawingViewViewModelBase.StateData just return
            if (!ReferenceEquals(GlobalStatus.CurrentActiveDrawingNdAreaViewModel.CurrentActiveStateData, DrawingViewViewModelBase.StateData))
            {
                HitPointsBoundingRectNdArea = default;
                HitPointsBoundingRectNdBarArea = default;
                HitPointsBoundingRectCdArea = default;
                HitPointsBoundingRectCaSearchArea = default;
                return;
            }

            // Set graspers for virtual panel of NdExecutionArea
            if (ReferenceEquals(GlobalStatus.CurrentActiveDrawingNdAreaViewModel.CurrentStateFilter, DrawingViewViewModelBase.RasterImage?.Filter))
            {
                // The ND and NdBar rectangles are both sized with the ND execution panel, and the
                // CD rectangle uses the CD execution panel.
                HitPointsBoundingRectNdArea = CreateNdAreaHitPointsBoundingRectBasedOn_IDrawingNdArea(CaMaViewViewModel, CaMaViewViewModel.VirtualPanelSizeOfNdExecutionArea);
                HitPointsBoundingRectNdBarArea = CreateNdBarAreaHitPointsBoundingRectBasedOn_IDrawingNdArea(CaMaViewViewModel, CaMaViewViewModel.VirtualPanelSizeOfNdExecutionArea);
                HitPointsBoundingRectCdArea = CreateCdAreaHitPointsBoundingRectBasedOn_IDrawingNdArea(CaMaViewViewModel, CaMaViewViewModel.VirtualPanelSizeOfCdExecutionArea);
                HitPointsBoundingRectCaSearchArea = default;
            }

            // Set graspers for virtual panel of NdSearchArea
            else if (ReferenceEquals(GlobalStatus.CurrentActiveDrawingNdAreaViewModel.CurrentStateFilter, CaMaViewViewModel.SearchAreaRasterImage.Filter))
            {
                HitPointsBoundingRectNdArea = default;
                HitPointsBoundingRectNdBarArea = default;
                HitPointsBoundingRectCdArea = default;
                // The search area reuses the ND-area rectangle builder, with the search-area panel
                // size as its bounds.
                HitPointsBoundingRectCaSearchArea = CreateNdAreaHitPointsBoundingRectBasedOn_IDrawingNdArea(CaMaViewViewModel, CaMaViewViewModel.VirtualPanelSizeOfNdSearchArea);
            }
            else
            {
                HitPointsBoundingRectNdArea = default;
                HitPointsBoundingRectNdBarArea = default;
                HitPointsBoundingRectCdArea = default;
                HitPointsBoundingRectCaSearchArea = default;
            }
        }
        #endregion Public Methods
    }
}
