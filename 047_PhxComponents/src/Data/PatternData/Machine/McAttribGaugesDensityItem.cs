/*
 * Data row for one used gauge holding the density table's GaugeID, gauge name, needle density and
 * sort order. CopyTo copies all four values onto another row.
 */
namespace Phx.Components.Data.PatternData.Machine
{
    internal class McAttribGaugesDensityItem : IMcAttribGaugesDensityItem
    {       
        public int GaugeId { get; set; }
        public string Gauge { get; set; }
        public double NeedleDensity { get; set; }
        public int SortOrderId { get; set; }

        public void CopyTo(IMcAttribGaugesDensityItem target)
        {
            target.GaugeId = GaugeId;
            target.Gauge = Gauge;
            target.NeedleDensity = NeedleDensity;
            target.SortOrderId = SortOrderId;
        }
    }
}
