namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Interface representing a writable copy of the <see cref="INeedleDataSourceRow"/>.
/// </summary>
public interface INeedleDataSourceRowRw : INeedleDataBaseRw<uint>
{
}
