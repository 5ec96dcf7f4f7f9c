/*
 * Code-behind for a WPF user control with no members of its own; the constructor only loads its
 * XAML layout through InitializeComponent.
 */
namespace Phx.Components.UI.VmControls.Shape.ShapeLineAttribute.CompactDesign
{
    using System.Windows;
    using System.Windows.Controls;
    
    
    /// <summary>
    /// ShapeLineSteppingTypePropertiesControl
    /// </summary>
    public partial class ShapeLineSteppingTypePropertiesControl : System.Windows.Controls.UserControl {
        public ShapeLineSteppingTypePropertiesControl() {
            this.InitializeComponent();
        }
    }
}
