using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow.Pattern;
using Phx.Components.UI.MainWindow.ViewModel.Ribbon.KwPattern;
using Phx.Components.ViewModelFactory.PatternProject;

namespace Phx.Components.UI.MainWindow.ViewModel.MainWindow.KwPattern;

/// <summary>
/// Pattern main window for the Kw variant; its ribbon also sets up single pattern management.
/// </summary>
public class MainWindowKwPatternViewModel : MainWindowPatternViewModelBase
{
    // P R O P E R T I E S   /////////////////////////////////////////////////
    public new RibbonKwPatternViewModel RibbonViewModel { get => (RibbonKwPatternViewModel)base.RibbonViewModel; private set => base.RibbonViewModel = value; }

    // C O N S T R U C T O R   ///////////////////////////////////////////////
    public MainWindowKwPatternViewModel(IPatternProjectDataViewModel patternProjectDataViewModel)
        : base(patternProjectDataViewModel, MainWindowType.Pattern)
    {
        // The ribbon must exist before InitSinglePatternManagement is called on it.
        RibbonViewModel = new RibbonKwPatternViewModel(this);

        RibbonViewModel.InitSinglePatternManagement();
    }

    // P U B L I C   M E T H O D S   /////////////////////////////////////////

    public override void Cleanup()
    {
        // The ribbon is cleaned up before the base cleanup, the reverse of the order it was
        // created in.
        RibbonViewModel.Cleanup();

        base.Cleanup();
    }
}
