/*
 * Builds the main window for editing one knitting element as a single-document application. The
 * constructor stores the module, casts the project's file options and sets the shape service's
 * shaping to a line-shape instance. It then creates the ribbon, registers the tool windows and
 * opens one raster view, which becomes the window's document. Language changes and cleanup reach
 * that document before the base class. Closing can be cancelled by the base or by the save check,
 * and options are saved and cleanup runs only once the close goes ahead.
 */
using Phx.Components.UI.VmControls.Common.PredefinedDistortionList;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;
using Phx.Components.Business;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindow;
using Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.RasterView;
using Phx.Components.ViewModelFactory.Option.FileOption;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection;
using Phx.Components.UI.MainWindow.ViewModel.Ribbon.KnittingElement;
using System.Windows.Input;

namespace Phx.Components.UI.MainWindow.ViewModel.MainWindow.KnittingElement;

public class MainWindowKnittingElementViewModel : MainWindowViewModelBase
{
    // P R O P E R T I E S   /////////////////////////////////////////////////
    public DocumentWindowModuleViewViewModel? SingleDocumentViewModel { get; }

    // C O N S T R U C T O R   ///////////////////////////////////////////////
    public MainWindowKnittingElementViewModel(IModuleLocalViewModel moduleLocalViewModel)
        : base(moduleLocalViewModel.ModuleCollectionViewModel.PatternProjectDataViewModel, MainWindowType.KnittingElement)
    {
        IsSingleDocumentApplication = true;

        // Assigned first because the ribbon, the distortion list factory and the view parameter
        // below all read it.
        ModuleLocalViewModel = moduleLocalViewModel;
        // The cast throws InvalidCastException if the project's file option is not an
        // IKnittingElementOptionViewModel.
        FileOptionViewModel = (IKnittingElementOptionViewModel)PatternProjectDataViewModel.FileOptionViewModel;

        DependencyInjectionFactory.GetInstance<IApplicationService>().ShapeService.ShapingBase = DependencyInjectionFactory.GetInstance<IShapingLineShape>();

        // IsLoadedFromRepository is get-only, so it can be set only in the constructor; while
        // MetaData.IsFromDb is false it keeps its default of false, and the value is later passed
        // to SaveOptionBeforeClose.
        if(ModuleLocalViewModel.ModuleData.MetaData.IsFromDb)
            IsLoadedFromRepository = true;

        RibbonViewModel = new RibbonKnittingElementViewModel(this, ModuleLocalViewModel);

        InitToolWindowViewModels();

        // The pattern match leaves SingleDocumentViewModel null if OpenView returns null or any
        // object that is not a DocumentWindowModuleViewViewModel.
        if(ViewManagerService.OpenView(new OpenRasterViewKnittingElementParameter
           {
               StateData = ModuleLocalViewModel.ModuleData.StateData,
               ModuleViewModelBase = ModuleLocalViewModel,
               DoOpenWithFilterOption = false,
               FilterOptions = null,
               OpenFloating = false
           }) is DocumentWindowModuleViewViewModel view)
        {
            SingleDocumentViewModel = view;

            SingleDocumentViewModel.IsSelected = true;
        }
    }

    // O V E R R I D E   M E T H O D S   /////////////////////////////////////

    internal override DocumentWindowViewModelBase GetSingleDocumentApplicationContent()
    {
        return SingleDocumentViewModel;
    }

    // P R O P E R T I E S   /////////////////////////////////////////////////

    public new RibbonKnittingElementViewModel RibbonViewModel { get => (RibbonKnittingElementViewModel)base.RibbonViewModel; internal set => base.RibbonViewModel = value; }
    /// <summary>
    /// Hides the base property with a typed view: the getter casts whatever the base holds, and the
    /// internal setter writes through to the base, so both names refer to the same object.
    /// </summary>
    public new IKnittingElementOptionViewModel FileOptionViewModel { get => (IKnittingElementOptionViewModel)base.FileOptionViewModel; internal set => base.FileOptionViewModel = value; }
    public bool IsLoadedFromRepository { get; }

    public IModuleLocalViewModel ModuleLocalViewModel { get; }

    public string Name => ModuleLocalViewModel.ModuleData.MetaData.Name;

    public override void OnLanguageChanged()
    {
        SingleDocumentViewModel.ChangeLanguage();

        base.OnLanguageChanged();
    }

    // protected ///////////////////////////////////////////////////////////////

    protected override void OnClosingCommandExecute(CancelEventArgs e)
    {
        // The base handler runs first and may cancel; a false result from
        // MainWindowClosingShouldSaveChanges then cancels too, and in either case nothing is saved
        // or cleaned up.
        base.OnClosingCommandExecute(e);
        if(e.Cancel)
            return;

        e.Cancel = !MainWindowClosingShouldSaveChanges();
        if(e.Cancel)
            return;

        SaveOptionBeforeClose(IsLoadedFromRepository);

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
        HotkeyConfiguration.GetHotKeyAction(this, e);

        return BaseHandleHotKey(e);
    }
    
    // P R I V A T E   M E T H O D S   ///////////////////////////////////////

    private void InitToolWindowViewModels()
    {
        // Every tool window registration sits between BeginUpdate and EndUpdate, and a new one
        // belongs between these calls.
        ToolWindowItems.BeginUpdate();

        InitToolWindowSetupDataViewModel(PatternProjectDataViewModel);
        InitToolWindowSintralPrintViewModel(PatternProjectDataViewModel.TableSintralPrintViewModel);
        InitToolWindowRowSintralFunctionCallViewModel(PatternProjectDataViewModel.TableRowSintralFunctionCallViewModel);

        InitToolWindowNeedleActionViewModel(PatternProjectDataViewModel);
        InitToolWindowPatternColorViewModel(PatternProjectDataViewModel);
        InitToolWindowColorViewModel(PatternProjectDataViewModel.TableColorViewModel);

        InitToolWindowOverviewViewModel();
        InitToolWindowFileReportViewModel();

        InitToolWindowGlobalStatusMonitorViewModel();

        InitToolWindowMultiSystemColorViewModel(PatternProjectDataViewModel, true);
        InitToolWindowPlatingColorViewModel(PatternProjectDataViewModel, true);

        InitToolWindowDebuggingViewModel();
        InitToolWindowCommentViewModel();
        // The distortion list is supplied as a factory lambda, so
        // PredefinedDistortionListViewModel is built from ModuleLocalViewModel only when that
        // lambda is invoked; the SerializationId is a fixed constant, the same on every
        // construction.
        ToolWindowPredefinedDistortionListViewModel = new ToolWindowPredefinedDistortionListViewModel(this, () => new PredefinedDistortionListViewModel(ModuleLocalViewModel))
        {
            SerializationId = new Guid("D008A05C-169D-451E-910A-57BCE6823A47"),
            Title = "KnittingElement Distortions",
        };
        
        // Unlike the Init helpers above, this tool window is created here and has to be added to
        // ToolWindowItems explicitly.
        ToolWindowItems.Add(ToolWindowPredefinedDistortionListViewModel);

        ToolWindowItems.EndUpdate();
    }

    public ToolWindowPredefinedDistortionListViewModel? ToolWindowPredefinedDistortionListViewModel { get; set; }
}
