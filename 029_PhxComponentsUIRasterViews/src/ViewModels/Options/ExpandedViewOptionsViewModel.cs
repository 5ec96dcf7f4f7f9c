/*
 * Applies expanded view options to the raster image, its drawing tools and the expanded pattern
 * state. The options object's Changed event and LoadOptions both route each property through
 * UpdateProperty. UpdateProperty forwards name-matching properties to the base class. It handles
 * the warp needle bar, the shape symbol mode and the switch between collapsed and expanded rows
 * itself. The save, load and reset commands give the options object to the shared default view
 * settings using the SinglePatternExpanded variants. The constructor attaches a Changed handler
 * that Cleanup detaches.
 */
using JetBrains.Annotations;
using Phx.Components.Native;
using Phx.Components.UI.RasterViews.ViewModels.Options;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster;
using Dalranix.Cps.ShapeShared.Commands.Drawings.DrawingTools.DrawingToolModes.NdFormAreas;
using System;

namespace Phx.Components.UI.RasterViews.ViewModels.Options
{
    /// <summary>
    /// View model for Expanded View options settings.
    /// </summary>
    public class ExpandedViewOptionsViewModel : RasterViewOptionsViewModel<IVmfExpandedViewOptionsViewModel>
    {
        #region properties
        /// <summary>
        /// Throws if the base holds a view model of another type. The constructor passes an
        /// ExpandedViewViewModel to the base.
        /// </summary>
        protected ExpandedViewViewModel ExpandedViewViewModel => (ExpandedViewViewModel)RasterViewViewModel;
        #endregion properties

        #region constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ExpandedViewOptionsViewModel"/> class.
        /// </summary>
        /// <param name="expandedViewViewModel">The expanded view view model.</param>
        /// <param name="vmfExpandedViewOptionsViewModel">The vmf expanded view options view model.</param>
        public ExpandedViewOptionsViewModel([NotNull] ExpandedViewViewModel expandedViewViewModel,
            IVmfExpandedViewOptionsViewModel vmfExpandedViewOptionsViewModel)
            : base(expandedViewViewModel, vmfExpandedViewOptionsViewModel)
        {
            // The handler stays attached until Cleanup removes it.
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

        public override void LoadOptions()
        {
            IRasterImage rasterImage = RasterViewViewModel.RasterImage;

            // Returning before BeginInit keeps the init calls paired.
            if (rasterImage == null) return;

            rasterImage.BeginInit();

            LoadGridOptions();
            LoadToolTipOptions();
            LoadDisplayParameterOptions();

            // Each ExpandedViewOptionProperties value is replayed once per load. That includes
            // ShowCollapsedState, so every load rebuilds the row state below.
            foreach (ExpandedViewOptionProperties property in Enum.GetValues(typeof(ExpandedViewOptionProperties)))
            {
                UpdateProperty(property);
            }

            rasterImage.EndInit();
        }
        #endregion public methods

        #region protected methods
        protected override void OnResetUserViewSettingsCommandExecute()
        {
            // Reset, Load and Save call ResetSinglePatternExpandedOptionDefault,
            // UseSinglePatternExpandedOptionDefault and SetSinglePatternExpandedOptionDefault on
            // the shared defaults.
            OptionManagementViewModel.DefaultViewSettingsViewModel.
                ResetSinglePatternExpandedOptionDefault(VmfRasterViewBaseOptionsViewModel);
        }

        protected override void OnLoadUserViewSettingsCommandExecute()
        {
            OptionManagementViewModel.DefaultViewSettingsViewModel.
                UseSinglePatternExpandedOptionDefault(VmfRasterViewBaseOptionsViewModel);
        }

        protected override void OnSaveUserViewSettingsCommandExecute()
        {
            OptionManagementViewModel.DefaultViewSettingsViewModel.
                SetSinglePatternExpandedOptionDefault(VmfRasterViewBaseOptionsViewModel);
        }
        #endregion protected methods

        #region private methods

        /// <summary>
        /// Called when the Raster view option is changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs{ViewOptionProperties}" /> instance containing the event data.</param>
        private void OnRasterViewOptionChanged(object sender, EventArgs<ExpandedViewOptionProperties> e)
        {
            UpdateProperty(e.Argument);
        }

        /// <summary>
        /// Updates the specified changed property.  Expanded View option Changed
        /// </summary>
        private void UpdateProperty(ExpandedViewOptionProperties property)
        {
            // Properties whose names also exist in RasterViewBaseOptionProperties go to the base
            // first. The switch then still runs for the same value.
            if (Enum.TryParse(property.ToString(), out RasterViewBaseOptionProperties rasterImageViewBaseProperty))
            {
                UpdateBaseProperty(rasterImageViewBaseProperty);
            }

            switch (property)
            {
                case ExpandedViewOptionProperties.ShowWarpNeedleBar:
                    // The warp needle bar is fitted by the shared utility from the flag and this
                    // expanded view model. Unlike the image cases, it has no null check here.
                    RasterViewOptionsUtils.FitRasterImageWarpNeedleBar(VmfRasterViewBaseOptionsViewModel.ShowWarpNeedleBar, ExpandedViewViewModel);
                    break;

                #region image options

                case ExpandedViewOptionProperties.ShowRasterformSymbols:
                    if (RasterViewViewModel.RasterImage != null)
                    {
                        // Symbols off gives NoSymbols. Symbols on gives BigSymbols when
                        // ShowBigShapeSymbol is set and SmallSymbols otherwise. The active drawing
                        // tool's area view model receives the same on/off flag.
                        RasterViewViewModel.RasterImage.ShapeSymbolMode =
                            !VmfRasterViewBaseOptionsViewModel.ShowRasterformSymbols ? RasterImageShapeSymbolMode.NoSymbols :
                            VmfRasterViewBaseOptionsViewModel.ShowBigShapeSymbol ? RasterImageShapeSymbolMode.BigSymbols :
                                                                            RasterImageShapeSymbolMode.SmallSymbols;
                        //needed to react to ShowSmallSymbol
                        ExpandedViewViewModel.DrawingToolsControllerViewModel.CurrentActiveDrawingToolNdArea.DrawingBusinessNdAreaViewModel.ShowFormSymbolsMode =
                            VmfRasterViewBaseOptionsViewModel.ShowRasterformSymbols;
                    }
                    break;

                case ExpandedViewOptionProperties.ShowCollapsedState:
                    // When collapsed, the image gets a compact copy of the pattern rows created
                    // from the expanded state data. This happens on each change event and each
                    // LoadOptions pass while the flag is set.
                    if (VmfRasterViewBaseOptionsViewModel.ShowCollapsedState)
                    {
                        ExpandedViewViewModel.SetRasterImageStateOrFilter(ExpandedViewViewModel.ExpandedStateData.CreateCompactCopyOfPatternRows());
                    }
                    else
                    {
                        // Going back to expanded, the image gets the full state data first, and
                        // only then is the compact copy released.
                        ExpandedViewViewModel.SetRasterImageStateOrFilter(ExpandedViewViewModel.ExpandedStateData);
                        // We changed from collapsed to expanded mode. Therefore we do not need the compact copy of all pattern rows anymore.
                        ExpandedViewViewModel.ExpandedStateData.UnloadCompactCopyOfPatternRows();
                    }
                    break;

                    #endregion image options
            }
        }

        #endregion Private methods
    }
}
