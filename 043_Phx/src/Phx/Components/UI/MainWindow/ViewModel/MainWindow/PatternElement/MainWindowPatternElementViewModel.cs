/*
 * Builds a single-document main window for one pattern element. The constructor stores the local
 * view model, casts the file options, sets the shape service's shaping to a line-shape instance,
 * creates the ribbon and registers the tool windows. It then opens a raster view whose parameter
 * type depends on the element's source and keeps that view as the only document. Language changes
 * and cleanup reach the document before the base class, and closing saves options with the
 * repository flag only after both cancel checks pass. One expert hotkey opens the create-Jacquard
 * dialog when the base handler leaves it unhandled.
 */
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;
using Phx.Components.Business;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.RasterView;
using Phx.Components.UI.MainWindow.ViewModel.Ribbon.PatternElement;
using Phx.Components.ViewModelFactory.Option.FileOption;
using Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection;
using System.Windows.Input;

namespace Phx.Components.UI.MainWindow.ViewModel.MainWindow.PatternElement;

public class MainWindowPatternElementViewModel : MainWindowViewModelBase
{
    // P R O P E R T I E S   /////////////////////////////////////////////////
    public DocumentWindowKnittingActionItemViewViewModelBase<IPatternElementLocalViewModel>? SingleDocumentViewModel { get; }

    // C O N S T R U C T O R   ///////////////////////////////////////////////
    public MainWindowPatternElementViewModel(IPatternElementLocalViewModel patternElementLocalViewModel)
        : base(patternElementLocalViewModel.PatternElementCollectionViewModel.PatternProjectDataViewModel, MainWindowType.PatternElement)
    {
        IsSingleDocumentApplication = true;

        // Assigned before the ribbon, the tool windows and the view parameters, all of which read
        // it.
        PatternElementLocalViewModel = patternElementLocalViewModel;
        // The cast throws InvalidCastException if the project's file option is not an
        // IPatternElementOptionViewModel.
        FileOptionViewModel = (IPatternElementOptionViewModel)PatternProjectDataViewModel.FileOptionViewModel;

        DependencyInjectionFactory.GetInstance<IApplicationService>().ShapeService.ShapingBase = DependencyInjectionFactory.GetInstance<IShapingLineShape>();

        // Get-only, so it can be set only here; it is false unless MetaData.IsFromDb is true, and
        // it is later handed to SaveOptionBeforeClose.
        if(PatternElementLocalViewModel.PatternElementData.MetaData.IsFromDb)
            IsLoadedFromRepository = true;

        RibbonViewModel = new RibbonPatternElementViewModel(this, PatternElementLocalViewModel);

        InitToolWindowViewModels();

        OpenStateDataViewParameterBase param;
        // A RasterForm source gets the rasterform parameter, and every other source value falls to
        // the else branch and gets the plain pattern element parameter; both carry the same state
        // data and local view model.
        if(PatternElementLocalViewModel.MetaDataViewModel.Source == PatternElementSource.RasterForm)
        {
            param = new OpenRasterViewPatternElementRasterformParameter
            {
                StateData = PatternElementLocalViewModel.PatternElementData.StateData,
                PatternElementLocalViewModel = PatternElementLocalViewModel
            };
        }
        else
        {
            param = new OpenRasterViewPatternElementParameter
            {
                StateData = PatternElementLocalViewModel.PatternElementData.StateData,
                PatternElementLocalViewModel = PatternElementLocalViewModel
            };
        }

        // Whichever parameter was chosen, OpenView must return a
        // DocumentWindowKnittingActionItemViewViewModelBase of this local view model type, or the
        // document stays null.
        if(ViewManagerService.OpenView(param) is DocumentWindowKnittingActionItemViewViewModelBase<IPatternElementLocalViewModel> view)
        {
            SingleDocumentViewModel = view;

            SingleDocumentViewModel.IsSelected = true;
        }
    }

    // O V E R R I D E   M E T H O D S   /////////////////////////////////////

