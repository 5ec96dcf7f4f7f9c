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
    }
}
