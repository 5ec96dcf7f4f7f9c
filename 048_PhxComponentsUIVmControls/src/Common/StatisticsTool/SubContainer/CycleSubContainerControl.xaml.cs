/*
 * Code-behind for the cycle sub-container user control; its constructor loads the XAML-defined
 * content.
 */
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.VmControls.Common.StatisticsTool.SubContainer;

public partial class CycleSubContainerControl : UserControlBase
{
    public CycleSubContainerControl()
    {
        this.InitializeComponent();
    }
}
