/*
 * WPF code-behind on UserControlBase whose constructor just calls InitializeComponent to load the
 * XAML-declared visuals.
 */
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.VmControls.Common.StatisticsTool.SubContainer
{
    /// <summary>
    /// Interaction logic for ColorSubContainerControl.xaml
    /// </summary>
    public partial class ColorSubContainerControl : UserControlBase
    {
        public ColorSubContainerControl()
        {
            InitializeComponent();
        }
    }
}
