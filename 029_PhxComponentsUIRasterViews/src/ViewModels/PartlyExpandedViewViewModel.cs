using System.Windows.Input;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Native;
using Phx.Components.UI.RasterViews.Common.Init;
using Phx.Components.UI.RasterViews.ViewModels.Options;
using Phx.Components.ViewModelFactory.Base.State;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster.Common;
using Phx.Translation;

namespace Phx.Components.UI.RasterViews.ViewModels
{
    /// <summary>
    /// <see cref="PatternViewViewModel"/> for partly expanded.
    /// </summary>
    public class PartlyExpandedViewViewModel : PatternViewViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Phx.Components.UI.RasterViews.ViewModels.PartlyExpandedViewViewModel"/> class.
        /// </summary>
        /// <param name="expandedStateViewModel">The partly expanded state view model.</param>
        /// <param name="rasterViewBaseOptionViewModel">The raster view base option view model.</param>
        /// <param name="splitViewSide">The side of the left or right split view.</param>
        public PartlyExpandedViewViewModel(IExpandedStateViewModel expandedStateViewModel, IVmfPartlyExpandedViewOptionsViewModel rasterViewBaseOptionViewModel, SplitViewSides splitViewSide = SplitViewSides.LeftMaster)
            : base(expandedStateViewModel, rasterViewBaseOptionViewModel, splitViewSide)
        {
            // show row separator by default
            this.IsRasterImageRowSeparatorVisible = true;
        }

        #region Properties

        /// <summary>
        /// Whether SelectCutToCopyCommand can be executed.
        /// </summary>
        /// <remarks>Automatically called in command's ExecuteDelegate</remarks>
        /// <returns><c>true</c> if SelectCutToCopyCommand can be executed.</returns>
        public override bool CanCutSelectionInStateData => false;

        /// <summary>
        /// Gets the PartlyExpandedStateData.
        /// </summary>
        /// <value>
        /// The PartlyExpandedStateData.
        /// </value>
        public IExpandedStateData ExpandedStateData => (IExpandedStateData)this.StateData;

        /// <summary>
        /// Gets the PartlyExpandedStateViewModel (overriden, to make table literals bindable).
        /// </summary>
        /// <value>
        /// The PartlyExpandedStateViewModel.
        /// </value>
        public IExpandedStateViewModel ExpandedStateViewModel => this.StateDataBaseViewModel as IExpandedStateViewModel;

        /// <summary>
        /// Gets or sets the partly expanded view options view model.
        /// </summary>
        /// <value>
        /// The partly expanded view options view model.
        /// </value>
        public PartlyExpandedViewOptionsViewModel PartlyExpandedViewOptionsViewModel
        {
            // Yields null until InitViewOptionsViewModel has set options of this exact type.
            get => this.RasterViewOptionsViewModelBase as PartlyExpandedViewOptionsViewModel;

            set => this.RasterViewOptionsViewModelBase = value;
        }

        /// <summary>
        /// Gets or sets the PartlyExpandedViewViewModel for the right view e.g. SplitView.
        /// </summary>
        public PartlyExpandedViewViewModel PartlyExpandedViewViewModel_Right
        {
            get => this.PatternViewViewModel_Right as PartlyExpandedViewViewModel;

            set => this.PatternViewViewModel_Right = value;
        }

        /// <summary>
        /// Gets the vmf raster view options base view model.
        /// </summary>
        /// <value>
        /// The vmf raster view options base view model.
        /// </value>
        public IVmfPartlyExpandedViewOptionsViewModel VmfRasterViewOptionsBaseViewModel => base.VmfRasterViewOptionsBaseViewModel as IVmfPartlyExpandedViewOptionsViewModel;
        #endregion

        #region Methods

        #region Public methods
        /// <summary>
        /// Cuts the selection to clipboard.
        /// </summary>
        public override void CutSelectionToClipboard()
        {
            // show message
            this.ErrorMessage = TranslationManager.Translation["DrawingAttributeValidator_Expanded_Readonly"].ToString();
        }