    internal override DocumentWindowViewModelBase GetSingleDocumentApplicationContent()
    {
        // May return null when no matching view was opened in the constructor.
        return SingleDocumentViewModel;
    }

    // P R O P E R T I E S   /////////////////////////////////////////////////

    public new RibbonPatternElementViewModel RibbonViewModel { get => (RibbonPatternElementViewModel)base.RibbonViewModel; internal set => base.RibbonViewModel = value; }
    public new IPatternElementOptionViewModel FileOptionViewModel { get => (IPatternElementOptionViewModel)base.FileOptionViewModel; internal set => base.FileOptionViewModel = value; }
    public IPatternElementLocalViewModel PatternElementLocalViewModel { get; }
    public bool IsLoadedFromRepository { get; }

    // P U B L I C   M E T H O D S   /////////////////////////////////////////

    public override void OnLanguageChanged()
    {
        SingleDocumentViewModel.ChangeLanguage();

        base.OnLanguageChanged();
    }

    // protected ///////////////////////////////////////////////////////////////

    protected override void OnClosingCommandExecute(CancelEventArgs e)
    {
        base.OnClosingCommandExecute(e);
        if(e.Cancel)
            return;

        // A false result from MainWindowClosingShouldSaveChanges cancels the close, so options are
        // neither saved nor cleaned up.
        e.Cancel = !MainWindowClosingShouldSaveChanges();
        if(e.Cancel)
            return;

        SaveOptionBeforeClose(IsLoadedFromRepository);

        Cleanup();
    }

    public override void Cleanup()
    {
        // The null-conditional call lets Cleanup continue to the base even when no document was
        // opened.
        SingleDocumentViewModel?.Cleanup();

        base.Cleanup();
    }

    protected override void OpenAnyViewAfterLayoutReload()
    {
    }

    public override bool HandleHotKey(KeyEventArgs e)
    {
        // The action is read before the base handler runs so it can be checked afterwards.
        var hotKeyAction = HotkeyConfiguration.GetHotKeyAction(this, e);

        var hotKeyHandled = BaseHandleHotKey(e);
        // Only the Jacquard design repository action is handled here, and only when the base
        // handler did not take the key.
        if(hotKeyHandled == false && hotKeyAction == HotkeyActions.ExpertSettingsJacquardDesignRepository)
        {
            // True is returned even when CanExecute is false, so the key counts as handled whether
            // or not the dialog opens.
            if(RibbonViewModel.ShowCreateJacquardDialogCommand.CanExecute())
                RibbonViewModel.ShowCreateJacquardDialogCommand.Execute();
            return true;
        }

        return hotKeyHandled;
    }

    // P R I V A T E   M E T H O D S   ///////////////////////////////////////

    private void InitToolWindowViewModels()
    {
        // Every registration sits between BeginUpdate and EndUpdate, and a new tool window belongs
        // between these calls.
        ToolWindowItems.BeginUpdate();

        InitToolWindowSetupDataViewModel(PatternProjectDataViewModel);
        InitToolWindowSintralPrintViewModel(PatternProjectDataViewModel.TableSintralPrintViewModel);
        InitToolWindowRowSintralFunctionCallViewModel(PatternProjectDataViewModel.TableRowSintralFunctionCallViewModel);

        InitToolWindowTableYarnDefinitionViewModel(PatternProjectDataViewModel.TableYarnViewModel);
        InitToolWindowJacquardViewModel(PatternProjectDataViewModel.TableJacquardViewModel);

        InitToolWindowNeedleActionViewModel(PatternProjectDataViewModel);
        InitToolWindowShapeAttributeViewModel(PatternProjectDataViewModel);
        InitToolWindowKnittingElementViewModel();
        InitToolWindowCaViewModel();
        InitToolWindowMaViewModel();

        InitToolWindowPatternElementViewModel(PatternProjectDataViewModel.PatternElementCollectionViewModel);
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
