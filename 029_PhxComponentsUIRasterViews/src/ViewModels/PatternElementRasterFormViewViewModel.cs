using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Native;
using Phx.Components.UI.RasterViews.Common.Init;
using Phx.Components.UI.RasterViews.ViewModels.Options;
using Phx.Components.ViewModelFactory.Base.State;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster.Common;

namespace Phx.Components.UI.RasterViews.ViewModels
{
    /// <summary>
    /// <see cref="PatternElementViewViewModelBasest"/> WITHOUT drawing attribute allowed (see MainWindowViewModel.RasterFormViewMouseClickCommand)
    /// _PatternElementViewRasterFormPositionBothTemplate.xaml
    /// see GlobalStatus.DrawingAttributes.CheckIfAttributesAllowedInView.
    /// </summary>
    /// <seealso cref="Phx.Components.UI.RasterViews.ViewModels.PatternElementViewViewModelBasest" />
    /// <seealso cref="Phx.Components.UI.RasterViews.ViewModels.IHotkeyConfigurationDrawingView" />
    public class PatternElementRasterFormViewViewModel : PatternElementViewViewModelBasest, IHotkeyConfigurationDrawingView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Phx.Components.UI.RasterViews.ViewModels.PatternElementRasterFormViewViewModel" /> class.
        /// </summary>
        /// <param name="patternElementStateDataViewModel">The patternElement state data view model.</param>
        /// <param name="vmfRasterViewBaseOptionsViewModel">The vmf raster view options base view model.</param>
        public PatternElementRasterFormViewViewModel(IPatternElementStateViewModel patternElementStateDataViewModel, IVmfPatternElementRasterformViewOptionsViewModel vmfRasterViewBaseOptionsViewModel)
            : base(patternElementStateDataViewModel, vmfRasterViewBaseOptionsViewModel)
        {
        }

        #region Properties

        /// <summary>
        /// Gets the vmf raster view options base view model.
        /// </summary>
        /// <value>
        /// The vmf raster view options base view model.
        /// </value>
        public IVmfPatternElementRasterformViewOptionsViewModel VmfRasterViewOptionsBaseViewModel => (IVmfPatternElementRasterformViewOptionsViewModel)base.VmfRasterViewOptionsBaseViewModel;

        /// <summary>
        /// Gets or sets the options for PatternElement RasterformView (see _VmfPatternElementRasterformViewOptionsViewModelTemplate.xaml).
        /// </summary>
        /// <value>
        /// The options for PatternElement RasterformView (see _VmfPatternElementRasterformViewOptionsViewModelTemplate.xaml).
        /// </value>
        public PatternElementRasterformViewOptionsViewModel PatternElementRasterformViewOptionsViewModel
        {
            get => this.RasterViewOptionsViewModelBase as PatternElementRasterformViewOptionsViewModel;

            set => this.RasterViewOptionsViewModelBase = value;
        }
        #endregion

        #region Methods
        #region Public methods

        /// <summary>
        /// Handles the view options init for child views by the current view options.
        /// </summary>
        /// <param name="vmfRasterViewBaseOptionsViewModel">The vmf raster view base options view model.</param>
        public override void InitViewOptionsViewModel(IVmfRasterViewBaseOptionsViewModel vmfRasterViewBaseOptionsViewModel)
        {
            // Options of another interface type leave the current wrapper unchanged and go to the
            // base only.
            if (vmfRasterViewBaseOptionsViewModel is IVmfPatternElementRasterformViewOptionsViewModel vmfPatternElementRasterformViewOptionsViewModel)
            {
                this.PatternElementRasterformViewOptionsViewModel = new PatternElementRasterformViewOptionsViewModel(this, vmfPatternElementRasterformViewOptionsViewModel);
            }

            base.InitViewOptionsViewModel(vmfRasterViewBaseOptionsViewModel);
        }
        #endregion
        #endregion
    }
}
