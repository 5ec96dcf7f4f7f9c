namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Interface representing a writable copy of the <see cref="INeedleDataSymbolId"/>.
/// </summary>
public interface INeedleDataSymbolIdRw : INeedleDataBaseRw<SymbolId>
{
}
