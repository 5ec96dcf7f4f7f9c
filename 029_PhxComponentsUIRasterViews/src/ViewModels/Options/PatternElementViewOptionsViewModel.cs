/*
 * Applies the pattern element view options to its raster image. Each changed member is mapped by
 * name to the shared base options and then, through a switch, may set the knitting element border,
 * the form border color visibility or the shape symbol mode; the symbol flag is also given to the
 * active drawing tool area. LoadOptions runs every member through that path inside
 * BeginInit/EndInit, and the settings commands pass the options to the pattern element defaults.
 */
using System;
using Phx.Components.Native;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster.Common;

namespace Phx.Components.UI.RasterViews.ViewModels.Options
{
    public class PatternElementViewOptionsViewModel : RasterViewOptionsViewModel<IVmfPatternElementViewOptionsViewModel>
    {
        public PatternElementViewOptionsViewModel(PatternElementViewViewModel patternElementViewViewModel, IVmfPatternElementViewOptionsViewModel vmfPatternElementViewOptionsViewModel) : base(patternElementViewViewModel, vmfPatternElementViewOptionsViewModel)
        {
            // Stored typed so the symbol case can reach this view's drawing tools controller.
            PatternElementViewViewModel = patternElementViewViewModel;
            VmfRasterViewBaseOptionsViewModel.Changed += OnRasterViewOptionChanged;
        }

        public PatternElementViewViewModel PatternElementViewViewModel
        {
            get;
        }

        private void OnRasterViewOptionChanged(object? sender, EventArgs<PatternElementViewOptionProperties> e)
        {
            UpdateProperty(e.Argument);
        }

        public override void Cleanup()
        {
            // Detached before the base cleanup, so changes made after cleanup no longer reach the
            // image.
            VmfRasterViewBaseOptionsViewModel.Changed -= OnRasterViewOptionChanged;

            base.Cleanup();
        }

        public override void LoadOptions()
        {
            IRasterImage rasterImage = RasterViewViewModel.RasterImage;
            // No image means no options are loaded and no BeginInit/EndInit pair is opened.
            if (rasterImage is null)
            {
                return;
            }

            rasterImage.BeginInit();

            LoadGridOptions();

            LoadToolTipOptions();

            LoadDisplayParameterOptions();

            foreach (PatternElementViewOptionProperties property in Enum.GetValues<PatternElementViewOptionProperties>())
            {
                UpdateProperty(property);
            }

            rasterImage.EndInit();
        }

        protected override void OnSaveUserViewSettingsCommandExecute()
        {
            OptionManagementViewModel.DefaultViewSettingsViewModel.SetPatternElementOptionDefault(VmfRasterViewBaseOptionsViewModel);
        }

        protected override void OnLoadUserViewSettingsCommandExecute()
        {
            OptionManagementViewModel.DefaultViewSettingsViewModel.UsePatternElementOptionDefault(VmfRasterViewBaseOptionsViewModel);
        }

        protected override void OnResetUserViewSettingsCommandExecute()
        {
            OptionManagementViewModel.DefaultViewSettingsViewModel.ResetPatternElementOptionDefault(VmfRasterViewBaseOptionsViewModel);
        }

        private void UpdateProperty(PatternElementViewOptionProperties property)
        {
            // Only members whose names also exist in RasterViewBaseOptionProperties reach the base
            // update; the switch runs for every member regardless.
            if (Enum.TryParse(property.ToString(), out RasterViewBaseOptionProperties combinedProperty))
            {
                UpdateBaseProperty(combinedProperty);
            }

            // Read once and null-checked in each case, so a missing image makes the switch a
            // no-op.
            IRasterImage rasterImage = RasterViewViewModel.RasterImage;
            switch (property)
            {
                case PatternElementViewOptionProperties.ShowKnittingElementBorder:
                    if (rasterImage is not null)
                    {
                        // Copies the option value to the image unchanged.
                        rasterImage.IsKnittingElementBorder = VmfRasterViewBaseOptionsViewModel.ShowKnittingElementBorder;
                    }

                    break;

                case PatternElementViewOptionProperties.ShowRasterformBorderColors:
                    if (rasterImage is not null)
                    {
                        rasterImage.IsFormBorderColorVisible = VmfRasterViewBaseOptionsViewModel.ShowRasterformBorderColors;
                    }

                    break;

                case PatternElementViewOptionProperties.ShowRasterformSymbols:
                    if (rasterImage is not null)
                    {
                        // Symbols false or null gives NoSymbols. Symbols true picks BigSymbols
                        // only when ShowBigShapeSymbol is true, and SmallSymbols otherwise.
                        rasterImage.ShapeSymbolMode = VmfRasterViewBaseOptionsViewModel.ShowRasterformSymbols != true
                            ? RasterImageShapeSymbolMode.NoSymbols
                            : VmfRasterViewBaseOptionsViewModel.ShowBigShapeSymbol == true
                                ? RasterImageShapeSymbolMode.BigSymbols
                                : RasterImageShapeSymbolMode.SmallSymbols;
                        // Receives the raw ShowRasterformSymbols value; it is skipped along with
                        // the image update when no image exists.
                        PatternElementViewViewModel.DrawingToolsControllerViewModel.CurrentActiveDrawingToolNdArea.DrawingBusinessNdAreaViewModel.ShowFormSymbolsMode = VmfRasterViewBaseOptionsViewModel.ShowRasterformSymbols;
                    }

                    break;
            }
        }
    }
}
