namespace CM.Services;

/// <summary>
/// basis for service classes
/// </summary>
public class ServiceBase
{
    /// <summary>
    /// the app's root directory
    /// </summary>
    internal string RootDirectory { get; set; }
}
