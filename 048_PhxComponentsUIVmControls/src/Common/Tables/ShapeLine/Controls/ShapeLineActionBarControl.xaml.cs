/*
 * Code-behind for the shape line action bar; it only loads the XAML-defined content through
 * InitializeComponent.
 */
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.VmControls.Common.Tables.ShapeLine.Controls;

/// <summary>
/// Interaction logic for ShapeLineActionBarControl.xaml
/// </summary>
public partial class ShapeLineActionBarControl : UserControlBase
{
    public ShapeLineActionBarControl()
    {
        this.InitializeComponent();
    }
}
