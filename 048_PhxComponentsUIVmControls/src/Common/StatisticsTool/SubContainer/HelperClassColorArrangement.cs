/*
 * One color-arrangement statistics row: the base row's statistic item plus the matching color
 * arrangement and a ColorArrangementCount copied from the statistic.
 */
using Phx.Components.ViewModelFactory.PatternProject.ColorArrangeElementCollection;
using Phx.Components.UI.VmControls.Common.StatisticsTool.Helper;

namespace Phx.Components.UI.VmControls.Common.StatisticsTool.SubContainer
{
    public class HelperClassColorArrangement : StatisticHelperClassRowBase
    {
        public IColorArrangementLocalViewModel ColorArrangementLocalViewModel { get; set; }

        public int ColorArrangementCount { get; set; }
    }
}
