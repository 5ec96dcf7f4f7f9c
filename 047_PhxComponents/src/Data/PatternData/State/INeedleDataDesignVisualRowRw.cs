namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Interface representing a writable copy of the <see cref="INeedleDataDesignVisualRow"/>.
/// </summary>
public interface INeedleDataDesignVisualRowRw : INeedleDataBaseRw<int>
{
}
