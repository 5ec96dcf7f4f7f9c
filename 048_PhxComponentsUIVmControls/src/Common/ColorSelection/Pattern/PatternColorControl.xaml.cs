/*
 * Code-behind that, while the mouse is over the control, makes its color selection view model the
 * client of the application's hot-key mouse-over service.
 */
using System.Windows.Controls;
using Phx.Components.UI.ApplicationService;

namespace Phx.Components.UI.VmControls.Common.ColorSelection.Pattern;

public partial class PatternColorControl
{
    #region Constructors

    public PatternColorControl()
    {
        InitializeComponent();
    }

    #endregion Constructors

    #region Properties

    /// <summary>
    /// Null when DataContext is not a PatternColorControlViewModel.
    /// </summary>
    public PatternColorControlViewModel ViewModel => DataContext as PatternColorControlViewModel;

    #endregion Properties

    #region Methods

    protected override void OnMouseEnter(System.Windows.Input.MouseEventArgs e)
    {
        DependencyInjectionFactory.GetInstance<IApplicationService>().HotKeyMouseOverService?.SetHotKeyMouseOverClient(ViewModel.ColorSelectionViewModel);

        base.OnMouseEnter(e);
    }

    protected override void OnMouseLeave(System.Windows.Input.MouseEventArgs e)
    {
        // Resets the client on leave so hot keys stop going to this color selection once the
        // pointer moves away. When no service is available, both this call and the one on enter
        // are skipped.
        DependencyInjectionFactory.GetInstance<IApplicationService>().HotKeyMouseOverService?.ResetHotKeyMouseOverClient(ViewModel.ColorSelectionViewModel);

        base.OnMouseLeave(e);
    }

    #endregion
}
