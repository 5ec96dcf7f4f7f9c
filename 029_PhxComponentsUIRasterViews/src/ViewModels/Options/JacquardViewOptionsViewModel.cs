/*
 * Keeps the raster image of a jacquard drawing view in step with its jacquard view options. Option
 * changes arrive through the options object's Changed event, which the constructor subscribes to,
 * and LoadOptions replays every jacquard property. Both paths end in UpdateProperty, which
 * forwards only properties whose names also exist in RasterViewBaseOptionProperties to the base
 * class. The command overrides save, apply or reset the jacquard defaults on the shared default
 * view settings. Cleanup detaches the handler.
 */
using System;
using JetBrains.Annotations;
using Phx.Components.UI.RasterViews.ViewModels.Options;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster;
using Phx.Components.Native;

namespace Phx.Components.UI.RasterViews.ViewModels.Options
{
    /// <summary>
    /// View model for JacquardView options settings.
    /// </summary>
    public class JacquardViewOptionsViewModel : RasterViewOptionsViewModel<IVmfJacquardViewOptionsViewModel>
    {
        #region constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="JacquardViewOptionsViewModel"/> class.
        /// </summary>
        /// <param name="drawingViewViewModelBase">The drawing view view model.</param>
        /// <param name="vmfPatternElementViewOptionsViewModel">The vmf pattern element view options view model.</param>
        public JacquardViewOptionsViewModel([NotNull] DrawingViewViewModelBase drawingViewViewModelBase, 
            IVmfJacquardViewOptionsViewModel vmfPatternElementViewOptionsViewModel)
            : base(drawingViewViewModelBase, vmfPatternElementViewOptionsViewModel)
        {
            // The options object keeps this instance referenced through the handler until Cleanup
            // removes it.
            VmfRasterViewBaseOptionsViewModel.Changed += OnRasterViewOptionChanged;
        }

        #endregion constructors

        #region private methods

        /// <summary>
        /// Called when the Raster view option is changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs{ViewOptionProperties}" /> instance containing the event data.</param>
        private void OnRasterViewOptionChanged(object sender, EventArgs<JacquardViewOptionProperties> e)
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
            // Unsubscribing before base cleanup means later option changes no longer call into
            // this view model.
            VmfRasterViewBaseOptionsViewModel.Changed -= OnRasterViewOptionChanged;
            base.Cleanup();
        }

        public override void LoadOptions()
        {
            IRasterImage rasterImage = RasterViewViewModel.RasterImage;
            // Nothing is loaded without an image, and the exit precedes BeginInit so the init
            // calls stay paired.
            if (rasterImage == null) return;

            rasterImage.BeginInit();

            LoadGridOptions();
            LoadToolTipOptions();
            LoadDisplayParameterOptions();

            // After grid, tooltip and display parameter options, each jacquard enum value is
            // pushed once inside the init bracket.
            foreach (JacquardViewOptionProperties property in Enum.GetValues(typeof(JacquardViewOptionProperties)))
            {
                UpdateProperty(property);
            }

            rasterImage.EndInit();
        }

        /// <summary>
        /// Save, Load and Reset call SetJacquardOptionDefault, UseJacquardOptionDefault and
        /// ResetJacquardOptionDefault with the options object.
        /// </summary>
        protected override void OnSaveUserViewSettingsCommandExecute()
        {
            OptionManagementViewModel.DefaultViewSettingsViewModel.SetJacquardOptionDefault(VmfRasterViewBaseOptionsViewModel);
        }

        protected override void OnLoadUserViewSettingsCommandExecute()
        {
            OptionManagementViewModel.DefaultViewSettingsViewModel.UseJacquardOptionDefault(VmfRasterViewBaseOptionsViewModel);
        }

        protected override void OnResetUserViewSettingsCommandExecute()
        {
            OptionManagementViewModel.DefaultViewSettingsViewModel.ResetJacquardOptionDefault(VmfRasterViewBaseOptionsViewModel);
        }

        #endregion public methods

        private void UpdateProperty(JacquardViewOptionProperties property)
        {
            // The value is matched to the base enum by name. A match is forwarded, and a jacquard
            // value with no base counterpart changes nothing here.
            if (Enum.TryParse(property.ToString(), out RasterViewBaseOptionProperties rasterImageProperty))
            {
                UpdateBaseProperty(rasterImageProperty);
            }
        }
    }
}
