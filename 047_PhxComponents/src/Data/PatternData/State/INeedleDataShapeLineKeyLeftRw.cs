namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Interface representing a writable copy of the <see cref="INeedleDataShapeLineKeyLeft"/>.
/// </summary>
public interface INeedleDataShapeLineKeyLeftRw : INeedleDataBaseRw<Key16>
{
}
