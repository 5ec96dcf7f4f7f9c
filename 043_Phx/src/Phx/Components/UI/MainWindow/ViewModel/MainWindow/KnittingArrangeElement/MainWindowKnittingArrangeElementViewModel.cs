/*
 * Main window for editing one module arrangement as a single-document application. The constructor
 * takes the project data and file options from the arrangement's collection and switches the shape
 * service to line shaping. It builds the ribbon, registers the tool windows, and opens one raster
 * view for the arrangement's state data, which becomes the single document. Language changes and
 * cleanup reach that document before the shared base. Closing saves options with a flag that tells
 * whether the arrangement was loaded from the database.
 */
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.RasterView;
using Phx.Components.UI.MainWindow.ViewModel.Ribbon.KnittingArrangeElement;
using Phx.Components.ViewModelFactory.Option.FileOption;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;
using Phx.Components.ViewModelFactory.PatternProject.KnittingArrangeElementCollection;

namespace Phx.Components.UI.MainWindow.ViewModel.MainWindow.KnittingArrangeElement;

public class MainWindowKnittingArrangeElementViewModel : MainWindowViewModelBase
{
    public MainWindowKnittingArrangeElementViewModel(IModuleArrangementLocalViewModel moduleArrangementLocalViewModel) : base(moduleArrangementLocalViewModel.ModuleArrangementCollectionViewModel.PatternProjectDataViewModel, MainWindowType.KnittingArrangeElement)
    {
        // Marks the window as holding one document, returned by
        // GetSingleDocumentApplicationContent.
        IsSingleDocumentApplication = true;
        ModuleArrangementLocalViewModel = moduleArrangementLocalViewModel;
        // The cast throws if the project's file option view model is not a knitting arrangement
        // option view model.
        FileOptionViewModel = (IKnittingArrangeElementOptionViewModel)PatternProjectDataViewModel.FileOptionViewModel;
        DependencyInjectionFactory.GetInstance<IApplicationService>().ShapeService.ShapingBase = DependencyInjectionFactory.GetInstance<Business.IShapingLineShape>();

        // The flag is set only from the arrangement's metadata and is read again when options are
        // saved on close.
        if (ModuleArrangementLocalViewModel.ModuleArrangementData.MetaData.IsFromDb)
        {
            IsLoadedFromRepository = true;
        }

        RibbonViewModel = new RibbonKnittingArrangeElementViewModel(this, ModuleArrangementLocalViewModel);

        InitToolWindowViewModels();

        // OpenView's result is cast with 'as'. If it is not a module arrangement raster document
        // window, SingleDocumentViewModel stays null and nothing is selected.
        var docToInit = ViewManagerService.OpenView(new OpenRasterViewMaParameter()
        {
            StateData = ModuleArrangementLocalViewModel.ModuleArrangementData.StateData,
            ModuleArrangementLocalViewModel = ModuleArrangementLocalViewModel
        }) as DocumentWindowMaViewViewModel;
        if (docToInit != null)
        {
            SingleDocumentViewModel = docToInit;
            // The opened document is marked as selected right after it is stored.
            SingleDocumentViewModel.IsSelected = true;
        }
    }

    internal override DocumentWindowViewModelBase GetSingleDocumentApplicationContent()
    {
        return SingleDocumentViewModel;
    }

    public new RibbonKnittingArrangeElementViewModel RibbonViewModel
    {
        get => (RibbonKnittingArrangeElementViewModel)base.RibbonViewModel;
        internal set => base.RibbonViewModel = value;
    }

    public new IKnittingArrangeElementOptionViewModel FileOptionViewModel
    {
        get => (IKnittingArrangeElementOptionViewModel)base.FileOptionViewModel;
        internal set => base.FileOptionViewModel = value;
    }

    public DocumentWindowMaViewViewModel SingleDocumentViewModel { get; }

