/*
 * Holds the ribbon's shared state and command handlers. The constructor builds the child view
 * models for the backstage pages and drawing sub-controls, then runs InitCommands and
 * InitLayoutItems, and then subscribes to the transaction manager's context and transaction
 * events. Tab flags are change-notifying booleans, while IsRibbonMinimized is stored in
 * InterProcessData under a separate entry for each main-window type. Most handlers forward to
 * dialog services or toggle tool-window view models owned by ParentViewModel. The form-marks and
 * form-border handlers share GetActiveSinglePatternOrPatternElement to find the pattern or pattern
 * element behind the active document window before toggling that window's tool window.
 */
using ActiproSoftware.Windows.Controls.Ribbon.Input;
using Microsoft.WindowsAPICodePack.Dialogs;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Infrastructure;
using Phx.Components.Infrastructure.Messaging;
using Phx.Components.UI;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.ApplicationService.Services.Selection;
using Phx.Components.UI.ApplicationService.Services.TransactionManager;
using Phx.Components.UI.ApplicationService.Services.YarnManager;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.BasicControls.Resources;
using Phx.Components.UI.Dialogs.Common.BindingHistory;
using Phx.Components.UI.Dialogs.Common.ExecutablesSelection;
using Phx.Components.UI.Dialogs.Common.ImportTemplate;
using Phx.Components.UI.Dialogs.Common.JacquardBorderBlock;
using Phx.Components.UI.Dialogs.Common.JacquardBorderIntarsia;
using Phx.Components.UI.Dialogs.Common.LayoutManagement;
using Phx.Components.UI.Dialogs.Common.MultiplySwitchableCycles;
using Phx.Components.UI.Dialogs.Common.OptionManagement;
using Phx.Components.UI.Dialogs.Common.StatisticsTool;
using Phx.Components.UI.Dialogs.Common.YarnMeasureWheelCalibration;
using Phx.Components.UI.Dialogs.Pattern.Planner;
using Phx.Components.UI.Dialogs.Pattern.PlatingBorder;
using Phx.Components.UI.Dialogs.Pattern.YcGraphExport;
using Phx.Components.UI.Dialogs.Pattern.YcPatternGenerator;
using Phx.Components.UI.Dialogs.Pattern.YcSimple;
using Phx.Components.UI.Dialogs.Pattern.YcSimpleConfigExport;
using Phx.Components.UI.Dialogs.Pattern.YcStatistics;
using Phx.Components.UI.MainWindow.Service.DataPackageExporter;
using Phx.Components.UI.MainWindow.Service.DataPackageProcessingOrchestration;
using Phx.Components.UI.MainWindow.Service.DataPackageProcessingOrchestration.Dialog;
using Phx.Components.UI.MainWindow.Service.DataPackageProcessingOrchestration.Dialog.Generate.GarriControlFile;
using Phx.Components.UI.MainWindow.Service.DataPackageProcessingOrchestration.Dialog.Generate.MachineData;
using Phx.Components.UI.MainWindow.Service.DataPackageProcessingOrchestration.Dialog.Generate.PreviewImage;
using Phx.Components.UI.MainWindow.Service.DataPackageProcessingOrchestration.Dialog.Generate.SampleZip;
using Phx.Components.UI.MainWindow.Service.DataPackageProcessingOrchestration.Dialog.Generate.Scrap;
using Phx.Components.UI.MainWindow.Service.DataPackageProcessingOrchestration.Dialog.Generate.StatusResult;
using Phx.Components.UI.MainWindow.Service.DataPackageProcessingOrchestration.Dialog.Generate.Yarn;
using Phx.Components.UI.MainWindow.View.DocumentWindow.RasterView.FastEditor;
using Phx.Components.UI.MainWindow.View.DocumentWindow.RasterView.FformSizeControls;
using Phx.Components.UI.MainWindow.View.MainWindow;
using Phx.Components.UI.MainWindow.View.Ribbon.BackstageTabs;
using Phx.Components.UI.MainWindow.View.Ribbon.SubControls;
using Phx.Components.UI.MainWindow.View.Ribbon.SubControls.DrawingOptions;
using Phx.Components.UI.MainWindow.View.VisionBasicControls.Mc.Jacquard;
using Phx.Components.UI.MainWindow.ViewModel.DocumentWindow;
using Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.General;
using Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.RasterView;
using Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.ShapeEditor;
using Phx.Components.UI.MainWindow.ViewModel.EditorCommand;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.MainWindow.ViewModel.MessageCenter;
using Phx.Components.UI.MainWindow.ViewModel.Ribbon.BackstageTabs;
using Phx.Components.UI.MainWindow.ViewModel.Ribbon.RibbonGroups.Background;
using Phx.Components.UI.MainWindow.ViewModel.Ribbon.RibbonGroups.Borders.DrawingTools;
using Phx.Components.UI.MainWindow.ViewModel.Ribbon.RibbonGroups.Borders.View;
using Phx.Components.UI.MainWindow.ViewModel.Ribbon.RibbonGroups.Colorscheme.DrawingTools;
using Phx.Components.UI.MainWindow.ViewModel.Ribbon.RibbonGroups.Colorscheme.View;
using Phx.Components.UI.MainWindow.ViewModel.Ribbon.RibbonGroups.ColorsetsJacquardreplacement.Options;
using Phx.Components.UI.MainWindow.ViewModel.Ribbon.RibbonGroups.ColorSpace;
using Phx.Components.UI.MainWindow.ViewModel.Ribbon.RibbonGroups.ColorwaysFFormSizes.Options;
using Phx.Components.UI.MainWindow.ViewModel.Ribbon.RibbonGroups.Creator.Extended;
using Phx.Components.UI.MainWindow.ViewModel.Ribbon.RibbonGroups.DrawingArea;
using Phx.Components.UI.MainWindow.ViewModel.Ribbon.RibbonGroups.Instrument_Design;
using Phx.Components.UI.MainWindow.ViewModel.Ribbon.RibbonGroups.Knittingrows.Knit.Options;
using Phx.Components.UI.MainWindow.ViewModel.Ribbon.RibbonGroups.Mode.Extended.Options;
using Phx.Components.UI.MainWindow.ViewModel.Ribbon.RibbonGroups.MotifCombinations.Options;
using Phx.Components.UI.MainWindow.ViewModel.Ribbon.RibbonGroups.MotifCombinations.View;
using Phx.Components.UI.MainWindow.ViewModel.Ribbon.RibbonGroups.Page;
using Phx.Components.UI.MainWindow.ViewModel.Ribbon.RibbonGroups.Power_Test;
using Phx.Components.UI.MainWindow.ViewModel.Ribbon.RibbonGroups.Project;
using Phx.Components.UI.MainWindow.ViewModel.Ribbon.RibbonGroups.Projectparameters.View;
using Phx.Components.UI.MainWindow.ViewModel.Ribbon.RibbonGroups.QSU;
using Phx.Components.UI.MainWindow.ViewModel.Ribbon.RibbonGroups.Redo;
using Phx.Components.UI.MainWindow.ViewModel.Ribbon.RibbonGroups.Redo.Options;
using Phx.Components.UI.MainWindow.ViewModel.Ribbon.RibbonGroups.Selection.Extended;
using Phx.Components.UI.MainWindow.ViewModel.Ribbon.RibbonGroups.ShapeEditor;
using Phx.Components.UI.MainWindow.ViewModel.Ribbon.RibbonGroups.ShapeEditor.Hatch;
using Phx.Components.UI.MainWindow.ViewModel.Ribbon.RibbonGroups.ToolWindows;
using Phx.Components.UI.MainWindow.ViewModel.Ribbon.RibbonGroups.ToolWindows.Options;
using Phx.Components.UI.MainWindow.ViewModel.Ribbon.RibbonGroups.ToolWindows.View;
using Phx.Components.UI.MainWindow.ViewModel.Ribbon.RibbonGroups.Undo;
using Phx.Components.UI.MainWindow.ViewModel.Ribbon.RibbonGroups.Undo.Options;
using Phx.Components.UI.MainWindow.ViewModel.Ribbon.RibbonGroups.View;
using Phx.Components.UI.MainWindow.ViewModel.Ribbon.RibbonGroups.View.Extended;
using Phx.Components.UI.MainWindow.ViewModel.Ribbon.SubControls;
using Phx.Components.UI.MainWindow.ViewModel.Ribbon.SubControls.DrawingOptions;
using Phx.Components.UI.VmControls.Common.Credit;
using Phx.Components.UI.VmControls.Common.GlobalDeleteDefault;
using Phx.Components.ViewModelFactory.Option;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection;
using static Phx.Components.ViewModelFactory.ViewModel;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Phx.Components.UI.MainWindow.ViewModel.Ribbon;

