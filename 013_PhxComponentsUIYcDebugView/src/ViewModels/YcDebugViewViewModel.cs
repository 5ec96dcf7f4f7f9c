/*
 * Coordinates the debug view. It builds the rendering, transformation, mouse, drop and option
 * helpers, each given this view model, and resolves the pattern project and the order being shown.
 * It obtains the native view object through dependency injection and initializes it with the
 * assignment from the open parameter. Hotkeys map to zoom, scroll, rotation and tooltip actions on
 * those helpers, while commands toggle tooltip options and open the knit explorer for the module
 * under the mouse. Cleanup releases the highlight, the option popup, the DirectX wrapper and the
 * native object in that order.
 */
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Infrastructure.Logging;
using Phx.Components.Infrastructure.TranslationService;
using Phx.Components.Native;
using Phx.Components.Native.Types;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.RasterViews.ViewModels.ToolTips;
using Phx.Components.UI.VmControls.Common;
using Phx.Components.UI.VmControls.Common.MouseOverStateData;
using Phx.Components.UI.YcView.Common.Enums;
using Phx.Components.UI.YcDebugView.ViewModels.Options;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;
using Phx.Components.ViewModelFactory.Option.SymbolViewToolTip;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order;
using Phx.Components.ViewModelFactory.PatternProject.YarnCollection;
using Phx.DependencyInjection;

namespace Phx.Components.UI.YcDebugView.ViewModels
{
    /// <summary>
    /// Implements the YcDebugView view model.
    /// </summary>
    public class YcDebugViewViewModel : ViewModelBase, IHotkeyConfigurationYcView, IHotKeyMouseOverClient, IMouseOverStateDataDataSource
    {
        #region Fields

        /// <summary>
        /// Element currently drawn with a mouse-over highlight; it is changed only through
        /// HighlightedYarnElementViewModel so that the highlight flags stay consistent.
        /// </summary>
        private IYarnElementViewModel highlightedYarnElementViewModel;

        private bool isMouseOverViewArea;

        #endregion Fields

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="YcDebugViewViewModel"/> class.
        /// </summary>
        public YcDebugViewViewModel(OpenYcDebugViewParameter openYcViewParameter)
        {
            // The helpers are built first and receive this instance. OptionViewModel is created
            // before YcDebugViewCpp exists, which is why its constructor must not touch native
            // code.
            this.DirectXWrapper = new DirectXWrapperWriteableBitmap(this);
            this.TransformationHandler = new TransformationHandler(this);
            this.MouseHandler = new MouseHandler(this);
            this.DropHandler = new DropHandler(this);
            this.OptionViewModel = new OptionViewModel(this);
            this.PatternProjectDataViewModel = ViewModel.Factory.GetPatternProjectDataViewModel(openYcViewParameter.OrderData.PatternProject);
            // First throws InvalidOperationException when no order in the collection matches the
            // parameter's order data, so the order must belong to the project it references.
            this.OrderDataViewModel = this.PatternProjectDataViewModel.PatternCollectionViewModel.OrderCollection.First(itm => itm.OrderData == openYcViewParameter.OrderData);
            // This one state object later serves as the drawing state, the visual working state
            // and the mouse-over data source's state.
            this.StateData = this.OrderDataViewModel.RecolorSlimState;
            if (false /* this.StateData.PatternProject.ProjectKind == Data.PatternData.PatternProject.PatternProjectKind.PatternDesign (other version) */)
            {
                this.IsCpsDesignMode = true;
            }

            this.YcDebugViewCpp = DependencyInjectionFactory.GetInstance<IYcDebugViewCpp>();
            // When no native implementation can be resolved, a message box is shown and the rest
            // of the constructor is skipped. The mouse-over data, the tooltip and the commands
            // assigned below then remain null.
            if (this.YcDebugViewCpp == null)
            {
                MessageBox.Show("YcDebugViewCpp could not be created", "Dependency Injection Error", MessageBoxButton.OK);
                return;
            }

            // The native object is initialized before the mouse-over and tooltip view models that
            // read through this view model are created.
            this.YcDebugViewCpp.Init(openYcViewParameter.YcAssignment);
            this.MouseOverStateDataViewModel = new MouseOverStateDataViewModel(this);
            MouseOverToolTipViewModel = new NeedleDataToolTipViewModel(this.MouseOverStateDataViewModel);
            // Applies the currently selected tooltip configuration to the new tooltip.
            this.OptionViewModel.SetToolTipConfiguration(MouseOverToolTipViewModel);
            // The command is enabled only when OnShowModuleInKnitExplorerCanExecute finds a usable
            // module for the element under the mouse.
            ShowModuleInKnitExplorerCommand = new ActionRibbonCommand(OnShowModuleInKnitExplorerExecute, OnShowModuleInKnitExplorerCanExecute)
            {
                LabelTranslationKey = "SymbolView_ContextMenu_ShowKeInKnitExplorer",
                ImageSourceSmallKey = "KnittingElementExplorerIcon"
            };
            ForceRenderCommand = new ActionCommand(this.OnForceRenderCommandExecute);
            ResetRotationCommand = new ActionCommand(OnResetRotationCommandExecute);

            ShowTooltipNeedleDataCommand = new ActionRibbonCommand(OnShowTooltipNeedleDataExecute)
            {
                LabelTranslationKey = "SymbolView_ContextMenu_NeedleAreaShowNdTooltip",
                HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.S_ShowToolTip, typeof(IHotkeyConfigurationYcView))
            };

