/*
 * Code-behind for the needle-actions sub-container user control; its constructor loads the
 * XAML-defined content.
 */
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.VmControls.Common.StatisticsTool.SubContainer;

public partial class NeedleActionsSubContainerControl : UserControlBase
{
    public NeedleActionsSubContainerControl()
    {
        this.InitializeComponent();
    }
}
