/*
 * Shared behaviour for pattern main windows. The constructor reads the project's file options as
 * pattern options, forces line shaping in the shape service and builds every tool window,
 * reopening the per-pattern form border color and form marks windows recorded in those options.
 * Hotkeys go to the common handler first and are then mapped onto ribbon commands, each run only
 * when it can execute. Yarn carrier definition views are tracked per order and released when their
 * document window is removed. Closing may first ask about an active yarn carrier definition, then
 * runs the common close checks, records which per-pattern windows were open, saves options and
 * cleans up.
 */
using Phx.Components.UI.MainWindow.ViewModel.DocumentWindow;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindow;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindow.Configuration;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindow.Debugging;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindow.Order;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindow.Output;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindow.Comment;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindow.Overview;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindow.Pattern.Detail.ColorParameter;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindow.Pattern.MultiSystemColor;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindow.Pattern.PlatingColor;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindow.ShapeGrading.ShapeGradingConfiguration;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindow.ShapeGrading.ShapeGradingConfiguration.ShapeDensity;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindow.ShapeGrading.ShapeLine;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindow.ShapeGrading.ShapeLine.ShapeLinePoints;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindow.ShapeGrading.ShapeMark;
using Phx.Components.UI.Utility.Enums;
using Phx.Components.UI.YCDefinition.ViewModel.YCDefinition;
using Phx.Components.UI.Utility;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Dalranix.Cps.Theme.MainUI.Formulators;
using Phx.Components.Business;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.MainWindow.ViewModel.Ribbon.Pattern;
using Phx.Components.UI.MainWindow.ViewModel.Ribbon.Pattern.Remote;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindow.PatternJacquard;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindow.ShapeGrading.ShapeGradingConfiguration.CarriageSpeed;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindow.ShapeGrading.ShapeGradingConfiguration.StitchLength;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindow.ShapeGrading.ShapeGradingConfiguration.TakeDownConfiguration;
using Phx.Components.UI.Utility.Helpers;
using Phx.Components.ViewModelFactory.Option.FileOption;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order;
using Phx.Components.UI.BasicControls.Enums.Exceptions;
using Phx.Components.UI.MainWindow.Models;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.MainWindow.Models.AppSintralCheck;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindow.Pattern.Detail;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindow.SetupData;
using Phx.Components.UI.Utility.Resources;
using Phx.Components.UI.YCDefinition.ViewModel.YCDefinition.MainWindow;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.UI.KwConfigurationView.ViewModel;

namespace Phx.Components.UI.MainWindow.ViewModel.MainWindow.Pattern
{
    /// <summary>
    /// Abstract. This class reads RibbonViewModel in several places but never assigns it, so a
    /// derived class has to supply the ribbon.
    /// </summary>
    public abstract class MainWindowPatternViewModelBase : MainWindowViewModelBase
    {
        #region YarnDefintion

        /// <summary>
        /// Keyed by order, so at most one definition view model is held per order. An entry is
        /// removed when its yarn carrier document window is removed from the document collection.
        /// </summary>
        public Dictionary<IOrderDataViewModel, YarnCarrierDefinitionViewModel> YarnCarrierDefinitionViewModels { get; } =
            new Dictionary<IOrderDataViewModel, YarnCarrierDefinitionViewModel>();

        #endregion

        #region MyRegion

        private bool isYarnCarrierDefineMode;

