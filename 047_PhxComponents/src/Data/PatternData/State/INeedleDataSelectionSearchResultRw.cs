namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Interface representing a writable copy of the <see cref="INeedleDataSelectionSearchResult"/>.
/// </summary>
public interface INeedleDataSelectionSearchResultRw : INeedleDataBaseRw<SelectionKind>
{
}