    public IModuleArrangementLocalViewModel ModuleArrangementLocalViewModel { get; }

    public bool IsLoadedFromRepository { get; }

    public override void OnLanguageChanged()
    {
        // The document switches language first, then the base handles the change.
        SingleDocumentViewModel.ChangeLanguage();
        base.OnLanguageChanged();
    }

    /// <summary>
    /// Each step can cancel: the base handler, then the save-changes check, where false cancels.
    /// Options are saved and cleanup runs only when both steps allow closing.
    /// </summary>
    protected override void OnClosingCommandExecute(System.ComponentModel.CancelEventArgs e)
    {
        base.OnClosingCommandExecute(e);
        if (e.Cancel)
        {
            return;
        }

        e.Cancel = !MainWindowClosingShouldSaveChanges();

        if (e.Cancel)
        {
            return;
        }

        // Passes whether the arrangement came from the database, as the color arrangement window
        // does.
        SaveOptionBeforeClose(IsLoadedFromRepository);

        Cleanup();
    }

    public override void Cleanup()
    {
        // The single document is cleaned up before the shared main window state.
        SingleDocumentViewModel.Cleanup();
        base.Cleanup();
    }

    protected override void OpenAnyViewAfterLayoutReload()
    {
        // Empty because it cannot be done if the view is reloading together with the viewmodel.
    }

    /// <summary>
    /// The action is looked up before the base handler runs. If the base leaves the key unhandled
    /// and it maps to CreateJacquardDialog, the ribbon command runs when it can execute. The key is
    /// then reported as handled even if the command did not run.
    /// </summary>
    public override bool HandleHotKey(System.Windows.Input.KeyEventArgs e)
    {
        HotkeyActions hotkeyAction = HotkeyConfiguration.GetHotKeyAction(this, e);
        bool isHandled = BaseHandleHotKey(e);

        if (isHandled == false && hotkeyAction == HotkeyActions.CreateJacquardDialog)
        {
            if (RibbonViewModel.ShowCreateJacquardDialogCommand.CanExecute())
            {
                RibbonViewModel.ShowCreateJacquardDialogCommand.Execute();
            }

            return true;
        }

        return isHandled;
    }

    /// <summary>
    /// Registers the same tool windows as the color arrangement window, in one
    /// BeginUpdate/EndUpdate batch, so the collection changes as a single update.
    /// </summary>
    private void InitToolWindowViewModels()
    {
        ToolWindowItems.BeginUpdate();

        InitToolWindowSetupDataViewModel(PatternProjectDataViewModel);
        InitToolWindowSintralPrintViewModel(PatternProjectDataViewModel.TableSintralPrintViewModel);
        InitToolWindowRowSintralFunctionCallViewModel(PatternProjectDataViewModel.TableRowSintralFunctionCallViewModel);
        InitToolWindowTableYarnDefinitionViewModel(PatternProjectDataViewModel.TableYarnViewModel);
        InitToolWindowJacquardViewModel(PatternProjectDataViewModel.TableJacquardViewModel);
        InitToolWindowNeedleActionViewModel(PatternProjectDataViewModel);
        InitToolWindowKnittingElementViewModel();
        InitToolWindowPatternColorViewModel(PatternProjectDataViewModel);
        InitToolWindowColorViewModel(PatternProjectDataViewModel.TableColorViewModel);
        InitToolWindowOverviewViewModel();
        InitToolWindowFileReportViewModel();
        InitToolWindowGlobalStatusMonitorViewModel();
        // The true flag is passed to both the multi-system color and the plating color
        // initializers, just as in the other main windows.
        InitToolWindowMultiSystemColorViewModel(PatternProjectDataViewModel, true);
        InitToolWindowPlatingColorViewModel(PatternProjectDataViewModel, true);
        InitToolWindowDebuggingViewModel();
        InitToolWindowCommentViewModel();
        ToolWindowItems.EndUpdate();
    }
}
