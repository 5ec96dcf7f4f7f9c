/*
 * Offers each previewed key press to the registered panels, marking it handled if one accepts it.
 */
using System.Windows.Input;

namespace Phx.Components.UI.UserControls;

public partial class CustomerLayoutControl
{
    public CustomerLayoutControl() => InitializeComponent();

    private void OnPreviewKeyDown(object sender, KeyEventArgs e) => e.Handled = KeyboardTunnelHelper.Raise(e);
}
