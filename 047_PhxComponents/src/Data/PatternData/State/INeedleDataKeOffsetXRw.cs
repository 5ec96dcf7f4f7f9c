namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Interface representing a writable copy of the <see cref="INeedleDataKeOffsetX"/>.
/// </summary>
public interface INeedleDataKeOffsetXRw : INeedleDataBaseRw<ushort>
{
}
