/*
 * Code-behind for a XAML view based on UserControlBase; its constructor only loads the content
 * declared in markup.
 */
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.VmControls.Shape.ShapeElementProperties
{
    public partial class ShapeElementPropertiesView : UserControlBase
    {
        public ShapeElementPropertiesView()
        {
            InitializeComponent();
        }
    }
}
