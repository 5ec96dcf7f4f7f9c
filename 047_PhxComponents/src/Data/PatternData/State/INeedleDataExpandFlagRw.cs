namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Interface representing a writable copy of the <see cref="INeedleDataExpandFlag"/>.
/// </summary>
public interface INeedleDataExpandFlagRw : INeedleDataBaseRw<ExpandFlags>
{
}
