/*
 * WPF code-behind derived from UserControlBase; its constructor only calls InitializeComponent so
 * the XAML-declared visuals are loaded.
 */
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.VmControls.Common.StatisticsTool.SubContainer
{
    /// <summary>
    /// Interaction logic for ColorArrangementSubContainerControl.xaml
    /// </summary>
    public partial class ColorArrangementSubContainerControl : UserControlBase
    {
        public ColorArrangementSubContainerControl()
        {
            InitializeComponent();
        }
    }
}
