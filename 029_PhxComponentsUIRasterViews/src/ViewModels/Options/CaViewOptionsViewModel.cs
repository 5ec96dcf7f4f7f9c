using JetBrains.Annotations;
using Phx.Components.Native;
using Phx.Components.UI.RasterViews.ViewModels.Options;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster;
using System;

namespace Phx.Components.UI.RasterViews.ViewModels.Options
{
    /// <summary>
    /// View model for CA View options settings.
    /// </summary>
    public class CaViewOptionsViewModel : RasterViewOptionsViewModel<IVmfCaViewOptionsViewModel>
    {
        #region private properties

        /// <summary>
        /// Cast is valid because the constructor only accepts a CaViewViewModel.
        /// </summary>
        private CaViewViewModel CaViewViewModel => (CaViewViewModel)RasterViewViewModel;

        #endregion private properties

        #region constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CaViewOptionsViewModel" /> class.
        /// </summary>
        /// <param name="caViewViewModel">The CA view view model.</param>
        public CaViewOptionsViewModel([NotNull] CaViewViewModel caViewViewModel, IVmfCaViewOptionsViewModel vmfCAViewOptionsViewModel)
            : base(caViewViewModel, vmfCAViewOptionsViewModel)
        {
            // Removed again in Cleanup; keep the two in step or the image keeps reacting after
            // close.
            VmfRasterViewBaseOptionsViewModel.Changed += OnRasterViewOptionChanged;
        }

        #endregion constructors

        #region public methods

        /// <summary>
        /// Cleanup on close.
        /// </summary>
        public override void Cleanup()
        {
            VmfRasterViewBaseOptionsViewModel.Changed -= OnRasterViewOptionChanged;
            base.Cleanup();
        }

        /// <summary>
        /// The search area image gets the same grid options as the main image, but only the main
        /// image is bracketed by BeginInit and EndInit.
        /// </summary>
        public override void LoadOptions()
        {
            IRasterImage rasterImage = CaViewViewModel.RasterImage;

            if (rasterImage == null) return;

            rasterImage.BeginInit();

            LoadGridOptions(rasterImage);
            // Without this the search area grid would only match the main grid after the first
            // grid change.
            LoadGridOptions(CaViewViewModel.SearchAreaRasterImage);
            LoadToolTipOptions();
            LoadDisplayParameterOptions();
            foreach (CaViewOptionProperties property in Enum.GetValues(typeof(CaViewOptionProperties)))
            {
                UpdateProperty(property);
            }

            rasterImage.EndInit();
        }

        #endregion public methods

        #region protected methods

        /// <summary>
        /// Base handling runs first, then the change is mirrored to both images so main and search
        /// area grids stay identical.
        /// </summary>
        protected override void OnGridOptionChanged(object sender, EventArgs<ViewModelFactory.Option.ViewOption.Symbol.Common.GridOptionProperties> e)
        {
            base.OnGridOptionChanged(sender, e);
            UpdateRasterImageGridOption(e.Argument, CaViewViewModel.RasterImage);
            UpdateRasterImageGridOption(e.Argument, CaViewViewModel.SearchAreaRasterImage);
        }

        /// <summary>
        /// Set the default view settings to the current Raster View 
        /// </summary>
        protected override void OnResetUserViewSettingsCommandExecute()
        {
            OptionManagementViewModel.DefaultViewSettingsViewModel.ResetCaOptionDefault(VmfRasterViewBaseOptionsViewModel);
        }

        /// <summary>
        /// Use the default view settings to the current Raster View 
        /// </summary>
        protected override void OnLoadUserViewSettingsCommandExecute()
        {
            OptionManagementViewModel.DefaultViewSettingsViewModel.UseCaOptionDefault(VmfRasterViewBaseOptionsViewModel);
        }

        /// <summary>
        /// Set the current view settings as default to the current Raster View
        /// </summary>
        protected override void OnSaveUserViewSettingsCommandExecute()
        {
            OptionManagementViewModel.DefaultViewSettingsViewModel.SetCaOptionDefault(VmfRasterViewBaseOptionsViewModel);
        }

        #endregion protected methods

        #region private methods

        /// <summary>
        /// Called when the Raster view option is changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs{CaViewOptionProperties}" /> instance containing the event data.</param>
        private void OnRasterViewOptionChanged(object sender, EventArgs<CaViewOptionProperties> e)
        {
            UpdateProperty(e.Argument);
        }

        /// <summary>
        /// Updates the specified changed property.  CA View option Changed
        /// </summary>
        private void UpdateProperty(CaViewOptionProperties property)
        {
            // Names shared with the base enum go to the base handler, view-specific ones fall
            // through to the switch; a value can be handled by both.
            if (Enum.TryParse(property.ToString(), out RasterViewBaseOptionProperties rasterImageProperty))
            {
                UpdateBaseProperty(rasterImageProperty, RasterViewViewModel.RasterImage);
            }

            switch (property)
            {
                // Refits the image to show or hide the warp needle bar.
                case CaViewOptionProperties.ShowWarpNeedleBar:
                    RasterViewOptionsUtils.FitRasterImageWarpNeedleBar(VmfRasterViewBaseOptionsViewModel.ShowWarpNeedleBar, CaViewViewModel);
                    break;
            }
        }

        #endregion Private methods
    }
}
