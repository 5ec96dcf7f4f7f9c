namespace OSVersionExt.Win32API
{
    /// <summary>
    /// The system metric or configuration setting that IWin32API.GetSystemMetrics retrieves (the
    /// index passed to the Win32 GetSystemMetrics call). Written: no file declares it, and no caller
    /// names a value.
    /// </summary>
    public enum SystemMetric
    {
    }
}
