/*
 * Code-behind for a user control whose layout and bindings live wholly in its XAML; the
 * constructor only loads that markup.
 */
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.TabControls;

/// <summary>
/// Interaction logic for FournisseurGroup.xaml
/// </summary>
public partial class FournisseurGroup : UserControlBase
{
    public FournisseurGroup()
    {
        this.InitializeComponent();
    }
}
