namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Interface representing a writable copy of the <see cref="INeedleDataSourceNeedle"/>.
/// </summary>
public interface INeedleDataSourceNeedleRw : INeedleDataBaseRw<ushort>
{
}
