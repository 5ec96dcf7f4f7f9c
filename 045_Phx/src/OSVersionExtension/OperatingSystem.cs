using System;

namespace OSVersionExtension
{
    /// <summary>Defines known Windows operating system versions.</summary>
    public enum OperatingSystem
    {
        /// <summary>Windows (pre-Win2000) or a non-Windows operating system.</summary>
        Unknown,
        /// <summary>Windows 2000 (5.0).</summary>
        Windows2000,
        /// <summary>Windows XP (5.1).</summary>
        WindowsXP,
        /// <summary>Windows XP Professional x64 Edition (5.2).</summary>
        WindowsXPProx64,
        /// <summary>Windows Home Server (5.2).</summary>
        WindowsHomeServer,
        /// <summary>Windows Server 2003 (5.2).</summary>
        WindowsServer2003,
        /// <summary>Windows Server 2003 R2 (5.2).</summary>
        WindowsServer2003R2,
        /// <summary>Windows Vista (6.0).</summary>
        WindowsVista,
        /// <summary>Windows Server 2008 (aka Longhorn Server, 6.0).</summary>
        WindowsServer2008,
        /// <summary>Windows Server 2008 R2 (aka Win7 Server, 6.1).</summary>
        WindowsServer2008R2,
        /// <summary>Windows 7 (6.1).</summary>
        Windows7,
        /// <summary>Windows Server 2012 (6.2).</summary>
        WindowsServer2012,
        /// <summary>Windows 8 (6.2).</summary>
        Windows8,
        /// <summary>Windows 8.1 (6.3).</summary>
        Windows81,
        /// <summary>Windows Server 2012 R2 (6.3).</summary>
        WindowsServer2012R2,
        /// <summary>Windows Server 2016(+2019?) (10.0).</summary>
        WindowsServer20162019,
        /// <summary>Windows 10 (10.0).</summary>
        Windows10,
        /// <summary>Windows 11 (10.0).</summary>
        Windows11,
    }
}
