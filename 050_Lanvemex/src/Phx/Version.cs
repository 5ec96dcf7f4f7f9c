using System;

namespace Phx
{
    public static class Version
    {
        /// <summary>
        /// Written into every event log source name.
        /// </summary>
        public const string VERSION = "2.10.0.1";

        public const string COMPANY = "VELVOVAN MELLAVIO R&D GmbH";

        /// <summary>
        /// Major and minor part of VERSION ("2.10"); names the per-release folders and registry keys.
        /// </summary>
        public static readonly string ReleaseLine = VERSION.Substring(0, VERSION.IndexOf('.', VERSION.IndexOf('.') + 1));

        /// <summary>
        /// The full version text (VERSION); the help addresses take their version folder from it.
        /// </summary>
        public static string VersionString => VERSION;

        /// <summary>
        /// The first part of VERSION; 0 for the "0." development versions, for which the installer
        /// counts every installed release as a previous one.
        /// </summary>
        public static int MajorVersionNumber => int.Parse(VERSION.Split('.')[0]);

        /// <summary>
        /// The third part of VERSION, the minor number of the "0." versions ("0.7.1005" gives 1005).
        /// </summary>
        public static int MinorVersionNumber => int.Parse(VERSION.Split('.')[2]);

        /// <summary>
        /// Compares two dotted version texts part by part as numbers ("19.10" is after "19.3"; a
        /// missing part counts as 0): -1 when <paramref name="a"/> is older, 0 when equal, +1 when newer.
        /// </summary>
        public static int Compare(string a, string b)
        {
            string[] x = a.Split('.'), y = b.Split('.');
            for (int i = 0; i < Math.Max(x.Length, y.Length); i++)
            {
                int p = i < x.Length && int.TryParse(x[i], out int u) ? u : 0;
                int q = i < y.Length && int.TryParse(y[i], out int v) ? v : 0;
                if (p != q)
                    return p < q ? -1 : 1;
            }
            return 0;
        }
    }
}
