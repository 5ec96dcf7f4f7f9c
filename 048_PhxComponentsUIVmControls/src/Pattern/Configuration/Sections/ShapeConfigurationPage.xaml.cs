/*
 * Code-behind for the shape configuration page, whose constructor only builds the XAML-defined
 * content through InitializeComponent.
 */
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.VmControls.Pattern.Configuration.Sections;

/// <summary>
///     Interaction logic for ShapeConfigurationPage.xaml
/// </summary>
public partial class ShapeConfigurationPage
{
    public ShapeConfigurationPage()
    {
        this.InitializeComponent();
    }
}
