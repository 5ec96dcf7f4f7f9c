using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.Machine;

/// <summary>
/// A message that transmits information when Machine has changed.
/// </summary>
public sealed class MachineChangedMessage:IEventAggregatorMessage
{
    /// <summary>
    /// Initializes a new instance of the <see cref="MachineChangedMessage"/> class.
    /// </summary>
    /// <param name="machineData">The current machine data.</param>
    
    public MachineChangedMessage(IMachineData machineData)
    {
        // The message holds the machine data as given; it is not copied.
        this.MachineData = machineData;
    }

    /// <summary>
    /// Gets the current machine data.
    /// </summary>
    /// <value>Current machine data.</value>
    public IMachineData MachineData { get; private set; }
}
