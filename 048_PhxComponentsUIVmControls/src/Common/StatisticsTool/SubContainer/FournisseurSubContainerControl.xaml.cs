/*
 * Code-behind for the fournisseur sub-container user control; its constructor loads the content
 * defined in XAML.
 */
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.VmControls.Common.StatisticsTool.SubContainer
{
    public partial class FournisseurSubContainerControl : UserControlBase
    {
        public FournisseurSubContainerControl()
        {
            InitializeComponent();
        }
    }
}
