namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Interface representing a writable copy of the <see cref="INeedleDataYcDefinitionColorKeyRear"/>.
/// </summary>
public interface INeedleDataYcDefinitionColorKeyRearRw : INeedleDataBaseRw<Key16>
{
}