            ShowTooltipNeedleDataKePreviewCommand = new ActionRibbonCommand(OnShowTooltipNeedleDataKePreviewExecute)
            {
                LabelTranslationKey = "SymbolView_ContextMenu_NeedleAreaShowNdTooltipWithKePreview"

            };
        }

        public ActionRibbonCommand ShowTooltipNeedleDataCommand { get; }

        public ActionRibbonCommand ShowTooltipNeedleDataKePreviewCommand { get; }

        private void OnShowTooltipNeedleDataKePreviewExecute()
        {
            // Flips the knitting element preview flag on the shared tooltip options.
            this.OptionViewModel.GeneralOptionViewModel.SymbolViewToolTipOptionViewModel.IsKnittingElementPreviewActive = !this.OptionViewModel.GeneralOptionViewModel.SymbolViewToolTipOptionViewModel.IsKnittingElementPreviewActive;
        }

        private void OnShowTooltipNeedleDataExecute()
        {
            // Flips tooltip activity directly without touching the configuration type, unlike
            // SetToolTip.
            this.OptionViewModel.GeneralOptionViewModel.SymbolViewToolTipOptionViewModel.IsSymbolViewToolTipActive = !this.OptionViewModel.GeneralOptionViewModel.SymbolViewToolTipOptionViewModel.IsSymbolViewToolTipActive;
        }

        #endregion Constructor

        /// <summary>
        /// Determines whether is cps design mode.
        /// </summary>
        public bool IsCpsDesignMode { get; set; }

        /// <summary>
        /// Gets the reset rotation command.
        /// </summary>
        public ActionCommand ResetRotationCommand { get; }

        /// <summary>
        /// Gets the fabric view options.
        /// </summary>
        public OptionViewModel OptionViewModel { get; }

        /// <summary>
        /// Gets the force render command.
        /// </summary>
        public ActionCommand ForceRenderCommand { get; }

        /// <summary>
        /// Gets or sets the fabric view cpp.
        /// </summary>
        public IYcDebugViewCpp YcDebugViewCpp { get; set; }

        /// <summary>
        /// Gets the transformation handler.
        /// </summary>
        public TransformationHandler TransformationHandler { get; }

        /// <summary>
        /// Gets the direct x wrapper.
        /// </summary>
        public DirectXWrapperBase DirectXWrapper { get; }

        /// <summary>
        /// Gets the mouse handler.
        /// </summary>
        public MouseHandler MouseHandler { get; }

        /// <summary>
        /// Gets the drop handler.
        /// </summary>
        public DropHandler DropHandler { get; }

