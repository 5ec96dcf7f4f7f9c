using System.Collections.Generic;

namespace Phx.Components.Infrastructure
{
    /// <summary>
    /// The state of reading, writing and copying pattern data, shared by the data classes: while a
    /// file is loaded or data is cloned their setters raise no change events and record no
    /// modifications; modification messages go out only while
    /// <see cref="IsSendModificationToOutOfDate"/> is set.
    /// </summary>
    public static class IoStatus
    {
        /// <summary>
        /// The conversions a loaded project still needs (applied once after the load, then cleared).
        /// </summary>
        public enum ConvertDataKind
        {
            /// <summary>Knit-in before start, computed by the CPU without it.</summary>
            CpuCKCWithoutKnitInBeforeStart,

            /// <summary>Knit-in before start.</summary>
            KnitInBeforeStart
        }

        /// <summary>
        /// True while a file is loaded or data is cloned; false otherwise (the start value).
        /// </summary>
        public static bool IsLoadingOrCloningActive { get; set; }

        /// <summary>
        /// True (the start value) while changes are to be reported as modifications that make
        /// dependent data out of date; set to false around changes that must not be reported.
        /// </summary>
        public static bool IsSendModificationToOutOfDate { get; set; } = true;

        /// <summary>
        /// The schema version of the file being loaded, as read from it.
        /// </summary>
        public static string CurrentLoadingSchemaVersion { get; set; }

        /// <summary>
        /// The conversions the project being loaded needs.
        /// </summary>
        public static List<ConvertDataKind> ConvertingDataKinds { get; } = new List<ConvertDataKind>();
    }
}
