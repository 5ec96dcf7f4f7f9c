namespace Phx.Components.UI.VmControls.Shape.ShapeMarkProperties;

using Phx.Components.UI.BasicControls.BaseClasses;

/// <summary>
/// Interaction logic for ShapeMarkPropertiesView.xaml.
/// </summary>
public partial class ShapeMarkPropertiesView : UserControlBase
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ShapeMarkPropertiesView"/> class.
    /// </summary>
    public ShapeMarkPropertiesView()
    {
        // Loads the XAML-defined content; the view's data comes entirely from its bound data
        // context.
        this.InitializeComponent();
    }
}