        /// <summary>
        /// Determines whether is mouse over view area.
        /// </summary>
        public bool IsMouseOverViewArea
        {
            get => this.isMouseOverViewArea;
            set
            {
                if (IsMouseOverViewArea != value)
                {
                    this.isMouseOverViewArea = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Directxes the is started.
        /// </summary>
        public void DirectXIsStarted()
        {
            // Setting the color mode goes through the OptionViewModel setter, so if it differs
            // from the current mode the display parameter is sent and the view is invalidated.
            // Test values are loaded afterwards, once native rendering is running.
            this.OptionViewModel.ColorMode = ColorModeCpp.Pattern;
            this.OptionViewModel.ViewIsReady();
        }

        /// <summary>
        /// Zoom, small-scroll and tooltip hotkeys return true at once. Back rotation, jumps to a
        /// scroll edge and large scrolls break out of the switch instead, so they still return the
        /// result of the base handler, as any unmapped action does.
        /// </summary>
        public override bool HandleHotKey(KeyEventArgs e)
        {
            switch (HotkeyConfiguration.GetHotKeyAction(this, e))
            {
                case HotkeyActions.S_ZoomInByMouse:
                    // One step in for zoom-in, and one step out, -1, for zoom-out.
                    this.MouseHandler.ZoomByWheel(1);
                    return true;
                   
                case HotkeyActions.S_ZoomOutByMouse:
                    this.MouseHandler.ZoomByWheel(-1);
                    return true;
                   
                case HotkeyActions.S_TurnBack:
                    this.TransformationHandler.RotateToRotationState(RotationState.Back);
                    break;
                case HotkeyActions.V_ScrollToBottom:
                    // Jumping to an edge assigns the range limit directly to the scroll value.
                    this.TransformationHandler.ScrollValueY = this.TransformationHandler.MaxScrollRangeY;
                    break;
                case HotkeyActions.V_ScrollToTop:
                    this.TransformationHandler.ScrollValueY = this.TransformationHandler.MinScrollRangeY;
                    break;
                case HotkeyActions.V_ScrollToLeftSide:
                    this.TransformationHandler.ScrollValueX = this.TransformationHandler.MinScrollRangeX;
                    break;
                case HotkeyActions.V_ScrollToRightSide:
                    this.TransformationHandler.ScrollValueX = this.TransformationHandler.MaxScrollRangeX;
                    break;
                case HotkeyActions.V_ScrollRight:
                    this.TransformationHandler.SmallScrollToDirection(Components.UI.YcView.ViewModels.Direction.Left);
                    return true;
                  
                case HotkeyActions.V_ScrollDown:
                    this.TransformationHandler.SmallScrollToDirection(Components.UI.YcView.ViewModels.Direction.Down);
                    return true;
                  
                case HotkeyActions.V_ScrollLeft:
                    this.TransformationHandler.SmallScrollToDirection(Components.UI.YcView.ViewModels.Direction.Right);
                    return true;
                  
                case HotkeyActions.V_ScrollUp:
                    this.TransformationHandler.SmallScrollToDirection(Components.UI.YcView.ViewModels.Direction.Up);
                    return true;
                   
                case HotkeyActions.V_ScrollRightWithFactor:
                    this.TransformationHandler.LargeScrollToDirection(Components.UI.YcView.ViewModels.Direction.Left);
                    break;
                case HotkeyActions.V_ScrollUpWithFactor:
                    this.TransformationHandler.LargeScrollToDirection(Components.UI.YcView.ViewModels.Direction.Up);
                    break;
                case HotkeyActions.V_ScrollDownWithFactor:
                    this.TransformationHandler.LargeScrollToDirection(Components.UI.YcView.ViewModels.Direction.Down);
                    break;
                case HotkeyActions.V_ScrollLeftWithFactor:
                    this.TransformationHandler.LargeScrollToDirection(Components.UI.YcView.ViewModels.Direction.Right);
                    break;
                // The three tooltip hotkeys select the Comma, Minus and Dot configurations;
                // SetToolTip decides whether each press switches, activates or deactivates.
                case HotkeyActions.S_ToolTip_NEEDLE_1:
                    SetToolTip(ToolTipConfigurationType.Comma);
                    return true;
                    
                case HotkeyActions.S_ToolTip_NEEDLE_2:
                    SetToolTip(ToolTipConfigurationType.Minus);
                    return true;
                    
                case HotkeyActions.S_ShowToolTip:
                    SetToolTip(ToolTipConfigurationType.Dot);
                    return true;
                    
            }

            return base.HandleHotKey(e);
        }

        /// <summary>
        /// Toggles the tooltip per type. Example: with the tooltip active on Dot, the Comma key
        /// switches it to Comma and keeps it active, and a second Comma press turns it off. With
        /// the tooltip off, the Minus key sets Minus and then activates it.
        /// </summary>
        private void SetToolTip(ToolTipConfigurationType type)
        {
            var generalOptionViewModel = this.OptionViewModel.GeneralOptionViewModel.SymbolViewToolTipOptionViewModel;
            if (generalOptionViewModel.IsSymbolViewToolTipActive)
            {
                if (generalOptionViewModel.CurrentConfigurationType != type)
                {
                    generalOptionViewModel.CurrentConfigurationType = type;
                }
                else
                {
                    generalOptionViewModel.IsSymbolViewToolTipActive = false;
                }
            }
            else
            {
                generalOptionViewModel.CurrentConfigurationType = type;
                generalOptionViewModel.IsSymbolViewToolTipActive = true;
            }
        }

        private void OnForceRenderCommandExecute()
        {
            // Forces a redraw by invalidating everything the DirectX wrapper holds.
            this.DirectXWrapper.InvalidateAll();
        }

        private void OnResetRotationCommandExecute()
        {
            // Rotates back to the front state, the counterpart of the TurnBack hotkey.
            this.TransformationHandler.RotateToRotationState(RotationState.Front);
        }

        public ActionRibbonCommand ShowModuleInKnitExplorerCommand { get; }

        public NeedleDataToolTipViewModel MouseOverToolTipViewModel { get; }

        public MouseOverStateDataViewModel MouseOverStateDataViewModel { get; }

        bool IMouseOverStateDataDataSource.GetShowRacking()
        {
            // Racking is never shown for this view.
            return false;
        }

        /// <summary>
        /// Both working states return the same state object, so drawing state and visual state
        /// cannot diverge in this view.
        /// </summary>
        public IStateDataBase DrawingWorkingState => this.StateData;

        public IStateDataBase VisualWorkingState => this.StateData;

        IStateDataBase IMouseOverStateDataDataSource.StateData => this.StateData;

        /// <summary>
        /// Cleanup this YcDebugView view model.
        /// </summary>
        public override void Cleanup()
        {
            // Clearing the highlight first goes through the setter and removes the mouse-over flag
            // from the current element. The options are cleaned up next, which closes any
            // background popup. The DirectX wrapper is released before the native object is
            // disposed, and the null-conditional covers a constructor that returned early.
            HighlightedYarnElementViewModel = null;
            this.OptionViewModel.Cleanup();
            this.DirectXWrapper.Cleanup();
            this.YcDebugViewCpp?.Dispose();
            base.Cleanup();
        }

        /// <summary>
        /// Gets or sets the highlighted yarn element information.
        /// </summary>
        public IYarnElementViewModel HighlightedYarnElementViewModel
        {
            get => this.highlightedYarnElementViewModel;
            set
            {
                // Unhighlights the old element before storing the new one and highlights the new
                // one afterwards. A null on either side is skipped, so assigning null just clears
                // the highlight.
                if (HighlightedYarnElementViewModel != value)
                {
                    this.highlightedYarnElementViewModel?.SetHighlightMouseOver(false);
                    this.highlightedYarnElementViewModel = value;
                    this.highlightedYarnElementViewModel?.SetHighlightMouseOver(true);
                    OnAutoPropertyChanged();
                }
            }
        }

        public IPatternProjectDataViewModel PatternProjectDataViewModel { get; }

        public IOrderDataViewModel OrderDataViewModel { get; }

        public IRecolorSlimStateData StateData { get; }

        private int indexMouseOver;

        public int IndexMouseOver
        {
            get => this.indexMouseOver;
            set
            {
                if (IndexMouseOver != value)
                {
                    this.indexMouseOver = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public void SaveOptions()
        {
            
        }
        public void CenterView(uint rowId, int columnIndex)
        {
            
        }
        public void SyncMousePosition(int columnIndex, uint rowId)
        {
            
        }
        public bool GetMouseOverStatePosition(out int columnIndex, out uint rowId)
        {
            // Reports no position: both outputs are zero and the result is false.
            rowId = 0;
            columnIndex = 0;
            return false;
        }

        internal void UpdateMouseOverState()
        {
        }

        /// <summary>
        /// Enabled only when the key of the element under the mouse differs from the empty key and
        /// a local module exists for it. That module must also either come from the database or
        /// have a knitting action item in the repository collection.
        /// </summary>
        private bool OnShowModuleInKnitExplorerCanExecute(object obj)
        {
            var key = this.MouseOverStateDataViewModel.KnittingElementKey;

            if (key.Key != Data.KeKey16.Empty.Key)
            {
                var moduleLocalViewModel = this.PatternProjectDataViewModel.ModuleCollectionViewModel.GetModuleLocalViewModel(key);
                if (moduleLocalViewModel != null)
                {
                    if (moduleLocalViewModel.MetaDataViewModel.IsFromDb)
                    {
                        return true;
                    }

                    var knitActionItem = this.PatternProjectDataViewModel.RepositoryCollectionViewModel.GetKnittingActionItemViewModel(moduleLocalViewModel.Id);
                    return knitActionItem != null;
                }
            }
            return false;
        }
        private void OnShowModuleInKnitExplorerExecute()
        {
            // Repeats the CanExecute checks, because state can change between the enable check and
            // the click; returns without action when any check fails.
            var key = this.MouseOverStateDataViewModel.KnittingElementKey;

            if (key.Key != Data.KeKey16.Empty.Key)
            {
                var moduleLocalViewModel = this.PatternProjectDataViewModel.ModuleCollectionViewModel.GetModuleLocalViewModel(key);
                if (moduleLocalViewModel != null)
                {
                    if (!moduleLocalViewModel.MetaDataViewModel.IsFromDb)
                    {
                        var knitActionItem = this.PatternProjectDataViewModel.RepositoryCollectionViewModel.GetKnittingActionItemViewModel(moduleLocalViewModel.Id);
                        if (knitActionItem == null)
                        {
                            return;
                        }
                    }

                    // Opens the explorer for the project's kind, then asks the inter-process data,
                    // if present, to select the module by its id.
                    ProcessStarter.OpenKeExplorer(this.PatternProjectDataViewModel.PatternProjectData.ProjectKind.ToString());
                    this.InterProcessData?.SetSelectionInKnitExplorer(moduleLocalViewModel.Id);
                }
            }
        }
    }
}
