namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Must equal the number of ControlDataKind members (1 to 67); update it whenever that enum grows.
/// </summary>
public static class ControlDataKindCount
{
    public const int NumControlDataKinds = 67;
}
