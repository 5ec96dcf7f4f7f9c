/*
 * Code-behind for the presser-foot correction statistics view; the constructor only calls
 * InitializeComponent to load the layout declared in the matching XAML.
 */
namespace Phx.Components.UI.VmControls.Common.StatisticsTool.SubContainer
{
    using BasicControls.BaseClasses;

    /// <summary>
    /// Interaktionslogik für PresserFootCorrectionSubContainerControl.xaml
    /// </summary>
    public partial class PresserFootCorrectionSubContainerControl : UserControlBase
    {
        public PresserFootCorrectionSubContainerControl()
        {
            InitializeComponent();
        }
    }
}
