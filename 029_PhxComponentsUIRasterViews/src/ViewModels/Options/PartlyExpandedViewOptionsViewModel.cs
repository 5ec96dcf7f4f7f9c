/*
 * Applies the partly expanded view options to its raster image. Changes arrive one property at a
 * time through the Changed subscription, and LoadOptions pushes all of them inside a
 * BeginInit/EndInit bracket. Each property is first mapped by name to the shared base options. It
 * then gets a view-specific step where one exists: fitting the warp needle bar, or choosing the
 * shape symbol mode and passing the symbol flag on to the active drawing tool area.
 */
using System;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Native;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster.Common;

namespace Phx.Components.UI.RasterViews.ViewModels.Options
{
    public class PartlyExpandedViewOptionsViewModel : RasterViewOptionsViewModel<IVmfPartlyExpandedViewOptionsViewModel>
    {
        public PartlyExpandedViewOptionsViewModel(PartlyExpandedViewViewModel partlyExpandedViewViewModel, IVmfPartlyExpandedViewOptionsViewModel vmfPartlyExpandedViewOptionsViewModel) : base(partlyExpandedViewViewModel, vmfPartlyExpandedViewOptionsViewModel)
        {
            VmfRasterViewBaseOptionsViewModel.Changed += OnRasterViewOptionChanged;
        }

        /// <summary>
        /// Cast to the concrete view type, which the warp needle bar fit and the drawing tools
        /// controller need; it throws InvalidCastException if the stored view model is of another
        /// type.
        /// </summary>
        protected PartlyExpandedViewViewModel PartlyExpandedViewViewModel
        {
            get
            {
                return (PartlyExpandedViewViewModel)RasterViewViewModel;
            }
        }

        public override void Cleanup()
        {
            // Detached before the base cleanup, so later option changes no longer reach this
            // instance.
            VmfRasterViewBaseOptionsViewModel.Changed -= OnRasterViewOptionChanged;

            base.Cleanup();
        }

        public override void LoadOptions()
        {
            // Returning early here skips every option, including BeginInit and EndInit, when no
            // image exists yet.
            IRasterImage? rasterImage = RasterViewViewModel.RasterImage;
            if (rasterImage is null)
            {
                return;
            }

            rasterImage.BeginInit();

            LoadGridOptions();

            LoadToolTipOptions();

            LoadDisplayParameterOptions();

            // Each member goes through the same UpdateProperty path that a Changed event uses.
            foreach (PartlyExpandedViewOptionProperties property in Enum.GetValues<PartlyExpandedViewOptionProperties>())
            {
                UpdateProperty(property);
            }

            rasterImage.EndInit();
        }

        protected override void OnLoadUserViewSettingsCommandExecute()
        {
            OptionManagementViewModel.DefaultViewSettingsViewModel.UseSinglePatternPartlyExpandedOptionDefault(VmfRasterViewBaseOptionsViewModel);
        }

        protected override void OnResetUserViewSettingsCommandExecute()
        {
            OptionManagementViewModel.DefaultViewSettingsViewModel.ResetSinglePatternPartlyExpandedOptionDefault(VmfRasterViewBaseOptionsViewModel);
        }

        protected override void OnSaveUserViewSettingsCommandExecute()
        {
            OptionManagementViewModel.DefaultViewSettingsViewModel.SetSinglePatternPartlyExpandedOptionDefault(VmfRasterViewBaseOptionsViewModel);
        }

        private void OnRasterViewOptionChanged(object? sender, EventArgs<PartlyExpandedViewOptionProperties> e)
        {
            UpdateProperty(e.Argument);
        }

        private void UpdateProperty(PartlyExpandedViewOptionProperties property)
        {
            // A member whose name has a counterpart in RasterViewBaseOptionProperties goes to the
            // base update first. The switch below then adds any step that only this view has, so
            // one member can trigger both.
            if (Enum.TryParse(property.ToString(), out RasterViewBaseOptionProperties combinedProperty))
            {
                UpdateBaseProperty(combinedProperty);
            }

            // Read once for the cases that need it; it may be null, which the symbol case checks
            // for.
            IRasterImage? rasterImage = RasterViewViewModel.RasterImage;
            switch (property)
            {
                case PartlyExpandedViewOptionProperties.ShowWarpNeedleBar:
                    // Passes the current flag and the view model on; this case does not depend on
                    // the image read above.
                    RasterViewOptionsUtils.FitRasterImageWarpNeedleBar(VmfRasterViewBaseOptionsViewModel.ShowWarpNeedleBar, PartlyExpandedViewViewModel);
                    break;

                case PartlyExpandedViewOptionProperties.ShowRasterformSymbols:
                    if (rasterImage is not null)
                    {
                        // ShowRasterformSymbols not true, that is false or null, gives NoSymbols.
                        // True with ShowBigShapeSymbol true gives BigSymbols, and true with
                        // ShowBigShapeSymbol false or null gives SmallSymbols.
                        rasterImage.ShapeSymbolMode = VmfRasterViewBaseOptionsViewModel.ShowRasterformSymbols != true
                            ? RasterImageShapeSymbolMode.NoSymbols
                            : VmfRasterViewBaseOptionsViewModel.ShowBigShapeSymbol == true
                                ? RasterImageShapeSymbolMode.BigSymbols
                                : RasterImageShapeSymbolMode.SmallSymbols;
                        // The drawing area receives the unconverted symbol flag, not the chosen
                        // mode, so it follows the same option the image does.
                        PartlyExpandedViewViewModel.DrawingToolsControllerViewModel.CurrentActiveDrawingToolNdArea.DrawingBusinessNdAreaViewModel.ShowFormSymbolsMode = VmfRasterViewBaseOptionsViewModel.ShowRasterformSymbols;
                    }

                    break;

                // The check is on ShowCollapsedState although the case is ShowCompleteState; null
                // as well as true shows the collapsed state.
                // case PartlyExpandedViewOptionProperties.ShowCompleteState: (other version)
                    // if (VmfRasterViewBaseOptionsViewModel.ShowCollapsedState != false)
                    // {
                        // // A compact copy of the pattern rows is created from the expanded state
                        // // and shown in its place.
                        // IModuleStateData compactCopyStateData = PartlyExpandedViewViewModel.ExpandedStateData.CreateCompactCopyOfPatternRows();
                        // PartlyExpandedViewViewModel.SetRasterImageStateOrFilter(compactCopyStateData);
                    // }
                    // else
                    // {
                        // // The expanded state is set on the image first and only then is the
                        // // compact copy unloaded, so the image never points at a released copy.
                        // PartlyExpandedViewViewModel.SetRasterImageStateOrFilter(PartlyExpandedViewViewModel.ExpandedStateData);
                        // PartlyExpandedViewViewModel.ExpandedStateData.UnloadCompactCopyOfPatternRows();
                    // }

                    // break;
            }
        }
    }
}
