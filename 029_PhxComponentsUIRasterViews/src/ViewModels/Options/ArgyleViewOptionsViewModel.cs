/*
 * Keeps the raster image of an argyle drawing view in step with its argyle view options. The
 * constructor subscribes to the options object's Changed event. Each change, like each pass of
 * LoadOptions, goes through UpdateProperty, which forwards to the base class only properties whose
 * names also exist in RasterViewBaseOptionProperties. The three command overrides hand the same
 * options object to the shared default view settings. Cleanup has to run to detach the handler.
 */
using JetBrains.Annotations;
using Phx.Components.Native;
using Phx.Components.UI.RasterViews.ViewModels.Options;
using Phx.Components.ViewModelFactory.Common;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster;
using System;

namespace Phx.Components.UI.RasterViews.ViewModels.Options
{
    /// <summary>
    /// View model for ViewOptions settings.
    /// </summary>
    public class ArgyleViewOptionsViewModel : RasterViewOptionsViewModel<IVmfArgyleViewOptionsViewModel>
    {
        #region constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ArgyleViewOptionsViewModel"/> class.
        /// </summary>
        /// <param name="drawingViewViewModelBase">The drawing view view model.</param>
        /// <param name="vmfArgyleViewOptionsViewModel">The vmf argyle view options view model.</param>
        public ArgyleViewOptionsViewModel([NotNull] DrawingViewViewModelBase drawingViewViewModelBase, IVmfArgyleViewOptionsViewModel vmfArgyleViewOptionsViewModel)
            : base(drawingViewViewModelBase, vmfArgyleViewOptionsViewModel)
        {
            // From here on the options object holds a delegate to this instance, so each
            // constructed instance needs a matching Cleanup call to release it.
            VmfRasterViewBaseOptionsViewModel.Changed += OnRasterViewOptionChanged;
        }

        #endregion constructors

        #region private methods

        /// <summary>
        /// Called when the Raster view option is changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs{ViewOptionProperties}" /> instance containing the event data.</param>
        private void OnRasterViewOptionChanged(object sender, EventArgs<ArgyleViewOptionsProperties> e)
        {
            UpdateProperty(e.Argument);
        }

        #endregion private methods

        #region public methods

        /// <summary>
        /// Cleanup on close.
        /// </summary>
        public override void Cleanup()
        {
            // The handler is detached before base cleanup, so no later option change reaches this
            // view model.
            VmfRasterViewBaseOptionsViewModel.Changed -= OnRasterViewOptionChanged;
            base.Cleanup();
        }

        public override void LoadOptions()
        {
            IRasterImage rasterImage = RasterViewViewModel.RasterImage;

            // Returning before BeginInit keeps BeginInit and EndInit paired.
            if (rasterImage == null) return;

            rasterImage.BeginInit();

            LoadGridOptions();
            LoadToolTipOptions();
            LoadDisplayParameterOptions();

            // Every argyle enum value is pushed once, after the grid, tooltip and display options
            // and inside the image's init bracket.
            foreach (ArgyleViewOptionsProperties property in Enum.GetValues(typeof(ArgyleViewOptionsProperties)))
            {
                UpdateProperty(property);
            }

            rasterImage.EndInit();
        }

        protected override void OnSaveUserViewSettingsCommandExecute()
        {
            // Save, Load and Reset map to SetArgyleOptionDefault, UseArgyleOptionDefault and
            // ResetArgyleOptionDefault, each given the options object itself.
            OptionManagementViewModel.DefaultViewSettingsViewModel.SetArgyleOptionDefault(VmfRasterViewBaseOptionsViewModel);
        }

        protected override void OnLoadUserViewSettingsCommandExecute()
        {
            OptionManagementViewModel.DefaultViewSettingsViewModel.UseArgyleOptionDefault(VmfRasterViewBaseOptionsViewModel);
        }

        protected override void OnResetUserViewSettingsCommandExecute()
        {
            OptionManagementViewModel.DefaultViewSettingsViewModel.ResetArgyleOptionDefault(VmfRasterViewBaseOptionsViewModel);
        }

        #endregion public methods

        private void UpdateProperty(ArgyleViewOptionsProperties property)
        {
            // Matching is by member name. A value whose name also exists in the base enum is
            // forwarded, and any other value does nothing, since no argyle-only property is
            // handled here.
            if (Enum.TryParse(property.ToString(), out RasterViewBaseOptionProperties rasterImageViewBaseProperty))
            {
                UpdateBaseProperty(rasterImageViewBaseProperty);
                return;
            }
        }
    }
}
