namespace Phx.Components.Business;

/// <summary>
/// The version of the running release, as the names of backups carry it.
/// </summary>
internal static class VersionInfo
{
    /// <summary>
    /// Major, minor and build number of the core assembly, e.g. "2.11.3700".
    /// </summary>
    public static string ReleaseVersion => typeof(VersionInfo).Assembly.GetName().Version?.ToString(3) ?? string.Empty;
}
