namespace Phx.Components.Data.PatternData;

/// <summary>
/// Participates in <see cref="SchemaIds.EdgingType" />
/// </summary>
public enum EdgingType
{
    /// <summary>
    /// Members take implicit values 0 to 2 in declaration order. Reordering them changes the
    /// numeric value behind each name.
    /// </summary>
    Free,
    Exact,
    Overlaid
}
