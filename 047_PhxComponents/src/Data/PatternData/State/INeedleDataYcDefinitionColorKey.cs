/*
 * Front and rear variants of INeedleDataYcDefinitionColorKey, each returning its matching
 * writeable Rw interface from GetWriteable.
 */
namespace Phx.Components.Data.PatternData.State;

public interface INeedleDataYcDefinitionColorKeyFront: INeedleDataYcDefinitionColorKey
{
    INeedleDataYcDefinitionColorKeyFrontRw GetWriteable();
}

public interface INeedleDataYcDefinitionColorKeyRear: INeedleDataYcDefinitionColorKey
{
    INeedleDataYcDefinitionColorKeyRearRw GetWriteable();
}
