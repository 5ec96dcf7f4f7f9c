namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Interface representing a writable copy of the <see cref="INeedleDataFormMarkKey"/>.
/// </summary>
public interface INeedleDataFormMarkKeyRw : INeedleDataBaseRw<Key16>
{
}
