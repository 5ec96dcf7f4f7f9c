namespace Phx.Components.Data.PatternData.Start;

/// <summary>
/// Mode in which distance between knitting-elements is determined.
/// <para>This can be either <see cref="Automatic"/> or <see cref="Fixed"/></para>
/// </summary>
public enum DistanceMode
{
    /// <summary>
    /// Automatic is zero, so a default-initialised mode is automatic and the fixed value is
    /// ignored.
    /// </summary>
    Automatic = 0,
    /// <summary>
    /// Only in this mode is the matching fixed distance value used.
    /// </summary>
    Fixed = 1
}
