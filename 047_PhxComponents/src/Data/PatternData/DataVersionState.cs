namespace Phx.Components.Data.PatternData;

/// <summary>
/// The version a data set has when there is none: what IStorageSchema gives for a data set the
/// schema does not list (so Save writes nothing) and what YElement.VersionAttribute() gives for an
/// element without a version (so Load reports a wrong node).
/// </summary>
public enum DataVersionState
{
    Missing = -1
}
