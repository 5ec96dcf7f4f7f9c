namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Interface representing a writable copy of the <see cref="INeedleDataSelectionSearchHit"/>.
/// </summary>
public interface INeedleDataSelectionSearchHitRw : INeedleDataBaseRw<SelectionKind>
{
}
