/*
 * Main window for a design pattern project. The constructor takes the file options straight from
 * the project and switches the shape service to line shaping. It builds the ribbon, registers the
 * tool windows, and then lets the ribbon set up single pattern management. Typed properties expose
 * the content of the configuration and machine configuration tool windows. Closing, cleanup,
 * language changes and hotkeys go through the ribbon and the shared main window base. Several
 * hotkeys are routed to ribbon commands.
 */
using Phx.Components.Business;
using Phx.Components.Crud.Repository;
using Phx.Components.Data;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Common;
using Phx.Components.UI.BasicControls.Common.ViewModel;
using Phx.Components.UI.BasicControls.Controls.DelegateCommand;
using Phx.Components.UI.BasicControls.Dialogs;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.MainWindow.ViewModel.Ribbon.DesignPattern;
using Phx.Components.UI.VmControls.Common.SyntaxEditor;
using Phx.Components.UI.VmControls.Pattern.Comment;
using Phx.Components.UI.VmControls.Pattern.Configuration;
using Phx.Components.UI.VmControls.Pattern.ShapeSetting.ShapeConfiguration;
using Phx.Components.ViewModelFactory.PatternProject;
using System.ComponentModel;

namespace Phx.Components.UI.MainWindow.ViewModel.MainWindow.DesignPattern;

public class MainWindowDesignPatternViewModel : MainWindowViewModelBase
{
    /// <summary>
    /// Backing field for IsDebugger; it starts as false.
    /// </summary>
    private bool isDebugger;

    public MainWindowDesignPatternViewModel(IPatternProjectDataViewModel patternProjectDataViewModel) : base(patternProjectDataViewModel, MainWindowType.DesignPattern)
    {
        // No cast is needed here, unlike the arrangement windows, which narrow the option view
        // model to their own type.
        FileOptionViewModel = PatternProjectDataViewModel.FileOptionViewModel;
        DependencyInjectionFactory.GetInstance<IApplicationService>().ShapeService.ShapingBase = DependencyInjectionFactory.GetInstance<IShapingLineShape>();

        // Ribbon needs to get built before initializing tool windows.
        RibbonViewModel = new RibbonDesignPatternViewModel(this);
        InitToolWindowViewModels();
        // Runs after InitToolWindowViewModels, so the tool windows exist when single pattern
        // management starts.
        RibbonViewModel.InitSinglePatternManagement();
    }

    /// <summary>
    /// The cast throws if the configuration tool window's content is not a ConfigurationViewModel.
    /// </summary>
    public ConfigurationViewModel ConfigurationViewModel
    {
        get { return (ConfigurationViewModel)ToolWindowConfigurationViewModel.ContentViewModel; }
    }

    /// <summary>
    /// Same pattern as ConfigurationViewModel: the machine configuration tool window's content is
    /// cast to its concrete view model type.
    /// </summary>
    public VmControls.Pattern.MachineConfiguration.MachineConfigurationViewModel ToolWindowMachineViewModel
    {
        get { return (VmControls.Pattern.MachineConfiguration.MachineConfigurationViewModel)ToolWindowMachineConfigurationViewModel.ContentViewModel; }
    }

    public new RibbonDesignPatternViewModel RibbonViewModel
    {
        get => (RibbonDesignPatternViewModel)base.RibbonViewModel;
        internal set => base.RibbonViewModel = value;
    }

