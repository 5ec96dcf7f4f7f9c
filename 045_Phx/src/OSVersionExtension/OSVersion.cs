using System;
using OSVersionExt.Registry;

namespace OSVersionExtension
{
    /// <summary>
    /// The version of the running Windows, for the system report (SysInfo): the operating system,
    /// its version, the Windows 10/11 release values and whether it is a server or a workstation.
    /// Values that cannot be read (no registry, not Windows) come back empty or as Unknown.
    /// </summary>
    public static class OSVersion
    {
        private const string CurrentVersionKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion";

        private static readonly IRegistry registry = new WindowsRegistry();

        /// <summary>
        /// The release values that Windows 10 and 11 keep in the registry.
        /// </summary>
        public sealed class Windows10Properties
        {
            /// <summary>The release id, e.g. "2009".</summary>
            public string ReleaseId { get; init; }

            /// <summary>The display version, e.g. "22H2".</summary>
            public string DisplayVersion { get; init; }

            /// <summary>The update build revision.</summary>
            public string UBR { get; init; }
        }

        /// <summary>
        /// True on a server edition (the registry's InstallationType starts with "Server").
        /// </summary>
        public static bool IsServer => InstallationType.StartsWith("Server", StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// True on a workstation (client) edition.
        /// </summary>
        public static bool IsWorkstation => InstallationType.Equals("Client", StringComparison.OrdinalIgnoreCase);

        private static string InstallationType => Read("InstallationType");

        /// <summary>
        /// The running operating system with its version.
        /// </summary>
        public static System.OperatingSystem GetOSVersion() => Environment.OSVersion;

        /// <summary>
        /// The release values of Windows 10 and 11; empty strings elsewhere.
        /// </summary>
        public static Windows10Properties MajorVersion10Properties()
        {
            return new Windows10Properties
            {
                ReleaseId = Read("ReleaseId"),
                DisplayVersion = Read("DisplayVersion"),
                UBR = Read("UBR")
            };
        }

        /// <summary>
        /// The running Windows by its version number (major.minor, build 22000 and up of 10.0 is
        /// Windows 11) and by server or workstation.
        /// </summary>
        public static OperatingSystem GetOperatingSystem()
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                return OperatingSystem.Unknown;
            }

            Version version = Environment.OSVersion.Version;
            bool server = IsServer;
            switch (version.Major)
            {
                case 5:
                    return version.Minor == 0 ? OperatingSystem.Windows2000
                        : version.Minor == 1 ? OperatingSystem.WindowsXP
                        : server ? OperatingSystem.WindowsServer2003 : OperatingSystem.WindowsXPProx64;
                case 6:
                    switch (version.Minor)
                    {
                        case 0: return server ? OperatingSystem.WindowsServer2008 : OperatingSystem.WindowsVista;
                        case 1: return server ? OperatingSystem.WindowsServer2008R2 : OperatingSystem.Windows7;
                        case 2: return server ? OperatingSystem.WindowsServer2012 : OperatingSystem.Windows8;
                        case 3: return server ? OperatingSystem.WindowsServer2012R2 : OperatingSystem.Windows81;
                    }

                    break;
                case 10:
                    if (server)
                    {
                        return OperatingSystem.WindowsServer20162019;
                    }

                    return version.Build >= 22000 ? OperatingSystem.Windows11 : OperatingSystem.Windows10;
            }

            return OperatingSystem.Unknown;
        }

        private static string Read(string valueName)
        {
            return registry.GetValue(CurrentVersionKey, valueName, string.Empty)?.ToString() ?? string.Empty;
        }

        /// <summary>
        /// Reads the Windows registry; off Windows every value is the default.
        /// </summary>
        private sealed class WindowsRegistry : IRegistry
        {
            public object GetValue(string keyName, string valueName, object defaultValue)
            {
                if (!System.OperatingSystem.IsWindows())
                {
                    return defaultValue;
                }

                return Microsoft.Win32.Registry.GetValue(keyName, valueName, defaultValue) ?? defaultValue;
            }
        }
    }
}
