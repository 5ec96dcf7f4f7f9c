/*
 * One carriage-speed statistics row. Besides the base row's statistic item, it holds the matching
 * carriage-speed table item and that item's value for one single pattern.
 */
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.CarriageSpeedRef;
using Phx.Components.UI.VmControls.Common.StatisticsTool.Helper;

namespace Phx.Components.UI.VmControls.Common.StatisticsTool.SubContainer
{
    public class HelperClassCarriageSpeed : StatisticHelperClassRowBase
    {
        public ITableItemCarriageSpeedViewModel TableItemCarriageSpeedViewModel { get; set; }

        public ITableItemSinglePatternValueCarriageSpeedViewModel TableItemSinglePatternValueCarriageSpeed { get; set; }
    }
}
