namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Interface representing a writable copy of the <see cref="INeedleDataProtectionFlag"/>.
/// </summary>
public interface INeedleDataProtectionFlagRw : INeedleDataBaseRw<byte>
{
}