public abstract partial class RibbonViewModelBase : ViewModelBase
{
    #region Common

    /// <summary>
    /// Starts as true, so the Home tab reads as selected before any view sets a tab flag.
    /// </summary>
    private bool isHomeTabSelected = true;

    /// <summary>
    /// The initializer runs once at construction, so the resolved status object is kept for the
    /// life of the ribbon instead of being looked up on each read.
    /// </summary>
    public IGlobalStatus GlobalStatus
    {
        get;
    } = DependencyInjectionFactory.GetInstance<IGlobalStatus>();

    #endregion

    #region ctor

    /// <summary>
    /// Creation order matters here. ParentViewModel is assigned first because the
    /// GlobalDeleteDefault child reads its PatternProjectDataViewModel. The recent-files backstage
    /// view model is created before the start page, which is given it. Commands, layout items and
    /// event subscriptions come only after every child exists.
    /// </summary>
    protected RibbonViewModelBase(MainWindowViewModelBase parentViewModel)
    {
        // Must stay ahead of the child construction, since the GlobalDeleteDefault view model is
        // built from ParentViewModel.PatternProjectDataViewModel.
        ParentViewModel = parentViewModel;

        CreditViewModel = new CreditViewModel();
        // Several children are handed this ribbon instance, so they can reach back into its
        // members after construction.
        DrawingSelectionControlViewModel = new DrawingSelectionControlViewModel(this);
        DrawingEdgingControlViewModel = new DrawingEdgingControlViewModel();
        DrawingNeedleBedControlViewModel = new DrawingNeedleBedControlViewModel();
        GlobalDeleteDefaultControlViewModel = new GlobalDeleteDefaultControlViewModel(ParentViewModel.PatternProjectDataViewModel);
        NeedleProtectionControlViewModel = new NeedleProtectionControlViewModel(this);
        BackstageViewerRecentViewModel = new BackstageViewerRecentViewModel();
        // Receives the instance created on the previous line, so the start page and the recent
        // backstage view share one recent-files view model.
        BackstageViewerStartPageViewModel = new BackstageViewerStartPageViewModel(BackstageViewerRecentViewModel, this);
        BackstageViewerNewViewModel = new BackstageViewerNewViewModel(this);
        DrawingOptionsControlViewModel = new DrawingOptionsControlViewModel(this);
        DrawingAlignmentControlViewModel = new DrawingAlignmentControlViewModel(this);

        // The option management view model obtained here is used later by the layout dialog and
        // the tooltip configuration handler.
        OptionManagementViewModel = Factory.GetOptionManagementViewModel();

        // These run after all child view models and OptionManagementViewModel are set, so anything
        // they read from those members is already assigned.
        InitCommands();
        InitLayoutItems();

        // Subscribed after InitCommands, so undo/redo context changes and closed transactions
        // reach handlers on a ribbon whose commands already exist.
        TransactionManagerServiceViewModel.TransactionManager.ContextChanged += OnUndoRedoContextChanged;
        TransactionManagerServiceViewModel.TransactionManager.TransactionClosed += OnTransactionClosed;
    }

