/*
 * Applies the pattern element raster form view options to its raster image. Each option change
 * arrives through the Changed subscription and is passed by name to the shared base options. It
 * then goes through a switch that sets the image's form border color visibility or its shape
 * symbol mode, and the symbol flag is also given to the active drawing tool area. LoadOptions runs
 * every member through the same path inside a BeginInit/EndInit bracket.
 */
using System;
using Phx.Components.Native;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster.Common;

namespace Phx.Components.UI.RasterViews.ViewModels.Options
{
    public class PatternElementRasterformViewOptionsViewModel : RasterViewOptionsViewModel<IVmfPatternElementRasterformViewOptionsViewModel>
    {
        public PatternElementRasterformViewOptionsViewModel(PatternElementRasterFormViewViewModel patternElementRasterformViewViewModel, IVmfPatternElementRasterformViewOptionsViewModel vmfPatternElementRasterformViewOptionsViewModel) : base(patternElementRasterformViewViewModel, vmfPatternElementRasterformViewOptionsViewModel)
        {
            // Kept in a typed property because the symbol case needs this view's drawing tools
            // controller.
            PatternElementRasterformViewViewModel = patternElementRasterformViewViewModel;

            VmfRasterViewBaseOptionsViewModel.Changed += OnRasterViewOptionChanged;
        }

        public PatternElementRasterFormViewViewModel PatternElementRasterformViewViewModel
        {
            get;
        }

        private void OnRasterViewOptionChanged(object? sender, EventArgs<PatternElementRasterformViewOptionProperties> e)
        {
            UpdateProperty(e.Argument);
        }

        public override void Cleanup()
        {
            VmfRasterViewBaseOptionsViewModel.Changed -= OnRasterViewOptionChanged;

            base.Cleanup();
        }

        public override void LoadOptions()
        {
            IRasterImage rasterImage = RasterViewViewModel.RasterImage;
            // With no image, nothing is loaded and BeginInit is not called.
            if (rasterImage is null)
            {
                return;
            }

            rasterImage.BeginInit();

            LoadGridOptions();

            LoadToolTipOptions();

            LoadDisplayParameterOptions();

            // Every member goes through UpdateProperty, so the image starts with all current
            // values.
            foreach (PatternElementRasterformViewOptionProperties property in Enum.GetValues<PatternElementRasterformViewOptionProperties>())
            {
                UpdateProperty(property);
            }

            rasterImage.EndInit();
        }

        protected override void OnSaveUserViewSettingsCommandExecute()
        {
            OptionManagementViewModel.DefaultViewSettingsViewModel.SetPatternElementRasterformOptionDefault(VmfRasterViewBaseOptionsViewModel);
        }

        protected override void OnLoadUserViewSettingsCommandExecute()
        {
            OptionManagementViewModel.DefaultViewSettingsViewModel.UsePatternElementRasterformOptionDefault(VmfRasterViewBaseOptionsViewModel);
        }

        protected override void OnResetUserViewSettingsCommandExecute()
        {
            OptionManagementViewModel.DefaultViewSettingsViewModel.ResetPatternElementRasterformOptionDefault(VmfRasterViewBaseOptionsViewModel);
        }

        private void UpdateProperty(PatternElementRasterformViewOptionProperties property)
        {
            // Base options are updated for members whose names match in
            // RasterViewBaseOptionProperties; other members only take the switch below.
            if (Enum.TryParse(property.ToString(), out RasterViewBaseOptionProperties combinedProperty))
            {
                UpdateBaseProperty(combinedProperty);
            }

            // May be null, so both cases below check it before writing to it.
            IRasterImage rasterImage = RasterViewViewModel.RasterImage;
            switch (property)
            {
                case PatternElementRasterformViewOptionProperties.ShowRasterformBorderColors:
                    if (rasterImage is not null)
                    {
                        // The image takes the option value as it stands.
                        rasterImage.IsFormBorderColorVisible = VmfRasterViewBaseOptionsViewModel.ShowRasterformBorderColors;
                    }

                    break;

                case PatternElementRasterformViewOptionProperties.ShowRasterformSymbols:
                    if (rasterImage is not null)
                    {
                        // For example, symbols true with big symbol false or null gives
                        // SmallSymbols. Symbols false or null gives NoSymbols, whatever the big
                        // symbol value is.
                        rasterImage.ShapeSymbolMode = VmfRasterViewBaseOptionsViewModel.ShowRasterformSymbols != true
                            ? RasterImageShapeSymbolMode.NoSymbols
                            : VmfRasterViewBaseOptionsViewModel.ShowBigShapeSymbol == true
                                ? RasterImageShapeSymbolMode.BigSymbols
                                : RasterImageShapeSymbolMode.SmallSymbols;
                        // The drawing area gets the raw symbol flag. It is only updated when an
                        // image exists, since this line sits inside the null check.
                        PatternElementRasterformViewViewModel.DrawingToolsControllerViewModel.CurrentActiveDrawingToolNdArea.DrawingBusinessNdAreaViewModel.ShowFormSymbolsMode = VmfRasterViewBaseOptionsViewModel.ShowRasterformSymbols;
                    }

                    break;
            }
        }
    }
}
