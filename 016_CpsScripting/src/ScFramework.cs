using System;
using System.Runtime.InteropServices;
using System.Text;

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
            EvpTypeUnlimited = 1,
            EvpTypeExpirationDateLimited = 2,
            EvpTypeWorkingTimeLimited = 4,
            EvpTypeCounterLimited = 8,
            EvpTypeAppVersionLimited = 16,
        }

        /// <summary>
        /// State of a licence entry.
        /// </summary>
        [Flags]
        public enum EvpState
        {
            EvpStateValidLicence = 1,
            EvpStateExpDate = 2,
            EvpStateExpAppCount = 4,
            EvpStateExpWorkingTime = 8,
            EvpStateSmallerExMajorVersion = 16,
            EvpStateLicenceConfigurationInvalid = 32,
            EvpStateHttpServerTimeRequired = 64,
            EvpStateHttpCertSyncRequired = 128,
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
        /// The licence entry (EvpId) of this product on the card; the bit of that number is the
        /// product's bit in the active licence bits that Startup reports.
        /// </summary>
        [DllImport(DllName, EntryPoint = "GetDefinedCpsEvpId")]
        public static extern int GetDefinedCpsEvpId();

        /// <summary>
        /// The working time left on a working-time licence, in seconds; false when the card has
        /// none.
        /// </summary>
        [DllImport(DllName, EntryPoint = "GetAvailableWorkingTime")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool GetAvailableWorkingTime(out int seconds);

        [DllImport(DllName, EntryPoint = "GetHttpCertTimestampRequestCode", CharSet = CharSet.Unicode)]
        private static extern int GetHttpCertTimestampRequestCodeNative(StringBuilder code, int capacity);

        [DllImport(DllName, EntryPoint = "GetCertTimeRequestCode", CharSet = CharSet.Unicode)]
        private static extern int GetCertTimeRequestCodeNative(StringBuilder code, int capacity);

        /// <summary>
        /// Hands the licence server's time stamp answer (or one saved earlier) to the card; true
        /// when the card takes it, with the licence bits then active and the days passed since the
        /// last time stamp. With <paramref name="isCheckOnly"/> the answer is only checked, not
        /// applied.
        /// </summary>
        [DllImport(DllName, EntryPoint = "ChkTimeStampResponseFromCertHttpServer", CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool ChkTimeStampResponseFromCertHttpServer(string response, out int activeLicenceBits, out int passedDays,
            [MarshalAs(UnmanagedType.Bool)] bool isSavedResponse, [MarshalAs(UnmanagedType.Bool)] bool isCheckOnly = false);

        /// <summary>
        /// The request code for the licence server's time stamp (41 characters when the card has
        /// one, else empty).
        /// </summary>
        public static string GetHttpCertTimestampRequestCode() => ReadCode(GetHttpCertTimestampRequestCodeNative);

        /// <summary>
        /// The request code the licence dialog shows for a certificate time sync (empty when the
        /// card has none).
        /// </summary>
        public static string GetCertTimeRequestCode() => ReadCode(GetCertTimeRequestCodeNative);

        private static string ReadCode(Func<StringBuilder, int, int> read)
        {
            var code = new StringBuilder(64);
            return read(code, code.Capacity) > 0 ? code.ToString() : string.Empty;
        }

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
        public static bool GetCpsEvpData(out EvpType evpType, out DateTime validityDate, out short connectionLimit,
            out int availableCount, out int usedCount, out byte enabledLicenses, out EvpState state)
            => GetCpsEvpData((EvpId)GetDefinedCpsEvpId(), out evpType, out validityDate, out connectionLimit, out availableCount, out usedCount,
                out enabledLicenses, out state);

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