    public bool IsDebugger
    {
        get => isDebugger;
        set
        {
            // Comparing first means that setting the current value again raises no change
            // notification.
            if (isDebugger != value)
            {
                isDebugger = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public override void Cleanup()
    {
        // The ribbon is cleaned up before the shared base state.
        RibbonViewModel.Cleanup();
        base.Cleanup();
    }

    public override void OnLanguageChanged()
    {
        // Ribbon texts are refreshed before the base handles the language change.
        RibbonViewModel.OnLanguageChanged();
        base.OnLanguageChanged();
    }

    protected override void OnClosingCommandExecute(System.ComponentModel.CancelEventArgs e)
    {
        base.OnClosingCommandExecute(e);
        if (e.Cancel)
        {
            return;
        }

        // A false result from the save-changes check cancels closing, and the remaining steps are
        // skipped.
        e.Cancel = !MainWindowClosingShouldSaveChanges();

        if (e.Cancel)
        {
            return;
        }

        // Always false here, whereas the arrangement windows pass whether their data came from the
        // database.
        SaveOptionBeforeClose(false);

        Cleanup();
    }

    /// <summary>
    /// After a layout reload, the design state raster view is reopened through its ribbon command,
    /// but only if the command can execute.
    /// </summary>
    protected override void OpenAnyViewAfterLayoutReload()
    {
        if (RibbonViewModel.ShowRasterViewDesignStateCommand.CanExecute())
        {
            RibbonViewModel.ShowRasterViewDesignStateCommand.Execute();
        }
    }

    public override bool HandleHotKey(System.Windows.Input.KeyEventArgs e)
    {
        // The action is resolved before the base runs, so the switch below works on the key's
        // mapped action.
        HotkeyActions hotkeyAction = HotkeyConfiguration.GetHotKeyAction(this, e);
        bool isHandled = BaseHandleHotKey(e);
        // Only keys the base left unhandled reach the switch. ImportSetup,
        // ShowFabricView2ExpandedState and CreateJacquardDialog run their ribbon command when it
        // can execute and return true either way. Any other action returns the base result.
        if (!isHandled)
        {
            switch (hotkeyAction)
            {
                case HotkeyActions.ImportSetup:
                    if (RibbonViewModel.ImportSetupCommand.CanExecute())
                    {
                        RibbonViewModel.ImportSetupCommand.Execute();
                    }
                    return true;

                case HotkeyActions.ShowFabricView2ExpandedState:

                    if (RibbonViewModel.ShowFabricView2ExpandedStateCommand.CanExecute())
                    {
                        RibbonViewModel.ShowFabricView2ExpandedStateCommand.Execute();
                    }

                    return true;

                case HotkeyActions.CreateJacquardDialog:

                    if (RibbonViewModel.ShowCreateJacquardDialogCommand.CanExecute())
                    {
                        RibbonViewModel.ShowCreateJacquardDialogCommand.Execute();
                    }
                    return true;
            }
        }
        return isHandled;
    }

    /// <summary>
    /// Adds every tool window in one BeginUpdate/EndUpdate batch. The project's shape collection
    /// view model feeds the shape, knitting range, stitch density, mark property, line attribute
    /// and shape configuration windows.
    /// </summary>
    private void InitToolWindowViewModels()
    {
        ToolWindowItems.BeginUpdate();
        InitToolWindowStitchLengthViewModel(PatternProjectDataViewModel);
        InitToolWindowTableYarnDefinitionViewModel(PatternProjectDataViewModel.TableYarnViewModel);
        InitToolWindowYarnToColorAssignmentViewModel(PatternProjectDataViewModel.TableYarnToColorAssignmentViewModel);
        InitToolWindowJacquardViewModel(PatternProjectDataViewModel.TableJacquardViewModel);
        InitToolWindowNeedleActionViewModel(PatternProjectDataViewModel);
        InitToolWindowKnittingElementViewModel();
        InitToolWindowCaViewModel();
        InitToolWindowMaViewModel();
        InitToolWindowPatternElementViewModel(PatternProjectDataViewModel.PatternElementCollectionViewModel);
        InitToolWindowYarnElementViewModel(PatternProjectDataViewModel.YarnElementCollectionViewModel);
        InitToolWindowShapeViewModel(PatternProjectDataViewModel.ShapeCollectionViewModel);
        InitToolWindowPatternColorViewModel(PatternProjectDataViewModel);
        InitToolWindowColorViewModel(PatternProjectDataViewModel.TableColorViewModel);
        InitToolWindowConfigurationViewModel(PatternProjectDataViewModel.PatternCollectionViewModel);
        InitToolWindowOverviewViewModel();
        InitToolWindowFileReportViewModel();
        InitToolWindowGlobalStatusMonitorViewModel();
        InitToolWindowMultiSystemColorViewModel(PatternProjectDataViewModel, true);
        InitToolWindowPlatingColorViewModel(PatternProjectDataViewModel, true);
        InitToolWindowKnittingRangeViewModel(PatternProjectDataViewModel.ShapeCollectionViewModel);
        // The stitch density window is named by a text resource key, passed as a string via
        // nameof.
        InitToolWindowStitchDensity(PatternProjectDataViewModel.ShapeCollectionViewModel, nameof(Resources.PhxTexts.Pattern_Tables_ShapeStitchDensityTable_ToolwindowName));
        // The false flag is passed through to the shape mark property tool window; its meaning is
        // decided by the base initializer.
        InitToolWindowShapeMarkPropertyViewModel(PatternProjectDataViewModel.ShapeCollectionViewModel, false);
        InitToolWindowShapeLineDetailViewModel();
        InitToolWindowShapeLineAttributeViewModel(PatternProjectDataViewModel.ShapeCollectionViewModel);
        InitToolWindowShapeElementPropertyViewModel();
        InitToolWindowShapeConfigurationViewModel(PatternProjectDataViewModel.ShapeCollectionViewModel);
        InitToolWindowOrderViewModel(PatternProjectDataViewModel.PatternCollectionViewModel);
        InitToolWindowColorCombinationViewModel();
        InitToolWindowDebuggingViewModel();
        InitToolWindowCommentViewModel();
        InitToolWindowOutputMessagesViewModel(PatternProjectDataViewModel);
        InitToolWindowMachineConfigurationViewModel(PatternProjectDataViewModel);
        ToolWindowItems.EndUpdate();
    }
}
