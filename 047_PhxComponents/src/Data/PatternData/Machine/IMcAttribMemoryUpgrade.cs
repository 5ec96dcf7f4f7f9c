/*
 * Holds a settable MemoryID together with the possible memory configurations. Each configuration
 * lists an upgrade ID, CPU type, RAM and ident number, and changes are reported through
 * DataChanged.
 */
using System.Collections.Generic;

namespace Phx.Components.Data.PatternData.Machine;

public interface IMcAttribMemoryUpgrade : IDataContractRef
{
  /// <summary>
  /// Is raised when one of the member properties has changed
  /// </summary>
  event EventHandler<EventArgs<MemoryUpgradeProperties>> DataChanged;
  int MemoryID { get; set; }
  IEnumerable<IMcAttribMemoryUpgradeItem> PossibleMachineMemoryConfigurations { get; }
  void CopyTo(IMcAttribMemoryUpgrade destination);
}

public interface IMcAttribMemoryUpgradeItem
{
  int UpgradeID { get; set; }
  string QCPUType { get; set; }
  int Ram { get; set; }
  string IdentNo { get; set; }
  void CopyTo(IMcAttribMemoryUpgradeItem destination);
}