    #endregion

    #region Assembler

    /// <summary>
    /// Resolved from the container on every read rather than cached. Whether callers get the same
    /// instance each time depends on how IApplicationService is registered.
    /// </summary>
    public IApplicationService ApplicationService
    {
        get { return DependencyInjectionFactory.GetInstance<IApplicationService>(); }
    }

    #endregion
    #region Bindings

    public BackstageViewerRecentViewModel BackstageViewerRecentViewModel { get; }
    public BackstageViewerStartPageViewModel BackstageViewerStartPageViewModel { get; }
    public BackstageViewerNewViewModel BackstageViewerNewViewModel { get; }
    public CreditViewModel CreditViewModel { get; }

    /// <summary>
    /// Unlike the sibling child view models, this one has a public setter, so it can be replaced
    /// after construction. Replacing it raises no property-change notification.
    /// </summary>
    public DrawingAlignmentControlViewModel DrawingAlignmentControlViewModel
    {
        get; set;
    }
    public DrawingEdgingControlViewModel DrawingEdgingControlViewModel { get; }
    public DrawingNeedleBedControlViewModel DrawingNeedleBedControlViewModel { get; }
    public DrawingOptionsControlViewModel DrawingOptionsControlViewModel { get; }
    public DrawingSelectionControlViewModel DrawingSelectionControlViewModel { get; }

    public GlobalDeleteDefaultControlViewModel GlobalDeleteDefaultControlViewModel { get; }

    #endregion
    #region IsTabSelected

