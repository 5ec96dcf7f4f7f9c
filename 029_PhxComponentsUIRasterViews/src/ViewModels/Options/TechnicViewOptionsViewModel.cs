/*
 * Applies technic view options to the technic view's raster image. Changes raised by the options
 * model go one property at a time through UpdateProperty. That method first hands properties whose
 * names also exist in RasterViewBaseOptionProperties to the base update. It then applies the
 * technic-specific ones: yarn carrier display, warp needle bar, shape symbols and the collapsed
 * row state. LoadOptions replays every property inside one BeginInit/EndInit bracket, and Cleanup
 * removes the constructor's subscription.
 */
using System;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Native;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.RasterViews.ViewModels.Options.FilterOptionsForKnittingElement;
using Phx.Components.UI.RasterViews.ViewModels.Options.FilterOptionsForKnittingElement.RowRangeMarkSelection;
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster;

namespace Phx.Components.UI.RasterViews.ViewModels.Options
{
    public class TechnicViewOptionsViewModel : RasterViewOptionsViewModel<IVmfTechnicViewOptionsViewModel>
    {
        public TechnicViewOptionsViewModel(TechnicViewViewModel technicViewViewModel, [NotNull] IVmfTechnicViewOptionsViewModel vmfTechnicViewOptionsViewModel)
            : base(technicViewViewModel, vmfTechnicViewOptionsViewModel)
        {
            VmfRasterViewBaseOptionsViewModel.Changed += OnRasterViewOptionChanged;
        }

        protected TechnicViewViewModel TechnicViewViewModel => (TechnicViewViewModel)this.RasterViewViewModel;

        public override void Cleanup()
        {
            // Detached before base.Cleanup runs, so no later option change reaches UpdateProperty
            // during teardown.
            VmfRasterViewBaseOptionsViewModel.Changed -= OnRasterViewOptionChanged;

            base.Cleanup();
        }

        public override void LoadOptions()
        {
            IRasterImage rasterImage = this.RasterViewViewModel.RasterImage;
            // Without a raster image nothing is loaded, not even the grid, tooltip or display
            // parameter options.
            if (rasterImage == null)
            {
                return;
            }

            rasterImage.BeginInit();

            LoadGridOptions();
            LoadToolTipOptions();
            LoadDisplayParameterOptions();

            // Replays every enum member, so whatever UpdateProperty handles is applied on load as
            // well as on change.
            foreach (var property in (TechnicViewOptionProperties[])Enum.GetValues(typeof(TechnicViewOptionProperties)))
            {
                this.UpdateProperty(property);
            }

            rasterImage.EndInit();
        }

        /// <summary>
        /// Reset, load and save each pass the current options model to the single-pattern technic
        /// defaults of the default view settings.
        /// </summary>
        protected override void OnResetUserViewSettingsCommandExecute()
        {
            OptionManagementViewModel.DefaultViewSettingsViewModel.ResetSinglePatternTechnicOptionDefault(VmfRasterViewBaseOptionsViewModel);
        }

        protected override void OnLoadUserViewSettingsCommandExecute()
        {
            OptionManagementViewModel.DefaultViewSettingsViewModel.UseSinglePatternTechnicOptionDefault(VmfRasterViewBaseOptionsViewModel);
        }

        protected override void OnSaveUserViewSettingsCommandExecute()
        {
            OptionManagementViewModel.DefaultViewSettingsViewModel.SetSinglePatternTechnicOptionDefault(VmfRasterViewBaseOptionsViewModel);
        }

        private void OnRasterViewOptionChanged(object sender, EventArgs<TechnicViewOptionProperties> e)
        {
            this.UpdateProperty(e.Argument);
        }

        private void UpdateProperty(TechnicViewOptionProperties property)
        {
            // The match is by member name: when RasterViewBaseOptionProperties has a member of the
            // same name, the base update runs first and the switch below still runs afterwards.
            if (Enum.TryParse(property.ToString(), out RasterViewBaseOptionProperties rasterViewBaseOptionProperty))
            {
                this.UpdateBaseProperty(rasterViewBaseOptionProperty);
            }

            IRasterImage rasterImage = this.TechnicViewViewModel.RasterImage;

            switch (property)
            {
                // On selects yarn carrier movements and off selects none; a missing raster image
                // skips this.
                case TechnicViewOptionProperties.ShowYarnCarrier:
                    if (rasterImage != null)
                    {
                        rasterImage.YarnCarrierMovementMode = this.VmfRasterViewBaseOptionsViewModel.ShowYarnCarrier
                            ? RasterImageYarnCarrierMovementMode.YarnCarrierMovemenents
                            : RasterImageYarnCarrierMovementMode.NoYarnCarrierMovements;
                    }
                    break;
                // Runs even without a raster image; bar-dependent properties are recalculated only
                // after the needle bar is fitted.
                case TechnicViewOptionProperties.ShowWarpNeedleBar:
                    RasterViewOptionsUtils.FitRasterImageWarpNeedleBar(this.VmfRasterViewBaseOptionsViewModel.ShowWarpNeedleBar, this.TechnicViewViewModel);
                    this.TechnicViewViewModel.RecalculateRasterBarDependentProperties();
                    break;
                case TechnicViewOptionProperties.ShowRasterformSymbols:
                    if (rasterImage != null)
                    {
                        // Off gives NoSymbols, while on gives BigSymbols or SmallSymbols according
                        // to ShowBigShapeSymbol; the on/off flag is also copied to the active
                        // drawing tool's area.
                        rasterImage.ShapeSymbolMode = this.VmfRasterViewBaseOptionsViewModel.ShowRasterformSymbols
                            ? (this.VmfRasterViewBaseOptionsViewModel.ShowBigShapeSymbol ? RasterImageShapeSymbolMode.BigSymbols : RasterImageShapeSymbolMode.SmallSymbols)
                            : RasterImageShapeSymbolMode.NoSymbols;
                        this.TechnicViewViewModel.DrawingToolsControllerViewModel.CurrentActiveDrawingToolNdArea.DrawingBusinessNdAreaViewModel.ShowFormSymbolsMode =
                            this.VmfRasterViewBaseOptionsViewModel.ShowRasterformSymbols;
                    }
                    break;
                // On shows a compact copy of the pattern rows. Off first points the image back at
                // the full state data and only then unloads the copy, so the image no longer
                // refers to the copy when it is released.
                case TechnicViewOptionProperties.ShowCollapsedState:
                    if (this.VmfRasterViewBaseOptionsViewModel.ShowCollapsedState)
                    {

                        this.TechnicViewViewModel.SetRasterImageStateOrFilter(this.TechnicViewViewModel.TechnicStateData.CreateCompactCopyOfPatternRows());
                    }
                    else
                    {
                        this.TechnicViewViewModel.SetRasterImageStateOrFilter(this.TechnicViewViewModel.TechnicStateData);
                        this.TechnicViewViewModel.TechnicStateData.UnloadCompactCopyOfPatternRows();
                    }
                    break;
            }
        }
    }
}
