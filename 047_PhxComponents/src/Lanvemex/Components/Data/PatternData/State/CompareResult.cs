namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Result of a comparison.
/// </summary>
internal enum CompareResult
{
    /// <summary>
    /// Unequal and CheckForDetails follow as 1 and 2. CheckForDetails means a coarse test has not
    /// yet decided the result.
    /// </summary>
    Equal = 0,
    Unequal,
    CheckForDetails
}