        /// <summary>
        /// Notification is raised only when the value actually changes. Together with
        /// CurrentYarnCarrierDefinitionViewModel, this decides whether closing first prompts about
        /// the yarn carrier definition.
        /// </summary>
        public bool IsYarnCarrierDefineMode
        {
            get { return isYarnCarrierDefineMode; }
            set
            {
                if (IsYarnCarrierDefineMode != value)
                {
                    isYarnCarrierDefineMode = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        private YarnCarrierDefinitionViewModel currentYarnCarrierDefinitionViewModel;

        /// <summary>
        /// The definition that the closing prompt applies or cancels. Like the flag above, it
        /// notifies only on a real change.
        /// </summary>
        public YarnCarrierDefinitionViewModel CurrentYarnCarrierDefinitionViewModel
        {
            get { return currentYarnCarrierDefinitionViewModel; }
            set
            {
                if (CurrentYarnCarrierDefinitionViewModel != value)
                {
                    currentYarnCarrierDefinitionViewModel = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        #endregion

        #region Constructor

        protected MainWindowPatternViewModelBase(IPatternProjectDataViewModel patternProjectDataViewModel, MainWindowType mainWindowType) :
            base(patternProjectDataViewModel, mainWindowType)
        {
            // Explicit cast, so a project whose option view model is not IPatternOptionViewModel
            // throws InvalidCastException here. It must be assigned before
            // InitToolWindowViewModels, which reads the saved single-pattern options from it.
            FileOptionViewModel = (IPatternOptionViewModel)PatternProjectDataViewModel.FileOptionViewModel;

            //Always shape line
            DependencyInjectionFactory.GetInstance<IApplicationService>().ShapeService.ShapingBase = DependencyInjectionFactory.GetInstance<IShapingLineShape>();
            // Runs inside the base constructor, so it runs before any derived constructor assigns
            // the ribbon.
            InitToolWindowViewModels();
        }

        #endregion

        #region Properties

        /// <summary>
        /// The associated <see cref="RibbonPatternViewModelBase"/> instance.
        /// </summary>
        public new RibbonPatternViewModelBase RibbonViewModel
        {
            // Casts the inherited value. The result is null until a ribbon is assigned, and
            // InvalidCastException is thrown if the stored ribbon is of another type.
            get => (RibbonPatternViewModelBase)base.RibbonViewModel;
            internal set => base.RibbonViewModel = value;
        }

        /// <summary>
        /// The associated <see cref="IPatternOptionViewModel"/> instance.
        /// </summary>
        public new IPatternOptionViewModel FileOptionViewModel
        {
            get => (IPatternOptionViewModel)base.FileOptionViewModel;
            internal set => base.FileOptionViewModel = value;
        }

        #endregion

        #region Methods

        public override bool HandleHotKey(KeyEventArgs e)
        {
            // The action is resolved before the common handler runs. If that handler consumes the
            // key, the action is never used.
            var hkAction = HotkeyConfiguration.GetHotKeyAction(this, e);
            if (BaseHandleHotKey(e))
                return true;

            // A recognized action counts as handled even when its command cannot execute, so the
            // key is not passed on. Only unrecognized actions return false.
            switch (hkAction)
            {
                case HotkeyActions.ExecuteTechnicalProcess:
                    if (RibbonViewModel.StartTechnicalProcessCommand.CanExecute())
                        RibbonViewModel.StartTechnicalProcessCommand.Execute();
                    break;
                case HotkeyActions.CreateSintralAfterTechnicalProcess:
                    if (RibbonViewModel.CreateSintralFromTechnicCommand.CanExecute())
                        RibbonViewModel.CreateSintralFromTechnicCommand.Execute();
                    break;
                case HotkeyActions.OpenSintralCheck:
                    if (RibbonViewModel.OpenAppSintralCheckCommand.CanExecute())
                        RibbonViewModel.OpenAppSintralCheckCommand.Execute();
                    break;
                case HotkeyActions.ToggleYarnCarrierDefinition:
                    if (RibbonViewModel.ShowYcViewCommand.CanExecute())
                        RibbonViewModel.ShowYcViewCommand.Execute();
                    break;
                case HotkeyActions.ShowSintralCode:
                    if (RibbonViewModel.OpenSintralCodeCommand.CanExecute())
                        RibbonViewModel.OpenSintralCodeCommand.Execute();
                    break;
                case HotkeyActions.OpenJacquardCreateDialog:
                    if (RibbonViewModel.ShowCreateJacquardDialogCommand.CanExecute())
                        RibbonViewModel.ShowCreateJacquardDialogCommand.Execute();
                    break;
                case HotkeyActions.OpenImportSetupDialog:
                    if (RibbonViewModel.ImportSetupCommand.CanExecute())
                        RibbonViewModel.ImportSetupCommand.Execute();
                    break;
                // Tries the raster view in technic state first and falls back to the symbol view
                // in expanded state. If neither command can execute, nothing opens but the key is
                // still consumed.
                case HotkeyActions.SwitchToNextView:
                    if (RibbonViewModel.ShowRasterViewTechnicStateCommand.CanExecute())
                        RibbonViewModel.ShowRasterViewTechnicStateCommand.Execute();
                    else if (RibbonViewModel.ShowSymbolViewExpandedStateCommand.CanExecute())
                        RibbonViewModel.ShowSymbolViewExpandedStateCommand.Execute();
                    break;
                // Same fallback scheme for the second fabric view: technic state first, expanded
                // state otherwise.
                case HotkeyActions.SwitchViewState:
                    if (RibbonViewModel.ShowFabricView2TechnicStateCommand.CanExecute())
                        RibbonViewModel.ShowFabricView2TechnicStateCommand.Execute();
                    else if (RibbonViewModel.ShowFabricView2ExpandedStateCommand.CanExecute())
                        RibbonViewModel.ShowFabricView2ExpandedStateCommand.Execute();
                    break;
                default:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Delegates entirely to the ribbon, so it needs a ribbon to be assigned.
        /// </summary>
        public void CloseAllYarnCarrierViews()
        {
            RibbonViewModel.CloseAllYarnCarrierViews();
        }

        /// <summary>
        /// After a layout reload, opens the raster view of the first single pattern in its design
        /// state. A missing pattern collection or an empty pattern list opens nothing.
        /// </summary>
        protected override void OpenAnyViewAfterLayoutReload()
        {
            var singlePatternDataViewModel = PatternProjectDataViewModel.PatternCollectionViewModel?.AllSinglePatternCollection.FirstOrDefault();
            if (singlePatternDataViewModel == null)
                return;

            RibbonViewModel.ApplicationService.ViewManagerService.OpenView(new OpenRasterViewSinglePatternDesignViewParameter
            {
                SinglePatternDataViewModel = singlePatternDataViewModel,
                StateData = singlePatternDataViewModel.DesignState
            });
        }

        protected override void OnDocumentWindowCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Remove notifications that carry old items trigger yarn carrier cleanup. Every
            // other action goes straight to the base handler.
            if (e.Action == NotifyCollectionChangedAction.Remove
                && e.OldItems != null)
            {
                //Check for closed YC views
                foreach (var oldItem in e.OldItems.OfType<DocumentWindowYcViewViewModel>())
                {
                    // The definition state is cleaned up first, then the view model itself.
                    // Finally the order's entry is dropped so the dictionary no longer holds the
                    // released view model.
                    oldItem.YarnCarrierDefinitionViewModel.CleanupYarnCarrierDefinitionState();
                    oldItem.YarnCarrierDefinitionViewModel.Cleanup();
                    YarnCarrierDefinitionViewModels.Remove(oldItem.OrderDataViewModel);
                }
            }

            // The base handler runs only after the yarn carrier entries are gone.
            base.OnDocumentWindowCollectionChanged(sender, e);
        }

        /// <summary>
        /// Before close.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnClosingCommandExecute(CancelEventArgs e)
        {
            // The user is asked only when define mode is on and a current definition exists. Yes
            // applies the definition and No cancels it. Cancel, or a box closed without a choice
            // (None), aborts the close before any base checks run.
            if (IsYarnCarrierDefineMode && CurrentYarnCarrierDefinitionViewModel != null)
            {
                var messageBoxMessage = Translation[nameof(Strings.MainWindow_PhxMessageBox_TextClosingYarnCarrierDefinition)].ToString();
                var captionText = Translation[nameof(Strings.MainWindow_PhxMessageBox_CaptionClosingYarnCarrierDefinition)].ToString();
                switch (PhxMessageBox.Show(messageBoxMessage, captionText, MessageBoxButton.YesNoCancel))
                {
                    case MessageBoxResult.Yes:
                        CurrentYarnCarrierDefinitionViewModel.ApplyYcViewCommand.Execute();
                        break;
                    case MessageBoxResult.No:
                        CurrentYarnCarrierDefinitionViewModel.CancelYarnCarrierDefinitionViewCommand.Execute();
                        break;
                    case MessageBoxResult.Cancel:
                    case MessageBoxResult.None:
                        e.Cancel = true;
                        return;
                }
            }

            // The common close checks can still veto the close. After that,
            // MainWindowClosingShouldSaveChanges returning false cancels too, so options are saved
            // only for a close that actually goes ahead.
            base.OnClosingCommandExecute(e);
            if (e.Cancel)
                return;

            e.Cancel = !MainWindowClosingShouldSaveChanges();

            if (e.Cancel)
                return;

            // Takes snapshots of the per-pattern tool windows before Cleanup, while their IsOpen
            // state can still be read.
            var formBorderColorViewModels = ToolWindowItems.OfType<ToolWindowFormBorderColorViewModel>().ToList();
            var formMarksViewModels = ToolWindowItems.OfType<ToolWindowFormMarksViewModel>().ToList();

            // With no pattern collection, the previous SinglePatternOptions stay as they were.
            // Otherwise the list is rebuilt from scratch, so patterns no longer in the project
            // drop out.
            var singlePatternDataViewModels = PatternProjectDataViewModel.PatternCollectionViewModel?.AllSinglePatternCollection;
            if (singlePatternDataViewModels != null)
            {
                FileOptionViewModel.SinglePatternOptions.Clear();
                foreach (var singlePatternDataViewModel in singlePatternDataViewModels)
                {
                    // Each window is matched to its pattern by reference to the selected pattern.
                    // A pattern without such a window gets false, because the property pattern
                    // fails on null. Example: a pattern with an open form marks window and no
                    // border color window is saved as border false, marks true.
                    var formBorderColorViewModel = formBorderColorViewModels.FirstOrDefault(itm => itm.ToolWindowContentViewModel.SelectedSinglePatternDataViewModel == singlePatternDataViewModel);
                    var formMarksViewModel = formMarksViewModels.FirstOrDefault(itm => itm.ToolWindowContentViewModel.SelectedSinglePatternDataViewModel == singlePatternDataViewModel);
                    FileOptionViewModel.SinglePatternOptions.Add(new SinglePatternOption
                    {
                        SinglePatternKey = singlePatternDataViewModel.Key,
                        WasToolWindowFormBorderColorOpen = formBorderColorViewModel is { IsOpen: true },
                        WasToolWindowFormMarksOpen = formMarksViewModel is { IsOpen: true }
                    });
                }
            }

            // Saves the options just recorded, then calls the virtual Cleanup. In the pattern
            // window that call reaches the override that also releases the ribbon.
            SaveOptionBeforeClose(false);
            Cleanup();
        }

        #endregion

        #region private

        /// <summary>
        /// Builds every pattern-mode tool window, then reopens the per-pattern windows recorded at
        /// the last close.
        /// </summary>
        private void InitToolWindowViewModels()
        {
            // BeginUpdate and EndUpdate bracket all the additions, including the reopened
            // per-pattern windows below.
            ToolWindowItems.BeginUpdate();
            InitToolWindowSetupDataViewModel(PatternProjectDataViewModel);
            InitToolWindowTableYarnDefinitionViewModel(PatternProjectDataViewModel.TableYarnViewModel);
            InitToolWindowYarnToColorAssignmentViewModel(PatternProjectDataViewModel.TableYarnToColorAssignmentViewModel);
            InitToolWindowJacquardViewModel(PatternProjectDataViewModel.TableJacquardViewModel);
            InitToolWindowNeedleActionViewModel(PatternProjectDataViewModel);
            InitToolWindowShapeAttributeViewModel(PatternProjectDataViewModel);
            InitToolWindowKnittingElementViewModel();
            InitToolWindowCaViewModel();
            InitToolWindowMaViewModel();
            InitToolWindowPatternElementViewModel(PatternProjectDataViewModel.PatternElementCollectionViewModel);
            InitToolWindowYarnElementViewModel(PatternProjectDataViewModel.YarnElementCollectionViewModel);
            InitToolWindowShapeViewModel(PatternProjectDataViewModel.ShapeCollectionViewModel);
            InitToolWindowPatternColorViewModel(PatternProjectDataViewModel);
            InitToolWindowColorViewModel(PatternProjectDataViewModel.TableColorViewModel);
            InitToolWindowConfigurationViewModel(PatternProjectDataViewModel.PatternCollectionViewModel);
            InitToolWindowTechnicalProcessingViewModel();
            InitToolWindowOverviewViewModel();
            InitToolWindowFileReportViewModel();
            InitToolWindowGlobalStatusMonitorViewModel();
            // Pattern mode passes true to both color initializers, while the grading window passes
            // false.
            InitToolWindowMultiSystemColorViewModel(PatternProjectDataViewModel, true);
            InitToolWindowPlatingColorViewModel(PatternProjectDataViewModel, true);
            InitToolWindowKnittingRangeViewModel(PatternProjectDataViewModel.ShapeCollectionViewModel);
            InitToolWindowShapeMarkPropertyViewModel(PatternProjectDataViewModel.ShapeCollectionViewModel, false); // No editing in pattern mode
            InitToolWindowShapeLineDetailViewModel();
            InitToolWindowShapeLineAttributeViewModel(PatternProjectDataViewModel.ShapeCollectionViewModel);
            InitToolWindowColorParameterViewModel(PatternProjectDataViewModel);
            InitToolWindowShapeElementPropertyViewModel();
            InitToolWindowOrderViewModel(PatternProjectDataViewModel.PatternCollectionViewModel);
            InitToolWindowDebuggingViewModel();
            InitToolWindowCommentViewModel();
            InitToolWindowOutputMessagesViewModel(PatternProjectDataViewModel);
            InitToolWindowShapeConfigurationViewModel(PatternProjectDataViewModel.ShapeCollectionViewModel);
            InitToolWindowShapeKwConfigurationViewModel(PatternProjectDataViewModel.ShapeCollectionViewModel);
            InitToolWindowMachineConfigurationViewModel(PatternProjectDataViewModel);

            // Saved options are matched to current patterns by key equality, and an option whose
            // pattern no longer exists is skipped. For example, an entry with only
            // WasToolWindowFormMarksOpen set requests just the form marks window for that pattern.
            var singlePatternDataViewModels = PatternProjectDataViewModel.PatternCollectionViewModel.AllSinglePatternCollection;
            foreach (var singlePatternOption in FileOptionViewModel.SinglePatternOptions)
            {
                var singlePatternDataViewModel = singlePatternDataViewModels.FirstOrDefault(itm => itm.Key.Equals(singlePatternOption.SinglePatternKey));
                if (singlePatternDataViewModel != null)
                {
                    if (singlePatternOption.WasToolWindowFormBorderColorOpen)
                        GetOrCreateToolWindowFormBorderColorViewModel(singlePatternDataViewModel, true);
                    if (singlePatternOption.WasToolWindowFormMarksOpen)
                        GetOrCreateToolWindowFormMarksViewModel(singlePatternDataViewModel, true);
                }
            }

            ToolWindowItems.EndUpdate();
        }

        #endregion
    }
}
