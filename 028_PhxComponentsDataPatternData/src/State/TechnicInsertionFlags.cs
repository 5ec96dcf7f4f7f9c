using System;

namespace Phx.Components.Data.PatternData.State
{
    /// <summary>
    /// Specifies the technical insertions.
    /// </summary>
    [Flags]
    public enum TechnicInsertionFlags : byte
    {
        /// <summary>
        /// Zero means no insertion. The other values are single bits that may be combined; for
        /// example, TechnicInserted | AdditionalIgnoreDuringCombineYcs gives 0x05.
        /// </summary>
        Undefined = 0,

        /// <summary>
        /// The technical insertion have been inserted.
        /// </summary>
        TechnicInserted = 0x01,

        /// <summary>
        /// The technical insertion have been inserted bei JAC.
        /// </summary>
        AdditionalInsertedByJac = 0x02,

        /// <summary>
        /// The technical insertion is an additional insertion and depends on the row type, the excerpt or the base pattern.
        /// </summary>
        AdditionalIgnoreDuringCombineYcs = 0x04,
    }
}
