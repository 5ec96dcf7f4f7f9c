/*
 * Code-behind that loads the XAML layout of the shape editor table.
 */
using System.Windows.Controls;

namespace Phx.Components.UI.VmControls.Shape.ShapeEditorTable
{
    public partial class ShapeEditorTableControl : UserControl
    {
        public ShapeEditorTableControl()
        {
            InitializeComponent();
        }
    }
}
