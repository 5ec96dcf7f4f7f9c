/*
 * Base class for statistic helper rows: holds one statistic item and adds nothing beyond the
 * binding base class.
 */
using Phx.Components.Business;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.VmControls.Common.StatisticsTool.Helper
{
    public class StatisticHelperClassRowBase : BindingBase
    {
        public IStatisticBaseItem StatisticBaseItem { get; set; }

    }
}
