namespace Phx.Components.Data.PatternData.Tables;

/// <summary>
/// The format versions of a multi-step narrowing (MultiStepNarrowingRef), oldest
/// first. The numbers are chosen (no file gives them); Save writes the current non-overlapping one.
/// </summary>
internal static class VersionDefinition
{
    public const int Version0UnkownProperties = 0;
    public const int Version1UnkownProperties = 1;
    public const int CurrentOverlappingMultiStepNarrowingRef32 = 2;
    public const int CurrentNonOverlappingMultiStepNarrowingRef = 3;
}
