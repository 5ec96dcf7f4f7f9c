/*
 * Code-behind for a user control whose constructor only calls InitializeComponent to load the
 * XAML-defined content.
 */
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.VmControls.Common.StatisticsTool.SubContainer
{
    public partial class StitchLengthWithNeedleActionSubContainerControl : UserControlBase
    {
        public StitchLengthWithNeedleActionSubContainerControl()
        {
            this.InitializeComponent();
        }
    }
}
