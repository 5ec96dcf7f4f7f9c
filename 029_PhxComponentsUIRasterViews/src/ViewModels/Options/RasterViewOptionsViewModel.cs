/*
 * Adds stitch density scaling on top of the shared mapping from options to the raster image. The
 * load, reset and save overrides have empty bodies. UpdateBaseProperty first runs the base switch.
 * It then writes the scaling flag onto the raster image and, for drawing views, refreshes the Y
 * density scale factor, the hit-point raster and drawing echo, the drawing-dependent elements and
 * the cursor echo.
 */
using Phx.Components.Business;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Native;
using Phx.Components.ViewModelFactory.Drawing.DrawingOptionItem;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster.Common;
using Phx.Win32;

namespace Phx.Components.UI.RasterViews.ViewModels.Options
{
    public class RasterViewOptionsViewModel<TVmfRasterViewBaseOptionsViewModel> : RasterViewOptionsViewModelBase<TVmfRasterViewBaseOptionsViewModel>
        where TVmfRasterViewBaseOptionsViewModel : IVmfRasterViewBaseOptionsViewModel
    {
        public RasterViewOptionsViewModel(RasterViewViewModel rasterViewViewModel, TVmfRasterViewBaseOptionsViewModel vmfRasterViewBaseOptionsBaseViewModel)
            : base(rasterViewViewModel, vmfRasterViewBaseOptionsBaseViewModel)
        { }

        #region Methods
        /// <summary>
        /// This override and the three command handlers below have empty bodies, so calling them
        /// neither reads, resets nor stores any view setting.
        /// </summary>
        public override void LoadOptions()
        {
        }

        protected override void OnLoadUserViewSettingsCommandExecute()
        {
        }
        protected override void OnResetUserViewSettingsCommandExecute()
        {
        }

        protected override void OnSaveUserViewSettingsCommandExecute()
        {
        }


        internal override void UpdateBaseProperty(RasterViewBaseOptionProperties baseOptionProperties, IRasterImage destinationRasterImage = null)
        {
            // The base handles the other option properties and has no case for
            // ShowStitchDensityScaling, so only this override applies that flag.
            base.UpdateBaseProperty(baseOptionProperties, destinationRasterImage);

            // The image is resolved again here because the base returns nothing. A null image ends
            // the call with nothing changed.
            IRasterImage rasterImage = destinationRasterImage ?? this.RasterViewViewModel.RasterImage;
            if (rasterImage == null) return;

            if (baseOptionProperties == RasterViewBaseOptionProperties.ShowStitchDensityScaling)
            {
                rasterImage.IsStitchDensityStretchingEnabled = VmfRasterViewBaseOptionsViewModel.ShowStitchDensityScaling;

                var designViewViewModel = this.RasterViewViewModel as DrawingViewViewModelBase;

                // Views that are not drawing views stop once the flag is set on the image.
                if (designViewViewModel != null)
                {
                    var drawingBusinessNdAreaViewModel = designViewViewModel.ExternalDrawingComponentsManagementViewModel.DrawingToolsControllerViewModel.CurrentActiveDrawingToolNdArea.DrawingBusinessNdAreaViewModel;
                    // The Y density refresh runs only when the active tool area supports a Y scale
                    // factor and the view is a DesignViewViewModel; in every other case it is
                    // skipped.
                    if (drawingBusinessNdAreaViewModel is IDrawingScaleFactorYViewModel)
                    {

                        var ndStitchTextileClothDrawingOptionViewModelBase = designViewViewModel as DesignViewViewModel;
                        if (ndStitchTextileClothDrawingOptionViewModelBase != null)
                        {
                            ndStitchTextileClothDrawingOptionViewModelBase.RefreshDrawingBusinessScaleFactorYDensity();
                        }
                    }

                    designViewViewModel.ExternalDrawingComponentsManagementViewModel.CreateNdAreaDrawingHitPointRasterAndUpdateRasterImageDrawingEcho(true);
                    designViewViewModel.UpdateIDrawingDependentElements();
                    designViewViewModel.CursorEchoViewModel.UpdateRasterImageCursorEcho();
                }
            }
        }
        #endregion
    }
}
