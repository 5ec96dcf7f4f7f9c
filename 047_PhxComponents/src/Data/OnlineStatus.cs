namespace Phx.Components.Data
{
    /// <summary>
    /// Connection state. NotConfigured is the default value 0, so an uninitialized field reads as
    /// not configured, not as offline.
    /// </summary>
    public enum OnlineStatus
    {
        NotConfigured,
        Offline,
        Online,
        /// <summary>
        /// Not asked yet: a machine's status in the knit explorer before its first online check.
        /// </summary>
        Unknown
    }
}
