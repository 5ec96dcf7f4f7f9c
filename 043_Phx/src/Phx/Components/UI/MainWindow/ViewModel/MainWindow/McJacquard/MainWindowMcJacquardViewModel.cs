/*
 * Builds a single-document main window for one McJacquard pattern element. The constructor stores
 * the local view model, casts the file options, sets the shape service's shaping to a line-shape
 * instance and creates the ribbon. It then registers five tool windows and opens one Jacquard
 * raster view as the document. Language changes and cleanup reach that document before the base
 * class, and closing saves options with the repository flag only after both cancel checks pass.
 * Hotkeys go to the base handler alone.
 */
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;
using Phx.Components.Business;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.RasterView;
using Phx.Components.UI.MainWindow.ViewModel.Ribbon.McJacquard;
using Phx.Components.ViewModelFactory.Option.FileOption;
using Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection;
using System.Windows.Input;

namespace Phx.Components.UI.MainWindow.ViewModel.MainWindow.McJacquard;

public class MainWindowMcJacquardViewModel : MainWindowViewModelBase
{
    // P R O P E R T I E S   /////////////////////////////////////////////////
    public DocumentWindowJacquardViewViewModel? SingleDocumentViewModel { get; }

    // C O N S T R U C T O R   ///////////////////////////////////////////////
    public MainWindowMcJacquardViewModel(IPatternElementMcJacquardLocalViewModel patternElementMcJacquardLocalViewModel)
        : base(patternElementMcJacquardLocalViewModel.PatternElementCollectionViewModel.PatternProjectDataViewModel, MainWindowType.McJacquard)
    {
        IsSingleDocumentApplication = true;

        // Assigned before the ribbon and the view parameter, which both read it.
        PatternElementMcJacquardLocalViewModel = patternElementMcJacquardLocalViewModel;
        FileOptionViewModel = (IMcJacquardOptionViewModel)PatternProjectDataViewModel.FileOptionViewModel;

        DependencyInjectionFactory.GetInstance<IApplicationService>().ShapeService.ShapingBase = DependencyInjectionFactory.GetInstance<IShapingLineShape>();

        // Stays at its default of false unless MetaData.IsFromDb is true; SaveOptionBeforeClose
        // uses it later.
        if(PatternElementMcJacquardLocalViewModel.PatternElementData.MetaData.IsFromDb)
            IsLoadedFromRepository = true;

        RibbonViewModel = new RibbonMcJacquardViewModel(this, PatternElementMcJacquardLocalViewModel);

        InitToolWindowViewModels();

        // If OpenView returns anything other than a DocumentWindowJacquardViewViewModel, the
        // document property stays null.
        if(ViewManagerService.OpenView(new OpenRasterViewJacquardParameter
           {
               StateData = PatternElementMcJacquardLocalViewModel.PatternElementData.StateData,
               McJacquardPatternElement = PatternElementMcJacquardLocalViewModel.McJacquardPatternElementData
           }) is DocumentWindowJacquardViewViewModel view)
        {
            SingleDocumentViewModel = view;

            SingleDocumentViewModel.IsSelected = true;
        }
    }

    // O V E R R I D E   M E T H O D S   /////////////////////////////////////

    internal override DocumentWindowViewModelBase GetSingleDocumentApplicationContent()
    {
        // Returns the Jacquard view from the constructor, or null if none was opened.
        return SingleDocumentViewModel;
    }

    // P R O P E R T I E S   /////////////////////////////////////////////////

    public new RibbonMcJacquardViewModel RibbonViewModel { get => (RibbonMcJacquardViewModel)base.RibbonViewModel; internal set => base.RibbonViewModel = value; }
    public new IMcJacquardOptionViewModel FileOptionViewModel { get => (IMcJacquardOptionViewModel)base.FileOptionViewModel; internal set => base.FileOptionViewModel = value; }
    public IPatternElementMcJacquardLocalViewModel PatternElementMcJacquardLocalViewModel { get; }
    public bool IsLoadedFromRepository { get; }

    // P U B L I C   M E T H O D S   /////////////////////////////////////////

    public override void OnLanguageChanged()
    {
        // The document changes language before the base class does.
        SingleDocumentViewModel.ChangeLanguage();

        base.OnLanguageChanged();
    }

    protected override void OnClosingCommandExecute(CancelEventArgs e)
    {
        base.OnClosingCommandExecute(e);
        if(e.Cancel)
            return;

        // A false result from MainWindowClosingShouldSaveChanges cancels the close before anything
        // is saved or cleaned up.
        e.Cancel = !MainWindowClosingShouldSaveChanges();
        if(e.Cancel)
            return;

        SaveOptionBeforeClose(IsLoadedFromRepository);

        // Cleanup runs only after the close has passed both checks and the options have been
        // saved.
        Cleanup();
    }

    public override void Cleanup()
    {
        SingleDocumentViewModel.Cleanup();

        base.Cleanup();
    }

    protected override void OpenAnyViewAfterLayoutReload()
    {
    }

    public override bool HandleHotKey(KeyEventArgs e)
    {
        // This window adds no hotkeys of its own, so the result is whatever the base handler
        // returns.
        return BaseHandleHotKey(e);
    }

    // P R I V A T E   M E T H O D S   ///////////////////////////////////////

    private void InitToolWindowViewModels()
    {
        // Registers five tool windows, far fewer than the pattern element window.
        ToolWindowItems.BeginUpdate();

        InitToolWindowPatternColorViewModel(PatternProjectDataViewModel);
        InitToolWindowDebuggingViewModel();
        InitToolWindowGlobalStatusMonitorViewModel();
        InitToolWindowJacquardViewModel(PatternProjectDataViewModel.TableJacquardViewModel);
        InitToolWindowColorViewModel(PatternProjectDataViewModel.TableColorViewModel);

        ToolWindowItems.EndUpdate();
    }
}
