using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Business
{
    /// <summary>
    /// One row of the yarn consumption of a single pattern for the machine reports
    /// (ICalculateYarnConsumption.GetYcAndYarnConsumption): a yarn carrier with its design colour
    /// and one of its yarns, the length and weight used of that yarn, and the yarn's quality unit,
    /// vendor and producer. A carrier without a yarn has an empty yarn key and weight 0; its
    /// quality unit, vendor and producer stay unset.
    /// </summary>
    public class YarnConsumptionForReport
    {
        public Key16 YcKey { get; set; }

        public Key16 DesignColorKey { get; set; }

        public Key16 YarnKey { get; set; }

        public double Length { get; set; }

        public double? Weight { get; set; }

        public YarnQualityUnit? WeightType { get; set; }

        public string Vendor { get; set; }

        public string Producer { get; set; }
    }
}
