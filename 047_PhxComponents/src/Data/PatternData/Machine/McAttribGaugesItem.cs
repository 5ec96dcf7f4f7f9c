/*
 * Data row for one machine gauge. MachineGaugeId is its 1-based position in the machine's gauge
 * list and links it to needle-hook rows. PhxClone makes a shallow memberwise copy, and CopyTo
 * copies all five values.
 */
namespace Phx.Components.Data.PatternData.Machine
{
    internal class McAttribGaugesItem : IMcAttribGaugesItem, IPhxCloneable<McAttribGaugesItem>
    {       
        public int DalranixMachineId { get; set; }
        public int MachineGaugeId { get; set; }
        public int GaugeId { get; set; }
        public int NeedleCount { get; set; }
        public int NeedleCountABLeft { get; set; }

        public McAttribGaugesItem PhxClone()
        {
            return (McAttribGaugesItem) MemberwiseClone();
        }

        public void CopyTo(IMcAttribGaugesItem target)
        {
            target.DalranixMachineId = DalranixMachineId;
            target.MachineGaugeId = MachineGaugeId;
            target.GaugeId = GaugeId;
            target.NeedleCount = NeedleCount;
            target.NeedleCountABLeft= NeedleCountABLeft;
        }
    }
}
