/*
 * Code-behind for a user control defined entirely in its XAML; the constructor only loads that
 * markup.
 */
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.TabControls;

/// <summary>
/// Interaction logic for TandemYlr.xaml
/// </summary>
public partial class TandemYlr : UserControlBase
{
    public TandemYlr()
    {
        this.InitializeComponent();
    }
}
