using System;
using System.Runtime.InteropServices;

namespace OSVersionExt.Win32API
{
    /// <summary>Provides access to Win32 API functions and structure definitions.</summary>
    public interface IWin32API
    {
        /// <summary>
        /// Retrieve version info for the currently running operating system.
        /// </summary>
        /// <param name="versionInfo"></param>
        /// <returns>An NTSTATUS value.</returns>
        NTSTATUS RtlGetVersion(ref OSVERSIONINFOEX versionInfo);

        /// <summary>
        /// Retrieve the specified system metric or system configuration setting.
        /// </summary>
        /// <param name="smIndex">the system metric or configuration setting to retrieve.</param>
        /// <returns>If the function succeeds, the return value is nonzero.</returns>
        int GetSystemMetrics(SystemMetric smIndex);
    }

    // The values of the NTSTATUS enum are documented here:
    // http://msdn.microsoft.com/en-us/library/cc704588.aspx

    /// <summary>
    /// The values of the NTSTATUS enum are documented here: http://msdn.microsoft.com/en-us/library/cc704588.aspx
    /// </summary>
    public enum NTSTATUS : uint
    {
        /// <summary>
        /// Zero is the only success code defined here. Callers compare the RtlGetVersion result
        /// against this member and treat any other value as a failure, so the version fields are
        /// only meaningful after this result.
        /// </summary>
        STATUS_SUCCESS   = 0x00000000,
    }
    // The values of the ProductType enum are documented here:
    // http://msdn.microsoft.com/en-us/library/ms724833%28v=VS.85%29.aspx#changes

    /// <summary>
    /// The values of the ProductType enum are documented here: http://msdn.microsoft.com/en-us/library/ms724833%28v=VS.85%29.aspx#changes
    /// </summary>
    public enum ProductType : byte
    {
        /// <summary>Workstation.</summary>
        Workstation          = 1,
        /// <summary>Domain controller.</summary>
        DomainController     = 2,
        /// <summary>Server.</summary>
        Server               = 3
    }

    // The values of the SuiteMasked enum are documented here:
    // http://msdn.microsoft.com/en-us/library/ms724833%28v=VS.85%29.aspx

    /// <summary>
    /// The values of the SuiteMasked enum are documented here: http://msdn.microsoft.com/en-us/library/ms724833%28v=VS.85%29.aspx.
    /// </summary>
    [System.FlagsAttribute]
    public enum SuiteMask : ushort
    {
        /// <summary>Microsoft BackOffice components are installed.</summary>
        VER_SUITE_BACKOFFICE = 0x00000004,
        /// <summary>Windows Server 2003, Web Edition is installed.</summary>
        VER_SUITE_BLADE = 0x00000400,
        /// <summary>Windows Server 2003, Compute Cluster Edition is installed.</summary>
        VER_SUITE_COMPUTE_SERVER = 0x00004000,
        /// <summary>Windows Server 2003, Datacenter Edition or Windows 2000 Datacenter Server is installed.</summary>
        VER_SUITE_DATACENTER = 0x00000080,
        /// <summary>Windows Server 2003, Enterprise Edition or Windows 2000 Advanced Server is installed.
        /// Refer to the Remarks section for more information about this bit flag.</summary>
        VER_SUITE_ENTERPRISE = 0x00000002,
        /// <summary>Windows XP Embedded is installed.</summary>
        VER_SUITE_EMBEDDEDNT = 0x00000040,
        /// <summary>Windows Vista Home Premium, Windows Vista Home Basic, or Windows XP Home Edition is installed.</summary>
        VER_SUITE_PERSONAL = 0x00000200,
        /// <summary>Remote Desktop is supported, but only one interactive session is supported.
        /// This value is set unless the system is running in application server mode.</summary>
        VER_SUITE_SINGLEUSERTS = 0x00000100,
        /// <summary>Microsoft Small Business Server was once installed on the system, but may have been upgraded to another version of Windows.
        /// Refer to the Remarks section for more information about this bit flag.</summary>
        VER_SUITE_SMALLBUSINESS = 0x00000001,
        /// <summary>Microsoft Small Business Server is installed with the restrictive client license in force.
        /// Refer to the Remarks section for more information about this bit flag.</summary>
        VER_SUITE_SMALLBUSINESS_RESTRICTED = 0x00000020,
        /// <summary>Windows Storage Server 2003 R2
        /// or Windows Storage Server 2003 is installed.</summary>
        VER_SUITE_STORAGE_SERVER = 0x00002000,
        /// <summary>Terminal Services is installed.
        /// This value is always set.
        /// If VER_SUITE_TERMINAL is set but VER_SUITE_SINGLEUSERTS is not set, the system is running in application server mode.</summary>
        VER_SUITE_TERMINAL = 0x00000010,
        /// <summary>Windows Home Server is installed.</summary>
        VER_SUITE_WH_SERVER = 0x00008000,
    }

    // The OSVERSIONINFOEX structure is documented here:
    // http://msdn.microsoft.com/en-us/library/ms724833%28v=VS.85%29.aspx

    //RTL_OSVERSIONINFOEXW

    /// <summary>
    /// The OSVERSIONINFOEX structure is documented here: http://msdn.microsoft.com/en-us/library/ms724833%28v=VS.85%29.aspx.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct OSVERSIONINFOEX
    {
        /// <summary>Version of the OS information structure.</summary>
        public int OSVersionInfoSize;
        /// <summary>Major version number.</summary>
        public int MajorVersion;
        /// <summary>Minor version number.</summary>
        public int MinorVersion;
        /// <summary>Build number.</summary>
        public int BuildNumber;
        /// <summary>Platform Id.</summary>
        public int PlatformId;
        /// <summary>Additional information about the operating system.</summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string CSDVersion;
        /// <summary>If the major version number of the operating system is 6, this will be the major version number of the latest service package installed on the system. Otherwise, 0.</summary>
        public ushort ServicePackMajor;
        /// <summary>Minor service pack number.</summary>
        public ushort ServicePackMinor;
        /// <summary>Suite that is available on the system.</summary>
        public SuiteMask SuiteMask;
        /// <summary>Type of the specified operating system.</summary>
        public ProductType ProductType;
        /// <summary>This member is reserved for future use.</summary>
        public byte Reserved;
    }
}
