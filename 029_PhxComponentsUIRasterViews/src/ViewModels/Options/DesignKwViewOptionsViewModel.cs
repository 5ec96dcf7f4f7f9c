/*
 * Applies single pattern KW design view options to the view's raster image and its drawing tools.
 * The options object's Changed event and a full LoadOptions pass both feed UpdateProperty.
 * UpdateProperty forwards name-matching properties to the base class and itself handles the
 * knitting element border and the shape symbol mode. The save, load and reset commands pass the
 * options, cast to the KW interface, to the shared default view settings. The handler attached in
 * the constructor stays until Cleanup.
 */
using Phx.Components.Native;
using Phx.Components.UI.RasterViews.ViewModels.Options;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster;
using Dalranix.Cps.ShapeShared.Commands.Drawings.DrawingTools.DrawingToolModes.NdFormAreas;
using System;


namespace Phx.Components.UI.RasterViews.ViewModels.Options
{
    public class DesignKwViewOptionsViewModel : DesignViewBaseOptionsViewModel
    {
        /// <summary>
        /// This cast throws if the base holds a view model of another type. The constructor passes
        /// a DesignKwViewViewModel to the base.
        /// </summary>
        private DesignKwViewViewModel DesignKwViewViewModel =>(DesignKwViewViewModel)RasterViewViewModel;

        public DesignKwViewOptionsViewModel(DesignKwViewViewModel designViewViewModel, 
            IVmfDesignKwViewOptionsViewModel vmfDesignViewBaseOptionViewModel) : 
            base(designViewViewModel, vmfDesignViewBaseOptionViewModel)
        {
            // Attached once per instance and detached only in Cleanup.
            VmfRasterViewBaseOptionsViewModel.Changed += OnRasterViewOptionChanged;
        }

        /// <summary>
        /// Because this uses as, it yields null rather than throwing when the stored options object
        /// does not implement the KW interface.
        /// </summary>
        public IVmfDesignKwViewOptionsViewModel VmfDesignViewOptionsViewModel =>
                VmfRasterViewBaseOptionsViewModel as IVmfDesignKwViewOptionsViewModel;
        #region public methods

        /// <summary>
        /// Cleanup on close.
        /// </summary>
        public override void Cleanup()
        {
            VmfRasterViewBaseOptionsViewModel.Changed -= OnRasterViewOptionChanged;
            base.Cleanup();
        }

        public override void LoadOptions()
        {
            IRasterImage rasterImage = RasterViewViewModel.RasterImage;

            // No image means nothing to load. The early exit comes before BeginInit, so no
            // unmatched BeginInit is left.
            if (rasterImage == null)
                return;

            rasterImage.BeginInit();

            LoadGridOptions();
            LoadToolTipOptions();
            LoadDisplayParameterOptions();

            // Each DesignViewOptionProperties value runs through UpdateProperty exactly once per
            // load, so both switch cases below are applied even when no Changed event fired.
            foreach (DesignViewOptionProperties property in Enum.GetValues(typeof(DesignViewOptionProperties)))
            {
                UpdateProperty(property);
            }

            rasterImage.EndInit();
        }

        protected override void OnResetUserViewSettingsCommandExecute()
        {
            // Reset, Load and Save call the SinglePatternDesignKw variants of Reset, Use and Set
            // on the shared default settings.
            OptionManagementViewModel.DefaultViewSettingsViewModel.
                ResetSinglePatternDesignKwOptionDefault(VmfDesignViewOptionsViewModel);
        }

        protected override void OnLoadUserViewSettingsCommandExecute()
        {
            OptionManagementViewModel.DefaultViewSettingsViewModel.
                UseSinglePatternDesignKwOptionDefault(VmfDesignViewOptionsViewModel);
        }

        protected override void OnSaveUserViewSettingsCommandExecute()
        {
            OptionManagementViewModel.DefaultViewSettingsViewModel.
                SetSinglePatternDesignKwOptionDefault(VmfDesignViewOptionsViewModel);
        }
        #endregion public methods

        #region private methods

        /// <summary>
        /// Called when the Raster view option is changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs{ViewOptionProperties}" /> instance containing the event data.</param>
        private void OnRasterViewOptionChanged(object sender, EventArgs<DesignViewOptionProperties> e)
        {
            UpdateProperty(e.Argument);
        }

        /// <summary>
        /// Updates the specified changed property.  Design View option Changed
        /// </summary>
        private void UpdateProperty(DesignViewOptionProperties property)
        {
            // The name lookup and the switch are independent. A property whose name exists in the
            // base enum is forwarded first and can then also hit a case below.
            if (Enum.TryParse(property.ToString(), out RasterViewBaseOptionProperties rasterImageViewBaseProperty))
            {
                UpdateBaseProperty(rasterImageViewBaseProperty);
            }

            switch (property)
            {
                #region image options

                case DesignViewOptionProperties.ShowKnittingElementBorder:
                    // The border flag is skipped when no image exists yet. A later LoadOptions
                    // applies it once an image is present.
                    if (RasterViewViewModel.RasterImage == null)
                        break;
                    RasterViewViewModel.RasterImage.IsKnittingElementBorder =
                        VmfRasterViewBaseOptionsViewModel.ShowKnittingElementBorder;
                    break;

                // This option drives the form border colour visibility, read from
                // ShowRasterformBorderColors.
                // case DesignViewOptionProperties.ShowBigillustrationColorFormbordersSymbols: (other version)
                    // if (RasterViewViewModel.RasterImage == null)
                        // break;
                    // RasterViewViewModel.RasterImage.IsFormBorderColorVisible =
                        // VmfRasterViewBaseOptionsViewModel.ShowRasterformBorderColors;
                    // break;

                case DesignViewOptionProperties.ShowRasterformSymbols:
                    if (RasterViewViewModel.RasterImage != null)
                    {
                        // Symbols off gives NoSymbols whatever the big flag says. Symbols on with
                        // ShowBigShapeSymbol gives BigSymbols, and symbols on without it gives
                        // SmallSymbols. The active drawing tool's area view model then receives
                        // the same on/off flag.
                        RasterViewViewModel.RasterImage.ShapeSymbolMode =
                            !VmfRasterViewBaseOptionsViewModel.ShowRasterformSymbols ? RasterImageShapeSymbolMode.NoSymbols :
                            VmfRasterViewBaseOptionsViewModel.ShowBigShapeSymbol ? RasterImageShapeSymbolMode.BigSymbols :
                                                                            RasterImageShapeSymbolMode.SmallSymbols;
                        //needed to react to ShowSmallSymbol
                        DesignKwViewViewModel.DrawingToolsControllerViewModel.CurrentActiveDrawingToolNdArea.DrawingBusinessNdAreaViewModel.ShowFormSymbolsMode =
                            VmfRasterViewBaseOptionsViewModel.ShowRasterformSymbols;
                        // The cursor echo is refreshed after the symbol mode changes, so it
                        // matches the new mode.
                        DesignKwViewViewModel.CursorEchoViewModel.UpdateRasterImageCursorEcho();
                    }
                    break;
                    #endregion image options
            }
        }

        #endregion Private methods
    }
}