    /// <summary>
    /// Plain auto-property with no change notification, so bindings see a new value only when they
    /// re-read it.
    /// </summary>
    public bool IgnoreLayoutSelection
    {
        get; set;
    }
    /// <summary>
    /// Static and hard-coded: IsDesign and IsGrading always return false, whatever the window type.
    /// </summary>
    public static bool IsDesign
    {
        get { return false; }
    }
    public static bool IsGrading
    {
        get { return false; }
    }
    /// <summary>
    /// Each tab flag follows the same pattern. The setter compares against the current value and
    /// raises OnAutoPropertyChanged only on a real change, so writing the same value back from a
    /// binding triggers no extra notification.
    /// </summary>
    public bool IsDevelopmentTabSelected
    {
        get
        {
            return isDevelopmentTabSelected;
        }
        set
        {
            if (IsDevelopmentTabSelected != value)
            {
                isDevelopmentTabSelected = value;
                OnAutoPropertyChanged();
            }
        }
    }
    public bool IsHomeTabSelected
    {
        get
        {
            return isHomeTabSelected;
        }
        set
        {
            if (IsHomeTabSelected != value)
            {
                isHomeTabSelected = value;
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// The Available and Selected flags of a contextual tab are stored independently. Setting
    /// Available to false here does not clear the matching Selected flag.
    /// </summary>
    public bool IsContextualTabShapeEditorAvailable
    {
        get
        {
            return isContextualTabShapeEditorAvailable;
        }
        set
        {
            if (IsContextualTabShapeEditorAvailable != value)
            {
                isContextualTabShapeEditorAvailable = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public bool IsContextualTabShapeEditorSelected
    {
        get
        {
            return isContextualTabShapeEditorSelected;
        }
        set
        {
            if (IsContextualTabShapeEditorSelected != value)
            {
                isContextualTabShapeEditorSelected = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public bool IsContextualTabYcViewAvailable
    {
        get
        {
            return isContextualTabYcViewAvailable;
        }
        set
        {
            if (IsContextualTabYcViewAvailable != value)
            {
                isContextualTabYcViewAvailable = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public bool IsDrawingToolsTabSelected
    {
        get
        {
            return isDrawingToolsTabSelected;
        }
        set
        {
            if (IsDrawingToolsTabSelected != value)
            {
                isDrawingToolsTabSelected = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public bool IsViewTabSelected
    {
        get
        {
            return isViewTabSelected;
        }
        set
        {
            if (IsViewTabSelected != value)
            {
                isViewTabSelected = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public bool IsSelectionTabSelected
    {
        get
        {
            return isSelectionTabSelected;
        }
        set
        {
            if (IsSelectionTabSelected != value)
            {
                isSelectionTabSelected = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public bool IsContextualTabYcViewSelected
    {
        get
        {
            return isContextualTabYcViewSelected;
        }
        set
        {
            if (IsContextualTabYcViewSelected != value)
            {
                isContextualTabYcViewSelected = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public bool IsContextualTabDrawingOptionAvailable
    {
        get
        {
            return isContextualTabDrawingOptionAvailable;
        }
        set
        {
            if (IsContextualTabDrawingOptionAvailable != value)
            {
                isContextualTabDrawingOptionAvailable = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public bool IsContextualTabDrawingOptionSelected
    {
        get
        {
            return isContextualTabDrawingOptionSelected;
        }
        set
        {
            if (IsContextualTabDrawingOptionSelected != value)
            {
                isContextualTabDrawingOptionSelected = value;
                OnAutoPropertyChanged();
            }
        }
    }
    /// <summary>
    /// Not stored on this instance. Each MainWindowType reads and writes its own InterProcessData
    /// entry, so every ribbon of the same window type shares one value. LineShape and LineShapeKw
    /// map to the ShapeEditor entries. For example, in a KnittingElement window, setting true calls
    /// SetMainWindowKnittingElementIsRibbonMinimized(true), and later reads return
    /// GetMainWindowKnittingElementIsRibbonMinimized.
    /// </summary>
    public bool IsRibbonMinimized
    {
        get
        {
            switch (ParentViewModel.MainWindowType)
            {
                case MainWindowType.Pattern:
                    return InterProcessData.GetMainWindowPatternIsRibbonMinimized();
                case MainWindowType.KwPattern:
                    return InterProcessData.GetMainWindowKwPatternIsRibbonMinimized();
                case MainWindowType.PatternElement:
                    return InterProcessData.GetMainWindowPatternElementIsRibbonMinimized();
                case MainWindowType.McJacquard:
                    return InterProcessData.GetMainWindowMcJacquardIsRibbonMinimized();
                case MainWindowType.ColorArrangeElement:
                    return InterProcessData.GetMainWindowColorArrangeElementIsRibbonMinimized();
                case MainWindowType.KnittingArrangeElement:
                    return InterProcessData.GetMainWindowKnittingArrangeElementIsRibbonMinimized();
                case MainWindowType.KnittingElement:
                    return InterProcessData.GetMainWindowKnittingElementIsRibbonMinimized();
                case MainWindowType.LineShape:
                    return InterProcessData.GetMainWindowShapeEditorIsRibbonMinimized();
                case MainWindowType.LineShapeKw:
                    return InterProcessData.GetMainWindowShapeEditorKwIsRibbonMinimized();
                case MainWindowType.GradingShape:
                    return InterProcessData.GetMainWindowGradingShapeIsRibbonMinimized();
                case MainWindowType.DesignPattern:
                    return InterProcessData.GetMainWindowDesignPatternIsRibbonMinimized();
                // other version: case MainWindowType.MainWindowMessageCenter: (no such window here)
                //     break;
                default:
                    break;
            }
            // Window types with no case, such as any type not listed above, always report the
            // ribbon as not minimized.
            return false;
        }
        set
        {
            switch (ParentViewModel.MainWindowType)
            {
                case MainWindowType.Pattern:
                    InterProcessData.SetMainWindowPatternIsRibbonMinimized(value);
                    break;
                case MainWindowType.KwPattern:
                    InterProcessData.SetMainWindowKwPatternIsRibbonMinimized(value);
                    break;
                case MainWindowType.PatternElement:
                    InterProcessData.SetMainWindowPatternElementIsRibbonMinimized(value);
                    break;
                case MainWindowType.McJacquard:
                    InterProcessData.SetMainWindowMcJacquardIsRibbonMinimized(value);
                    break;
                case MainWindowType.ColorArrangeElement:
                    InterProcessData.SetMainWindowColorArrangeElementIsRibbonMinimized(value);
                    break;
                case MainWindowType.KnittingArrangeElement:
                    InterProcessData.SetMainWindowKnittingArrangeElementIsRibbonMinimized(value);
                    break;
                case MainWindowType.KnittingElement:
                    InterProcessData.SetMainWindowKnittingElementIsRibbonMinimized(value);
                    break;
                case MainWindowType.LineShape:
                    InterProcessData.SetMainWindowShapeEditorIsRibbonMinimized(value);
                    break;
                case MainWindowType.LineShapeKw:
                    InterProcessData.SetMainWindowShapeEditorKwIsRibbonMinimized(value);
                    break;
                case MainWindowType.GradingShape:
                    InterProcessData.SetMainWindowGradingShapeIsRibbonMinimized(value);
                    break;
                case MainWindowType.DesignPattern:
                    InterProcessData.SetMainWindowDesignPatternIsRibbonMinimized(value);
                    break;
                // other version: case MainWindowType.MainWindowMessageCenter: (no such window here)
                //     break;
                default:
                    // For unlisted window types the new value is dropped without being stored.
                    break;
            }
            // Raised on every set, including unchanged values and window types whose value was not
            // stored; this differs from the tab flags, which notify only on change.
            OnAutoPropertyChanged();
        }
    }

    #endregion
    #region Layout

    /// <summary>
    /// Getter-only and created once, so the collection instance is never replaced; its contents
    /// change in place and bindings keep the same reference.
    /// </summary>
    public ObservableCollection<LayoutConfigurationWrapperViewModel> LayoutConfigurationItems
    {
        get;
    } = new ObservableCollection<LayoutConfigurationWrapperViewModel>();
    #endregion

    #region Command Handlers

    #region ShowJacquardBorderBlockDialogCommand

    /// <summary>
    /// Only forwards to the dialog service; everything about the dialog's lifetime is handled by
    /// that service.
    /// </summary>
    private void OnShowJacquardBorderBlockDialogCommandExecute()
    {
        ApplicationService.DialogContainerService.JacquardBorderBlockDialogService.OpenDialog();
    }

    #endregion
    #region ShowJacquardBorderIntarsiaDialogCommand

    private void OnShowJacquardBorderIntarsiaDialogCommandExecute()
    {
        ApplicationService.DialogContainerService.JacquardBorderIntarsiaDialogService.OpenDialog();
    }

    #endregion
    #region ShowLayoutDialogCommand

    /// <summary>
    /// The dialog is resolved fresh on each run. Init must come before DoModal so the dialog works
    /// on the shared option management view model. DoModal blocks on the main window, and Cleanup
    /// runs only after it returns.
    /// </summary>
    private void OnShowLayoutDialogCommandExecute()
    {
        var layoutManagementDialog = DependencyInjectionFactory.GetInstance<ILayoutManagementDialog>();
        layoutManagementDialog.Init(OptionManagementViewModel);
        layoutManagementDialog.DoModal(Application.Current.MainWindow, true);
        layoutManagementDialog.Cleanup();
    }

    #endregion
    #region ShowPlatingBorderDialogCommand

    private void OnShowPlatingBorderDialogCommandExecute()
    {
        ApplicationService.DialogContainerService.PlatingBorderDialogService.OpenDialog();
    }

    #endregion
    #region ShowSetupToolWindowCommand

    private void OnShowSetupToolWindowCommandExecute()
    {
        // Opens the setup tool window if it is closed and closes it if it is open.
        ParentViewModel.ToolWindowSetupEditorViewModel.Toggle();

        if (true /* other version: ParentViewModel.PatternProjectDataViewModel.ProjectKind != PatternProjectKind.JacquardSection &&
            ParentViewModel.PatternProjectDataViewModel.ProjectKind != PatternProjectKind.NormSize &&
            ParentViewModel.PatternProjectDataViewModel.ProjectKind != PatternProjectKind.FFormSize (no such project kinds here) */)
        {
            return;
        }

        if (!ParentViewModel.ToolWindowSetupEditorViewModel.IsOpen)
        {
            return;
        }

        ParentViewModel.ToolWindowSetupEditorViewModel.UpdateTableSfo();
        ParentViewModel.ToolWindowSetupEditorViewModel.UpdateTableYarnMeasureWheel();
    }

    #endregion
    #region ShowStartPageCommand

    /// <summary>
    /// Launches the application through ProcessStarter rather than switching a page inside this
    /// window.
    /// </summary>
    private void OnShowStartPageCommandExecute()
    {
        ProcessStarter.StartPhxApp();
    }

    #endregion
    #region ShowTableFormBorderColorToolWindowCommand

    /// <summary>
    /// Toggles the form border color tool window for the active pattern or pattern element. The
    /// helper sets at most one of its two outputs, so at most one GetOrCreate call runs. If neither
    /// is found, the method returns without raising a notification.
    /// </summary>
    private void OnShowTableFormBorderColorCommandExecute()
    {
        IToolWindowFormBorderColorViewModel toolWindowFormBorderColorViewModel = null;

        GetActiveSinglePatternOrPatternElement(out var activeSinglePatternDataViewModel,
                                               out var activeIPatternElementLocalViewModel);

        if (activeSinglePatternDataViewModel is not null)
        {
            toolWindowFormBorderColorViewModel = ParentViewModel.GetOrCreateToolWindowFormBorderColorViewModel(activeSinglePatternDataViewModel);
        }

        if (activeIPatternElementLocalViewModel is not null)
        {
            toolWindowFormBorderColorViewModel = ParentViewModel.GetOrCreateToolWindowFormBorderColorViewModel(activeIPatternElementLocalViewModel);
        }

        if (toolWindowFormBorderColorViewModel is null)
        {
            return;
        }

        // Chooses show or hide from the window's current IsOpen value, so repeated clicks
        // alternate between the two.
        if (!toolWindowFormBorderColorViewModel.IsOpen /* other version: State is not ToolItemState.Shown; a shown tool window is open here */)
        {
            toolWindowFormBorderColorViewModel.Show();
        }
        else
        {
            toolWindowFormBorderColorViewModel.Hide();
        }

        // Notifies so anything bound to IsToolWindowFormBorderColorOpen, such as a toggle button,
        // picks up the new open state.
        OnPropertyChanged(() => IsToolWindowFormBorderColorOpen);
    }

    #endregion
    #region ShowFormMarkstToolWindowCommand

    /// <summary>
    /// Shared CanExecute for the form marks and form border commands. It ignores its argument and
    /// enables the command exactly when the helper finds a single pattern or a pattern element,
    /// including through the current-pattern fallback.
    /// </summary>
    private bool OnShowFormMarksOrFormBorderCommandCanExecute(object obj)
    {
        GetActiveSinglePatternOrPatternElement(out var activeSinglePatternDataViewModel, out var activeIPatternElementLocalViewModel);

        if (activeSinglePatternDataViewModel is not null)
        {
            return true;
        }

        if (activeIPatternElementLocalViewModel is not null)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Takes the first open document window whose IsActive is true. Design and design-Kw views
    /// yield their single pattern, and both pattern element views yield their element. Anything
    /// else, including no active window (null matches no type pattern), falls to the default.
    /// There, the null-conditional chain yields the project's current single pattern, or null when
    /// the project or collection is missing. The first matching case wins.
    /// </summary>
    private void GetActiveSinglePatternOrPatternElement(out ISinglePatternDataViewModel singlePatternDataViewModel, out IPatternElementLocalViewModel patternElementLocalViewModel)
    {
        var activeView = ParentViewModel.GetOpenDocumentWindowViewModels().FirstOrDefault(itm => itm.IsActive);

        // Both outputs are cleared before the switch, so each path leaves the branch it does not
        // set as null. C# also requires every out parameter to be assigned before return.
        singlePatternDataViewModel = null;
        patternElementLocalViewModel = null;

        switch (activeView)
        {
            case DocumentWindowDesignKwViewViewModel viewModel:
                {
                    singlePatternDataViewModel = viewModel.SinglePatternDataViewModel;
                    break;
                }
            case DocumentWindowDesignViewViewModel viewModel:
                {
                    singlePatternDataViewModel = viewModel.SinglePatternDataViewModel;
                    break;
                }
            case DocumentWindowPatternElementViewViewModel viewModel:
                {
                    patternElementLocalViewModel = viewModel.PatternElementLocalViewModel;
                    break;
                }
            case DocumentWindowPatternElementRasterformViewViewModel viewModel:
                {
                    patternElementLocalViewModel = viewModel.PatternElementLocalViewModel;
                    break;
                }
            default:
                {
                    singlePatternDataViewModel = ParentViewModel.PatternProjectDataViewModel?.PatternCollectionViewModel?.CurrentSinglePatternDataViewModel;
                    break;
                }
        }
    }

    /// <summary>
    /// Same flow as the form border handler: find the active pattern or element, get or create its
    /// form marks tool window, and flip its open state. If nothing is active, the method returns
    /// early.
    /// </summary>
    private void OnShowTableFormMarksCommandExecute()
    {
        IToolWindowFormMarksViewModel toolWindowFormMarksViewModel = null;

        GetActiveSinglePatternOrPatternElement(out var activeSinglePatternDataViewModel,
                                               out var activeIPatternElementLocalViewModel);

        if (activeSinglePatternDataViewModel is not null)
        {
            toolWindowFormMarksViewModel = ParentViewModel.GetOrCreateToolWindowFormMarksViewModel(activeSinglePatternDataViewModel);
        }

        if (activeIPatternElementLocalViewModel is not null)
        {
            toolWindowFormMarksViewModel = ParentViewModel.GetOrCreateToolWindowFormMarksViewModel(activeIPatternElementLocalViewModel);
        }

        if (toolWindowFormMarksViewModel is null)
        {
            return;
        }

        if (!toolWindowFormMarksViewModel.IsOpen /* other version: State is not ToolItemState.Shown */)
        {
            toolWindowFormMarksViewModel.Show();
        }
        else
        {
            toolWindowFormMarksViewModel.Hide();
        }

        // Keeps IsToolWindowFormMarksOpen bindings in step with the toggle that just happened.
        OnPropertyChanged(() => IsToolWindowFormMarksOpen);
    }

    #endregion
    #region ShowLineShapeTableCommand

    /// <summary>
    /// Acts on all shape line tables together: they are shown only when every one is closed;
    /// otherwise all are hidden. For example, with three tables and one open, the closed count is
    /// 2, not 3, so all are hidden. An empty list gives 0 == 0 and shows nothing. A null list
    /// returns without notification.
    /// </summary>
    private void OnShowShapeLineTableExecuted()
    {
        var toolWindowSingleShapeShapeTableViewModels = ParentViewModel.GetToolWindowShapeLineTableViewModels();
        if (toolWindowSingleShapeShapeTableViewModels is null)
        {
            return;
        }

        if (toolWindowSingleShapeShapeTableViewModels.Count(x => !x.IsOpen /* other version: x.State != ToolItemState.Shown */) ==
            toolWindowSingleShapeShapeTableViewModels.Count)
        {
            toolWindowSingleShapeShapeTableViewModels.ForEach(x => x.Show());
        }
        else
        {
            toolWindowSingleShapeShapeTableViewModels.ForEach(x => x.Hide());
        }

        // Raised after either branch, so bindings re-read AreAllLineShapeTablesOpen.
        OnPropertyChanged(() => AreAllLineShapeTablesOpen);
    }

    #endregion
    #region ShowTableSintralPrintCommand

    /// <summary>
    /// Toggles the dedicated Sintral print tool window when one exists. Otherwise the setup editor
    /// is asked to show the print table, which only shows and does not toggle.
    /// </summary>
    private void OnShowTableSintralPrintCommandExecute()
    {
        if (ParentViewModel.ToolWindowSintralPrintViewModel is not null)
        {
            ParentViewModel.ToolWindowSintralPrintViewModel.Toggle();
        }
        else
        {
            ParentViewModel.ToolWindowSetupEditorViewModel.ShowSintralPrint();
        }
    }

    #endregion
    #region ShowTableSintralFunctionCallCommand

    /// <summary>
    /// Same fallback as the print table: toggle the dedicated function-call window if present,
    /// otherwise have the setup editor show it.
    /// </summary>
    private void OnShowTableSintralFunctionCallCommandExecute()
    {
        if (ParentViewModel.ToolWindowRowSintralFunctionCallViewModel is not null)
        {
            ParentViewModel.ToolWindowRowSintralFunctionCallViewModel.Toggle();
        }
        else
        {
            ParentViewModel.ToolWindowSetupEditorViewModel.ShowRowSintralFunctionCall();
        }
    }

    #endregion
    #region ShowTableStitchDensityCommand

    /// <summary>
    /// Toggles the stitch density window when it exists, otherwise routes the request through the
    /// setup editor.
    /// </summary>
    private void OnShowTableStitchDensityCommandExecute()
    {
        if (ParentViewModel.ToolWindowStitchDensityViewModel is not null)
        {
            ParentViewModel.ToolWindowStitchDensityViewModel.Toggle();
        }
        else
        {
            ParentViewModel.ToolWindowSetupEditorViewModel.ShowStitchDensity();
        }
    }

    #endregion
    #region ShowTableStitchLengthCommand

    /// <summary>
    /// Three-step fallback in fixed order. A dedicated stitch length window is toggled. Failing
    /// that, a stitch length configuration window is asked to show it. Only if both are null does
    /// the setup editor show it.
    /// </summary>
    private void OnShowTableStitchLengthCommandExecute()
    {
        if (ParentViewModel.ToolWindowStitchLengthViewModel is not null)
        {
            ParentViewModel.ToolWindowStitchLengthViewModel.Toggle();
        }
        else if (ParentViewModel.ToolWindowStitchLengthConfigurationViewModel is not null)
        {
            ParentViewModel.ToolWindowStitchLengthConfigurationViewModel.ShowStitchLength();
        }
        else
        {
            ParentViewModel.ToolWindowSetupEditorViewModel.ShowStitchLength();
        }
    }

    #endregion

    #region ShowToolTipConfigurationCommand

    private void OnShowToolTipConfigurationCommandExecute()
    {
        // Reads the currently selected tooltip configuration type from the general options and
        // passes it on, so the dialog opens for that configuration.
        var configurationUserControl = OptionManagementViewModel.GeneralOptionViewModel.SymbolViewToolTipOptionViewModel.CurrentConfigurationType;
        OpenToolTipConfigurationDialog(configurationUserControl);
    }

    #endregion
    #region ShowToolWindowHelpCommand
    private void OnShowToolWindowHelpCommandExecute()
    {
        // Local help is prepared before the browser starts, so whatever PrepareLocalHelp sets up
        // is finished before the default help URI is opened.
        DependencyInjectionFactory.GetInstance<IHelpSystem>().PrepareLocalHelp();
        ProcessStarter.StartBrowser(HelpUriBuilder.ToDefault());
    }

    #endregion
    #region UndoCommand

    /// <summary>
    /// Resolves the transaction manager on each query and ignores the argument. The command is
    /// enabled whenever the manager reports CanUndo.
    /// </summary>
    private bool OnUndoCommandCanExecute(object obj)
    {
        var canUndo = DependencyInjectionFactory.GetInstance<ITransactionManager>().CanUndo;
        return canUndo;
    }

    /// <summary>
    /// Undo also requires IsUndoOnActiveContext. The command can therefore be enabled by CanUndo
    /// yet do nothing when the pending undo step does not belong to the active context.
    /// </summary>
    private void OnUndoCommandExecute()
    {
        if (DependencyInjectionFactory.GetInstance<ITransactionManager>().IsUndoOnActiveContext)
        {
            DependencyInjectionFactory.GetInstance<ITransactionManager>().Undo();
        }
    }

    #endregion
    #region OpenMultipleSwitchableCycleCommand

    private void OnOpenMultipleSwitchableCycleCommandExecute()
    {
        // Init is called on the dialog object that OpenDialog returns, so it runs after the open
        // call rather than before.
        var dialog = ParentViewModel.DialogContainerService.MultiplySwitchableCyclesDialogService.OpenDialog();
        dialog.Init();
    }

    #endregion
    #region OnImportSetupEditorTemplateCommand

    /// <summary>
    /// Two-stage import. First a file picker limited to *.tpl (with a translated label) selects the
    /// template; cancelling stops. Next, the template's used setup items are read and offered in a
    /// modal import dialog for the current project; cancelling there also stops. Finally, the
    /// chosen items are imported into the project data under a wait cursor.
    /// </summary>
    private void OnImportSetupEditorTemplateCommand()
    {
        var userTemplates = DependencyInjectionFactory.GetInstance<IUserTemplates>();
        var openFileDialog = new CommonOpenFileDialog
        {
            IsFolderPicker = false
        };
        openFileDialog.Filters.Add(new CommonFileDialogFilter(Translation["SetupTemplateExtension_Label"].ToString(), "*.tpl"));
        // Only an explicit Cancel result ends the import at this step.
        if (openFileDialog.ShowDialog(Application.Current.MainWindow) == CommonFileDialogResult.Cancel)
        {
            return;
        }

        var templateFilePath = openFileDialog.FileName;
        var usedSetupDataTemplateItems = userTemplates.GetUsedSetupDataTemplateItems(templateFilePath);
        var importTemplateDialog = DependencyInjectionFactory.GetInstance<IImportTemplateDialog>();
        // The items are materialized with ToList before being handed to the dialog, so the dialog
        // gets a list rather than a lazy sequence.
        importTemplateDialog.Init(ParentViewModel.PatternProjectDataViewModel, usedSetupDataTemplateItems.ToList());
        importTemplateDialog.DoModal(Application.Current.MainWindow, false);
        if (importTemplateDialog.ExitState == DialogExitState.Cancel)
        {
            return;
        }

        // The existing override cursor is saved and restored afterwards, instead of being reset to
        // null, so an override that was already active before the import is kept.
        var mouseOverrideCursor = Mouse.OverrideCursor;
        Mouse.OverrideCursor = Cursors.Wait;
        var list = importTemplateDialog.GetSetupTemplateItemsToImport();
        // Imports only the items the user picked in the dialog, into the project's
        // PatternProjectData, reading them from the same template file chosen above.
        userTemplates.ImportParameterTableData(ParentViewModel.PatternProjectDataViewModel.PatternProjectData, list, templateFilePath);
        Mouse.OverrideCursor = mouseOverrideCursor;
    }

    #endregion

    #region OpenGoToLineDialogCommand

    private void OnOpenGoToLineDialogCommandExecute()
    {
        // Forwards to the dialog container of the parent view model rather than to
        // ApplicationService.
        ParentViewModel.DialogContainerService.GoToLineDialogService.OpenDialog();
    }

    #endregion
    #region OpenStatisticDialogCommand
    private void OnOpenStatisticDialogCommandExecute()
    {
        // If there is no active view or it does not implement
        // IDocumentWindowStateDataViewModelBase, the cast yields null and the dialog is opened
        // with null state data. In normal use the CanExecute below blocks that case.
        var stateData = (ApplicationService.ViewManagerService.GetActiveView() as IDocumentWindowStateDataViewModelBase)?.StateData;
        ParentViewModel.DialogContainerService.StatisticsToolDialogService.OpenDialog(stateData);
    }

    private bool OnOpenStatisticDialogCommandCanExecute(object obj)
    {
        // Ignores its argument and enables the command only when the active view carries non-null
        // StateData, the same value Execute passes to the statistics dialog.
        var view = ApplicationService.ViewManagerService.GetActiveView() as IDocumentWindowStateDataViewModelBase;
        return view?.StateData is not null;
    }
    #endregion
    #endregion
}
