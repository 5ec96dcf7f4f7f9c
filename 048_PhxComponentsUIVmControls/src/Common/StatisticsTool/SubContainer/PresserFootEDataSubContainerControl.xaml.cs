/*
 * Code-behind for the presser-foot E-data statistics view; the constructor only calls
 * InitializeComponent to load the layout declared in the matching XAML.
 */
namespace Phx.Components.UI.VmControls.Common.StatisticsTool.SubContainer
{
    using BasicControls.BaseClasses;

    /// <summary>
    /// Interaktionslogik für PresserFootEDataSubContainerControl.xaml
    /// </summary>
    public partial class PresserFootEDataSubContainerControl : UserControlBase
    {
        public PresserFootEDataSubContainerControl()
        {
            InitializeComponent();
        }
    }
}
