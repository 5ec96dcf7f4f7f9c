/*
 * Keeps two raster images of an MA view, the main image and a search area image, in step with the
 * MA view options. Grid options go to both images, while the remaining view options are mapped to
 * the shared base options and reach only the main image. LoadOptions applies everything inside
 * BeginInit/EndInit on the main image, and the settings commands pass the options to the MA
 * defaults.
 */
using System;
using Phx.Components.Native;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster;

namespace Phx.Components.UI.RasterViews.ViewModels.Options
{
    public class MaViewOptionsViewModel : RasterViewOptionsViewModel<IVmfMaViewOptionsViewModel>
    {
        public MaViewOptionsViewModel(MaViewViewModel maViewViewModel, IVmfMaViewOptionsViewModel vmfRasterViewBaseOptionsBaseViewModel) : base(maViewViewModel, vmfRasterViewBaseOptionsBaseViewModel)
        {
            VmfRasterViewBaseOptionsViewModel.Changed += OnRasterViewOptionChanged;
        }

        private MaViewViewModel MaViewViewModel
        {
            get
            {
                // Cast to the concrete view type; it throws InvalidCastException if the base holds
                // a view model of another type.
                return (MaViewViewModel)RasterViewViewModel;
            }
        }

        public override void Cleanup()
        {
            VmfRasterViewBaseOptionsViewModel.Changed -= OnRasterViewOptionChanged;

            base.Cleanup();
        }

        public override void LoadOptions()
        {
            IRasterImage? rasterImage = MaViewViewModel.RasterImage;
            if (rasterImage is null)
            {
                return;
            }

            rasterImage.BeginInit();

            // Grid options are loaded into both images, though only the main one is bracketed by
            // BeginInit and EndInit.
            LoadGridOptions(rasterImage);

            IRasterImage? searchAreaRasterImage = MaViewViewModel.SearchAreaRasterImage;
            LoadGridOptions(searchAreaRasterImage);

            LoadToolTipOptions();

            LoadDisplayParameterOptions();

            foreach (MaViewOptionProperties optionTableProperty in Enum.GetValues<MaViewOptionProperties>())
            {
                UpdateProperty(optionTableProperty);
            }

            rasterImage.EndInit();
        }

        protected override void OnGridOptionChanged(object? sender, EventArgs<Components.ViewModelFactory.Option.ViewOption.Symbol.Common.GridOptionProperties> e)
        {
            // The base handling runs first; then the changed grid option is applied to the main
            // image, and after that to the search area image.
            base.OnGridOptionChanged(sender, e);

            UpdateRasterImageGridOption(e.Argument, MaViewViewModel.RasterImage);

            UpdateRasterImageGridOption(e.Argument, MaViewViewModel.SearchAreaRasterImage);
        }

        protected override void OnResetUserViewSettingsCommandExecute()
        {
            OptionManagementViewModel.DefaultViewSettingsViewModel.ResetMaOptionDefault(VmfRasterViewBaseOptionsViewModel);
        }

        protected override void OnLoadUserViewSettingsCommandExecute()
        {
            OptionManagementViewModel.DefaultViewSettingsViewModel.UseMaOptionDefault(VmfRasterViewBaseOptionsViewModel);
        }

        protected override void OnSaveUserViewSettingsCommandExecute()
        {
            OptionManagementViewModel.DefaultViewSettingsViewModel.SetMaOptionDefault(VmfRasterViewBaseOptionsViewModel);
        }

        private void OnRasterViewOptionChanged(object? sender, EventArgs<MaViewOptionProperties> e)
        {
            UpdateProperty(e.Argument);
        }

        private void UpdateProperty(MaViewOptionProperties property)
        {
            // Only members whose name also exists in RasterViewBaseOptionProperties are forwarded,
            // and they go to the main image alone.
            if (Enum.TryParse(property.ToString(), out RasterViewBaseOptionProperties combinedProperty))
            {
                UpdateBaseProperty(combinedProperty, RasterViewViewModel.RasterImage);
            }
        }
    }
}
