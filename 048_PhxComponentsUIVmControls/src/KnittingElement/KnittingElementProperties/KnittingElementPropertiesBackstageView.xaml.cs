/*
 * Code-behind for a backstage properties view; its constructor only loads the XAML-defined
 * content.
 */
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.VmControls.KnittingElement.KnittingElementProperties
{
    public partial class KnittingElementPropertiesBackstageView : UserControlBase
    {
        public KnittingElementPropertiesBackstageView()
        {
            InitializeComponent();
        }
    }
}
