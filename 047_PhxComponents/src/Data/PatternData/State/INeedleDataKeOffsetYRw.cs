namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Interface representing a writable copy of the <see cref="INeedleDataKeOffsetY"/>.
/// </summary>
public interface INeedleDataKeOffsetYRw : INeedleDataBaseRw<ushort>
{
}
