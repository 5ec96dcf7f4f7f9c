namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Interface representing a writable copy of the <see cref="INeedleDataChangedFlag"/>.
/// </summary>
public interface INeedleDataChangedFlagRw : INeedleDataBaseRw<byte>
{
}
