namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Interface representing a writable copy of the <see cref="INeedleDataFormBorderColorKey"/>.
/// </summary>
public interface INeedleDataFormBorderColorKeyRw : INeedleDataBaseRw<Key16>
{
}
