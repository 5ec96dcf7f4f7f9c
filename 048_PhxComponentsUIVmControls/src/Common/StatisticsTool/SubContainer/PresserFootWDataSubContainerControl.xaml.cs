/*
 * Code-behind for the presser-foot W-data statistics view; the constructor only calls
 * InitializeComponent to load the layout declared in the matching XAML.
 */
namespace Phx.Components.UI.VmControls.Common.StatisticsTool.SubContainer
{
    using BasicControls.BaseClasses;

    /// <summary>
    /// Interaktionslogik für PresserFootWDataSubContainerControl.xaml
    /// </summary>
    public partial class PresserFootWDataSubContainerControl : UserControlBase
    {
        public PresserFootWDataSubContainerControl()
        {
            InitializeComponent();
        }
    }
}
