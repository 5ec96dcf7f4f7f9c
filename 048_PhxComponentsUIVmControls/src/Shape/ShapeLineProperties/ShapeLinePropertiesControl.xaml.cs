/*
 * Code-behind for a WPF control. Its constructor only loads the control's XAML-defined content
 * through InitializeComponent, and the class keeps no state or logic of its own.
 */
using Phx.Components.Business;
using Phx.Components.Data.Enums;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.VmControls.Layout;

namespace Phx.Components.UI.VmControls.Shape.ShapeLineProperties;

/// <summary>
/// Interaktionslogik für ShapeLinePropertiesControl.xaml
/// </summary>
public partial class ShapeLinePropertiesControl
{
    public ShapeLinePropertiesControl()
    {
        InitializeComponent();
    }
}
