namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Interface representing a writable copy of the <see cref="INeedleDataCaOffsetX"/>.
/// </summary>
public interface INeedleDataCaOffsetXRw : INeedleDataBaseRw<ushort>
{
}
