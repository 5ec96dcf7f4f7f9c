namespace Phx.Components.Data.PatternData;

/// <summary>
/// Common interface for all bases which providing data in CAPI
/// </summary>
public interface IDataPresenterBase
{
    /// <summary>
    /// Current working directory for processing relative paths
    /// </summary>
    string WorkingDirectory { get; }

}
