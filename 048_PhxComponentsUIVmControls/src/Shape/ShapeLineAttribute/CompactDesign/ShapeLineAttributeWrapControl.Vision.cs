/*
 * Code-behind for a plain WPF user control whose constructor only loads its XAML through
 * InitializeComponent; it adds no members of its own.
 */
namespace Phx.Components.UI.VmControls.Shape.ShapeLineAttribute.CompactDesign
{
    using System.Windows;
    using System.Windows.Controls;
    
    
    /// <summary>
    /// ShapeLineAttributeWrapControl
    /// </summary>
    public partial class ShapeLineAttributeWrapControl : System.Windows.Controls.UserControl {
        public ShapeLineAttributeWrapControl() {
            this.InitializeComponent();
        }
    }
}
