namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Interface representing a writable copy of the <see cref="INeedleDataTransferBlocking"/>.
/// </summary>
public interface INeedleDataTransferBlockingRw : INeedleDataBaseRw<byte>
{
}
