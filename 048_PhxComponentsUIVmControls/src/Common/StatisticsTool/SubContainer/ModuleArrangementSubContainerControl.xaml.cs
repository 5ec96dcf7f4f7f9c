/*
 * Code-behind for the module-arrangement sub-container user control; its constructor only loads
 * the content defined in XAML.
 */
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.VmControls.Common.StatisticsTool.SubContainer
{
    public partial class ModuleArrangementSubContainerControl : UserControlBase
    {
        public ModuleArrangementSubContainerControl()
        {
            InitializeComponent();
        }
    }
}
