using System.Windows;
using System.Windows.Input;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.RasterViews.ViewModels.Options;
using Phx.Components.ViewModelFactory.Base.State;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster.Common;
using Phx.Globalization.InternalResource;
using Phx.Translation;

namespace Phx.Components.UI.RasterViews.ViewModels
{
    /// <summary>
    /// <see cref="PatternElementViewViewModelBase"/> for pattern element view and base for kw-pattern element view.
    /// </summary>
    /// <seealso cref="Phx.Components.UI.RasterViews.ViewModels.PatternElementViewViewModelBase" />
    /// <seealso cref="Phx.Components.UI.RasterViews.ViewModels.IHotkeyConfigurationDrawingView" />
    public class PatternElementViewViewModel : PatternElementViewViewModelBase, IHotkeyConfigurationDrawingView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Phx.Components.UI.RasterViews.ViewModels.PatternElementViewViewModel" /> class.
        /// </summary>
        /// <param name="patternElementStateDataViewModel">The patternElement state data view model.</param>
        /// <param name="vmfPatternElementViewBaseOptionViewModel">The PatternElementViewview base option view model.</param>
        public PatternElementViewViewModel(IPatternElementStateViewModel patternElementStateDataViewModel, IVmfPatternElementViewOptionsViewModel vmfPatternElementViewBaseOptionViewModel)
            : base(patternElementStateDataViewModel, vmfPatternElementViewBaseOptionViewModel)
        {
        }

        #region Properties

        /// <summary>
        /// Gets the create pattern element from selection command.
        /// </summary>
        /// <value>
        /// The create pattern element from selection command.
        /// </value>
        public ActionRibbonCommand CreateAndLocalizePatternElementFromSelectionCommand
        {
            get
            {
                // A new command instance is built on every get, so bindings reading this property
                // hold separate instances.
                var actionRibbonCommand = new ActionRibbonCommand(
                    this.OnCreateAndLocalizePatternElementFromSelectionExecute,
                    _ => this.CanCreateAndLocalizePatternElementFromSelection(),
                    true)
                {
                    LabelTranslationKey = "SymbolView_ContextMenu_CreatePatternElementFromSelection",
                    ScreenTipDescriptionTranslationKey = "CreatePatternElementFromSelectionCommand_Description",
                    ScreenTipHeaderTranslationKey = "CreatePatternElementFromSelectionCommand_Header",
                    ImageSourceLargeKey = "CreatePatternElementFromSelection16",
                    ImageSourceSmallKey = "CreatePatternElementFromSelection16",
                };

                return actionRibbonCommand;
            }
        }

        /// <summary>
        /// Gets or sets the options for PatternElementView.
        /// </summary>
        /// <value>
        /// The options for PatternElementView.
        /// </value>
        public PatternElementViewOptionsViewModel PatternElementViewOptionsViewModel
        {
            get => this.RasterViewOptionsViewModelBase as PatternElementViewOptionsViewModel;

            set => this.RasterViewOptionsViewModelBase = value;
        }

        /// <summary>
        /// Gets the vmf raster view options base view model.
        /// </summary>
        /// <value>
        /// The vmf raster view options base view model.
        /// </value>
        public IVmfPatternElementViewOptionsViewModel VmfRasterViewOptionsBaseViewModel => (IVmfPatternElementViewOptionsViewModel)base.VmfRasterViewOptionsBaseViewModel;
        #endregion

        #region Methods
        #region Public methods

        /// <summary>
        /// Handles the hot key event based on the provided KeyEventArgs.
        /// </summary>
        /// <param name="e">The KeyEventArgs object representing the key event.</param>
        /// <returns>A boolean value indicating whether the key event was handled.</returns>
        public override bool HandleHotKey(KeyEventArgs e)
        {
            switch (HotkeyConfiguration.GetHotKeyAction(this, e))
            {
                // Ctrl+B flips border colours and then forces symbols to the same value, so both
                // stay in sync even if they differed before.
                case HotkeyActions.Ctrl_B:
                    {
                        // show hide rasterform
                        this.PatternElementViewOptionsViewModel.VmfRasterViewBaseOptionsViewModel.ShowRasterformBorderColors = !this.PatternElementViewOptionsViewModel.VmfRasterViewBaseOptionsViewModel.ShowRasterformBorderColors;
                        this.PatternElementViewOptionsViewModel.VmfRasterViewBaseOptionsViewModel.ShowRasterformSymbols = this.PatternElementViewOptionsViewModel.VmfRasterViewBaseOptionsViewModel.ShowRasterformBorderColors;
                        return true;
                    }

                // Ctrl+Shift+F12 flips only the knitting element border option.
                case HotkeyActions.Ctrl_Shift_F12:
                    {
                        // show hide Shadows
                        this.PatternElementViewOptionsViewModel.VmfRasterViewBaseOptionsViewModel.ShowKnittingElementBorder = !this.PatternElementViewOptionsViewModel.VmfRasterViewBaseOptionsViewModel.ShowKnittingElementBorder;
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
            if (vmfRasterViewBaseOptionsViewModel is IVmfPatternElementViewOptionsViewModel vmfPatternElementViewOptionsViewModel)
            {
                // Wrapped only when the options match this view's interface; the base init runs in
                // every case.
                this.PatternElementViewOptionsViewModel = new PatternElementViewOptionsViewModel(this, vmfPatternElementViewOptionsViewModel);
            }

            base.InitViewOptionsViewModel(vmfRasterViewBaseOptionsViewModel);
        }
        #endregion
        #endregion
    
        /// <summary>
        /// The create pattern element from selection command (written from its command): makes the
        /// element from the selection, localizes and opens it.
        /// </summary>
        private void OnCreateAndLocalizePatternElementFromSelectionExecute()
        {
            this.CreateAndLocalizePatternElementFromSelection();
        }
    }

}
