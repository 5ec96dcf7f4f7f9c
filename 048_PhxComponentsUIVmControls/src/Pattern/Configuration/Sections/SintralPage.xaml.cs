using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.VmControls.Pattern.Configuration.Sections;

/// <summary>
///     Interaction logic for SintralPage.xaml
/// </summary>
public partial class SintralPage
{
    public SintralPage()
    {
        // Loads the XAML; the DataContext is set elsewhere.
        this.InitializeComponent();
    }
}
