using Phx.Components.Data.PatternData.Machine;
using System;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.YcRef
{
  /// <summary>
  /// YC model dependent attributes
  /// </summary>
  public class YcTypeMachineAttributes
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="YcTypeMachineAttributes" /> class.
    /// </summary>
    /// <param name="machineYarnCarrierItem">The machine yarn carrier item.</param>
    public YcTypeMachineAttributes(IMcAttribSupportedYcItem machineYarnCarrierItem)
    {
      // All values below are read through this item on each access, so they follow later changes
      // to it.
      MachineYarnCarrierItem = machineYarnCarrierItem;
    }

    /// <summary>
    /// Gets the machine yarn carrier item.
    /// </summary>
    /// <value>The machine yarn carrier item.</value>
    public IMcAttribSupportedYcItem MachineYarnCarrierItem { get; }

    /// <summary>
    /// Gets the cabinet width in mm.
    /// </summary>
    /// <value>The cabinet width in mm.</value>
    public short CabinetWidthInMM => (short)Math.Round(MachineYarnCarrierItem.Width / 16d * 25.4, MidpointRounding.AwayFromZero);

    /// <summary>
    /// Gets the min cabinet width in nic32.
    /// </summary>
    /// <value>The min cabinet width in nic32.</value>
    public short? MinCabinetWidthInNIC32 => (short?)(MachineYarnCarrierItem.MinWidth * 2);

    /// <summary>
    /// Gets the min cabinet width in mm.
    /// </summary>
    /// <value>The min cabinet width in mm.</value>
    public short? MinCabinetWidthInMM => (short?)(MachineYarnCarrierItem.MinWidth / 16d * 25.4);

    /// <summary>
    /// Gets the max cabinet width in nic32.
    /// </summary>
    /// <value>The max cabinet width in nic32.</value>
    public short? MaxCabinetWidthInNIC32 => (short?)(MachineYarnCarrierItem.MaxWidth * 2);

    /// <summary>
    /// Gets the max cabinet width in mm.
    /// </summary>
    /// <value>The max cabinet width in mm.</value>
    public short? MaxCabinetWidthInMM => (short?)(MachineYarnCarrierItem.MaxWidth / 16d * 25.4);

    /// <summary>
    /// Gets the cabinet width in nic32.
    /// </summary>
    /// <value>The cabinet width in nic32.</value>
    public short CabinetWidthInNIC32 => (short)Math.Round(MachineYarnCarrierItem.Width * 2, MidpointRounding.AwayFromZero);

    /// <summary>
    /// Gets the engaging width in mm.
    /// </summary>
    /// <value>The engaging width in mm.</value>
    public int EngagingWidthInMM => MachineYarnCarrierItem.EngagingWidth.GetValueOrDefault();

    /// <summary>
    /// Gets a value indicating whether this instance can edit cabinet width.
    /// </summary>
    /// <value><c>true</c> if this instance can edit cabinet width; otherwise, <c>false</c>.</value>
    public bool CanEditCabinetWidth => MachineYarnCarrierItem.MinWidth != null && MachineYarnCarrierItem.MaxWidth != null;

    /// <summary>
    /// Gets a value indicating whether this instance can edit engaging width.
    /// </summary>
    /// <value><c>true</c> if this instance can edit engaging width; otherwise, <c>false</c>.</value>
    public bool CanEditEngagingWidth => MachineYarnCarrierItem.EngagingWidthMin != null && MachineYarnCarrierItem.EngagingWidthMax != null;

    /// <summary>
    /// Gets the max engaging width in mm.
    /// </summary>
    /// <value>The max engaging width in mm.</value>
    public double? MaxEngagingWidthInMM => MachineYarnCarrierItem.EngagingWidthMax != null ? MachineYarnCarrierItem.EngagingWidthMax/ 10d : (double?)null;

    /// <summary>
    /// Gets the min engaging width in mm.
    /// </summary>
    /// <value>The min engaging width in mm.</value>
    public double? MinEngagingWidthInMM => MachineYarnCarrierItem.EngagingWidthMin != null ? MachineYarnCarrierItem.EngagingWidthMin/ 10d : (double?)null;
  }
}
