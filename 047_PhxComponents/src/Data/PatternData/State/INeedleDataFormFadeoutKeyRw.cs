namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Interface representing a writable copy of the <see cref="INeedleDataFormFadeoutKey"/>.
/// </summary>
public interface INeedleDataFormFadeoutKeyRw : INeedleDataBaseRw<Key16>
{
}
