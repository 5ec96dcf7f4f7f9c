namespace Cps.Scripting
{
    /// <summary>
    /// Constants of the scripting client.
    /// </summary>
    internal static class Consts
    {
        /// <summary>
        /// Shown in the banner and registered with the native runtime; the client carries the
        /// version of the core it loads.
        /// </summary>
        public const string Version = Phx.Version.VERSION;
    }
}
