namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Interface representing a writable copy of the <see cref="INeedleDataSelection"/>.
/// </summary>
public interface INeedleDataSelectionRw : INeedleDataBaseRw<SelectionKind>
{
}