        /// <summary>
        /// Handles the hot key event based on the provided KeyEventArgs.
        /// </summary>
        /// <param name="e">The KeyEventArgs object representing the key event.</param>
        /// <returns>A boolean value indicating whether the key event was handled.</returns>
        public override bool HandleHotKey(KeyEventArgs e)
        {
            // Only Ctrl+X and Ctrl+B are handled here; every other key goes on to the base
            // handling.
            switch (HotkeyConfiguration.GetHotKeyAction(this, e))
            {
                // The view is read-only, so cutting only shows the read-only message and still
                // counts as handled.
                case HotkeyActions.Ctrl_X:
                    {
                        // show info message: readonly in expanded
                        this.ErrorMessage = TranslationManager.Translation["DrawingAttributeValidator_Expanded_Readonly"].ToString();
                        return true;
                    }

                // Ctrl+B toggles only the raster form symbols here, unlike the pattern element
                // view, which also toggles border colours.
                case HotkeyActions.Ctrl_B:
                    {
                        // show hide borderlines
                        this.PartlyExpandedViewOptionsViewModel.VmfRasterViewBaseOptionsViewModel.ShowRasterformSymbols = !this.PartlyExpandedViewOptionsViewModel.VmfRasterViewBaseOptionsViewModel.ShowRasterformSymbols;
                        return true;
                    }
            }

            return base.HandleHotKey(e);
        }

        /// <summary>
        /// Handles the view options init for child views by the current view options.
        /// </summary>
        /// <param name="vmfRasterViewBaseOptionsViewModel">The vmf raster view options base view model.</param>
        public override void InitViewOptionsViewModel(IVmfRasterViewBaseOptionsViewModel vmfRasterViewBaseOptionsViewModel)
        {
            if (vmfRasterViewBaseOptionsViewModel is IVmfPartlyExpandedViewOptionsViewModel vmfPartlyExpandedViewOptionsViewModel)
            {
                // Options of another interface type are not wrapped, so
                // PartlyExpandedViewOptionsViewModel keeps its previous value.
                this.PartlyExpandedViewOptionsViewModel = new PartlyExpandedViewOptionsViewModel(this, vmfPartlyExpandedViewOptionsViewModel);
            }

            base.InitViewOptionsViewModel(vmfRasterViewBaseOptionsViewModel);
        }

        /// <summary>
        /// Calculates the native value zoom based on the size of the patternData and the current window dimensions
        /// and calls the native zoom and zoom to selection and scroll to selection accordingly.
        /// </summary>
        /// <param name="srcZoomValue">Out of the current zoom value.</param>
        /// <param name="kvZoomValue">The KNITCAD value to display.</param>
        public override void SetRasterImageZoom(out double srcZoomValue, int kvZoomValue)
        {
            // The warp bar fit runs after the base zoom, since it depends on the zoom just
            // applied.
            base.SetRasterImageZoom(out srcZoomValue, kvZoomValue);

            var partlyExpandedViewOptionsViewModel = this.PartlyExpandedViewOptionsViewModel;
            if (partlyExpandedViewOptionsViewModel != null && partlyExpandedViewOptionsViewModel.VmfRasterViewBaseOptionsViewModel.ShowWarpNeedleBar)
            {
                this.FitWarpRearBarHeight();
            }
        }
        #endregion

        #region Protected methods

        /// <summary>
        /// Creates the partly expanded view view model for the right side of the split view.
        /// </summary>
        protected internal override void CreatePatternViewModel_Right()
        {
            // The right split side shares this view's state view model and options; only the side
            // differs.
            this.PartlyExpandedViewViewModel_Right = new PartlyExpandedViewViewModel(this.ExpandedStateViewModel, this.VmfRasterViewOptionsBaseViewModel, SplitViewSides.Right);
        }
        #endregion

        #endregion
    }
}
