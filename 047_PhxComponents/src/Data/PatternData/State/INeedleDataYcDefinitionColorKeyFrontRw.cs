namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Interface representing a writable copy of the <see cref="INeedleDataYcDefinitionColorKeyFront"/>.
/// </summary>
public interface INeedleDataYcDefinitionColorKeyFrontRw : INeedleDataBaseRw<Key16>
{
}
