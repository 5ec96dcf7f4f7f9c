/*
 * WPF code-behind based on UserControlBase; the constructor only calls InitializeComponent to load
 * the visuals declared in the XAML markup.
 */
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.VmControls.Common.StatisticsTool.SubContainer
{
    /// <summary>
    /// Interaction logic for CarriageSpeedSubContainerControl.xaml
    /// </summary>
    public partial class CarriageSpeedSubContainerControl : UserControlBase
    {
        public CarriageSpeedSubContainerControl()
        {
            InitializeComponent();
        }
    }
}
