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
    }
}
