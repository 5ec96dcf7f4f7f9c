/*
 * Data row for one memory configuration from the machine's upgrade table, holding its ids,
 * QCPUType and Ram. CopyTo copies all four values.
 */
namespace Phx.Components.Data.PatternData.Machine
{
    internal class McAttribMemoryUpgradeItem : IMcAttribMemoryUpgradeItem
    {
        public int UpgradeID { get; set; }
        public string QCPUType { get; set; }
        public int Ram { get; set; }
        public string IdentNo { get; set; }

        public void CopyTo(IMcAttribMemoryUpgradeItem target)
        {
            target.UpgradeID = UpgradeID;
            target.Ram = Ram;
            target.QCPUType = QCPUType;
            target.IdentNo = IdentNo;
        }
    }
}
