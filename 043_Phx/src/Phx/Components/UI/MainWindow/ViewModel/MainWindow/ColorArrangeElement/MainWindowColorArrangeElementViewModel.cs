/*
 * Main window for editing one color arrangement as a single-document application. The constructor
 * takes the project data and file options from the arrangement's collection and switches the shape
 * service to line shaping. It then builds the ribbon, registers the tool windows, and opens one
 * raster view for the arrangement's state data, keeping that view as the single document. Cleanup
 * and language changes go to that document before the shared base. Closing saves options with a
 * flag that tells whether the arrangement came from the database.
 */
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.RasterView;
using Phx.Components.UI.MainWindow.ViewModel.Ribbon.ColorArrangeElement;
using Phx.Components.ViewModelFactory.Option.FileOption;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;
using Phx.Components.ViewModelFactory.PatternProject.ColorArrangeElementCollection;

namespace Phx.Components.UI.MainWindow.ViewModel.MainWindow.ColorArrangeElement;

public class MainWindowColorArrangeElementViewModel : MainWindowViewModelBase
{
    public MainWindowColorArrangeElementViewModel(IColorArrangementLocalViewModel colorArrangementLocalViewModel)
        : base(colorArrangementLocalViewModel.ColorArrangementCollectionViewModel.PatternProjectDataViewModel, MainWindowType.ColorArrangeElement)
    {
        // Marks the window as holding one document, which GetSingleDocumentApplicationContent
        // supplies.
        IsSingleDocumentApplication = true;
        ColorArrangementLocalViewModel = colorArrangementLocalViewModel;
        // The cast throws if the project's file option view model is not a color arrangement
        // option view model.
        FileOptionViewModel = (IColorArrangeElementOptionViewModel)PatternProjectDataViewModel.FileOptionViewModel;
        DependencyInjectionFactory.GetInstance<IApplicationService>().ShapeService.ShapingBase = DependencyInjectionFactory.GetInstance<Business.IShapingLineShape>();

        // This is the only place IsLoadedFromRepository is set; SaveOptionBeforeClose reads it
        // when the window closes.
        if (ColorArrangementLocalViewModel.ColorArrangementData.MetaData.IsFromDb)
        {
            IsLoadedFromRepository = true;
        }

        RibbonViewModel = new RibbonColorArrangeElementViewModel(this, ColorArrangementLocalViewModel);

        InitToolWindowViewModels();

        // The result is cast with 'as'. If OpenView returns anything other than a color
        // arrangement raster document window, SingleDocumentViewModel stays null and no document
        // is selected.
        var docToInit = ViewManagerService.OpenView(new OpenRasterViewCaParameter()
        {
            StateData = ColorArrangementLocalViewModel.ColorArrangementData.StateData,
            ColorArrangementLocalViewModel = ColorArrangementLocalViewModel
        }) as DocumentWindowCaViewViewModel;
        if (docToInit != null)
        {
            SingleDocumentViewModel = docToInit;
            SingleDocumentViewModel.IsSelected = true;
        }
    }

    internal override DocumentWindowViewModelBase GetSingleDocumentApplicationContent()
    {
        return SingleDocumentViewModel;
    }

    public new RibbonColorArrangeElementViewModel RibbonViewModel
    {
        get => (RibbonColorArrangeElementViewModel)base.RibbonViewModel;
        internal set => base.RibbonViewModel = value;
    }

    public new IColorArrangeElementOptionViewModel FileOptionViewModel
    {
        get => (IColorArrangeElementOptionViewModel)base.FileOptionViewModel;
        internal set => base.FileOptionViewModel = value;
    }

    public DocumentWindowCaViewViewModel SingleDocumentViewModel { get; }

    public IColorArrangementLocalViewModel ColorArrangementLocalViewModel { get; }

    public bool IsLoadedFromRepository { get; }

    /// <summary>
    /// Closing stops at the first veto: the base handler, then the save-changes check, where false
    /// cancels. Options are saved and everything cleaned up only when neither step cancels.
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

        // The metadata flag decides how options are saved; the design pattern window always passes
        // false here.
        SaveOptionBeforeClose(IsLoadedFromRepository);

        Cleanup();
    }

    protected override void OpenAnyViewAfterLayoutReload()
    {
        // Empty because it cannot be done if the view is reloading together with the viewmodel.
    }

    /// <summary>
    /// The single document is cleaned up first, then the shared main window state.
    /// </summary>
    public override void Cleanup()
    {
        SingleDocumentViewModel.Cleanup();
        base.Cleanup();
    }

    public override void OnLanguageChanged()
    {
        // The document's texts are switched before the base handles the language change.
        SingleDocumentViewModel.ChangeLanguage();
        base.OnLanguageChanged();
    }

    /// <summary>
    /// The hotkey action is looked up first, then the base handler gets the key. This window acts
    /// only when the base leaves the key unhandled and it maps to CreateJacquardDialog. In that
    /// case the method returns true even if the command cannot execute.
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
    /// Registers the tool windows in one BeginUpdate/EndUpdate batch. This set includes setup data,
    /// Sintral print and row function call tables, which the design pattern window lacks. It has no
    /// shape, pattern element or order windows.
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
        InitToolWindowMultiSystemColorViewModel(PatternProjectDataViewModel, true);
        InitToolWindowPlatingColorViewModel(PatternProjectDataViewModel, true);
        InitToolWindowDebuggingViewModel();
        InitToolWindowCommentViewModel();
        ToolWindowItems.EndUpdate();
    }
}
