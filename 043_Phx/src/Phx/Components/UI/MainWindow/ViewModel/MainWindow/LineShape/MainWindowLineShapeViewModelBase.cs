/*
 * Holds the behaviour shared by the line-shape main windows. The constructor stores the shape
 * collection, sets the application service's shaping to a line-shape instance and registers the
 * tool windows; derived classes set the file option and ribbon after this constructor returns.
 * Cleanup and language changes go to the ribbon before the base class, and closing saves options
 * only after both cancel checks pass. A layout reload reopens the first shape, and hotkeys the
 * base handler does not take fall through to a small set of expert actions.
 */
using Phx.Components.ViewModelFactory.Option.FileOption;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;
using Phx.Components.Business;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.MainWindow.ViewModel.Ribbon.LineShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using System.Windows.Input;

namespace Phx.Components.UI.MainWindow.ViewModel.MainWindow.LineShape;

public class MainWindowLineShapeViewModelBase : MainWindowViewModelBase
{
    // P R O P E R T I E S   /////////////////////////////////////////////////
    public IShapeCollectionViewModel ShapeCollectionViewModel { get; }

    // C O N S T R U C T O R   ///////////////////////////////////////////////
    public MainWindowLineShapeViewModelBase(IShapeCollectionViewModel shapeCollectionViewModel, MainWindowType mainWindowType)
        : base(shapeCollectionViewModel.PatternProjectDataViewModel, mainWindowType)
    {
        // Stored before InitToolWindowViewModels, which passes it to several tool windows.
        ShapeCollectionViewModel = shapeCollectionViewModel;

        DependencyInjectionFactory.GetInstance<IApplicationService>().ShapeService.ShapingBase = DependencyInjectionFactory.GetInstance<IShapingLineShape>();

        // Runs inside this base constructor, before the derived constructors assign
        // RibbonViewModel.
        InitToolWindowViewModels();
    }

    // P R O P E R T I E S   /////////////////////////////////////////////////

    public new RibbonLineShapeViewModelBase RibbonViewModel { get => (RibbonLineShapeViewModelBase)base.RibbonViewModel; internal set => base.RibbonViewModel = value; }
    public new ILineShapeOptionBaseViewModel FileOptionViewModel { get => (ILineShapeOptionBaseViewModel)base.FileOptionViewModel; internal set => base.FileOptionViewModel = value; }

    // P U B L I C   M E T H O D S   /////////////////////////////////////////

    public override void Cleanup()
    {
        // Depends on RibbonViewModel having been set by the derived constructor; the ribbon is
        // cleaned up before the base state.
        RibbonViewModel.Cleanup();

        base.Cleanup();
    }

    protected override void OnClosingCommandExecute(CancelEventArgs e)
    {
        base.OnClosingCommandExecute(e);
        if(e.Cancel)
            return;

        e.Cancel = !MainWindowClosingShouldSaveChanges();
        if(e.Cancel)
            return;

        // Always passes false, whereas the single-element windows pass their repository flag.
        SaveOptionBeforeClose(false);

        Cleanup();
    }

    public override void OnLanguageChanged()
    {
        RibbonViewModel.OnLanguageChanged();

        base.OnLanguageChanged();
    }

    // P R O T E C T E D   M E T H O D S   ///////////////////////////////////

    protected override void OpenAnyViewAfterLayoutReload()
    {
        // Only the first single shape gets a view: with three shapes only the first one's
        // SingleShape is opened, and with none, nothing opens.
        var singleShapeViewModels = PatternProjectDataViewModel.ShapeCollectionViewModel.GetAllSingleShapeViewModels();
        if(singleShapeViewModels.Any())
        {
            RibbonViewModel.ApplicationService.ViewManagerService.OpenView(new OpenLineShapeViewParameter{ SingleShapeData = singleShapeViewModels.First().SingleShape});
        }
    }

    // P R I V A T E   M E T H O D S   ///////////////////////////////////////

    public override bool HandleHotKey(KeyEventArgs e)
    {
        // The action is looked up before the base handler runs, and the switch is consulted only
        // when the base reports the key unhandled; any action not listed returns false.
        var hotKeyAction = HotkeyConfiguration.GetHotKeyAction(this, e);

        var hotKeyHandled = BaseHandleHotKey(e);
        if(hotKeyHandled == false)
        {
            switch(hotKeyAction)
            {
                // Each listed case returns true, so the key counts as handled for that action.
                case HotkeyActions.DestuffingDensity:
                {
                    return true;
                }
                case HotkeyActions.ExpertSettingsActionListCarriageSpeed:
                {
                    ShowCarriageSpeed();
                    return true;
                }
                case HotkeyActions.ExpertSettingsActionListTakedownSettings:
                {
                    // Toggles the take-down configuration tool window held by the base.
                    ToolWindowTakeDownConfigurationViewModel.Toggle();
                    return true;
                }
                case HotkeyActions.ExpertSettingsActionListKmCalculateSharedWork:
                    return true;
                case HotkeyActions.ExpertSettingsActionListAdditionalToolverkette:
                    return true;
            }
        }

        return hotKeyHandled;
    }

    private void InitToolWindowViewModels()
    {
        ToolWindowItems.BeginUpdate();

        // The shape-specific tool windows take the constructor's ShapeCollectionViewModel, while
        // the shape mark property window below reads
        // PatternProjectDataViewModel.ShapeCollectionViewModel.
        InitToolWindowShapeConfigurationViewModel(ShapeCollectionViewModel);

        InitToolWindowTableYarnDefinitionViewModel(PatternProjectDataViewModel.TableYarnViewModel);
        InitToolWindowJacquardViewModel(PatternProjectDataViewModel.TableJacquardViewModel);

        InitToolWindowNeedleActionViewModel(PatternProjectDataViewModel);
        InitToolWindowShapeAttributeViewModel(PatternProjectDataViewModel);
        InitToolWindowKnittingElementViewModel();
        InitToolWindowCaViewModel();
        InitToolWindowMaViewModel();

        InitToolWindowPatternElementViewModel(PatternProjectDataViewModel.PatternElementCollectionViewModel);
        InitToolWindowShapeViewModel(ShapeCollectionViewModel);
        InitToolWindowPatternColorViewModel(PatternProjectDataViewModel);
        InitToolWindowColorViewModel(PatternProjectDataViewModel.TableColorViewModel);

        InitToolWindowFileReportViewModel();

        InitToolWindowGlobalStatusMonitorViewModel();

        // These three calls pass false where the knitting element and pattern element windows pass
        // true.
        InitToolWindowMultiSystemColorViewModel(PatternProjectDataViewModel, false);
        InitToolWindowPlatingColorViewModel(PatternProjectDataViewModel, false);
        InitToolWindowShapeMarkPropertyViewModel(PatternProjectDataViewModel.ShapeCollectionViewModel, false);

        InitToolWindowKnittingRangeViewModel(ShapeCollectionViewModel);
        InitToolWindowShapeLineDetailViewModel();
        InitToolWindowShapeLineAttributeViewModel(ShapeCollectionViewModel);
        InitToolWindowShapeElementPropertyViewModel();

        InitToolWindowYarnConsumptionViewModel(ShapeCollectionViewModel);

        InitToolWindowDebuggingViewModel();

        InitToolWindowSetupDataViewModel(PatternProjectDataViewModel);

        ToolWindowItems.EndUpdate();
    }
}
