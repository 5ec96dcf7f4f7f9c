/*
 * Code-behind for a user control whose constructor only calls InitializeComponent to load the
 * content defined in its XAML, and adds no state or logic of its own.
 */
using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.PatternProject;
using static Phx.Components.ViewModelFactory.ViewModel;
using System.Windows.Controls;

namespace Phx.Components.UI.VmControls.Common.StatisticsTool.SubContainer
{
    public partial class RackingCorrectionSubContainerControl : UserControlBase
    {
        public RackingCorrectionSubContainerControl()
        {
            this.InitializeComponent();
        }
    }
}
