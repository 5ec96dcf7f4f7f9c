namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Interface representing a writable copy of the <see cref="INeedleDataVisualSymbol"/>.
/// </summary>
public interface INeedleDataVisualSymbolRw : INeedleDataBaseRw<SymbolId> {
	/// <summary>
	/// Gets the data without the offsets.
	/// </summary>
	SymbolId[] GetWithoutOffset();
}
