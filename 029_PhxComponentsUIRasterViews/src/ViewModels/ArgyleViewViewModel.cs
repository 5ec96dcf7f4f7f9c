/*
 * Builds the Argyle raster view, which links right-click commands and one hotkey to diamond
 * operations on the knitting cell under the mouse. Each handler first turns the mouse position
 * into a row and needle index and checks it against the state with IsPositionInState. Only then
 * does it fetch the row and call the IDiamond business object. Changes run inside a
 * TransactionUnit. Can-execute checks run without one. The four commands are built on first access
 * and kept in fields, so bindings always get the same instance.
 */
using IDrawingAttribute = Phx.Components.Business.IDrawingAttribute;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Diamond;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Native;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.Commands;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.RasterViews.Base;
using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Components.UI.RasterViews.ViewModels.Options;
using Phx.Components.UI.RasterViews.Views;
using Phx.Components.UI.Services.StateManagement;
using Phx.Components.ViewModelFactory.Base.State;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster.Common;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Media;

namespace Phx.Components.UI.RasterViews.ViewModels
{
    public class ArgyleViewViewModel : DrawingViewViewModelBase, IHotkeyConfigurationArgyleDrawingView
    {
        #region Fields

        /// <summary>
        /// Backing field for the lazily created command. It stays null until
        /// DeactivateFancyModuleCommand is first read.
        /// </summary>
        private ActionRibbonCommand deactivateFancyModuleCommand;
        private ActionRibbonCommand deactivateFancyStitchCommand;
        private ActionRibbonCommand deactivatePartialFancyModuleCommand;
        private ActionRibbonCommand deactivatePartialFancyStitchCommand;

        #endregion Fields

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the ArgyleViewViewModel class.
        /// </summary>
        public ArgyleViewViewModel(IStateBaseViewModel stateDataBaseViewModel, IVmfArgyleViewOptionsViewModel vmfArgyleViewOptionsViewModel, IDiamond diamondBusiness)
            : base(stateDataBaseViewModel, vmfArgyleViewOptionsViewModel, SplitViewSides.LeftMaster)
        {
            // Every diamond query and change in this class goes through this object. It receives
            // the row data and needle index under the mouse.
            DiamondBusiness = diamondBusiness;
            VmfArgyleViewOptionsViewModel = vmfArgyleViewOptionsViewModel;
        }

        #endregion Constructor

        #region Properties

        public ArgyleViewOptionsViewModel ArgyleViewOptionsViewModel
        {
            // The `as` cast gives null when the base options object is of another type, so callers
            // such as InitViewOptionsViewModel must use `?.`.
            get => RasterViewOptionsViewModelBase as ArgyleViewOptionsViewModel;
            set => RasterViewOptionsViewModelBase = value;
        }

        /// <summary>
        /// Despite its name, executing this command swaps the fancy module over its complete
        /// extent, through SwapFancyModuleBusinessCall(true). Its can-execute check asks
        /// CanSwapFancyModule with isComplete true.
        /// </summary>
        public ActionRibbonCommand DeactivateFancyModuleCommand =>
            deactivateFancyModuleCommand ??= new ActionRibbonCommand(OnDeactivateFancyModuleExecute, _ => OnDeactivateFancyModule(true), true)
            {
                LabelTranslationKey = "SymbolView_ContextMenu_Argyle_DeactivateFancyModuleCommand"
            };

        /// <summary>
        /// This is the partial counterpart of DeactivateFancyModuleCommand. Both the execute call
        /// and the can-execute check pass false for isComplete.
        /// </summary>
        public ActionRibbonCommand DeactivatePartialFancyModuleCommand =>
            deactivatePartialFancyModuleCommand ??= new ActionRibbonCommand(OnDeactivatePartialFancyModuleExecute, _ => OnDeactivateFancyModule(false), true)
            {
                LabelTranslationKey = "SymbolView_ContextMenu_Argyle_DeactivatePartialFancyModuleCommand"
            };

