/*
 * Code-behind for the knitting element properties view; the constructor only loads its XAML
 * content.
 */
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.VmControls.KnittingElement.KnittingElementProperties
{
    public partial class KnittingElementPropertiesView : UserControlBase
    {
        public KnittingElementPropertiesView()
        {
            InitializeComponent();
        }
    }
}
