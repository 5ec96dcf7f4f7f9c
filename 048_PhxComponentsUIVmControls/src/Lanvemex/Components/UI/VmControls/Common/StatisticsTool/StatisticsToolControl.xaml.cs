/*
 * Code-behind for the statistics tool control; it only builds its XAML-defined content.
 */
using Phx.Components.UI.BasicControls.BaseClasses;
namespace Phx.Components.UI.VmControls.Common.StatisticsTool
{
    public partial class StatisticsToolControl : UserControlBase
    {
        public StatisticsToolControl()
        {
            InitializeComponent();
        }
    }
}
