/*
 * Connects the raster form preview's options object to its view model. The constructor subscribes
 * to the options' Changed event and sends each change through UpdateProperty, and Cleanup removes
 * that handler. LoadOptions reapplies the whole option set to the raster image inside one init
 * bracket. The three command handlers pass the current options to the default view settings view
 * model.
 */
using System;
using Phx.Components.UI.RasterViews.ViewModels.Options.DisplayParameter;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster;

namespace Phx.Components.UI.RasterViews.ViewModels.Options
{
    public class RasterformPreviewOptionsViewModel : RasterViewOptionsViewModel<IVmfRasterformPreviewOptionsViewModel>
    {
        public RasterformPreviewOptionsViewModel(SingleShapeRasterformPreviewViewModel singleShapeRasterformPreviewViewModel,
                                                 IVmfRasterformPreviewOptionsViewModel vmfRasterformPreviewOptionsViewModel)
            : base(singleShapeRasterformPreviewViewModel, vmfRasterformPreviewOptionsViewModel)
        {
            // Cleanup has to run to detach this handler; until then, the options object keeps a
            // reference to this view model.
            VmfRasterViewBaseOptionsViewModel.Changed += OnRasterViewOptionChanged;
        }

        private void OnRasterViewOptionChanged(object sender, EventArgs<RasterformPreviewOptionProperties> e)
        {
            UpdateProperty(e.Argument);
        }

        public override void Cleanup()
        {
            // Unsubscribes before base cleanup, so no change events reach this instance while it
            // is being torn down.
            VmfRasterViewBaseOptionsViewModel.Changed -= OnRasterViewOptionChanged;
            base.Cleanup();
        }

        public override void LoadOptions()
        {
            var controlDataRasterImage = RasterViewViewModel.RasterImage;
            // With no raster image attached, nothing is loaded, including the grid, tooltip and
            // display parameter options.
            if (controlDataRasterImage == null)
            {
                return;
            }

            // BeginInit and EndInit bracket all of the updates below, so the image receives them
            // as one initialisation block.
            controlDataRasterImage.BeginInit();

            LoadGridOptions(null);
            LoadToolTipOptions();
            LoadDisplayParameterOptions();

            // Calls UpdateProperty once for each enum member, so every option is reapplied, not
            // only the changed ones.
            foreach (RasterformPreviewOptionProperties option in Enum.GetValues(typeof(RasterformPreviewOptionProperties)))
            {
                UpdateProperty(option);
            }

            controlDataRasterImage.EndInit();
        }

        protected override void OnSaveUserViewSettingsCommandExecute()
        {
            OptionManagementViewModel.DefaultViewSettingsViewModel.SetRasterformPreviewOptionDefault(VmfRasterViewBaseOptionsViewModel);
        }

        protected override void OnLoadUserViewSettingsCommandExecute()
        {
            OptionManagementViewModel.DefaultViewSettingsViewModel.UseRasterformPreviewOptionDefault(VmfRasterViewBaseOptionsViewModel);
        }

        protected override void OnResetUserViewSettingsCommandExecute()
        {
            OptionManagementViewModel.DefaultViewSettingsViewModel.ResetRasterformPreviewOptionDefault(VmfRasterViewBaseOptionsViewModel);
        }

        private void UpdateProperty(RasterformPreviewOptionProperties property)
        {
            // Maps options by name. A preview option whose name also exists in
            // RasterViewBaseOptionProperties goes to UpdateBaseProperty; for any other name,
            // TryParse fails and that step is skipped.
            if (Enum.TryParse(property.ToString(), out RasterViewBaseOptionProperties baseProperty))
            {
                UpdateBaseProperty(baseProperty, null);
            }
            
            switch (property)
            {
                // case RasterformPreviewOptionProperties.ShowKnittingElementBorders: (other version)
                // {
                    // // The image is read again here because change events can arrive while no
                    // // raster image is attached.
                    // var rasterImage = RasterViewViewModel.RasterImage;
                    // if (rasterImage != null)
                    // {
                        // rasterImage.IsKnittingElementBorder = VmfRasterViewBaseOptionsViewModel.ShowKnittingElementBorder;
                    // }
                    // break;
                // }
            }
        }
    }
}
