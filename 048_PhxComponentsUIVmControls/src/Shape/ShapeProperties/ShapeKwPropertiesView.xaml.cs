namespace Phx.Components.UI.VmControls.Shape.ShapeProperties;

using Phx.Components.UI.BasicControls.BaseClasses;

/// <summary>
/// Interaction logic for ShapeKwPropertiesView.xaml.
/// </summary>
public partial class ShapeKwPropertiesView : UserControlBase
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ShapeKwPropertiesView"/> class.
    /// </summary>
    public ShapeKwPropertiesView()
    {
        // Loads the XAML-defined content; the view gets its data from the data context it is
        // given, not from this constructor.
        this.InitializeComponent();
    }
}