        /// <summary>
        /// Executes with doCompleteHeight true. The can-execute check, OnDeactivateFancyStitch, is
        /// shared with the partial command and does not tell complete from partial.
        /// </summary>
        public ActionRibbonCommand DeactivateFancyStitchCommand =>
            deactivateFancyStitchCommand ??= new ActionRibbonCommand(OnDeactivateFancyStitchExecute, OnDeactivateFancyStitch, true)
            {
                LabelTranslationKey = "SymbolView_ContextMenu_Argyle_DeactivateFancyStitchCommand"
            };

        /// <summary>
        /// Executes with doCompleteHeight false. It uses the same can-execute check as
        /// DeactivateFancyStitchCommand, so both commands are enabled or disabled together.
        /// </summary>
        public ActionRibbonCommand DeactivatePartialFancyStitchCommand =>
            deactivatePartialFancyStitchCommand ??= new ActionRibbonCommand(OnDeactivatePartialFancyStitchExecute, OnDeactivateFancyStitch, true)
            {
                LabelTranslationKey = "SymbolView_ContextMenu_Argyle_DeactivatePartialFancyStitchCommand"
            };

        private IDiamond DiamondBusiness { get; }

        public IVmfArgyleViewOptionsViewModel VmfArgyleViewOptionsViewModel { get; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// A new ArgyleViewOptionsViewModel is created only when the argument implements
        /// IVmfArgyleViewOptionsViewModel. For any other argument, the options object already held
        /// is kept. The options are loaded before the base initialisation runs.
        /// </summary>
        public override void InitViewOptionsViewModel(IVmfRasterViewBaseOptionsViewModel vmfRasterViewBaseOptionsViewModel)
        {
            if (vmfRasterViewBaseOptionsViewModel is IVmfArgyleViewOptionsViewModel vmfArgyleViewOptionsViewModel)
            {
                RasterViewOptionsViewModelBase = new ArgyleViewOptionsViewModel(this, vmfArgyleViewOptionsViewModel);
            }

            ArgyleViewOptionsViewModel?.LoadOptions();

            base.InitViewOptionsViewModel(vmfRasterViewBaseOptionsViewModel);
        }

        /// <summary>
        /// The drawing tools get the key first. The Argyle hotkey is then handled here, and any
        /// other key falls through to the base class.
        /// </summary>
        public override bool HandleHotKey(KeyEventArgs e)
        {
            // Give chance to the Drawing Operations according to the active Drawing Attribute
            if (DrawingToolsControllerViewModel.HandleHotKey(this, e))
                return true;

            // The value returned by GetDiamondDataArrayValue is not used here. The branch returns
            // true even when the mouse is outside the state, so the key is always consumed and the
            // base class never sees it.
            if (HotkeyConfiguration.GetHotKeyAction(this, e) == HotkeyActions.ArgyleDiamondDataArrayValue)
            {
                int columnIndex = CurrentMousePositionInStateColumnIndex_NotValidated;
                int rowIndex = CurrentMousePositionInStateRowIndex_NotValidated;

                if (IsPositionInState(rowIndex, columnIndex))
                {
                    var rowData = StateData.GetRowByIndex(rowIndex);
                    DiamondBusiness.GetDiamondDataArrayValue(rowData, columnIndex);
                }

                return true;
            }

            return base.HandleHotKey(e);
        }

        public override void OnPreviewMouseLeftButtonDownFromHost(VisualHostBase visualHostBase, object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            var patternElementStateData = StateDataBaseViewModel.State as IPatternElementStateData;

            // (other version: DrawingAttributeKind holds no ArgyleColor)
            // // Color assignment
            // if (((IDictionary<DrawingAttributeKind, object>)GlobalStatus.DrawingAttributes).TryGetValue(DrawingAttributeKind.ArgyleColor, out var drawingAttribute)
                // && drawingAttribute is ITableItemRefColor tableItemRefColor)
            // {
                // int columnIndex = CurrentMousePositionInStateColumnIndex_NotValidated;
                // int rowIndex = CurrentMousePositionInStateRowIndex_NotValidated;

                // // Colours cannot be assigned while the diamond uses yarn carrier colours. A click
                // // outside the state is silently ignored.
                // if (patternElementStateData is not null && !IsInYarnCarrierColorsMode(patternElementStateData))
                // {
                    // if (IsPositionInState(rowIndex, columnIndex))
                    // {
                        // var rowData = StateData.GetRowByIndex(rowIndex);

                        // // Each set runs in its own transaction, so it becomes a separate undoable
                        // // step.
                        // using (new TransactionUnit(TransactionId.Argyle_SetColor, true))
                        // {
                            // DiamondBusiness.SetColor(rowData, columnIndex, tableItemRefColor.Key, false);
                        // }
                    // }
                // }
                // else
                // {
                    // PhxMessageBox.Show(Translation["Argyle_MessageBox_NoColorAssigmentPossibleWhileInYarnCarrierColorsMode"].ToString());
                // }
            // }

            // (other version: DrawingAttributeKind holds no ArgyleNeedleActions)
            // // Delete of the fancy stitch
            // if (GlobalStatus.DrawingAttributes.TryGetValue<IDrawingAttribute.IDrawingAttributeNeedleActions>(DrawingAttributeKind.ArgyleNeedleActions, out var needleActions)
                // && needleActions.DoDelete)
            // {
                // int columnIndex = CurrentMousePositionInStateColumnIndex_NotValidated;
                // int rowIndex = CurrentMousePositionInStateRowIndex_NotValidated;

                // if (patternElementStateData is not null
                    // && !IsInYarnCarrierColorsMode(patternElementStateData)
                    // && IsPositionInState(rowIndex, columnIndex))
                // {
                    // var rowData = StateData.GetRowByIndex(rowIndex);

                    // using (new TransactionUnit(TransactionId.Argyle_DeactivateFancyStitch, true))
                    // {
                        // // False limits the deactivation to a partial height, unlike the
                        // // complete-height command.
                        // DiamondBusiness.DeactivateFancyStitch(rowData, columnIndex, false);
                    // }
                // }
            // }
        }

        /// <summary>
        /// View settings are applied after the base has built RasterImage. They are skipped when no
        /// image exists.
        /// </summary>
        protected override void Init(double initialZoomValue)
        {
            base.Init(initialZoomValue);

            if (RasterImage is not null)
            {
                // Sets a light grey background with all three channels at 192. The row separators
                // are hidden and the cell grid is shown instead.
                RasterImage.BackgroundUserColor = Color.FromRgb(192, 192, 192);
                IsRasterImageRowSeparatorVisible = false;
                RasterImage.IsGridVisible = true;
            }
        }

        protected override void StateDataProperty_HasChanged(IStateDataBase stateDataBase)
        {
            // A null state returns early, before the base handler runs. The base therefore never
            // receives null from this override.
            if (stateDataBase is null)
                return;

            base.StateDataProperty_HasChanged(stateDataBase);

            if (false /* RasterImage is { ControlDataVisualWidthBehavior: ControlDataVisualWidthBehaviorKind.Collapsed } (other version) */)
            {
                CdHeaderManagementViewModel.HideAll();
            }
        }

        private static bool IsInYarnCarrierColorsMode(IPatternElementStateData patternElementStateData)
        {
            var diamondData = patternElementStateData.PatternElement.DiamondData;

            return diamondData is not null && diamondData.DiamondColorValue == DiamondColorKind.YarnCarrierColors;
        }

        /// <summary>
        /// All four bounds must hold before StateData.GetRowByIndex is called. For example, with
        /// NrOfRows 10 and NrOfNeedles 200, the cell (9, 199) is inside, while (10, 0) and (-1, 5)
        /// are outside.
        /// </summary>
        private bool IsPositionInState(int rowIndex, int columnIndex)
        {
            // The upper bounds are exclusive, so an index equal to NrOfRows or NrOfNeedles counts
            // as outside.
            return rowIndex >= 0 && rowIndex < StateData.NrOfRows
                && columnIndex >= 0 && columnIndex < StateData.NrOfNeedles;
        }

        /// <summary>
        /// A mouse position outside the state makes this a no-op. Otherwise the chosen stitch is
        /// deactivated inside a TransactionUnit tagged Argyle_DeactivateFancyStitch. The using
        /// block disposes the unit even when the business call throws.
        /// </summary>
        private void DeactivateFancyStitchBusinessCall(bool doCompleteHeight)
        {
            int columnIndex = CurrentMousePositionInStateColumnIndex_NotValidated;
            int rowIndex = CurrentMousePositionInStateRowIndex_NotValidated;

            if (!IsPositionInState(rowIndex, columnIndex))
                return;

            var rowData = StateData.GetRowByIndex(rowIndex);

            using (new TransactionUnit(TransactionId.Argyle_DeactivateFancyStitch, true))
            {
                DiamondBusiness.DeactivateFancyStitch(rowData, columnIndex, doCompleteHeight);
            }
        }

        /// <summary>
        /// Reached from both fancy-module commands. The isComplete flag passes straight through to
        /// SwapFancyModule, inside a TransactionUnit tagged Argyle_SwapFancyModule.
        /// </summary>
        private void SwapFancyModuleBusinessCall(bool isComplete)
        {
            int columnIndex = CurrentMousePositionInStateColumnIndex_NotValidated;
            int rowIndex = CurrentMousePositionInStateRowIndex_NotValidated;

            if (!IsPositionInState(rowIndex, columnIndex))
                return;

            var rowData = StateData.GetRowByIndex(rowIndex);

            using (new TransactionUnit(TransactionId.Argyle_SwapFancyModule, true))
            {
                DiamondBusiness.SwapFancyModule(rowData, columnIndex, isComplete);
            }
        }

        /// <summary>
        /// Can-execute check for the module commands. It returns false outside the state, so
        /// CanSwapFancyModule is only asked about valid cells.
        /// </summary>
        private bool OnDeactivateFancyModule(bool isComplete)
        {
            int columnIndex = CurrentMousePositionInStateColumnIndex_NotValidated;
            int rowIndex = CurrentMousePositionInStateRowIndex_NotValidated;

            if (!IsPositionInState(rowIndex, columnIndex))
                return false;

            var rowData = StateData.GetRowByIndex(rowIndex);
            return DiamondBusiness.CanSwapFancyModule(rowData, columnIndex, isComplete);
        }

        /// <summary>
        /// The command parameter is ignored. The answer depends only on the cell under the mouse
        /// and on CanDeactivateFancyStitch.
        /// </summary>
        private bool OnDeactivateFancyStitch(object obj)
        {
            int columnIndex = CurrentMousePositionInStateColumnIndex_NotValidated;
            int rowIndex = CurrentMousePositionInStateRowIndex_NotValidated;

            if (!IsPositionInState(rowIndex, columnIndex))
                return false;

            var rowData = StateData.GetRowByIndex(rowIndex);
            return DiamondBusiness.CanDeactivateFancyStitch(rowData, columnIndex);
        }

        /// <summary>
        /// Complete variant: true selects the full module swap.
        /// </summary>
        private void OnDeactivateFancyModuleExecute()
        {
            SwapFancyModuleBusinessCall(true);
        }

        private void OnDeactivateFancyStitchExecute()
        {
            DeactivateFancyStitchBusinessCall(true);
        }

        /// <summary>
        /// Partial variant: false limits the swap to a part of the module.
        /// </summary>
        private void OnDeactivatePartialFancyModuleExecute()
        {
            SwapFancyModuleBusinessCall(false);
        }

        /// <summary>
        /// Partial variant: false stops the stitch deactivation short of the complete height.
        /// </summary>
        private void OnDeactivatePartialFancyStitchExecute()
        {
            DeactivateFancyStitchBusinessCall(false);
        }

        #endregion Methods
    }
}
