/*
 * Code-behind for the yarn schema control; it only loads its XAML-defined content.
 */
namespace Phx.Components.UI.VmControls.Common.ColorCombination;

using Phx.Components.UI.BasicControls.BaseClasses;

/// <summary>
/// Interaction logic for YarnSchemaControl.xaml
/// </summary>
public partial class YarnSchemaControl : UserControlBase
{
    public YarnSchemaControl()
    {
        this.InitializeComponent();
    }
}
