/*
 * Code-behind for a user control whose constructor only calls InitializeComponent to load its
 * XAML-defined content, without any added state.
 */
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.VmControls.Common.StatisticsTool.SubContainer
{
    /// <summary>
    /// Interaktionslogik für RackingValueSubContainerControl.xaml
    /// </summary>
    public partial class RackingValueSubContainerControl : UserControlBase
    {
        public RackingValueSubContainerControl()
        {
            this.InitializeComponent();
        }
    }
}
