/*
 * Data row linking a needle-hook gauge to its machine gauge through MachineGaugeId, with the
 * stitch-length text taken from the machine database. CopyTo copies all four values.
 */
namespace Phx.Components.Data.PatternData.Machine
{
    internal class McAttribGaugesNeedleHookItem : IMcAttribGaugesNeedleHookItem
    {
        
        public int NeedleHookGaugeId { get; set; }
        public int MachineGaugeId { get; set; }
        public int GaugeId { get; set; }
        public string StitchLength { get; set; }

        public void CopyTo(IMcAttribGaugesNeedleHookItem target)
        {
            target.NeedleHookGaugeId = NeedleHookGaugeId;
            target.MachineGaugeId = MachineGaugeId;
            target.GaugeId = GaugeId;
            target.StitchLength = StitchLength;
        }
    }
}
