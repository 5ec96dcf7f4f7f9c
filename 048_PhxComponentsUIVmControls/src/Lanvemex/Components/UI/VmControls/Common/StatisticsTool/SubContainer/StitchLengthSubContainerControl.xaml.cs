/*
 * Code-behind for a user control whose constructor only loads its XAML-defined content through
 * InitializeComponent.
 */
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.VmControls.Common.StatisticsTool.SubContainer
{
    public partial class StitchLengthSubContainerControl : UserControlBase
    {
        public StitchLengthSubContainerControl()
        {
            this.InitializeComponent();
        }
    }
}
