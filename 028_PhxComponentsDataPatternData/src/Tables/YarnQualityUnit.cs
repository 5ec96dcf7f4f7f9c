namespace Phx.Components.Data.PatternData.Tables
{
    /// <summary>
    /// The enum quality unit
    /// </summary>
    [EnumNativeExport(true)]
    public enum YarnQualityUnit
    {
        /// <summary>
        /// The Nm
        /// </summary>
        NM = -1,

        /// <summary>
        /// The Tex
        /// </summary>
        TEX = 1,

        /// <summary>
        /// The Dtex
        /// </summary>
        DTEX = 2,

        /// <summary>
        /// The Nec
        /// </summary>
        NEC = 3,

        /// <summary>
        /// The New
        /// </summary>
        NEW = 4,

        /// <summary>
        /// The Den
        /// </summary>
        DEN = 5
    }
}
