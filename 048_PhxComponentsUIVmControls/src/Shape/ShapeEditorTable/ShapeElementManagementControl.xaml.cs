/*
 * Code-behind that loads the XAML layout of the shape element management control.
 */
using System.Windows.Controls;

namespace Phx.Components.UI.VmControls.Shape.ShapeEditorTable
{
    public partial class ShapeElementManagementControl : UserControl
    {
        public ShapeElementManagementControl()
        {
            InitializeComponent();
        }
    }
}
