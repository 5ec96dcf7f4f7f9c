using System;

namespace Phx.Components.Data.PatternData.State
{
    /// <summary>
    /// Specifies the system moification.
    /// </summary>
    [EnumNativeExport(false)]
    [Flags]
    public enum SystemModificationKind : byte
    {
        /// <summary>
        /// Delete is 0xFF with every bit set, so a flag test for NotSunken or MotivThread also
        /// matches Delete.
        /// </summary>
        Empty = 0,

        // Deeper
        NotSunken = 1,

        // Motivthread
        MotivThread = 2,

        // Delete
        Delete = 0xFF,
        None = Empty,
        NotSet = Empty,
        NoSysMod = Empty,
    }
}
