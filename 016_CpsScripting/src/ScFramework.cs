using System;
using System.Runtime.InteropServices;

namespace System.Xml.Linq
{
    /// <summary>
    /// Managed side of the smartcard licence framework in the native runtime: reads the licence
    /// data (EVP) that the runtime holds for the inserted card.
    /// </summary>
    public static class ScFramework
    {
        private const string DllName = "Dalranix.Cps.Runtime.dll";

        /// <summary>
        /// Which licence entry on the card is read.
        /// </summary>
        public enum EvpId
        {
            EvpIdAutoCreate = 2,
        }

        /// <summary>
        /// Kind of licence; a licence can carry several limits at once.
        /// </summary>
        [Flags]
        public enum EvpType
        {
        }

        /// <summary>
        /// State of a licence entry.
        /// </summary>
        [Flags]
        public enum EvpState
        {
            EvpStateValidLicence = 1,
        }

        /// <summary>
        /// The id of the inserted smartcard; zero or below when there is none.
        /// </summary>
        [DllImport(DllName, EntryPoint = "GetScId")]
        public static extern int GetScId();

        [DllImport(DllName, EntryPoint = "GetCpsEvpData")]
        private static extern bool GetCpsEvpDataNative(EvpId evpId, out EvpType evpType, out long validityDate, out short connectionLimit,
            out int availableCount, out int usedCount, out byte enabledLicenses, out EvpState state);

        /// <summary>
        /// Prepares the runtime's knit program builder (the SinJacWkt builder application) for a
        /// run: the builder application file, the folder it works in and the output path of the
        /// knit program. False when the runtime refuses (the knit program is then not created).
        /// </summary>
        [DllImport(DllName, EntryPoint = "UpdateSinJacWkt", CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool UpdateSinJacWkt(string buildSintralAppFileName, string appPath, string outputPath,
            [MarshalAs(UnmanagedType.Bool)] bool isAutoTest);

        /// <summary>
        /// Runs the builder prepared by UpdateSinJacWkt on the machine data file; false when it
        /// fails.
        /// </summary>
        [DllImport(DllName, EntryPoint = "RunCreateSinJacWkt")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool RunCreateSinJacWkt();

        /// <summary>
        /// Reads one licence entry from the card. Returns false when the runtime has no data for
        /// it. The validity date comes back in UTC (as a Windows file time).
        /// </summary>
        public static bool GetCpsEvpData(EvpId evpId, out EvpType evpType, out DateTime validityDate, out short connectionLimit,
            out int availableCount, out int usedCount, out byte enabledLicenses, out EvpState state)
        {
            bool result = GetCpsEvpDataNative(evpId, out evpType, out long fileTime, out connectionLimit, out availableCount, out usedCount,
                out enabledLicenses, out state);
            validityDate = DateTime.FromFileTimeUtc(fileTime);
            return result;
        }
    }
}
