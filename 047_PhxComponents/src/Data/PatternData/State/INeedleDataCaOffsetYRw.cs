namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Interface representing a writable copy of the <see cref="INeedleDataCaOffsetY"/>.
/// </summary>
public interface INeedleDataCaOffsetYRw : INeedleDataBaseRw<ushort>
{
}
